/*
 * Builds, as one string, the exporter's output lines that define two script functions for the
 * page: one that sizes and places the movie's background image, and one run on resize that lays
 * out the page and shows the current scene. Each generated line has the form B+="…"; followed by
 * E, with ER placed inside the quotes. The text is therefore itself code that appends script to B,
 * so quotes inside it need two levels of escaping. Script identifiers come from GetFunctionName
 * and GetVariableName. The background function is emitted and called only when the movie names a
 * background image, so the call never refers to a function that was not defined.
 */
using System;
using System.Text;
using System.Windows.Forms;
// ReSharper disable UnusedParameter.Local

// ReSharper disable once CheckNamespace
namespace DalraNia.Exporters
{
    /// <summary>
    /// This class generates its output by having the content in double-quotes followed by appropriate statement termination and line-feeds.
    /// </summary>
    internal partial class HTMLExporter
    {
        /// <summary>
        /// Returns the generated text and does not change MyMovie. Rate matters only when it equals
        /// -1, which makes the generated loop pick a frame rate from the screen width. E is
        /// appended after every emitted statement and ER inside every quoted fragment, so the
        /// caller chooses the line endings of both levels. Image width and height are written into
        /// the script as fixed numbers at export time, while page width and height stay variable
        /// references that are evaluated when the script runs.
        /// </summary>
        private static string Resized(Animation.Movie MyMovie, int Rate, string E, string ER)
        {
            // Collects the emitted statements in order; the order matters because later fragments
            // close function bodies that earlier fragments opened.
            StringBuilder ReturnValue = new StringBuilder();
            // A null or empty BackgroundImage skips the whole background function; the same test
            // guards the call inside the loop function below, so definition and call stay paired.
            if (!string.IsNullOrEmpty(MyMovie.BackgroundImage))
            {
                // Opens the background function. The matching closing brace is emitted after the
                // switch even when the library lookup or the image is null, so the function then
                // has an empty body but is still well formed.
                ReturnValue.Append("B+=\"function " + GetFunctionName("ResizedBackground") + "(){" + ER + "\";" + E);
                // Looks the image up by name in the movie library; a null result skips all sizing
                // statements and leaves only the braces.
                Animation.ILibraryItem Item = MyMovie.Library[MyMovie.BackgroundImage];
                if (Item != null)
                {
                    // This is a cast rather than as: a library value of another type throws
                    // InvalidCastException here, while a null value passes the cast and is caught
                    // by the next test.
                    ZalneMex.Render.RenderImage Image = (ZalneMex.Render.RenderImage)Item.Value;
                    if (Image != null)
                    {
                        // For every mode except ActualSize, ActualTopLeft and PreserveAspectCrop,
                        // the inline style is first replaced wholesale with display:block.
                        // Assigning cssText also clears any left, top, width or height left from
                        // an earlier call, so the modes below that set only some of these start
                        // clean. The three excluded modes instead set display and full-page size
                        // explicitly in their own case.
                        if ((MyMovie.BackgroundImageScale != ZalneMex.Utilities.BackImageScale.ActualSize)
                            && (MyMovie.BackgroundImageScale != ZalneMex.Utilities.BackImageScale.ActualTopLeft)
                            && (MyMovie.BackgroundImageScale != ZalneMex.Utilities.BackImageScale.PreserveAspectCrop))
                        {
                            // The C# text \\\" becomes \" in the emitted line, which in turn
                            // yields a plain quote in the final script, so the cssText value stays
                            // inside its own string.
                            ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.cssText=\\\"display:block;\\\";" + ER + "\";" + E);
                        }
                        // Each case writes the left, top, width and height assignments for one
                        // scale mode; a mode not listed emits nothing beyond the display reset. An
                        // offset of the form (page - size)/2 centres the image on that axis, while
                        // page - size without halving pushes it to the far edge.
                        switch (MyMovie.BackgroundImageScale)
                        {
                            // Natural size, centred on both axes: with PageWidth 800 and an image
                            // 600 wide, left becomes (800-600)/2 = 100px; an image larger than the
                            // page gives a negative offset.
                            case ZalneMex.Utilities.BackImageScale.ActualCentered:
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth")
                                    + "-" + Image.Width
                                    + ")/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight")
                                    + "-" + Image.Height
                                    + ")/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Cover scaling: Math.max picks the larger ratio, so the image fills
                            // both dimensions and overflows one of them. Example with page 800x600
                            // and image 400x400: BIZoom = max(2, 1.5) = 2, size 800x800, left
                            // (800-800)/2 = 0 and top (600-800)/2 = -100px, so the overflow is
                            // split evenly above and below.
                            case ZalneMex.Utilities.BackImageScale.ActualScaled:
                                // BIZoom is declared with var inside the generated function; only
                                // one case runs per export, so only one declaration ever reaches
                                // the script.
                                ReturnValue.Append("B+=\"var BIZoom=Math.max(" + GetVariableName("PageWidth")
                                    + " / " + Image.Width
                                    + ", " + GetVariableName("PageHeight")
                                    + " / " + Image.Height
                                    + ");" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth")
                                    + "-(BIZoom*" + Image.Width + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight")
                                    + "-(BIZoom*" + Image.Height + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + Image.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + Image.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Fit scaling with Math.min keeps the whole image visible. With page
                            // 800x600 and image 400x400, BIZoom = min(2, 1.5) = 1.5, size 600x600,
                            // left (800-600)/2 = 100px and top 0.
                            case ZalneMex.Utilities.BackImageScale.PreserveAspectFit:
                                ReturnValue.Append("B+=\"var BIZoom=Math.min(" + GetVariableName("PageWidth")
                                    + " / " + Image.Width
                                    + ", " + GetVariableName("PageHeight")
                                    + " / " + Image.Height
                                    + ");" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth")
                                    + "-(BIZoom*" + Image.Width + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight")
                                    + "-(BIZoom*" + Image.Height + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + Image.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + Image.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Stretches to the page size on both axes without keeping the aspect
                            // ratio, so no zoom factor is computed.
                            case ZalneMex.Utilities.BackImageScale.StretchFill:
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=" + GetVariableName("PageWidth") + "+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=" + GetVariableName("PageHeight") + "+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // These three modes share one body that sets display through the
                            // DisplayBlock variable and sizes the image to the full page. They
                            // skipped the cssText reset above, so other inline styles already on
                            // the element are left in place.
                            case ZalneMex.Utilities.BackImageScale.ActualSize:
                            case ZalneMex.Utilities.BackImageScale.ActualTopLeft:
                            case ZalneMex.Utilities.BackImageScale.PreserveAspectCrop:
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.display=" + GetVariableName("DisplayBlock") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=" + GetVariableName("PageWidth") + "+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=" + GetVariableName("PageHeight") + "+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Only left is set, centring horizontally at natural size; top stays
                            // cleared by the reset.
                            case ZalneMex.Utilities.BackImageScale.AlignBottom:
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth")
                                    + "-" + Image.Width
                                    + ")/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // left = page width - image width puts the image's right edge on the
                            // page's right edge: page 800 and image 600 give left 200px.
                            case ZalneMex.Utilities.BackImageScale.AlignLeft:
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth")
                                    + "-" + Image.Width
                                    + "))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // The horizontal offset is the full difference while the vertical one
                            // is halved: page 800x600 and image 600x400 give left 200px and top
                            // 100px.
                            case ZalneMex.Utilities.BackImageScale.AlignBottomLeft:
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth")
                                    + "-" + Image.Width
                                    + "))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight")
                                    + "-" + Image.Height
                                    + ")/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Both offsets are full differences, putting the image against the
                            // right and bottom edges: page 800x600 and image 600x400 give left
                            // 200px and top 200px.
                            case ZalneMex.Utilities.BackImageScale.AlignBottomRight:
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth")
                                    + "-" + Image.Width
                                    + "))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight")
                                    + "-" + Image.Height
                                    + "))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Halved horizontal and full vertical difference: page 800x600 and
                            // image 600x400 give left 100px and top 200px.
                            case ZalneMex.Utilities.BackImageScale.AlignCenter:
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth")
                                    + "-" + Image.Width
                                    + ")/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight")
                                    + "-" + Image.Height
                                    + "))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Sets only top, as the full height difference; left stays cleared.
                            case ZalneMex.Utilities.BackImageScale.AlignTop:
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight")
                                    + "-" + Image.Height
                                    + "))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Sets only top, halved, so the image is centred vertically and left
                            // stays cleared.
                            case ZalneMex.Utilities.BackImageScale.ActualFloat:
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight")
                                    + "-" + Image.Height
                                    + ")/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Fit factor from Math.min, then only width and height are set; no
                            // offsets are written, so the scaled image keeps the position left by
                            // the reset.
                            case ZalneMex.Utilities.BackImageScale.PreserveAspectWidest:
                                ReturnValue.Append("B+=\"var BIZoom=Math.min(" + GetVariableName("PageWidth")
                                    + " / " + Image.Width
                                    + ", " + GetVariableName("PageHeight")
                                    + " / " + Image.Height
                                    + ");" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + Image.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + Image.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Fit factor with horizontal centring only: page 800x600 and image
                            // 400x400 give BIZoom 1.5 and left (800-600)/2 = 100px.
                            case ZalneMex.Utilities.BackImageScale.PreserveAspectCentered:
                                ReturnValue.Append("B+=\"var BIZoom=Math.min(" + GetVariableName("PageWidth")
                                    + " / " + Image.Width
                                    + ", " + GetVariableName("PageHeight")
                                    + " / " + Image.Height
                                    + ");" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth")
                                    + "-(BIZoom*" + Image.Width + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + Image.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + Image.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Fit factor with left as the full, unhalved difference: page 800x600
                            // and image 400x400 give a 600px-wide image at left 200px.
                            case ZalneMex.Utilities.BackImageScale.PreserveAspectTall:
                                ReturnValue.Append("B+=\"var BIZoom=Math.min(" + GetVariableName("PageWidth")
                                    + " / " + Image.Width
                                    + ", " + GetVariableName("PageHeight")
                                    + " / " + Image.Height
                                    + ");" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth")
                                    + "-(BIZoom*" + Image.Width + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + Image.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + Image.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Fit factor with a full horizontal and a halved vertical difference,
                            // so the scaled image sits against the right edge and is centred
                            // vertically.
                            case ZalneMex.Utilities.BackImageScale.PreserveAspectTallCentered:
                                ReturnValue.Append("B+=\"var BIZoom=Math.min(" + GetVariableName("PageWidth")
                                    + " / " + Image.Width
                                    + ", " + GetVariableName("PageHeight")
                                    + " / " + Image.Height
                                    + ");" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth")
                                    + "-(BIZoom*" + Image.Width + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight")
                                    + "-(BIZoom*" + Image.Height + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + Image.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + Image.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Fit factor with both offsets as full differences, placing the scaled
                            // image against the right and bottom edges.
                            case ZalneMex.Utilities.BackImageScale.PreserveAspectWide:
                                ReturnValue.Append("B+=\"var BIZoom=Math.min(" + GetVariableName("PageWidth")
                                    + " / " + Image.Width
                                    + ", " + GetVariableName("PageHeight")
                                    + " / " + Image.Height
                                    + ");" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth")
                                    + "-(BIZoom*" + Image.Width + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight")
                                    + "-(BIZoom*" + Image.Height + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + Image.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + Image.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Fit factor with left halved and top full, so the scaled image is
                            // centred horizontally against the bottom edge. Page 800x600 and image
                            // 400x200 give BIZoom = min(2, 3) = 2, size 800x400, left 0 and top
                            // 200px.
                            case ZalneMex.Utilities.BackImageScale.PreserveAspectWideBottomCentered:
                                ReturnValue.Append("B+=\"var BIZoom=Math.min(" + GetVariableName("PageWidth")
                                    + " / " + Image.Width
                                    + ", " + GetVariableName("PageHeight")
                                    + " / " + Image.Height
                                    + ");" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth")
                                    + "-(BIZoom*" + Image.Width + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight")
                                    + "-(BIZoom*" + Image.Height + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + Image.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + Image.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Fit factor with only top set, as the full vertical difference; left
                            // stays cleared.
                            case ZalneMex.Utilities.BackImageScale.PreserveAspectWideBottom:
                                ReturnValue.Append("B+=\"var BIZoom=Math.min(" + GetVariableName("PageWidth")
                                    + " / " + Image.Width
                                    + ", " + GetVariableName("PageHeight")
                                    + " / " + Image.Height
                                    + ");" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight")
                                    + "-(BIZoom*" + Image.Height + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + Image.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + Image.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Fit factor with only top set, halved, which centres the scaled image
                            // vertically.
                            case ZalneMex.Utilities.BackImageScale.PreserveAspectWideCentered:
                                ReturnValue.Append("B+=\"var BIZoom=Math.min(" + GetVariableName("PageWidth")
                                    + " / " + Image.Width
                                    + ", " + GetVariableName("PageHeight")
                                    + " / " + Image.Height
                                    + ");" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight")
                                    + "-(BIZoom*" + Image.Height + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + Image.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + Image.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Cover factor from Math.max with size only; no offsets are written,
                            // so any overflow extends right and down from the cleared position.
                            case ZalneMex.Utilities.BackImageScale.PreserveAspectCenter:
                                ReturnValue.Append("B+=\"var BIZoom=Math.max(" + GetVariableName("PageWidth")
                                    + " / " + Image.Width
                                    + ", " + GetVariableName("PageHeight")
                                    + " / " + Image.Height
                                    + ");" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + Image.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + Image.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Cover factor with only left centred; top stays cleared, so vertical
                            // overflow runs off the bottom.
                            case ZalneMex.Utilities.BackImageScale.PreserveAspectTopCenter:
                                ReturnValue.Append("B+=\"var BIZoom=Math.max(" + GetVariableName("PageWidth")
                                    + " / " + Image.Width
                                    + ", " + GetVariableName("PageHeight")
                                    + " / " + Image.Height
                                    + ");" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth")
                                    + "-(BIZoom*" + Image.Width + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + Image.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + Image.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Cover factor with left as the full difference, which is zero or
                            // negative because the covering width is at least the page width, so
                            // overflow leaves on the left. Page 800x600 and image 400x100 give
                            // BIZoom = max(2, 6) = 6, size 2400x600 and left 800-2400 = -1600px.
                            case ZalneMex.Utilities.BackImageScale.PreserveAspectCenterRight:
                                ReturnValue.Append("B+=\"var BIZoom=Math.max(" + GetVariableName("PageWidth")
                                    + " / " + Image.Width
                                    + ", " + GetVariableName("PageHeight")
                                    + " / " + Image.Height
                                    + ");" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth")
                                    + "-(BIZoom*" + Image.Width + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + Image.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + Image.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Cover factor with a full horizontal and a halved vertical
                            // difference, so horizontal overflow leaves on the left and vertical
                            // overflow is split evenly.
                            case ZalneMex.Utilities.BackImageScale.PreserveAspectCenterTopRight:
                                ReturnValue.Append("B+=\"var BIZoom=Math.max(" + GetVariableName("PageWidth")
                                    + " / " + Image.Width
                                    + ", " + GetVariableName("PageHeight")
                                    + " / " + Image.Height
                                    + ");" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth")
                                    + "-(BIZoom*" + Image.Width + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight")
                                    + "-(BIZoom*" + Image.Height + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + Image.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + Image.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Cover factor with both offsets as full differences, so overflow on
                            // either axis goes off the left and top.
                            case ZalneMex.Utilities.BackImageScale.PreserveAspectCenterTopCenter:
                                ReturnValue.Append("B+=\"var BIZoom=Math.max(" + GetVariableName("PageWidth")
                                    + " / " + Image.Width
                                    + ", " + GetVariableName("PageHeight")
                                    + " / " + Image.Height
                                    + ");" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth")
                                    + "-(BIZoom*" + Image.Width + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight")
                                    + "-(BIZoom*" + Image.Height + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + Image.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + Image.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Cover factor with left halved and top full, anchoring the image to
                            // the bottom edge with horizontal overflow split evenly.
                            case ZalneMex.Utilities.BackImageScale.PreserveAspectBottomCenter:
                                ReturnValue.Append("B+=\"var BIZoom=Math.max(" + GetVariableName("PageWidth")
                                    + " / " + Image.Width
                                    + ", " + GetVariableName("PageHeight")
                                    + " / " + Image.Height
                                    + ");" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.left=((" + GetVariableName("PageWidth")
                                    + "-(BIZoom*" + Image.Width + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight")
                                    + "-(BIZoom*" + Image.Height + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + Image.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + Image.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Cover factor with only top set, as the full difference, anchoring
                            // the image to the bottom while left stays cleared.
                            case ZalneMex.Utilities.BackImageScale.PreserveAspectBottom:
                                ReturnValue.Append("B+=\"var BIZoom=Math.max(" + GetVariableName("PageWidth")
                                    + " / " + Image.Width
                                    + ", " + GetVariableName("PageHeight")
                                    + " / " + Image.Height
                                    + ");" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight")
                                    + "-(BIZoom*" + Image.Height + ")))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + Image.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + Image.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                            // Cover factor with only top set, halved, which splits vertical
                            // overflow while left stays cleared.
                            case ZalneMex.Utilities.BackImageScale.PreserveAspectCenterLeft:
                                ReturnValue.Append("B+=\"var BIZoom=Math.max(" + GetVariableName("PageWidth")
                                    + " / " + Image.Width
                                    + ", " + GetVariableName("PageHeight")
                                    + " / " + Image.Height
                                    + ");" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.top=((" + GetVariableName("PageHeight")
                                    + "-(BIZoom*" + Image.Height + "))/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.width=(BIZoom*" + Image.Width + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                ReturnValue.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.height=(BIZoom*" + Image.Height + ")+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                break;
                        }
                    }
                }
                // Closes the background function. It sits outside the null checks, so the brace is
                // emitted whenever the opening line was.
                ReturnValue.Append("B+=\"}" + ER + "\";" + E);
            }
            // Opens the loop function, which is emitted for every movie whether or not it has a
            // background.
            ReturnValue.Append("B+=\"function " + GetFunctionName("ResizedLoop") + "(){" + ER + "\";" + E);
            // Calls the background function only under the same condition that defined it.
            if (!string.IsNullOrEmpty(MyMovie.BackgroundImage))
            {
                ReturnValue.Append("B+=\"" + GetFunctionName("ResizedBackground") + "();" + ER + "\";" + E);
            }
            // The background layer is restyled when there is an image or when any of OnClick,
            // OnMove or OnRelease is set; when none is set, its style is not touched here.
            if ((!string.IsNullOrEmpty(MyMovie.BackgroundImage))
                || (!string.IsNullOrEmpty(MyMovie.OnClick))
                || (!string.IsNullOrEmpty(MyMovie.OnMove))
                || (!string.IsNullOrEmpty(MyMovie.OnRelease)))
            {
                // Unlike the image reset, this style string gets the page size joined in at run
                // time. The escaped quotes end the literal, +PageWidth+ adds the current value,
                // and the literal resumes with px. For a page of 800x600 this yields
                // left:0px;top:0px;width:800px;height:600px;display:block;overflow:hidden;.
                ReturnValue.Append("B+=\"" + GetVariableName("Background") +
                       ".style.cssText=\\\"left:0px;top:0px;width:\\\"+"
                         + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
            }
            // Re-shows the current scene after layout. The second argument is the Clip value's
            // text in lower case; for a Boolean Clip, ToString gives True or False, and
            // lowercasing yields the script literals true or false.
            ReturnValue.Append("B+=\"" + GetFunctionName("ShowScene") + "("
                + GetVariableName("CurrentScene") + ","
                + ZalneMex.Tools.StringToLower(MyMovie.Clip.ToString())
                + ");" + ER + "\";" + E);
            // Only -1 triggers the width-based rate; for any other Rate the generated loop does
            // not assign FrameRate.
            if (Rate == -1)
            {
                // The tests run from widest to narrowest with strict greater-than. A 1280-pixel
                // screen gets 1, an 800-pixel screen 40 and a 500-pixel screen 60. A screen
                // exactly 1024 wide fails the first test and gets 40, and one exactly 400 wide
                // falls through to 80.
                ReturnValue.Append("B+=\"if(screen.width>1024){"
                    + GetVariableName("FrameRate") + "=1;"
                    + "}else if(screen.width>600){"
                    + GetVariableName("FrameRate") + "=40;"
                    + "}else if(screen.width>400){"
                    + GetVariableName("FrameRate") + "=60;"
                    + "}else{"
                    + GetVariableName("FrameRate") + "=80;}" + ER + "\";" + E);
            }
            // Clears the Resized flag as the last step, after the layout and scene-display
            // statements have been emitted.
            ReturnValue.Append("B+=\"" + GetVariableName("Resized") + "=false;" + ER + "\";" + E);
            // Closes the loop function. The returned text holds both function definitions when a
            // background image is named, and otherwise only the loop function.
            ReturnValue.Append("B+=\"}" + ER + "\";" + E);
            return ReturnValue.ToString();
        }
    }
}
