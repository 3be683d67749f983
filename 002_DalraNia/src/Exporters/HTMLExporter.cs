/*
 * Builds and saves a standalone XHTML test page that previews an exported movie and explains how
 * to publish it. The movie's metadata fills the page's title and meta tags. The movie's size,
 * after any document-scale adjustment, sets the size of an embedding iframe. That same iframe
 * markup is then shown escaped in a text box so the user can copy it. Which instruction lines
 * appear depends on whether the export contains Flash and whether the web app allows offline
 * caching.
 */
using System;
using System.Text;
using System.Windows.Forms;
using ZalneMex;
using ZalneMex.Languages;
using DalraNia.Animation;

namespace DalraNia.Exporters
{
    partial class HTMLExporter
    {
        #region private static void TestPage(Movie MyMovie, string Folder, string Name, string ImageFolderName, bool HasFlash, WebAppExport App)
        /// <summary>
        /// Name is the base file name of the exported movie page, whose URL is Name + ".html".
        /// ImageFolderName only appears in the instruction text, and App may be null.
        /// </summary>
        private static void TestPage(Movie MyMovie, string Folder, string Name, string ImageFolderName, bool HasFlash, WebAppExport App)
        {
            // Read once so the generator meta tag can show Major.Minor and the footer can show
            // Major.Minor.Build from the same value.
            Version Version = Tools.Version;
            StringBuilder Output = new StringBuilder();
            Output.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n");
            Output.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\" >\r\n");
            Output.Append("\t<head>\r\n");
            // A null or empty movie title falls back to the export name, so the title is never
            // just "Test Page : ".
            if (String.IsNullOrEmpty(MyMovie.Title))
            {
                Output.Append("\t\t<title>Test Page : " + Tools.HtmlEncode(Name) + "</title>\r\n");
            }
            else
            {
                Output.Append("\t\t<title>Test Page : " + Tools.HtmlEncode(MyMovie.Title) + "</title>\r\n");
            }
            Output.Append("\t\t<meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />\r\n");

            Output.Append("\t\t<meta name=\"Generator\" content=\"" + SoftwareSettings.FullSoftwareName + " " + Version.Major + "." + Version.Minor + "\">\r\n");
            // Each optional meta tag is written only when its field is non-empty. The values are
            // attribute-encoded because they sit inside content="...".
            if (!String.IsNullOrEmpty(MyMovie.Author))
            {
                Output.Append("\t\t<meta name=\"Author\" content=\"" + Tools.AttEncode(MyMovie.Author) + "\">\r\n");
            }
            if (!String.IsNullOrEmpty(MyMovie.Description))
            {
                Output.Append("\t\t<meta name=\"Description\" content=\"" + Tools.AttEncode(MyMovie.Description) + "\">\r\n");
            }
            if (!String.IsNullOrEmpty(MyMovie.Keywords))
            {
                Output.Append("\t\t<meta name=\"Keywords\" content=\"" + Tools.AttEncode(MyMovie.Keywords) + "\">\r\n");
            }
            Output.Append("\t</head>\r\n");
            Output.Append("\t<body>\r\n");
            // Document scales force a 4:3 frame. For example, VerticalDocument with Width 800
            // gives Height 600, and HorizontalDocument with Height 600 gives Width 800. Fractional
            // results are truncated, so Width 801 gives Height 600.
            int Width = MyMovie.Width;
            int Height = MyMovie.Height;
            switch (MyMovie.Scale)
            {
                case MovieScale.VerticalDocument: Height = (int)(Width * 0.75); break;
                case MovieScale.HorizontalDocument: Width = (int)(Height / 0.75); break;
            }
            // The transparent variant adds allowtransparency and a transparent background so the
            // host page shows through the movie.
            if (MyMovie.TransparentBackground)
            {
                Output.Append("\t\t<iframe src=\"" + Tools.AttEncode(Name) + ".html\" frameborder=\"0\" scrolling=\"no\" allowtransparency=\"true\" style=\"width:" + Width + "px;height:" + Height + "px !important;background-color:transparent;\"" + AllowFullscreen + "></iframe>\r\n");
            }
            else
            {
                Output.Append("\t\t<iframe src=\"" + Tools.AttEncode(Name) + ".html\" frameborder=\"0\" scrolling=\"no\" style=\"width:" + Width + "px;height:" + Height + "px !important;\"" + AllowFullscreen + "></iframe>\r\n");
            }
            Output.Append("\t\t<br />\r\n");
            // Gives a direct link to the movie page beside the embedded preview.
            Output.Append("\t\t<a href=\"" + Tools.AttEncode(Name) + ".html\">" + Tools.AttEncode(Name) + ".html</a><br /><br />\r\n");
            Output.Append("\t\t<b>" + Tools.HtmlEncode(Lang.Get("TestPageTitle")) + "</b><br />\r\n");
            if (HasFlash)
            {
                Output.Append("\t\t" + Tools.HtmlEncode(Lang.Get("TestPageFlashInstructions")) + "<br />\r\n");
            }
            // With offline caching, the instructions list the generated appcache file next to the
            // image folder as items to upload, and a further line explains the cache file.
            if (App != null && App.AllowCacheOffline)
            {
                Output.Append("\t\t" + Tools.HtmlEncode(Lang.Get("TestPageInstructions", Name, ImageFolderName + " & " + Name + "_Cache.appcache")) + "<br />\r\n");
                Output.Append("\t\t" + Tools.HtmlEncode(Lang.Get("TestPageCache", Name + "_Cache.appcache")) + "<br />\r\n");
            }
            else
            {
                Output.Append("\t\t" + Tools.HtmlEncode(Lang.Get("TestPageInstructions", Name, ImageFolderName)) + "<br />\r\n");
            }
            Output.Append("\t\t" + Tools.HtmlEncode(Lang.Get("TestPageCode")) + "<br /><br />\r\n");
            // Repeats the iframe above as entity-escaped text inside an input value, so it is
            // displayed as copyable code instead of being rendered. Its size and transparency must
            // stay in step with the iframe above.
            if (MyMovie.TransparentBackground)
            {
                Output.Append("\t\t<input style=\"width:600px;\" value=\"&lt;iframe src=&quot;" + Tools.AttEncode(Name) + ".html&quot; style=&quot;width:" + Width + "px;height:" + Height + "px !important;background-color:transparent;&quot; frameborder=&quot;0&quot; scrolling=&quot;no&quot; allowtransparency=&quot;true&quot;" + AllowFullscreen + "&gt;&lt;/iframe&gt;\" />\r\n");
            }
            else
            {
                Output.Append("\t\t<input style=\"width:600px;\" value=\"&lt;iframe src=&quot;" + Tools.AttEncode(Name) + ".html&quot; style=&quot;width:" + Width + "px;height:" + Height + "px !important;&quot; frameborder=&quot;0&quot; scrolling=&quot;no&quot;" + AllowFullscreen + "&gt;&lt;/iframe&gt;\" />\r\n");
            }
            Output.Append("\t\t<br /><br />\r\n");
            Output.Append("\t\t<b>" + Tools.HtmlEncode(Lang.Get("TestPageGenerated", SoftwareSettings.FullSoftwareName + " " + Version.Major + "." + Version.Minor + "." + Version.Build)) + "</b><br />\r\n");
            Output.Append("\t\t<a href=\"http://www.animation-studio.example\" target=\"_new\">www.animation-studio.example</a>\r\n");
            Output.Append("\t</body>\r\n");
            Output.Append("</html>\r\n");
            // Folder is joined to the file name with no separator, so it must already end with
            // one.
            Tools.Save(Folder + "Test Page.html", Output.ToString());
        }
        #endregion
    }
}
