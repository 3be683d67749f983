/*
 * Generates JavaScript source that builds a scene holder's markup at run time: each emitted
 * statement appends an HTML fragment to a script variable named B. GetSceneHolderBody walks every
 * scene, then its layers and sprites, looks up each sprite's library item and writes the element
 * for that item's type. Run-time tests inside the generated script choose between VML, SVG, Flash
 * or plain HTML forms. A nested timeline recurses into the same method with a longer id prefix.
 * The caller's dictionaries are passed through every call, so a shape template written once is
 * reused by id substitution everywhere after it.
 */
using System;
using System.Text;
using ZalneMex;
using System.Collections.Generic;
using DalraNia.Animation;

namespace DalraNia.Exporters
{
	internal partial class HTMLExporter
	{
		/// <summary>
		/// Returns the generated script as one string. ParentId is null for the outermost call,
		/// which wraps each scene in a div and, when needed, a form; recursive calls pass a prefix
		/// and write only the sprites. Every element id is ParentId followed by C, L and S with the
		/// scene, layer and sprite indexes; a null ParentId concatenates as empty, giving ids such
		/// as C0L3S2. E is appended after each generated statement and ER inside each generated
		/// string just before its closing quote. MySourceIds is both read and extended here.
		/// </summary>
		private static string GetSceneHolderBody(ISceneHolder MyMovie, string ParentId, Dictionary<string,string> RepeatStyle, Dictionary<string,string> RepeatButtons, Dictionary<string,string> RepeatCheckboxes, Dictionary<ILibraryItem, string> MySourceIds, Dictionary<string, ExporterImageDetails> ImageDetails, WebAppExport App, string E, string ER)
		{
			// Collects the generated statements in order and is the only output, so the order of
			// the Append calls is the order the script runs and the order in which elements appear
			// in the markup.
			StringBuilder B = new StringBuilder();
			// Numbers the shape templates, continuing after those already registered in
			// MySourceIds, including ones written by nested calls. Each new shape gets its own
			// JavaScript variable S1, S2 and so on, so the number must grow for every
			// template written and must never be reused.
			int MostShapes = 0;
			// Set per scene only in the outermost call; nested calls leave it false, so they never
			// open or close a form of their own.
			bool HasForm = false;
			// Maps an option group name to the content of its checked option, or null when none is
			// checked. Filled by non-native grouped options and turned into one hidden input per
			// group after the layers of a scene are written. It is declared outside the scene
			// loop and emptied after each scene's group inputs are written.
			Dictionary<string, string> CheckGroups = new Dictionary<string, string>();
			// Scenes are written in index order, each one completely, including its option-group
			// hidden inputs and closing tags, before the next scene starts.
			for (int C = 0; C < MyMovie.SceneCount; C++)
			{
				Scene CurrentScene = MyMovie[C];
				// Only the outermost call writes a container div whose id is C plus the scene
				// index; in a nested call the sprites land directly inside whatever the parent is
				// writing at that point.
				if (ParentId == null)
				{
					B.Append("B+=\"<div id=\\\"C" + C + "\\\">" + ER + "\";" + E);
					// HasInputValues decides whether the scene's markup sits inside a form whose
					// id and name are M plus the scene index, for example M0 for the first scene.
					// The matching close is written after all layers, at the end of the scene.
					HasForm = CurrentScene.HasInputValues();
					if (HasForm)
					{
						B.Append("B+=\"<form id=\\\"M" + C + "\\\" name=\\\"M" + C + "\\\" >" + ER + "\";" + E);
					}
				}
				// Layers and sprites are both walked from the highest index down, so with three
				// layers the markup for layer 2 comes first and layer 0 last; the ids still use
				// the real indexes.
				for (int L = CurrentScene.LayerCount - 1; L >= 0; L--)
				{
					// A layer with no visible sprites is skipped entirely and produces no markup
					// at all.
					if (CurrentScene[L].HasVisibleSprites())
					{
						for (int S = CurrentScene[L].Count - 1; S >= 0; S--)
						{
							Sprite MySprite = CurrentScene[L][S];
							// A sprite with no entries is skipped; it gets no element and its id
							// is never written.
							if (MySprite.Count > 0)
							{
								// A sprite whose ItemName is empty or missing from the library is
								// skipped the same way, so every branch below can rely on the
								// library lookup succeeding.
								if (!string.IsNullOrEmpty(MySprite.ItemName) && MyMovie.Library.Contains(MySprite.ItemName))
								{
									ILibraryItem LI = MyMovie.Library[MySprite.ItemName];
									if (LI.Type == LibraryItemTypes.Line)
									{
										// A line gets two forms chosen when the generated script
										// runs: a VML shape when the IE value is above -1 and
										// below 9, and otherwise a div styled by its shared class.
										// The VML path draws from 0,0 to 100,0 on a coordsize that
										// is 100 wide.
										B.Append("if(IE>-1&&IE<9){" + E);
										double ZoomXY = 1d;
										if (ImageDetails.ContainsKey(MySprite.ItemName))
										{
											ExporterImageDetails MyDetails = ImageDetails[MySprite.ItemName];
											// The larger of the two maximum zoom factors scales
											// the stroke down: a border width of 4 with MaxZoomX 2
											// and MaxZoomY 3 gives ZoomXY 3 and a strokeweight of
											// 4 / 3. With no entry for the item the zoom stays 1
											// and the width is used unchanged.
											ZoomXY = Math.Max(MyDetails.MaxZoomX, MyDetails.MaxZoomY);
										}
										B.Append("B+=\"<v:shape id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" coordsize=\\\"100 0\\\" path=\\\"m 0,0 l 100,0 e\\\"");
										Line L2 = (Line)LI;
										if (L2.BorderType != BorderTypes.None)
										{
											B.Append(" strokecolor=\\\"" + Tools.FromColor(L2.BorderColor) + "\\\"");
											double Width = L2.BorderWidth * (1d / ZoomXY);
											B.Append(" strokeweight=\\\"" + ToDoubleString(Width) + "\\\"");
										}
										B.Append(">");
										// Dashed maps to shortdash and Dotted to shortdot. A None
										// border writes no strokecolor or weight above, and here
										// gets a stroke element with zero opacity.
										if (L2.BorderType == BorderTypes.Dashed)
										{
											B.Append("<v:stroke dashstyle=\\\"shortdash\\\" />");
										}
										else if (L2.BorderType == BorderTypes.Dotted)
										{
											B.Append("<v:stroke dashstyle=\\\"shortdot\\\" />");
										}
										else if (L2.BorderType == BorderTypes.None)
										{
											B.Append("<v:stroke opacity=\\\"0%\\\" />");
										}
										B.Append("</v:shape>" + ER + "\";" + E);
										B.Append("}else{" + E);
										// GetRepeatStyle resolves a style key, here ItemName plus
										// Style, to a class name through RepeatStyle. The same key
										// pattern with OverStyle, FocusStyle, PressStyle or
										// TableStyle is used for the other states below.
										B.Append("B+=\"<div id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"></div>" + ER + "\";" + E);
										B.Append("}" + E);
									}
									else if (LI.Type == LibraryItemTypes.Text)
									{
										Text TI = (Text)LI;
										// Text flagged for conversion is written as an empty image
										// element, VML image or img by the same run-time test,
										// with no source set here; otherwise the text is
										// HTML-encoded into a one-cell table.
										if (TI.ConvertToImage)
										{
											B.Append("if(IE>-1&&IE<9){" + E);
											B.Append("B+=\"<v:image id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" ></v:image>" + ER + "\";" + E);
											B.Append("}else{" + E);
											B.Append("B+=\"<img id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" />" + ER + "\";" + E);
											B.Append("}" + E);
										}
										else
										{
											string Wrap = null;
											// Wrap stays null unless wrapping is disallowed; a
											// null string concatenates as nothing, so the cell
											// gets nowrap only in that case.
											if (!TI.AllowWrap)
											{
												Wrap = " nowrap";
											}
											B.Append("B+=\"<table id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\"><tr><td class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Wrap + ">" + Tools.HtmlEncode((string)LI.Value) + "</td></tr></table>" + ER + "\";" + E);
										}
									}
									else if (LI.Type == LibraryItemTypes.TextBox)
									{
										TextBox TB = (TextBox)LI;
										string Wrap = null;
										if (!TB.AllowWrap)
										{
											Wrap = " nowrap";
										}
										// A scrolling text box nests its styled div inside an
										// outer div that carries the id; a non-scrolling one uses
										// the same one-cell table as plain text.
										if (TB.Scroll)
										{
											B.Append("B+=\"<div id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" ><div class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Wrap + ">" + Tools.HtmlEncode((string)LI.Value) + "</div></div>" + ER + "\";" + E);
										}
										else
										{
											B.Append("B+=\"<table id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\"><tr><td class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Wrap + ">" + Tools.HtmlEncode((string)LI.Value) + "</td></tr></table>" + ER + "\";" + E);
										}
									}
									else if (LI.Type == LibraryItemTypes.InputText || LI.Type == LibraryItemTypes.InputMultilineText || LI.Type == LibraryItemTypes.InputPassword)
									{
										InputText T = (InputText)LI;
										// The placeholder is used only when the field has no
										// content and a placeholder is set, so existing content
										// always takes precedence over the placeholder.
										bool PlaceHolder = string.IsNullOrEmpty(T.GetContent()) && !(string.IsNullOrEmpty(T.PlaceHolder));
										if (T.Multiline)
										{
											// The opening tag spans several generated statements.
											// This start and the attributes after it form one
											// string statement that is closed after the key
											// handler; later statements each append more
											// attributes, and the tag is closed only once the
											// value or textarea body is written. Anything inserted
											// between must be a complete B+= statement of its own.
											B.Append("B+=\"<textarea id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" name=\\\"" + Tools.AttEncode(MySprite.ScriptId) + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" autocomplete=\\\"false\\\"");
										}
										else
										{
											B.Append("B+=\"<input id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" name=\\\"" + Tools.AttEncode(MySprite.ScriptId) + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" autocomplete=\\\"false\\\"");
										}
										// A MaxLength of -1 or less means no limit; a MaxLength of
										// 0 still writes a maxlength of 0.
										if (T.MaxLength > -1)
										{
											B.Append(" maxlength=\\\"" + T.MaxLength + "\\\"");
										}
										if (T.ReadOnly)
										{
											B.Append(" readonly");
										}
										if (T.Password)
										{
											B.Append(" type=\\\"Password\\\"");
										}
										if (PlaceHolder)
										{
											B.Append(" placeholder=\\\"" + Tools.AttEncode(T.PlaceHolder) + "\\\"");
										}
										// Mouse-over and mouse-out swap between the over and
										// normal classes, and skip the change while this field is
										// the one held in CurrentFocus, so the focus class is not
										// overwritten by hovering.
										if (T.UseMouseOver)
										{
											B.Append(" onmouseover=\\\"if(CurrentFocus!=this){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "OverStyle") + "';}\\\"");
											B.Append(" onmouseout=\\\"if(CurrentFocus!=this){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';}\\\"");
										}
										// The key handler runs the item's key-press function first
										// and then returns false when Key is 13, which stops the
										// default action for that key once the handler has run.
										if (!string.IsNullOrEmpty(T.OnKeyPress))
										{
											B.Append(" onkeypress=\\\"var Key=GetKey(event);" + GetKeyButtonFunction(MySprite.ItemName + "_OnKeyPress", T.OnKeyPress, false) + "if(Key==13){return false;}\\\"");
										}
										B.Append("\";" + E);
										string PlaceHolderContent = null;
										if (PlaceHolder)
										{
											// Only single-line, non-password fields get the
											// script-side placeholder; password and multiline
											// fields rely on the placeholder attribute written
											// above plus, with UseFocus, the plain class-switching
											// focus handlers.
											if (!T.Password && !T.Multiline)
											{
												// The generated script decides at run time. When the
												// HasPlaceHolders variable is false, the placeholder
												// is written as the value and copied into alt, focus
												// clears the value while it still equals alt, and
												// blur restores alt when the field is left empty.
												// When it is true, only the native attribute is
												// relied on, and the else branch adds the focus
												// handlers if UseFocus is set.
												B.Append("if(!" + GetVariableName("HasPlaceHolders") + "){" + E);
												if (T.Multiline)
												{
													PlaceHolderContent = T.PlaceHolder;
												}
												else
												{
													B.Append("B+=\" value=\\\"" + Tools.AttEncode(T.PlaceHolder) + "\\\"\";" + E);
												}
												B.Append("B+=\" alt=\\\"" + Tools.AttEncode(T.PlaceHolder) + "\\\"\";" + E);
												if (T.UseFocus)
												{
													B.Append("B+=\" onfocus=\\\"if(this.value==this.alt){this.value='';}CurrentFocus=this;this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "FocusStyle") + "';" + GetButtonFunction(MySprite.ItemName + "_OnFocus", T.OnFocus, false) + "\\\"\";" + E);
													B.Append("B+=\" onblur=\\\"if(this.value==''){this.value=this.alt;}if(CurrentFocus==this){CurrentFocus=null;}this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';" + GetButtonFunction(MySprite.ItemName + "_OnBlur", T.OnBlur, false) + "\\\"\";" + E);
												}
												else
												{
													// Without UseFocus, focus only clears the
													// placeholder text; blur still restores it, clears
													// CurrentFocus and resets the class to the normal
													// style.
													B.Append("B+=\" onfocus=\\\"if(this.value==this.alt){this.value='';}\\\"\";" + E);
													B.Append("B+=\" onblur=\\\"if(this.value==''){this.value=this.alt;}if(CurrentFocus==this){CurrentFocus=null;}this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';" + GetButtonFunction(MySprite.ItemName + "_OnBlur", T.OnBlur, false) + "\\\"\";" + E);
												}
												if (T.UseFocus)
												{
													B.Append("}else{" + E);
													B.Append("B+=\" onfocus=\\\"" + ParentId + "CurrentFocus=this;this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "FocusStyle") + "';" + GetButtonFunction(MySprite.ItemName + "_OnFocus", T.OnFocus, false) + "\\\"\";" + E);
													B.Append("B+=\" onblur=\\\"if(CurrentFocus==this){CurrentFocus=null;}this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';" + GetButtonFunction(MySprite.ItemName + "_OnBlur", T.OnBlur, false) + "\\\"\";" + E);
												}
												B.Append("}" + E);
											}
											else if (T.UseFocus)
											{
												B.Append("B+=\" onfocus=\\\"" + ParentId + "CurrentFocus=this;this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "FocusStyle") + "';" + GetButtonFunction(MySprite.ItemName + "_OnFocus", T.OnFocus, false) + "\\\"\";" + E);
												B.Append("B+=\" onblur=\\\"if(CurrentFocus==this){CurrentFocus=null;}this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';" + GetButtonFunction(MySprite.ItemName + "_OnBlur", T.OnBlur, false) + "\\\"\";" + E);
											}
										}
										else
										{
											// With no placeholder, a multiline field keeps its
											// content for the textarea body, while a single-line
											// field writes the item's value, attribute-encoded, as
											// its value attribute.
											if (T.Multiline)
											{
												PlaceHolderContent = T.GetContent();
											}
											else
											{
												B.Append("B+=\" value=\\\"" + Tools.AttEncode((string)LI.Value) + "\\\"\";" + E);
											}
											if (T.UseFocus)
											{
												B.Append("B+=\" onfocus=\\\"" + ParentId + "CurrentFocus=this;this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "FocusStyle") + "';" + GetButtonFunction(MySprite.ItemName + "_OnFocus", T.OnFocus, false) + "\\\"\";" + E);
												B.Append("B+=\" onblur=\\\"if(CurrentFocus==this){CurrentFocus=null;}this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';" + GetButtonFunction(MySprite.ItemName + "_OnBlur", T.OnBlur, false) + "\\\"\";" + E);
											}
										}
										if (T.Multiline)
										{
											// A textarea always gets a body: a null content
											// becomes empty, and each carriage-return and
											// line-feed pair is reduced to a single line feed
											// before encoding.
											if (PlaceHolderContent == null)
											{
												PlaceHolderContent = "";
											}
											B.Append("B+=\" >" + Tools.AttEncode(PlaceHolderContent.Replace("\r\n", "\n")) + "</textarea>" + ER + "\";" + E);
										}
										else
										{
											B.Append("B+=\" />" + ER + "\";" + E);
										}
									}
									else if (LI.Type == LibraryItemTypes.InputSelect)
									{
										// A select item is written as a text input, not a select
										// element, carrying the item's value; it shares the
										// read-only, hover, key and focus handling used by the
										// text inputs.
										InputSelect SelectItem = (InputSelect)LI;
										B.Append("B+=\"<input id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" name=\\\"" + Tools.AttEncode(MySprite.ScriptId) + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" autocomplete=\\\"false\\\"");
										if (SelectItem.ReadOnly)
										{
											B.Append(" readonly");
										}
										if (SelectItem.UseMouseOver)
										{
											B.Append(" onmouseover=\\\"if(CurrentFocus!=this){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "OverStyle") + "';}\\\"");
											B.Append(" onmouseout=\\\"if(CurrentFocus!=this){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';}\\\"");
										}
										if (!string.IsNullOrEmpty(SelectItem.OnKeyPress))
										{
											B.Append(" onkeypress=\\\"var Key=GetKey(event);" + GetKeyButtonFunction(MySprite.ItemName + "_OnKeyPress", SelectItem.OnKeyPress, false) + "if(Key==13){return false;}\\\"");
										}
										B.Append("\";" + E);
										B.Append("B+=\" value=\\\"" + Tools.AttEncode((string)LI.Value) + "\\\"\";" + E);
										if (SelectItem.UseFocus)
										{
											B.Append("B+=\" onfocus=\\\"" + ParentId + "CurrentFocus=this;this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "FocusStyle") + "';" + GetButtonFunction(MySprite.ItemName + "_OnFocus", SelectItem.OnFocus, false) + "\\\"\";" + E);
											B.Append("B+=\" onblur=\\\"if(CurrentFocus==this){CurrentFocus=null;}this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';" + GetButtonFunction(MySprite.ItemName + "_OnBlur", SelectItem.OnBlur, false) + "\\\"\";" + E);
										}
										B.Append("B+=\" />" + ER + "\";" + E);
									}
									else if (LI.Type == LibraryItemTypes.InputHidden)
									{
										// A hidden item takes the sprite's ScriptId as its name
										// and the item's value, HTML-encoded rather than
										// attribute-encoded, as its value.
										B.Append("B+=\"<input id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" name=\\\"" + Tools.AttEncode(MySprite.ScriptId) + "\\\" value=\\\"" + Tools.HtmlEncode((string)LI.Value) + "\\\" type=\\\"Hidden\\\" />" + ER + "\";" + E);
									}
									else if (LI.Type == LibraryItemTypes.Video)
									{
										Video V = (Video)LI;
										string PlayOn = null;
										// A poster is set up only when the preview image exists in
										// the library. The generated script first points the
										// Poster variable at the image for ItemName plus _Play,
										// then switches to the plain ItemName image when Firefox
										// is above -1 or the user agent names iPhone or iPad.
										if (!string.IsNullOrEmpty(V.PreviewImage))
										{
											string PlayFix = "if(Firefox>-1||navigator.userAgent.indexOf('iPhone')>-1||navigator.userAgent.indexOf('iPad')>-1)";
											if (MyMovie.Library.Contains(V.PreviewImage))
											{
												if ((App != null ? App.AllowEmbeddedImages : false))
												{
													B.Append(GetVariableName("Poster") + "=\"" + GetBase64Filename(MySprite.ItemName + "_Play") + "\";" + PlayFix + "{" + GetVariableName("Poster") + "=" + GetBase64Filename(MySprite.ItemName) + ";};" + E);
												}
												else
												{
													// Without embedded images the poster path is MF
													// followed by Video_ and the PNG32 file name, joined
													// when the script runs.
													B.Append(GetVariableName("Poster") + "=MF+\"Video_" + GetImageFilename(MySprite.ItemName + "_Play", ImageExport.ImageExportPNG32) + "\";" + PlayFix + "{" + GetVariableName("Poster") + "=MF+\"Video_" + GetImageFilename(MySprite.ItemName, ImageExport.ImageExportPNG32) + "\";};" + E);
												}
												// PlayOn is prefixed to the ended handler: outside
												// iPhone, iPad and Android it turns autoplay off and
												// sets the source back to the MP4 URL. Without a
												// preview image in the library it stays null and the
												// handler holds only the OnEnd call.
												PlayOn = "if(navigator.userAgent.indexOf('iPhone')==-1&&navigator.userAgent.indexOf('iPad')==-1&&navigator.userAgent.indexOf('Android')==-1){this.autoplay=false;this.src='" + Tools.AttEncode(V.MP4Url) + "';}";
											}
										}
										// HasVideo picks between a video element and an object
										// fallback at run time; both carry the same sprite id and
										// only one is written.
										B.Append("if(HasVideo){" + E);
										B.Append("var Poster=\"_Play\";if(Firefox>-1||navigator.userAgent.indexOf('iPhone')>-1||navigator.userAgent.indexOf('iPad')>-1){ShowVideoPlay=null;};" + E);
										B.Append("B+=\"<video id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\"");
										// The "+Firefox+" pieces close the generated string,
										// splice in the run-time Firefox value and reopen it, so
										// that value is fixed into the attribute text. When it is
										// -1 a click plays a paused video once its duration is
										// above 0, pauses a playing one, and returns false.
										B.Append(" onclick=\\\"if(\"+Firefox+\"==-1){if(this.paused){if(this.duration>0){this.play();}}else{this.pause();}return false;}\\\"");
										if (V.AutoPlay)
										{
											B.Append(" autoplay=\\\"true\\\"");
										}
										if (!string.IsNullOrEmpty(V.PreviewImage) && MyMovie.Library.Contains(V.PreviewImage))
										{
											B.Append(" poster=\\\"\"+" + GetVariableName("Poster") + "+\"\\\"");
										}
										// Loop takes precedence: a looping video gets no ended
										// handler at all, so OnEnd and PlayOn apply only to videos
										// that do not loop.
										if (V.Loop)
										{
											B.Append(" loop=\\\"true\\\"");
										}
										else if (!string.IsNullOrEmpty(V.OnEnd))
										{
											B.Append(" onended=\\\"" + PlayOn + GetButtonFunction(MySprite.ItemName + "_OnEnd", V.OnEnd, false) + "\\\"");
										}
										else
										{
											B.Append(" onended=\\\"" + PlayOn + "\\\"");
										}
										if (V.ShowControls)
										{
											B.Append(" controls=\\\"true\\\"");
										}
										if (V.DisableMenu)
										{
											B.Append(" oncontextmenu=\\\"return false;\\\" ");
										}
										B.Append(">" + ER + "\";" + E);
										// The source element is added only for a non-empty MP4Url;
										// the video tag is written either way.
										if (!string.IsNullOrEmpty(V.MP4Url))
										{
											B.Append("B+=\"<source src=\\\"" + Tools.AttEncode(V.MP4Url) + "\\\" type=\\\"video/mp4\\\" />" + ER + "\";" + E);
										}
										B.Append("B+=\"</video>" + ER + "\";" + E);
										B.Append("}else{" + E);
										B.Append("if(IE>-1){" + E);
										B.Append("B+=\"<object classid=\\\"clsid:d27cdb6e-ae6d-11cf-96b8-444553540000\\\"" + ER + "\";" + E);
										B.Append("}else{" + E);
										B.Append("B+=\"<object type=\\\"application/x-shockwave-flash\\\" data=\\\"\"+MF+\"AV.swf\\\"" + ER + "\";" + E);
										B.Append("}" + E);
										string FixedMP4Url = V.MP4Url;
										if (!string.IsNullOrEmpty(V.MP4Url))
										{
											// Backslashes are doubled because the URL ends up
											// inside a string literal of the generated script,
											// where a single backslash would start an escape.
											FixedMP4Url = FixedMP4Url.Replace("\\", "\\\\");
										}
										// FlashVars passes the sprite id, the MP4 URL, the preview
										// path, the Loop, AutoPlay and ShowControls flags as
										// lowercase true or false, and the escaped page location,
										// which is spliced in when the script runs.
										string FlashVars = "DetailsId=" + ParentId + "C" + C + "L" + L + "S" + S + "&MP4Url=" + FixedMP4Url + "&PreviewImage=\"+MF+\"Video_" + GetImageFilename(MySprite.ItemName, ImageExport.ImageExportPNG32) + "&Loop=" + Tools.StringToLower(V.Loop.ToString()) + "&AutoPlay=" + Tools.StringToLower(V.AutoPlay.ToString()) + "&ShowControls=" + Tools.StringToLower(V.ShowControls.ToString()) + "&BaseUrl=\"+escape(document.location)+\"";
										if (!V.Loop && !string.IsNullOrEmpty(V.OnEnd))
										{
											// For a non-looping video with OnEnd, the handler call
											// loses every "();" so that only the function name is
											// passed as OnEnded.
											FlashVars = FlashVars + "&OnEnded=" + GetButtonFunction(MySprite.ItemName + "_OnEnd", V.OnEnd, false).Replace("();", "");
										}
										B.Append("B+=\"id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\"><param name=\\\"movie\\\" value=\\\"\"+MF+\"AV.swf\\\" /><param name=\\\"wmode\\\" value=\\\"Transparent\\\" /><param name=\\\"allowScriptAccess\\\" value=\\\"always\\\" /><param name=\\\"FlashVars\\\" value=\\\"" + FlashVars + "\\\" />" + ER + "\";" + E);
										// A link follows as inner content of the object. With
										// OnEnd on a non-looping video it calls the _OnEndUrl
										// function; otherwise it points at the MP4 URL. It shows
										// the preview image when that is in the library, or else
										// the item's library name followed by an arrow.
										if (!V.Loop && !string.IsNullOrEmpty(V.OnEnd))
										{
											if (!string.IsNullOrEmpty(V.PreviewImage) && MyMovie.Library.Contains(V.PreviewImage))
											{
												B.Append("B+=\"<a href=\\\"javascript:" + GetButtonFunction(MySprite.ItemName + "_OnEndUrl", V.OnEnd, false) + "\\\" ><img src=\\\"\"+MF+\"Video_" + GetImageFilename(MySprite.ItemName, ImageExport.ImageExportPNG32) + "\\\" style=\\\"display:block;\\\" alt=\\\"" + Tools.HtmlEncode(MyMovie.Library.GetName(V)) + "\\\" />test</a>" + ER + "\";" + E);
											}
											else
											{
												B.Append("B+=\"<a href=\\\"javascript:" + GetButtonFunction(MySprite.ItemName + "_OnEndUrl", V.OnEnd, false) + "\\\" >" + Tools.HtmlEncode(MyMovie.Library.GetName(V)) + " ►</a>" + ER + "\";" + E);
											}
										}
										else if (!string.IsNullOrEmpty(V.PreviewImage) && MyMovie.Library.Contains(V.PreviewImage))
										{
											B.Append("B+=\"<a href=\\\"" + Tools.AttEncode(V.MP4Url) + "\\\" ><img src=\\\"\"+MF+\"Video_" + GetImageFilename(MySprite.ItemName, ImageExport.ImageExportPNG32) + "\\\" style=\\\"display:block;\\\" alt=\\\"" + Tools.HtmlEncode(MyMovie.Library.GetName(V)) + "\\\" />test</a>" + ER + "\";" + E);
										}
										else
										{
											B.Append("B+=\"<a href=\\\"" + Tools.AttEncode(V.MP4Url) + "\\\" >" + Tools.HtmlEncode(MyMovie.Library.GetName(V)) + " ►</a>" + ER + "\";" + E);
										}
										B.Append("B+=\"</object>" + ER + "\";" + E);
										B.Append("}" + E);
									}
									else if (LI.Type == LibraryItemTypes.Link)
									{
										// A link is a one-cell table carrying the id and tooltip;
										// the cell is styled by the TableStyle key, the anchor by
										// the Style key, and a click runs the item's OnClick
										// function.
										Link LN = (Link)LI;
										string Tooltip = null;
										if (!string.IsNullOrEmpty(LN.Tooltip))
										{
											Tooltip = " title=\\\"" + Tools.AttEncode(LN.Tooltip) + "\\\"";
										}
										B.Append("B+=\"<table id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\"" + Tooltip + "><tr><td class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "TableStyle") + "\\\"><a onclick=\\\"" + GetButtonFunction(MySprite.ItemName + "_OnClick", LN.OnClick, true) + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\">" + Tools.HtmlEncode((string)LI.Value) + "</a></td></tr></table>" + ER + "\";" + E);
									}
									else if (LI.Type == LibraryItemTypes.Image)
									{
										// Images are written empty, as a VML image or an img
										// chosen at run time, with no source or size set here.
										B.Append("if(IE>-1&&IE<9){" + E);
										B.Append("B+=\"<v:image id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" ></v:image>" + ER + "\";" + E);
										B.Append("}else{" + E);
										B.Append("B+=\"<img id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" />" + ER + "\";" + E);
										B.Append("}" + E);
									}
									else if (LI.Type == LibraryItemTypes.Button)
									{
										Button BT = (Button)LI;
										string Tooltip = null;
										if (!string.IsNullOrEmpty(BT.Tooltip))
										{
											Tooltip = " title=\\\"" + Tools.AttEncode(BT.Tooltip) + "\\\"";
										}
										string MyRelease = null;
										string MyClick = null;
										// With UseRelease, OnClick runs on press and OnRelease on
										// release. Without it, MyClick stays null and adds
										// nothing, and the OnClick call moves to the release
										// handler, so the button acts when the pointer comes back
										// up.
										if (BT.UseRelease)
										{
											MyClick = GetButtonFunction(MySprite.ItemName + "_OnClick", BT.OnClick, true);
											MyRelease = GetButtonFunction(MySprite.ItemName + "_OnRelease", BT.OnRelease, true);
										}
										else
										{
											MyRelease = GetButtonFunction(MySprite.ItemName + "_OnClick", BT.OnClick, true);
										}
										if (BT.FillType == ButtonFillTypes.HTML)
										{
											if (BT.UseMouseOver)
											{
												// The press and release attribute names come from
												// the run-time MouseDown and MouseUp values spliced
												// in through "+...+", so the markup serves whichever
												// events the script has chosen. Press shows the
												// press class, release the over class, and over and
												// out also run OnOver and OnOut.
												B.Append("B+=\"<table id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\"><tr><td class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip + " \"+MouseDown+\"=\\\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "PressStyle") + "';" + MyClick + "\\\" \"+MouseUp+\"=\\\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "OverStyle") + "';" + MyRelease + "\\\" onmouseover=\\\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "OverStyle") + "';" + GetButtonFunction(MySprite.ItemName + "_OnOver", BT.OnOver, false) + "\\\" onmouseout=\\\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';" + GetButtonFunction(MySprite.ItemName + "_OnOut", BT.OnOut, false) + "\\\">" + Tools.HtmlEncode((string)LI.Value) + "</td></tr></table>" + ER + "\";" + E);
											}
											else
											{
												// Without mouse-over, release and mouse-out both
												// return to the normal class, and OnOver and OnOut
												// are not called.
												B.Append("B+=\"<table id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\"><tr><td class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip + " \"+MouseDown+\"=\\\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "PressStyle") + "';" + MyClick + "\\\" \"+MouseUp+\"=\\\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';" + MyRelease + "\\\" onmouseout=\\\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';\\\">" + Tools.HtmlEncode((string)LI.Value) + "</td></tr></table>" + ER + "\";" + E);
											}
										}
										else
										{
											string Normal = null;
											string Over = null;
											string Down = null;
											// Non-image fills use the shared button image from
											// RepeatButtons with the Button_, ButtonPress_ and
											// ButtonOver_ prefixes for normal, down and over.
											// Image fills take Image, PressImage and OverImage,
											// each only when it is present in the library.
											if (BT.FillType != ButtonFillTypes.Image)
											{
												string MyMemberImage = GetRepeatButtonImage(RepeatButtons, MySprite.ItemName);
												// These strings become the right side of this.src in
												// the handlers. With embedded images they are Base64
												// names; otherwise they are script expressions such
												// as MF+'Button_' plus a file name, evaluated when
												// the handler runs. FindExport supplies the export
												// format argument for each file name.
												if ((App != null ? App.AllowEmbeddedImages : false))
												{
													Normal = "Button_" + GetBase64Filename(MyMemberImage);
													Down = "ButtonPress_" + GetBase64Filename(MyMemberImage);
													Over = "ButtonOver_" + GetBase64Filename(MyMemberImage);
												}
												else
												{
													Normal = "MF+'Button_" + GetImageFilename(MyMemberImage, FindExport(MyMovie, MyMemberImage)) + "'";
													Down = "MF+'ButtonPress_" + GetImageFilename(MyMemberImage, FindExport(MyMovie, MyMemberImage)) + "'";
													Over = "MF+'ButtonOver_" + GetImageFilename(MyMemberImage, FindExport(MyMovie, MyMemberImage)) + "'";
												}
											}
											else
											{
												if ((App != null ? App.AllowEmbeddedImages : false))
												{
													if (!string.IsNullOrEmpty(BT.Image) && MyMovie.Library.Contains(BT.Image))
													{
														Normal = GetBase64Filename(BT.Image);
													}
													if (!string.IsNullOrEmpty(BT.PressImage) && MyMovie.Library.Contains(BT.PressImage))
													{
														Down = GetBase64Filename(BT.PressImage);
													}
													if (!string.IsNullOrEmpty(BT.OverImage) && MyMovie.Library.Contains(BT.OverImage))
													{
														Over = GetBase64Filename(BT.OverImage);
													}
												}
												else
												{
													if (!string.IsNullOrEmpty(BT.Image) && MyMovie.Library.Contains(BT.Image))
													{
														Normal = "MF+'" + GetImageFilename(BT.Image, FindExport(MyMovie, BT.Image)) + "'";
													}
													if (!string.IsNullOrEmpty(BT.PressImage) && MyMovie.Library.Contains(BT.PressImage))
													{
														Down = "MF+'" + GetImageFilename(BT.PressImage, FindExport(MyMovie, BT.PressImage)) + "'";
													}
													if (!string.IsNullOrEmpty(BT.OverImage) && MyMovie.Library.Contains(BT.OverImage))
													{
														Over = "MF+'" + GetImageFilename(BT.OverImage, FindExport(MyMovie, BT.OverImage)) + "'";
													}
												}
											}
											// Image buttons get a VML image or an img by the same
											// run-time test; both variants carry identical
											// handlers and the Button class.
											B.Append("if(IE>-1&&IE<9){" + E);
											if (BT.UseMouseOver)
											{
												B.Append("B+=\"<v:image id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" class=\\\"Button\\\"" + Tooltip + " \"+MouseDown+\"=\\\"this.src=" + Tools.AttEncode(Down) + ";" + MyClick + "\\\" \"+MouseUp+\"=\\\"this.src=" + Tools.AttEncode(Over) + ";" + MyRelease + "\\\" onmouseover=\\\"this.src=" + Tools.AttEncode(Over) + ";" + GetButtonFunction(MySprite.ItemName + "_OnOver", BT.OnOver, false) + "\\\" onmouseout=\\\"this.src=" + Tools.AttEncode(Normal) + ";" + GetButtonFunction(MySprite.ItemName + "_OnOut", BT.OnOut, false) + "\\\" ></v:image>" + ER + "\";" + E);
											}
											else
											{
												B.Append("B+=\"<v:image id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" class=\\\"Button\\\"" + Tooltip + " \"+MouseDown+\"=\\\"this.src=" + Tools.AttEncode(Down) + ";" + MyClick + "\\\" \"+MouseUp+\"=\\\"this.src=" + Tools.AttEncode(Normal) + ";" + MyRelease + "\\\" onmouseout=\\\"this.src=" + Tools.AttEncode(Normal) + ";\\\" ></v:image>" + ER + "\";" + E);
											}
											B.Append("}else{" + E);
											if (BT.UseMouseOver)
											{
												B.Append("B+=\"<img id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" class=\\\"Button\\\"" + Tooltip + " \"+MouseDown+\"=\\\"this.src=" + Tools.AttEncode(Down) + ";" + MyClick + "\\\" \"+MouseUp+\"=\\\"this.src=" + Tools.AttEncode(Over) + ";" + MyRelease + "\\\" onmouseover=\\\"this.src=" + Tools.AttEncode(Over) + ";" + GetButtonFunction(MySprite.ItemName + "_OnOver", BT.OnOver, false) + "\\\" onmouseout=\\\"this.src=" + Tools.AttEncode(Normal) + ";" + GetButtonFunction(MySprite.ItemName + "_OnOut", BT.OnOut, false) + "\\\" />" + ER + "\";" + E);
											}
											else
											{
												B.Append("B+=\"<img id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" class=\\\"Button\\\"" + Tooltip + " \"+MouseDown+\"=\\\"this.src=" + Tools.AttEncode(Down) + ";" + MyClick + "\\\" \"+MouseUp+\"=\\\"this.src=" + Tools.AttEncode(Normal) + ";" + MyRelease + "\\\" onmouseout=\\\"this.src=" + Tools.AttEncode(Normal) + ";\\\" />" + ER + "\";" + E);
											}
											B.Append("}" + E);
										}
									}
									else if (LI.Type == LibraryItemTypes.ToggleButton)
									{
										// A toggle button uses the Button type plus a generated
										// global flag named C, L and S with the indexes followed
										// by Toggle. Press shows the down look only while the flag
										// is off. Release while off sets it and runs OnClick; with
										// UseRelease, release while on clears it, restores the
										// look and runs OnRelease, while without it a toggled
										// button ignores further releases.
										Button BT = (Button)LI;
										string Tooltip = null;
										if (!string.IsNullOrEmpty(BT.Tooltip))
										{
											Tooltip = " title=\\\"" + Tools.AttEncode(BT.Tooltip) + "\\\"";
										}
										if (BT.FillType == ButtonFillTypes.HTML)
										{
											string OutCheck = null;
											if (BT.UseRelease)
											{
												// OutCheck resets the look on leaving only while the
												// flag is off. With UseRelease it runs OnRelease
												// when the RunRelease variable is true and OnOut
												// otherwise; without UseRelease it runs OnOut only
												// when RunRelease is false.
												OutCheck = "onmouseout=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';if(" + GetVariableName("RunRelease") + "){" + GetButtonFunction(MySprite.ItemName + "_OnRelease", BT.OnRelease, true) + "}else{" + GetButtonFunction(MySprite.ItemName + "_OnOut", BT.OnOut, false) + "}}\\\"";
												if (BT.UseMouseOver)
												{
													B.Append("B+=\"<table id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\"><tr><td class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip + " \"+MouseDown+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "PressStyle") + "';}\\\" \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){C" + C + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", BT.OnClick, true) + "}else{C" + C + "L" + L + "S" + S + "Toggle=false;this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "OverStyle") + "';" + GetButtonFunction(MySprite.ItemName + "_OnRelease", BT.OnRelease, true) + "}\\\" onmouseover=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "OverStyle") + "';" + GetButtonFunction(MySprite.ItemName + "_OnOver", BT.OnOver, false) + "}\\\" " + OutCheck + ">" + Tools.HtmlEncode((string)LI.Value) + "</td></tr></table>" + ER + "\";" + E);
												}
												else
												{
													B.Append("B+=\"<table id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\"><tr><td class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip + " \"+MouseDown+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "PressStyle") + "';}\\\" \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){C" + C + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", BT.OnClick, true) + "}else{C" + C + "L" + L + "S" + S + "Toggle=false;this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';" + GetButtonFunction(MySprite.ItemName + "_OnRelease", BT.OnRelease, true) + "}\\\" onmouseout=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';}\\\" " + OutCheck + ">" + Tools.HtmlEncode((string)LI.Value) + "</td></tr></table>" + ER + "\";" + E);
												}
											}
											else
											{
												OutCheck = "onmouseout=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';if(!" + GetVariableName("RunRelease") + "){" + GetButtonFunction(MySprite.ItemName + "_OnOut", BT.OnOut, false) + "}}\\\"";
												if (BT.UseMouseOver)
												{
													B.Append("B+=\"<table id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\"><tr><td class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip + " \"+MouseDown+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "PressStyle") + "';}\\\" \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){C" + C + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", BT.OnClick, true) + "}\\\" onmouseover=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "OverStyle") + "';" + GetButtonFunction(MySprite.ItemName + "_OnOver", BT.OnOver, false) + "}\\\" " + OutCheck + ">" + Tools.HtmlEncode((string)LI.Value) + "</td></tr></table>" + ER + "\";" + E);
												}
												else
												{
													B.Append("B+=\"<table id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\"><tr><td class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip + " \"+MouseDown+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "PressStyle") + "';}\\\" \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){C" + C + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", BT.OnClick, true) + "}\\\" onmouseout=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';}\\\" " + OutCheck + ">" + Tools.HtmlEncode((string)LI.Value) + "</td></tr></table>" + ER + "\";" + E);
												}
											}
										}
										else
										{
											string Normal = null;
											string Over = null;
											string Down = null;
											if (BT.FillType != ButtonFillTypes.Image)
											{
												// The image sources for a toggle are chosen in
												// exactly the same way as for a plain button.
												string MyMemberImage = GetRepeatButtonImage(RepeatButtons, MySprite.ItemName);
												if ((App != null ? App.AllowEmbeddedImages : false))
												{
													Normal = "Button_" + GetBase64Filename(MyMemberImage);
													Down = "ButtonPress_" + GetBase64Filename(MyMemberImage);
													Over = "ButtonOver_" + GetBase64Filename(MyMemberImage);
												}
												else
												{
													Normal = "MF+'Button_" + GetImageFilename(MyMemberImage, FindExport(MyMovie, MyMemberImage)) + "'";
													Down = "MF+'ButtonPress_" + GetImageFilename(MyMemberImage, FindExport(MyMovie, MyMemberImage)) + "'";
													Over = "MF+'ButtonOver_" + GetImageFilename(MyMemberImage, FindExport(MyMovie, MyMemberImage)) + "'";
												}
											}
											else
											{
												if ((App != null ? App.AllowEmbeddedImages : false))
												{
													if (!string.IsNullOrEmpty(BT.Image) && MyMovie.Library.Contains(BT.Image))
													{
														Normal = GetBase64Filename(BT.Image);
													}
													if (!string.IsNullOrEmpty(BT.PressImage) && MyMovie.Library.Contains(BT.PressImage))
													{
														Down = GetBase64Filename(BT.PressImage);
													}
													if (!string.IsNullOrEmpty(BT.OverImage) && MyMovie.Library.Contains(BT.OverImage))
													{
														Over = GetBase64Filename(BT.OverImage);
													}
												}
												else
												{
													if (!string.IsNullOrEmpty(BT.Image) && MyMovie.Library.Contains(BT.Image))
													{
														Normal = "MF+'" + GetImageFilename(BT.Image, FindExport(MyMovie, BT.Image)) + "'";
													}
													if (!string.IsNullOrEmpty(BT.PressImage) && MyMovie.Library.Contains(BT.PressImage))
													{
														Down = "MF+'" + GetImageFilename(BT.PressImage, FindExport(MyMovie, BT.PressImage)) + "'";
													}
													if (!string.IsNullOrEmpty(BT.OverImage) && MyMovie.Library.Contains(BT.OverImage))
													{
														Over = "MF+'" + GetImageFilename(BT.OverImage, FindExport(MyMovie, BT.OverImage)) + "'";
													}
												}
											}
											// The VML and img variants carry the same handlers,
											// except that the img ones also return the result of
											// StopBubble from the press handler.
											B.Append("if(IE>-1&&IE<9){" + E);
											if (BT.UseRelease)
											{
												string OutCheck = "onmouseout=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(Normal) + ";if(" + GetVariableName("RunRelease") + "){" + GetButtonFunction(MySprite.ItemName + "_OnRelease", BT.OnRelease, true) + "}else{" + GetButtonFunction(MySprite.ItemName + "_OnOut", BT.OnOut, false) + "}}\\\"";
												if (BT.UseMouseOver)
												{
													B.Append("B+=\"<v:image id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" class=\\\"Button\\\"" + Tooltip + " \"+MouseDown+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(Down) + ";}\\\" \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){C" + C + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", BT.OnClick, true) + "}else{C" + C + "L" + L + "S" + S + "Toggle=false;this.src=" + Tools.AttEncode(Over) + ";" + GetButtonFunction(MySprite.ItemName + "_OnRelease", BT.OnRelease, true) + "}\\\" onmouseover=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(Over) + ";" + GetButtonFunction(MySprite.ItemName + "_OnOver", BT.OnOver, false) + "}\\\" " + OutCheck + "></v:image>" + ER + "\";" + E);
												}
												else
												{
													B.Append("B+=\"<v:image id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" class=\\\"Button\\\"" + Tooltip + " \"+MouseDown+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(Down) + ";}\\\" \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){C" + C + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", BT.OnClick, true) + "}else{C" + C + "L" + L + "S" + S + "Toggle=false;this.src=" + Tools.AttEncode(Normal) + ";" + GetButtonFunction(MySprite.ItemName + "_OnRelease", BT.OnRelease, true) + "}\\\" " + OutCheck + " ></v:image>" + ER + "\";" + E);
												}
											}
											else
											{
												string OutCheck = "onmouseout=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(Normal) + ";if(!" + GetVariableName("RunRelease") + "){" + GetButtonFunction(MySprite.ItemName + "_OnOut", BT.OnOut, false) + "}}\\\"";
												if (BT.UseMouseOver)
												{
													B.Append("B+=\"<v:image id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" class=\\\"Button\\\"" + Tooltip + " \"+MouseDown+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(Down) + ";}\\\" \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){C" + C + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", BT.OnClick, true) + "}\\\" onmouseover=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(Over) + ";" + GetButtonFunction(MySprite.ItemName + "_OnOver", BT.OnOver, false) + "}\\\" " + OutCheck + "></v:image>" + ER + "\";" + E);
												}
												else
												{
													B.Append("B+=\"<v:image id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" class=\\\"Button\\\"" + Tooltip + " \"+MouseDown+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(Down) + ";}\\\" \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){C" + C + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", BT.OnClick, true) + "}\\\" " + OutCheck + "></v:image>" + ER + "\";" + E);
												}
											}
											B.Append("}else{" + E);
											if (BT.UseRelease)
											{
												string OutCheck = "onmouseout=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(Normal) + ";if(" + GetVariableName("RunRelease") + "){" + GetButtonFunction(MySprite.ItemName + "_OnRelease", BT.OnRelease, true) + "}else{" + GetButtonFunction(MySprite.ItemName + "_OnOut", BT.OnOut, false) + "}}\\\"";
												if (BT.UseMouseOver)
												{
													B.Append("B+=\"<img id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" class=\\\"Button\\\"" + Tooltip + " \"+MouseDown+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(Down) + ";}return " + GetFunctionName("StopBubble") + "(event);\\\" \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){C" + C + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", BT.OnClick, true) + "}else{C" + C + "L" + L + "S" + S + "Toggle=false;this.src=" + Tools.AttEncode(Over) + ";" + GetButtonFunction(MySprite.ItemName + "_OnRelease", BT.OnRelease, true) + "}\\\" onmouseover=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(Over) + ";" + GetButtonFunction(MySprite.ItemName + "_OnOver", BT.OnOver, false) + "}\\\" " + OutCheck + " />" + ER + "\";" + E);
												}
												else
												{
													B.Append("B+=\"<img id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" class=\\\"Button\\\"" + Tooltip + " \"+MouseDown+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(Down) + ";}return " + GetFunctionName("StopBubble") + "(event);\\\" \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){C" + C + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", BT.OnClick, true) + "}else{C" + C + "L" + L + "S" + S + "Toggle=false;this.src=" + Tools.AttEncode(Normal) + ";" + GetButtonFunction(MySprite.ItemName + "_OnRelease", BT.OnRelease, true) + "}\\\" " + OutCheck + " />" + ER + "\";" + E);
												}
											}
											else
											{
												string OutCheck = "onmouseout=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(Normal) + ";if(!" + GetVariableName("RunRelease") + "){" + GetButtonFunction(MySprite.ItemName + "_OnOut", BT.OnOut, false) + "}}\\\"";
												if (BT.UseMouseOver)
												{
													B.Append("B+=\"<img id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" class=\\\"Button\\\"" + Tooltip + " \"+MouseDown+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(Down) + ";}return " + GetFunctionName("StopBubble") + "(event);\\\" \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){C" + C + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", BT.OnClick, true) + "}\\\" onmouseover=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(Over) + ";" + GetButtonFunction(MySprite.ItemName + "_OnOver", BT.OnOver, false) + "}\\\" " + OutCheck + " />" + ER + "\";" + E);
												}
												else
												{
													B.Append("B+=\"<img id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" class=\\\"Button\\\"" + Tooltip + " \"+MouseDown+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(Down) + ";}return " + GetFunctionName("StopBubble") + "(event);\\\" \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Toggle){C" + C + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", BT.OnClick, true) + "}\\\" " + OutCheck + " />" + ER + "\";" + E);
												}
											}
											B.Append("}" + E);
										}
									}
									else if (LI.Type == LibraryItemTypes.InputCheckbox || LI.Type == LibraryItemTypes.InputOption)
									{
										// Checkboxes and options share InputCheckbox.
										// UseNativeStyle writes a real radio or checkbox input;
										// otherwise the item is an image whose source swaps
										// between six pictures, while its value lives in a
										// separate hidden input.
										InputCheckbox IC = (InputCheckbox)LI;
										string Tooltip = null;
										if (!string.IsNullOrEmpty(IC.Tooltip))
										{
											Tooltip = " title=\\\"" + Tools.AttEncode(IC.Tooltip) + "\\\"";
										}
										if (IC.UseNativeStyle)
										{
											B.Append("B+=\"<input id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" value=\\\"" + Tools.AttEncode(IC.Content) + "\\\"");
											// Radios in a group share the OptionGroup as their
											// name, so standard radio behaviour keeps one checked;
											// an option without a group falls back to the sprite's
											// ScriptId, as checkboxes do.
											if (IC.Option)
											{
												B.Append(" type=\\\"radio\\\"");
												if (!string.IsNullOrEmpty(IC.OptionGroup))
												{
													B.Append(" name=\\\"" + Tools.AttEncode(IC.OptionGroup) + "\\\"");
												}
												else
												{
													B.Append(" name=\\\"" + Tools.AttEncode(MySprite.ScriptId) + "\\\"");
												}
											}
											else
											{
												B.Append(" name=\\\"" + Tools.AttEncode(MySprite.ScriptId) + "\\\"");
												B.Append(" type=\\\"checkbox\\\"");
											}
											B.Append(" class=\\\"Button\\\"");
											if (!string.IsNullOrEmpty(IC.OnChange))
											{
												B.Append(" onchange=\\\"" + GetButtonFunction(MySprite.ItemName + "_OnChange", IC.OnChange, false) + "\\\"");
											}
											if (!string.IsNullOrEmpty(IC.OnKeyPress))
											{
												B.Append(" onkeypress=\\\"var Key=GetKey(event);" + GetKeyButtonFunction(MySprite.ItemName + "_OnKeyPress", IC.OnKeyPress, false) + "if(Key==13){return false;}\\\"");
											}
											if (IC.Checked)
											{
												B.Append(" checked");
											}
											B.Append(Tooltip + " />" + ER + "\";" + E);
										}
										else
										{
											string Mouse = null;
											string Focus = null;
											string Hidden = null;
											string Checked = null;
											string FocusChecked = null;
											string MouseChecked = null;
											// Six sources are derived from the shared checkbox
											// image, and the variable names do not match their
											// prefixes: Mouse holds the Checkbox_ image shown when
											// unchecked, Hidden holds CheckboxOver_, and
											// MouseChecked holds CheckboxOverChecked_. Inside the
											// generated handlers, a separate script local also
											// named Hidden refers to the hidden input element.
											string MyRepeatImage = GetRepeatCheckboxImage(RepeatCheckboxes, MySprite.ItemName);
											if ((App != null ? App.AllowEmbeddedImages : false))
											{
												Mouse = "Checkbox_" + GetBase64Filename(MyRepeatImage);
												Focus = "CheckboxFocus_" + GetBase64Filename(MyRepeatImage);
												Hidden = "CheckboxOver_" + GetBase64Filename(MyRepeatImage);
												Checked = "CheckboxChecked_" + GetBase64Filename(MyRepeatImage);
												FocusChecked = "CheckboxFocusChecked_" + GetBase64Filename(MyRepeatImage);
												MouseChecked = "CheckboxOverChecked_" + GetBase64Filename(MyRepeatImage);
											}
											else
											{
												Mouse = "MF+'Checkbox_" + GetImageFilename(MyRepeatImage, FindExport(MyMovie, MyRepeatImage)) + "'";
												Focus = "MF+'CheckboxFocus_" + GetImageFilename(MyRepeatImage, FindExport(MyMovie, MyRepeatImage)) + "'";
												Hidden = "MF+'CheckboxOver_" + GetImageFilename(MyRepeatImage, FindExport(MyMovie, MyRepeatImage)) + "'";
												Checked = "MF+'CheckboxChecked_" + GetImageFilename(MyRepeatImage, FindExport(MyMovie, MyRepeatImage)) + "'";
												FocusChecked = "MF+'CheckboxFocusChecked_" + GetImageFilename(MyRepeatImage, FindExport(MyMovie, MyRepeatImage)) + "'";
												MouseChecked = "MF+'CheckboxOverChecked_" + GetImageFilename(MyRepeatImage, FindExport(MyMovie, MyRepeatImage)) + "'";
											}
											// Item collects the attributes shared by the VML and
											// img forms written at the end, starting with the id
											// and the tooltip.
											string Item = " id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\"" + Tooltip + "";
											// A read-only box gets no Button class and no
											// handlers, so its picture never changes at run time.
											if (!IC.ReadOnly)
											{
												Item = Item + " class=\\\"Button\\\"";
												if (IC.Option)
												{
													string ChangeGroup = null;
													if (!string.IsNullOrEmpty(IC.OptionGroup))
													{
														// A grouped option acts only while it is unchecked:
														// it calls the group's C0_UnCheck function with this
														// sprite's key, sets its flag, writes its content
														// into the group's hidden input and shows the
														// checked picture, the focus version while Focused
														// is true. That input's id is the prefix, the scene
														// index, the group name and Hidden, matching the one
														// written after the scene's layers.
														ChangeGroup = GetFunctionName("C0_UnCheck_" + IC.OptionGroup) + "('C" + C + "L" + L + "S" + S + "');";
														if (IC.UseMouseOver)
														{
															if (IC.UseFocus)
															{
																Item = Item + " \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Checked){" + ChangeGroup + "C" + C + "L" + L + "S" + S + "Checked=!C" + C + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('" + ParentId + "C" + C + Tools.AttEncode(IC.OptionGroup) + "Hidden');if(C" + C + "L" + L + "S" + S + "Focused){Hidden.value='" + Tools.AttEncode(IC.Content) + "';this.src=" + Tools.AttEncode(FocusChecked) + ";}else{Hidden.value='" + Tools.AttEncode(IC.Content) + "';this.src=" + Tools.AttEncode(MouseChecked) + ";}" + GetButtonFunction(MySprite.ItemName + "_OnChange", IC.OnChange, true) + "}\\\"";
															}
															else
															{
																Item = Item + " \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Checked){" + ChangeGroup + "C" + C + "L" + L + "S" + S + "Checked=!C" + C + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('" + ParentId + "C" + C + Tools.AttEncode(IC.OptionGroup) + "Hidden');Hidden.value='" + Tools.AttEncode(IC.Content) + "';this.src=" + Tools.AttEncode(MouseChecked) + ";" + GetButtonFunction(MySprite.ItemName + "_OnChange", IC.OnChange, true) + "}\\\"";
															}
														}
														else if (IC.UseFocus)
														{
															Item = Item + " \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Checked){" + ChangeGroup + "C" + C + "L" + L + "S" + S + "Checked=!C" + C + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('" + ParentId + "C" + C + Tools.AttEncode(IC.OptionGroup) + "Hidden');if(C" + C + "L" + L + "S" + S + "Focused){Hidden.value='" + Tools.AttEncode(IC.Content) + "';this.src=" + Tools.AttEncode(FocusChecked) + ";}else{Hidden.value='" + Tools.AttEncode(IC.Content) + "';this.src=" + Tools.AttEncode(Checked) + ";}" + GetButtonFunction(MySprite.ItemName + "_OnChange", IC.OnChange, true) + "}\\\"";
														}
														else
														{
															Item = Item + " \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Checked){" + ChangeGroup + "C" + C + "L" + L + "S" + S + "Checked=!C" + C + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('" + ParentId + "C" + C + Tools.AttEncode(IC.OptionGroup) + "Hidden');Hidden.value='" + Tools.AttEncode(IC.Content) + "';this.src=" + Tools.AttEncode(Checked) + ";" + GetButtonFunction(MySprite.ItemName + "_OnChange", IC.OnChange, true) + "}\\\"";
														}
													}
													else if (IC.UseMouseOver)
													{
														// An ungrouped option also acts only while
														// unchecked, and copies its hidden input's alt,
														// which always holds the content, into that input's
														// value.
														if (IC.UseFocus)
														{
															Item = Item + " \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Checked){C" + C + "L" + L + "S" + S + "Checked=!C" + C + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('C" + C + "L" + L + "S" + S + "Hidden');if(C" + C + "L" + L + "S" + S + "Focused){Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(FocusChecked) + ";}else{Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(MouseChecked) + ";}" + GetButtonFunction(MySprite.ItemName + "_OnChange", IC.OnChange, true) + "}\\\"";
														}
														else
														{
															Item = Item + " \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Checked){C" + C + "L" + L + "S" + S + "Checked=!C" + C + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('C" + C + "L" + L + "S" + S + "Hidden');Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(MouseChecked) + ";" + GetButtonFunction(MySprite.ItemName + "_OnChange", IC.OnChange, true) + "}\\\"";
														}
													}
													else if (IC.UseFocus)
													{
														Item = Item + " \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Checked){C" + C + "L" + L + "S" + S + "Checked=!C" + C + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('C" + C + "L" + L + "S" + S + "Hidden');if(C" + C + "L" + L + "S" + S + "Focused){Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(FocusChecked) + ";}else{Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(Checked) + ";}" + GetButtonFunction(MySprite.ItemName + "_OnChange", IC.OnChange, true) + "}\\\"";
													}
													else
													{
														Item = Item + " \"+MouseUp+\"=\\\"if(!C" + C + "L" + L + "S" + S + "Checked){C" + C + "L" + L + "S" + S + "Checked=!C" + C + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('C" + C + "L" + L + "S" + S + "Hidden');Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(Checked) + ";" + GetButtonFunction(MySprite.ItemName + "_OnChange", IC.OnChange, true) + "}\\\"";
													}
												}
												else if (IC.UseMouseOver)
												{
													// A checkbox flips its flag on every release:
													// checked copies alt into the hidden value,
													// unchecked empties it, and the picture follows both
													// the new state and, with UseFocus, whether the
													// image has focus.
													if (IC.UseFocus)
													{
														Item = Item + " \"+MouseUp+\"=\\\"C" + C + "L" + L + "S" + S + "Checked=!C" + C + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('C" + C + "L" + L + "S" + S + "Hidden');if(C" + C + "L" + L + "S" + S + "Focused){if(C" + C + "L" + L + "S" + S + "Checked){Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(FocusChecked) + ";}else{Hidden.value='';this.src=" + Tools.AttEncode(Focus) + ";}}else{if(C" + C + "L" + L + "S" + S + "Checked){Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(MouseChecked) + ";}else{Hidden.value='';this.src=" + Tools.AttEncode(Hidden) + ";}}" + GetButtonFunction(MySprite.ItemName + "_OnChange", IC.OnChange, true) + "\\\"";
													}
													else
													{
														// This branch and the one below clear the hidden
														// value when the box is unchecked, like the
														// focus-aware branches.
														Item = Item + " \"+MouseUp+\"=\\\"C" + C + "L" + L + "S" + S + "Checked=!C" + C + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('C" + C + "L" + L + "S" + S + "Hidden');if(C" + C + "L" + L + "S" + S + "Checked){Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(MouseChecked) + ";}else{Hidden.value='';this.src=" + Tools.AttEncode(Hidden) + ";}" + GetButtonFunction(MySprite.ItemName + "_OnChange", IC.OnChange, true) + "\\\"";
													}
												}
												else if (IC.UseFocus)
												{
													Item = Item + " \"+MouseUp+\"=\\\"C" + C + "L" + L + "S" + S + "Checked=!C" + C + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('C" + C + "L" + L + "S" + S + "Hidden');if(C" + C + "L" + L + "S" + S + "Focused){if(C" + C + "L" + L + "S" + S + "Checked){Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(FocusChecked) + ";}else{Hidden.value='';this.src=" + Tools.AttEncode(Focus) + ";}}else{if(C" + C + "L" + L + "S" + S + "Checked){Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(Checked) + ";}else{Hidden.value='';this.src=" + Tools.AttEncode(Mouse) + ";}}" + GetButtonFunction(MySprite.ItemName + "_OnChange", IC.OnChange, true) + "\\\"";
												}
												else
												{
													Item = Item + " \"+MouseUp+\"=\\\"C" + C + "L" + L + "S" + S + "Checked=!C" + C + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('C" + C + "L" + L + "S" + S + "Hidden');if(C" + C + "L" + L + "S" + S + "Checked){Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(Checked) + ";}else{Hidden.value='';this.src=" + Tools.AttEncode(Mouse) + ";}" + GetButtonFunction(MySprite.ItemName + "_OnChange", IC.OnChange, true) + "\\\"";
												}
												// A tabindex of 0 lets the image receive keyboard
												// focus so focus and blur can fire; the Focused flag
												// they keep is what the release and hover handlers
												// test.
												if (IC.UseFocus)
												{
													Item = Item + " tabindex=\\\"0\\\"";
													Item = Item + " onfocus=\\\"C" + C + "L" + L + "S" + S + "Focused=true;if(C" + C + "L" + L + "S" + S + "Checked){this.src=" + Tools.AttEncode(FocusChecked) + ";}else{this.src=" + Tools.AttEncode(Focus) + ";}" + GetButtonFunction(MySprite.ItemName + "_OnFocus", IC.OnFocus, true) + "\\\"";
													Item = Item + " onblur=\\\"C" + C + "L" + L + "S" + S + "Focused=false;if(C" + C + "L" + L + "S" + S + "Checked){this.src=" + Tools.AttEncode(Checked) + ";}else{this.src=" + Tools.AttEncode(Mouse) + ";}" + GetButtonFunction(MySprite.ItemName + "_OnBlur", IC.OnBlur, true) + "\\\"";
												}
												// Hovering shows the over pictures; with UseFocus,
												// hovering is ignored while focused, and leaving
												// restores the focus or normal picture from the
												// current flags.
												if (IC.UseMouseOver)
												{
													if (IC.UseFocus)
													{
														Item = Item + " onmouseover=\\\"if(!C" + C + "L" + L + "S" + S + "Focused){if(C" + C + "L" + L + "S" + S + "Checked){this.src=" + Tools.AttEncode(MouseChecked) + ";}else{this.src=" + Tools.AttEncode(Hidden) + ";}}\\\"";
														Item = Item + " onmouseout=\\\"if(C" + C + "L" + L + "S" + S + "Focused){if(C" + C + "L" + L + "S" + S + "Checked){this.src=" + Tools.AttEncode(FocusChecked) + ";}else{this.src=" + Tools.AttEncode(Focus) + ";}}else{if(C" + C + "L" + L + "S" + S + "Checked){this.src=" + Tools.AttEncode(Checked) + ";}else{this.src=" + Tools.AttEncode(Mouse) + ";}}\\\"";
													}
													else
													{
														Item = Item + " onmouseover=\\\"if(C" + C + "L" + L + "S" + S + "Checked){this.src=" + Tools.AttEncode(MouseChecked) + ";}else{this.src=" + Tools.AttEncode(Hidden) + ";}\\\"";
														Item = Item + " onmouseout=\\\"if(C" + C + "L" + L + "S" + S + "Checked){this.src=" + Tools.AttEncode(Checked) + ";}else{this.src=" + Tools.AttEncode(Mouse) + ";}\\\"";
													}
												}
												if (!string.IsNullOrEmpty(IC.OnKeyPress))
												{
													Item = Item + " onkeypress=\\\"var Key=GetKey(event);" + GetKeyButtonFunction(MySprite.ItemName + "_OnKeyPress", IC.OnKeyPress, false) + "if(Key==13){return false;}\\\"";
												}
											}
											// Checkboxes and ungrouped options get their own
											// hidden input here, named by ScriptId. Its alt always
											// holds the content, and its value holds the content
											// only when the box starts checked; otherwise the
											// value starts empty.
											if (!(IC.Option) || string.IsNullOrEmpty(IC.OptionGroup))
											{
												if (IC.Checked)
												{
													B.Append("B+=\"<input id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "Hidden\\\" name=\\\"" + Tools.AttEncode(MySprite.ScriptId) + "\\\" type=\\\"hidden\\\" value=\\\"" + Tools.AttEncode(IC.Content) + "\\\" alt=\\\"" + Tools.AttEncode(IC.Content) + "\\\" />" + ER + "\";" + E);
												}
												else
												{
													B.Append("B+=\"<input id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "Hidden\\\" name=\\\"" + Tools.AttEncode(MySprite.ScriptId) + "\\\" type=\\\"hidden\\\" alt=\\\"" + Tools.AttEncode(IC.Content) + "\\\" />" + ER + "\";" + E);
												}
											}
											else
											{
												// Grouped options instead record their group: the
												// first one seen adds it with null, and a checked
												// option stores its content, so when two options in
												// one group start checked, the one written later
												// wins.
												if (!(CheckGroups.ContainsKey(IC.OptionGroup)))
												{
													CheckGroups.Add(IC.OptionGroup, null);
												}
												if (IC.Checked)
												{
													CheckGroups[IC.OptionGroup] = IC.Content;
												}
											}
											// The image form is chosen at run time like the other
											// images; for ungrouped boxes the hidden input is
											// written before it in the markup.
											B.Append("if(IE>-1&&IE<9){" + E);
											B.Append("B+=\"<v:image" + Item + " ></v:image>" + ER + "\";" + E);
											B.Append("}else{" + E);
											B.Append("B+=\"<img" + Item + " />" + ER + "\";" + E);
											B.Append("}" + E);
										}
									}
									else if (LI.Type == LibraryItemTypes.YouTube)
									{
										// YouTube and Vimeo items are empty iframes told apart
										// only by class; no source is set here.
										B.Append("B+=\"<iframe id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" class=\\\"youtube-player\\\" type=\\\"text/html\\\" frameborder=\\\"0\\\" scrolling=\\\"no\\\"></iframe>" + ER + "\";" + E);
									}
									else if (LI.Type == LibraryItemTypes.Vimeo)
									{
										B.Append("B+=\"<iframe id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" class=\\\"vimeo-player\\\" type=\\\"text/html\\\" frameborder=\\\"0\\\" scrolling=\\\"no\\\" ></iframe>" + ER + "\";" + E);
									}
									else if (LI.Type == LibraryItemTypes.ImageViewer)
									{
										ImageViewer IV = (ImageViewer)LI;
										string OnClick = null;
										if (!string.IsNullOrEmpty(IV.OnClick))
										{
											// The click script reads the viewer's Details object
											// from window by the sprite key and passes a one-based
											// Index and the image name: with Img at 0, Index is 1
											// and Image is ImgNames[0]; with no images, Index
											// stays 0 and Image stays null.
											OnClick = "var Details=window['C" + C + "L" + L + "S" + S + "Details'];var Index=0,Image=null;if(Details.Imgs.length>0){Index=Details.Img+1;Image=Details.ImgNames[Details.Img];}" + GetIndexImageButtonFunction(MySprite.ItemName + "_OnClick", IV.OnClick, false);
										}
										if (IV.AllowSwipe)
										{
											// A viewer without a direction swipes RightToLeft. The
											// direction's enum name is folded into the handler
											// names, for example IVEndSwipeRightToLeftM for the
											// mouse and IVEndSwipeRightToLeftT for touch.
											ImageViewTransitionDirection DirectionGo = IV.TransitionDirection;
											if (!(IV.HasDirection))
											{
												DirectionGo = ImageViewTransitionDirection.RightToLeft;
											}
											if (!string.IsNullOrEmpty(OnClick))
											{
												// With a click handler, mouse-up runs the click
												// script only when the end-swipe function returns a
												// falsy value; a truthy return skips it. Both slides
												// are an inner div holding an img, with dragging
												// blocked on each.
												B.Append("B+=\"<div id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" onselectstart=\\\"return false;\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" ondragstart=\\\"return false;\\\" onmousedown=\\\"" + GetFunctionName("IVStartSwipe") + "(event);\\\" onmouseup=\\\"if(!" + GetFunctionName("IVEndSwipe" + DirectionGo + "M") + "('C" + C + "L" + L + "S" + S + "',event)){" + OnClick + "}\\\"><div class=\\\"ViewInner\\\" ondragstart=\\\"return false;\\\"><img class=\\\"ViewImg\\\" ondragstart=\\\"return false;\\\" ontouchstart=\\\"" + GetFunctionName("IVStartSwipeT") + "(event);\\\" ontouchmove=\\\"" + GetFunctionName("IVEndSwipe" + DirectionGo + "T") + "('C" + C + "L" + L + "S" + S + "',event);\\\" /></div><div class=\\\"ViewInner\\\" ondragstart=\\\"return false;\\\"><img class=\\\"ViewImg\\\" ondragstart=\\\"return false;\\\" ontouchstart=\\\"" + GetFunctionName("IVStartSwipeT") + "(event);\\\" ontouchmove=\\\"" + GetFunctionName("IVEndSwipe" + DirectionGo + "T") + "('C" + C + "L" + L + "S" + S + "',event);\\\" /></div></div>" + ER + "\";" + E);
											}
											else
											{
												B.Append("B+=\"<div id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" onselectstart=\\\"return false;\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" ondragstart=\\\"return false;\\\" onmousedown=\\\"" + GetFunctionName("IVStartSwipe") + "(event);\\\" onmouseup=\\\"" + GetFunctionName("IVEndSwipe" + DirectionGo + "M") + "('C" + C + "L" + L + "S" + S + "',event)\\\"><div class=\\\"ViewInner\\\" ondragstart=\\\"return false;\\\"><img class=\\\"ViewImg\\\" ondragstart=\\\"return false;\\\" ontouchstart=\\\"" + GetFunctionName("IVStartSwipeT") + "(event);\\\" ontouchmove=\\\"" + GetFunctionName("IVEndSwipe" + DirectionGo + "T") + "('C" + C + "L" + L + "S" + S + "',event);\\\" /></div><div class=\\\"ViewInner\\\" ondragstart=\\\"return false;\\\"><img class=\\\"ViewImg\\\" ondragstart=\\\"return false;\\\" ontouchstart=\\\"" + GetFunctionName("IVStartSwipeT") + "(event);\\\" ontouchmove=\\\"" + GetFunctionName("IVEndSwipe" + DirectionGo + "T") + "('C" + C + "L" + L + "S" + S + "',event);\\\" /></div></div>" + ER + "\";" + E);
											}
										}
										else if (!string.IsNullOrEmpty(OnClick))
										{
											// Without swiping, the click script runs on every
											// mouse-up; with no click handler either, the viewer
											// has no handlers at all.
											B.Append("B+=\"<div id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" onselectstart=\\\"return false;\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" onmouseup=\\\"" + OnClick + "\\\"><div class=\\\"ViewInner\\\"><img class=\\\"ViewImg\\\" /></div><div class=\\\"ViewInner\\\"><img class=\\\"ViewImg\\\" /></div></div>" + ER + "\";" + E);
										}
										else
										{
											B.Append("B+=\"<div id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" onselectstart=\\\"return false;\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" ><div class=\\\"ViewInner\\\"><img class=\\\"ViewImg\\\" /></div><div class=\\\"ViewInner\\\"><img class=\\\"ViewImg\\\" /></div></div>" + ER + "\";" + E);
										}
									}
									else if (LI.Type == LibraryItemTypes.ImageSequence)
									{
										// An image sequence has a single inner slide, with no
										// class or handlers on the outer div.
										B.Append("B+=\"<div id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\"><div class=\\\"ViewInner\\\"><img class=\\\"ViewImg\\\" /></div></div>" + ER + "\";" + E);
									}
									else if (LI.Type == LibraryItemTypes.ImageGrid)
									{
										ImageGrid IV = (ImageGrid)LI;
										string OnClick = null;
										if (!string.IsNullOrEmpty(IV.OnClick))
										{
											OnClick = "var Details=window['C" + C + "L" + L + "S" + S + "Details'];var Index=0,Image=null;if(Details.Imgs.length>0){Index=Details.Img+1;Image=Details.ImgNames[Details.Img];}" + GetIndexImageButtonFunction(MySprite.ItemName + "_OnClick", IV.OnClick, false);
										}
										// The grid is written as one generated string: an inner
										// div and img for each entry of ImageList, so an empty
										// list yields only the styled outer div. Without embedded
										// images each source is MF plus the file name for the
										// entry's Name followed by _Thumb.
										B.Append("B+=\"<div id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" onselectstart=\\\"return false;\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" >");
										for (int k = 0; k < IV.ImageList.Count; k++)
										{
											if ((App != null ? App.AllowEmbeddedImages : false))
											{
												B.Append("<div class=\\\"ViewInner\\\"><img src=\\\"" + GetBase64Filename(IV.ImageList[k].Name) + "\\\" style=\\\"display:block;\\\" /></div>");
											}
											else
											{
												B.Append("<div class=\\\"ViewInner\\\"><img src=\\\"\"+MF+\"" + GetImageFilename(IV.ImageList[k].Name + "_Thumb", FindExport(MyMovie, IV.ImageList[k].Name)) + "\\\" style=\\\"display:block;\\\" /></div>");
											}
										}
										B.Append("</div>" + ER + "\";" + E);
									}
									else if (LI.Type == LibraryItemTypes.HTML)
									{
										B.Append("B+=\"<div id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\">" + ER + "\";" + E);
										// AddHTMLToB appends the item's HTML to B between the
										// statements that open and close the styled div.
										AddHTMLToB(B, ((HTMLItem)LI).HTML.Value, E, ER);
										B.Append("B+=\"</div>" + ER + "\";" + E);
									}
									else if (LI.Type == LibraryItemTypes.Timeline)
									{
										Timeline T = (Timeline)LI;
										// A nested timeline is written by calling this method
										// again with the prefix ParentId + "C{C}L{L}S{S}". Every element id
										// inside it starts with the parent sprite's position, for
										// example C0L2S1C0L0S0. A timeline with no scenes writes
										// nothing.
										if (T.TimelineData.SceneCount > 0)
										{
											// The shared dictionaries go down unchanged, so shapes
											// in the nested timeline reuse templates written by
											// the parent and the reverse; the returned text takes
											// the place of this sprite.
											B.Append(GetSceneHolderBody(T.TimelineData, ParentId + "C" + C + "L" + L + "S" + S, RepeatStyle, RepeatButtons, RepeatCheckboxes, MySourceIds, ImageDetails, App, E, ER));
										}
									}
									else if (LI.Type == LibraryItemTypes.Page)
									{
										Page P = (Page)LI;
										// Options starts null, and += on a null string yields just
										// the appended text. Every page iframe allows fullscreen
										// and transparency, and its scrolling is no or auto from
										// ShowScrollbars.
										string Options = null;
										if (!(P.ShowScrollbars))
										{
											Options += " scrolling=\\\"no\\\"";
										}
										else
										{
											Options += " scrolling=\\\"auto\\\"";
										}
										Options += " allowfullscreen webkitallowfullscreen mozallowfullscreen oallowfullscreen msallowfullscreen";
										Options += " allowtransparency=\\\"true\\\"";
										// The source and title are set only when Preload is on and
										// a URL exists; otherwise the frame starts with no source.
										if (P.Preload && !string.IsNullOrEmpty(P.Url))
										{
											Options = Options + " src=\\\"" + Tools.AttEncode(P.Url) + "\\\"";
											Options = Options + " title=\\\"" + Tools.AttEncode(P.Url) + "\\\"";
										}
										B.Append("B+=\"<iframe id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\" class=\\\"page-viewer\\\" type=\\\"text/html\\\"" + Options + " frameborder=\\\"0\\\"></iframe>" + ER + "\";" + E);
									}
									else if ((LI is Shape))
									{
										bool IsDone = false;
										// A shape already in MySourceIds is not written again: its
										// template variable, for example S4, is copied with its
										// {id} placeholder replaced by this sprite's id. Only one
										// of the VML, SVG or img forms runs, each holding one
										// {id}, and a string replace swaps the first occurrence.
										if (MySourceIds.ContainsKey(LI))
										{
											IsDone = true;
											B.Append("B+=" + MySourceIds[LI] + ".replace(\"{id}\",\"" + ParentId + "C" + C + "L" + L + "S" + S + "\");" + E);
										}
										if (!IsDone)
										{
											// The number is taken past both the local counter and
											// the shared count: with 3 templates already
											// registered and MostShapes at 0 this gives S4, and
											// once it is added, the next new shape gets S5.
											MostShapes = Math.Max(MostShapes, MySourceIds.Count) + 1;
											B.Append("var S" + MostShapes + "=\"\";" + E);
											Shape OS = (Shape)LI;
											B.Append("if(IE>-1&&IE<9){" + E);
											double ZoomXY = 1d;
											double ZoomX2 = 1d;
											double ZoomY2 = 1d;
											// ZoomXY is the image details' AveRatio and widens the
											// path and view box; ZoomX2 and ZoomY2 are the smaller
											// and larger maximum zoom. With no details all three
											// stay 1.
											if (ImageDetails.ContainsKey(MySprite.ItemName))
											{
												ExporterImageDetails MyDetails = ImageDetails[MySprite.ItemName];
												ZoomXY = MyDetails.AveRatio;
												ZoomX2 = Math.Min(MyDetails.MaxZoomX, MyDetails.MaxZoomY);
												ZoomY2 = Math.Max(MyDetails.MaxZoomX, MyDetails.MaxZoomY);
											}
											int BorderAdjust = 0;
											if (OS.BorderType != BorderTypes.None)
											{
												// Half the border width, by integer division, pads
												// every side of the coordinate space: a width of 5
												// gives 2, so the VML coordsize is 10 times 104,
												// 1040, on both axes.
												BorderAdjust = OS.BorderWidth / 2;
											}
											B.Append("S" + MostShapes + "+=\"<v:shape id=\\\"{id}\\\" coordsize=\\\"" + 10 * (100 + BorderAdjust + BorderAdjust) + " " + 10 * (100 + BorderAdjust + BorderAdjust) + "\\\" path=\\\"" + OS.GetVML(BorderAdjust, ZoomXY) + "\\\"");
											if (OS.IsClosed && OS.FillType != FillTypes.None)
											{
												B.Append(" fillcolor=\\\"" + Tools.FromSolidColor(OS.Color) + "\\\"");
											}
											if (OS.BorderType != BorderTypes.None)
											{
												B.Append(" strokecolor=\\\"" + Tools.FromSolidColor(OS.BorderColor) + "\\\"");
												// VML divides the border by the larger zoom, while
												// the SVG stroke divides by the smaller: with
												// MaxZoomX 2 and MaxZoomY 4, a width of 4 becomes 1
												// in VML and 2 in SVG.
												double Width = OS.BorderWidth * (1d / ZoomY2);
												B.Append(" strokeweight=\\\"" + ToDoubleString(Width) + "\\\"");
											}
											B.Append(">");
											// Open or unfilled shapes get a fully transparent
											// fill. Alpha bytes become whole percentages by
											// dividing by 2.55 and truncating, so 255 gives 100
											// and 128 gives 50. The gradient angle is negated for
											// VML.
											if (!OS.IsClosed || OS.FillType == FillTypes.None)
											{
												B.Append("<v:fill opacity=\\\"0%\\\" />");
											}
											else if (OS.IsClosed && OS.FillType == FillTypes.Gradient)
											{
												B.Append("<v:fill opacity=\\\"" + (int)(OS.Color.A / 2.55) + "%\\\"  opacity2=\\\"" + (int)(OS.GradientColor.A / 2.55) + "%\\\" color2=\\\"" + Tools.FromSolidColor(OS.GradientColor) + "\\\" type=\\\"gradient\\\" angle=\\\"" + -(double)OS.GradientAngle + "\\\" />");
											}
											else if (OS.IsClosed && OS.FillType == FillTypes.RadialGradient)
											{
												// The radial focus position maps a center offset to
												// a fraction: an offset of 0 gives 0.5 and -50 gives
												// 0.
												B.Append("<v:fill opacity=\\\"" + (int)(OS.Color.A / 2.55) + "%\\\"  opacity2=\\\"" + (int)(OS.GradientColor.A / 2.55) + "%\\\" color2=\\\"" + Tools.FromColor(OS.GradientColor) + "\\\" type=\\\"gradientRadial\\\" method=\\\"sigma\\\" focus=\\\"100%\\\" focusposition=\\\"" + Tools.ToDoubleOrInt(((double)OS.GradientCenterX + 50d) / 100d) + "," + Tools.ToDoubleOrInt(((double)OS.GradientCenterY + 50d) / 100d) + "\\\" focussize=\\\"0, 0\\\" />");
											}
											else
											{
												B.Append("<v:fill opacity=\\\"" + (int)(OS.Color.A / 2.55) + "%\\\" />");
											}
											if (OS.BorderType == BorderTypes.Dashed)
											{
												B.Append("<v:stroke opacity=\\\"" + (int)(OS.BorderColor.A / 2.55) + "%\\\" dashstyle=\\\"shortdash\\\" />");
											}
											else if (OS.BorderType == BorderTypes.Dotted)
											{
												B.Append("<v:stroke opacity=\\\"" + (int)(OS.BorderColor.A / 2.55) + "%\\\" dashstyle=\\\"shortdot\\\" />");
											}
											else if (OS.BorderType == BorderTypes.Solid)
											{
												B.Append("<v:stroke opacity=\\\"" + (int)(OS.BorderColor.A / 2.55) + "%\\\" />");
											}
											else if (OS.BorderType == BorderTypes.None)
											{
												B.Append("<v:stroke opacity=\\\"0%\\\" />");
											}
											B.Append("</v:shape>" + ER + "\";" + E);
											B.Append("}else{" + E);
											B.Append("if(HasSVG){" + E);
											// The SVG view box width grows with ZoomXY and is
											// rounded up, but its height does not: with ZoomXY 1
											// and a padding of 2 it is 0 0 105 105, and with
											// ZoomXY 1.5 the width becomes 155.
											B.Append("S" + MostShapes + "+=\"<svg id=\\\"{id}\\\" viewBox=\\\"0 0 " + (int)Math.Ceiling(ZoomXY * 100 + BorderAdjust + BorderAdjust + 1d) + " " + (101 + BorderAdjust + BorderAdjust) + "\\\" preserveAspectRatio=\\\"none\\\" >" + ER + "\";" + E);
											if (OS.IsClosed && OS.FillType == FillTypes.Gradient)
											{
												// The linear gradient's ends are points on a circle
												// of radius 50 around 50,50 in percent, at the angle
												// plus 90 degrees and its opposite. For angle 0 the
												// cosine is 0 and the sine 1, so the gradient runs
												// from 50%,0% to 50%,100%; X is then scaled by
												// ZoomXY.
												double Math2 = ZalneMex.Utilities.Art.FactorDegree2Radian * (OS.GradientAngle + 90);
												int ToX = (int)(ZoomXY * (50 + (int)(50d * Math.Cos(Math2))));
												int ToY = 50 + (int)(50d * Math.Sin(Math2));
												int FromX = (int)(ZoomXY * (50 + (int)(50d * Math.Cos(Math2 + Math.PI))));
												int FromY = 50 + (int)(50d * Math.Sin(Math2 + Math.PI));
												B.Append("S" + MostShapes + "+=\"<defs><linearGradient id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "Gradient\\\" x1=\\\"" + FromX + "%\\\" y1=\\\"" + FromY + "%\\\" x2=\\\"" + ToX + "%\\\" y2=\\\"" + ToY + "%\\\" ><stop offset=\\\"0%\\\" style=\\\"stop-color:" + Tools.FromSolidColor(OS.Color) + ";stop-opacity:" + Tools.ToMoney(OS.Color.A / 255d) + ";\\\"/><stop offset=\\\"100%\\\" style=\\\"stop-color:" + Tools.FromSolidColor(OS.GradientColor) + ";stop-opacity:" + Tools.ToMoney(OS.GradientColor.A / 255d) + ";\\\"/></linearGradient></defs>" + ER + "\";" + E);
											}
											else if (OS.IsClosed && OS.FillType == FillTypes.RadialGradient)
											{
												// The radius is the ceiling of the square root of
												// 5000, the distance from the center to a corner in
												// percent units, which comes to 71.
												int Radius = (int)Math.Ceiling(Math.Sqrt(5000d));
												B.Append("S" + MostShapes + "+=\"<defs><radialGradient id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "Gradient\\\" cx=\\\"50%\\\" cy=\\\"50%\\\" r=\\\"" + Radius + "%\\\" fx=\\\"" + Tools.ToDoubleOrInt(OS.GradientCenterX + 50d) + "%\\\" fy=\\\"" + Tools.ToDoubleOrInt(OS.GradientCenterY + 50d) + "%\\\"><stop offset=\\\"0%\\\" style=\\\"stop-color:" + Tools.FromSolidColor(OS.Color) + ";stop-opacity:" + Tools.ToMoney(OS.Color.A / 255d) + ";\\\"/><stop offset=\\\"100%\\\" style=\\\"stop-color:" + Tools.FromSolidColor(OS.GradientColor) + ";stop-opacity:" + Tools.ToMoney(OS.GradientColor.A / 255d) + ";\\\"/></radialGradient></defs>" + ER + "\";" + E);
											}
											B.Append("S" + MostShapes + "+=\"<path d=\\\"" + OS.GetSVG(BorderAdjust, ZoomXY) + "\\\"");
											if (OS.IsClosed && OS.FillType != FillTypes.None)
											{
												// Evenodd makes overlapping subpaths cut holes. A
												// gradient fill references the defs id written
												// above, the sprite id plus Gradient; solid fills
												// carry their color and opacity as separate
												// attributes.
												B.Append(" fill-rule=\\\"evenodd\\\"");
												if (OS.FillType == FillTypes.Gradient || OS.FillType == FillTypes.RadialGradient)
												{
													B.Append(" fill=\\\"url(#" + ParentId + "C" + C + "L" + L + "S" + S + "Gradient)\\\"");
												}
												else
												{
													B.Append(" fill=\\\"" + Tools.FromSolidColor(OS.Color) + "\\\"");
													B.Append(" fill-opacity=\\\"" + Tools.ToMoney(OS.Color.A / 255d) + "\\\"");
												}
											}
											else
											{
												B.Append(" fill=\\\"none\\\"");
											}
											if (OS.BorderType != BorderTypes.None)
											{
												B.Append(" stroke=\\\"" + Tools.FromSolidColor(OS.BorderColor) + "\\\"");
												double Width = OS.BorderWidth * (1d / ZoomX2);
												B.Append(" stroke-opacity=\\\"" + Tools.ToMoney(OS.BorderColor.A / 255d) + "\\\"");
												B.Append(" stroke-width=\\\"" + ToDoubleString(Width) + "\\\"");
												// Dots use a dash and gap equal to the stroke width
												// and dashes twice that: a width of 1.5 gives 1.5
												// 1.5 for dotted and 3 3 for dashed.
												if (OS.BorderType == BorderTypes.Dotted)
												{
													B.Append(" stroke-dasharray=\\\"" + ToDoubleString(Width) + " " + ToDoubleString(Width) + "\\\"");
												}
												if (OS.BorderType == BorderTypes.Dashed)
												{
													B.Append(" stroke-dasharray=\\\"" + ToDoubleString(Width * 2d) + " " + ToDoubleString(Width * 2d) + "\\\"");
												}
											}
											else
											{
												B.Append(" stroke=\\\"none\\\"");
											}
											B.Append(" />" + ER + "\";" + E);
											B.Append("S" + MostShapes + "+=\"</svg>" + ER + "\";" + E);
											B.Append("}else{" + E);
											// When the script has neither VML nor SVG, an img
											// carries the shape's Type as its alt text.
											B.Append("S" + MostShapes + "+=\"<img id=\\\"{id}\\\" alt=\\\"" + OS.Type + "\\\" />" + ER + "\";" + E);
											B.Append("}}" + E);
											// The template is appended to B for this first sprite
											// and only then registered, so every later sprite with
											// the same item, here or in nested calls, takes the
											// reuse path.
											B.Append("B+=S" + MostShapes + ".replace(\"{id}\",\"" + ParentId + "C" + C + "L" + L + "S" + S + "\");" + E);
											MySourceIds.Add(LI, "S" + MostShapes);
										}
									}
									else if (LI is Shapes)
									{
										// Groups of shapes follow the same template scheme as a
										// single shape, with one VML shape or SVG path per member.
										bool IsDone = false;
										if (MySourceIds.ContainsKey(LI))
										{
											IsDone = true;
											B.Append("B+=" + MySourceIds[LI] + ".replace(\"{id}\",\"" + ParentId + "C" + C + "L" + L + "S" + S + "\");" + E);
										}
										if (!IsDone)
										{
											MostShapes = Math.Max(MostShapes, MySourceIds.Count) + 1;
											B.Append("var S" + MostShapes + "=\"\";" + E);
											Shapes MultiShape = (Shapes)LI;
											B.Append("if(IE>-1&&IE<9){" + E);
											double ZoomXY = 1d;
											double ZoomX = 1d;
											double ZoomX2 = 1d;
											double ZoomY2 = 1d;
											double ZoomAve = 1d;
											if (ImageDetails.ContainsKey(MySprite.ItemName))
											{
												ExporterImageDetails MyDetails = ImageDetails[MySprite.ItemName];
												ZoomXY = MyDetails.AveRatio;
												// ZoomX relates each maximum zoom to the group's
												// overall bounds at a base of 100: MaxZoomX 2 over a
												// width of 200 gives 1, MaxZoomY 2 over a height of
												// 100 gives 2, and the smaller, 1, is kept. ZoomAve
												// is the mean of the smaller and larger maximum
												// zoom.
												ZoomX = Math.Min(MyDetails.MaxZoomX * 100d / MultiShape.AllBounds.Width, MyDetails.MaxZoomY * 100d / MultiShape.AllBounds.Height);
												ZoomX2 = Math.Min(MyDetails.MaxZoomX, MyDetails.MaxZoomY);
												ZoomY2 = Math.Max(MyDetails.MaxZoomX, MyDetails.MaxZoomY);
												ZoomAve = (ZoomY2 + ZoomX2) / 2d;
											}
											// The padding is half the widest member border scaled
											// by ZoomX over ZoomAve, then rounded: with every
											// factor at 1, a widest border of 5 gives Math.Round
											// of 2.5, which rounds to the even 2, and a border of
											// 7 gives 4.
											int BorderAdjust = (int)Math.Round(ZoomX * MultiShape.GetMaxBorderWidth() * 0.5 / ZoomAve);
											// VG and SG hold the opening shared by every member's
											// shape or path, so each member statement only appends
											// its own path data and attributes.
											B.Append("var VG" + MostShapes + "=\"<v:shape coordsize=\\\"" + 10 * (100 + BorderAdjust + BorderAdjust) + " " + 10 * (100 + BorderAdjust + BorderAdjust) + "\\\" style=\\\"display:block;width:100px;height:100px;\\\" path=\\\"\";" + E);
											B.Append("S" + MostShapes + "+=\"<v:group id=\\\"{id}\\\" coordsize=\\\"" + (100 + BorderAdjust + BorderAdjust) + " " + (100 + BorderAdjust + BorderAdjust) + "\\\">" + ER + "\";" + E);
											for (int MCount = 0; MCount < MultiShape.Count; MCount++)
											{
												B.Append("S" + MostShapes + "+=VG" + MostShapes + "+\"" + MultiShape.GetVML(MCount, BorderAdjust, ZoomXY) + "\\\"");
												// Fill types other than the four handled below write
												// no fill element; solid fills are written only for
												// FillTypes.Solid.
												if (MultiShape.IsClosed(MCount) && MultiShape.FillType(MCount) != FillTypes.None)
												{
													B.Append(" fillcolor=\\\"" + Tools.FromSolidColor(MultiShape.Color(MCount)) + "\\\"");
												}
												if (MultiShape.BorderType(MCount) != BorderTypes.None)
												{
													B.Append(" strokecolor=\\\"" + Tools.FromSolidColor(MultiShape.BorderColor(MCount)) + "\\\"");
													// Member stroke widths scale by ZoomX over ZoomAve
													// in both VML and SVG: a width of 3 with ZoomX 1 and
													// ZoomAve 1.5 becomes 2.
													double Width = MultiShape.BorderWidth(MCount) * ZoomX / ZoomAve;
													B.Append(" strokeweight=\\\"" + ToDoubleString(Width) + "\\\"");
												}
												B.Append(">");
												if (!MultiShape.IsClosed(MCount) || MultiShape.FillType(MCount) == FillTypes.None)
												{
													B.Append("<v:fill opacity=\\\"0%\\\" />");
												}
												else if (MultiShape.IsClosed(MCount) && MultiShape.FillType(MCount) == FillTypes.Gradient)
												{
													B.Append("<v:fill opacity=\\\"" + (int)(MultiShape.Color(MCount).A / 2.55) + "%\\\" opacity2=\\\"" + (int)(MultiShape.GradientColor(MCount).A / 2.55) + "%\\\" color2=\\\"" + Tools.FromSolidColor(MultiShape.GradientColor(MCount)) + "\\\" type=\\\"gradient\\\" angle=\\\"" + -(double)MultiShape.GradientAngle(MCount) + "\\\" />");
												}
												else if (MultiShape.IsClosed(MCount) && MultiShape.FillType(MCount) == FillTypes.RadialGradient)
												{
													B.Append("<v:fill opacity=\\\"" + (int)(MultiShape.Color(MCount).A / 2.55) + "%\\\" opacity2=\\\"" + (int)(MultiShape.GradientColor(MCount).A / 2.55) + "%\\\" color2=\\\"" + Tools.FromSolidColor(MultiShape.GradientColor(MCount)) + "\\\" type=\\\"gradientRadial\\\" method=\\\"sigma\\\" focus=\\\"100%\\\" focusposition=\\\"" + Tools.ToDoubleOrInt(((double)MultiShape.GradientCenterX(MCount) + 50d) / 100d) + "," + Tools.ToDoubleOrInt(((double)MultiShape.GradientCenterY(MCount) + 50d) / 100d) + "\\\" focussize=\\\"0, 0\\\" />");
												}
												else if (MultiShape.IsClosed(MCount) && MultiShape.FillType(MCount) == FillTypes.Solid)
												{
													B.Append("<v:fill opacity=\\\"" + (int)(MultiShape.Color(MCount).A / 2.55) + "%\\\" />");
												}
												if (MultiShape.BorderType(MCount) == BorderTypes.Dashed)
												{
													B.Append("<v:stroke opacity=\\\"" + (int)(MultiShape.BorderColor(MCount).A / 2.55) + "%\\\" dashstyle=\\\"shortdash\\\" />");
												}
												else if (MultiShape.BorderType(MCount) == BorderTypes.Dotted)
												{
													B.Append("<v:stroke opacity=\\\"" + (int)(MultiShape.BorderColor(MCount).A / 2.55) + "%\\\" dashstyle=\\\"shortdot\\\" />");
												}
												else if (MultiShape.BorderType(MCount) == BorderTypes.Solid)
												{
													B.Append("<v:stroke opacity=\\\"" + (int)(MultiShape.BorderColor(MCount).A / 2.55) + "%\\\" />");
												}
												else if (MultiShape.BorderType(MCount) == BorderTypes.None)
												{
													B.Append("<v:stroke opacity=\\\"0%\\\" />");
												}
												B.Append("</v:shape>" + ER + "\";" + E);
											}
											B.Append("S" + MostShapes + "+=\"</v:group>" + ER + "\";" + E);
											B.Append("}else{" + E);
											B.Append("if(HasSVG){" + E);
											B.Append("var SG" + MostShapes + "=\"<path fill-rule=\\\"evenodd\\\" d=\\\"\";" + E);
											// This view box is square and ignores ZoomXY: 101 plus
											// twice the padding on both axes.
											B.Append("S" + MostShapes + "+=\"<svg id=\\\"{id}\\\" viewBox=\\\"0 0 " + (101 + BorderAdjust + BorderAdjust) + " " + (101 + BorderAdjust + BorderAdjust) + "\\\" preserveAspectRatio=\\\"none\\\">" + ER + "\";" + E);
											// When any member has a gradient, all definitions go
											// in one defs block. Each id adds D and the member
											// index, for example C0L1S2D3Gradient, so the fill in
											// the member loop finds its gradient by the same
											// index. Unlike the single shape, the linear ends here
											// are not scaled by ZoomXY.
											if (MultiShape.HasGradient)
											{
												B.Append("S" + MostShapes + "+=\"<defs>");
												for (int MCount = 0; MCount < MultiShape.Count; MCount++)
												{
													if (MultiShape.IsClosed(MCount) && MultiShape.FillType(MCount) == FillTypes.Gradient)
													{
														double Math2 = ZalneMex.Utilities.Art.FactorDegree2Radian * (MultiShape.GradientAngle(MCount) + 90);
														int ToX = 50 + (int)(50d * Math.Cos(Math2));
														int ToY = 50 + (int)(50d * Math.Sin(Math2));
														int FromX = 50 + (int)(50d * Math.Cos(Math2 + Math.PI));
														int FromY = 50 + (int)(50d * Math.Sin(Math2 + Math.PI));
														B.Append("<linearGradient id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "D" + MCount + "Gradient\\\" x1=\\\"" + FromX + "%\\\" y1=\\\"" + FromY + "%\\\" x2=\\\"" + ToX + "%\\\" y2=\\\"" + ToY + "%\\\" ><stop offset=\\\"0%\\\" style=\\\"stop-color:" + Tools.FromSolidColor(MultiShape.Color(MCount)) + ";stop-opacity:" + Tools.ToMoney(MultiShape.Color(MCount).A / 255d) + ";\\\"/><stop offset=\\\"100%\\\" style=\\\"stop-color:" + Tools.FromSolidColor(MultiShape.GradientColor(MCount)) + ";stop-opacity:" + Tools.ToMoney(MultiShape.GradientColor(MCount).A / 255d) + ";\\\"/></linearGradient>");
													}
													else if (MultiShape.IsClosed(MCount) && MultiShape.FillType(MCount) == FillTypes.RadialGradient)
													{
														int Radius = (int)Math.Ceiling(Math.Sqrt(5000d));
														B.Append("<radialGradient id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "D" + MCount + "Gradient\\\" cx=\\\"50%\\\" cy=\\\"50%\\\" r=\\\"" + Radius + "%\\\" fx=\\\"" + Tools.ToDoubleOrInt(MultiShape.GradientCenterX(MCount) + 50d) + "%\\\" fy=\\\"" + Tools.ToDoubleOrInt(MultiShape.GradientCenterY(MCount) + 50d) + "%\\\"><stop offset=\\\"0%\\\" style=\\\"stop-color:" + Tools.FromSolidColor(MultiShape.Color(MCount)) + ";stop-opacity:" + Tools.ToMoney(MultiShape.Color(MCount).A / 255d) + ";\\\"/><stop offset=\\\"100%\\\" style=\\\"stop-color:" + Tools.FromSolidColor(MultiShape.GradientColor(MCount)) + ";stop-opacity:" + Tools.ToMoney(MultiShape.GradientColor(MCount).A / 255d) + ";\\\"/></radialGradient>");
													}
												}
												B.Append("</defs>" + ER + "\";" + E);
											}
											for (int MCount = 0; MCount < MultiShape.Count; MCount++)
											{
												B.Append("S" + MostShapes + "+=SG" + MostShapes + "+\"" + MultiShape.GetSVG(MCount, BorderAdjust, ZoomXY) + "\\\"");
												if (MultiShape.IsClosed(MCount) && MultiShape.FillType(MCount) != FillTypes.None)
												{
													if (MultiShape.FillType(MCount) == FillTypes.Gradient || MultiShape.FillType(MCount) == FillTypes.RadialGradient)
													{
														B.Append(" fill=\\\"url(#" + ParentId + "C" + C + "L" + L + "S" + S + "D" + MCount + "Gradient)\\\"");
													}
													else
													{
														B.Append(" fill=\\\"" + Tools.FromSolidColor(MultiShape.Color(MCount)) + "\\\"");
														B.Append(" fill-opacity=\\\"" + Tools.ToMoney(MultiShape.Color(MCount).A / 255d) + "\\\"");
													}
												}
												else
												{
													B.Append(" fill=\\\"none\\\"");
												}
												if (MultiShape.BorderType(MCount) != BorderTypes.None)
												{
													B.Append(" stroke=\\\"" + Tools.FromSolidColor(MultiShape.BorderColor(MCount)) + "\\\"");
													B.Append(" stroke-opacity=\\\"" + Tools.ToMoney(MultiShape.BorderColor(MCount).A / 255d) + "\\\"");
													double Width = MultiShape.BorderWidth(MCount) * ZoomX / ZoomAve;
													B.Append(" stroke-width=\\\"" + ToDoubleString(Width) + "\\\"");
													if (MultiShape.BorderType(MCount) == BorderTypes.Dotted)
													{
														B.Append(" stroke-dasharray=\\\"" + ToDoubleString(Width) + " " + ToDoubleString(Width) + "\\\"");
													}
													if (MultiShape.BorderType(MCount) == BorderTypes.Dashed)
													{
														B.Append(" stroke-dasharray=\\\"" + ToDoubleString(Width * 2d) + " " + ToDoubleString(Width * 2d) + "\\\"");
													}
												}
												else
												{
													B.Append(" stroke=\\\"none\\\"");
												}
												B.Append(" />" + ER + "\";" + E);
											}
											B.Append("S" + MostShapes + "+=\"</svg>" + ER + "\";" + E);
											B.Append("}else{" + E);
											B.Append("S" + MostShapes + "+=\"<img id=\\\"{id}\\\" alt=\\\"" + MultiShape.Type + "\\\" />" + ER + "\";" + E);
											B.Append("}}" + E);
											B.Append("B+=S" + MostShapes + ".replace(\"{id}\",\"" + ParentId + "C" + C + "L" + L + "S" + S + "\");" + E);
											// Registered after writing, as for a single shape, so
											// later sprites with this item copy the S variable
											// instead of rebuilding it.
											MySourceIds.Add(LI, "S" + MostShapes);
										}
									}
									else if (!(LI is SoundItem) && !(LI is ScriptFile) && !(LI is CSSFile))
									{
										// Any other item type, except sounds, script files and CSS
										// files, becomes a div holding the HTML-encoded text of
										// its value.
										B.Append("B+=\"<div id=\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\">" + Tools.HtmlEncode(LI.Value.ToString()) + "</div>" + ER + "\";" + E);
									}
								}
							}
						}
					}
				}
				// After all layers of a scene, each recorded option group gets one hidden input
				// named by the group, with the prefix, scene index, group and Hidden as its id,
				// and the checked option's content as its value. Each call keeps its own groups,
				// so a nested timeline writes inputs for its groups under its own prefix.
				if (CheckGroups.Count > 0)
				{
					IEnumerator<KeyValuePair<string,string >> E1 = CheckGroups.GetEnumerator();
					while (E1.MoveNext())
					{
						B.Append("B+=\"<input id=\\\"" + ParentId + "C" + C + Tools.AttEncode(E1.Current.Key) + "Hidden\\\" name=\\\"" + Tools.AttEncode(E1.Current.Key) + "\\\" type=\\\"hidden\\\" value=\\\"" + Tools.AttEncode(E1.Current.Value) + "\\\" />" + ER + "\";" + E);
					}
					// Clearing keeps one scene's groups out of the hidden inputs written for the
					// next scene.
					CheckGroups.Clear();
				}
				// The outermost call closes the form, if it opened one, and then the scene div, in
				// the reverse order of opening.
				if (ParentId == null)
				{
					if (HasForm)
					{
						// A hidden field named _Drarevex carrying the tool version is written as the
						// last field before the form closes.
						B.Append("B+=\"<input name=\\\"_Drarevex\\\" value=\\\"" + Tools.Version + "\\\" type=\\\"Hidden\\\" /></form>" + ER + "\";" + E);
					}
					B.Append("B+=\"</div>" + ER + "\";" + E);
				}
			}
			// Returns everything appended; a holder with no scenes yields an empty string.
			return B.ToString();
		}
	}
}
