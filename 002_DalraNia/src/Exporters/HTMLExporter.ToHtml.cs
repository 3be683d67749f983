/*
 * Builds an exported web page for a movie and writes it into an output folder, along with its
 * media, linked scripts, XML and CSS files and an optional offline cache manifest. ToHtml first
 * resets the class's static feature flags and name tables. It then passes the movie's scripts,
 * buttons and library through helper methods that save media and fill the Sounds, Images, ImagesBG
 * and ImagesFG tables, which the later page-building steps read. The outer page it writes holds a
 * CreateMovie script that assembles a second, complete HTML document in the JavaScript string B,
 * creates an iframe and writes B into it. Errors inside the two try blocks show a message box and
 * make it return false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using DalraNia.Animation;
using DalraNia.Exporters;
using ZalneMex;
using ZalneMex.Forms;
using ZalneMex.Languages;
using System.IO;

namespace DalraNia.Exporters
{
    partial class HTMLExporter
    {
        /// <summary>
        /// Returns true when the page was saved and false after showing an error message;
        /// NewTestPage is set before any folder work, so the caller receives the test page path
        /// even when the export fails.
        /// </summary>
        public static bool ToHtml(ZalneMex.Render.RenderForm NewParent, DalraNia.Animation.Movie MyMovie, string Name, string Folder, string ImageFolderName, int ImageQuality, string FrameRate, string AudioCompression, WebAppExport App, ref string NewTestPage)
        {
            // The frame delay passed to the generated loop code: 1 for "MaxFrameRate", -1 for
            // "DynamicFrameRate", otherwise 1000 divided by the numeric rate in whole
            // milliseconds, so "25" gives 40 and "30" gives 33.
            int FrameMiliseconds = 1;
            if (FrameRate == "DynamicFrameRate")
            {
                FrameMiliseconds = -1;
            }
            else if (FrameRate != "MaxFrameRate")
            {
                FrameMiliseconds = 1000 / ZalneMex.Tools.ToInt(FrameRate);
            }
            // Debug output stays on only when it was requested (Debug or CountFrames) and
            // ZalneMex.Tools.IsDebugPC is true.
            Debug = (Debug || CountFrames) && ZalneMex.Tools.IsDebugPC;
            if (!Debug)
            {
                // E and ER are appended after nearly every generated statement; appending null
                // adds nothing, so with both cleared the separators disappear from the output
                // page.
                E = null;
                ER = null;
            }
            else
            {
                ZalneMex.Forms.MessageForm.Show(NewParent, "Debug Mode!", "Debug", "Alert", ZalneMex.Render.MessageBoxButtons.OK);
            }
            MyFuncNames.Clear();
            // The sanitised name is reused for the page file, the cache manifest file, the page
            // title fallback and the {Name} placeholder in the media folder name.
            Name = GetSafeName(Name);
            ImageFolderName = ImageFolderName.Replace("{Name}", Name);
            // Later paths are built by plain concatenation, so the folder must end with a
            // separator before "Test Page.html" or any file name is added to it.
            if (!Folder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                Folder += System.IO.Path.DirectorySeparatorChar;
            }
            NewTestPage = Folder + "Test Page.html";
            // This first try covers only folder creation, so a folder that cannot be created is
            // reported with its own message and the export stops before anything is written.
            try
            {
                if (!System.IO.Directory.Exists(Folder))
                {
                    System.IO.Directory.CreateDirectory(Folder);
                }
            }
            catch (System.Exception Exc)
            {
                ZalneMex.Forms.MessageForm.Show(NewParent, Lang.Get("ErrorOutputFolder") + "\r\n\r\n" + Folder + "\r\n\r\n" + Exc.Message, Lang.Get("Export"), "Export", ZalneMex.Render.MessageBoxButtons.OK);
                return false;
            }
            try
            {
                string ImageFolder = null;
                // With no media folder name, media goes straight into the output folder; otherwise
                // it goes into a subfolder whose path also ends with a separator.
                if (!string.IsNullOrEmpty(ImageFolderName))
                {
                    ImageFolder = Folder + ImageFolderName + System.IO.Path.DirectorySeparatorChar;

                    // When the CleanMediaFolder setting is on, existing subfolders and files in
                    // the media folder are deleted first; any delete error is swallowed, so files
                    // that fail to delete stay in place and the export goes on.
                    if (SoftwareSettings.GetBoolean("CleanMediaFolder", false) && System.IO.Directory.Exists(ImageFolder))
                    {
                        try
                        {
                            foreach (string D in System.IO.Directory.GetDirectories(ImageFolder))
                            {
                                System.IO.Directory.Delete(D, true);
                            }
                            foreach (string F in System.IO.Directory.GetFiles(ImageFolder))
                            {
                                System.IO.File.Delete(F);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    ImageFolder = Folder;
                }
                if (!System.IO.Directory.Exists(ImageFolder))
                {
                    System.IO.Directory.CreateDirectory(ImageFolder);
                }
                // The generated page is built in this builder and written to disk in one call at
                // the end of the try block.
                StringBuilder Page = new StringBuilder();
                // Clear Statics
                MyFuncNames.Clear();
                // These static fields are read further down (for example HasFullscreen, HasSVG,
                // HasVideo, HasPlaceHolder and HasFocus). Resetting them here, before the script,
                // button and media passes, stops values left by an earlier export from changing
                // this page.
                MyVarNames.Clear();
                MyChangeExtension.Clear();
                HasFullscreen = false;
                HasState = false;
                HasTimeline = false;
                HasImageGrid = false;
                HasImageSequence = false;
                HasImageViewer = false;
                HasPage = false;
                HasVimeo = false;
                HasYouTube = false;
                HasVideo = false;
                HasOpacity = false;
                HasRotate = false;
                HasSkew = false;
                HasSVG = false;
                HasButton = false;
                HasCheckbox = false;
                HasText = false;
                HasFlipH = false;
                HasFlipV = false;
                HasMovieTimelineSounds = false;
                HasFrameScripts = false;
                HasTimelineSounds = false;
                HasToggle = false;
                HasFocus = false;
                HasOuterBorder = false;
                HasKeys = false;
                HasPlaceHolder = false;
                HasMouseButton = false;
                // End of Clear
                Dictionary<string, bool> Fonts = new Dictionary<string, bool>();
                // Sounds counts as "has sound" wherever it is non-empty. Images maps library names
                // to values that later drive the audio capability tests and the LoadSound calls.
                Dictionary<string, bool> Sounds = new Dictionary<string, bool>();
                Dictionary<string, string> Images = new Dictionary<string, string>();
                Dictionary<string, string> ImagesBG = new Dictionary<string, string>();
                Dictionary<string, string> ImagesFG = new Dictionary<string, string>();
                // The general script, every library script file, OnUpdate, OnStart and, for
                // non-looping movies, OnEnd all go through AddScript with the same Sounds and
                // Images tables, so references made in any of them are gathered before media is
                // saved.
                AddScript(MyMovie, MyMovie.General, Sounds, Images);
                Dictionary<string, DalraNia.Animation.ScriptFile> Scripts = MyMovie.Library.GetScriptFiles();
                foreach (KeyValuePair<string, DalraNia.Animation.ScriptFile> S in Scripts)
                {
                    AddScript(MyMovie, S.Value.Script, Sounds, Images);
                    if (S.Value.LinkFile == DalraNia.Animation.LinkFileTypes.External)
                    {
                        // External scripts are saved next to the media as "key.js"; the same key
                        // is linked later through the MF prefix, so the file name and the script
                        // tag must stay in step.
                        ZalneMex.Tools.Save(ImageFolder + S.Key + ".js", (string)S.Value.Script);
                    }
                }
                Dictionary<string, DalraNia.Animation.XMLFile> XMLFiles = MyMovie.Library.GetXMLFiles();
                foreach (KeyValuePair<string, DalraNia.Animation.XMLFile> X in XMLFiles)
                {
                    // XML files are only written out when external. Embedded XML produces no
                    // output in this method.
                    if (X.Value.LinkFile == DalraNia.Animation.LinkOnlyFileTypes.External)
                    {
                        ZalneMex.Tools.Save(ImageFolder + X.Key + ".xml", (string)X.Value.XML);
                    }
                }
                Dictionary<string, DalraNia.Animation.CSSFile> CSSFiles = MyMovie.Library.GetCSSFiles();
                AddScript(MyMovie, MyMovie.OnUpdate, Sounds, Images);
                AddScript(MyMovie, MyMovie.OnStart, Sounds, Images);
                if (!MyMovie.Loop)
                {
                    // OnEnd is only gathered for non-looping movies.
                    AddScript(MyMovie, MyMovie.OnEnd, Sounds, Images);
                }
                StringBuilder MyButtons = new StringBuilder();
                // Button scripts are generated into their own builder now and appended to B much
                // later, after the library scripts.
                AddButtonScripts(MyMovie, MyButtons, Sounds, Images, E, ER);
                List<string> MyImageList = new List<string>();
                string FetchImagesEndLoader = null;
                Dictionary<string, ExporterImageDetails> SafeImageOutputList = new Dictionary<string, ExporterImageDetails>();
                // SaveMedia and SaveMediaFiles both fill MyImageList, which becomes the cache
                // manifest's file list, and SafeImageOutputList, which several page-building
                // helpers read. SaveMediaFiles also returns script text in FetchImagesEndLoader,
                // which is emitted at the start of B's script block.
                SaveMedia(MyMovie, ImageFolder, ImageQuality, SafeImageOutputList, Fonts, Sounds, Images, ImagesBG, AudioCompression, MyImageList, App);
                SaveMediaFiles(MyMovie, ImageFolder, ImageQuality, SafeImageOutputList, Fonts, Sounds, Images, ImagesBG, ImagesFG, AudioCompression, MyImageList, App, ref FetchImagesEndLoader);
                // The icon files are written now, so that the cache list below finds them.
                string IconLinks = SaveIcon(MyMovie, ImageFolder, ImageFolderName, E);
                if (App != null && App.AllowCacheOffline)
                {
                    // The manifest starts with a "CACHE MANIFEST" header and a "CACHE:" section,
                    // then lists each file from MyImageList that exists on disk, as a path
                    // relative to the page.
                    StringBuilder manifest = new StringBuilder();
                    string LF = "\r\n";
                    manifest.Append("CACHE MANIFEST" + LF);
                    manifest.Append("CACHE:" + LF);
                    if (!string.IsNullOrEmpty(MyMovie.Icon))
                    {
                        // The icon file names are added to the cache list only when the movie has
                        // an icon.
                        MyImageList.Add("Icon16.ico");
                        MyImageList.Add("Icon144.png");
                    }
                    for (int i = 0; i < MyImageList.Count; i++)
                    {
                        // Entries with no file in the media folder are skipped, so a listed name
                        // that was never written does not end up in the manifest.
                        if (System.IO.File.Exists(ImageFolder + MyImageList[i]))
                        {
                            if (!string.IsNullOrEmpty(ImageFolderName))
                            {
                                // With ImageFolderName "Media", the file "My Pic.png" is written
                                // as "Media/My%20Pic.png". Only spaces are escaped.
                                manifest.Append((ImageFolderName + "/" + MyImageList[i]).Replace(" ", "%20") + LF);
                            }
                            else
                            {
                                manifest.Append(MyImageList[i].Replace(" ", "%20") + LF);
                            }
                        }
                    }
                    ZalneMex.Tools.Save(Folder + Name + "_Cache.appcache", manifest.ToString());
                }

                // AllowFullscreen holds the attribute text appended to the generated iframe tag;
                // it is null, and so adds nothing, when no fullscreen feature was found.
                if (HasFullscreen)
                {
                    AllowFullscreen = " allowfullscreen webkitallowfullscreen mozallowfullscreen oallowfullscreen msallowfullscreen";
                }
                else
                {
                    AllowFullscreen = null;
                }

                // The flag argument is true when any Images entry or video support was gathered.
                TestPage(MyMovie, Folder, Name, ImageFolderName, Images.Count > 0 || HasVideo, App);
                Version CurrentVer = ZalneMex.Tools.Version;
                string CacheManifest = null;
                if (App != null && App.AllowCacheOffline)
                {
                    // The manifest attribute is placed on the outer page's html tag here, and
                    // again, with escaped quotes, on the inner document's html tag further down.
                    CacheManifest = " manifest=\"" + Name + "_Cache.appcache\"";
                }
                // The outer page always declares XHTML Transitional; the inner document in B picks
                // its doctype at run time.
                Page.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n");
                Page.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\"" + CacheManifest + ">" + E);
                Page.Append("<head>" + E);
                if (string.IsNullOrEmpty(MyMovie.Title))
                {
                    // The movie title is used when set; otherwise the sanitised export name
                    // becomes the title. Both are HTML-encoded.
                    Page.Append("<title>" + ZalneMex.Tools.HtmlEncode(Name) + "</title>" + E);
                }
                else
                {
                    Page.Append("<title>" + ZalneMex.Tools.HtmlEncode(MyMovie.Title) + "</title>" + E);
                }
                Page.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />" + E);
                // The generator tag records the software name with only the major and minor
                // version numbers.
                Page.Append("<meta name=\"Generator\" content=\"" + ZalneMex.SoftwareSettings.FullSoftwareName + " " + CurrentVer.Major + "." + CurrentVer.Minor + "\" />" + E);
                if (!string.IsNullOrEmpty(MyMovie.Icon))
                {
                    Page.Append(IconLinks);
                }
                if (!string.IsNullOrEmpty(MyMovie.Author))
                {
                    // Author, description and keywords are attribute-encoded because they are
                    // placed inside double-quoted content attributes.
                    Page.Append("<meta name=\"Author\" content=\"" + ZalneMex.Tools.AttEncode(MyMovie.Author) + "\" />" + E);
                }
                if (!string.IsNullOrEmpty(MyMovie.Description))
                {
                    Page.Append("<meta name=\"Description\" content=\"" + ZalneMex.Tools.AttEncode(MyMovie.Description) + "\" />" + E);
                }
                if (!string.IsNullOrEmpty(MyMovie.Keywords))
                {
                    Page.Append("<meta name=\"Keywords\" content=\"" + ZalneMex.Tools.AttEncode(MyMovie.Keywords) + "\" />" + E);
                }
                if (!MyMovie.AllowGestures)
                {
                    // When gestures are not allowed, minimum and maximum scale are both pinned to
                    // 1.0, which stops pinch zoom on touch devices.
                    Page.Append("<meta id=\"viewport\" name=\"viewport\" content=\"width=device-width,minimum-scale=1.0, maximum-scale=1.0,initial-scale=1.0\">" + E);
                }
                if (App != null && App.AllowWebApp)
                {
                    Page.Append("<meta name=\"apple-mobile-web-app-capable\" content=\"yes\" />" + E);
                    Page.Append("<meta name=\"apple-mobile-web-app-status-bar-style\" content=\"black\" />" + E);
                    Page.Append("<meta name=\"HandheldFriendly\" content=\"true\">" + E);
                }
                Page.Append("<style type=\"text/css\">html,body{height:100%;overflow:hidden;border:0;margin:0;padding:0;}</style>" + E);
                Page.Append("<script type=\"text/javascript\">" + E);
                // Everything from here to the closing brace before </script> is the body of the
                // generated CreateMovie function, which the body onload handler calls with true.
                Page.Append("function " + GetFunctionName("CreateMovie") + "(ShowLoader){" + E);
                Page.Append("var UA=navigator.userAgent;" + E);
                // Full browser version checks are only emitted when SVG, Images entries or video
                // need them; otherwise only the IE variable is declared for the check below.
                if (HasSVG || Images.Count > 0 || HasVideo)
                {
                    Page.Append("var IE=-1,Firefox=-1,Safari=-1,Chrome=-1;" + E);
                    // Versions are read with parseFloat on three characters after the token; for
                    // example "Firefox/38.0" gives substr "38." and the value 38. Each check runs
                    // only if the earlier ones found nothing, and -1 means not detected.
                    Page.Append("if(UA.indexOf(\"Firefox/\")>-1){var FV=UA.indexOf(\"Firefox/\");if(FV>-1){Firefox=parseFloat(UA.substr(FV+8,3));}}" + E);
                    Page.Append("if(Firefox==-1&&UA.indexOf(\"Chrome/\")>-1){var CV=UA.indexOf(\"Chrome/\");if(CV>-1){Chrome=parseFloat(UA.substr(CV+7,3));}}" + E);
                    Page.Append("if(Firefox==-1&&Chrome==-1&&UA.indexOf(\"Safari\")>-1){var V=UA.indexOf(\"Version/\");if(V>-1){Safari=parseFloat(UA.substr(V+8,3));}}" + E);
                }
                else
                {
                    Page.Append("var IE=-1;" + E);
                }
                Page.Append("if(UA.indexOf(\"MSIE\")>-1){var RE=new RegExp(\"MSIE ([0-9]{1,}[\\.0-9]{0,})\");if(RE.exec(UA)!=null){IE=parseFloat(RegExp.$1);}}" + E);
                if (Force6)
                {
                    // Force6 overrides the detected value so the generated page acts as if IE is
                    // 6.
                    Page.Append("IE=6;" + E);
                }
                if (HasSVG)
                {
                    // SVG is assumed from minimum versions of the sniffed browsers, or else from
                    // the DOM hasFeature test.
                    Page.Append("var HasSVG=IE>=9||Firefox>=4||Safari>=5.1||Chrome>=16||document.implementation.hasFeature(\"http://www.w3.org/TR/SVG11/feature#BasicStructure\", \"1.1\");" + E);
                }
                if (HasPlaceHolder)
                {
                    Page.Append("var TestPH=document.createElement(\"input\");" + E);
                    // Placeholder support is found by creating a test input element and checking
                    // whether its placeholder property is defined.
                    Page.Append("var " + GetVariableName("HasPlaceHolders") + "=TestPH.placeholder!=undefined;" + E);
                }
                if (HasVideo)
                {
                    Page.Append("var TestVideo=document.createElement(\"video\");" + E);
                    // HasVideo is truthy only when the test element has canPlayType and returns a
                    // non-empty answer for "video/mp4".
                    Page.Append("var HasVideo=((TestVideo.canPlayType)? true : false)&&TestVideo.canPlayType(\"video/mp4\");" + E);
                }
                if (Images.Count > 0)
                {
                    Page.Append("var TestAudio=document.createElement(\"audio\");" + E);
                    // HasWebAudio is set when Safari>5 and the user agent contains "Mobile".
                    // HasAudio is set only without HasWebAudio, only when neither Firefox nor
                    // Safari was detected or the agent is mobile, and only when
                    // canPlayType("audio/mpeg") gives something other than "no" or the empty
                    // string.
                    Page.Append("var HasWebAudio=(Safari>5&&UA.indexOf(\"Mobile\")>-1);" + E);
                    Page.Append("var HasAudio=(!HasWebAudio)&&(((Firefox==-1&&Safari==-1)||UA.indexOf(\"Mobile\")>-1)&&((TestAudio.canPlayType)? true : false)&&\"no\"!=TestAudio.canPlayType(\"audio/mpeg\")&&\"\"!=TestAudio.canPlayType(\"audio/mpeg\"));" + E);
                }
                // Touch mode needs a mobile user agent match or a screen width of at most 480,
                // plus ontouchstart support. The chosen handler property names are stored in
                // MouseDown, MouseUp and MouseMove.
                Page.Append("var HasTouch=(navigator.userAgent.match(/iPad|iPhone|iPod|Android/i) != null|| screen.width <= 480)&&('ontouchstart' in document.documentElement);" + E);
                Page.Append("var MouseDown=null,MouseUp=null,MouseMove=null;if(HasTouch){MouseDown=\"ontouchstart\";MouseUp=\"ontouchend\";MouseMove=\"ontouchmove\";}else{MouseDown=\"onmousedown\";MouseUp=\"onmouseup\";MouseMove=\"onmousemove\";}" + E);
                if (MyMovie.TransparentBackground)
                {
                    // BackgroundColor is also used in the style attribute of the outer body tag
                    // written near the end.
                    BackgroundColor = "transparent";
                }
                else
                {
                    BackgroundColor = ZalneMex.Tools.FromColor(MyMovie.BackColor);
                }
                if (string.IsNullOrEmpty(ImageFolderName))
                {
                    // MF is the media path prefix used at run time in the generated src and href
                    // attributes: empty, or the folder name followed by "/".
                    Page.Append("var MF=\"\";" + E);
                }
                else
                {
                    Page.Append("var MF=\"" + ImageFolderName + "/\";" + E);
                }
                // From here on, most statements are JavaScript that adds text to B. In the C#
                // source, \\\" becomes \" inside the JavaScript string and a plain quote in the
                // inner document. This double escaping must be kept when editing these lines.
                Page.Append("var B=\"\";" + E);
                // The inner document uses the short HTML doctype when the browser's audio element
                // has canPlayType; otherwise it uses the XHTML Transitional doctype.
                Page.Append("if(document.createElement(\"audio\").canPlayType){" + E);
                Page.Append("B+=\"<!DOC\"+\"TYPE html>" + ER + "\";" + E);
                Page.Append("}else{" + E);
                Page.Append("B+=\"<!DOC\"+\"TYPE html PUBLIC \\\"-//W3C//DTD XHTML 1.0 Transitional//EN\\\" \\\"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\\\">" + ER + "\";" + E);
                Page.Append("}" + E);
                // Versions of IE before 9 get an html tag with a VML namespace, the EmulateIE7
                // compatibility meta tag and a VML xml:namespace element. All other browsers get
                // the SVG namespace and, when offline caching is on, the manifest attribute.
                Page.Append("if(IE>-1&&IE<9){" + E);
                Page.Append("B+=\"<html xmlns=\\\"http://www.w3.org/1999/xhtml\\\" xmlns:v=\\\"VML\\\" >" + ER + "\";" + E);
                Page.Append("}else{" + E);
                if (App != null && App.AllowCacheOffline)
                {
                    // This replaces the earlier CacheManifest value with quotes escaped for use
                    // inside the B string literal.
                    CacheManifest = " manifest=\\\"" + Name + "_Cache.appcache\\\"";
                }
                Page.Append("B+=\"<html xmlns=\\\"http://www.w3.org/1999/xhtml\\\" xmlns:svg=\\\"http://www.w3.org/2000/svg\\\"" + CacheManifest + " >" + ER + "\";" + E);
                Page.Append("}" + E);
                Page.Append("B+=\"<head>" + ER + "\";" + E);
                if (string.IsNullOrEmpty(MyMovie.Title))
                {
                    Page.Append("B+=\"<title>" + ZalneMex.Tools.HtmlEncode(Name) + "</title>" + ER + "\";" + E);
                }
                else
                {
                    Page.Append("B+=\"<title>" + ZalneMex.Tools.HtmlEncode(MyMovie.Title) + "</title>" + ER + "\";" + E);
                }
                Page.Append("B+=\"<meta http-equiv=\\\"Content-Type\\\" content=\\\"text/html; charset=UTF-8\\\" />" + ER + "\";" + E);
                Page.Append("if(IE>-1&&IE<9){" + E);
                Page.Append("B+=\"<meta http-equiv=\\\"X-UA-Compatible\\\" content=\\\"IE=EmulateIE7\\\" />" + ER + "\";" + E);
                Page.Append("}" + E);
                Dictionary<string, string> Prefixes = new Dictionary<string, string>();
                string TransformVar = null;
                // BasicStyles fills Prefixes and TransformVar, which are later passed to Loop and
                // GetBody, so it must run before them.
                Page.Append(BasicStyles(MyMovie, Prefixes, ref TransformVar, ImageFolderName));
                Page.Append("if(IE>-1&&IE<9){" + E);
                Page.Append("B+=\"<xml:namespace ns=\\\"urn:schemas-microsoft-com:vml\\\" " + GetVariableName("Prefix") + "=\\\"v\\\" />" + ER + "\";" + E);
                Page.Append("}" + E);
                foreach (KeyValuePair<string, bool> F in Fonts)
                {
                    // Each font collected during the media pass becomes a stylesheet link to the
                    // hosted web font service, with the family name attribute-encoded.
                    Page.Append("B+=\"<link href=\\\"http://fonts.googleapis.com/css?family=" + ZalneMex.Tools.AttEncode(F.Key) + "&v1\\\" rel=\\\"stylesheet\\\" type=\\\"text/css\\\" />" + ER + "\";" + E);
                }
                foreach (KeyValuePair<string, DalraNia.Animation.ScriptFile> S in Scripts)
                {
                    if (S.Value.LinkFile == DalraNia.Animation.LinkFileTypes.External)
                    {
                        // The closing script tag is split as "<"+"/script>" because a literal
                        // closing tag inside the outer page's script block would end that block
                        // early.
                        Page.Append("B+=\"<script src=\\\"\"+MF+\"" + S.Key + ".js\\\" type=\\\"text/javascript\\\" ><\"+\"/script>" + ER + "\";" + E);
                    }
                }
                foreach (KeyValuePair<string, DalraNia.Animation.CSSFile> C in CSSFiles)
                {
                    if (C.Value.LinkFile == DalraNia.Animation.LinkFileTypes.External)
                    {
                        // External CSS is saved into the media folder when the page is built,
                        // unlike external scripts, which are saved during the first script pass.
                        ZalneMex.Tools.Save(ImageFolder + C.Key + ".css", (string)C.Value.CSS);
                        Page.Append("B+=\"<link href=\\\"\"+MF+\"" + C.Key + ".css\\\" rel=\\\"stylesheet\\\" type=\\\"text/css\\\" />" + ER + "\";" + E);
                    }
                    else if (C.Value.LinkFile == DalraNia.Animation.LinkFileTypes.Embedded)
                    {
                        Page.Append("B+=\"<style type=\\\"text/css\\\">" + ER + "\";" + E);
                        // Embedded CSS is copied into B between style tags through AddScriptToB,
                        // the same helper used for embedded scripts.
                        AddScriptToB(Page, (string)C.Value.CSS, E, ER);
                        Page.Append("B+=\"</style>" + ER + "\";" + E);
                    }
                }
                Page.Append("B+=\"<script type=\\\"text/javascript\\\">" + ER + "\";" + E);
                // FetchImagesEndLoader comes from SaveMediaFiles and is emitted first inside B's
                // script block.
                Page.Append(FetchImagesEndLoader);
                // Because && binds tighter than ||, the Basic loader always shows a bar. A Custom
                // loader shows one only when ShowLoaderBar is on and the bar is at least 1 by 1.
                bool UseLoaderBar = MyMovie.Loader.ShowLoaderBar && MyMovie.Loader.LoaderType == DalraNia.Animation.LoaderTypes.Custom
                    && MyMovie.Loader.LoaderBarSize.X >= 1 && MyMovie.Loader.LoaderBarSize.Y >= 1 || MyMovie.Loader.LoaderType == DalraNia.Animation.LoaderTypes.Basic;
                bool UseLoaderPercentage = MyMovie.Loader.ShowLoaderPercentage && MyMovie.Loader.LoaderType == DalraNia.Animation.LoaderTypes.Custom;
                bool UseLoaderText = MyMovie.Loader.ShowLoaderText && MyMovie.Loader.LoaderType == DalraNia.Animation.LoaderTypes.Custom && !string.IsNullOrEmpty(MyMovie.Loader.LoaderText);
                // The loader image is used only when it is named and also found in the movie
                // library.
                bool UseLoaderImage = MyMovie.Loader.ShowLoaderImage && MyMovie.Loader.LoaderType == DalraNia.Animation.LoaderTypes.Custom && !string.IsNullOrEmpty(MyMovie.Loader.LoaderImage) && MyMovie.Library.Contains(MyMovie.Loader.LoaderImage);

                // The loader variable declarations are emitted only when at least one loader part
                // is used; the Load function below assigns them under the same condition.
                if (UseLoaderBar || UseLoaderPercentage || UseLoaderText || UseLoaderImage)
                {
                    Page.Append("B+=\"var " + GetVariableName("Loader"));
                    if (UseLoaderBar)
                    {
                        Page.Append("," + GetVariableName("LoadeBar"));
                    }
                    if (UseLoaderPercentage)
                    {
                        Page.Append("," + GetVariableName("LoaderPercent"));
                    }
                    Page.Append(";" + ER + "\";" + E);
                }
                // Background element variables are declared when a background image exists, or
                // when an OnClick, OnMove or OnRelease script needs the background element. The
                // same test is repeated in Load, so declarations and assignments stay in step.
                if (string.IsNullOrEmpty(MyMovie.BackgroundImage))
                {
                    if (!string.IsNullOrEmpty((string)MyMovie.OnClick) || !string.IsNullOrEmpty((string)MyMovie.OnMove) || !string.IsNullOrEmpty((string)MyMovie.OnRelease))
                    {
                        Page.Append("B+=\"var " + GetVariableName("Background") + ";" + ER + "\";" + E);
                    }
                }
                else
                {
                    Page.Append("B+=\"var " + GetVariableName("Background") + "," + GetVariableName("BackgroundImage") + ";" + ER + "\";" + E);
                }
                if (HasFocus)
                {
                    Page.Append("B+=\"var CurrentFocus;" + ER + "\";" + E);
                }
                // These helpers are appended in a fixed order inside B's script block. Embedded
                // general and library scripts come after the generated functions and button code.
                Page.Append(BasicFunctions(MyMovie, TransformVar, Images, ImageFolderName, FrameMiliseconds, E, ER, (Sounds.Count > 0)));
                Page.Append(AddAudioVarObjects(Images));
                Page.Append(DynamicFunctions(MyMovie, ImageFolderName, Images, SafeImageOutputList, App, E, ER));
                Page.Append(SetImages(MyMovie, ImageFolderName, ImagesBG, ImagesFG, SafeImageOutputList, App, E, ER));
                Page.Append(AddScripts(Sounds, Images, MyMovie, ImageFolderName));
                Page.Append(MyButtons.ToString());
                AddScriptToB(Page, (string)MyMovie.General, E, ER);
                foreach (KeyValuePair<string, DalraNia.Animation.ScriptFile> S in Scripts)
                {
                    if (S.Value.LinkFile == DalraNia.Animation.LinkFileTypes.Embedded)
                    {
                        AddScriptToB(Page, (string)S.Value.Script, E, ER);
                    }
                }
                // The generated Load function gets its element references, builds the elements,
                // sets LastWidth and LastHeight to -1 and calls OnResize before any media loading
                // or timers start.
                Page.Append("B+=\"function " + GetFunctionName("Load") + "(){" + ER + "\";" + E);
                if (UseLoaderBar || UseLoaderPercentage || UseLoaderText || UseLoaderImage)
                {
                    Page.Append("B+=\"" + GetVariableName("Loader") + "=" + GetFunctionName("GetElement") + "(\\\"L\\\");");
                    if (UseLoaderBar)
                    {
                        Page.Append(GetVariableName("LoaderBar") + "=" + GetFunctionName("GetElement") + "(\\\"LB\\\");");
                    }
                    if (UseLoaderPercentage)
                    {
                        Page.Append(GetVariableName("LoaderPercent") + "=" + GetFunctionName("GetElement") + "(\\\"LP\\\");");
                    }
                    Page.Append(ER + "\";" + E);
                }
                if (string.IsNullOrEmpty(MyMovie.BackgroundImage))
                {
                    if (!string.IsNullOrEmpty((string)MyMovie.OnClick) || !string.IsNullOrEmpty((string)MyMovie.OnMove) || !string.IsNullOrEmpty((string)MyMovie.OnRelease))
                    {
                        Page.Append("B+=\"" + GetVariableName("Background") + "=" + GetFunctionName("GetElement") + "(\\\"Background\\\");" + ER + "\";" + E);
                    }
                }
                else
                {
                    Page.Append("B+=\"" + GetVariableName("Background") + "=" + GetFunctionName("GetElement") + "(\\\"Background\\\");" + ER + "\";" + E);
                    Page.Append("B+=\"" + GetVariableName("BackgroundImage") + "=" + GetFunctionName("GetElement") + "(\\\"BackgroundI\\\");" + ER + "\";" + E);
                }
                Page.Append("B+=\"" + GetElements(MyMovie, null) + ER + "\";" + E);
                Page.Append(AddAudioObjects(Images));
                Page.Append("B+=\"" + GetVariableName("LastWidth") + "=-1;" + GetVariableName("LastHeight") + "=-1;" + GetFunctionName("OnResize") + "();" + ER + "\";" + E);
                // For a movie with a loader, the C# code writes a plain "if(ShowLoader)" into
                // CreateMovie. That choice is made when CreateMovie runs: true starts LoaderLoop
                // after 100 ms, false falls through to the immediate start below, and the brace is
                // closed after the Loop timer.
                if (MyMovie.Loader.LoaderType != LoaderTypes.None)
                {
                    Page.Append("if(ShowLoader){" + E);
                    Page.Append("B+=\"" + GetVariableName("Timer") + "=window.setTimeout(\\\"" + GetFunctionName("LoaderLoop") + "();\\\",100);" + ER + "\";" + E);
                    Page.Append("}else{" + E);
                }
                else if (Images.Count > 0)
                {
                    // With no loader, sounds are queued directly. A null Images value gives
                    // LoadSound a timeout of one twentieth of the sound item's ValueLength, capped
                    // at 10000: ValueLength 60000 gives 3000 and 400000 gives 10000. A non-empty
                    // value is passed with 10000. Empty values and names missing from the library
                    // are skipped.
                    foreach (KeyValuePair<string, string> S in Images)
                    {
                        if (MyMovie.Library.Contains(S.Key))
                        {
                            if (S.Value == null)
                            {
                                Page.Append("B+=\"" + GetFunctionName("LoadSound") + "(\\\"" + S.Key + "\\\",null," + Math.Min(10000, ((SoundItem)MyMovie.Library[S.Key]).ValueLength / 20) + ");" + ER + "\";" + E);
                            }
                            else if (S.Value != "")
                            {
                                Page.Append("B+=\"" + GetFunctionName("LoadSound") + "(\\\"" + S.Key + "\\\",\\\"" + S.Value + "\\\",10000);" + ER + "\";" + E);
                            }
                        }
                    }
                }
                // The start sequence is SetImages, recording the start time in LTime, running the
                // OnStart script and then scheduling Loop after 5 ms.
                Page.Append("B+=\"" + GetFunctionName("SetImages") + "();" + ER + "\";" + E);
                Page.Append("B+=\"" + GetVariableName("LTime") + "=new Date();" + ER + "\";" + E);
                if (!string.IsNullOrEmpty((string)MyMovie.OnStart))
                {
                    AddScriptToB(Page, (string)MyMovie.OnStart, E, ER);
                }
                Page.Append("B+=\"" + GetVariableName("Timer") + "=window.setTimeout(\\\"" + GetFunctionName("Loop") + "();\\\",5);" + ER + "\";" + E);
                if (MyMovie.Loader.LoaderType != LoaderTypes.None)
                {
                    Page.Append("}" + E);
                }
                Page.Append("B+=\"}" + ER + "\";" + E);
                // The remaining generated functions go after Load and before the inner script and
                // head are closed.
                Page.Append(ShowHideSprite(MyMovie, E, ER, Name, ImageFolderName));
                Page.Append(LoaderLoop(MyMovie, Name, ImageFolderName, App, E, ER, SafeImageOutputList, Images, ImagesBG));
                Page.Append(Resized(MyMovie, FrameMiliseconds, E, ER));
                Page.Append(Loop(MyMovie, Prefixes, E, ER, (Sounds.Count > 0), FrameMiliseconds));
                Page.Append("B+=\"<\"+\"/script>" + ER + "\";" + E);
                Page.Append("B+=\"</\"+\"head>" + ER + "\";" + E);
                // GetBody supplies the inner document's body.
                Page.Append(GetBody(MyMovie, Prefixes, ImagesBG, ImagesFG, Images, SafeImageOutputList, Name, ImageFolderName, App, E, ER));
                // Horizontal and vertical document scaling get an iframe with automatic scrolling;
                // every other scale mode disables scrolling. A transparent background adds a
                // transparent style and allowtransparency.
                switch (MyMovie.Scale)
                {
                    case DalraNia.Animation.MovieScale.HorizontalDocument:
                    case DalraNia.Animation.MovieScale.VerticalDocument:
                        if (MyMovie.TransparentBackground)
                        {
                            Page.Append("document.body.innerHTML = \"<iframe id=\\\"Movie\\\" style=\\\"width:100%;height:100%;background-color:transparent;\\\" scrolling=\\\"auto\\\" frameborder=\\\"0\\\" allowtransparency=\\\"true\\\"" + AllowFullscreen + "></iframe>\";" + E);
                        }
                        else
                        {
                            Page.Append("document.body.innerHTML = \"<iframe id=\\\"Movie\\\" style=\\\"width:100%;height:100%;\\\" scrolling=\\\"auto\\\" frameborder=\\\"0\\\"" + AllowFullscreen + "></iframe>\";" + E);
                        }
                        break;
                    default:
                        if (MyMovie.TransparentBackground)
                        {
                            Page.Append("document.body.innerHTML = \"<iframe id=\\\"Movie\\\" style=\\\"width:100%;height:100%;background-color:transparent;\\\" scrolling=\\\"no\\\" frameborder=\\\"0\\\" allowtransparency=\\\"true\\\"" + AllowFullscreen + "></iframe>\";" + E);
                        }
                        else
                        {
                            Page.Append("document.body.innerHTML = \"<iframe id=\\\"Movie\\\" style=\\\"width:100%;height:100%;\\\" scrolling=\\\"no\\\" frameborder=\\\"0\\\"" + AllowFullscreen + "></iframe>\";" + E);
                        }
                        break;
                }
                // The new iframe is the body's only child at this point, so firstChild is the
                // iframe. Its document is opened, B is written into it and the document is closed.
                Page.Append("var IFrame = document.body.firstChild;" + E);
                Page.Append("var Doc = IFrame.contentDocument || IFrame.contentWindow.document;" + E);
                Page.Append("Doc.open();" + E);
                Page.Append("Doc.write(B);" + E);
                Page.Append("Doc.close();" + E);
                // Only when the page is the top window, orientation changes resize the iframe to
                // the window's inner size.
                Page.Append("if(window==window.top){window.onorientationchange=function(){document.getElementById(\"Movie\").style.cssText=\"width:\"+window.innerWidth+\"px;height:\"+window.innerHeight+\"px;\";}}" + E);
                Page.Append("}" + E);
                Page.Append("</script>" + E);
                Page.Append("</head>" + E);
                // The outer body starts the movie on load and, when it is the top window, resizes
                // the iframe on resize, using documentElement client sizes where innerWidth and
                // innerHeight are missing.
                Page.Append("<body onload=\"" + GetFunctionName("CreateMovie") + "(true);\" style=\"width:100%;height:100%;background-color:" + BackgroundColor + ";\" onresize=\"if(window==window.top){document.getElementById('Movie').style.cssText='width:'+(window.innerWidth||document.documentElement.clientWidth)+'px;height:'+(window.innerHeight||document.documentElement.clientHeight)+'px;';}\">" + E);
                Page.Append("<div id=\"Frame\"></div>" + E);
                if (!string.IsNullOrEmpty((string)MyMovie.NoScript))
                {
                    Page.Append("<noscript>" + E);
                    // The NoScript text is appended as raw markup without encoding.
                    Page.Append((string)MyMovie.NoScript);
                    Page.Append("</noscript>" + E);
                }
                if (!string.IsNullOrEmpty(MyMovie.GoogleAnalytics))
                {
                    // When an analytics account ID is set, it is placed into the standard
                    // asynchronous page-tracking snippet, which loads its script over the same
                    // protocol as the page.
                    Page.Append("<script type=\"text/javascript\">" + E);
                    Page.Append("var _gaq = _gaq || [];" + E);
                    Page.Append("_gaq.push(['_setAccount', '" + MyMovie.GoogleAnalytics + "']);" + E);
                    Page.Append("_gaq.push(['_trackPageview']);" + E);
                    Page.Append("(function() {" + E);
                    Page.Append("var ga = document.createElement('script'); ga.type = 'text/javascript'; ga.async = true;" + E);
                    Page.Append("ga.src = ('https:' == document.location.protocol ? 'https://ssl' : 'http://www') + '.google-analytics.com/ga.js';" + E);
                    Page.Append("var s = document.getElementsByTagName('script')[0]; s.parentNode.insertBefore(ga, s);" + E);
                    Page.Append("})();" + E);
                    Page.Append("</script>" + E);
                }
                Page.Append("</body>" + E);
                Page.Append("</html>" + E);
                // The page is written only after all generation succeeds, so an exception anywhere
                // above leaves no new page file.
                ZalneMex.Tools.Save(Folder + Name + ".html", Page.ToString());
            }
            catch (System.Exception Exc)
            {
                // The full exception is tracked with the platform code before the user sees a
                // shorter message naming the intended page path.
                ZalneMex.Tools.Track("Temp Exception " + ZalneMex.Tools.PlatformCode + " HTML Export " + Exc.ToString());
                ZalneMex.Forms.MessageForm.Show(NewParent, Lang.Get("ErrorExport") + "\r\n\r\n" + Folder + Name + ".html\r\n\r\n" + Exc.Message, Lang.Get("Export"), "Export", ZalneMex.Render.MessageBoxButtons.OK);
                return false;
            }
            return true;
        }
    }
}
