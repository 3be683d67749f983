/*
 * Generates, for an HTML export, script text that builds a stylesheet one class at a time: most
 * emitted statements have the form B+=".nameStyle{...}" with ER just before the closing quote and
 * E after the statement. GetStyles walks every scene of a scene holder, each scene's layers from
 * last to first and each layer's sprites from last to first. For each sprite that names a library
 * item, it records an element id in ObjectList and writes CSS classes chosen by that item's type.
 * Timeline items are handled by recursing into their own scenes with a longer id prefix, and the
 * recursion shares StylesAdded, RepeatStyle and ObjectList with its caller. StylesAdded lets each
 * item name be styled at most once in the whole export. RepeatStyle maps a new class name to an
 * earlier class whose style matches, so no second identical rule is written.
 */
using ZalneMex;
using System;
using System.Text;
using DalraNia.Animation;

namespace DalraNia.Exporters
{
	partial class HTMLExporter
	{
		/// <summary>
		/// Returns the style script for MyMovie and everything nested in it, in traversal order,
		/// with each nested timeline's text inserted where its sprite is met. ParentId prefixes
		/// every sprite id: it is the enclosing sprite's id, or whatever the caller passes at the
		/// top level. ObjectList is extended in place, and a null value means no entry yet.
		/// StylesAdded and RepeatStyle are written as well as read, so the same instances must be
		/// passed for the whole export; Dictionary.Add throws if a key it is given already exists.
		/// </summary>
		private static string GetStyles(ISceneHolder MyMovie,string ParentId,System.Collections.Generic.Dictionary<string,bool> StylesAdded,System.Collections.Generic.Dictionary<string,string> RepeatStyle,ref string ObjectList,string ImageFolderName,string E,string ER)
		{
			StringBuilder CSSBuilder=new StringBuilder();
			Sprite CurrentSprite;
			ILibraryItem MyItem;
			// One dictionary per item type holds the style owners met so far in this call, keyed
			// by class name such as "nameStyle" or "nameOverStyle". They are created fresh on each
			// call, so matching styles are shared only among sprites of the same timeline level,
			// not with a nested timeline.
			System.Collections.Generic.Dictionary<string,Text> MyTexts=new System.Collections.Generic.Dictionary<string,Text>();
			System.Collections.Generic.Dictionary<string,TextBox> MyTextBoxes=new System.Collections.Generic.Dictionary<string,TextBox>();
			System.Collections.Generic.Dictionary<string,InputText> MyInputTexts=new System.Collections.Generic.Dictionary<string,InputText>();
			System.Collections.Generic.Dictionary<string,InputSelect> MySelects=new System.Collections.Generic.Dictionary<string,InputSelect>();
			System.Collections.Generic.Dictionary<string,Link> MyLinks=new System.Collections.Generic.Dictionary<string,Link>();
			System.Collections.Generic.Dictionary<string,Button> MyButtons=new System.Collections.Generic.Dictionary<string,Button>();
			System.Collections.Generic.Dictionary<string,ImageViewer> MyImageViewers=new System.Collections.Generic.Dictionary<string,ImageViewer>();
			System.Collections.Generic.Dictionary<string,ImageGrid> MyImageGrids=new System.Collections.Generic.Dictionary<string,ImageGrid>();
			System.Collections.Generic.Dictionary<string,HTMLItem> MyHTMLItems=new System.Collections.Generic.Dictionary<string,HTMLItem>();
			System.Collections.Generic.Dictionary<string,Line> MyLines=new System.Collections.Generic.Dictionary<string,Line>();
			for(int S=0;S<MyMovie.SceneCount;S++)
			{
				Scene CurrentKeyframe=MyMovie[S];
				// Scene ids such as "C0" are listed only for a movie, not for a nested timeline.
				if(MyMovie.ChangeName==ISceneNames.Movie)
				{
					// C# string concatenation treats null as empty, so with ObjectList null the
					// first id "C0" is stored without a comma, and every later id is
					// comma-prefixed.
					if(ObjectList!=null)
					{
						ObjectList+=",";
					}
					ObjectList+="C"+S.ToString();
				}
				// Layers and sprites are walked from the highest index down, so ids and rules come
				// out in that reverse order; a scene with layers 0 to 2 visits L2 first.
				for(int L=CurrentKeyframe.LayerCount-1;L>=0;L--)
				{
					for(int I=CurrentKeyframe[L].Count-1;I>=0;I--)
					{
						CurrentSprite=CurrentKeyframe[L][I];
						// Only sprites with a positive Count whose ItemName is non-empty and
						// present in this holder's library are processed; any other sprite adds no
						// id and no style.
						if(CurrentSprite.Count>0 && string.IsNullOrEmpty(CurrentSprite.ItemName)==false && MyMovie.Library.Contains(CurrentSprite.ItemName)==true)
						{
							MyItem=MyMovie.Library[CurrentSprite.ItemName];
							// Timelines, sounds and sound links get no element id; every other
							// item type gets one, even a type for which no CSS is written below.
							if(MyItem.Type!=LibraryItemTypes.Timeline && MyItem.Type!=LibraryItemTypes.Sound && MyItem.Type!=LibraryItemTypes.SoundLink)
							{
								if(ObjectList!=null)
								{
									ObjectList+=",";
								}
								// Example: ParentId "" with scene 1, layer 2, sprite 0 gives
								// "C1L2S0"; a timeline placed there, at its scene 0, layer 0,
								// sprite 3, gives "C1L2S0C0L0S3".
								ObjectList+=ParentId+"C"+S.ToString()+"L"+L.ToString()+"S"+I.ToString();
							}
							if(MyItem.Type==LibraryItemTypes.Timeline)
							{
								// The nested timeline's scenes are processed with this sprite's id
								// as their prefix, and their script is placed in the builder at
								// this point, before the remaining sprites of this layer.
								CSSBuilder.Append(GetStyles(((Timeline)MyItem).TimelineData,ParentId+"C"+S.ToString()+"L"+L.ToString()+"S"+I.ToString(),StylesAdded,RepeatStyle,ref ObjectList,ImageFolderName,E,ER));
							}
							else if(MyItem.Type==LibraryItemTypes.Text)
							{
								Text CurrentText=(Text)MyItem;
								// Text converted to an image gets no class and is not entered in
								// StylesAdded.
								if(CurrentText.ConvertToImage==false && StylesAdded.ContainsKey(CurrentSprite.ItemName)==false)
								{
									// Marking the name before the search means every later sprite
									// of the same item, at this or any nested level, skips it.
									StylesAdded.Add(CurrentSprite.ItemName,true);
									System.Collections.Generic.Dictionary<string,Text>.Enumerator MyTextsEnumerator=MyTexts.GetEnumerator();
									bool Found=false;
									// The first stored Text whose MatchesStyle accepts this one
									// lends its class: RepeatStyle maps "nameStyle" to that
									// earlier key, and no rule is written for this name.
									while(MyTextsEnumerator.MoveNext())
									{
										if(MyTextsEnumerator.Current.Value.MatchesStyle(CurrentText)==true)
										{
											RepeatStyle.Add(CurrentSprite.ItemName+"Style",MyTextsEnumerator.Current.Key);
											Found=true;
											break;
										}
									}
									if(Found==false)
									{
										// Stored under its own class key so that later texts in
										// this call can match against it.
										MyTexts.Add(CurrentSprite.ItemName+"Style",CurrentText);
										// For an item named T1, this writes B+=".T1Style{, then
										// the font CSS and color, then }, ER, a closing quote and
										// semicolon, and E.
										CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"Style{");
										CSSBuilder.Append(CurrentText.Font.ToCSS());
										CSSBuilder.Append("color:"+Tools.FromColor(CurrentText.Color)+";");
										CSSBuilder.Append("}"+ER+"\";"+E);
									}
								}
							}
							else if(MyItem.Type==LibraryItemTypes.TextBox)
							{
								TextBox CurrentTextBox=(TextBox)MyItem;
								if(StylesAdded.ContainsKey(CurrentSprite.ItemName)==false)
								{
									StylesAdded.Add(CurrentSprite.ItemName,true);
									System.Collections.Generic.Dictionary<string,TextBox>.Enumerator MyTextBoxesEnumerator=MyTextBoxes.GetEnumerator();
									bool Found=false;
									while(MyTextBoxesEnumerator.MoveNext())
									{
										if(MyTextBoxesEnumerator.Current.Value.MatchesStyle(CurrentTextBox)==true)
										{
											RepeatStyle.Add(CurrentSprite.ItemName+"Style",MyTextBoxesEnumerator.Current.Key);
											Found=true;
											break;
										}
									}
									if(Found==false)
									{
										MyTextBoxes.Add(CurrentSprite.ItemName+"Style",CurrentTextBox);
										CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"Style{");
										CSSBuilder.Append(CurrentTextBox.Font.ToCSS());
										CSSBuilder.Append("color:"+Tools.FromColor(CurrentTextBox.Color)+";");
										// A scrolling text box fills its element, and
										// overflow:auto shows scrollbars only when the content
										// overflows.
										if(CurrentTextBox.Scroll==true)
										{
											CSSBuilder.Append("display:block;position:relative;overflow:auto;width:100%;height:100%;");
										}
										// A fixed pixel size is written only when the font does
										// not scale; with ScaleFontSize true, this code writes no
										// font-size.
										if(CurrentTextBox.ScaleFontSize==false)
										{
											CSSBuilder.Append("font-size:"+ToDoubleString(CurrentTextBox.Font.FontSize)+"px;");
										}
										CSSBuilder.Append("}"+ER+"\";"+E);
									}
								}
							}
							else if(MyItem.Type==LibraryItemTypes.InputText || MyItem.Type==LibraryItemTypes.InputMultilineText || MyItem.Type==LibraryItemTypes.InputPassword)
							{
								// One InputText cast covers single-line, multiline and password
								// inputs, which are styled by the same fields.
								InputText CurrentText=(InputText)MyItem;
								if(StylesAdded.ContainsKey(CurrentSprite.ItemName)==false)
								{
									StylesAdded.Add(CurrentSprite.ItemName,true);
									System.Collections.Generic.Dictionary<string,InputText>.Enumerator MyInputTextsEnumerator=MyInputTexts.GetEnumerator();
									bool Found=false;
									bool OverFound=false;
									bool FocusFound=false;
									// The loop does not stop at the first hit. It runs three
									// separate searches (base, over and focus), and each search
									// stops being tried once its flag is set.
									while(MyInputTextsEnumerator.MoveNext())
									{
										if(Found==false)
										{
											if(MyInputTextsEnumerator.Current.Value.MatchesStyle(CurrentText)==true)
											{
												RepeatStyle.Add(CurrentSprite.ItemName+"Style",MyInputTextsEnumerator.Current.Key);
												Found=true;
											}
										}
										if(OverFound==false)
										{
											// Over and focus matches come only from entries stored
											// under an OverStyle or FocusStyle key whose owner has
											// that state enabled.
											if(MyInputTextsEnumerator.Current.Value.UseMouseOver==true && MyInputTextsEnumerator.Current.Key.EndsWith("OverStyle")==true && MyInputTextsEnumerator.Current.Value.MatchesOverStyle(CurrentText)==true)
											{
												RepeatStyle.Add(CurrentSprite.ItemName+"OverStyle",MyInputTextsEnumerator.Current.Key);
												OverFound=true;
											}
										}
										if(FocusFound==false)
										{
											if(MyInputTextsEnumerator.Current.Value.UseFocus==true && MyInputTextsEnumerator.Current.Key.EndsWith("FocusStyle")==true && MyInputTextsEnumerator.Current.Value.MatchesFocusStyle(CurrentText)==true)
											{
												RepeatStyle.Add(CurrentSprite.ItemName+"FocusStyle",MyInputTextsEnumerator.Current.Key);
												FocusFound=true;
											}
										}
									}
									if(Found==false)
									{
										MyInputTexts.Add(CurrentSprite.ItemName+"Style",CurrentText);
										CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"Style{");
										CSSBuilder.Append(CurrentText.Font.ToCSS());
										// With UseNativeStyle true, only the font and any fixed
										// size are written, so colors and borders keep the
										// browser's default input look.
										if(CurrentText.UseNativeStyle==false)
										{
											CSSBuilder.Append("color:"+Tools.FromColor(CurrentText.FontColor)+";");
											CSSBuilder.Append("background-color:"+Tools.FromColor(CurrentText.BackColor)+";");
											// A border color and style are written only for a real
											// border, meaning the type is not None and the width
											// is above zero; otherwise border-style:none removes
											// the default border. No border width is written here.
											if(CurrentText.BorderType!=BorderTypes.None && CurrentText.BorderWidth>0)
											{
												CSSBuilder.Append("border-color:"+Tools.FromColor(CurrentText.BorderColor)+";");
												CSSBuilder.Append("border-style:"+Tools.StringToLower(CurrentText.BorderType.ToString())+";");
											}
											else
											{
												CSSBuilder.Append("border-style:none;");
											}
										}
										if(CurrentText.ScaleFontSize==false)
										{
											CSSBuilder.Append("font-size:"+ToDoubleString(CurrentText.Font.FontSize)+"px;");
										}
										CSSBuilder.Append("}"+ER+"\";"+E);
									}
									// The over class is written only for an input that uses
									// mouse-over and found no matching earlier over class. It
									// repeats the base font and size rules but uses the over
									// colors.
									if(CurrentText.UseMouseOver==true && OverFound==false)
									{
										MyInputTexts.Add(CurrentSprite.ItemName+"OverStyle",CurrentText);
										CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"OverStyle{");
										CSSBuilder.Append(CurrentText.Font.ToCSS());
										if(CurrentText.UseNativeStyle==false)
										{
											CSSBuilder.Append("color:"+Tools.FromColor(CurrentText.FontOverColor)+";");
											CSSBuilder.Append("background-color:"+Tools.FromColor(CurrentText.BackOverColor)+";");
											if(CurrentText.BorderType!=BorderTypes.None && CurrentText.BorderWidth>0)
											{
												CSSBuilder.Append("border-color:"+Tools.FromColor(CurrentText.BorderOverColor)+";");
												CSSBuilder.Append("border-style:"+Tools.StringToLower(CurrentText.BorderType.ToString())+";");
											}
											else
											{
												CSSBuilder.Append("border-style:none;");
											}
										}
										if(CurrentText.ScaleFontSize==false)
										{
											CSSBuilder.Append("font-size:"+ToDoubleString(CurrentText.Font.FontSize)+"px;");
										}
										CSSBuilder.Append("}"+ER+"\";"+E);
									}
									// The focus class follows the same rules as the over class,
									// using the focus colors and the UseFocus flag.
									if(CurrentText.UseFocus==true && FocusFound==false)
									{
										MyInputTexts.Add(CurrentSprite.ItemName+"FocusStyle",CurrentText);
										CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"FocusStyle{");
										CSSBuilder.Append(CurrentText.Font.ToCSS());
										if(CurrentText.UseNativeStyle==false)
										{
											CSSBuilder.Append("color:"+Tools.FromColor(CurrentText.FontFocusColor)+";");
											CSSBuilder.Append("background-color:"+Tools.FromColor(CurrentText.BackFocusColor)+";");
											if(CurrentText.BorderType!=BorderTypes.None && CurrentText.BorderWidth>0)
											{
												CSSBuilder.Append("border-color:"+Tools.FromColor(CurrentText.BorderFocusColor)+";");
												CSSBuilder.Append("border-style:"+Tools.StringToLower(CurrentText.BorderType.ToString())+";");
											}
											else
											{
												CSSBuilder.Append("border-style:none;");
											}
										}
										if(CurrentText.ScaleFontSize==false)
										{
											CSSBuilder.Append("font-size:"+ToDoubleString(CurrentText.Font.FontSize)+"px;");
										}
										CSSBuilder.Append("}"+ER+"\";"+E);
									}
								}
							}
							else if(MyItem.Type==LibraryItemTypes.InputSelect)
							{
								// Select lists follow the same three-class scheme as the text
								// inputs above, with their own MySelects store.
								InputSelect CurrentText=(InputSelect)MyItem;
								if(StylesAdded.ContainsKey(CurrentSprite.ItemName)==false)
								{
									StylesAdded.Add(CurrentSprite.ItemName,true);
									System.Collections.Generic.Dictionary<string,InputSelect>.Enumerator MySelectsEnumerator=MySelects.GetEnumerator();
									bool Found=false;
									bool OverFound=false;
									bool FocusFound=false;
									while(MySelectsEnumerator.MoveNext())
									{
										if(Found==false)
										{
											if(MySelectsEnumerator.Current.Value.MatchesStyle(CurrentText)==true)
											{
												RepeatStyle.Add(CurrentSprite.ItemName+"Style",MySelectsEnumerator.Current.Key);
												Found=true;
											}
										}
										if(OverFound==false)
										{
											if(MySelectsEnumerator.Current.Value.UseMouseOver==true && MySelectsEnumerator.Current.Key.EndsWith("OverStyle")==true && MySelectsEnumerator.Current.Value.MatchesOverStyle(CurrentText)==true)
											{
												RepeatStyle.Add(CurrentSprite.ItemName+"OverStyle",MySelectsEnumerator.Current.Key);
												OverFound=true;
											}
										}
										if(FocusFound==false)
										{
											if(MySelectsEnumerator.Current.Value.UseFocus==true && MySelectsEnumerator.Current.Key.EndsWith("FocusStyle")==true && MySelectsEnumerator.Current.Value.MatchesFocusStyle(CurrentText)==true)
											{
												RepeatStyle.Add(CurrentSprite.ItemName+"FocusStyle",MySelectsEnumerator.Current.Key);
												FocusFound=true;
											}
										}
									}
									if(Found==false)
									{
										MySelects.Add(CurrentSprite.ItemName+"Style",CurrentText);
										CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"Style{");
										CSSBuilder.Append(CurrentText.Font.ToCSS());
										if(CurrentText.UseNativeStyle==false)
										{
											CSSBuilder.Append("color:"+Tools.FromColor(CurrentText.FontColor)+";");
											CSSBuilder.Append("background-color:"+Tools.FromColor(CurrentText.BackColor)+";");
											if(CurrentText.BorderType!=BorderTypes.None && CurrentText.BorderWidth>0)
											{
												CSSBuilder.Append("border-color:"+Tools.FromColor(CurrentText.BorderColor)+";");
												CSSBuilder.Append("border-style:"+Tools.StringToLower(CurrentText.BorderType.ToString())+";");
											}
											else
											{
												CSSBuilder.Append("border-style:none;");
											}
										}
										if(CurrentText.ScaleFontSize==false)
										{
											CSSBuilder.Append("font-size:"+ToDoubleString(CurrentText.Font.FontSize)+"px;");
										}
										CSSBuilder.Append("}"+ER+"\";"+E);
									}
									// Written only when this select uses mouse-over and no earlier
									// over class matched.
									if(CurrentText.UseMouseOver==true && OverFound==false)
									{
										MySelects.Add(CurrentSprite.ItemName+"OverStyle",CurrentText);
										CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"OverStyle{");
										CSSBuilder.Append(CurrentText.Font.ToCSS());
										if(CurrentText.UseNativeStyle==false)
										{
											CSSBuilder.Append("color:"+Tools.FromColor(CurrentText.FontOverColor)+";");
											CSSBuilder.Append("background-color:"+Tools.FromColor(CurrentText.BackOverColor)+";");
											if(CurrentText.BorderType!=BorderTypes.None && CurrentText.BorderWidth>0)
											{
												CSSBuilder.Append("border-color:"+Tools.FromColor(CurrentText.BorderOverColor)+";");
												CSSBuilder.Append("border-style:"+Tools.StringToLower(CurrentText.BorderType.ToString())+";");
											}
											else
											{
												CSSBuilder.Append("border-style:none;");
											}
										}
										if(CurrentText.ScaleFontSize==false)
										{
											CSSBuilder.Append("font-size:"+ToDoubleString(CurrentText.Font.FontSize)+"px;");
										}
										CSSBuilder.Append("}"+ER+"\";"+E);
									}
									// Written only when this select uses focus and no earlier
									// focus class matched.
									if(CurrentText.UseFocus==true && FocusFound==false)
									{
										MySelects.Add(CurrentSprite.ItemName+"FocusStyle",CurrentText);
										CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"FocusStyle{");
										CSSBuilder.Append(CurrentText.Font.ToCSS());
										if(CurrentText.UseNativeStyle==false)
										{
											CSSBuilder.Append("color:"+Tools.FromColor(CurrentText.FontFocusColor)+";");
											CSSBuilder.Append("background-color:"+Tools.FromColor(CurrentText.BackFocusColor)+";");
											if(CurrentText.BorderType!=BorderTypes.None && CurrentText.BorderWidth>0)
											{
												CSSBuilder.Append("border-color:"+Tools.FromColor(CurrentText.BorderFocusColor)+";");
												CSSBuilder.Append("border-style:"+Tools.StringToLower(CurrentText.BorderType.ToString())+";");
											}
											else
											{
												CSSBuilder.Append("border-style:none;");
											}
										}
										if(CurrentText.ScaleFontSize==false)
										{
											CSSBuilder.Append("font-size:"+ToDoubleString(CurrentText.Font.FontSize)+"px;");
										}
										CSSBuilder.Append("}"+ER+"\";"+E);
									}
								}
							}
							else if(MyItem.Type==LibraryItemTypes.Link)
							{
								// Each new link gets two classes: TableStyle, which holds only
								// alignment, and Style, which holds color, font and decoration.
								if(StylesAdded.ContainsKey(CurrentSprite.ItemName)==false)
								{
									StylesAdded.Add(CurrentSprite.ItemName,true);
									Link CurrentLink=(Link)MyItem;
									System.Collections.Generic.Dictionary<string,Link>.Enumerator MyLinksEnumerator=MyLinks.GetEnumerator();
									bool Found=false;
									bool FoundTable=false;
									// Style candidates exclude TableStyle keys, and table
									// candidates require them. The loop breaks only after both
									// searches have matched; otherwise it scans every entry.
									while(MyLinksEnumerator.MoveNext())
									{
										if(MyLinksEnumerator.Current.Key.EndsWith("TableStyle")==false && MyLinksEnumerator.Current.Value.MatchesStyle(CurrentLink)==true)
										{
											RepeatStyle.Add(CurrentSprite.ItemName+"Style",MyLinksEnumerator.Current.Key);
											Found=true;
											if(FoundTable==true)
											{
												break;
											}
										}
										if(MyLinksEnumerator.Current.Key.EndsWith("TableStyle")==true && MyLinksEnumerator.Current.Value.MatchesTableStyle(CurrentLink)==true)
										{
											RepeatStyle.Add(CurrentSprite.ItemName+"TableStyle",MyLinksEnumerator.Current.Key);
											FoundTable=true;
											if(Found==true)
											{
												break;
											}
										}
									}
									// The table class is written before the link class, and each
									// one is written independently of whether the other matched.
									if(FoundTable==false)
									{
										MyLinks.Add(CurrentSprite.ItemName+"TableStyle",CurrentLink);
										CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"TableStyle{");
										CSSBuilder.Append(CurrentLink.Font.ToAlignCSS());
										CSSBuilder.Append("}"+ER+"\";"+E);
									}
									if(Found==false)
									{
										MyLinks.Add(CurrentSprite.ItemName+"Style",CurrentLink);
										// The base rule also covers :visited, so a visited link
										// keeps the same color instead of taking the browser's
										// visited color.
										CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"Style,."+CurrentSprite.ItemName+"Style:visited{cursor:pointer;");
										CSSBuilder.Append("color:"+Tools.FromColor(CurrentLink.Color)+";");
										CSSBuilder.Append(CurrentLink.Font.ToFontCSS());
										// text-decoration:none is written only when the font has
										// neither underline nor strikeout, which removes the
										// default link underline.
										if(CurrentLink.Font.Underline==false && CurrentLink.Font.Strikeout==false)
										{
											CSSBuilder.Append("text-decoration:none;");
										}
										CSSBuilder.Append("}"+ER+"\";"+E);
										// Hover and active rules are written only along with a
										// newly written base class; a link that reuses an earlier
										// class gets neither from this call.
										if(CurrentLink.UseMouseOver==true)
										{
											CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"Style:hover{color:"+Tools.FromColor(CurrentLink.OverColor)+";}"+ER+"\";"+E);
										}
										// Every newly written link class gets an :active rule
										// colored with PressColor.
										CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"Style:active{color:"+Tools.FromColor(CurrentLink.PressColor)+";}"+ER+"\";"+E);
									}
								}
							}
							else if(MyItem.Type==LibraryItemTypes.ImageViewer)
							{
								ImageViewer CurrentColor=(ImageViewer)MyItem;
								if(StylesAdded.ContainsKey(CurrentSprite.ItemName)==false)
								{
									StylesAdded.Add(CurrentSprite.ItemName,true);
									System.Collections.Generic.Dictionary<string,ImageViewer>.Enumerator MyImageViewersEnumerator=MyImageViewers.GetEnumerator();
									bool Found=false;
									while(MyImageViewersEnumerator.MoveNext())
									{
										if(MyImageViewersEnumerator.Current.Value.MatchesStyle(CurrentColor)==true)
										{
											RepeatStyle.Add(CurrentSprite.ItemName+"Style",MyImageViewersEnumerator.Current.Key);
											Found=true;
											break;
										}
									}
									if(Found==false)
									{
										MyImageViewers.Add(CurrentSprite.ItemName+"Style",CurrentColor);
										CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"Style{");
										// Only a Solid fill sets a background color; any fill type
										// other than None and Solid writes nothing here.
										if(CurrentColor.FillType!=BasicFillTypes.None)
										{
											if(CurrentColor.FillType==BasicFillTypes.Solid)
											{
												CSSBuilder.Append("background-color:"+Tools.FromColor(CurrentColor.Color)+";");
											}
										}
										if(CurrentColor.BorderType!=BorderTypes.None && CurrentColor.BorderWidth>0)
										{
											CSSBuilder.Append("border-color:"+Tools.FromColor(CurrentColor.BorderColor)+";");
											CSSBuilder.Append("border-style:"+Tools.StringToLower(CurrentColor.BorderType.ToString())+";");
										}
										// Padding is written as the raw value with a px suffix,
										// and overflow:hidden clips the content to the element's
										// box.
										CSSBuilder.Append("padding:"+CurrentColor.Padding+"px;overflow:hidden;");
										// A pointer cursor marks viewers that can be swiped or
										// have a non-empty OnClick.
										if(CurrentColor.AllowSwipe==true || string.IsNullOrEmpty(CurrentColor.OnClick)==false)
										{
											CSSBuilder.Append("cursor:pointer;");
										}
										CSSBuilder.Append("}"+ER+"\";"+E);
									}
								}
							}
							else if(MyItem.Type==LibraryItemTypes.ImageGrid)
							{
								ImageGrid CurrentColor=(ImageGrid)MyItem;
								if(StylesAdded.ContainsKey(CurrentSprite.ItemName)==false)
								{
									StylesAdded.Add(CurrentSprite.ItemName,true);
									System.Collections.Generic.Dictionary<string,ImageGrid>.Enumerator MyImageGridsEnumerator=MyImageGrids.GetEnumerator();
									bool Found=false;
									while(MyImageGridsEnumerator.MoveNext())
									{
										if(MyImageGridsEnumerator.Current.Value.MatchesStyle(CurrentColor)==true)
										{
											RepeatStyle.Add(CurrentSprite.ItemName+"Style",MyImageGridsEnumerator.Current.Key);
											Found=true;
											break;
										}
									}
									if(Found==false)
									{
										MyImageGrids.Add(CurrentSprite.ItemName+"Style",CurrentColor);
										CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"Style{");
										if(CurrentColor.FillType!=BasicFillTypes.None)
										{
											if(CurrentColor.FillType==BasicFillTypes.Solid)
											{
												CSSBuilder.Append("background-color:"+Tools.FromColor(CurrentColor.Color)+";");
											}
										}
										if(CurrentColor.BorderType!=BorderTypes.None && CurrentColor.BorderWidth>0)
										{
											CSSBuilder.Append("border-color:"+Tools.FromColor(CurrentColor.BorderColor)+";");
											CSSBuilder.Append("border-style:"+Tools.StringToLower(CurrentColor.BorderType.ToString())+";");
										}
										CSSBuilder.Append("padding:"+CurrentColor.Padding+"px;overflow:hidden;");
										// Unlike the image viewer, a grid gets the pointer cursor
										// only from a non-empty OnClick.
										if(string.IsNullOrEmpty(CurrentColor.OnClick)==false)
										{
											CSSBuilder.Append("cursor:pointer;");
										}
										CSSBuilder.Append("}"+ER+"\";"+E);
									}
								}
							}
							else if(MyItem.Type==LibraryItemTypes.HTML)
							{
								if(StylesAdded.ContainsKey(CurrentSprite.ItemName)==false)
								{
									StylesAdded.Add(CurrentSprite.ItemName,true);
									HTMLItem CurrentColor=(HTMLItem)MyItem;
									System.Collections.Generic.Dictionary<string,HTMLItem>.Enumerator MyHTMLItemsEnumerator=MyHTMLItems.GetEnumerator();
									bool Found=false;
									while(MyHTMLItemsEnumerator.MoveNext())
									{
										if(MyHTMLItemsEnumerator.Current.Value.MatchesStyle(CurrentColor)==true)
										{
											RepeatStyle.Add(CurrentSprite.ItemName+"Style",MyHTMLItemsEnumerator.Current.Key);
											Found=true;
											break;
										}
									}
									if(Found==false)
									{
										MyHTMLItems.Add(CurrentSprite.ItemName+"Style",CurrentColor);
										CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"Style{");
										if(CurrentColor.FillType!=BasicFillTypes.None)
										{
											if(CurrentColor.FillType==BasicFillTypes.Solid)
											{
												CSSBuilder.Append("background-color:"+Tools.FromColor(CurrentColor.Color)+";");
											}
										}
										if(CurrentColor.BorderType!=BorderTypes.None && CurrentColor.BorderWidth>0)
										{
											CSSBuilder.Append("border-color:"+Tools.FromColor(CurrentColor.BorderColor)+";");
											CSSBuilder.Append("border-style:"+Tools.StringToLower(CurrentColor.BorderType.ToString())+";");
										}
										// Padding here has no overflow default; the next step
										// chooses it.
										CSSBuilder.Append("padding:"+CurrentColor.Padding+"px;");
										// ShowScrollbars selects overflow:scroll, which shows
										// scrollbars even when the content fits; otherwise the
										// content is clipped.
										if(CurrentColor.ShowScrollbars==true)
										{
											CSSBuilder.Append("overflow:scroll;");
										}
										else
										{
											CSSBuilder.Append("overflow:hidden;");
										}
										CSSBuilder.Append("}"+ER+"\";"+E);
									}
								}
							}
							else if(MyItem.Type==LibraryItemTypes.Line)
							{
								if(StylesAdded.ContainsKey(CurrentSprite.ItemName)==false)
								{
									StylesAdded.Add(CurrentSprite.ItemName,true);
									Line CurrentLine=(Line)MyItem;
									System.Collections.Generic.Dictionary<string,Line>.Enumerator MyLinesEnumerator=MyLines.GetEnumerator();
									bool Found=false;
									while(MyLinesEnumerator.MoveNext())
									{
										if(MyLinesEnumerator.Current.Value.MatchesStyle(CurrentLine)==true)
										{
											RepeatStyle.Add(CurrentSprite.ItemName+"Style",MyLinesEnumerator.Current.Key);
											Found=true;
											break;
										}
									}
									if(Found==false)
									{
										MyLines.Add(CurrentSprite.ItemName+"Style",CurrentLine);
										// The rule is wrapped in script that tests a variable IE
										// when it runs. When IE is above -1 and below 9, the class
										// is empty; otherwise it carries the border.
										CSSBuilder.Append("if(IE>-1&&IE<9){");
										CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"Style{}"+ER+"\";"+E);
										CSSBuilder.Append("}else{");
										CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"Style{");
										if(CurrentLine.BorderType!=BorderTypes.None && CurrentLine.BorderWidth>0)
										{
											CSSBuilder.Append("border-color:"+Tools.FromColor(CurrentLine.BorderColor)+";");
											// Only the top side gets a style, so the line is drawn
											// as the element's top border; a type that lowercases
											// to dashed gives border-style:dashed none none none.
											CSSBuilder.Append("border-style:"+Tools.StringToLower(CurrentLine.BorderType.ToString())+" none none none;");
										}
										CSSBuilder.Append("}"+ER+"\";"+E);
										// Closes the else block opened above, so the emitted
										// if/else stays balanced.
										CSSBuilder.Append("}");
									}
								}
							}
							else if(MyItem.Type==LibraryItemTypes.Button || MyItem.Type==LibraryItemTypes.ToggleButton)
							{
								// Buttons and toggle buttons share the Button type. Only the HTML
								// fill type gets classes; other fill types are not styled and are
								// not entered in StylesAdded.
								Button CurrentButton=(Button)MyItem;
								if(CurrentButton.FillType==ButtonFillTypes.HTML)
								{
									if(StylesAdded.ContainsKey(CurrentSprite.ItemName)==false)
									{
										StylesAdded.Add(CurrentSprite.ItemName,true);
										System.Collections.Generic.Dictionary<string,Button>.Enumerator MyButtonsEnumerator=MyButtons.GetEnumerator();
										bool Found=false;
										bool OverFound=false;
										bool PressFound=false;
										while(MyButtonsEnumerator.MoveNext())
										{
											if(Found==false)
											{
												if(MyButtonsEnumerator.Current.Value.MatchesStyle(CurrentButton)==true)
												{
													RepeatStyle.Add(CurrentSprite.ItemName+"Style",MyButtonsEnumerator.Current.Key);
													Found=true;
												}
											}
											// The over search runs only when this button uses
											// mouse-over. The press search always runs, because
											// every new button gets a press class.
											if(CurrentButton.UseMouseOver==true && OverFound==false)
											{
												if(MyButtonsEnumerator.Current.Key.EndsWith("OverStyle")==true)
												{
													if(MyButtonsEnumerator.Current.Value.MatchesOverStyle(CurrentButton)==true)
													{
														RepeatStyle.Add(CurrentSprite.ItemName+"OverStyle",MyButtonsEnumerator.Current.Key);
														OverFound=true;
													}
												}
											}
											if(PressFound==false)
											{
												if(MyButtonsEnumerator.Current.Key.EndsWith("PressStyle")==true)
												{
													if(MyButtonsEnumerator.Current.Value.MatchesPressStyle(CurrentButton)==true)
													{
														RepeatStyle.Add(CurrentSprite.ItemName+"PressStyle",MyButtonsEnumerator.Current.Key);
														PressFound=true;
													}
												}
											}
										}
										if(Found==false)
										{
											MyButtons.Add(CurrentSprite.ItemName+"Style",CurrentButton);
											CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"Style{");
											CSSBuilder.Append("background-color:"+Tools.FromColor(CurrentButton.Color)+";");
											if(CurrentButton.BorderType!=BorderTypes.None && CurrentButton.BorderWidth>0)
											{
												CSSBuilder.Append("border-color:"+Tools.FromColor(CurrentButton.BorderColor)+";");
												CSSBuilder.Append("border-style:"+Tools.StringToLower(CurrentButton.BorderType.ToString())+";");
											}
											// Font color and font are written only when the button
											// has content; a button without content gets only
											// background, border and cursor.
											if(string.IsNullOrEmpty(CurrentButton.Content)==false)
											{
												CSSBuilder.Append("color:"+Tools.FromColor(CurrentButton.FontColor)+";");
												CSSBuilder.Append(CurrentButton.Font.ToCSS());
											}
											CSSBuilder.Append("cursor:pointer;");
											CSSBuilder.Append("}"+ER+"\";"+E);
										}
										// The over class uses OverColor, BorderOverColor and
										// FontOverColor in place of the base colors.
										if(CurrentButton.UseMouseOver==true && OverFound==false)
										{
											MyButtons.Add(CurrentSprite.ItemName+"OverStyle",CurrentButton);
											CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"OverStyle{");
											CSSBuilder.Append("background-color:"+Tools.FromColor(CurrentButton.OverColor)+";");
											if(CurrentButton.BorderType!=BorderTypes.None && CurrentButton.BorderWidth>0)
											{
												CSSBuilder.Append("border-color:"+Tools.FromColor(CurrentButton.BorderOverColor)+";");
												CSSBuilder.Append("border-style:"+Tools.StringToLower(CurrentButton.BorderType.ToString())+";");
											}
											if(string.IsNullOrEmpty(CurrentButton.Content)==false)
											{
												CSSBuilder.Append("color:"+Tools.FromColor(CurrentButton.FontOverColor)+";");
												CSSBuilder.Append(CurrentButton.Font.ToCSS());
											}
											CSSBuilder.Append("cursor:pointer;");
											CSSBuilder.Append("}"+ER+"\";"+E);
										}
										// The press class is written whenever no earlier press
										// class matched, whatever the button's other settings.
										if(PressFound==false)
										{
											MyButtons.Add(CurrentSprite.ItemName+"PressStyle",CurrentButton);
											CSSBuilder.Append("B+=\"."+CurrentSprite.ItemName+"PressStyle{");
											CSSBuilder.Append("background-color:"+Tools.FromColor(CurrentButton.PressColor)+";");
											if(CurrentButton.BorderType!=BorderTypes.None && CurrentButton.BorderWidth>0)
											{
												CSSBuilder.Append("border-color:"+Tools.FromColor(CurrentButton.BorderPressColor)+";");
												CSSBuilder.Append("border-style:"+Tools.StringToLower(CurrentButton.BorderType.ToString())+";");
											}
											if(string.IsNullOrEmpty(CurrentButton.Content)==false)
											{
												CSSBuilder.Append("color:"+Tools.FromColor(CurrentButton.FontPressColor)+";");
												CSSBuilder.Append(CurrentButton.Font.ToCSS());
											}
											CSSBuilder.Append("cursor:pointer;");
											CSSBuilder.Append("}"+ER+"\";"+E);
										}
									}
								}
							}
						}
					}
				}
			}
			// The result includes the output of every nested timeline, in the order the sprites
			// were met.
			return CSSBuilder.ToString();
		}
	}
}
