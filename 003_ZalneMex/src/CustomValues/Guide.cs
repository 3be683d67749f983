/*
 * Represents a guide line given by an orientation flag and a position value, read from and written
 * to a Guide XML element with vertical and value attributes. Setting Value reports the change to
 * GlobalChange with the property name, while the Vertical setter and the constructors only assign
 * fields.
 */
using System;
using System.Xml;

namespace ZalneMex.CustomValues
{
    public class Guide
    {
        #region Private Variables
        private double MyValue;
        private bool MyVertical;
        #endregion

        #region Constructors
        public Guide()
        {
        }


        public Guide(bool NewVertical, double NewValue)
        {
            MyVertical = NewVertical;
            MyValue = NewValue;
        }
        #endregion




        public bool Match(Guide OldGuide)
        {
            // Uses exact double comparison, so positions must be identical, not just close.
            return (MyValue == OldGuide.Value && MyVertical == OldGuide.Vertical);
        }


        public Guide Duplicate()
        {
            return new Guide(MyVertical, MyValue);
        }

        public Guide(XmlNode N)
        {

            // Each attribute is optional; a missing one leaves its field at false or 0.
            if (N.Attributes["vertical"] != null)
            {
                MyVertical = System.Convert.ToBoolean(N.Attributes["vertical"].Value);
            }
            if (N.Attributes["value"] != null)
            {
                MyValue = Tools.ToDouble(N.Attributes["value"].Value);
            }
        }

        #region Object Properties
        public bool Vertical
        {
            get
            {
                return MyVertical;
            }

            set
            {
                MyVertical = value;
            }
        }

        public double Value
        {
            get
            {
                return MyValue;
            }
            set
            {
                MyValue = value;
                
                GlobalChange.ChangeValue(this, "Value");
            }
        }

        #endregion



        #region ToXml
        public string ToXml()
        {
            // The bool is written as True or False, which Convert.ToBoolean in the XmlNode
            // constructor reads back.
            return "\t\t<Guide" +
                " vertical=\"" + Vertical + "\"" +
                " value=\"" + Value + "\" />\r\n";
        }
        #endregion
    }
}
