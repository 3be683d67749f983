/*
 * One entry of an option list, holding display text, an id and a selected flag, loadable from a
 * Value XML element. Each setter reports the changed property name to GlobalChange after storing
 * the value. The editor hooks return no image, an empty name and a zero ratio, leaving
 * RenderPreview to draw the name and script id.
 */
namespace ZalneMex.CustomValues
{
    using ZalneMex;
    using ZalneMex.Controls;
    using ZalneMex.Languages;
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System;
    using System.Drawing;
    using System.Xml;

    public class OptionListItem : IEditableObject
    {
        private string MyOptionText;
        private bool MyOptionSelected;
        private string MyOptionId = "";

        public OptionListItem(string NewText, string NewId)
        {
            this.MyOptionText = NewText;
            this.MyOptionId = NewId;
        }

        /// <summary>
        /// The id attribute is required: when it is absent, the indexer returns null and reading
        /// Value throws. selected is optional and is parsed with Convert.ToBoolean, which accepts
        /// true or false in any letter case and throws FormatException on other text.
        /// </summary>
        public OptionListItem(XmlNode N)
        {
            this.MyOptionText = N.InnerText;
            this.MyOptionId = N.Attributes["id"].Value;
            if (N.Attributes["selected"] != null)
            {
                this.MyOptionSelected = Convert.ToBoolean(N.Attributes["selected"].Value);
            }
        }

        public string OptionText
        {
            get
            {
                return this.MyOptionText;
            }
            // Stores first and then notifies, so listeners read the new value.
            set
            {
                this.MyOptionText = value;
                GlobalChange.ChangeValue(this, "OptionText");
            }
        }

        [Editable(Help="~OptionIdHelp")]
        public string OptionId
        {
            get
            {
                return this.MyOptionId;
            }
            set
            {
                this.MyOptionId = value;
                GlobalChange.ChangeValue(this, "OptionId");
            }
        }

        [Editable(Help="~OptionSelectedHelp")]
        public bool OptionSelected
        {
            get
            {
                return this.MyOptionSelected;
            }
            set
            {
                this.MyOptionSelected = value;
                GlobalChange.ChangeValue(this, "OptionSelected");
            }
        }

        public RenderImage GetEditorImage()
        {
            return null;
        }

        public LangText GetEditorName()
        {
            return new LangText();
        }

        public double GetEditorImageRatio()
        {
            return 0.0;
        }

        public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
        {
            Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new Rectangle(Box.Left, Box.Top, Box.Width, Box.Height));
        }
    }
}
