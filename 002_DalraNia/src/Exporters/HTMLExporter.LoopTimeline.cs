/*
 * Generates JavaScript source text, one `B+="...";` statement at a time, that shows and hides the
 * sprites of each timeline according to the current time. LoopTimeline walks every timeline,
 * scene, layer and sprite. For each timeline it emits a ShowTimeline function, which picks the
 * keyframe pair around the current time, interpolates position, size, opacity, rotation and skew,
 * and calls ShowSprite or HideSprite. It also emits a matching HideTimeline function.
 * CalculateRotate rewrites the end angle to fit the rotation direction, and FontBorderParams
 * appends the trailing font and border arguments for each item type. IsSpriteVisible wraps content
 * in a condition built from a sprite's visibility changes.
 */
using System;
using System.Collections.Generic;
using System.Text;

using DalraNia.Animation;
using ZalneMex;
using ZalneMex.CustomValues;

namespace DalraNia.Exporters
{
	internal partial class HTMLExporter
	{
		#region Loop

		/// <summary>
		/// E is appended after each closing quote and ER inside the string literal. The RotateAP
		/// helper is emitted once, followed by two functions per dictionary entry named from its
		/// key, so an empty dictionary yields only the helper.
		/// </summary>
		private static string LoopTimeline(Dictionary<string, TimelineData> MyTimelines, string E, string ER)
		{
			StringBuilder Content=new StringBuilder();
			// RotateAP turns point (X,Y) about (OX,OY) by Angle degrees; for example (1,0) about
			// (0,0) by 90 gives roughly (0,1).
			Content.Append("B+=\"function " + GetFunctionName("RotateAP") + "(X,Y,OX,OY,Angle){X-=OX;Y-=OY;var r=Angle*(Math.PI/180);var ct=Math.cos(r);var st=Math.sin(r);var x=ct*X-st*Y;var y=st*X+ct*Y;var Point=new Object();Point.X=x+OX;Point.Y=y+OY;return Point;}" + ER + "\";" + E);
			
			Dictionary<string, TimelineData>.Enumerator mytimelineenumerator=MyTimelines.GetEnumerator();
			string MyKey, r=null;
			TimelineData MyTimeline;
			Scene MyScene;
			Sprite MySprite;
			ILibraryItem MyItem;
			// Frame zoom values are multiplied by these factors before being scaled by CW or CH.
			// Only the height factor changes, set per item below.
			int SpriteWidthZoom=100;
			int SpriteHeightZoom=100;
			
			while (mytimelineenumerator.MoveNext())
			{
				MyKey=mytimelineenumerator.Current.Key;
				MyTimeline=mytimelineenumerator.Current.Value;
				
				Content.Append("B+=\"function " + GetFunctionName("ShowTimeline" + MyKey) + "(ParentId,X,Y,Width,Height,Opacity,Angle){" + ER + "\";" + E);
				// CX and CY are the top-left corner derived from the centre point; X=200 with
				// Width=100 gives CX=150.
				Content.Append("B+=\"var CX=X-(Width*.5),CY=Y-(Height*.5);" + ER + "\";" + E);
				// CW and CH scale the timeline's own size to the requested size; a timeline width
				// of 400 shown at Width 200 gives CW=0.5, and every frame coordinate and zoom is
				// multiplied by these.
				Content.Append("B+=\"var CW=Width/" + MyTimeline.Width + ",CH=Height/" + MyTimeline.Height + ";" + ER + "\";" + E);
				Content.Append("B+=\"var NX,NY,NA,Point;" + ER + "\";" + E);
				
				Content.Append("B+=\"var TTime=window[ParentId+\\\"Details\\\"].Time;" + ER + "\";" + E); // Get timeline time

				Content.Append("B+=\"Opacity*=.01;" + ER + "\";" + E); // Opacity ranges from 0 to 100 in DalraNia, in HTML it should be .01 to 1
				
				// Scenes run forward while layers and sprites run backward. HideTimeline repeats
				// the same loops and filters so that both functions address the same element ids.
				for (int i=0; i<MyTimeline.SceneCount; i++)
				{
					MyScene=MyTimeline[i];
					for (int j=MyScene.LayerCount-1; j>=0; j--)
					{
						if (MyScene[j].HasVisibleSprites())
						{
							for (int k=MyScene[j].Count-1; k>=0; k--)
							{
								MySprite=MyScene[j][k];
								// Sprites with no frames, no item name, or an item missing from
								// the library produce no code.
								if (MySprite.Count>0 && (!String.IsNullOrEmpty(MySprite.ItemName) && MyTimeline.Library.Contains(MySprite.ItemName)))
								{
									MyItem=MyTimeline.Library[MySprite.ItemName];
									if (MyItem.Type!=LibraryItemTypes.Sound && MyItem.Type!=LibraryItemTypes.SoundLink && MyItem.Type!=LibraryItemTypes.InputHidden)
									{
										// The element id encodes scene, layer and sprite index,
										// e.g. "C0L2S1". It is looked up as window[ParentId+r], so
										// ParentId "Main" reads window["MainC0L2S1"].
										r="C" + i + "L" + j + "S" + k;
										
										if (MyItem.Type==LibraryItemTypes.Line)
										{SpriteHeightZoom=0;} else {SpriteHeightZoom=100;} // Lines have no height
										
										if (MySprite[0].Time>0)
										// Hide sprite before its first frame.
										{
											Content.Append("B+=\"if(TTime<" + MySprite[0].Time + "){" + GetFunctionName("HideSprite") + "(" + (int)GetShowHideType(MyItem) + ",window[ParentId+\\\"" + r + "\\\"]);}" + ER + "\";" + E);
										}
										
										// Each frame emits one guarded block covering its time up
										// to the next frame's time, and the last frame covers its
										// time onward; times 0, 10 and 25 give [0,10), [10,25) and
										// >=25.
										for (int a=0; a<MySprite.Count; a++)
										{
											Frame Frame=MySprite[a];
											// Check if next time exists
											Frame NextFrame;
											if (a<MySprite.Count-1)
											{NextFrame=MySprite[a+1];} else {NextFrame=null;}
											
											if (NextFrame!=null)
											{
												// This string literal is left open and is closed,
												// together with the if block, by the append after
												// the visible/hidden branch.
												Content.Append("B+=\"if(TTime>=" + Frame.Time + "&&TTime<" + NextFrame.Time + "){");
												
												if (Frame.Transition)
												{
													if (HasMoved(Frame, NextFrame)==true)
													{
														// Pos is the progress between the two frames; with a
														// frame at 10, the next at 30 and TTime 15,
														// Pos=(15-10)/20=0.25. It is only emitted when the
														// frame transitions and HasMoved reports a change.
														Content.Append("Pos=(TTime-" + Frame.Time + ")/" + (NextFrame.Time-Frame.Time) + ";"); // Calculate position
														// Strength 100 applies the easing function fully,
														// while strength 1 to 99 blends linear and eased
														// progress. For example, strength 40 gives
														// Pos=0.6*Pos+0.4*Ease(Pos), and strength 0 leaves
														// Pos linear.
														if (Frame.EasingType!=EasingTypes.Default && Frame.EasingStrength==100)
														{
															Content.Append("Pos=" + GetFunctionName(Frame.EasingType.ToString()) + "(Pos);");
														} else if (Frame.EasingType!=EasingTypes.Default && Frame.EasingStrength>0)
														{
															Content.Append("Pos=(" + (1-0.01*Frame.EasingStrength) + "*Pos)+(" + (0.01*Frame.EasingStrength) + "*" + GetFunctionName(Frame.EasingType.ToString()) + "(Pos));");
														}
													}
												}
											} else {
												Content.Append("B+=\"if(TTime>=" + Frame.Time + "){");
											}
											
											if (Frame.Visible==true)
											{
												if (NextFrame==null || Frame.Transition==false)
												{
													// Without a transition, or on the last frame, the
													// position is fixed and Pos is not used.
													Content.Append("NX=CX+(CW*" + ToDoubleString(Frame.X) + ");NY=CY+(CH*" + ToDoubleString(Frame.Y) + ");");
												} else {
													bool CurveUsed=false;
													// An arc is only used when the frame has a curve,
													// uses the timeline and actually changes position;
													// otherwise the linear branch below runs.
													if (Frame.Curve!=0 && NextFrame !=null && Frame.UseTimeline==true)
													{
														if (Frame.X!=NextFrame.X || Frame.Y!=NextFrame.Y)
														{
															CurveDetails Details = ZalneMex.Tools.GetCurve(Frame.X, Frame.Y, NextFrame.X, NextFrame.Y, Frame.Curve);
															// GetCurve supplies the arc's centre, radius, start
															// angle and sweep. The angle advances by Pos times
															// the sweep and is scaled by the emitted Rad
															// variable before cos and sin are applied.
															Content.Append("NA=(" + ToDoubleString(Details.StartAngle) + "+(Pos*" + ToDoubleString(Details.SweepAngle) + "))*" + GetVariableName("Rad") + ";");
															Content.Append("NX=CX+(CW*(" + ToDoubleString(Details.Center.X) + "+(" + ToDoubleString(Details.Radius) + "*Math.cos(NA))));");
															Content.Append("NY=CY+(CH*(" + ToDoubleString(Details.Center.Y) + "+(" + ToDoubleString(Details.Radius) + "*Math.sin(NA))));");
															CurveUsed=true;
														}
													}
													if (CurveUsed==false)
													{
														if (Frame.X==NextFrame.X)
														{
															Content.Append("NX=CX+(CW*" + ToDoubleString(Frame.X) + ");"); // Position
														} else {
															// Linear interpolation: X moving from 0.2 to 0.6 at
															// Pos 0.25 yields 0.3, then NX=CX+CW*0.3.
															Content.Append("NX=CX+(CW*(" + ToDoubleString(Frame.X) + "+(Pos*" + ToDoubleString(NextFrame.X-Frame.X) + ")));"); // Position
														}
														if (Frame.Y==NextFrame.Y)
														{
															Content.Append("NY=CY+(CH*" + ToDoubleString(Frame.Y) + ");"); // Position
														} else {
															Content.Append("NY=CY+(CH*(" + ToDoubleString(Frame.Y) + "+(Pos*" + ToDoubleString(NextFrame.Y-Frame.Y) + ")));"); // Position
														}
													}
												}

												// Sprites are rotated about the timeline centre X,Y
												// rather than the corner CX,CY, so the parent's
												// Angle turns the whole arrangement.
												Content.Append("if(Angle!=0){Point=" + GetFunctionName("RotateAP") + "(NX,NY,X,Y,Angle);NX=Point.X;NY=Point.Y;}");
												// ShowSprite arguments follow in a fixed order:
												// type, element, x, y, width, height, opacity,
												// rotation, optional skew, then the font and border
												// values. The call is closed after FontBorderParams.
												Content.Append(GetFunctionName("ShowSprite") + "(" + (int)GetShowHideType(MyItem) + ",window[ParentId+\\\"" + r + "\\\"]"); // ID
												
												if (NextFrame==null || Frame.Transition==false)
												{
													Content.Append(",NX,NY");
													// When flipping is not allowed, absolute zoom keeps
													// a negative zoom from reaching ShowSprite as a
													// negative size. Otherwise the sign is passed
													// through.
													if (MyItem.AllowFlip==false)
													{Content.Append(",CW*" + ToDoubleString(Math.Abs(Frame.ZoomX)*SpriteWidthZoom) + ",CH*" + ToDoubleString(Math.Abs(Frame.ZoomY)*SpriteHeightZoom));}
													else {Content.Append(",CW*" + ToDoubleString(Frame.ZoomX*SpriteWidthZoom) + ",CH*" + ToDoubleString(Frame.ZoomY*SpriteHeightZoom));}
													// Opacity has already been scaled to 0..1, so the
													// frame's 0..100 value multiplies it.
													Content.Append(",Opacity*" + Frame.Opacity);
													
													// A RotateDivision of 360 sends rotation 0, a value
													// of 90 routes the angle through ToNinety, and any
													// other value passes the full angle.
													if (MyItem.RotateDivision==360)
													{Content.Append(",0");}
													else if (MyItem.RotateDivision==90)
													{Content.Append("," + GetFunctionName("ToNinety") + "(Angle+" + Frame.Angle + ")");} // Rotation
													else
													{Content.Append(",Angle+" + ToDoubleString(Frame.Angle));} // Rotation
													
													// Skew arguments are only written when HasSkew is
													// set, so the position of the font and border
													// arguments depends on it.
													if (HasSkew==true) // Only use if skew is supported!
													{
														Content.Append("," + Frame.SkewX); // Skew X
														Content.Append("," + Frame.SkewY); // Skew Y
														}
												} else {
													Content.Append(",NX,NY");
													if (MyItem.AllowFlip==false)
													{
														if (Frame.ZoomX==NextFrame.ZoomX)
														{
															Content.Append(",CW*" + ToDoubleString(Math.Abs(Frame.ZoomX)*SpriteWidthZoom));
														} else {
															// Zoom 1 moving to 2 with a width factor of 100
															// emits CW*(100+(Pos*100)).
															Content.Append(",CW*(" + ToDoubleString(Math.Abs(Frame.ZoomX)*SpriteWidthZoom) + "+(Pos*" + ToDoubleString((Math.Abs(NextFrame.ZoomX)*SpriteWidthZoom)-(Math.Abs(Frame.ZoomX)*SpriteWidthZoom)) + "))");
														}
														if (Frame.ZoomY==NextFrame.ZoomY)
														{
															Content.Append(",CH*" + ToDoubleString(Math.Abs(Frame.ZoomY)*SpriteHeightZoom));
														} else {
															Content.Append(",CH*(" + ToDoubleString(Math.Abs(Frame.ZoomY)*SpriteHeightZoom) + "+(Pos*" + ToDoubleString((Math.Abs(NextFrame.ZoomY)*SpriteHeightZoom)-(Math.Abs(Frame.ZoomY)*SpriteHeightZoom)) + "))");
														}
													} else {
														if (Frame.ZoomX==NextFrame.ZoomX)
														{
															Content.Append(",CW*" + ToDoubleString(Frame.ZoomX*SpriteWidthZoom));
														} else {
															Content.Append(",CW*(" + ToDoubleString(Frame.ZoomX*SpriteWidthZoom) + "+(Pos*" + ToDoubleString((NextFrame.ZoomX*SpriteWidthZoom)-(Frame.ZoomX*SpriteWidthZoom)) + "))");
														}
														if (Frame.ZoomY==NextFrame.ZoomY)
														{
															Content.Append(",CH*" + ToDoubleString(Frame.ZoomY*SpriteHeightZoom));
														} else {
															Content.Append(",CH*(" + ToDoubleString(Frame.ZoomY*SpriteHeightZoom) + "+(Pos*" + ToDoubleString((NextFrame.ZoomY*SpriteHeightZoom)-(Frame.ZoomY*SpriteHeightZoom)) + "))");
														}
													}
													if (Frame.Opacity==NextFrame.Opacity)
													{
														Content.Append(",Opacity*" + Frame.Opacity);
													} else {
														Content.Append(",Opacity*(" + Frame.Opacity + "+(Pos*" + ToDoubleString(NextFrame.Opacity-Frame.Opacity) + "))");
													}
													double StartAngle=Frame.Angle, EndAngle=NextFrame.Angle;
													// Only EndAngle is rewritten; Frame.Angle still
													// serves as the start below, and the returned flag
													// reports whether the turn is clockwise.
													bool ShortestPath=CalculateRotate(Frame.RotateDir, ref StartAngle, ref EndAngle);

													// The cast relies on the type check on its left. A
													// scrolling text box always receives rotation 0.
													if (MyItem.Type==LibraryItemTypes.TextBox && ((TextBox)MyItem).Scroll==true)
													{
														Content.Append(",0"); // No rotation for scrolling text!
													} else if (MyItem.RotateDivision==360) {
														Content.Append(",0");
													} else if (MyItem.RotateDivision==0) {
														// Example: Angle 10 to 350 with the shortest
														// direction. CalculateRotate picks counter-clockwise
														// and turns EndAngle into -10, which emits
														// Angle+10+(Pos*-20).
														if (Frame.Rotations==0) // Shortest path
														{
															if (Frame.Angle==EndAngle)
															{Content.Append(",Angle+" + ToDoubleString(Frame.Angle));} // Rotation
															else
															{Content.Append(",Angle+" + ToDoubleString(Frame.Angle) + "+(Pos*" + ToDoubleString(EndAngle-Frame.Angle)+")");} // Rotation
														} else if (ShortestPath==true) { // Clockwise
															Content.Append(",Angle+" + ToDoubleString(Frame.Angle) + "+(Pos*" + ToDoubleString(EndAngle+(Frame.Rotations*360)-Frame.Angle) + ")"); // Rotation
														} else { // Counter Clockwise
															Content.Append(",Angle+" + ToDoubleString(Frame.Angle) + "+(Pos*" + ToDoubleString(EndAngle-(Frame.Rotations*360)-Frame.Angle) + ")"); // Rotation
														}
													} else { // Use ToNinety function
														if (Frame.Rotations==0) // Shortest path
														{
															if (Frame.Angle==EndAngle)
															{Content.Append("," + GetFunctionName("ToNinety") + "(Angle+" + Frame.Angle + ")");} // Rotation
															else
															{Content.Append("," + GetFunctionName("ToNinety") + "(Angle+" + Frame.Angle + "+(Pos*" + ToDoubleString(EndAngle-Frame.Angle)+"))");} // Rotation
														} else if (Frame.RotateDir==DalraNia.Animation.RotationDirection.Clockwise) { // Clockwise
															Content.Append("," + GetFunctionName("ToNinety") + "(Angle+" + Frame.Angle + "+(Pos*" + ToDoubleString(EndAngle+(Frame.Rotations*360)-Frame.Angle) + "))"); // Rotation
														} else { // Counter Clockwise
															Content.Append("," + GetFunctionName("ToNinety") + "(Angle+" + Frame.Angle + "+(Pos*" + ToDoubleString(EndAngle-(Frame.Rotations*360)-Frame.Angle) + "))"); // Rotation
														}
													}

													// Skew is interpolated linearly in the same way as
													// the other properties.
													if (HasSkew==true) // Only use if skew is supported!
													{
														if (NextFrame.SkewX==Frame.SkewX)
														{Content.Append("," + Frame.SkewX);} // Skew X
														else
														{Content.Append("," + Frame.SkewX + "+(Pos*" + (NextFrame.SkewX-Frame.SkewX) + ")");} // Skew X

														if (NextFrame.SkewY==Frame.SkewY)
														{Content.Append("," + Frame.SkewY);} // Skew Y
														else
														{Content.Append("," + Frame.SkewY + "+(Pos*" + (NextFrame.SkewY-Frame.SkewY) + ")");} // Skew Y
													}
												}

												// Passing a null id makes a text box fall back to
												// its ScaleFontSize setting.
												Content.Append(FontBorderParams(MyItem, null));
												Content.Append(");");
											} else {
												Content.Append(GetFunctionName("HideSprite") + "(" + (int)GetShowHideType(MyItem) + ",window[ParentId+\\\"" + r + "\\\"]);");
											}
											
											Content.Append("}" + ER + "\";" + E);
										}
									}
								}
							}
						}
					}
				}

				// Closes the ShowTimeline function opened before the scene loop.
				Content.Append("B+=\"}" + ER + "\";" + E);
				
				// HideTimeline hides every element that ShowTimeline could show, using the same
				// ids and filters.
				Content.Append("B+=\"function " + GetFunctionName("HideTimeline" + MyKey) + "(ParentId){" + ER + "\";" + E);

				for (int i=0; i<MyTimeline.SceneCount; i++)
				{
					MyScene=MyTimeline[i];
					for (int j=MyScene.LayerCount-1; j>=0; j--)
					{
						if (MyScene[j].HasVisibleSprites())
						{
							for (int k=MyScene[j].Count-1; k>=0; k--)
							{
								MySprite=MyScene[j][k];
								if (MySprite.Count>0 && (!String.IsNullOrEmpty(MySprite.ItemName) && MyTimeline.Library.Contains(MySprite.ItemName)))
								{
									MyItem=MyTimeline.Library[MySprite.ItemName];
									
									if (MyItem.Type!=LibraryItemTypes.Sound && MyItem.Type!=LibraryItemTypes.SoundLink && MyItem.Type!=LibraryItemTypes.InputHidden)
									{
										r="C" + i + "L" + j + "S" + k;

										Content.Append("B+=\"" + GetFunctionName("HideSprite") + "(" + (int)GetShowHideType(MyItem) + ",window[ParentId+\\\"" + r + "\\\"]);" + ER + "\";" + E);
									}
								}
							}
						}
					}
				}
				Content.Append("B+=\"}" + ER + "\";" + E);
			}
			
			return Content.ToString();
		}

		#endregion

		/// <summary>
		/// Decides the turning direction and shifts EndAngle by a single 360 so that plain
		/// interpolation from the original start moves that way. Clockwise makes EndAngle at least
		/// the start, counter-clockwise makes it at most the start. Any direction other than the
		/// three named cases stays counter-clockwise.
		/// </summary>
		private static bool CalculateRotate(RotationDirection RotateDir, ref double StartAngle, ref double EndAngle)
		{
			double ForwardAngleDifference=0, BackwardAngleDifference=0, OriginalStart=StartAngle;
			bool IsClockwise=false;
			
			switch (RotateDir)
			{
				case RotationDirection.Clockwise:
					IsClockwise=true;
					break;
				case RotationDirection.Shortest: // +10 and -350 - Possibly rotate from 0 to 360
					// Example: start 10 and end 30 give forward 20 and backward 340, so the turn
					// is clockwise and EndAngle stays 30. Start 30 and end 10 give forward 20 and
					// backward 340, so the turn is counter-clockwise.
					if (EndAngle>StartAngle)
						{ForwardAngleDifference = (EndAngle - StartAngle);
						BackwardAngleDifference = (StartAngle - (EndAngle - 360));
						IsClockwise = ForwardAngleDifference < BackwardAngleDifference;}
					else
						{ForwardAngleDifference = (StartAngle - EndAngle);
						BackwardAngleDifference = (EndAngle - (StartAngle - 360));
						IsClockwise = ForwardAngleDifference > BackwardAngleDifference;}
					break;
				// Longest reverses the comparisons; start 10 and end 30 become counter-clockwise,
				// and EndAngle becomes -330, a turn of 340 degrees.
				case RotationDirection.Longest: // +350 and -10
					if (EndAngle>StartAngle)
						{ForwardAngleDifference = (EndAngle - StartAngle);
						BackwardAngleDifference = (StartAngle - (EndAngle - 360));
						IsClockwise = ForwardAngleDifference > BackwardAngleDifference;}
					else // StartAngle>EndAngle
						{ForwardAngleDifference = (StartAngle - EndAngle);
						BackwardAngleDifference = (EndAngle - (StartAngle - 360));
						IsClockwise = ForwardAngleDifference < BackwardAngleDifference;}
					break;
			}
			
			if (IsClockwise==true)
			{
				if (EndAngle<OriginalStart)
				{EndAngle=EndAngle+360;}
			} else {
				if (EndAngle>OriginalStart)
				{EndAngle=EndAngle-360;}
			}

			return IsClockwise;
		}
		
		/// <summary>
		/// Returns the trailing ",font,border" pair for ShowSprite, or an empty string for timeline
		/// items. Font size is 0 when it is not scaled or the text is rendered as an image.
		/// </summary>
		private static string FontBorderParams(ILibraryItem Item, string ItemId)
		{
			StringBuilder Content=new StringBuilder();
			
			if (Item.Type != LibraryItemTypes.Timeline)
			{
				if (Item.Type==LibraryItemTypes.Text)
				{
					if (((Text)Item).ConvertToImage==true)
					{
						Content.Append(",0,0");
					} else {
						Content.Append("," + ToDoubleString(((Text)Item).Font.FontSize) + ",0");
					}
				} else if (Item.Type==LibraryItemTypes.TextBox)
				{
					if (String.IsNullOrEmpty(ItemId)==false)
					{
						// With an id, a text box references the emitted JavaScript variable named
						// id+"FontSize" instead of a fixed size.
						Content.Append("," + ItemId + "FontSize" + ",0");
					} else if (((TextBox)Item).ScaleFontSize==true)
					{
						Content.Append("," + ToDoubleString(((TextBox)Item).Font.FontSize) + ",0");
					} else {
						Content.Append(",0,0");
					}
				} else if (Item.Type==LibraryItemTypes.InputText || Item.Type==LibraryItemTypes.InputMultilineText || Item.Type==LibraryItemTypes.InputPassword)
				{
					// Input items send their font size only when it scales, and their border width
					// only when a border type is set.
					if (((InputText)Item).ScaleFontSize==true)
					{
						Content.Append("," + ToDoubleString(((InputText)Item).Font.FontSize) + ",");
					} else {
						Content.Append(",0,");
					}
					if (((InputText)Item).BorderType!=BorderTypes.None)
					{
						Content.Append(((InputText)Item).BorderWidth);
					} else {
						Content.Append("0");
					}
				} else if (Item.Type==LibraryItemTypes.InputSelect)
				{
					if (((InputSelect)Item).ScaleFontSize==true)
					{
						Content.Append("," + ToDoubleString(((InputSelect)Item).Font.FontSize) + ",");
					} else {
						Content.Append(",0,");
					}
					if (((InputSelect)Item).BorderType!=BorderTypes.None)
					{
						Content.Append(((InputSelect)Item).BorderWidth);
					} else {
						Content.Append("0");
					}
				} else if (Item.Type==LibraryItemTypes.Link)
				{
					Content.Append("," + ToDoubleString(((Link)Item).Font.FontSize) + ",0");
				} else if (Item.Type==LibraryItemTypes.ImageViewer)
				{
					if (((ImageViewer)Item).BorderType!=BorderTypes.None)
					{
						Content.Append(",0," + ((ImageViewer)Item).BorderWidth);
					} else {
						Content.Append(",0,0");
					}
				} else if (Item.Type==LibraryItemTypes.HTML)
				{
					if (((HTMLItem)Item).BorderType!=BorderTypes.None)
					{
						Content.Append(",0," + ((HTMLItem)Item).BorderWidth);
					} else {
						Content.Append(",0,0");
					}
				} else if (Item.Type==LibraryItemTypes.Line)
				{
					if (((Line)Item).BorderType!=BorderTypes.None)
					{
						Content.Append(",0," + ((Line)Item).BorderWidth);
					} else {
						Content.Append(",0,0");
					}
				} else if (Item.Type==LibraryItemTypes.Button || Item.Type==LibraryItemTypes.ToggleButton)
				{
					Button Button=(Button)Item;
					// Buttons pass font and border values only for the HTML fill type; other fills
					// send 0,0.
					if (Button.FillType==ButtonFillTypes.HTML)
					{
						int FontSize=Button.Font.FontSize;
						Content.Append("," + ToDoubleString(FontSize) + "," + ((Button)Item).BorderWidth);
					} else {
						Content.Append(",0,0");
					}
				} else {
					Content.Append(",0,0");
				}
			}
			
			return Content.ToString();
		}
		
		/// <summary>
		/// Builds a time condition from the frames' visibility changes and wraps Content in it. If
		/// no change is recorded, Content is returned without a condition.
		/// </summary>
		private static string IsSpriteVisible(Sprite S, string TimeName, string Content)
		{
			StringBuilder Result=new StringBuilder();
			bool MyVisible=false;
			Frame F;
			bool AddBracket=false;
			
			for (int i=0; i<S.Count; i++)
			{
				F=S[i];
				// A visible frame at time 0 marks the sprite as visible from the start without
				// adding a term. For example, frames visible at 0, hidden at 10 and visible at 20
				// build T<10||(T>=20).
				if (F.Time==0 && F.Visible==true)
				{MyVisible=true;} else if (F.Visible!=MyVisible)
				{
					if (MyVisible==true)
					{
						if (Result.Length==0)
						{Result.Append(TimeName + "<" + F.Time);}
						else
						{Result.Append("&&" + TimeName + "<" + F.Time + ")");
						AddBracket=false;}
					} else {
						if (Result.Length>0) // Add or
						{Result.Append("||");}
						// The bracket opened here is closed either by the next hidden frame or
						// after the loop; for example, visible at 5 and hidden at 15 yields
						// (T>=5&&T<15).
						Result.Append("(" + TimeName + ">=" + F.Time);
						AddBracket=true;
					}
					
					MyVisible=F.Visible;
				}
			}
			
			if (AddBracket==true)
			{Result.Append(")");}
			
			if (Result.Length>0)
			{return "if(" + Result.ToString() + "){" + Content + "}";}
			else
			{return Content;}
		}
	}
}
