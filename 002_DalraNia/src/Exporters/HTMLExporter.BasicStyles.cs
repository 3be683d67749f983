/*
 * Produces the text of JavaScript statements that build a CSS stylesheet in the script variable B,
 * between an opening and a closing style tag. Base tag rules come first, then a body rule that
 * depends on the movie's scale mode, then optional loader, button and image-viewer rules, then
 * effect styles from GetStyles, and last VML rules behind a runtime IE version check. ObjectList
 * is passed by reference to GetStyles, which may change it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using DalraNia.Animation;
using ZalneMex;

namespace DalraNia.Exporters {
	internal partial class HTMLExporter {
		private static string BasicStyles(Movie MyMovie, Dictionary<string, string> RepeatStyle, ref string ObjectList, string ImageFolderName) {
			System.Text.StringBuilder Output = new System.Text.StringBuilder();
			//Основные стили тэгов
			Output.Append("B+=\"<style type=\\\"text/css\\\">" + ER + "\";" + E);
			// This JavaScript string literal is left open; whichever body rule follows closes it
			// with ER and the closing quote.
			Output.Append("B+=\"div,input,textarea,video,object{display:none;position:absolute;padding:0;margin:0;}table,svg,img,iframe{table-layout:fixed;display:none;position:absolute;background-color:transparent;-webkit-user-select: none;-webkit-touch-callout: none;}table{table-layout:fixed;}td,form{padding:0;margin:0;}video,object{z-index:1;}img,image,v:image{background-repeat:no-repeat;image-rendering:-webkit-optimize-contrast;}");
			string FScreenText = null;
			// When there is no fullscreen, FScreenText stays null, and concatenating null adds
			// nothing to the body rule.
			if(HasFullscreen) {
				FScreenText = "html:fullscreen{background-color:" + BackgroundColor + ";}html:-moz-full-screen{background-color:" + BackgroundColor + ";}html:-webkit-full-screen{background-color:" + BackgroundColor + ";}";
			}
			// VerticalDocument hides only horizontal overflow so the page scrolls vertically;
			// HorizontalDocument does the reverse; any other scale hides both.
			if(MyMovie.Scale == MovieScale.VerticalDocument) {
				Output.Append("body{overflow-x:hidden;background-color:" + BackgroundColor + ";}" + FScreenText + ER + "\";" + E);
			} else if(MyMovie.Scale == MovieScale.HorizontalDocument) {
				Output.Append("body{overflow-y:hidden;background-color:" + BackgroundColor + ";}" + FScreenText + ER + "\";" + E);
			} else {
				Output.Append("body{overflow:hidden;background-color:" + BackgroundColor + ";}" + FScreenText + ER + "\";" + E);
			}
			//Индикатор загрузки
			if(MyMovie.Loader.LoaderType != LoaderTypes.Blank && MyMovie.Loader.LoaderType != LoaderTypes.None) {
				Output.Append("if(ShowLoader){" + E);
				// A transparent movie has no back color to match, so the loader CSS gets light
				// gray instead.
				if(MyMovie.TransparentBackground) {
					Output.Append("B+=\"" + MyMovie.Loader.ToCSS(MyMovie.Library, RenderColors.LightGray, new Size(MyMovie.Width, MyMovie.Height)) + ER + "\";" + E);
				} else {
					Output.Append("B+=\"" + MyMovie.Loader.ToCSS(MyMovie.Library, MyMovie.BackColor, new Size(MyMovie.Width, MyMovie.Height)) + ER + "\";" + E);
				}
				Output.Append("}" + E);
			}
			//Необходимые префиксы для кнопок
			if(HasButton || HasCheckbox) {
				Output.Append("B+=\".Button{cursor:pointer;}" + ER + "\";" + E);
			}
			//Необходимые префиксы для нововведений образов
			if(HasImageViewer || HasImageSequence || HasImageGrid) {
				Output.Append("B+=\".ViewImg{position:absolute;display:none;}.ViewInner{display:block;overflow:hidden;border:1px solid black;}" + ER + "\";" + E);
			}
			//Для различных эффектов
			Dictionary<string, bool> EffectStyles = new Dictionary<string, bool>();
			Output.Append(GetStyles(MyMovie, null, EffectStyles, RepeatStyle, ref ObjectList, ImageFolderName, E, ER));
			//Включаем дополнительный функционал в CSS для IE
			Output.Append("if(IE>-1&&IE<9){" + E);
			// The C# literal "v\\\\:*" becomes v\\:* in the script, which the JavaScript string
			// turns into v\:*, escaping the namespace colon in the CSS selector.
			Output.Append("B+=\"v\\\\:*{behavior:url(#default#VML);position:absolute;display:none;}" + ER + "\";" + E);
			Output.Append("}" + E);
			return Output.ToString() + "B+=\"</style>" + ER + "\";" + E;
		}
	}
}
