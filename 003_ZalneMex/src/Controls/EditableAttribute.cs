/*
 * Attribute that can be put on any target and stores editing metadata for it: numeric bounds, a
 * version number, choice and dependency lists, display flags, an icon and help text. Every setting
 * is a plain get/set property over a private field, and the class itself never reads or checks
 * these values. Unset values keep their field defaults: Max is Int32.MaxValue, Min is 0, Version
 * is 1, IsPercent is true, the boolean flags are false, and the arrays and strings are null.
 */
using System;
using System.Drawing;

namespace ZalneMex.Controls {
    #region Editable Attributes

    /// <summary>
    /// AttributeTargets.All lets it decorate classes, properties, fields or any other target.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class EditableAttribute : Attribute {
        /// <summary>
        /// Together with MyMin, this gives a default range of 0 to Int32.MaxValue, so negative
        /// values fall outside it unless Min is set.
        /// </summary>
        private int MyMax = Int32.MaxValue;
        private int MyMin = 0;
        private int MyVersion = 1;
        private string[] MyRequires = null;
        private string[] MyRequiresValue = null;
        /// <summary>
        /// Has no initializer, so it starts as null, like MyRequires and MyRequiresValue.
        /// </summary>
        private string[] MyChoice;
        private bool MyReadOnly = false;
        private bool MyMultiLine = false;
        private bool MyCustom;
        private bool MyAllowAlpha = false;
        private bool MyXY = false;
        /// <summary>
        /// Defaults to true, unlike the other flags, so percent display is on unless it is turned
        /// off.
        /// </summary>
        private bool MyIsPercent = true;
        private string MyIcon = null;
        private string MyHelp = null;

        /// <summary>
        /// With only a parameterless constructor, settings are given as named arguments in the
        /// attribute usage.
        /// </summary>
        public EditableAttribute() { }

        public string Help
        {
            get { return MyHelp; }
            set { MyHelp = value; }
        }
        public string Icon
        {
            get { return MyIcon; }
            set { MyIcon = value; }
        }
        public bool XY
        {
            get { return MyXY; }
            set { MyXY = value; }
        }
        public bool Custom
        {
            get { return MyCustom; }
            set { MyCustom = value; }
        }
        public bool AllowAlpha
        {
            get { return MyAllowAlpha; }
            set { MyAllowAlpha = value; }
        }
        public bool IsPercent
        {
            get { return MyIsPercent; }
            set { MyIsPercent = value; }
        }
        public bool MultiLine
        {
            get { return MyMultiLine; }
            set { MyMultiLine = value; }
        }
        public bool ReadOnly
        {
            get { return MyReadOnly; }
            set { MyReadOnly = value; }
        }
        public string[] Choice
        {
            get { return MyChoice; }
            set { MyChoice = value; }
        }
        public string[] Requires
        {
            get { return MyRequires; }
            set { MyRequires = value; }
        }
        public string[] RequiresValue
        {
            get { return MyRequiresValue; }
            set { MyRequiresValue = value; }
        }
        public int Version
        {
            get { return MyVersion; }
            set { MyVersion = value; }
        }
        public int Max
        {
            get { return MyMax; }
            set { MyMax = value; }
        }
        public int Min
        {
            get { return MyMin; }
            set { MyMin = value; }
        }
    }
    #endregion
}
