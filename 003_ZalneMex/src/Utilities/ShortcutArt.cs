/*
 * Measures and draws a keyboard shortcut as a row of key glyphs right-aligned in a box. Every key
 * is given a width in units, and one unit is the box width divided by the total units, capped at
 * the box height; GetWidth and Draw share this unit table and must be kept matching, since
 * GetWidth reports the width Draw will fill. Draw then renders each key as a vector symbol, a text
 * label or, on Mac, a filled rounded button, chosen by key and platform.
 */
using System;
using ZalneMex.Menus;
using ZalneMex.Render;
using System.Drawing;
using ZalneMex.Languages;

namespace ZalneMex.Utilities
{
public class ShortcutArt{ 

		/// <summary>
		/// E.g. Control plus a one-unit key off Mac is 3 units; for a 120 by 20 box a unit is 120 /
		/// 3 = 40, capped at 20, so 60 is returned.
		/// </summary>
		public static int GetWidth(ShortcutKey Key, Rectangle Box)
		{
			float[] Units = new float[Key.Key.Length];
			float TotalUnit =0;
			for (int I = 0; I < Key.Key.Length; I++)
			{
                switch (Key.Key[I])
                {
                    case ZalneMex.Render.Keys.ShiftKey:
                    case ZalneMex.Render.Keys.Shift:
                        // Spelled-out modifier labels such as "Shift+" need more room off Mac,
                        // while Mac draws a single symbol or character instead.
                        if (Tools.IsRunningOnMac) Units[I] = 1.0f; else Units[I] = 2.5f;
                        break;
                    case ZalneMex.Render.Keys.LWin:
                    case ZalneMex.Render.Keys.Alt:
                        if (Tools.IsRunningOnMac) Units[I] = 1.0f; else Units[I] = 2.0f;
                        break;
                    case ZalneMex.Render.Keys.Control:
                    case ZalneMex.Render.Keys.ControlKey:
                        if (Tools.IsRunningOnMac) Units[I] = 1.0f; else Units[I] = 2.0f;
                        break;
                    case ZalneMex.Render.Keys.Escape:
                    case ZalneMex.Render.Keys.PageUp:
                    case ZalneMex.Render.Keys.PageDown:
                    case ZalneMex.Render.Keys.End:
                    case ZalneMex.Render.Keys.Home:
                    case ZalneMex.Render.Keys.Delete:
                        Units[I] = 2.0f;
                        break;
                    case ZalneMex.Render.Keys.Add:
                        Units[I] = 0.5f;
                        break;
                    default:
                        Units[I] = 1.0f;
                        break;
                }
				TotalUnit += Units[I];
			}

			// Unit size in pixels: the width share of one unit, but never taller than the box, so
			// short rows don't grow beyond the box height.
			int YHeight = (int)(Box.Width / TotalUnit);
            if (YHeight > Box.Height) YHeight = Box.Height;

            return Tools.RoundDouble(YHeight * TotalUnit);
		}
		/// <summary>
		/// Repeats GetWidth's unit table, then walks the keys left to right drawing each into its
		/// own slice.
		/// </summary>
		public static void Draw(RenderGraphics Canvas, ShortcutKey Key, Rectangle Box, RenderBrush Foregound, RenderBrush Background)
		{
			float[] Units = new float[Key.Key.Length];
			float TotalUnit =0;
			for (int I = 0; I < Key.Key.Length; I++)
			{
                switch (Key.Key[I])
                {
                    case ZalneMex.Render.Keys.ShiftKey:
                    case ZalneMex.Render.Keys.Shift:
                        if (Tools.IsRunningOnMac) Units[I] = 1.0f; else Units[I] = 2.5f;
                        break;
                    case ZalneMex.Render.Keys.LWin:
                    case ZalneMex.Render.Keys.Alt:
                        if (Tools.IsRunningOnMac) Units[I] = 1.0f; else Units[I] = 2.0f;
                        break;
                    case ZalneMex.Render.Keys.Control:
                    case ZalneMex.Render.Keys.ControlKey:
                        if (Tools.IsRunningOnMac) Units[I] = 1.0f; else Units[I] = 2.0f;
                        break;
                    case ZalneMex.Render.Keys.Escape:
                    case ZalneMex.Render.Keys.PageUp:
                    case ZalneMex.Render.Keys.PageDown:
                    case ZalneMex.Render.Keys.End:
                    case ZalneMex.Render.Keys.Home:
                    case ZalneMex.Render.Keys.Delete:
                        Units[I] = 2.0f;
                        break;
                    case ZalneMex.Render.Keys.Add:
                        Units[I] = 0.5f;
                        break;
                    default:
                        Units[I] = 1.0f;
                        break;
                }
				TotalUnit += Units[I];
			}

			int YHeight = (int)(Box.Width / TotalUnit);
			if (YHeight > Box.Height) YHeight = Box.Height;

            // Starts the row so that it ends at Box.Right; any room left over stays on the left.
            int X = Box.Right - (int)Math.Ceiling((double)(YHeight * TotalUnit));
            // Centres the keys vertically when the unit was limited by width and is shorter than
            // the box.
            int Y = Box.Top + (Box.Height - YHeight) / 2;
            for (int I = 0; I < Units.Length; I++)
            {
                // Each key is as tall as one unit and as wide as its unit count times that; e.g. a
                // 2-unit Control at unit 20 is 40 wide, and X moves on by that width.
                Rectangle NewSize = new Rectangle(X, Y, Tools.RoundDouble(YHeight * Units[I]), YHeight);
                switch (Key.Key[I])
                {
                    case ZalneMex.Render.Keys.Back:
                        // Back is drawn with the Delete symbol, while Delete itself gets a "Del"
                        // button.
                        DrawSymbol(Canvas, Symbols.Delete, NewSize, Foregound);
                        break;
                    case ZalneMex.Render.Keys.ShiftKey:
                    case ZalneMex.Render.Keys.Shift:
                        if (Tools.IsRunningOnMac)
                        {
                            DrawSymbol(Canvas, Symbols.MacShift, NewSize, Foregound);
                        }
                        else
                        {
                            // Off Mac, modifiers are plain text with a trailing plus and a
                            // transparent background, so they read like "Shift+" before the next
                            // key.
                            DrawButton(Canvas, "Shift+", NewSize, Foregound, RenderBrush.Transparent);
                        }
                        break;
                    case ZalneMex.Render.Keys.LWin:
                        if (Tools.IsRunningOnMac)
                        {
                            DrawSymbol(Canvas, Symbols.MacCommand, NewSize, Foregound);
                        }
                        else
                        {
                            DrawButton(Canvas, "Win+", NewSize, Foregound, RenderBrush.Transparent);
                        }
                        break;
                    case ZalneMex.Render.Keys.Alt:
                        if (Tools.IsRunningOnMac)
                        {
                            DrawSymbol(Canvas, Symbols.MacAlt, NewSize, Foregound);
                        }
                        else
                        {
                            DrawButton(Canvas, "Alt+", NewSize, Foregound, RenderBrush.Transparent);
                        }
                        break;
                    case ZalneMex.Render.Keys.Control:
                    case ZalneMex.Render.Keys.ControlKey:
                        if (Tools.IsRunningOnMac)
                        {
                            // On Mac, Control is a "^" on a button filled with Background, the
                            // only modifier drawn as a button there.
                            DrawButton(Canvas, "^", NewSize, Foregound, Background);
                        }
                        else
                        {
                            DrawButton(Canvas, "Ctrl+", NewSize, Foregound, RenderBrush.Transparent);
                        }
                        break;
                    case ZalneMex.Render.Keys.Escape:
                    case ZalneMex.Render.Keys.End:
                    case ZalneMex.Render.Keys.Home:
                        // These keys show their enum name as the label.
                        DrawButton(Canvas, Key.Key[I].ToString(), NewSize, Foregound, Background);
                        break;
                    case ZalneMex.Render.Keys.Delete:
                        DrawButton(Canvas, "Del", NewSize, Foregound, Background);
                        break;
                    case ZalneMex.Render.Keys.PageDown:
                        DrawButton(Canvas, "Pg Dn", NewSize, Foregound, Background);
                        break;
                    case ZalneMex.Render.Keys.PageUp:
                        DrawButton(Canvas, "Pg Up", NewSize, Foregound, Background);
                        break;
                    case ZalneMex.Render.Keys.Up:
                        // Arrow keys map to direction symbols, Left and Right to Previous and
                        // Next.
                        DrawSymbol(Canvas, Symbols.Up, NewSize, Foregound);
                        break;
                    case ZalneMex.Render.Keys.Down:
                        DrawSymbol(Canvas, Symbols.Down, NewSize, Foregound);
                        break;
                    case ZalneMex.Render.Keys.Left:
                        DrawSymbol(Canvas, Symbols.Previous, NewSize, Foregound);
                        break;
                    case ZalneMex.Render.Keys.Right:
                        DrawSymbol(Canvas, Symbols.Next, NewSize, Foregound);
                        break;
                    case ZalneMex.Render.Keys.OemPeriod:
                        DrawText(Canvas, ".", NewSize, Foregound);
                        break;
                    case ZalneMex.Render.Keys.Oemcomma:
                        DrawText(Canvas, ",", NewSize, Foregound);
                        break;
                    case ZalneMex.Render.Keys.OemBackslash:
                        DrawText(Canvas, "?", NewSize, Foregound);
                        break;
                    case ZalneMex.Render.Keys.Oemplus:
                        // Plus and minus keys are drawn as symbols rather than characters.
                        DrawSymbol(Canvas, Symbols.Plus, NewSize, Foregound);
                        break;
                    case ZalneMex.Render.Keys.OemMinus:
                        DrawSymbol(Canvas, Symbols.Minus, NewSize, Foregound);
                        break;
                    case ZalneMex.Render.Keys.Add:
                        DrawText(Canvas, ",", NewSize, Foregound);
                        break;
                    default:
                        // Any other key shows its enum member name in bold text.
                        DrawText(Canvas, Key.Key[I].ToString(), NewSize, Foregound);
                        break;
                }
                X += NewSize.Width;
			}
		}
		/// <summary>
		/// Leaves a right-hand margin of 10% of the height, e.g. 2 pixels at height 20, then fills
		/// the symbol path built for the rest of the box.
		/// </summary>
		private static void DrawSymbol(RenderGraphics Canvas, Symbols Symbol, Rectangle Box, RenderBrush Foreground)
		{
            int Gap = (int)(Box.Height * 0.1);
            RectangleF SymbolBox = new RectangleF(Box.Left, Box.Top, Box.Width - Gap, Box.Height);
			RenderPath SymbolPath = ArtSymbols.Get(Symbol, SymbolBox);
            Canvas.FillPath(Foreground, SymbolPath);
		}
		/// <summary>
		/// On Mac, narrows the box by 20% of the height, fills a rounded rectangle with Background
		/// and centres the text at 90% of the height; elsewhere only the text is drawn, sized to
		/// the full height, and Background is not used.
		/// </summary>
		private static void DrawButton(RenderGraphics Canvas, string Text, Rectangle Box, RenderBrush Foreground, RenderBrush Background)
		{
			if (Tools.IsRunningOnMac) 
			{
				int Gap = (int)(Box.Height * 0.2);
				Rectangle NewBox = new Rectangle(Box.Left, Box.Top, Box.Width - Gap, Box.Height);
				RenderPath Round = Art.GetRoundRectanglePath(NewBox, 0.1f);
				Canvas.FillPath(Background, Round);
                Art.DrawTextInCenter(Canvas, Text, NewBox.Height * 0.9f, Foreground, NewBox);
			}else
			{
                Art.DrawTextInCenter(Canvas, Text, Box.Height, Foreground, Box);
			}

		}
		private static void DrawText(RenderGraphics Canvas, string Text, Rectangle Box, RenderBrush Foreground)
		{
            int Offset = 0;
            // Only on Mac is a margin of 10% of the height kept on the right; elsewhere the bold
            // text uses the full box.
            if (Tools.IsRunningOnMac) Offset = (int)(Box.Height * 0.1);
			Rectangle NewBox = new Rectangle(Box.Left, Box.Top, Box.Width - Offset, Box.Height);
            Art.DrawBoldTextInCenter(Canvas, Text, NewBox.Height, Foreground, NewBox);
		}
}

}
