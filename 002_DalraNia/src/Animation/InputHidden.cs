/*
 * Represents a hidden input as a library item that holds a text value and an optional folder,
 * created from a string, an XML node or another instance. It reports fixed capabilities to the
 * editor, writes itself back to XML and draws a small preview box with a script id beside it.
 * Writes through either Content or Value store the same text and raise a change named "Value".
 */
using System;
using System.Text;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using System.Drawing;
using ZalneMex.Render;
using ZalneMex.Utilities;
using System.Xml;

namespace DalraNia.Animation {
    internal class InputHidden : ILibraryItem, IEditableObject {
        string MyText;
        string MyFolder;

        /// <summary>
        /// Each instance starts with its own default font; nothing here loads a font from XML.
        /// </summary>
        WebFont MyFont = new WebFont ("", FontBase.InputBlue);

        public InputHidden (string NewText)
        {
            MyText = NewText;

        }
        /// <summary>
        /// The text comes from the node's inner text, and the folder stays null when the node has
        /// no "folder" attribute.
        /// </summary>
        public InputHidden (XmlNode N)
        {
            MyText = N.InnerText;
            if (N.Attributes ["folder"] != null)
                MyFolder = N.Attributes ["folder"].Value;
        }
        /// <summary>
        /// Used by Duplicate, this copies only the text and folder, so the copy gets a fresh
        /// default font rather than the source's Font.
        /// </summary>
        public InputHidden (InputHidden NewInputHidden)
        {
            MyText = NewInputHidden.Content;
            MyFolder = NewInputHidden.Folder;
        }

        #region ILibraryItem Members
        public double GetEditorImageRatio ()
        {
            return 1;
        }
        public bool HasScriptId {
            get { return true; }
        }
        public bool HasVerticalText {
            get { return false; }
        }
        public bool HasWebPage {
            get { return false; }
        }
        public bool HasOuterBorder {
            get { return false; }
        }
        public int RotateDivision {
            get { return 360; }
        }
        public bool AllowInTimeline {
            get { return false; }
        }
        public bool AllowReload {
            get { return false; }
        }
        public bool AllowRename {
            get { return true; }
        }
        public bool AllowSave {
            get { return false; }
        }
        public bool AllowInMovie {
            get { return true; }
        }
        public bool AllowConvertToImage {
            get { return false; }
        }
        public bool ContainsImages {
            get { return false; }
        }
        public bool ContainsImage (string Image)
        {
            return false;
        }
        public bool AllowFlip {
            get { return true; }
        }
        public bool AllowSkew {
            get { return false; }
        }
        public string Folder {
            get { return MyFolder; }
            set { MyFolder = value; }
        }
        public WebFont Font {
            get { return MyFont; }
            set { MyFont = value; }
        }
        public Size DefaultSize {
            get { return new Size (200, 50); }
        }
        public LibraryItemTypes Type {
            get { return LibraryItemTypes.InputHidden; }
        }

        public ILibraryItem Duplicate ()
        {
            return new InputHidden (this);
        }
        #endregion
        #region IEditableObject Members
        [Editable]
        public string Content {
            get { return MyText; }
            // Raises the change under "Value" rather than "Content", so listeners see the same
            // property name whichever setter was used.
            set
            {
                MyText = value;
                GlobalChange.ChangeValue (this, "Value");
            }
        }
        #endregion
        #region ILibraryHandler Members
        public object Value {
            get { return MyText; }
            set
            {
                // A non-string value makes the cast throw before anything is stored or announced,
                // while null passes and clears the text.
                MyText = (string)value;
                GlobalChange.ChangeValue (this, "Value");
            }
        }

        public void Dispose ()
        {
        }
        public RenderImage GetEditorImage ()
        {
            return ImageManager.Get ("InputHidden");
        }
        public LangText GetEditorName ()
        {
            return new LangText ("~InputHidden");
        }
        /// <summary>
        /// For Name "a", no folder and text "x" this returns a tab-indented &lt;InputHidden
        /// name="a" &gt;x&lt;/InputHidden&gt; followed by CRLF; the XML constructor reads the same
        /// shape back.
        /// </summary>
        public string ToXml (string Name)
        {
            StringBuilder xml = new StringBuilder ();
            xml.Append ("\t\t<InputHidden name=\"" + Tools.AttEncode (Name) + "\"");
            // The attribute is left out when the folder is null or empty, which the XML
            // constructor then reads back as null.
            if (!string.IsNullOrEmpty (MyFolder))
                xml.Append (" folder=\"" + Tools.AttEncode (MyFolder) + "\"");
            xml.Append (" >" + Tools.XmlEncode (MyText) + "</InputHidden>\r\n");
            return xml.ToString ();
        }
        public string SortName {
            get {
                return null;
            }
        }

        /// <summary>
        /// With Box (0,0,100,20) the input square is (1,1,18,18), its shadow (3,3,18,18), and the
        /// script id area is (24,0,76,20).
        /// </summary>
        public void RenderPreview (RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
        {
            Canvas.FillRectangle (ArtColors.ShadowBrush, new Rectangle (Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));

            Rectangle BoxLeft = new Rectangle (Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);

            string S = "H";
            Canvas.FillRectangle (ArtColors.InputBrush, BoxLeft);
            Canvas.DrawRectangle (ArtColors.InputEdgePen, BoxLeft);
            // The clip to Box is saved and restored so it applies only to the letter and does not
            // carry over into DrawScriptId.
            Canvas.SaveState ();
            Canvas.ClipRectangle (Box, GraphicsClipTypes.Replace);
            MyFont.Render (Canvas, S, ArtColors.InputTextBrush,
                 BoxLeft, 1, true, false, true, ArtColors.CurrentGUI.GetAdjustBrush (0), -1, -1);
            Canvas.RestoreState ();

            Art.DrawScriptId (Canvas, Name, ScriptId, Art.TextHeight, TextBrush,
                new Rectangle (Box.Left + Box.Height + 4, Box.Top,
                     Box.Width - 4 - Box.Height, Box.Height));
        }

        #endregion
    }
}
