/*
 * Reads one gradient stop element into an integer offset, a color and an opacity. The stop-color
 * and stop-opacity attributes are applied first. A style attribute is parsed afterwards, so its
 * declarations override those attributes. The color defaults to black and the opacity to 1 when
 * neither source sets them.
 */
using System.Text;
using ZalneMex;
using System.Xml;
using System.Drawing;

namespace DalraNia.SVG
{
    class SVGStop
    {
        public Color Color = RenderColors.Black;
        public int Offset;
        public double Opacity = 1;
        public SVGStop(XmlNode Node)
        {
            if (Node.Attributes["offset"] != null)
                Offset = Tools.ToInt(Node.Attributes["offset"].Value);
            if (Node.Attributes["stop-color"] != null)
                SetStyle("stop-color", Node.Attributes["stop-color"].Value);
            if (Node.Attributes["stop-opacity"] != null)
                SetStyle("stop-opacity", Node.Attributes["stop-opacity"].Value);
            if (Node.Attributes["style"] != null)
                Parse(Node.Attributes["style"].Value);
        }
        /// <summary>
        /// Names are matched exactly: there is no trimming or lowercasing here, and unknown names
        /// are ignored. A color that cannot be read falls back to black.
        /// </summary>
        void SetStyle(string Name, string Value)
        {
            switch (Name)
            {
                case "stop-color":
                    Color = Tools.ToWebColor(Value, RenderColors.Black);
                    break;
                case "stop-opacity":
                    Opacity = Tools.ToDouble(Value);
                    break;
            }
        }
        /// <summary>
        /// Splits "name:value;name:value" text. Tabs, CR and LF are dropped everywhere, and spaces
        /// are dropped from names but kept in values. Each ';' applies the pair collected so far
        /// and then resets both buffers. For "stop-color:red;stop-opacity:0.5", SetStyle runs
        /// twice.
        /// </summary>
        void Parse(string Body)
        {
            if (!string.IsNullOrEmpty(Body))
            {
                bool NameSection = true;
                StringBuilder Name = new StringBuilder();
                StringBuilder Value = new StringBuilder();
                for (int i = 0; i < Body.Length; i++)
                {
                    char C = Body[i];
                    switch (C)
                    {
                        case '\t':
                        case '\n':
                        case '\r':
                            break;
                        case ':':
                            NameSection = false;
                            break;
                        case ';':
                            NameSection = true;
                            SetStyle(Name.ToString(), Value.ToString());
                            Name.Length = 0;
                            Value.Length = 0;
                            break;
                        case ' ':
                            if (!NameSection)
                                Value.Append(C);
                            break;
                        default:
                            if (NameSection)
                                Name.Append(C);
                            else
                                Value.Append(C);
                            break;
                    }
                }
                // Applies a last declaration that has no closing ';'.
                if (Name.Length > 0)
                    SetStyle(Name.ToString(), Value.ToString());
            }
        }
    }
}
