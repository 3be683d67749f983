/*
 * Builds the text of a two-level script. Each emitted statement appends a fragment to a script
 * variable B, while bare statements such as the IE version tests decide at run time which
 * fragments go in. The fragments define a sprite show function, a hide function, scene loading,
 * scene advance and a function that lays out a scene container. The movie's scale mode, its Clip
 * setting and the feature flags (HasSkew, HasOpacity, HasRotate and others) fix at export time
 * which branches exist, so a feature whose flag is off emits no text. Every name in the emitted
 * code goes through GetFunctionName or GetVariableName, so the names match whatever those helpers
 * return.
 */
#region Using directives

using System;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using DalraNia.Animation;
using ZalneMex;

#endregion

namespace DalraNia.Exporters
{
	internal partial class HTMLExporter
	{
		#region Private Static Methods

		/// <summary>
		/// Returns the generated text. MyMovie supplies the scale mode, Clip flag, size, scene
		/// count and ambient colour. E follows each statement of the outer script, and ER is placed
		/// at the end of each fragment appended to B. A line carrying both belongs to the inner
		/// functions, while a line with only E is an outer-level test. The result depends only on
		/// the arguments, the feature flags and the two name helpers.
		/// </summary>
		private static string ShowHideSprite(Movie MyMovie, string E, string ER, string Name, string ImageFolderName)
		{
			// One builder collects both levels in order. The emitted statements depend on their
			// order, because later fragments read Width, Height, X, Y and Style as earlier
			// fragments left them.
			StringBuilder B = new StringBuilder();

			// Show
			B.Append("B+=\"function " + GetFunctionName("ShowSprite") + "(Type,Div,X,Y,Width,Height,Opacity,Angle");

			// The show function takes type, element, centre X and Y, size, opacity in percent and
			// angle in degrees. The skew pair follows only when skew is exported, then font size
			// and border width. Callers must pass arguments in this shape, so with HasSkew off
			// FontSize and BorderWidth move two slots earlier.
			if(HasSkew)
			{
				B.Append(",SkewX,SkewY");
			}

			B.Append(",FontSize,BorderWidth){" + ER + "\";" + E);
			// Zero opacity hides the element and returns before any style or layout work, so a
			// fully transparent sprite costs one style write per call.
			B.Append("B+=\"if(Opacity==0){Div.style.display=" + GetVariableName("DisplayNone") + ";return;}" + ER + "\";" + E);
			// Style gathers the inline CSS text. AddFilter and AddTransform receive the current
			// Style and their result is assigned back. The finished string is written to cssText
			// in one step further down.
			B.Append("B+=\"var Style=\\\"\\\";" + ER + "\";" + E);

			// A negative width or height marks a mirrored sprite. The sign is stripped so later
			// size and position arithmetic works on positive values, and the mirroring is applied
			// as a style instead.
			if(HasFlipV || HasFlipH)
			{
				B.Append("B+=\"if(Width<0){Width=-Width;" + ER + "\";" + E);
				// This test is not inside a B fragment, so it runs in the outer script and picks
				// which of the two fragments is appended. IE below 9 gets the filter, and every
				// other value, including IE of -1, gets the CSS transform.
				B.Append("if(IE>-1&&IE<9){" + E);
				// With the mirror filter the angle is negated, so the rotation filter added later
				// turns the mirrored image the other way round.
				B.Append("B+=\"Style=" + GetFunctionName("AddFilter") + "(Style,\\\"BasicImage(mirror=1)\\\");Angle=-Angle;" + ER + "\";" + E);
				B.Append("}else{" + E);
				B.Append("B+=\"Style=" + GetFunctionName("AddTransform") + "(Style,\\\"scaleX(-1)\\\");" + ER + "\";" + E);
				B.Append("}" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				B.Append("B+=\"if(Height<0){Height=-Height;" + ER + "\";" + E);
				B.Append("if(IE>-1&&IE<9){" + E);
				// In the BasicImage filter, rotation=2 with mirror=1 is a half turn plus a
				// horizontal mirror, which together give a vertical flip, and the angle is negated
				// again. A sprite with both sizes negative gets both filters and has its angle
				// negated twice, ending unchanged.
				B.Append("B+=\"Style=" + GetFunctionName("AddFilter") + "(Style,\\\"BasicImage(rotation=2, mirror=1)\\\");Angle=-Angle;" + ER + "\";" + E);
				B.Append("}else{" + E);
				B.Append("B+=\"Style=" + GetFunctionName("AddTransform") + "(Style,\\\"scaleY(-1)\\\");" + ER + "\";" + E);
				B.Append("}" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
			}

			// The scale mode is read once and drives two switches: the per-sprite coordinate
			// switch below and the scene container switch in ShowScene. The two must stay paired.
			// With Clip set, ShowScene places the container and the sprite code only scales;
			// without Clip, the container covers the page and the sprite code adds the offset.
			MovieScale S = MyMovie.Scale;

			switch(S)
			{
			// Centre without Clip shifts each sprite by half the spare page space. With page width
			// 1000 and movie width 800, X grows by 100. With Clip, the container is centred
			// instead and nothing is added. TopLeft and None have no case here, so their
			// coordinates pass through unchanged.
			case MovieScale.Center:
				if(!MyMovie.Clip)
				{
					B.Append("B+=\"X+=(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/2;Y+=(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/2;" + ER + "\";" + E);
				}
				break;
			// Stretch scales each axis on its own. A page of 1600x600 over a movie of 800x600
			// gives ScaleX 2 and ScaleY 1. Positions scale per axis, while font size and border
			// width use the smaller factor, AScale, so they grow no more than the tighter axis.
			case MovieScale.Stretch:
				B.Append("B+=\"var ScaleX=(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + ");" + ER + "\";" + E);
				B.Append("B+=\"var ScaleY=(" + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"X*=ScaleX;Y*=ScaleY;" + ER + "\";" + E);
				B.Append("B+=\"var RScaleX=ScaleX,RScaleY=ScaleY,AScale=Math.min(ScaleX,ScaleY);" + ER + "\";" + E);
				// For a rotated sprite the two factors are blended by angle. With t as Rad*Angle,
				// sin(2t+1.5π) equals -cos 2t, so RScaleX is ScaleX+Diff·sin²t and RScaleY is
				// ScaleX+Diff·cos²t. At t=0 they stay ScaleX and ScaleY. At a quarter turn they
				// swap: with ScaleX 2 and ScaleY 1, the width scales by 1 and the height by 2.
				B.Append("B+=\"if(Angle!=0){Diff=ScaleY-ScaleX;RScaleX=ScaleX + (Diff * (.5 + (.5 * Math.sin((2*" +
					GetVariableName("Rad") + "*Angle) + (Math.PI * 1.5))))),RScaleY=ScaleX + (Diff * (.5 + (.5 * Math.sin((2*" +
					GetVariableName("Rad") + "*Angle) + (Math.PI * .5)))));}" + ER + "\";" + E);
				// Width and height use the blended factors, while border and font use AScale. X
				// and Y are already scaled, so these lines change the box but not its centre.
				B.Append("B+=\"BorderWidth*=AScale;FontSize*=AScale;Width*=RScaleX;Height*=RScaleY;" + ER + "\";" + E);
				break;
			// HorizontalDocument emits exactly the same fragments as Stretch, including the angle
			// blend.
			case MovieScale.HorizontalDocument:
				B.Append("B+=\"var ScaleX=(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + ");" + ER + "\";" + E);
				B.Append("B+=\"var ScaleY=(" + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"X*=ScaleX;Y*=ScaleY;" + ER + "\";" + E);
				B.Append("B+=\"var RScaleX=ScaleX,RScaleY=ScaleY,AScale=Math.min(ScaleX,ScaleY);" + ER + "\";" + E);
				B.Append("B+=\"if(Angle!=0){Diff=ScaleY-ScaleX;RScaleX=ScaleX + (Diff * (.5 + (.5 * Math.sin((2*" +
					GetVariableName("Rad") + "*Angle) + (Math.PI * 1.5))))),RScaleY=ScaleX + (Diff * (.5 + (.5 * Math.sin((2*" +
					GetVariableName("Rad") + "*Angle) + (Math.PI * .5)))));}" + ER + "\";" + E);
				B.Append("B+=\"BorderWidth*=AScale;FontSize*=AScale;Width*=RScaleX;Height*=RScaleY;" + ER + "\";" + E);
				break;
			// VerticalDocument repeats the Stretch fragments as well, so a change to one of these
			// three cases has to be copied to the other two to keep them alike.
			case MovieScale.VerticalDocument:
				B.Append("B+=\"var ScaleX=(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + ");" + ER + "\";" + E);
				B.Append("B+=\"var ScaleY=(" + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"X*=ScaleX;Y*=ScaleY;" + ER + "\";" + E);
				B.Append("B+=\"var RScaleX=ScaleX,RScaleY=ScaleY,AScale=Math.min(ScaleX,ScaleY);" + ER + "\";" + E);
				B.Append("B+=\"if(Angle!=0){Diff=ScaleY-ScaleX;RScaleX=ScaleX + (Diff * (.5 + (.5 * Math.sin((2*" +
					GetVariableName("Rad") + "*Angle) + (Math.PI * 1.5))))),RScaleY=ScaleX + (Diff * (.5 + (.5 * Math.sin((2*" +
					GetVariableName("Rad") + "*Angle) + (Math.PI * .5)))));}" + ER + "\";" + E);
				B.Append("B+=\"BorderWidth*=AScale;FontSize*=AScale;Width*=RScaleX;Height*=RScaleY;" + ER + "\";" + E);
				break;
			// Fit uses the smaller ratio so the whole movie fits. A page of 1000x600 over a movie
			// of 800x400 gives min(1.25, 1.5) = 1.25. With Clip, ShowScene has already placed and
			// sized the container, so the coordinates are only scaled. Without Clip the letterbox
			// offset is added here: X gains (1000-1000)/2 = 0 and Y gains (600-500)/2 = 50.
			case MovieScale.Fit:
				B.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," +
					GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				if(MyMovie.Clip)
				{
					B.Append("B+=\"X*=Scale;Y*=Scale;" + ER + "\";" + E);
				}
				else
				{
					B.Append("B+=\"X = (" + GetVariableName("PageWidth") + " - (" + MyMovie.Width + " * Scale)) / 2 + (X * Scale); Y = (" +
						GetVariableName("PageHeight") + " - (" + MyMovie.Height + " * Scale)) / 2 + (Y * Scale);" + ER + "\";" + E);
				}
				// Size, font and border all use the same uniform Scale, so the sprite keeps its
				// aspect ratio.
				B.Append("B+=\"FontSize*=Scale;BorderWidth*=Scale;Width*=Scale;Height*=Scale;" + ER + "\";" + E);
				break;
			// Fill uses the larger ratio so the page is covered and the overflow is cut. A page of
			// 1000x600 over 800x400 gives max(1.25, 1.5) = 1.5. The scaled movie is 1200 wide, so
			// X starts at (1000-1200)/2 = -100 and the excess is split evenly. There is no Clip
			// branch, since ShowScene makes the container the full page for every Fill mode.
			case MovieScale.Fill:
				B.Append("B+=\"var Scale=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," +
					GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"X=(" + GetVariableName("PageWidth") + "-(" + MyMovie.Width +
					"*Scale))/2+(X*Scale);Y=(" + GetVariableName("PageHeight") + "-(" +
					MyMovie.Height + "*Scale))/2+(Y*Scale);" + ER + "\";" + E);
				B.Append("B+=\"FontSize*=Scale;BorderWidth*=Scale;Width*=Scale;Height*=Scale;" + ER + "\";" + E);
				break;
			// FitTopLeft keeps the fitted movie at the page origin, so both the Clip and the
			// non-Clip path only scale, and the two branches emit equivalent arithmetic.
			case MovieScale.FitTopLeft:
				B.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," +
					GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				if(MyMovie.Clip)
				{
					B.Append("B+=\"X*=Scale;Y*=Scale;" + ER + "\";" + E);
				}
				else
				{
					B.Append("B+=\"X = (X * Scale); Y = (Y * Scale);" + ER + "\";" + E);
				}
				B.Append("B+=\"FontSize*=Scale;BorderWidth*=Scale;Width*=Scale;Height*=Scale;" + ER + "\";" + E);
				break;
			// FitTop centres horizontally and keeps the top edge, so without Clip only X gets half
			// the spare width. The other Fit anchors follow the same pattern: all of the spare
			// space for a right or bottom edge, half of it for a centred axis, none for a left or
			// top edge.
			case MovieScale.FitTop:
				B.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," +
					GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				if(MyMovie.Clip)
				{
					B.Append("B+=\"X*=Scale;Y*=Scale;" + ER + "\";" + E);
				}
				else
				{
					B.Append("B+=\"X = (" + GetVariableName("PageWidth") + " - (" + MyMovie.Width + " * Scale)) / 2 + (X * Scale); Y = (Y * Scale);" + ER + "\";" + E);
				}
				B.Append("B+=\"FontSize*=Scale;BorderWidth*=Scale;Width*=Scale;Height*=Scale;" + ER + "\";" + E);
				break;
			// Right-anchored modes add the full spare width, which is page width minus scaled
			// movie width. A page of 1000x400 over a movie of 800x400 gives Scale min(1.25, 1) =
			// 1, so X shifts by 200.
			case MovieScale.FitTopRight:
				B.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," +
					GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				if(MyMovie.Clip)
				{
					B.Append("B+=\"X*=Scale;Y*=Scale;" + ER + "\";" + E);
				}
				else
				{
					B.Append("B+=\"X = (" + GetVariableName("PageWidth") + " - (" + MyMovie.Width + " * Scale)) + (X * Scale); Y = (Y * Scale);" + ER + "\";" + E);
				}
				B.Append("B+=\"FontSize*=Scale;BorderWidth*=Scale;Width*=Scale;Height*=Scale;" + ER + "\";" + E);
				break;
			case MovieScale.FitRight:
				B.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," +
					GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				if(MyMovie.Clip)
				{
					B.Append("B+=\"X*=Scale;Y*=Scale;" + ER + "\";" + E);
				}
				else
				{
					B.Append("B+=\"X = (" + GetVariableName("PageWidth") + " - (" + MyMovie.Width + " * Scale)) + (X * Scale); Y = (" +
						GetVariableName("PageHeight") + " - (" + MyMovie.Height + " * Scale)) / 2 + (Y * Scale);" + ER + "\";" + E);
				}
				B.Append("B+=\"FontSize*=Scale;BorderWidth*=Scale;Width*=Scale;Height*=Scale;" + ER + "\";" + E);
				break;
			case MovieScale.FitBottomRight:
				B.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," +
					GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				if(MyMovie.Clip)
				{
					B.Append("B+=\"X*=Scale;Y*=Scale;" + ER + "\";" + E);
				}
				else
				{
					B.Append("B+=\"X = (" + GetVariableName("PageWidth") + " - (" + MyMovie.Width + " * Scale)) + (X * Scale); Y = (" +
						GetVariableName("PageHeight") + " - (" + MyMovie.Height + " * Scale)) + (Y * Scale);" + ER + "\";" + E);
				}
				B.Append("B+=\"FontSize*=Scale;BorderWidth*=Scale;Width*=Scale;Height*=Scale;" + ER + "\";" + E);
				break;
			// Bottom-anchored modes add the full spare height. A page of 1000x600 over 800x400
			// gives Scale 1.25, so Y shifts by 600 - 500 = 100, while FitBottom also centres X
			// with half the spare width.
			case MovieScale.FitBottom:
				B.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," +
					GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				if(MyMovie.Clip)
				{
					B.Append("B+=\"X*=Scale;Y*=Scale;" + ER + "\";" + E);
				}
				else
				{
					B.Append("B+=\"X = (" + GetVariableName("PageWidth") + " - (" + MyMovie.Width + " * Scale)) / 2 + (X * Scale); Y = (" +
						GetVariableName("PageHeight") + " - (" + MyMovie.Height + " * Scale)) + (Y * Scale);" + ER + "\";" + E);
				}
				B.Append("B+=\"FontSize*=Scale;BorderWidth*=Scale;Width*=Scale;Height*=Scale;" + ER + "\";" + E);
				break;
			case MovieScale.FitBottomLeft:
				B.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," +
					GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				if(MyMovie.Clip)
				{
					B.Append("B+=\"X*=Scale;Y*=Scale;" + ER + "\";" + E);
				}
				else
				{
					B.Append("B+=\"X = (X * Scale); Y = (" + GetVariableName("PageHeight") + " - (" + MyMovie.Height + " * Scale)) + (Y * Scale);" + ER + "\";" + E);
				}
				B.Append("B+=\"FontSize*=Scale;BorderWidth*=Scale;Width*=Scale;Height*=Scale;" + ER + "\";" + E);
				break;
			case MovieScale.FitLeft:
				B.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," +
					GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				if(MyMovie.Clip)
				{
					B.Append("B+=\"X*=Scale;Y*=Scale;" + ER + "\";" + E);
				}
				else
				{
					B.Append("B+=\"X = (X * Scale); Y = (" + GetVariableName("PageHeight") + " - (" + MyMovie.Height + " * Scale)) / 2 + (Y * Scale);" + ER + "\";" + E);
				}
				B.Append("B+=\"FontSize*=Scale;BorderWidth*=Scale;Width*=Scale;Height*=Scale;" + ER + "\";" + E);
				break;
			// The unscaled anchor modes keep sprite sizes and, only without Clip, offset by
			// unscaled spare space. Top adds half the spare width, so a page of 1000 over a movie
			// of 800 moves X by 100. A page narrower than the movie gives a negative offset and
			// moves sprites left.
			case MovieScale.Top:
				if(!MyMovie.Clip)
				{
					B.Append("B+=\"X+=(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/2;" + ER + "\";" + E);
				}
				break;
			case MovieScale.TopRight:
				if(!MyMovie.Clip)
				{
					B.Append("B+=\"X+=(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ");" + ER + "\";" + E);
				}
				break;
			case MovieScale.Right:
				if(!MyMovie.Clip)
				{
					B.Append("B+=\"X+=(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ");Y+=(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/2;" + ER + "\";" + E);
				}
				break;
			case MovieScale.BottomRight:
				if(!MyMovie.Clip)
				{
					B.Append("B+=\"X+=(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ");Y+=(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ");" + ER + "\";" + E);
				}
				break;
			case MovieScale.Bottom:
				if(!MyMovie.Clip)
				{
					B.Append("B+=\"X+=(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/2;Y+=(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ");" + ER + "\";" + E);
				}
				break;
			// Left-anchored modes need no X offset, so only Y moves: BottomLeft adds the full
			// spare height, and Left adds half of it.
			case MovieScale.BottomLeft:
				if(!MyMovie.Clip)
				{
					B.Append("B+=\"Y+=(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ");" + ER + "\";" + E);
				}
				break;
			case MovieScale.Left:
				if(!MyMovie.Clip)
				{
					B.Append("B+=\"Y+=(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/2;" + ER + "\";" + E);
				}
				break;
			// The anchored Fill modes scale by the larger ratio like Fill. Having no Clip branch,
			// they always put the crop offset in the sprite coordinates. FillTopLeft anchors at
			// the origin, so all of the crop falls on the right or bottom.
			case MovieScale.FillTopLeft:
				B.Append("B+=\"var Scale=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," +
					GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"X=(X*Scale);Y=(Y*Scale);" + ER + "\";" + E);
				B.Append("B+=\"FontSize*=Scale;BorderWidth*=Scale;Width*=Scale;Height*=Scale;" + ER + "\";" + E);
				break;
			case MovieScale.FillTop:
				B.Append("B+=\"var Scale=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," +
					GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"X=(" + GetVariableName("PageWidth") + "-(" + MyMovie.Width +
					"*Scale))/2+(X*Scale);Y=(Y*Scale);" + ER + "\";" + E);
				B.Append("B+=\"FontSize*=Scale;BorderWidth*=Scale;Width*=Scale;Height*=Scale;" + ER + "\";" + E);
				break;
			// Right-anchored Fill adds page width minus scaled width, which is zero or negative,
			// so the left part of the movie is cropped. A page of 1000x600 over 800x400 at Scale
			// 1.5 gives an X offset of 1000 - 1200 = -200.
			case MovieScale.FillTopRight:
				B.Append("B+=\"var Scale=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," +
					GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"X=(" + GetVariableName("PageWidth") + "-(" + MyMovie.Width +
					"*Scale))+(X*Scale);Y=(Y*Scale);" + ER + "\";" + E);
				B.Append("B+=\"FontSize*=Scale;BorderWidth*=Scale;Width*=Scale;Height*=Scale;" + ER + "\";" + E);
				break;
			case MovieScale.FillRight:
				B.Append("B+=\"var Scale=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," +
					GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"X=(" + GetVariableName("PageWidth") + "-(" + MyMovie.Width +
					"*Scale))+(X*Scale);Y=(" + GetVariableName("PageHeight") + "-(" +
					MyMovie.Height + "*Scale))/2+(Y*Scale);" + ER + "\";" + E);
				B.Append("B+=\"FontSize*=Scale;BorderWidth*=Scale;Width*=Scale;Height*=Scale;" + ER + "\";" + E);
				break;
			case MovieScale.FillBottomRight:
				B.Append("B+=\"var Scale=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," +
					GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"X=(" + GetVariableName("PageWidth") + "-(" + MyMovie.Width +
					"*Scale))+(X*Scale);Y=(" + GetVariableName("PageHeight") + "-(" +
					MyMovie.Height + "*Scale))+(Y*Scale);" + ER + "\";" + E);
				B.Append("B+=\"FontSize*=Scale;BorderWidth*=Scale;Width*=Scale;Height*=Scale;" + ER + "\";" + E);
				break;
			case MovieScale.FillBottom:
				B.Append("B+=\"var Scale=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," +
					GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"X=(" + GetVariableName("PageWidth") + "-(" + MyMovie.Width +
					"*Scale))/2+(X*Scale);Y=(" + GetVariableName("PageHeight") + "-(" +
					MyMovie.Height + "*Scale))+(Y*Scale);" + ER + "\";" + E);
				B.Append("B+=\"FontSize*=Scale;BorderWidth*=Scale;Width*=Scale;Height*=Scale;" + ER + "\";" + E);
				break;
			case MovieScale.FillBottomLeft:
				B.Append("B+=\"var Scale=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," +
					GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"X=(X*Scale);Y=(" + GetVariableName("PageHeight") + "-(" +
					MyMovie.Height + "*Scale))+(Y*Scale);" + ER + "\";" + E);
				B.Append("B+=\"FontSize*=Scale;BorderWidth*=Scale;Width*=Scale;Height*=Scale;" + ER + "\";" + E);
				break;
			case MovieScale.FillLeft:
				B.Append("B+=\"var Scale=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," +
					GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"X=(X*Scale);Y=(" + GetVariableName("PageHeight") + "-(" +
					MyMovie.Height + "*Scale))/2+(Y*Scale);" + ER + "\";" + E);
				B.Append("B+=\"FontSize*=Scale;BorderWidth*=Scale;Width*=Scale;Height*=Scale;" + ER + "\";" + E);
				break;
			}

			// On IE below 9, partial opacity uses the Alpha filter, which takes the percentage
			// directly: Opacity 50 gives opacity=50. Other browsers get the opacity style property
			// as Opacity/100, set after cssText is written.
			if(HasOpacity)
			{
				B.Append("B+=\"if(Opacity<100){" + ER + "\";" + E);
				B.Append("if(IE>-1&&IE<9){" + E);
				B.Append("B+=\"Style=" + GetFunctionName("AddFilter") + "(Style,\\\"Alpha(opacity=\\\"+Opacity+\\\")\\\");" + ER + "\";" + E);
				B.Append("}" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
			}

			// Skew amounts are in hundredths, so SkewX 20 becomes a shear factor of 0.2. On IE
			// below 9 the auto-expanding matrix filter enlarges the box, so the position moves
			// back by half the growth: with SkewX 20 and Height 100, sx is 0.2·50 = 10 and X moves
			// left by 10. Other browsers put SkewY in the second slot and SkewX in the third slot
			// of the CSS matrix.
			if(HasSkew)
			{
				B.Append("B+=\"if(SkewX!=0||SkewY!=0){" + ER + "\";" + E);
				B.Append("if(IE>-1&&IE<9){" + E);
				B.Append("B+=\"var c = Math.abs(SkewX*.01);var sx = (1 - 1) * (Width/2) + c * (Height/2);" +
					"var b = Math.abs(SkewY*.01);var sy = b * (Width/2) + (1 - 1) * (Height/2);X-=sx;Y-=sy;" +
					"Style=" + GetFunctionName("AddFilter") + "(Style,\\\"matrix(M11=1,M12=\\\"+(SkewX*.01)+\\\",M21=\\\"+(SkewY*.01)+\\\",M22=1,sizingMethod='auto expand')\\\");" + ER + "\";" + E);
				B.Append("}else{" + E);
				B.Append("B+=\"Style=" + GetFunctionName("AddTransform") + "(Style,\\\"matrix(1,\\\"+(SkewY*.01)+\\\",\\\"+(SkewX*.01)+\\\",1,0,0)\\\");" + ER + "\";" + E);
				B.Append("}" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
			}

			// When IE below 9 uses a filter for opacity or skew, a chroma filter keyed on the
			// movie's ambient colour is added and the same colour is set as the background. The
			// chroma filter renders pixels of that colour transparent. The runtime condition
			// repeats the tests above, so sprites without those effects get no extra filter.
			if(HasOpacity || HasSkew)
			{
				B.Append("if(IE>-1&&IE<9){" + E);
				// Without skew exported, SkewX and SkewY are not parameters of the show function,
				// so this test must not refer to them.
				if(HasSkew)
				{
					B.Append("B+=\"if(Opacity<100||SkewX!=0||SkewY!=0){" + ER + "\";" + E);
				}
				else
				{
					B.Append("B+=\"if(Opacity<100){" + ER + "\";" + E);
				}
				B.Append("B+=\"Style=" + GetFunctionName("AddFilter") + "(Style,\\\"chroma(Color=" + ZalneMex.Tools.FromColor(MyMovie.AmbientColor) + ")\\\");Style+=\\\"background-color:" + ZalneMex.Tools.FromColor(MyMovie.AmbientColor) + ";\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				B.Append("}" + E);
			}

			// On IE below 9, Angle is first brought into range by whole turns: -30 becomes 330,
			// and 360 stays 360. Shape-type elements are turned through their rotation style
			// property, with the first child given the opposite angle. Every other type gets a
			// rotation matrix filter.
			if(HasRotate)
			{
				B.Append("if(IE>-1&&IE<9){" + E);
				B.Append("B+=\"if(Angle!=0){while(Angle>360){Angle-=360;}while(Angle<0){Angle+=360;}if(Type==" + (int)ShowHideTypes.Shape + "){Div.style.rotation=Angle;if(Div.firstChild!=null){Div.firstChild.angle=-Angle;}}else{" + ER + "\";" + E);
				// Auto expand grows the box to the rotated bounds, so X and Y shift by half the
				// growth to keep the centre. Take Width 100 and Height 50 at a quarter turn, where
				// cos is 0 and sin is 1. Then sx = -50+25 = -25 and sy = 50-25 = 25, so X rises by
				// 25 and Y falls by 25. The 50-wide, 100-tall bounds then sit on the old centre.
				B.Append("B+=\"var R=Angle*" + GetVariableName("Rad") + ";var C=Math.cos(R);var S=Math.sin(R);var a = Math.abs(C);var c = Math.abs(-S);var sx = (a - 1) * (Width/2) + c * (Height/2);var b = Math.abs(S);var d = Math.abs(C);var sy = b * (Width/2) + (d - 1) * (Height/2);X-=sx;Y-=sy;" +
					"Style=" + GetFunctionName("AddFilter") + "(Style,\\\"matrix(M11=\\\"+C+\\\",M12=\\\"+(-S)+\\\",M21=\\\"+S+\\\",M22=\\\"+C+\\\",sizingMethod='auto expand')\\\");" + ER + "\";" + E);
				B.Append("B+=\"}}" + ER + "\";" + E);
				B.Append("}else{" + E);
				// Other browsers rotate about the box centre: the origin is set in pixels to half
				// the width and half the height, and the angle is written with two decimals.
				B.Append("B+=\"if(Angle!=0){Style+=\\\"-webkit-transform-origin:\\\"+(Width/2)+\\\"px \\\"+(Height/2)+\\\"px;\\\";Style=" + GetFunctionName("AddTransform") + "(Style,\\\"rotate(\\\"+Angle.toFixed(2)+\\\"deg)\\\");}" + ER + "\";" + E);
				B.Append("}" + E);
			}

			// Font size and border width are written only when positive, so zero leaves them out.
			// The CSS border width is rounded to whole pixels (2.6 becomes 3px), while
			// strokeWeight keeps the unrounded value as text.
			B.Append("B+=\"if(FontSize>0){Style+=\\\"font-size:\\\"+FontSize+\\\"px;\\\";}" + ER + "\";" + E);
			B.Append("B+=\"if(BorderWidth>0){Style+=\\\"border-width:\\\"+Math.round(BorderWidth)+\\\"px;\\\";Div.strokeWeight=BorderWidth.toString();}" + ER + "\";" + E);

			if(HasOuterBorder)
			{
				// Shape-type sprites draw their border inside the given size. The box is
				// shrunk by the border on each side and moved back by one border, so the outer
				// edge stays where the animation put it.
				B.Append("B+=\"if(Type==" + (int)ShowHideTypes.Shape + "){X-=BorderWidth;Y-=BorderWidth;Width-=BorderWidth*2;Height-=BorderWidth*2;}" + ER + "\";" + E);
			}

			// cssText is replaced only when the built text differs, which skips the style write
			// when nothing changed. Assigning cssText replaces all inline style, so position,
			// size, opacity and display must be set after it, as they are below; set before it,
			// they would be wiped.
			B.Append("B+=\"if(Div.style.cssText!=Style){Div.style.cssText=Style;}" + ER + "\";" + E);
			// X and Y are the centre, so the top-left corner lies half a size back: with X 200 and
			// Width 100, NewLeft is 150.
			B.Append("B+=\"var NewLeft=X-(Width/2),NewTop=Y-(Height/2);" + ER + "\";" + E);
			B.Append("if(IE>-1&&IE<9){" + E);
			B.Append("B+=\"Div.style.left=Math.round(NewLeft)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
			B.Append("B+=\"Div.style.top=Math.round(NewTop)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
			// IE below 9 gets whole pixels. Width is the difference of the rounded edges rather
			// than a rounded width, so sprites that touch stay touching. NewLeft 10.4 with Width
			// 20.3 gives left 10, right edge round(30.7) = 31, and width 21.
			B.Append("B+=\"Div.style.width=(Math.round(NewLeft+Width)-Math.round(NewLeft))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
			B.Append("B+=\"Div.style.height=(Math.round(NewTop+Height)-Math.round(NewTop))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
			B.Append("}else{" + E);
			// Other browsers take fractional pixels to two decimals, so sub-pixel movement is
			// kept.
			B.Append("B+=\"Div.style.left=NewLeft.toFixed(2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
			B.Append("B+=\"Div.style.top=NewTop.toFixed(2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
			B.Append("B+=\"Div.style.width=Width.toFixed(2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
			B.Append("B+=\"Div.style.height=Height.toFixed(2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
			if(HasOpacity)
			{
				B.Append("B+=\"Div.style.opacity=(Opacity/100);" + ER + "\";" + E);
			}
			B.Append("}" + E);

			if(HasText)
			{
				// Inner cells of Normal and Shape-type sprites are sized to match their box.
				// The search walks down first children only and stops at the first TD or DIV.
				B.Append("B+=\"if((IE==-1||IE>=9)&&(Type==" + (int)ShowHideTypes.Normal + "||Type==" + (int)ShowHideTypes.Shape + ")){var IDiv=Div.firstChild;while(IDiv!=null){if(IDiv.nodeName.toUpperCase()=='TD'||IDiv.nodeName.toUpperCase()=='DIV'){IDiv.style.width=Width.toFixed(2)+" + GetVariableName("PX") + ";IDiv.style.height=Height.toFixed(2)+" + GetVariableName("PX") + ";break;}IDiv=IDiv.firstChild;}}" + ER + "\";" + E);
			}

			// Style carries no display rule, so once cssText is written the element has no display
			// value. This line makes it visible again, including after HideSprite or the
			// zero-opacity path set it to none.
			B.Append("B+=\"Div.style.display=" + GetVariableName("DisplayBlock") + ";" + ER + "\";" + E);

			// A web page sprite that is showing about:blank has its src set back to the address
			// held in its title. HideSprite does the reverse, so the page is loaded only while the
			// sprite is shown.
			if(HasPage || HasYouTube || HasVimeo)
			{
				B.Append("B+=\"if(Type==" + (int)ShowHideTypes.WebPage + "&&Div.src==\\\"about:blank\\\"){Div.src=Div.title;};" + ER + "\";" + E);
			}

			B.Append("B+=\"}" + ER + "\";" + E);

			// Hide

			B.Append("B+=\"function " + GetFunctionName("HideSprite") + "(Type,Div){" + ER + "\";" + E);
			// Hiding writes a fixed cssText of display:none, which discards every style the show
			// function set; the next show rebuilds them all.
			B.Append("B+=\"var Style=\\\"display:none;\\\";" + ER + "\";" + E);
			B.Append("B+=\"if(Div.style.cssText!=Style){Div.style.cssText=Style;}" + ER + "\";" + E);

			// Prevent flash player and browsers from waking up
			if(HasPage || HasYouTube || HasVimeo)
			{
				// The comparison skips the write when the frame is already blank, so repeated
				// hides do not reload it.
				B.Append("B+=\"if(Type==" + (int)ShowHideTypes.WebPage + "&&Div.src!=\\\"about:blank\\\"){Div.src=\\\"about:blank\\\";};" + ER + "\";" + E);
			}

			B.Append("B+=\"}" + ER + "\";" + E);

			// With a single scene, LoadScene only resets Time to 0, which restarts that scene.
			B.Append("B+=\"function " + GetFunctionName("LoadScene") + "(Index){" + ER + "\";" + E);

			if(MyMovie.SceneCount > 1)
			{
				// Loading a scene clears InClip and InLoop. The current container is hidden only
				// when Index is a different scene within 0 to Scenes-1.
				B.Append("B+=\"" + GetVariableName("InClip") + " = false; " + GetVariableName("InLoop") + " = false;" + ER + "\";" + E);
				B.Append("B+=\"if(Index!=" + GetVariableName("Scene") + "&&Index<" + GetVariableName("Scenes") + "&&Index>-1){" + ER + "\";" + E);
				B.Append("B+=\"" + GetVariableName("CurrentScene") + ".style.display=" + GetVariableName("DisplayNone") + ";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				B.Append("B+=\"" + GetVariableName("CurrentScene") + "=window[\\\"C\\\"+Index];" + ER + "\";" + E);
				B.Append("B+=\"" + GetVariableName("Scene") + "=Index;" + ER + "\";" + E);
				// The container for scene n is the global named C followed by n. Its length comes
				// from SceneLengths at the same index.
				B.Append("B+=\"" + GetVariableName("CurrentSceneLength") + "=" + GetVariableName("SceneLengths") + "[Index];" + ER + "\";" + E);
				// ShowScene receives the movie's Clip setting as a lowercase true or false literal
				// fixed at export time.
				B.Append("B+=\"" + GetFunctionName("ShowScene") + "(" + GetVariableName("CurrentScene") + "," + ZalneMex.Tools.StringToLower(MyMovie.Clip.ToString()) + ");" + ER + "\";" + E);
			}

			B.Append("B+=\"" + GetVariableName("Time") + "=0;" + ER + "\";" + E);
			B.Append("B+=\"}" + ER + "\";" + E);
			// NextScene wraps around: with 3 scenes, Scene 2 leads to LoadScene(0), and any lower
			// index leads to the next one.
			B.Append("B+=\"function " + GetFunctionName("NextScene") + "(){if(" + GetVariableName("Scene") + "<" + GetVariableName("Scenes") + "-1){" + GetFunctionName("LoadScene") + "(" + GetVariableName("Scene") + "+1);}else{" + GetFunctionName("LoadScene") + "(0);}}" + ER + "\";" + E);

			// ShowScene positions and sizes a scene container for the scale mode. Clip is a
			// runtime argument, but LoadScene passes the movie's Clip setting, the same value that
			// chose the sprite branches above. If the two disagreed, the offset would be applied
			// twice or not at all.
			B.Append("B+=\"function " + GetFunctionName("ShowScene") + "(Div,Clip){" + ER + "\";" + E);

			switch(S)
			{
			// All Fill, Stretch and document modes use a full-page container with hidden overflow,
			// whatever Clip is. The sprite code already did all the offsetting, and the hidden
			// overflow crops whatever lies outside the page.
			case  MovieScale.Fill:
			case  MovieScale.Stretch:
			case  MovieScale.HorizontalDocument:
			case  MovieScale.VerticalDocument:
			case  MovieScale.FillTopLeft:
			case  MovieScale.FillTop:
			case  MovieScale.FillTopRight:
			case  MovieScale.FillRight:
			case  MovieScale.FillBottomRight:
			case  MovieScale.FillBottom:
			case  MovieScale.FillBottomLeft:
			case  MovieScale.FillLeft:
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				break;
			// Centre with Clip gives a movie-sized box centred on the page: a page of 1000x600
			// over a movie of 800x400 puts it at left 100, top 100. Without Clip the container
			// covers the page, and the sprites carry the offset.
			case MovieScale.Center:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/2)+\\\"px;top:\\\"+((" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/2)+\\\"px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			// None never scales. With Clip the box is movie-sized at the origin, so content
			// outside the movie is cut.
			case MovieScale.None:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			// Fit with Clip sizes the box to the scaled movie and centres it. A page of 1000x600
			// over a movie of 800x400 gives Scale 1.25 and a 1000x500 box at left 0, top 50, the
			// same offset the non-Clip sprite path adds itself.
			case MovieScale.Fit:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + "))/2)+\\\"px;top:\\\"+((" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + "))/2)+\\\"px;width:\\\"+(Scale*" + MyMovie.Width + ")+\\\"px;height:\\\"+(Scale*" + MyMovie.Height + ")+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			// The anchored Fit modes differ only in where the scaled box sits: 0 for a near edge,
			// half the spare space for a centred axis, and all of it for a far edge.
			case MovieScale.FitTopLeft:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+(Scale*" + MyMovie.Width + ")+\\\"px;height:\\\"+(Scale*" + MyMovie.Height + ")+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			case MovieScale.FitTop:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + "))/2)+\\\"px;top:0px;width:\\\"+(Scale*" + MyMovie.Width + ")+\\\"px;height:\\\"+(Scale*" + MyMovie.Height + ")+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			case MovieScale.FitTopRight:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + ")))+\\\"px;top:0px;width:\\\"+(Scale*" + MyMovie.Width + ")+\\\"px;height:\\\"+(Scale*" + MyMovie.Height + ")+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			case MovieScale.FitRight:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + ")))+\\\"px;top:\\\"+((" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + "))/2)+\\\"px;width:\\\"+(Scale*" + MyMovie.Width + ")+\\\"px;height:\\\"+(Scale*" + MyMovie.Height + ")+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			case MovieScale.FitBottomRight:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + ")))+\\\"px;top:\\\"+((" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + ")))+\\\"px;width:\\\"+(Scale*" + MyMovie.Width + ")+\\\"px;height:\\\"+(Scale*" + MyMovie.Height + ")+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			case MovieScale.FitBottom:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + "))/2)+\\\"px;top:\\\"+((" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + ")))+\\\"px;width:\\\"+(Scale*" + MyMovie.Width + ")+\\\"px;height:\\\"+(Scale*" + MyMovie.Height + ")+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			case MovieScale.FitBottomLeft:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:\\\"+((" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + ")))+\\\"px;width:\\\"+(Scale*" + MyMovie.Width + ")+\\\"px;height:\\\"+(Scale*" + MyMovie.Height + ")+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			case MovieScale.FitLeft:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:\\\"+((" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + "))/2)+\\\"px;width:\\\"+(Scale*" + MyMovie.Width + ")+\\\"px;height:\\\"+(Scale*" + MyMovie.Height + ")+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			// TopLeft and the other unscaled anchors use a movie-sized box placed by unscaled
			// spare space. For TopLeft that offset is zero, which is why the sprite switch above
			// has no TopLeft case.
			case MovieScale.TopLeft:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			case MovieScale.Top:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/2)+\\\"px;top:0px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			case MovieScale.TopRight:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-" + MyMovie.Width + "))+\\\"px;top:0px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			case MovieScale.Right:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-" + MyMovie.Width + "))+\\\"px;top:\\\"+((" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/2)+\\\"px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			case MovieScale.BottomRight:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-" + MyMovie.Width + "))+\\\"px;top:\\\"+((" + GetVariableName("PageHeight") + "-" + MyMovie.Height + "))+\\\"px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			case MovieScale.Bottom:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/2)+\\\"px;top:\\\"+((" + GetVariableName("PageHeight") + "-" + MyMovie.Height + "))+\\\"px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			case MovieScale.BottomLeft:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:\\\"+((" + GetVariableName("PageHeight") + "-" + MyMovie.Height + "))+\\\"px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			case MovieScale.Left:
				B.Append("B+=\"if(Clip){" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:\\\"+((" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/2)+\\\"px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}else{" + ER + "\";" + E);
				B.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
				B.Append("B+=\"}" + ER + "\";" + E);
				break;
			}

			// Closes ShowScene. A scale mode with no case here leaves ShowScene with an empty
			// body, so the container keeps its previous style.
			B.Append("B+=\"}" + ER + "\";" + E);

			// The returned text is outer script. It must run where the IE variable is defined and
			// B already holds a string, since every statement appends to B with +=.
			return B.ToString();
			}
		#endregion
		}
	}
