/*
 * Builds vector symbol outlines scaled into a rectangle the caller supplies. Get switches on a
 * Symbols value, creates a new RenderPath and appends lines, arcs, ellipses and rectangles placed
 * at fractions of Bounds. A value with no case gets the path back empty. Repeated shapes go
 * through private helpers that only append to the path they are handed: AddShape turns flat x, y
 * fraction pairs into a closed polygon, AddArrow and AddDelta rotate a fixed arrow or chevron
 * about the centre with a RenderMatrix, and AddPerson and AddWoman draw a figure into a
 * sub-rectangle. Nothing is stored between calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing;
using ZalneMex.Render;

namespace ZalneMex.Utilities
{
	/// <summary>
	/// All members are static and the class has no fields, so no call can affect another and the
	/// class is used without an instance.
	/// </summary>
	public class ArtSymbols
	{
		/// <summary>
		/// Returns a new path for Name laid out in Bounds. Almost every coordinate is Bounds.Left
		/// or Bounds.Top plus a fraction of Width or Height, so a symbol stretches with the
		/// rectangle. For Bounds (10, 20, 100, 50), the fraction pair (0.5, 0.3) lands on (60, 35).
		/// Maximize subtracts one absolute unit, and Star8, Star16 and Cog take the smaller
		/// half-size as a radius and truncate to whole units, so they stay round. Bounds is not
		/// checked: a zero Width collapses every x onto Bounds.Left.
		/// </summary>
		public static RenderPath Get(Symbols Name, RectangleF Bounds)
		{
			// One new path per call. Get keeps no reference to it after returning, so the caller
			// holds the only one.
			RenderPath GP = new RenderPath();

			// Cases only append, in the order written. There is no default branch, so a Symbols
			// value without a case, including a number cast to Symbols that names no member,
			// returns this path with nothing added. Names stacked on one case produce identical
			// output.
			switch (Name)
			{
				// Menu Items
				case Symbols.RoundClose:
					// This is the same cross as the Close, Cross and Cancel case further down, but
					// each of the four outer tips is a half-circle arc on a box 0.28 of the size.
					// The corner boxes start at -0.04 and 0.76, so they reach 0.04 past every
					// edge: with Width 100, the left boxes span x -4 to 24 and the right ones 76
					// to 104.
					GP.AddLine(Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.3f, Bounds.Left + Bounds.Width * 0.8f, Bounds.Top);
					// Each arc sits between the line that ends near its start and the line that
					// begins near its end. The outline visits the tips in the order top right,
					// bottom right, bottom left, top left, with an inner notch between each pair.
					GP.AddArc(Bounds.Left + Bounds.Width * 0.76f, Bounds.Top + Bounds.Height * -0.04f, Bounds.Width * 0.28f, Bounds.Height * 0.28f, 225, 180);
					GP.AddLine(Bounds.Right, Bounds.Top + Bounds.Height * 0.2f, Bounds.Left + Bounds.Width * 0.695f, Bounds.Top + Bounds.Height * 0.5f);
					GP.AddArc(Bounds.Left + Bounds.Width * 0.76f, Bounds.Top + Bounds.Height * 0.76f, Bounds.Width * 0.28f, Bounds.Height * 0.28f, 315, 180);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.695f, Bounds.Left + Bounds.Width * 0.2f, Bounds.Bottom);
					GP.AddArc(Bounds.Left + Bounds.Width * -0.04f, Bounds.Top + Bounds.Height * 0.76f, Bounds.Width * 0.28f, Bounds.Height * 0.28f, 45, 180);
					GP.AddLine(Bounds.Left, Bounds.Top + Bounds.Height * 0.8f, Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.5f);
					// No CloseFigure is called in this case, unlike the plain cross, so the figure
					// ends at the last arc and nothing here joins it back to the start point (0.5,
					// 0.3).
					GP.AddArc(Bounds.Left + Bounds.Width * -0.04f, Bounds.Top + Bounds.Height * -0.04f, Bounds.Width * 0.28f, Bounds.Height * 0.28f, 135, 180);
					break;

				case Symbols.Speech:
					// Start and end are both the bottom-left corner, so this call adds that single
					// point ahead of the arc and has no length of its own.
					GP.AddLine(Bounds.Left, Bounds.Bottom, Bounds.Left, Bounds.Bottom);
					// The ellipse box spans the full width and the middle 0.6 of the height (0.2
					// to 0.8). The sweep of -330 runs backwards from 110 and leaves 30 of the 360
					// degrees untraced, which is the opening between the arc and the corner point
					// above.
					GP.AddArc(Bounds.Left + Bounds.Width * 0f, Bounds.Top + Bounds.Height * 0.2f, Bounds.Width * 1f, Bounds.Height * 0.6f, 110, -330);
					break;

				case Symbols.RoundTick:
					// This is Tick's outline with rounded ends. The three arcs use RoundClose's
					// 0.28 corner box, and the final line is Tick's inner bend from (0.175, 0.375)
					// to (0.375, 0.575). `Bounds.Top + -Bounds.Height * 0.04f` is Top minus 0.04
					// of the height, the same offset RoundClose writes the other way round.
					GP.AddArc(Bounds.Left + Bounds.Width * 0.76f, Bounds.Top + -Bounds.Height * 0.04f, Bounds.Width * 0.28f, Bounds.Height * 0.28f, 225, 180);
					GP.AddArc(Bounds.Left + Bounds.Width * 0.25f, Bounds.Top + Bounds.Height * 0.64f, Bounds.Width * 0.28f, Bounds.Height * 0.28f, 45, 90);
					GP.AddArc(Bounds.Left + Bounds.Width * 0f, Bounds.Top + Bounds.Height * 0.4f, Bounds.Width * 0.28f, Bounds.Height * 0.28f, 135, 180);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.175f, Bounds.Top + Bounds.Height * 0.375f, Bounds.Left + Bounds.Width * 0.375f, Bounds.Top + Bounds.Height * 0.575f);
					break;

				case Symbols.Next:
					// Arrow angles are measured from the upward base arrow, matching the table
					// below, where 0 is Up, 90 is Next, 180 is Down and 270 is Previous.
					AddArrow(Bounds, GP, 90);
					break;

				case Symbols.Previous:
					AddArrow(Bounds, GP, 270);
					break;

				case Symbols.Parent:
					// Five lines give ten corners of one outline. Each line's end and the next
					// line's start are neighbouring corners: (0.7, 0.5) hands over to (0.45, 0.5),
					// and (0.45, 0.8) hands over to (0.8, 0.8). Reordering the calls therefore
					// changes the figure. CloseFigure supplies the last edge, from (0.3, 0) back
					// to (0.35, 0).
					GP.AddLine(Bounds.Left + Bounds.Width * 0.35f, Bounds.Top, Bounds.Left + Bounds.Width * 0.7f, Bounds.Top + Bounds.Height * 0.5f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.45f, Bounds.Top + Bounds.Height * 0.5f, Bounds.Left + Bounds.Width * 0.45f, Bounds.Top + Bounds.Height * 0.8f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.8f, Bounds.Top + Bounds.Height * 0.8f, Bounds.Left + Bounds.Width * 0.8f, Bounds.Top + Bounds.Height);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.25f, Bounds.Bottom, Bounds.Left + Bounds.Width * 0.25f, Bounds.Top + Bounds.Height * 0.5f);
					GP.AddLine(Bounds.Left, Bounds.Top + Bounds.Height * 0.5f, Bounds.Left + Bounds.Width * 0.3f, Bounds.Top);
					GP.CloseFigure();
					break;

				case Symbols.Plus:
					// Six lines give the twelve corners of a plus, taken clockwise from the top
					// arm. The arms are 0.2 thick (0.4 to 0.6) and stop 0.1 short of each edge;
					// Right - Width * 0.1 is the same x as Left + Width * 0.9. Worked example:
					// Bounds (0, 0, 50, 50) puts the top of the upper arm between x 20 and 30 at y
					// 5.
					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.4f,
						Bounds.Top + Bounds.Height * 0.1f,
						Bounds.Left + Bounds.Width * 0.6f,
						Bounds.Top + Bounds.Height * 0.1f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.6f,
						Bounds.Top + Bounds.Height * 0.4f,
						Bounds.Right - Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.4f
					);

					GP.AddLine(
						Bounds.Right - Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.6f,
						Bounds.Left + Bounds.Width * 0.6f,
						Bounds.Top + Bounds.Height * 0.6f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.6f,
						Bounds.Bottom - Bounds.Height * 0.1f,
						Bounds.Left + Bounds.Width * 0.4f,
						Bounds.Bottom - Bounds.Height * 0.1f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.4f,
						Bounds.Top + Bounds.Height * 0.6f,
						Bounds.Left + Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.6f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.4f,
						Bounds.Left + Bounds.Width * 0.4f,
						Bounds.Top + Bounds.Height * 0.4f
					);

					// The outline has reached the corner (0.4, 0.4); closing it adds the final
					// edge back up to the first corner (0.4, 0.1).
					GP.CloseFigure();
					break;

				case Symbols.Minus:
					// This is the horizontal bar of Plus on its own, between 0.4 and 0.6 of the
					// height and 0.1 and 0.9 of the width, as four corners from two lines. Divide
					// begins with exactly these two lines.
					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.4f,
						Bounds.Right - Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.4f
					);

					GP.AddLine(
						Bounds.Right - Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.6f,
						Bounds.Left + Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.6f
					);

					GP.CloseFigure();
					break;

				case Symbols.ViewFullscreen:
				case Symbols.Maximize:
					// The outer frame is Bounds itself. The RectangleF built here carries the same
					// four values.
					GP.AddRectangle(new RectangleF(Bounds.Left, Bounds.Top, Bounds.Width, Bounds.Height));

					// Inset is applied to the left edge and taken off the inner width and height;
					// the inner top uses a fixed 0.3 instead. A local declared in any case section
					// is in scope for the whole switch block, so names such as Inset, Cx, Ax,
					// Star8CX and CogCX must not repeat across cases. Loop variables such as X and
					// Y belong to their own for statements and can repeat.
					float Inset = 0.1f;

					// The inner rectangle is x = Left + 0.1W, y = Top + 0.3H, width 0.9W - 1 and
					// height 0.6H - 1, so its right edge is Right - 1 and its bottom is Top + 0.9H
					// - 1. For Bounds (0, 0, 40, 40) it is (4, 12, 35, 23), ending at x 39 and y
					// 35. The one-unit subtraction stays one unit at every size.
					GP.AddRectangle(Bounds.Left + Bounds.Width * Inset,
						Bounds.Top + Bounds.Height * 0.3f,
						Bounds.Width - Bounds.Width * Inset - 1,
						Bounds.Height * 0.7f - Bounds.Height * Inset - 1);

					break;

				case Symbols.Divide:
					// The bar is built exactly as in Minus. It is closed before the dots so that
					// each dot begins its own figure.
					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.4f,
						Bounds.Right - Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.4f
					);

					GP.AddLine(
						Bounds.Right - Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.6f,
						Bounds.Left + Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.6f
					);

					GP.CloseFigure();

					// Each dot is a 0.2 circle centred on x 0.5. One touches the top edge (0 to
					// 0.2) and the other the bottom edge (0.8 to 1.0), leaving 0.2 of space on
					// each side of the bar at 0.4 to 0.6.
					GP.AddEllipse(
						Bounds.Left + Bounds.Width * 0.4f,
						Bounds.Top,
						Bounds.Width * 0.2f, Bounds.Height * 0.2f
					);

					GP.AddEllipse(
						Bounds.Left + Bounds.Width * 0.4f,
						Bounds.Top + Bounds.Height * 0.8f,
						Bounds.Width * 0.2f,
						Bounds.Height * 0.2f
					);

					break;

				case Symbols.Cancel:
				case Symbols.Cross:
				case Symbols.Close:
					// Six lines give twelve corners. Each call holds one tip edge, such as (0.8,
					// 0) to (1, 0.2) at the top right, and hands over at an inner notch. The
					// notches sit at 0.3 on the top and left but at 0.695 on the right and bottom,
					// the same values RoundClose uses.
					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.5f,
						Bounds.Top + Bounds.Height * 0.3f,
						Bounds.Left + Bounds.Width * 0.8f,
						Bounds.Top
					);

					GP.AddLine(
						Bounds.Right,
						Bounds.Top + Bounds.Height * 0.2f,
						Bounds.Left + Bounds.Width * 0.695f,
						Bounds.Top + Bounds.Height * 0.5f
					);

					GP.AddLine(
						Bounds.Right,
						Bounds.Top + Bounds.Height * 0.8f,
						Bounds.Left + Bounds.Width * 0.8f,
						Bounds.Bottom
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.5f,
						Bounds.Top + Bounds.Height * 0.695f,
						Bounds.Left + Bounds.Width * 0.2f,
						Bounds.Bottom
					);

					GP.AddLine(
						Bounds.Left,
						Bounds.Top + Bounds.Height * 0.8f,
						Bounds.Left + Bounds.Width * 0.3f,
						Bounds.Top + Bounds.Height * 0.5f
					);

					// This line is the top-left tip edge. CloseFigure then joins (0.2, 0) back to
					// the starting notch at (0.5, 0.3).
					GP.AddLine(
						Bounds.Left,
						Bounds.Top + Bounds.Height * 0.2f,
						Bounds.Left + Bounds.Width * 0.2f,
						Bounds.Top
					);

					GP.CloseFigure();
					break;

				case Symbols.Info:
					// The full-size ellipse is the outer figure. A 0.2 dot from 0.1 to 0.3 down
					// and a 0.2-wide bar from 0.4 to 0.9 follow, both centred horizontally; each
					// is its own figure.
					GP.AddEllipse(Bounds);

					GP.AddEllipse(
						Bounds.Left + Bounds.Width * 0.4f,
						Bounds.Top + Bounds.Height * 0.1f,
						Bounds.Width * 0.2f,
						Bounds.Height * 0.2f
					);

					GP.AddRectangle(
						Bounds.Left + Bounds.Width * 0.4f,
						Bounds.Top + Bounds.Height * 0.4f,
						Bounds.Width * 0.2f,
						Bounds.Height * 0.5f
					);

					break;

				case Symbols.Help:
					// The outer ellipse is the same as Info's. The dot sits low (0.7 to 0.9), and
					// the line at height 0.6 from x 0.4 to 0.6 begins the figure that the three
					// arcs below continue.
					GP.AddEllipse(Bounds);

					GP.AddEllipse(
						Bounds.Left + Bounds.Width * 0.4f,
						Bounds.Top + Bounds.Height * 0.7f,
						Bounds.Width * 0.2f,
						Bounds.Height * 0.2f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.4f,
						Bounds.Top + Bounds.Height * 0.6f,
						Bounds.Left + Bounds.Width * 0.6f,
						Bounds.Top + Bounds.Height * 0.6f
					);

					// The hook is three arcs in the same figure as the line above. The first is a
					// 0.45 arc run backwards 225 degrees from 63, the second a 0.05 arc turning
					// 250 degrees, and the third a 0.2 arc sweeping -90 from 270. No CloseFigure
					// follows, so this figure is still open when the path is returned.
					GP.AddArc(
						Bounds.Left + Bounds.Width * 0.275f,
						Bounds.Top + Bounds.Height * 0.1f,
						Bounds.Width * 0.45f,
						Bounds.Height * 0.45f,
						63,
						-225
					);

					GP.AddArc(
						Bounds.Left + Bounds.Width * 0.475f,
						Bounds.Top + Bounds.Height * 0.3f,
						Bounds.Width * 0.05f,
						Bounds.Height * 0.05f,
						198,
						250
					);

					GP.AddArc(
						Bounds.Left + Bounds.Width * 0.4f,
						Bounds.Top + Bounds.Height * 0.35f,
						Bounds.Width * 0.2f,
						Bounds.Height * 0.2f,
						270,
						-90
					);

					break;

				case Symbols.Padlock:
					// The upper band has an outer arc on a 0.6 by 0.4 box, sweeping 220 from 160,
					// and an inner arc on a 0.2 box traced backwards from 0 to -180. CloseFigure
					// then joins them into one figure.
					GP.AddArc(
						Bounds.Left + Bounds.Width * 0.2f,
						Bounds.Top + Bounds.Height * 0.0f,
						Bounds.Width * 0.6f,
						Bounds.Height * 0.4f,
						160,
						220
					);

					GP.AddArc(
						Bounds.Left + Bounds.Width * 0.4f,
						Bounds.Top + Bounds.Height * 0.2f,
						Bounds.Width * 0.2f,
						Bounds.Height * 0.2f,
						0,
						-180
					);

					GP.CloseFigure();

					// The body is an arc on a 0.7 by 0.8 box sweeping 240 from 330, closed across
					// its chord. It is a separate figure from the band above.
					GP.AddArc(
						Bounds.Left + Bounds.Width * 0.15f,
						Bounds.Top + Bounds.Height * 0.2f,
						Bounds.Width * 0.7f,
						Bounds.Height * 0.8f,
						330,
						240
					);

					GP.CloseFigure();

					// These two lines give four corners: 0.45 to 0.55 at height 0.5, and 0.57 to
					// 0.43 at height 0.75. Nothing closes them before the break, so the path ends
					// with this figure open.
					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.45f,
						Bounds.Top + Bounds.Height * 0.5f,
						Bounds.Left + Bounds.Width * 0.55f,
						Bounds.Top + Bounds.Height * 0.5f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.57f,
						Bounds.Top + Bounds.Height * 0.75f,
						Bounds.Left + Bounds.Width * 0.43f,
						Bounds.Top + Bounds.Height * 0.75f
					);

					break;
				case Symbols.Folder:
					// Three lines give six corners: the tab top from x 0 to 0.4, the lid from x
					// 0.5 to the right edge at 0.2 down, and the bottom edge. The tab's slope, the
					// right side and the left side are the spans between calls and the closing
					// edge. ParentFolder starts with these same three lines.
					GP.AddLine(
						Bounds.Left,
						Bounds.Top,
						Bounds.Left + Bounds.Width * 0.4f,
						Bounds.Top
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.5f,
						Bounds.Top + Bounds.Height * 0.2f,
						Bounds.Right,
						Bounds.Top + Bounds.Height * 0.2f
					);

					GP.AddLine(
						Bounds.Right,
						Bounds.Bottom,
						Bounds.Left,
						Bounds.Bottom
					);

					GP.CloseFigure();
					break;
				// Page Navigation
				case Symbols.UpDelta:
					// AddDelta's base chevron points right, so its angles are a quarter turn off
					// the arrow table: 0 is Right, 90 Down, 180 Left and 270 Up. The rotation
					// sense is the same as AddArrow's.
					AddDelta(Bounds, GP, 270);
					break;
				case Symbols.DownAngle:
				case Symbols.DownCaret:
				case Symbols.DownDelta:
					AddDelta(Bounds, GP, 90);
					break;
				case Symbols.RightAngle:
				case Symbols.RightCaret:
				// TriangleRight here, and TriangleLeft below, share the open chevron with
				// RightDelta and LeftDelta. They are not the solid triangles that the Right and
				// Left cases draw further down.
				case Symbols.TriangleRight:
				case Symbols.RightDelta:
					AddDelta(Bounds, GP, 0);
					break;
				case Symbols.TriangleLeft:
				case Symbols.LeftDelta:
					AddDelta(Bounds, GP, 180);
					break;
				// Page Navigation
				case Symbols.Up:
					// Angle 0 leaves AddArrow's base shape unrotated, with its tip at the top
					// centre.
					AddArrow(Bounds, GP, 0);
					break;
				case Symbols.Down:
					AddArrow(Bounds, GP, 180);
					break;
				case Symbols.TopLeft:
					// Each diagonal angle lies halfway between two entries of the arrow table: 315
					// between Previous and Up gives TopLeft, 45 gives TopRight, 135 BottomRight
					// and 225 BottomLeft. The turn is about the centre of Bounds, not a corner.
					AddArrow(Bounds, GP, 315);
					break;
				case Symbols.TopRight:
					AddArrow(Bounds, GP, 45);
					break;
				case Symbols.BottomLeft:
					AddArrow(Bounds, GP, 225);
					break;
				case Symbols.BottomRight:
					AddArrow(Bounds, GP, 135);
					break;
				case Symbols.Search:
					// The lens is two ellipses, 0.7 and 0.5 of the size, both centred at 0.35. Get
					// sets no fill mode, so whether the inner ellipse shows as a hole depends on
					// how the caller fills nested figures.
					GP.AddEllipse(
						Bounds.Left,
						Bounds.Top,
						Bounds.Width * 0.7f,
						Bounds.Height * 0.7f
					);

					GP.AddEllipse(
						Bounds.Left + Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.1f,
						Bounds.Width * 0.5f,
						Bounds.Height * 0.5f
					);

					// The handle is four corners in one figure: a short edge across the lens's
					// lower right from (0.52, 0.68) to (0.68, 0.52) and a far edge from (1, 0.85)
					// to (0.85, 1), closed into a bar.
					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.52f,
						Bounds.Top + Bounds.Height * 0.68f,
						Bounds.Left + Bounds.Width * 0.68f,
						Bounds.Top + Bounds.Height * 0.52f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width,
						Bounds.Top + Bounds.Height * 0.85f,
						Bounds.Left + Bounds.Width * 0.85f,
						Bounds.Top + Bounds.Height
					);

					GP.CloseFigure();
					break;

				case Symbols.UpDown:
					// Two triangles share the x range 0.3 to 0.7. The top one has its apex at the
					// top centre and its base at 0.4; the bottom one has its apex at the bottom
					// and its base at 0.6. In each, the second line starts where the first ends,
					// and CloseFigure adds the third side back to the apex.
					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.5f,
						Bounds.Top,
						Bounds.Left + Bounds.Width * 0.7f,
						Bounds.Top + Bounds.Height * 0.4f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.7f,
						Bounds.Top + Bounds.Height * 0.4f,
						Bounds.Left + Bounds.Width * 0.3f,
						Bounds.Top + Bounds.Height * 0.4f
					);

					GP.CloseFigure();

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.5f,
						Bounds.Bottom,
						Bounds.Left + Bounds.Width * 0.7f,
						Bounds.Top + Bounds.Height * 0.6f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.7f,
						Bounds.Top + Bounds.Height * 0.6f,
						Bounds.Left + Bounds.Width * 0.3f,
						Bounds.Top + Bounds.Height * 0.6f
					);

					GP.CloseFigure();
					break;

				case Symbols.LeftRight:
					// These are the UpDown triangles turned sideways. The apexes are at the left
					// and right edges at half height, and the bases stand at x 0.4 and 0.6,
					// spanning 0.3 to 0.7 of the height.
					GP.AddLine(
						Bounds.Left,
						Bounds.Top + Bounds.Height * 0.5f,
						Bounds.Left + Bounds.Width * 0.4f,
						Bounds.Top + Bounds.Height * 0.7f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.4f,
						Bounds.Top + Bounds.Height * 0.7f,
						Bounds.Left + Bounds.Width * 0.4f,
						Bounds.Top + Bounds.Height * 0.3f
					);

					GP.CloseFigure();

					GP.AddLine(
						Bounds.Right,
						Bounds.Top + Bounds.Height * 0.5f,
						Bounds.Left + Bounds.Width * 0.6f,
						Bounds.Top + Bounds.Height * 0.7f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.6f,
						Bounds.Top + Bounds.Height * 0.7f,
						Bounds.Left + Bounds.Width * 0.6f,
						Bounds.Top + Bounds.Height * 0.3f
					);

					GP.CloseFigure();
					break;

				case Symbols.Size:
					// Twelve lines trace 24 corners of one four-way arrow outline, clockwise from
					// the top tip (0.5, 0). Each arrowhead fills the outer 0.2 on its side, and
					// the arms are 0.1 thick, between 0.45 and 0.55. Lines one, four, seven and
					// ten start at the tips, and the spans between calls form the arrowhead bases
					// and arm corners.
					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.5f,
						Bounds.Top,
						Bounds.Left + Bounds.Width * 0.65f,
						Bounds.Top + Bounds.Height * 0.2f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.55f,
						Bounds.Top + Bounds.Height * 0.2f,
						Bounds.Left + Bounds.Width * 0.55f,
						Bounds.Top + Bounds.Height * 0.45f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.8f,
						Bounds.Top + Bounds.Height * 0.45f,
						Bounds.Left + Bounds.Width * 0.8f,
						Bounds.Top + Bounds.Height * 0.35f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 1f,
						Bounds.Top + Bounds.Height * 0.5f,
						Bounds.Left + Bounds.Width * 0.8f,
						Bounds.Top + Bounds.Height * 0.65f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.8f,
						Bounds.Top + Bounds.Height * 0.55f,
						Bounds.Left + Bounds.Width * 0.55f,
						Bounds.Top + Bounds.Height * 0.55f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.55f,
						Bounds.Top + Bounds.Height * 0.8f,
						Bounds.Left + Bounds.Width * 0.65f,
						Bounds.Top + Bounds.Height * 0.8f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.5f,
						Bounds.Top + Bounds.Height * 1f,
						Bounds.Left + Bounds.Width * 0.35f,
						Bounds.Top + Bounds.Height * 0.8f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.45f,
						Bounds.Top + Bounds.Height * 0.8f,
						Bounds.Left + Bounds.Width * 0.45f,
						Bounds.Top + Bounds.Height * 0.55f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.2f,
						Bounds.Top + Bounds.Height * 0.55f,
						Bounds.Left + Bounds.Width * 0.2f,
						Bounds.Top + Bounds.Height * 0.65f
					);

					GP.AddLine(
						Bounds.Left,
						Bounds.Top + Bounds.Height * 0.5f,
						Bounds.Left + Bounds.Width * 0.2f,
						Bounds.Top + Bounds.Height * 0.35f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.2f,
						Bounds.Top + Bounds.Height * 0.45f,
						Bounds.Left + Bounds.Width * 0.45f,
						Bounds.Top + Bounds.Height * 0.45f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.45f,
						Bounds.Top + Bounds.Height * 0.2f,
						Bounds.Left + Bounds.Width * 0.35f,
						Bounds.Top + Bounds.Height * 0.2f
					);

					GP.CloseFigure();
					break;

				case Symbols.Right:
					// This solid triangle has two lines meeting at the tip (0.9, 0.5), and
					// CloseFigure adds the back edge at x 0.3. Left, Top and Bottom below are the
					// same triangle reflected, with tips at 0.1 or 0.9 and bases at 0.7 or 0.3.
					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.3f,
						Bounds.Top + Bounds.Height * 0.2f,
						Bounds.Left + Bounds.Width * 0.9f,
						Bounds.Top + Bounds.Height * 0.5f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.9f,
						Bounds.Top + Bounds.Height * 0.5f,
						Bounds.Left + Bounds.Width * 0.3f,
						Bounds.Top + Bounds.Height * 0.8f
					);

					GP.CloseFigure();
					break;

				// This is the mirror of Right about x 0.5: the tip is at (0.1, 0.5) and the base
				// at x 0.7.
				case Symbols.Left:
					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.7f,
						Bounds.Top + Bounds.Height * 0.2f,
						Bounds.Left + Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.5f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.5f,
						Bounds.Left + Bounds.Width * 0.7f,
						Bounds.Top + Bounds.Height * 0.8f
					);

					GP.CloseFigure();
					break;

				// This is Right turned upward: the tip is at (0.5, 0.1) and the base runs along y
				// 0.7 from 0.2 to 0.8.
				case Symbols.Top:
					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.2f,
						Bounds.Top + Bounds.Height * 0.7f,
						Bounds.Left + Bounds.Width * 0.5f,
						Bounds.Top + Bounds.Height * 0.1f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.5f,
						Bounds.Top + Bounds.Height * 0.1f,
						Bounds.Left + Bounds.Width * 0.8f,
						Bounds.Top + Bounds.Height * 0.7f
					);

					GP.CloseFigure();
					break;

				case Symbols.Bottom:
					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.2f,
						Bounds.Top + Bounds.Height * 0.3f,
						Bounds.Left + Bounds.Width * 0.5f,
						Bounds.Top + Bounds.Height * 0.9f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.5f,
						Bounds.Top + Bounds.Height * 0.9f,
						Bounds.Left + Bounds.Width * 0.8f,
						Bounds.Top + Bounds.Height * 0.3f
					);

					GP.CloseFigure();
					break;

				case Symbols.Loop:
					// The ring is two ellipses centred on the middle, 0.8 and 0.4 of the size.
					// With Bounds (0, 0, 50, 50), the outer one spans 5 to 45 and the inner one 15
					// to 35.
					GP.AddEllipse(
						Bounds.Left + Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.1f,
						Bounds.Width * 0.8f,
						Bounds.Height * 0.8f
					);

					GP.AddEllipse(
						Bounds.Left + Bounds.Width * 0.3f,
						Bounds.Top + Bounds.Height * 0.3f,
						Bounds.Width * 0.4f,
						Bounds.Height * 0.4f
					);

					break;

				case Symbols.Basket:
					// Four lines give eight corners: a narrow top from 0.45 to 0.55 at y 0, the
					// right rim out to 0.9 at 0.4, the base narrowed to 0.2 to 0.8 at 0.9, and the
					// left rim from 0.1 back in to 0.45. CloseFigure returns up to the start at
					// (0.45, 0).
					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.45f,
						Bounds.Top,
						Bounds.Left + Bounds.Width * 0.55f,
						Bounds.Top
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.55f,
						Bounds.Top + Bounds.Height * 0.4f,
						Bounds.Left + Bounds.Width * 0.9f,
						Bounds.Top + Bounds.Height * 0.4f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.8f,
						Bounds.Top + Bounds.Height * 0.9f,
						Bounds.Left + Bounds.Width * 0.2f,
						Bounds.Top + Bounds.Height * 0.9f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.4f,
						Bounds.Left + Bounds.Width * 0.45f,
						Bounds.Top + Bounds.Height * 0.4f
					);

					GP.CloseFigure();
					break;

				case Symbols.Accept:
				case Symbols.CheckMark:
				case Symbols.Tick:
					// Three lines give six corners, in order: the top-right end from (0.8, 0) to
					// (1, 0.2), the bottom point (0.4, 1), the left end (0, 0.6), and the inner
					// bend from (0.175, 0.375) to (0.375, 0.575). CloseFigure joins the bend back
					// to (0.8, 0). RoundTick reuses the last line.
					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.8f,
						Bounds.Top,
						Bounds.Right,
						Bounds.Top + Bounds.Height * 0.2f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.4f,
						Bounds.Bottom,
						Bounds.Left,
						Bounds.Top + Bounds.Height * 0.6f
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.175f,
						Bounds.Top + Bounds.Height * 0.375f,
						Bounds.Left + Bounds.Width * 0.375f,
						Bounds.Top + Bounds.Height * 0.575f
					);

					GP.CloseFigure();
					break;

				case Symbols.RSS:
					// Every RSS figure is centred on (0.1, 0.9) of the size, the centre of this
					// 0.2 dot. The arc boxes below start left of Bounds.Left so that their centres
					// land there: the first box at -0.2 with size 0.6 has radius 0.3, and the
					// others have radii 0.5, 0.7 and 0.9. With Width 100, the first box spans x
					// -20 to 40, centred on 10.
					GP.AddEllipse(
						Bounds.Left,
						Bounds.Top + Bounds.Height * 0.8f,
						Bounds.Width * 0.2f,
						Bounds.Height * 0.2f
					);

					// Each band is one closed figure: a quarter arc on the smaller radius from 270
					// through 90, then a quarter on the larger radius traced back from 0 by -90.
					// The first band lies between radii 0.3 and 0.5 and the second between 0.7 and
					// 0.9.
					GP.AddArc(
						Bounds.Left - Bounds.Width * 0.2f,
						Bounds.Top + Bounds.Height * 0.6f,
						Bounds.Width * 0.6f,
						Bounds.Height * 0.6f,
						270f,
						90f
					);

					GP.AddArc(
						Bounds.Left - Bounds.Width * 0.4f,
						Bounds.Top + Bounds.Height * 0.4f,
						Bounds.Width * 1f,
						Bounds.Height * 1f,
						0f,
						-90f
					);

					GP.CloseFigure();

					GP.AddArc(
						Bounds.Left - Bounds.Width * 0.6f,
						Bounds.Top + Bounds.Height * 0.2f,
						Bounds.Width * 1.4f,
						Bounds.Height * 1.4f,
						270f,
						90f
					);

					GP.AddArc(
						Bounds.Left - Bounds.Width * 0.8f,
						Bounds.Top + Bounds.Height * 0f,
						Bounds.Width * 1.8f,
						Bounds.Height * 1.8f,
						0f,
						-90f
					);

					GP.CloseFigure();
					break;

				case Symbols.Card:
					// Four corner arcs of radius 0.1, in the order top left (from 180), top right
					// (270), bottom right (0) and bottom left (90), make a rounded rectangle
					// across the full width from y 0.15 to 0.85. The straight sides are the spans
					// between arcs.
					GP.AddArc(Bounds.Left,
						Bounds.Top + Bounds.Height * 0.15f,
						Bounds.Width * 0.2f,
						Bounds.Height * 0.2f,
						180,
						90);

					GP.AddArc(Bounds.Left + Bounds.Width * 0.8f,
						Bounds.Top + Bounds.Height * 0.15f,
						Bounds.Width * 0.2f,
						Bounds.Height * 0.2f,
						270,
						90);

					GP.AddArc(Bounds.Left + Bounds.Width * 0.8f,
						Bounds.Top + Bounds.Height * 0.65f,
						Bounds.Width * 0.2f,
						Bounds.Height * 0.2f, 0,
						90);

					GP.AddArc(Bounds.Left,
						Bounds.Top + Bounds.Height * 0.65f,
						Bounds.Width * 0.2f,
						Bounds.Height * 0.2f,
						90, 90);

					GP.CloseFigure();

					// This band runs from 0.3 to 0.5 down, inset 0.05 at each side. It is added as
					// its own rectangle figure inside the closed outline.
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.05f,
						Bounds.Top + Bounds.Height * 0.3f,
						Bounds.Width * 0.9f,
						Bounds.Height * 0.2f));

					break;

				case Symbols.Print:
					// There are three closed figures. The first is an eight-corner body with a
					// raised middle from 0.2 to 0.8 reaching y 0.1 and shoulders at 0.5 out to 0.1
					// and 0.9. The second is a rectangle from 0.25 to 0.75 across and 0.15 to 0.6
					// down. The third is a small bar 0.6 to 0.8 wide between y 0.75 and 0.8.
					GP.AddLine(Bounds.Left + Bounds.Width * 0.2f,
						Bounds.Top + Bounds.Height * 0.1f,
						Bounds.Left + Bounds.Width * 0.8f,
						Bounds.Top + Bounds.Height * 0.1f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.8f,
						Bounds.Top + Bounds.Height * 0.5f,
						Bounds.Left + Bounds.Width * 0.9f,
						Bounds.Top + Bounds.Height * 0.5f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.9f,
						Bounds.Top + Bounds.Height * 0.9f,
						Bounds.Left + Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.9f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.1f,
						Bounds.Top + Bounds.Height * 0.5f,
						Bounds.Left + Bounds.Width * 0.2f,
						Bounds.Top + Bounds.Height * 0.5f);

					GP.CloseFigure();

					GP.AddLine(Bounds.Left + Bounds.Width * 0.25f,
						Bounds.Top + Bounds.Height * 0.15f,
						Bounds.Left + Bounds.Width * 0.75f,
						Bounds.Top + Bounds.Height * 0.15f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.75f,
						Bounds.Top + Bounds.Height * 0.6f,
						Bounds.Left + Bounds.Width * 0.25f,
						Bounds.Top + Bounds.Height * 0.6f);

					GP.CloseFigure();

					GP.AddLine(Bounds.Left + Bounds.Width * 0.6f,
						Bounds.Top + Bounds.Height * 0.8f,
						Bounds.Left + Bounds.Width * 0.8f,
						Bounds.Top + Bounds.Height * 0.8f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.8f,
						Bounds.Top + Bounds.Height * 0.75f,
						Bounds.Left + Bounds.Width * 0.6f,
						Bounds.Top + Bounds.Height * 0.75f);

					GP.CloseFigure();

					break;

				case Symbols.Home:
					// Each array is flat x, y pairs in fractions of Bounds, read by AddShape. The
					// first has eleven points, an odd count, so AddShape draws the last point back
					// to the first itself. The other three arrays have four points each and rely
					// on AddShape's CloseFigure for their fourth side.
					AddShape(GP, Bounds, new[] { 0.5f, 0.1f, 0.65f, 0.22f, 0.65f, 0.15f, 0.76f, 0.15f, 0.75f, 0.28f, 0.9f, 0.4f, 0.8f, 0.4f, 0.8f, 0.9f, 0.2f, 0.9f, 0.2f, 0.4f, 0.1f, 0.4f });
					AddShape(GP, Bounds, new[] { 0.3f, 0.4f, 0.45f, 0.4f, 0.45f, 0.55f, 0.3f, 0.55f });
					AddShape(GP, Bounds, new[] { 0.55f, 0.4f, 0.7f, 0.4f, 0.7f, 0.55f, 0.55f, 0.55f });
					AddShape(GP, Bounds, new[] { 0.45f, 0.65f, 0.55f, 0.65f, 0.55f, 0.85f, 0.45f, 0.85f });
					break;

				case Symbols.Download:
					// These are two downward triangles of three points each, 0.5 wide, with apexes
					// at 0.45 and 0.8. With three points, AddShape adds the closing side as an
					// explicit line.
					AddShape(GP, Bounds, new[] { 0.5f, 0.45f, 0.25f, 0.2f, 0.75f, 0.2f });
					AddShape(GP, Bounds, new[] { 0.5f, 0.8f, 0.25f, 0.55f, 0.75f, 0.55f });
					break;

				case Symbols.Refresh:
					// This is the first of two closed figures. Reflecting every point through the
					// centre (x to 1 - x, y to 1 - y) gives the second one: (0.3, 0.25) pairs with
					// (0.7, 0.75), and the arc starts 270 and 360 become 90 and 180 on the same
					// boxes, which are centred on the middle.
					GP.AddLine(Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.05f, Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.25f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.25f, Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.45f);

					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.35f, Bounds.Width * 0.6f, Bounds.Height * 0.3f), 270f, 90f);
					// A start of 360 is the same direction as 0. With its sweep of -90, this arc
					// traces back over the same quarter as the first arc but on the taller box
					// (0.7 high instead of 0.3).
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.15f, Bounds.Width * 0.6f, Bounds.Height * 0.7f), 360f, -90f);


					GP.CloseFigure();

					GP.AddLine(Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.95f, Bounds.Left + Bounds.Width * 0.7f, Bounds.Top + Bounds.Height * 0.75f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.7f, Bounds.Top + Bounds.Height * 0.75f, Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.55f);

					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.35f, Bounds.Width * 0.6f, Bounds.Height * 0.3f), 90f, 90f);
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.15f, Bounds.Width * 0.6f, Bounds.Height * 0.7f), 180f, -90f);


					GP.CloseFigure();

					break;

				case Symbols.Keyboard:
					// The space bar is a four-point shape from 0.2 to 0.8 across and 0.7 to 0.8
					// down.
					AddShape(GP, Bounds, new[] { 0.2f, 0.8f, 0.8f, 0.8f, 0.8f, 0.7f, 0.2f, 0.7f });
					// The loops draw three rows of six keys, each 0.1 square on a 0.15 pitch, and
					// each row shifts 0.05 right of the one above. Row 0 starts at x 0 and its
					// last key spans 0.75 to 0.85; row 2 starts at 0.1 and ends at 0.95. Row tops
					// are 0.25, 0.4 and 0.55, so the last row ends at 0.65, above the space bar at
					// 0.7.
					for (int y = 0; y < 3; y++)
					{
						for (int x = 0; x < 6; x++)
						{
							GP.AddRectangle(new RectangleF(
								Bounds.Left + Bounds.Width * (0.05f * y + x * 0.15f),
								Bounds.Top + Bounds.Height * (0.25f + y * 0.15f),
								Bounds.Width * 0.1f,
								Bounds.Height * 0.1f));
						}
					}
					break;

				case Symbols.MediaPlay:
				case Symbols.PlaySolid:
				case Symbols.VideoPlayStop:
				case Symbols.Play:
					// This three-point triangle runs from (0.325, 0.2) to the tip (0.825, 0.5) and
					// back to (0.325, 0.8). It spans 0.325 to 0.825, so it sits right of centre.
					AddShape(GP, Bounds, new[] { 0.325f, 0.2f, 0.825f, 0.5f, 0.325f, 0.8f });
					break;

				case Symbols.MediaPause:
				case Symbols.Pause:
					// These are two bars 0.2 wide and 0.2 to 0.8 tall, at 0.2 to 0.4 and 0.6 to
					// 0.8, each a four-point AddShape figure.
					AddShape(GP, Bounds, new[] { 0.2f, 0.2f, 0.4f, 0.2f, 0.4f, 0.8f, 0.2f, 0.8f });
					AddShape(GP, Bounds, new[] { 0.6f, 0.2f, 0.8f, 0.2f, 0.8f, 0.8f, 0.6f, 0.8f });
					break;

				case Symbols.Stop:
					AddShape(GP, Bounds, new[] { 0.2f, 0.2f, 0.8f, 0.2f, 0.8f, 0.8f, 0.2f, 0.8f });
					break;

				case Symbols.FastForward:
					// These are two triangles meeting at x 0.5, each 0.4 wide and 0.4 tall,
					// centred at 0.5 in height. Rewind below lists the same triangles with tip and
					// base swapped.
					AddShape(GP, Bounds, new[] { 0.1f, 0.3f, 0.5f, 0.5f, 0.1f, 0.7f });
					AddShape(GP, Bounds, new[] { 0.5f, 0.3f, 0.9f, 0.5f, 0.5f, 0.7f });
					break;

				case Symbols.Rewind:
					AddShape(GP, Bounds, new[] { 0.5f, 0.3f, 0.1f, 0.5f, 0.5f, 0.7f });
					AddShape(GP, Bounds, new[] { 0.9f, 0.3f, 0.5f, 0.5f, 0.9f, 0.7f });
					break;

				case Symbols.NextChapter:
					// A triangle ending at x 0.6 is followed by a bar from 0.6 to 0.8.
					// PreviousChapter below mirrors it, with the bar at 0.2 to 0.4 and a triangle
					// pointing left from 0.8 to 0.4.
					AddShape(GP, Bounds, new[] { 0.2f, 0.3f, 0.6f, 0.5f, 0.2f, 0.7f });
					AddShape(GP, Bounds, new[] { 0.6f, 0.3f, 0.8f, 0.3f, 0.8f, 0.7f, 0.6f, 0.7f });
					break;

				case Symbols.PreviousChapter:
					AddShape(GP, Bounds, new[] { 0.2f, 0.3f, 0.4f, 0.3f, 0.4f, 0.7f, 0.2f, 0.7f });
					AddShape(GP, Bounds, new[] { 0.8f, 0.3f, 0.4f, 0.5f, 0.8f, 0.7f });
					break;

				case Symbols.LastChapter:
					// LastChapter puts a downward triangle (0.2 to 0.6) above a bar from 0.6 to
					// 0.8. FirstChapter below puts a bar from 0.2 to 0.4 above an upward triangle
					// whose base is at 0.8.
					AddShape(GP, Bounds, new[] { 0.3f, 0.2f, 0.5f, 0.6f, 0.7f, 0.2f });
					AddShape(GP, Bounds, new[] { 0.3f, 0.6f, 0.3f, 0.8f, 0.7f, 0.8f, 0.7f, 0.6f });
					break;

				case Symbols.FirstChapter:
					AddShape(GP, Bounds, new[] { 0.3f, 0.2f, 0.3f, 0.4f, 0.7f, 0.4f, 0.7f, 0.2f });
					AddShape(GP, Bounds, new[] { 0.3f, 0.8f, 0.5f, 0.4f, 0.7f, 0.8f });
					break;

				case Symbols.Record:
					// This is a single circle 0.6 of the size, centred in Bounds.
					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.2f, Bounds.Width * 0.6f, Bounds.Height * 0.6f));
					break;

				case Symbols.Man:
					// AddPerson and AddWoman fill whatever rectangle they are given; here it is
					// the middle 0.6 by 0.8 (x 0.2 to 0.8, y 0.1 to 0.9). With Bounds (0, 0, 50,
					// 100), the figure box is (10, 10, 30, 80).
					AddPerson(GP, new RectangleF(Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Width * 0.6f, Bounds.Height * 0.8f));
					break;

				case Symbols.Woman:
					AddWoman(GP, new RectangleF(Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Width * 0.6f, Bounds.Height * 0.8f));
					break;

				case Symbols.Boy:
					// The child box is smaller, 0.4 by 0.5, and set low (y 0.4 to 0.9), so its
					// bottom lines up with the adult boxes' bottom at 0.9.
					AddPerson(GP, new RectangleF(Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.4f, Bounds.Width * 0.4f, Bounds.Height * 0.5f));
					break;

				case Symbols.Girl:
					AddWoman(GP, new RectangleF(Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.4f, Bounds.Width * 0.4f, Bounds.Height * 0.5f));
					break;

				case Symbols.Family:
					// The two adult boxes are 0.35 wide at x 0 and 0.27, so they overlap by 0.08.
					// The two child boxes are 0.23 wide at 0.56 and 0.75. All four boxes end at
					// 0.65 of the height (0.25 + 0.4 and 0.35 + 0.3).
					AddPerson(GP, new RectangleF(Bounds.Left + Bounds.Width * 0f, Bounds.Top + Bounds.Height * 0.25f, Bounds.Width * 0.35f, Bounds.Height * 0.4f));
					AddWoman(GP, new RectangleF(Bounds.Left + Bounds.Width * 0.27f, Bounds.Top + Bounds.Height * 0.25f, Bounds.Width * 0.35f, Bounds.Height * 0.4f));
					AddPerson(GP, new RectangleF(Bounds.Left + Bounds.Width * 0.56f, Bounds.Top + Bounds.Height * 0.35f, Bounds.Width * 0.23f, Bounds.Height * 0.3f));
					AddWoman(GP, new RectangleF(Bounds.Left + Bounds.Width * 0.75f, Bounds.Top + Bounds.Height * 0.35f, Bounds.Width * 0.23f, Bounds.Height * 0.3f));
					break;

				case Symbols.Children:
					// Five child boxes are placed at 0.2 steps, each 0.23 wide, so neighbours
					// overlap by 0.03. The last box, at 0.8, runs to 1.03 of the width: with Width
					// 100 it ends at x 103, three units past Bounds.Right.
					AddPerson(GP, new RectangleF(Bounds.Left + Bounds.Width * 0f, Bounds.Top + Bounds.Height * 0.35f, Bounds.Width * 0.23f, Bounds.Height * 0.3f));
					AddWoman(GP, new RectangleF(Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.35f, Bounds.Width * 0.23f, Bounds.Height * 0.3f));
					AddPerson(GP, new RectangleF(Bounds.Left + Bounds.Width * 0.4f, Bounds.Top + Bounds.Height * 0.35f, Bounds.Width * 0.23f, Bounds.Height * 0.3f));
					AddWoman(GP, new RectangleF(Bounds.Left + Bounds.Width * 0.6f, Bounds.Top + Bounds.Height * 0.35f, Bounds.Width * 0.23f, Bounds.Height * 0.3f));
					AddPerson(GP, new RectangleF(Bounds.Left + Bounds.Width * 0.8f, Bounds.Top + Bounds.Height * 0.35f, Bounds.Width * 0.23f, Bounds.Height * 0.3f));
					break;

				case Symbols.Staff:
					// The two boxes, 0.1 to 0.5 and 0.5 to 0.9, meet at x 0.5 without overlapping.
					AddPerson(GP, new RectangleF(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.15f, Bounds.Width * 0.4f, Bounds.Height * 0.6f));
					AddWoman(GP, new RectangleF(Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.15f, Bounds.Width * 0.4f, Bounds.Height * 0.6f));
					break;

				case Symbols.SpeakerLoud:
				case Symbols.Sound:
					// Three lines make the speaker body: the box top at 0.35 out to 0.25, the
					// upright at x 0.6 from 0.1 to 0.9, and the box bottom at 0.65. The slanted
					// sides are the spans between calls. Mute draws these same three lines and
					// stops there.
					GP.AddLine(Bounds.Left + Bounds.Width * 0f, Bounds.Top + Bounds.Height * 0.35f, Bounds.Left + Bounds.Width * 0.25f, Bounds.Top + Bounds.Height * 0.35f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.6f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Left + Bounds.Width * 0.6f, Bounds.Top + Bounds.Height * 0.9f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.25f, Bounds.Top + Bounds.Height * 0.65f, Bounds.Left + Bounds.Width * 0f, Bounds.Top + Bounds.Height * 0.65f);

					// This closes the body before the first wave starts. The same call follows
					// each wave.
					GP.CloseAllFigures();

					// Each wave is an outer arc sweeping 140 from 290, then an inner arc on a
					// smaller box traced the other way, from 70 by -140. The second wave repeats
					// this on boxes moved left and shrunk: 0.4 wide instead of 0.5 for the outer
					// arc, and 0.25 instead of 0.35 for the inner.
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Width * 0.5f, Bounds.Height * 0.8f), 290f, 140f);
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.575f, Bounds.Top + Bounds.Height * 0.175f, Bounds.Width * 0.35f, Bounds.Height * 0.65f), 70f, -140f);

					GP.CloseAllFigures();

					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.4f, Bounds.Top + Bounds.Height * 0.2f, Bounds.Width * 0.4f, Bounds.Height * 0.6f), 290f, 140f);
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.475f, Bounds.Top + Bounds.Height * 0.275f, Bounds.Width * 0.25f, Bounds.Height * 0.45f), 70f, -140f);

					GP.CloseAllFigures();
					break;

				case Symbols.SpeakerMuted:
				case Symbols.Mute:
					// This is only the body from Sound, without the two wave figures.
					GP.AddLine(Bounds.Left + Bounds.Width * 0f, Bounds.Top + Bounds.Height * 0.35f, Bounds.Left + Bounds.Width * 0.25f, Bounds.Top + Bounds.Height * 0.35f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.6f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Left + Bounds.Width * 0.6f, Bounds.Top + Bounds.Height * 0.9f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.25f, Bounds.Top + Bounds.Height * 0.65f, Bounds.Left + Bounds.Width * 0f, Bounds.Top + Bounds.Height * 0.65f);
					GP.CloseAllFigures();
					break;

				case Symbols.Music:
					// The whole shape is one figure: the upper line from (0.25, 0.1) to (0.9,
					// 0.3), the right ring as a 310-degree arc, the lower line back from (0.85,
					// 0.45) to (0.3, 0.29), and the left ring, then CloseFigure. Each 310-degree
					// arc leaves 50 degrees untraced.
					GP.AddLine(Bounds.Left + Bounds.Width * 0.25f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Left + Bounds.Width * 0.9f, Bounds.Top + Bounds.Height * 0.3f);
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.7f, Bounds.Top + Bounds.Height * 0.7f, Bounds.Width * 0.2f, Bounds.Height * 0.2f), 0f, 310f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.85f, Bounds.Top + Bounds.Height * 0.45f, Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.29f);
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.5f, Bounds.Width * 0.2f, Bounds.Height * 0.2f), 0f, 310f);

					GP.CloseFigure();
					break;

				case Symbols.Video:
				case Symbols.Movie:
					// Six lines give twelve corners. The border steps inward to 0.2 and 0.8
					// between corner tabs at 0.1 to 0.2 and 0.8 to 0.9, along both the top and the
					// bottom. A 0.6 by 0.5 rectangle follows inside.
					GP.AddLine(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.1f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.2f, Bounds.Left + Bounds.Width * 0.8f, Bounds.Top + Bounds.Height * 0.2f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.8f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Left + Bounds.Width * 0.9f, Bounds.Top + Bounds.Height * 0.1f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.9f, Bounds.Top + Bounds.Height * 0.9f, Bounds.Left + Bounds.Width * 0.8f, Bounds.Top + Bounds.Height * 0.9f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.8f, Bounds.Top + Bounds.Height * 0.8f, Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.8f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.9f, Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.9f);

					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.25f, Bounds.Width * 0.6f, Bounds.Height * 0.5f));

					// Y takes 0.17, 0.29, 0.41, 0.53, 0.65 and 0.77; the next value, about 0.89,
					// fails the 0.88 test. Each side therefore gets six 0.06 squares, twelve in
					// all, the last ending near 0.83. The 0.01 margin is far larger than any
					// rounding from the repeated float additions.
					for (float Y = 0.17f; Y < 0.88; Y += 0.12f)
					{
						GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.12f, Bounds.Top + Bounds.Height * Y, Bounds.Width * 0.06f, Bounds.Height * 0.06f));
						GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.82f, Bounds.Top + Bounds.Height * Y, Bounds.Width * 0.06f, Bounds.Height * 0.06f));
					}
					break;

				case Symbols.List:
					// Y takes 0.15, 0.45 and 0.75 before 1.05 ends the loop. That gives three bars
					// 0.15 tall with 0.15 gaps, the last ending at 0.9.
					for (float Y = 0.15f; Y < 0.8; Y += 0.3f)
					{
						GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * Y, Bounds.Width * 0.8f, Bounds.Height * 0.15f));
					}
					break;

				case Symbols.File:
					// The outer square runs from 0.1 to 0.9. Inside it are a central 0.1 dot, a
					// frame drawn as two rectangles (0.3 to 0.7 and 0.325 to 0.675 across), two
					// 0.05 squares in the top corners, and two half-circle arcs that CloseFigure
					// joins into one figure.
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Width * 0.8f, Bounds.Height * 0.8f));
					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.45f, Bounds.Top + Bounds.Height * 0.45f, Bounds.Width * 0.1f, Bounds.Height * 0.1f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.6f, Bounds.Width * 0.4f, Bounds.Height * 0.275f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.325f, Bounds.Top + Bounds.Height * 0.625f, Bounds.Width * 0.35f, Bounds.Height * 0.225f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.125f, Bounds.Top + Bounds.Height * 0.125f, Bounds.Width * 0.05f, Bounds.Height * 0.05f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.825f, Bounds.Top + Bounds.Height * 0.125f, Bounds.Width * 0.05f, Bounds.Height * 0.05f));

					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.45f, Bounds.Top + Bounds.Height * 0.15f, Bounds.Width * 0.1f, Bounds.Height * 0.1f), 180f, 180f);
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.45f, Bounds.Top + Bounds.Height * 0.3f, Bounds.Width * 0.1f, Bounds.Height * 0.1f), 0f, 180f);

					GP.CloseFigure();
					break;

				case Symbols.Time:
					// The ring is two circles, 0.8 and 0.7 across. Inside are a vertical bar (x
					// 0.45 to 0.55, y 0.2 to 0.45) rising from the centre, a horizontal bar (x
					// 0.55 to 0.7, y 0.45 to 0.55) to its right, and a 0.1 centre dot.
					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Width * 0.8f, Bounds.Height * 0.8f));
					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.15f, Bounds.Top + Bounds.Height * 0.15f, Bounds.Width * 0.7f, Bounds.Height * 0.7f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.45f, Bounds.Top + Bounds.Height * 0.2f, Bounds.Width * 0.1f, Bounds.Height * 0.25f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.55f, Bounds.Top + Bounds.Height * 0.45f, Bounds.Width * 0.15f, Bounds.Height * 0.1f));
					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.45f, Bounds.Top + Bounds.Height * 0.45f, Bounds.Width * 0.1f, Bounds.Height * 0.1f));
					break;

				case Symbols.CD:
					// These are four circles centred on the middle, 0.8, 0.4, 0.35 and 0.2 across.
					// The 0.4 and 0.35 pair forms a ring 0.025 wide.
					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Width * 0.8f, Bounds.Height * 0.8f));
					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.3f, Bounds.Width * 0.4f, Bounds.Height * 0.4f));
					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.325f, Bounds.Top + Bounds.Height * 0.325f, Bounds.Width * 0.35f, Bounds.Height * 0.35f));
					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.4f, Bounds.Top + Bounds.Height * 0.4f, Bounds.Width * 0.2f, Bounds.Height * 0.2f));
					break;

				case Symbols.CutHorizontal:
					// The blade outline is one figure: an arc on the upper 0.2 box (60 sweeping
					// 330), an edge to (0.6, 0.2), and a zero-length line that adds the single
					// point (0.35, 0.5). Then come the lower edge back from (0.6, 0.8), the lower
					// arc, and another single point at (0.25, 0.5) before CloseFigure.
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.05f, Bounds.Top + Bounds.Height * 0.25f, Bounds.Width * 0.2f, Bounds.Height * 0.2f), 60, 330);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.45f, Bounds.Left + Bounds.Width * 0.6f, Bounds.Top + Bounds.Height * 0.2f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.5f, Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.5f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.6f, Bounds.Top + Bounds.Height * 0.8f, Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.55f);
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.05f, Bounds.Top + Bounds.Height * 0.55f, Bounds.Width * 0.2f, Bounds.Height * 0.2f), 330, 330);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.25f, Bounds.Top + Bounds.Height * 0.5f, Bounds.Left + Bounds.Width * 0.25f, Bounds.Top + Bounds.Height * 0.5f);
					GP.CloseFigure();

					// Two 0.1 circles sit inside the arcs, and a 0.05 dot is centred at (0.3,
					// 0.5). Five dashes follow, 0.05 long at 0.1 steps from x 0.45 to 0.9, each
					// 0.02 tall across the middle.
					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.3f, Bounds.Width * 0.1f, Bounds.Height * 0.1f));
					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.6f, Bounds.Width * 0.1f, Bounds.Height * 0.1f));
					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.275f, Bounds.Top + Bounds.Height * 0.475f, Bounds.Width * 0.05f, Bounds.Height * 0.05f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.45f, Bounds.Top + Bounds.Height * 0.49f, Bounds.Width * 0.05f, Bounds.Height * 0.02f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.55f, Bounds.Top + Bounds.Height * 0.49f, Bounds.Width * 0.05f, Bounds.Height * 0.02f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.65f, Bounds.Top + Bounds.Height * 0.49f, Bounds.Width * 0.05f, Bounds.Height * 0.02f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.75f, Bounds.Top + Bounds.Height * 0.49f, Bounds.Width * 0.05f, Bounds.Height * 0.02f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.85f, Bounds.Top + Bounds.Height * 0.49f, Bounds.Width * 0.05f, Bounds.Height * 0.02f));
					break;

				case Symbols.CutVertical:
					// This is the CutHorizontal layout turned upright. The arcs sit on boxes at x
					// 0.25 and 0.55 along the top, the single points are at (0.5, 0.35) and (0.5,
					// 0.25), and the dashes run down x 0.49 to 0.51 from 0.45 to 0.9.
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.25f, Bounds.Top + Bounds.Height * 0.05f, Bounds.Width * 0.2f, Bounds.Height * 0.2f), 30, -330);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.45f, Bounds.Top + Bounds.Height * 0.3f, Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.6f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.35f, Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.35f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.8f, Bounds.Top + Bounds.Height * 0.6f, Bounds.Left + Bounds.Width * 0.55f, Bounds.Top + Bounds.Height * 0.3f);
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.55f, Bounds.Top + Bounds.Height * 0.05f, Bounds.Width * 0.2f, Bounds.Height * 0.2f), 120, -330);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.25f, Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.25f);
					GP.CloseFigure();

					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Width * 0.1f, Bounds.Height * 0.1f));
					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.6f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Width * 0.1f, Bounds.Height * 0.1f));
					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.475f, Bounds.Top + Bounds.Height * 0.275f, Bounds.Width * 0.05f, Bounds.Height * 0.05f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.49f, Bounds.Top + Bounds.Height * 0.45f, Bounds.Width * 0.02f, Bounds.Height * 0.05f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.49f, Bounds.Top + Bounds.Height * 0.55f, Bounds.Width * 0.02f, Bounds.Height * 0.05f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.49f, Bounds.Top + Bounds.Height * 0.65f, Bounds.Width * 0.02f, Bounds.Height * 0.05f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.49f, Bounds.Top + Bounds.Height * 0.75f, Bounds.Width * 0.02f, Bounds.Height * 0.05f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.49f, Bounds.Top + Bounds.Height * 0.85f, Bounds.Width * 0.02f, Bounds.Height * 0.05f));
					break;

				case Symbols.Eye:
					// The two arcs use boxes of the same size, one set 0.25 lower than the other.
					// The lower box supplies the stretch from 200 to 340 and the upper box the
					// stretch from 20 to 160. The two circles that follow are 0.34 and 0.2 across,
					// both centred.
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.3f, Bounds.Width * 0.8f, Bounds.Height * 0.65f), 200, 140);
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.05f, Bounds.Width * 0.8f, Bounds.Height * 0.65f), 20, 140);
					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.33f, Bounds.Top + Bounds.Height * 0.33f, Bounds.Width * 0.34f, Bounds.Height * 0.34f));
					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.4f, Bounds.Top + Bounds.Height * 0.4f, Bounds.Width * 0.2f, Bounds.Height * 0.2f));
					break;

				case Symbols.SpaceShip:
					// There are five closed figures. The first is a 260-degree arc from 140 on a
					// 0.4 by 1.0 box, which runs from 0.1 to 1.1 of the height and so reaches past
					// Bounds.Bottom. The rest are a 0.2 arc closed on its chord, a trapezoid
					// narrowing from 0.4 to 0.6 at y 0.8 down to 0.49 to 0.51 at 0.95, and two
					// side pieces mirrored about x 0.5.
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Width * 0.4f, Bounds.Height * 1f), 140f, 260f);
					GP.CloseFigure();

					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.4f, Bounds.Top + Bounds.Height * 0.3f, Bounds.Width * 0.2f, Bounds.Height * 0.2f), 160f, 220f);
					GP.CloseFigure();

					GP.AddLine(Bounds.Left + Bounds.Width * 0.4f, Bounds.Top + Bounds.Height * 0.8f, Bounds.Left + Bounds.Width * 0.6f, Bounds.Top + Bounds.Height * 0.8f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.51f, Bounds.Top + Bounds.Height * 0.95f, Bounds.Left + Bounds.Width * 0.49f, Bounds.Top + Bounds.Height * 0.95f);
					GP.CloseFigure();

					// This side piece mirrors the one at 1148: the start angle 225 reflects to
					// 315, the sweep sign flips, and its line x values 0.28 and 0.27 reflect to
					// 0.72 and 0.73.
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.05f, Bounds.Top + Bounds.Height * 0.75f, Bounds.Width * 0.1f, Bounds.Height * 0.1f), 225f, -160f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.28f, Bounds.Top + Bounds.Height * 0.77f, Bounds.Left + Bounds.Width * 0.27f, Bounds.Top + Bounds.Height * 0.5f);
					GP.CloseFigure();

					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.85f, Bounds.Top + Bounds.Height * 0.75f, Bounds.Width * 0.1f, Bounds.Height * 0.1f), 315f, 160f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.72f, Bounds.Top + Bounds.Height * 0.77f, Bounds.Left + Bounds.Width * 0.73f, Bounds.Top + Bounds.Height * 0.5f);
					GP.CloseFigure();
					break;

				case Symbols.ZoomIn:
					// The lens ring is smaller than Search's, 0.5 and 0.4 across and centred at
					// 0.35. Next is a 0.033 circle centred about 0.267 from the lens centre, so
					// its edge just touches the outer circle. A plus follows in the 0.2 to 0.5
					// square, with six lines, twelve corners and arms 0.1 thick.
					GP.AddEllipse(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Width * 0.5f, Bounds.Height * 0.5f);
					GP.AddEllipse(Bounds.Left + Bounds.Width * 0.15f, Bounds.Top + Bounds.Height * 0.15f, Bounds.Width * 0.4f, Bounds.Height * 0.4f);

					GP.AddEllipse(Bounds.Left + Bounds.Width * 0.522f, Bounds.Top + Bounds.Height * 0.522f, Bounds.Width * 0.033f, Bounds.Height * 0.033f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.2f, Bounds.Left + Bounds.Width * 0.4f, Bounds.Top + Bounds.Height * 0.2f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.4f, Bounds.Top + Bounds.Height * 0.3f, Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.3f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.4f, Bounds.Left + Bounds.Width * 0.4f, Bounds.Top + Bounds.Height * 0.4f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.4f, Bounds.Top + Bounds.Height * 0.5f, Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.5f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.4f, Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.4f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.3f, Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.3f);

					GP.CloseFigure();

					// These two lines come after the plus has been closed. Nothing closes them
					// before the break, so they end the path as an open four-corner figure.
					GP.AddLine(Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.6f,
						Bounds.Left + Bounds.Width * 0.6f, Bounds.Top + Bounds.Height * 0.5f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.9f, Bounds.Top + Bounds.Height * 0.8f,
						Bounds.Left + Bounds.Width * 0.8f, Bounds.Top + Bounds.Height * 0.9f);

					break;

				case Symbols.ZoomOut:
					// The lens, small circle and final two lines are the same as ZoomIn's. Only
					// the plus is replaced, by a bar 0.2 to 0.5 across and 0.3 to 0.4 down.
					GP.AddEllipse(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Width * 0.5f, Bounds.Height * 0.5f);
					GP.AddEllipse(Bounds.Left + Bounds.Width * 0.15f, Bounds.Top + Bounds.Height * 0.15f, Bounds.Width * 0.4f, Bounds.Height * 0.4f);

					GP.AddEllipse(Bounds.Left + Bounds.Width * 0.522f, Bounds.Top + Bounds.Height * 0.522f, Bounds.Width * 0.033f, Bounds.Height * 0.033f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.3f,
						Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.3f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.4f,
						Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.4f);

					GP.CloseFigure();

					GP.AddLine(Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.6f,
						Bounds.Left + Bounds.Width * 0.6f, Bounds.Top + Bounds.Height * 0.5f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.9f, Bounds.Top + Bounds.Height * 0.8f,
						Bounds.Left + Bounds.Width * 0.8f, Bounds.Top + Bounds.Height * 0.9f);

					break;

				case Symbols.ArrowUturnLeft:
				case Symbols.RotateACW:
					// Two lines meet at the point (0.1, 0.35), and two arcs continue from the
					// lower end at (0.4, 0.65). RotateCW below is the exact mirror about x 0.5:
					// every x becomes 1 - x, start angles reflect (20 becomes 160), and sweep
					// signs flip.
					GP.AddLine(Bounds.Left + Bounds.Width * 0.4f, Bounds.Top + Bounds.Height * 0.05f,
						Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.35f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.35f,
						Bounds.Left + Bounds.Width * 0.4f, Bounds.Top + Bounds.Height * 0.65f);

					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.45f, Bounds.Width * 0.6f, Bounds.Height * 0.6f),
						270, 110);
					// This box runs from -0.1 to 0.9 across and 0.25 to 1.25 down, so it reaches
					// past Bounds.Left and Bounds.Bottom; only the 110-degree arc on it is traced.
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * -0.1f, Bounds.Top + Bounds.Height * 0.25f, Bounds.Width * 1f, Bounds.Height * 1f),
						20, -110);

					GP.CloseFigure();
					break;

				case Symbols.RotateCW:
					GP.AddLine(Bounds.Left + Bounds.Width * 0.6f, Bounds.Top + Bounds.Height * 0.05f,
						Bounds.Left + Bounds.Width * 0.9f, Bounds.Top + Bounds.Height * 0.35f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.9f, Bounds.Top + Bounds.Height * 0.35f,
						Bounds.Left + Bounds.Width * 0.6f, Bounds.Top + Bounds.Height * 0.65f);

					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.45f, Bounds.Width * 0.6f, Bounds.Height * 0.6f),
						270, -110);
					// In the mirrored version this box runs from 0.1 to 1.1 across, so it reaches
					// past Bounds.Right.
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.25f, Bounds.Width * 1f, Bounds.Height * 1f),
						160, 110);

					GP.CloseFigure();
					break;

				case Symbols.Star:
					// Five lines give the ten corners of a five-pointed star, alternating outer
					// tip and inner corner clockwise from the top tip (0.5, 0.1). Matching x
					// values are symmetric about 0.5: 0.383 and 0.617, 0.31 and 0.69, 0.265 and
					// 0.735, 0.12 and 0.88.
					GP.AddLine(Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.1f,
						Bounds.Left + Bounds.Width * 0.617f, Bounds.Top + Bounds.Height * 0.338f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.88f, Bounds.Top + Bounds.Height * 0.376f,
						Bounds.Left + Bounds.Width * 0.69f, Bounds.Top + Bounds.Height * 0.562f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.735f, Bounds.Top + Bounds.Height * 0.824f,
						Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.7f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.265f, Bounds.Top + Bounds.Height * 0.824f,
						Bounds.Left + Bounds.Width * 0.31f, Bounds.Top + Bounds.Height * 0.562f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.12f, Bounds.Top + Bounds.Height * 0.376f,
						Bounds.Left + Bounds.Width * 0.383f, Bounds.Top + Bounds.Height * 0.338f);
					GP.CloseFigure();
					break;

				case Symbols.Spike:
					// The sawtooth covers all four edges as one run of lines with no CloseFigure,
					// taking the sides in the order top, right, bottom, left. Each side has a
					// corner line and then seven teeth. Each tooth starts on the edge and ends
					// 0.05 further along and 0.1 inward.
					GP.AddLine(Bounds.Left + Bounds.Width * 0.025f, Bounds.Top + Bounds.Height * 0.025f,
						Bounds.Left + Bounds.Width * 0.15f, Bounds.Top + Bounds.Height * 0.1f);

					// X takes 0.2, 0.3 and so on up to 0.8, seven values; the next, about 0.9,
					// fails the 0.85 test. The limit sits halfway between steps, so rounding in
					// the repeated float additions cannot change the count. The last top tooth
					// ends at (0.85, 0.1).
					for (float X = 0.2f; X < 0.85; X += 0.1f)
						GP.AddLine(Bounds.Left + Bounds.Width * X, Bounds.Top + Bounds.Height * 0,
							Bounds.Left + Bounds.Width * (X + 0.05f), Bounds.Top + Bounds.Height * 0.1f);

					GP.AddLine(Bounds.Right - Bounds.Width * 0.025f, Bounds.Top + Bounds.Height * 0.025f,
						Bounds.Left + Bounds.Width * 0.9f, Bounds.Top + Bounds.Height * 0.15f);

					// The right side uses the same steps in y, with teeth running inward to x 0.9.
					// The bottom and left loops measure from Right and Bottom, so their teeth
					// continue around in the same clockwise direction.
					for (float Y = 0.2f; Y < 0.85; Y += 0.1f)
						GP.AddLine(Bounds.Right, Bounds.Top + Bounds.Height * Y,
							Bounds.Left + Bounds.Width * 0.9f, Bounds.Top + Bounds.Height * (0.05f + Y));

					GP.AddLine(Bounds.Right - Bounds.Width * 0.025f, Bounds.Bottom - Bounds.Height * 0.025f,
						Bounds.Left + Bounds.Width * 0.85f, Bounds.Bottom - Bounds.Height * 0.1f);

					for (float X = 0.2f; X < 0.85; X += 0.1f)
						GP.AddLine(Bounds.Right - Bounds.Width * X, Bounds.Bottom,
							Bounds.Right - Bounds.Width * (X + 0.05f), Bounds.Bottom - Bounds.Height * 0.1f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.025f, Bounds.Bottom - Bounds.Height * 0.025f,
						Bounds.Left + Bounds.Width * 0.1f, Bounds.Bottom - Bounds.Height * 0.15f);

					for (float Y = 0.2f; Y < 0.85; Y += 0.1f)
						GP.AddLine(Bounds.Left, Bounds.Bottom - Bounds.Height * Y,
							Bounds.Left + Bounds.Width * 0.1f, Bounds.Bottom - Bounds.Height * (0.05f + Y));

					break;

				case Symbols.Mail:
					// The outer rectangle runs from 0.1 to 0.9 across and 0.2 to 0.8 down. A frame
					// of two nested rectangles (0.69 to 0.88 and 0.71 to 0.86) sits at its top
					// right. Three bars 0.03 tall follow at 0.1 spacing, shortening from 0.34 to
					// 0.26 wide, then a 0.07 circle over an arc inside the frame.
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.2f, Bounds.Width * 0.8f, Bounds.Height * 0.6f));

					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.69f, Bounds.Top + Bounds.Height * 0.22f, Bounds.Width * 0.19f, Bounds.Height * 0.22f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.71f, Bounds.Top + Bounds.Height * 0.24f, Bounds.Width * 0.15f, Bounds.Height * 0.18f));

					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.28f, Bounds.Top + Bounds.Height * 0.4f, Bounds.Width * 0.34f, Bounds.Height * 0.03f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.28f, Bounds.Top + Bounds.Height * 0.5f, Bounds.Width * 0.3f, Bounds.Height * 0.03f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.28f, Bounds.Top + Bounds.Height * 0.6f, Bounds.Width * 0.26f, Bounds.Height * 0.03f));

					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.75f, Bounds.Top + Bounds.Height * 0.26f, Bounds.Width * 0.07f, Bounds.Height * 0.07f));
					// The arc sweeps 190 from 175, and CloseFigure joins its two ends with a
					// straight chord.
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.73f, Bounds.Top + Bounds.Height * 0.33f, Bounds.Width * 0.11f, Bounds.Height * 0.15f), 175, 190);

					GP.CloseFigure();
					break;

				case Symbols.Key:
					// The bar runs from 0.5 to 0.9 across at 0.45 to 0.55 down, with a 0.15-wide
					// block below its right end. The ring is two circles, 0.4 and 0.2 across,
					// centred at (0.3, 0.5), so the bar starts exactly where the outer circle ends
					// at x 0.5.
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.45f, Bounds.Width * 0.4f, Bounds.Height * 0.1f));
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.75f, Bounds.Top + Bounds.Height * 0.55f, Bounds.Width * 0.15f, Bounds.Height * 0.1f));
					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.3f, Bounds.Width * 0.4f, Bounds.Height * 0.4f));
					GP.AddEllipse(new RectangleF(Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.4f, Bounds.Width * 0.2f, Bounds.Height * 0.2f));
					break;

				case Symbols.Lock:
					// This is one figure: an arc on a 0.4 box sweeping 290 from 125, then a base
					// line at 0.9 from x 0.7 to 0.3. CloseFigure joins the base back to where the
					// arc began.
					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Width * 0.4f, Bounds.Height * 0.4f), 125, 290);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.7f, Bounds.Top + Bounds.Height * 0.9f, Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.9f);
					GP.CloseFigure();
					break;

				case Symbols.Sun:
					// Cx, Cy and R are fractions of the size, not units: the disc is centred on
					// the middle with radius 0.3.
					float Cx = 0.5f;
					float Cy = 0.5f;
					float R = 0.3f;

					GP.AddEllipse(Bounds.Left + Bounds.Width * (Cx - R), Bounds.Top + Bounds.Height * (Cy - R), Bounds.Width * (R + R), Bounds.Height * (R + R));

					// The loop draws eight rays at 45-degree steps, each a closed figure. A ray is
					// an arc on radius 1.25R (0.375) from 45X through 11.25 degrees, then an arc
					// on radius 2R (0.6) from 45X + 11.25 back by -11.25, so both arcs cover the
					// same angles. The outer box starts at Cx - 2R = -0.1: with Width 100, the
					// rays reach x -10 and 110.
					for (int X = 0; X < 8; X++)
					{
						GP.AddArc(Bounds.Left + Bounds.Width * (Cx - R * 1.25f), Bounds.Top + Bounds.Height * (Cy - R * 1.25f), Bounds.Width * (R * 2.5f), Bounds.Height * (R * 2.5f), (float)(45f * X), (float)(11.25));
						GP.AddArc(Bounds.Left + Bounds.Width * (Cx - R * 2), Bounds.Top + Bounds.Height * (Cy - R * 2), Bounds.Width * (R * 4), Bounds.Height * (R * 4), (float)(45 * (X + 0.25)), (float)(-11.25));
						GP.CloseFigure();
					}

					break;

				case Symbols.Mountain:
					// A smaller copy of the Sun construction is centred at (0.9, 0.2) with radius
					// 0.07. Its rays use radii 1.5 and 2.5 times that, and the box widths Ar * 3
					// and Ar * 5 are those diameters. The outer ray box ends at 0.9 + 0.175 =
					// 1.075, past the right edge.
					float Ax = 0.9f;
					float Ay = 0.2f;
					float Ar = 0.07f;

					GP.AddEllipse(Bounds.Left + Bounds.Width * (Ax - Ar), Bounds.Top + Bounds.Height * (Ay - Ar), Bounds.Width * (Ar + Ar), Bounds.Height * (Ar + Ar));

					for (int X = 0; X < 8; X++)
					{
						GP.AddArc(Bounds.Left + Bounds.Width * (Ax - Ar * 1.5f), Bounds.Top + Bounds.Height * (Ay - Ar * 1.5f), Bounds.Width * (Ar + Ar + Ar), Bounds.Height * (Ar + Ar + Ar), (float)(45f * X), (float)(11.25));
						GP.AddArc(Bounds.Left + Bounds.Width * (Ax - Ar * 2.5f), Bounds.Top + Bounds.Height * (Ay - Ar * 2.5f), Bounds.Width * (Ar * 5), Bounds.Height * (Ar * 5), (float)(45 * (X + 0.25)), (float)(-11.25));
						GP.CloseFigure();
					}

					// Three lines give six corners: from the bottom-left corner up to (0.3, 0.3),
					// from (0.6, 0.8) up to (0.75, 0.5), and from (0.95, 0.8) to the bottom-right
					// corner. CloseFigure runs along the bottom edge. The next figure is a second
					// outline inside this one, with its low points at y 0.96.
					GP.AddLine(Bounds.Left, Bounds.Bottom, Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.3f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.6f, Bounds.Top + Bounds.Height * 0.8f, Bounds.Left + Bounds.Width * 0.75f, Bounds.Top + Bounds.Height * 0.5f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.95f, Bounds.Top + Bounds.Height * 0.8f, Bounds.Left + Bounds.Width * 1f, Bounds.Top + Bounds.Height * 1f);
					GP.CloseFigure();

					GP.AddLine(Bounds.Left + Bounds.Width * 0.06f, Bounds.Top + Bounds.Height * 0.96f, Bounds.Left + Bounds.Width * 0.25f, Bounds.Top + Bounds.Height * 0.55f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.4f, Bounds.Top + Bounds.Height * 0.55f, Bounds.Left + Bounds.Width * 0.6f, Bounds.Top + Bounds.Height * 0.9f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.74f, Bounds.Top + Bounds.Height * 0.58f, Bounds.Left + Bounds.Width * 0.77f, Bounds.Top + Bounds.Height * 0.58f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.92f, Bounds.Top + Bounds.Height * 0.82f, Bounds.Left + Bounds.Width * 0.95f, Bounds.Top + Bounds.Height * 0.96f);
					GP.CloseFigure();
					break;

				case Symbols.Star8:
					// The centre and both radii are truncated to whole units, and the radius comes
					// from the smaller half-size, so the star stays round in non-square Bounds.
					// The (int) cast truncates toward zero, which for negative coordinates rounds
					// up rather than down. Worked example with Bounds (0, 0, 30, 20): centre (15,
					// 10), R = 10, inner radius (int)7.5 = 7.
					float Star8CX = (int)(Bounds.Left + Bounds.Width / 2);
					float Star8CY = (int)(Bounds.Top + Bounds.Height / 2);
					int Star8R = (int)Math.Min(Bounds.Width / 2, Bounds.Height / 2);
					int Star8NR = (int)(Star8R * 0.75);

					// Each pass adds one tip at c/8 of a full turn and one inner point half a step
					// later. With the numbers above, c = 0 gives the tip (25, 10) and an inner
					// point at 22.5 degrees, about (21.47, 12.68). Eight passes give sixteen
					// corners, and CloseFigure joins the last inner point to the first tip.
					for (int Star8C = 0; Star8C < 8; Star8C++)
					{
						GP.AddLine(
							Star8CX + (float)(Star8R * Math.Cos(2 * Math.PI * (Star8C / 8f))),
							Star8CY + (float)(Star8R * Math.Sin(2 * Math.PI * (Star8C / 8f))),
							Star8CX + (float)(Star8NR * Math.Cos(2 * Math.PI * ((Star8C + 0.5) / 8f))),
							Star8CY + (float)(Star8NR * Math.Sin(2 * Math.PI * ((Star8C + 0.5) / 8f)))
						);
					}

					GP.CloseFigure();
					break;

				case Symbols.Star16:
					// This is the Star8 construction with sixteen tips. Tips fall every 22.5
					// degrees with inner points 11.25 degrees after each, and the inner radius is
					// again 0.75 of R, truncated.
					float Star16CX = (int)(Bounds.Left + Bounds.Width / 2);
					float Star16CY = (int)(Bounds.Top + Bounds.Height / 2);
					int Star16R = (int)Math.Min(Bounds.Width / 2, Bounds.Height / 2);
					int Star16NR = (int)(Star16R * 0.75);

					for (int Star16C = 0; Star16C < 16; Star16C++)
					{
						GP.AddLine(
							Star16CX + (float)(Star16R * Math.Cos(2 * Math.PI * (Star16C / 16f))),
							Star16CY + (float)(Star16R * Math.Sin(2 * Math.PI * (Star16C / 16f))),
							Star16CX + (float)(Star16NR * Math.Cos(2 * Math.PI * ((Star16C + 0.5) / 16f))),
							Star16CY + (float)(Star16NR * Math.Sin(2 * Math.PI * ((Star16C + 0.5) / 16f)))
						);
					}

					GP.CloseFigure();
					break;

				case Symbols.Cog:
					// The centre goes through Tools.RoundDouble instead of the (int) truncation
					// that Star8 uses. The outer radius is 0.9 of the smaller half-size,
					// truncated; the inner tooth radius is 0.85 of that and the hub 0.65. Worked
					// example with 40 by 40 Bounds: R = 18, CogNR1 = (int)15.3 = 15, CogNR2 =
					// (int)11.7 = 11.
					int CogCX = Tools.RoundDouble(Bounds.Left + Bounds.Width / 2);
					int CogCY = Tools.RoundDouble(Bounds.Top + Bounds.Height / 2);
					int CogR = (int)(0.9 * Math.Min(Bounds.Width / 2, Bounds.Height / 2));
					int CogNR1 = (int)(CogR * 0.85);
					int CogNR2 = (int)(CogR * 0.65);

					// For each of the 16 teeth, the first line is a chord on radius R from angle
					// c/16 to (c + 0.5)/16, and the second a chord on CogNR1 from (c + 0.5)/16 to
					// (c + 1)/16. The radial step between one call's end and the next call's start
					// forms each tooth side, so teeth and gaps each cover 11.25 degrees.
					for (int c = 0; c < 16; c++)
					{
						GP.AddLine(
							CogCX + (float)(CogR * Math.Cos(2 * Math.PI * (c / 16f))),
							CogCY + (float)(CogR * Math.Sin(2 * Math.PI * (c / 16f))),
							CogCX + (float)(CogR * Math.Cos(2 * Math.PI * ((c + 0.5) / 16f))),
							CogCY + (float)(CogR * Math.Sin(2 * Math.PI * ((c + 0.5) / 16f)))
						);

						GP.AddLine(
							CogCX + (float)(CogNR1 * Math.Cos(2 * Math.PI * ((c + 0.5) / 16f))),
							CogCY + (float)(CogNR1 * Math.Sin(2 * Math.PI * ((c + 0.5) / 16f))),
							CogCX + (float)(CogNR1 * Math.Cos(2 * Math.PI * ((c + 1) / 16f))),
							CogCY + (float)(CogNR1 * Math.Sin(2 * Math.PI * ((c + 1) / 16f)))
						);
					}

					GP.CloseFigure();
					// The hub is a separate figure after the closed gear outline. Its width and
					// height are both 2 * CogNR2, so it stays circular even in non-square Bounds.
					GP.AddEllipse((float)(CogCX - CogNR2), (float)(CogCY - CogNR2), (float)(CogNR2 + CogNR2), (float)(CogNR2 + CogNR2));
					break;

				case Symbols.Shutdown:
					// Two vertical lines and CloseFigure make a bar 0.42 to 0.58 wide and 0.3 to
					// 0.7 tall. A ring follows, built from an ellipse filling Bounds and one 0.8
					// of it. The ellipses follow Bounds exactly, so non-square Bounds give an oval
					// ring.
					GP.AddLine(Bounds.Left + Bounds.Width * 0.42f, Bounds.Top + Bounds.Height * 0.3f, Bounds.Left + Bounds.Width * 0.42f, Bounds.Top + Bounds.Height * 0.7f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.58f, Bounds.Top + Bounds.Height * 0.7f, Bounds.Left + Bounds.Width * 0.58f, Bounds.Top + Bounds.Height * 0.3f);
					GP.CloseFigure();

					GP.AddEllipse(Bounds.Left, Bounds.Top, Bounds.Width, Bounds.Height);
					GP.AddEllipse(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Width * 0.8f, Bounds.Height * 0.8f);
					break;

				case Symbols.Cursor:
					// Four lines give eight corners: down the left side from (0.1, 0) to (0.1,
					// 0.8), along to the bottom point (0.525, 1), back up from (0.725, 0.925) to
					// (0.55, 0.6), across to (0.85, 0.5), then along the long edge to (0.1, 0),
					// the point the figure started from.
					GP.AddLine(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top,
						Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.8f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.7f,
						Bounds.Left + Bounds.Width * 0.525f, Bounds.Bottom);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.725f, Bounds.Top + Bounds.Height * 0.925f,
						Bounds.Left + Bounds.Width * 0.55f, Bounds.Top + Bounds.Height * 0.6f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.85f, Bounds.Top + Bounds.Height * 0.5f,
						Bounds.Left + Bounds.Width * 0.1f, Bounds.Top);

					GP.CloseFigure();
					break;

				case Symbols.Enter:
					// The head runs from (0.35, 0.3) to its point at (0, 0.65) and on to (0.35,
					// 1). The lower edge is at 0.775, the upright between x 0.65 and 0.9 rises to
					// 0.1, and the upper edge at 0.525 returns to (0.35, 0.3). The last line
					// therefore ends where the first began.
					GP.AddLine(Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.3f,
						Bounds.Left, Bounds.Top + Bounds.Height * 0.65f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.35f, Bounds.Bottom,
						Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.775f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.9f, Bounds.Top + Bounds.Height * 0.775f,
						Bounds.Left + Bounds.Width * 0.9f, Bounds.Top + Bounds.Height * 0.1f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.65f, Bounds.Top + Bounds.Height * 0.1f,
						Bounds.Left + Bounds.Width * 0.65f, Bounds.Top + Bounds.Height * 0.525f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.525f,
						Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.3f);

					GP.CloseFigure();
					break;

				case Symbols.ParentFolder:
					// The first three lines and CloseFigure repeat Folder exactly, so both symbols
					// share the same outer outline.
					GP.AddLine(
						Bounds.Left,
						Bounds.Top,
						Bounds.Left + Bounds.Width * 0.4f,
						Bounds.Top
					);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.5f,
						Bounds.Top + Bounds.Height * 0.2f,
						Bounds.Right,
						Bounds.Top + Bounds.Height * 0.2f
					);

					GP.AddLine(
						Bounds.Right,
						Bounds.Bottom,
						Bounds.Left,
						Bounds.Bottom
					);

					GP.CloseFigure();

					// The second figure is an arrow outline shaped like Parent's. It is placed
					// between 0.2 and 0.95 of the height and 0.05 to 0.8 across, so it sits inside
					// the folder body below the lid line at 0.2.
					GP.AddLine(Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.2f,
						Bounds.Left + Bounds.Width * 0.65f, Bounds.Top + Bounds.Height * 0.55f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.45f, Bounds.Top + Bounds.Height * 0.55f,
						Bounds.Left + Bounds.Width * 0.45f, Bounds.Top + Bounds.Height * 0.75f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.8f, Bounds.Top + Bounds.Height * 0.75f,
						Bounds.Left + Bounds.Width * 0.8f, Bounds.Top + Bounds.Height * 0.95f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.25f, Bounds.Top + Bounds.Height * 0.95f,
						Bounds.Left + Bounds.Width * 0.25f, Bounds.Top + Bounds.Height * 0.55f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.05f, Bounds.Top + Bounds.Height * 0.55f,
						Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.2f);

					GP.CloseFigure();
					break;

				case Symbols.Delete:
					// A cross outline within x 0.3 to 0.9 and y 0.2 to 0.8 is built from six lines
					// like Close's. Its notch points are (0.6, 0.4) at the top, (0.695, 0.5) on
					// the right, (0.6, 0.595) at the bottom and (0.5, 0.5) on the left.
					GP.AddLine(Bounds.Left + Bounds.Width * 0.6f, Bounds.Top + Bounds.Height * 0.4f,
						Bounds.Left + Bounds.Width * 0.8f, Bounds.Top + Bounds.Height * 0.2f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.9f, Bounds.Top + Bounds.Height * 0.3f,
						Bounds.Left + Bounds.Width * 0.695f, Bounds.Top + Bounds.Height * 0.5f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.9f, Bounds.Top + Bounds.Height * 0.7f,
						Bounds.Left + Bounds.Width * 0.8f, Bounds.Top + Bounds.Height * 0.8f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.6f, Bounds.Top + Bounds.Height * 0.595f,
						Bounds.Left + Bounds.Width * 0.4f, Bounds.Top + Bounds.Height * 0.8f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.7f,
						Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.5f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.3f, Bounds.Top + Bounds.Height * 0.3f,
						Bounds.Left + Bounds.Width * 0.4f, Bounds.Top + Bounds.Height * 0.2f);

					GP.CloseFigure();

					// The outline around the cross is a box from x 0.25 to the right edge, between
					// y 0.125 and 0.875, pointed on the left at (0, 0.5). The third line starts
					// where the second ends, and CloseFigure adds the upper slope from (0, 0.5)
					// back to (0.25, 0.125).
					GP.AddLine(Bounds.Left + Bounds.Width * 0.25f, Bounds.Top + Bounds.Height * 0.125f,
						Bounds.Left + Bounds.Width * 1f, Bounds.Top + Bounds.Height * 0.125f);
					GP.AddLine(Bounds.Left + Bounds.Width * 1f, Bounds.Top + Bounds.Height * 0.875f,
						Bounds.Left + Bounds.Width * 0.25f, Bounds.Top + Bounds.Height * 0.875f);
					GP.AddLine(Bounds.Left + Bounds.Width * 0.25f, Bounds.Top + Bounds.Height * 0.875f,
						Bounds.Left, Bounds.Top + Bounds.Height * 0.5f);

					GP.CloseFigure();
					break;

				case Symbols.More:
					// Three 0.2 dots sit at x 0.1, 0.4 and 0.7, 0.3 apart and centred vertically.
					GP.AddEllipse(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.4f, Bounds.Width * 0.2f, Bounds.Height * 0.2f);
					GP.AddEllipse(Bounds.Left + Bounds.Width * 0.4f, Bounds.Top + Bounds.Height * 0.4f, Bounds.Width * 0.2f, Bounds.Height * 0.2f);
					GP.AddEllipse(Bounds.Left + Bounds.Width * 0.7f, Bounds.Top + Bounds.Height * 0.4f, Bounds.Width * 0.2f, Bounds.Height * 0.2f);
					break;

				case Symbols.Moon:
					// The outer arc uses the full Bounds ellipse, 240 degrees from 60. The inner
					// arc uses a 0.7 box offset 0.35 right and 0.15 down, traced back from 300 by
					// -240, so it starts at the angle where the outer arc ends. No CloseFigure is
					// called.
					GP.AddArc(Bounds.Left, Bounds.Top, Bounds.Width, Bounds.Height, 60, 240);
					GP.AddArc(Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.15f, Bounds.Width * 0.7f, Bounds.Height * 0.7f, 300, -240);
					break;

				case Symbols.BarChart:
					// Four bars 0.15 wide stand on y 0.9 at a 0.2 pitch. Their heights of 0.3,
					// 0.4, 0.7 and 0.55 put their tops at 0.6, 0.5, 0.2 and 0.35.
					GP.AddRectangle(new RectangleF(
						Bounds.Left + Bounds.Width * 0.125f, Bounds.Top + Bounds.Height * 0.6f,
						Bounds.Width * 0.15f, Bounds.Height * 0.3f));

					GP.AddRectangle(new RectangleF(
						Bounds.Left + Bounds.Width * 0.325f, Bounds.Top + Bounds.Height * 0.5f,
						Bounds.Width * 0.15f, Bounds.Height * 0.4f));

					GP.AddRectangle(new RectangleF(
						Bounds.Left + Bounds.Width * 0.525f, Bounds.Top + Bounds.Height * 0.2f,
						Bounds.Width * 0.15f, Bounds.Height * 0.7f));

					GP.AddRectangle(new RectangleF(
						Bounds.Left + Bounds.Width * 0.725f, Bounds.Top + Bounds.Height * 0.35f,
						Bounds.Width * 0.15f, Bounds.Height * 0.55f));
					break;

				case Symbols.MacCommand:
					// A 0.1 centre square comes first. Then one outline of four 0.45 corner loops,
					// each a 270-degree arc, is joined by short 0.1 straights. The start angles
					// 180, 270, 0 and 90 advance a quarter turn per loop as the outline goes top
					// right, bottom right, bottom left, top left.
					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * 0.45f,
						Bounds.Top + Bounds.Height * 0.45f, Bounds.Width * 0.1f,
						Bounds.Height * 0.1f));

					// This is the top straight from (0.45, 0.35) to (0.55, 0.35). The other three
					// straights lie on x 0.65, y 0.65 and x 0.35.
					GP.AddLine(Bounds.Left + Bounds.Width * 0.45f, Bounds.Top + Bounds.Height * 0.35f,
						Bounds.Left + Bounds.Width * 0.55f, Bounds.Top + Bounds.Height * 0.35f);

					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.55f, Bounds.Top + Bounds.Height * 0, Bounds.Width * 0.45f, Bounds.Height * 0.45f), 180f, 270f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.65f, Bounds.Top + Bounds.Height * 0.45f,
						Bounds.Left + Bounds.Width * 0.65f, Bounds.Top + Bounds.Height * 0.55f);

					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.55f, Bounds.Top + Bounds.Height * 0.55f, Bounds.Width * 0.45f, Bounds.Height * 0.45f), 270f, 270f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.55f, Bounds.Top + Bounds.Height * 0.65f,
						Bounds.Left + Bounds.Width * 0.45f, Bounds.Top + Bounds.Height * 0.65f);

					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0, Bounds.Top + Bounds.Height * 0.55f, Bounds.Width * 0.45f, Bounds.Height * 0.45f), 0f, 270f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.55f,
						Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.45f);

					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0, Bounds.Top + Bounds.Height * 0, Bounds.Width * 0.45f, Bounds.Height * 0.45f), 90f, 270f);

					GP.CloseFigure();

					// __________________________________________________________

					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.65f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Width * 0.25f, Bounds.Height * 0.25f), 180f, 270f);

					// Each inner loop is a 0.25 arc of 270 degrees inside its outer loop, followed
					// by a zero-length line that adds only a corner point, here (0.65, 0.35),
					// before CloseFigure. The next three blocks do the same at the other corners.
					GP.AddLine(Bounds.Left + Bounds.Width * 0.65f, Bounds.Top + Bounds.Height * 0.35f,
						Bounds.Left + Bounds.Width * 0.65f, Bounds.Top + Bounds.Height * 0.35f);

					GP.CloseFigure();

					// __________________________________________________________

					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.65f, Bounds.Top + Bounds.Height * 0.65f, Bounds.Width * 0.25f, Bounds.Height * 0.25f), 270f, 270f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.65f, Bounds.Top + Bounds.Height * 0.65f,
						Bounds.Left + Bounds.Width * 0.65f, Bounds.Top + Bounds.Height * 0.65f);

					GP.CloseFigure();

					// __________________________________________________________

					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.65f, Bounds.Width * 0.25f, Bounds.Height * 0.25f), 0f, 270f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.65f,
						Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.65f);

					GP.CloseFigure();

					// __________________________________________________________

					GP.AddArc(new RectangleF(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.1f, Bounds.Width * 0.25f, Bounds.Height * 0.25f), 90f, 270f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.35f,
						Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.35f);

					GP.CloseFigure();
					break;

				case Symbols.MacShift:
					// The outer arrow runs from the apex (0.5, 0.1) to the right edge at 0.6, with
					// a stem 0.25 to 0.75 down to 0.9, and its last line already ends back at the
					// apex. The second figure is the same arrow inset: apex at 0.23, head base at
					// 0.5 from 0.23 to 0.77, and stem 0.35 to 0.65 down to 0.8.
					GP.AddLine(Bounds.Left + Bounds.Width * .5f, Bounds.Top + Bounds.Height * .1f, Bounds.Left + Bounds.Width * 1, Bounds.Top + Bounds.Height * .6f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.75f, Bounds.Top + Bounds.Height * 0.6f,
						Bounds.Left + Bounds.Width * 0.75f, Bounds.Top + Bounds.Height * 0.9f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.25f, Bounds.Top + Bounds.Height * 0.9f,
						Bounds.Left + Bounds.Width * 0.25f, Bounds.Top + Bounds.Height * 0.6f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0f, Bounds.Top + Bounds.Height * 0.6f, Bounds.Left + Bounds.Width * .5f, Bounds.Top + Bounds.Height * .1f);
					GP.CloseFigure();

					// __________________________________________________________

					GP.AddLine(Bounds.Left + Bounds.Width * .5f, Bounds.Top + Bounds.Height * .23f, Bounds.Left + Bounds.Width * .77f, Bounds.Top + Bounds.Height * .5f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.65f, Bounds.Top + Bounds.Height * 0.5f,
						Bounds.Left + Bounds.Width * 0.65f, Bounds.Top + Bounds.Height * 0.8f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.8f,
						Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.5f);

					GP.AddLine(Bounds.Left + Bounds.Width * .23f, Bounds.Top + Bounds.Height * 0.5f, Bounds.Left + Bounds.Width * .5f, Bounds.Top + Bounds.Height * .23f);
					GP.CloseFigure();
					break;

				case Symbols.MacAlt:
					// Four lines give eight corners: a top bar from x 0 to 0.35, 0.1 tall, and a
					// bottom bar from 0.65 to 1 between 0.9 and 1.0. The two slanted edges, from
					// (0.35, 0) to (0.715, 0.9) and from (0.65, 1) to (0.285, 0.1), are the spans
					// between calls and run parallel.
					GP.AddLine(
						Bounds.Left + Bounds.Width * 0f,
						Bounds.Top + Bounds.Height * 0f,
						Bounds.Left + Bounds.Width * 0.35f,
						Bounds.Top + Bounds.Height * 0f);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 0.715f,
						Bounds.Top + Bounds.Height * 0.9f,
						Bounds.Left + Bounds.Width * 1f,
						Bounds.Top + Bounds.Height * 0.9f);

					GP.AddLine(
						Bounds.Left + Bounds.Width * 1f,
						Bounds.Top + Bounds.Height * 1f,
						Bounds.Left + Bounds.Width * 0.65f,
						Bounds.Top + Bounds.Height * 1f);

					GP.AddLine(Bounds.Left + Bounds.Width * 0.285f,
						Bounds.Top + Bounds.Height * .1f, Bounds.Left + Bounds.Width * 0f,
						Bounds.Top + Bounds.Height * .1f);

					GP.CloseFigure();

					// __________________________________________________________

					GP.AddRectangle(new RectangleF(Bounds.Left + Bounds.Width * .65f, Bounds.Top, Bounds.Width * .35f, Bounds.Height * .1f));
					break;
			}

			// The path comes back even when no case matched, so the caller gets an empty
			// RenderPath rather than null.
			return GP;
		}

		/// <summary>
		/// Draws one figure in Bounds, with the head arc and body lines closed together. The head
		/// is a 0.3 circle centred at x 0.5 and touching the top. Its arc runs 300 degrees from
		/// 120, leaving the stretch between 60 and 120 untraced. The arms reach 0.1 and 0.9 at
		/// 0.51. Below 0.6 the outline widens to 0.2 to 0.8 at 0.75, with legs at 0.33 to 0.47 and
		/// 0.53 to 0.67 down to Bounds.Bottom.
		/// </summary>
		private static void AddWoman(RenderPath GP, RectangleF Bounds)
		{
			GP.AddArc(Bounds.Left + Bounds.Width * 0.35f, Bounds.Top, Bounds.Width * 0.3f, Bounds.Height * 0.3f, 120f, 300f);
			GP.AddLine(Bounds.Left + Bounds.Width * 0.9f, Bounds.Top + Bounds.Height * 0.51f, Bounds.Left + Bounds.Width * 0.82f, Bounds.Top + Bounds.Height * 0.6f);
			GP.AddLine(Bounds.Left + Bounds.Width * 0.64f, Bounds.Top + Bounds.Height * 0.47f, Bounds.Left + Bounds.Width * 0.63f, Bounds.Top + Bounds.Height * 0.6f);
			GP.AddLine(Bounds.Left + Bounds.Width * 0.8f, Bounds.Top + Bounds.Height * 0.75f, Bounds.Left + Bounds.Width * 0.67f, Bounds.Top + Bounds.Height * 0.75f);
			GP.AddLine(Bounds.Left + Bounds.Width * 0.67f, Bounds.Bottom, Bounds.Left + Bounds.Width * 0.53f, Bounds.Bottom);
			GP.AddLine(Bounds.Left + Bounds.Width * 0.53f, Bounds.Top + Bounds.Height * 0.75f, Bounds.Left + Bounds.Width * 0.47f, Bounds.Top + Bounds.Height * 0.75f);
			GP.AddLine(Bounds.Left + Bounds.Width * 0.47f, Bounds.Bottom, Bounds.Left + Bounds.Width * 0.33f, Bounds.Bottom);
			GP.AddLine(Bounds.Left + Bounds.Width * 0.33f, Bounds.Top + Bounds.Height * 0.75f, Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.75f);
			GP.AddLine(Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.75f, Bounds.Left + Bounds.Width * 0.37f, Bounds.Top + Bounds.Height * 0.6f);
			GP.AddLine(Bounds.Left + Bounds.Width * 0.36f, Bounds.Top + Bounds.Height * 0.47f, Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.6f);
			GP.AddLine(Bounds.Left + Bounds.Width * 0.18f, Bounds.Top + Bounds.Height * 0.6f, Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.51f);
			GP.CloseFigure();
		}

		/// <summary>
		/// The head arc and outer arm points are the same as AddWoman's. Here the sides drop
		/// straight at x 0.35 and 0.65 to 0.65, and the legs spread from (0.5, 0.65) to feet at
		/// 0.15 to 0.3 and 0.7 to 0.85 on the bottom edge.
		/// </summary>
		private static void AddPerson(RenderPath GP, RectangleF Bounds)
		{
			GP.AddArc(Bounds.Left + Bounds.Width * 0.35f, Bounds.Top, Bounds.Width * 0.3f, Bounds.Height * 0.3f, 120f, 300f);
			GP.AddLine(Bounds.Left + Bounds.Width * 0.9f, Bounds.Top + Bounds.Height * 0.51f, Bounds.Left + Bounds.Width * 0.82f, Bounds.Top + Bounds.Height * 0.6f);
			GP.AddLine(Bounds.Left + Bounds.Width * 0.65f, Bounds.Top + Bounds.Height * 0.47f, Bounds.Left + Bounds.Width * 0.65f, Bounds.Top + Bounds.Height * 0.65f);
			GP.AddLine(Bounds.Left + Bounds.Width * 0.85f, Bounds.Bottom, Bounds.Left + Bounds.Width * 0.7f, Bounds.Bottom);
			GP.AddLine(Bounds.Left + Bounds.Width * 0.5f, Bounds.Top + Bounds.Height * 0.65f, Bounds.Left + Bounds.Width * 0.3f, Bounds.Bottom);
			GP.AddLine(Bounds.Left + Bounds.Width * 0.15f, Bounds.Bottom, Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.65f);
			GP.AddLine(Bounds.Left + Bounds.Width * 0.35f, Bounds.Top + Bounds.Height * 0.47f, Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.6f);
			GP.AddLine(Bounds.Left + Bounds.Width * 0.18f, Bounds.Top + Bounds.Height * 0.6f, Bounds.Left + Bounds.Width * 0.1f, Bounds.Top + Bounds.Height * 0.51f);
			GP.CloseFigure();
		}

		/// <summary>
		/// Appends one closed polygon from Points, a flat array of x, y fractions of Bounds: x0,
		/// y0, x1, y1 and so on. Each loop pass steps four floats and draws the line between the
		/// two points it reads. The span from one pass's second point to the next pass's first lies
		/// between calls, as in the hand-written cases. A null Points throws at Points.Length.
		/// </summary>
		private static void AddShape(RenderPath GP, RectangleF Bounds, float[] Points)
		{
			for (int i = 0; i < Points.Length; i += 4)
			{
				// This is true only on a pass with a single point left, which happens when the
				// point count is odd; that point is then drawn back to point 0. Six floats run i =
				// 0 (line p0 to p1) and i = 4 (4 > 3, line p2 to p0). Eight floats never take this
				// branch, so p3 to p0 comes only from CloseFigure. Five floats read Points[5] and
				// throw IndexOutOfRangeException.
				if (i > Points.Length - 3)
				{
					GP.AddLine(
						Bounds.Left + Bounds.Width * Points[i],
						Bounds.Top + Bounds.Height * Points[i + 1],
						Bounds.Left + Bounds.Width * Points[0],
						Bounds.Top + Bounds.Height * Points[1]
					);
				}
				else
				{
					GP.AddLine(
						Bounds.Left + Bounds.Width * Points[i],
						Bounds.Top + Bounds.Height * Points[i + 1],
						Bounds.Left + Bounds.Width * Points[i + 2],
						Bounds.Top + Bounds.Height * Points[i + 3]
					);
				}
			}

			// An empty array adds no lines but still reaches this CloseFigure.
			GP.CloseFigure();
		}

		/// <summary>
		/// Builds a seven-point upward arrow in Bounds and rotates it by Angle about the centre of
		/// Bounds before adding it. The tip is at the top centre, the barbs reach 0.2 and 0.8 at y
		/// 0.3, and the shaft runs 0.4 to 0.6 down to Bounds.Bottom. The turn keeps Bounds' own
		/// proportions, so in Bounds (0, 0, 100, 50) at 90 the barbs, 30 from centre, land at y -5
		/// and 55.
		/// </summary>
		private static void AddArrow(RectangleF Bounds, RenderPath GP, int Angle)
		{
			float Mx = Bounds.Width * 0.5f;
			float My = Bounds.Height * 0.5f;
			float cx = Bounds.Left + Mx;
			float cy = Bounds.Top + My;
			// A new matrix is created on each call, so no rotation carries over from one arrow to
			// the next.
			RenderMatrix Matrix = new RenderMatrix();

			// The turn is about (cx, cy), the centre of Bounds, so the arrow stays centred for
			// every Angle.
			Matrix.RotateAt(Angle, new PointF(cx, cy));

			var Points = new[] { new PointF(cx, Bounds.Top),
						new PointF(Bounds.Left + Bounds.Width * 0.8f, Bounds.Top + Bounds.Height * 0.3f),
				new PointF(Bounds.Left + Bounds.Width * 0.6f, Bounds.Top + Bounds.Height * 0.3f),
				new PointF(Bounds.Left + Bounds.Width * 0.6f, Bounds.Bottom),
				new PointF(Bounds.Left + Bounds.Width * 0.4f, Bounds.Bottom),
				new PointF(Bounds.Left + Bounds.Width * 0.4f, Bounds.Top + Bounds.Height * 0.3f),
				new PointF(Bounds.Left + Bounds.Width * 0.2f, Bounds.Top + Bounds.Height * 0.3f) };

			// The lines below read Points afterwards, so they depend on TransformPoints writing
			// the rotated values back into this array.
			Matrix.TransformPoints(Points);

			// Four lines cover seven points: 0 to 1 (right barb edge), 2 to 3 (right shaft side),
			// 4 to 5 (left shaft side) and 6 to 0 (left barb edge). Segments 1 to 2, 3 to 4 and 5
			// to 6 are the spans between calls. No CloseFigure is called, though the last line
			// already ends at the tip where the first began.
			GP.AddLine(Points[0].X, Points[0].Y, Points[1].X, Points[1].Y);
			GP.AddLine(Points[2].X, Points[2].Y, Points[3].X, Points[3].Y);
			GP.AddLine(Points[4].X, Points[4].Y, Points[5].X, Points[5].Y);
			GP.AddLine(Points[6].X, Points[6].Y, Points[0].X, Points[0].Y);
		}

		/// <summary>
		/// Works like AddArrow for a six-point chevron pointing right. The outer tip is at (0.9,
		/// 0.5) and the inner notch at (0.4, 0.5), with arms along the top and bottom from x 0.1 to
		/// 0.6. A quarter turn has the same non-square overflow as AddArrow: in 100 by 50 Bounds at
		/// 90, points 40 from centre land at y -15 and 65.
		/// </summary>
		private static void AddDelta(RectangleF Bounds, RenderPath GP, int Angle)
		{
			float Mx = Bounds.Width * 0.5f;
			float My = Bounds.Height * 0.5f;
			float cx = Bounds.Left + Mx;
			float cy = Bounds.Top + My;
			RenderMatrix Matrix = new RenderMatrix();

			Matrix.RotateAt(Angle, new PointF(cx, cy));

			var Points = new[] { new PointF(Bounds.Left + Bounds.Width * 0.1f, Bounds.Top),
						new PointF(Bounds.Left + Bounds.Width * 0.4f, Bounds.Top + Bounds.Height * 0.5f),
				new PointF(Bounds.Left + Bounds.Width * 0.1f, Bounds.Bottom),
				new PointF(Bounds.Left + Bounds.Width * 0.6f, Bounds.Bottom),
				new PointF(Bounds.Left + Bounds.Width * 0.9f, Bounds.Top + Bounds.Height * 0.5f),
				new PointF(Bounds.Left + Bounds.Width * 0.6f, Bounds.Top) };
				
			// As in AddArrow, the lines below use the array after TransformPoints has rewritten
			// it.
			Matrix.TransformPoints(Points);

			GP.AddLine(Points[0].X, Points[0].Y, Points[1].X, Points[1].Y);
			GP.AddLine(Points[2].X, Points[2].Y, Points[3].X, Points[3].Y);
			GP.AddLine(Points[4].X, Points[4].Y, Points[5].X, Points[5].Y);
			GP.AddLine(Points[5].X, Points[5].Y, Points[0].X, Points[0].Y);
		}
	}
}
