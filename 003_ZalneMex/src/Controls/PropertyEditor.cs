/*
 * Builds a vertical form of input controls for the public properties of one object that carry an
 * EditableAttribute, and writes edits back to that object through reflection. SetObject picks an
 * input class from each property's type name and fills it with the current value. It registers
 * each input in MyInputs, which sets layout order, and in MyHInputs, keyed by property name, then
 * wires its OnChanged to a handler that records an undo step before calling the property setter.
 * Changes made elsewhere arrive through GlobalChange.OnValueChanged and are copied into the
 * matching input with its handler detached, so they are not written back. Visibility rules from
 * the attribute are checked by CheckRequires when the form is built and again by
 * UpdateRequirements after some edits, and Refresh lays out only the visible inputs and sizes the
 * editor to fit them.
 */
using System;
using System.Collections.Generic;
using ZalneMex.Render;
using System.Reflection;
using ZalneMex.Utilities;
using System.Drawing;
using ZalneMex.Languages;
using ZalneMex.CustomValues;

namespace ZalneMex.Controls
{
    /// <summary>
    /// The generated inputs are child controls of this editor, and its own size is set by Refresh
    /// from the layout of the visible inputs rather than by the caller.
    /// </summary>
    public class PropertyEditor : RenderControl, IScrollControl
    {
        /// <summary>
        /// Subscribes to two shared events for the life of the editor: value changes reported
        /// through GlobalChange, and interface size changes from Art, which trigger a new layout.
        /// SetObject detaches the size handler and attaches it again, which keeps it at a single
        /// subscription.
        /// </summary>
        public PropertyEditor()
        {
            IsSolid = true;
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }
        /// <summary>
        /// Re-runs the layout when the interface size changes, because Refresh takes its margins
        /// from Art.Gap.
        /// </summary>
        void Art_OnInterfaceSizeChanged()
        {
            Refresh();
        }
        /// <summary>
        /// Raised by SetObject just before the edited object is replaced, and only when an object
        /// was already set, so a listener can act while the outgoing form is still in place.
        /// </summary>
        public event VEmpty OnSetScroll;
        /// <summary>
        /// Raised by SetObject after the new inputs are built and laid out, and only when the new
        /// object is not null.
        /// </summary>
        public event VEmpty OnGetScroll;
        /// <summary>
        /// Called by PCustom_OnEdit with a custom property's current value; the returned object
        /// becomes the new value only when it is a different reference.
        /// </summary>
        public event ObjectObject OnCustomEdit;
        /// <summary>
        /// Supplies the option strings for a choice-list key that is neither of the two built-in
        /// font keys; with no subscriber such lists are empty.
        /// </summary>
        public event StringArrayString OnCustomChoice;
        /// <summary>
        /// Gives this editor its own undo history instead of the shared GlobalChange.Undo; passing
        /// null returns to the shared one, as GetUndo shows.
        /// </summary>
        public void SetUndoHistory(UndoHistory NewHistory)
        {
            MyHistory = NewHistory;
        }
        /// <summary>
        /// Picks the history that every change handler records into. The choice is made at call
        /// time, so a later SetUndoHistory takes effect on the next edit.
        /// </summary>
        UndoHistory GetUndo()
        {
            if (MyHistory == null)
            {
                return GlobalChange.Undo;
            }
            else
            {
                return MyHistory;
            }
        }
        /// <summary>
        /// Paints the whole client area with the window brush first, so base.OnRender draws the
        /// inputs over a cleared background.
        /// </summary>
        public override void OnRender(RenderEvent e)
        {
            e.Graphics.FillFlatRectangle(ArtColors.WindowBrush, new Rectangle(0, 0, Width, Height));
            base.OnRender(e);
        }
        /// <summary>
        /// Only an unfocused editor reacts to a click, by calling SelectAnyControl; the base
        /// OnMouseDown is not invoked.
        /// </summary>
        public override void OnMouseDown(RenderMouseEvent e)
        {
            if (!Focused)
            {
                SelectAnyControl();
            }
        }
        /// <summary>
        /// Handles change notifications from GlobalChange in two forms. Value1 may be a changed
        /// object with Value2 as a property name, or Value1 may be the string "GlobalChoice" with
        /// Value2 as a choice-list key. In the first case only the input for that property of the
        /// edited object is updated. In the second case every choice input that uses that key gets
        /// a newly built list. Host rendering is switched off for the duration so that all updates
        /// appear in one redraw.
        /// </summary>
        void GlobalChange_OnValueChanged(Object Value1, String Value2)
        {
            if (Controls.HostControl != null)
            {
                Controls.HostControl.Rendering = false;
            }
            // Declared outside both branches because the GlobalChoice loop reuses it as its loop
            // variable.
            RenderControl MyInput = null;
            // This is a reference comparison, so a notification about any other object is ignored,
            // even if that object is an equal copy.
            if (Value1 == MyObject)
            {
                // A property with no input is not in MyHInputs and is skipped here. That covers a
                // property with no EditableAttribute, one hidden by the version check, or one of
                // an unhandled type.
                if (MyHInputs.ContainsKey(Value2))
                {
                    MyInput = MyHInputs[Value2];
                    // Most branches below follow the same pattern. They detach the input's change
                    // handler, copy the property's current value into the input by reflection,
                    // then attach the handler again. If assigning Value raises OnChanged, the
                    // value is therefore not written back to the object and no extra undo step is
                    // recorded.
                    if (MyInput is PropertyDouble)
                    {
                        // The cast that reads the value is an unboxing, so it needs a property of
                        // exactly type double; SetObject creates a PropertyDouble only for
                        // System.Double properties, which keeps the two in step.
                        PropertyDouble MyI = (PropertyDouble)MyInput;
                        MyI.OnChanged -= new VObject(PDouble_OnChanged);
                        ((PropertyDouble)MyInput).Value = (double)Value1.GetType().GetProperty(Value2).GetValue(Value1, null);
                        MyI.OnChanged += new VObject(PDouble_OnChanged);
                    }
                    else if (MyInput is PropertyString)
                    {
                        PropertyString MyI = (PropertyString)MyInput;
                        MyI.OnChanged -= new VObject(PString_OnChanged);
                        MyI.Value = (string)Value1.GetType().GetProperty(Value2).GetValue(Value1, null);
                        MyI.OnChanged += new VObject(PString_OnChanged);
                    }
                    else if (MyInput is PropertyScriptId)
                    {
                        PropertyScriptId MyI = (PropertyScriptId)MyInput;
                        MyI.OnChanged -= new VObject(PScriptId_OnChanged);
                        MyI.Value = (ScriptId)Value1.GetType().GetProperty(Value2).GetValue(Value1, null);
                        MyI.OnChanged += new VObject(PScriptId_OnChanged);
                    }
                    else if (MyInput is PropertyChoice)
                    {
                        PropertyChoice MyI = (PropertyChoice)MyInput;
                        // A PropertyChoice serves both enum and string-choice properties, so
                        // IsEnum selects which of the two handlers SetObject attached and must now
                        // remove.
                        if (MyI.IsEnum)
                        {
                            MyI.OnChanged -= new VObject(PEnum_OnChanged);
                        }
                        else
                        {
                            MyI.OnChanged -= new VObject(PChoice_OnChanged);
                        }

                        // The value is read once and turned into text. A string, or null, passes
                        // through as it is, and any other value, such as an enum, is converted
                        // with ToString, matching how SetObject filled the input.
                        Object FieldValue = Value1.GetType().GetProperty(Value2).GetValue(Value1, null);
                        if (FieldValue == null || FieldValue is string)
                        {
                            MyI.Value = (string)FieldValue;
                        }
                        else
                        {
                            MyI.Value = FieldValue.ToString();
                        }
                        if (MyI.IsEnum)
                        {
                            MyI.OnChanged += new VObject(PEnum_OnChanged);
                        }
                        else
                        {
                            MyI.OnChanged += new VObject(PChoice_OnChanged);
                        }
                        // A choice value can decide which other properties are shown, so
                        // visibility is recomputed and the form laid out again once the new value
                        // is in place.
                        UpdateRequirements();
                        Refresh();
                    }
                    else if (MyInput is PropertyColor)
                    {
                        PropertyColor MyI = (PropertyColor)MyInput;
                        MyI.OnChanged -= new VObject(PColor_OnChanged);
                        MyI.Value = (Color)Value1.GetType().GetProperty(Value2).GetValue(Value1, null);
                        MyI.OnChanged += new VObject(PColor_OnChanged);
                    }
                    else if (MyInput is PropertySymbol)
                    {
                        PropertySymbol MyI = (PropertySymbol)MyInput;
                        MyI.OnChanged -= new VObject(PSymbol_OnChanged);
                        MyI.Value = (Symbols)Value1.GetType().GetProperty(Value2).GetValue(Value1, null);
                        MyI.OnChanged += new VObject(PSymbol_OnChanged);
                    }
                    else if (MyInput is PropertyEasingType)
                    {
                        PropertyEasingType MyI = (PropertyEasingType)MyInput;
                        MyI.OnChanged -= new VObject(PEasingType_OnChanged);
                        MyI.Value = (EasingTypes)Value1.GetType().GetProperty(Value2).GetValue(Value1, null);
                        MyI.OnChanged += new VObject(PEasingType_OnChanged);
                    }
                    else if (MyInput is PropertyBoolean)
                    {
                        PropertyBoolean MyI = (PropertyBoolean)MyInput;
                        MyI.OnChanged -= new VObject(PBoolean_OnChanged);
                        MyI.Value = (bool)Value1.GetType().GetProperty(Value2).GetValue(Value1, null);
                        MyI.OnChanged += new VObject(PBoolean_OnChanged);
                    }
                    else if (MyInput is PropertyScript)
                    {
                        ((PropertyScript)MyInput).Value = (Script)Value1.GetType().GetProperty(Value2).GetValue(Value1, null);
                    }
                    else if (MyInput is PropertyCSS)
                    {
                        ((PropertyCSS)MyInput).Value = (CSS)Value1.GetType().GetProperty(Value2).GetValue(Value1, null);
                    }
                    else if (MyInput is PropertyHTMLSource)
                    {
                        ((PropertyHTMLSource)MyInput).Value = (HTMLSource)Value1.GetType().GetProperty(Value2).GetValue(Value1, null);
                    }
                    else if (MyInput is PropertyXML)
                    {
                        ((PropertyXML)MyInput).Value = (XMLSource)Value1.GetType().GetProperty(Value2).GetValue(Value1, null);
                    }
                    else if (MyInput is PropertyPixelSize)
                    {
                        PropertyPixelSize MyI = (PropertyPixelSize)MyInput;
                        MyI.OnChanged -= new VObject(PPixelSize_OnChanged);
                        MyI.Value = (PixelSize)Value1.GetType().GetProperty(Value2).GetValue(Value1, null);
                        MyI.OnChanged += new VObject(PPixelSize_OnChanged);
                    }
                    else if (MyInput is PropertyEasing)
                    {
                        PropertyEasing MyI = (PropertyEasing)MyInput;
                        MyI.OnChanged -= new VObject(PEasing_OnChanged);
                        MyI.Value = (Easing)Value1.GetType().GetProperty(Value2).GetValue(Value1, null);
                        MyI.OnChanged += new VObject(PEasing_OnChanged);
                    }
                    else if (MyInput is PropertyWebFont)
                    {
                        PropertyWebFont MyI = (PropertyWebFont)MyInput;
                        MyI.OnChanged -= new VObject(PWebFont_OnChanged);
                        MyI.Value = (WebFont)Value1.GetType().GetProperty(Value2).GetValue(Value1, null);
                        MyI.OnChanged += new VObject(PWebFont_OnChanged);
                    }
                    else if (MyInput is PropertyPercent)
                    {
                        PropertyPercent MyI = (PropertyPercent)MyInput;
                        MyI.OnChanged -= new VObject(PPercent_OnChanged);
                        MyI.Value = (Percent)Value1.GetType().GetProperty(Value2).GetValue(Value1, null);
                        MyI.OnChanged += new VObject(PPercent_OnChanged);
                    }
                    else if (MyInput is PropertyDegrees)
                    {
                        PropertyDegrees MyI = (PropertyDegrees)MyInput;
                        MyI.OnChanged -= new VObject(PDegrees_OnChanged);
                        MyI.Value = (Degrees)Value1.GetType().GetProperty(Value2).GetValue(Value1, null);
                        MyI.OnChanged += new VObject(PDegrees_OnChanged);
                    }
                    else if (MyInput is PropertyInteger)
                    {
                        PropertyInteger MyI = (PropertyInteger)MyInput;
                        MyI.OnChanged -= new VObject(PInteger_OnChanged);
                        MyI.Value = (int)Value1.GetType().GetProperty(Value2).GetValue(Value1, null);
                        MyI.OnChanged += new VObject(PInteger_OnChanged);
                    }
                    else
                    {
                        // Reached for an input class with no branch above, such as PropertyCustom;
                        // the change is only logged and the input keeps its old value.
                        Tools.WriteLine("Unknown property change:\r\n" + Value1 + " to " + Value2 + "\r\n" + MyInput);
                    }
                }
            }
            else if (Value1 is string && Value1.ToString() == "GlobalChoice")
            {
                // The GlobalChoice branch rebuilds option lists on the existing inputs instead of
                // recreating them, so each input keeps its current control.
                string[] MyChoices = null;
                LangText[] MyChoices2 = null;
                PropertyChoice MyInput2 = null;
                for (int i = 0; i < MyInputs.Count; i++)
                {
                    MyInput = MyInputs[i];
                    MyChoices = null;
                    if (MyInput is PropertyChoice)
                    {
                        MyInput2 = (PropertyChoice)MyInput;
                        // SetObject sets CustomChoice only for string properties whose attribute
                        // gives a single Choice entry, so only those list-key inputs are expected
                        // to match here.
                        if (MyInput2.CustomChoice == Value2)
                        {
                            // Resolves keys the same way as SetObject, except that no IsFont flag
                            // is set; an existing input keeps the flag it was built with.
                            switch (Value2)
                            {
                                case "#StandardFontList":
                                    MyChoices = Tools.GetFontList();
                                    break;
                                case "#WebSafeFontList":
                                    MyChoices = Tools.GetWebSafeFontList();
                                    break;
                                default:
                                    // Without an OnCustomChoice subscriber, an unknown key gives
                                    // an empty list rather than null.
                                    if (OnCustomChoice == null)
                                    {
                                        MyChoices = new string[0];
                                    }
                                    else
                                    {
                                        MyChoices = OnCustomChoice(Value2);
                                    }
                                    break;
                            }
                            // Each plain string is wrapped in a LangText; unlike enum member
                            // names, these get no '~' prefix.
                            MyChoices2 = new LangText[MyChoices.Length];
                            for (int ii = 0; ii < MyChoices.Length; ii++)
                            {
                                MyChoices2[ii] = new LangText(MyChoices[ii]);
                            }
                            // Replaces the whole list on the existing input; Value is not assigned
                            // here.
                            MyInput2.Choice = MyChoices2;
                        }
                    }
                }
            }
            // Rendering is switched back on for every notification that completes, including those
            // that matched no input.
            if (Controls.HostControl != null)
            {
                Controls.HostControl.Rendering = true;
            }
        }

        /// <summary>
        /// Returns the object currently shown, or null after SetObject(null).
        /// </summary>
        public object GetObject()
        {
            return MyObject;
        }
        /// <summary>
        /// Rebuilds every input from scratch for the same object and id, reading all property
        /// values and visibility rules again; the scroll events fire around the rebuild as they do
        /// in SetObject.
        /// </summary>
        public void Reload()
        {
            SetObject(MyObject, MyId);
        }
        /// <summary>
        /// Overload with no id, so string and script inputs get a null OwnerName even when the
        /// object implements IEditableObject.
        /// </summary>
        public void SetObject(object NewObject)
        {
            SetObject(NewObject, null);
        }
        /// <summary>
        /// Replaces the edited object and rebuilds the whole form. The order matters. The size
        /// handler is detached so that no layout runs mid-rebuild, and OnSetScroll fires while the
        /// old object is still current. The old inputs are then removed and disposed, and new
        /// inputs are created for each property that passes the attribute and version checks.
        /// Finally Refresh lays them out, OnGetScroll fires and the size handler is attached again.
        /// Passing null leaves an empty form.
        /// </summary>
        public void SetObject(object NewObject, string NewId)
        {
            // Paired with the += at the end of the method. Removing a handler that is not attached
            // does nothing, so the pair always leaves exactly one subscription.
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
            MyId = NewId;
            // Tests the old object, so the first SetObject on a new editor raises no OnSetScroll.
            if (MyObject != null && OnSetScroll != null)
            {
                OnSetScroll();
            }
            MyObject = NewObject;
            // Walks the list backwards and removes each input from Controls before disposing it,
            // so no disposed input is left among the child controls.
            for (int i = MyInputs.Count - 1; i >= 0; i--)
            {
                RenderControl MyInput = MyInputs[i];
                Controls.Remove(MyInput);
                MyInput.Dispose();
            }
            // Both collections are cleared together, because MyHInputs must mirror MyInputs.
            // GlobalChange_OnValueChanged looks inputs up by name, while Refresh and
            // UpdateRequirements walk the list.
            MyInputs.Clear();
            MyHInputs.Clear();
            if (MyObject != null)
            {
                PropertyInfo[] MyFields = null;
                Type T = MyObject.GetType();
                // Properties are fetched once for each runtime type and kept in MyInfos, so
                // switching between objects of the same type skips the reflection scan.
                if (MyInfos.ContainsKey(T))
                {
                    MyFields = MyInfos[T];
                }
                else
                {
                    // GetProperties returns public properties only, and the form follows the order
                    // of the array it returns.
                    MyFields = T.GetProperties();
                    MyInfos.Add(T, MyFields);
                }
                // One variable per input kind, reused for every property of that kind; each
                // created input is also added to MyInputs, so overwriting the variable does not
                // lose it.
                EditableAttribute[] MyAttribute;
                PropertyInteger MyInputInteger = null;
                PropertyDouble MyInputDouble = null;
                PropertyBoolean MyInputBoolean = null;
                PropertyChoice MyInputChoice = null;
                PropertyColor MyInputColor = null;
                PropertySymbol MyInputSymbol = null;
                PropertyEasingType MyInputEasingType = null;
                PropertyString MyInputString = null;
                PropertyScriptId MyInputScriptId = null;
                PropertyPercent MyInputPercent = null;
                PropertyDegrees MyInputDegrees = null;
                PropertyEasing MyInputEasing = null;
                PropertyScript MyInputScript = null;
                PropertyCSS MyInputCSS = null;
                PropertyHTMLSource MyInputHTMLSource = null;
                PropertyXML MyInputXML = null;
                PropertyPixelSize MyInputPixelSize = null;
                PropertyWebFont MyInputWebFont = null;
                PropertyCustom MyInputCustom = null;
                for (int i = 0; i < MyFields.Length; i++)
                {
                    // Inherited attributes count too, and only the first EditableAttribute found
                    // supplies every setting of the input.
                    MyAttribute = (EditableAttribute[])MyFields[i].GetCustomAttributes(typeof(EditableAttribute), true);
                    if (MyAttribute.Length > 0)
                    {
                        // Skips a property whose attribute Version is above the running major
                        // version, unless Tools.IsDebugPC is set. For example, with major version
                        // 2, a property marked Version 3 gets no input, while one marked 2 or
                        // lower does.
                        if (MyAttribute[0].Version <= Tools.Version.Major || Tools.IsDebugPC)
                        {
                            // Dispatches on the full type name as text, so a subclass or a
                            // nullable form of a listed type falls through to the default branch.
                            switch (MyFields[i].PropertyType.ToString())
                            {
                                // Integer inputs take Min and Max from the attribute, and the
                                // type-name match ensures that the unboxing cast to int succeeds.
                                case "System.Int32":
                                    MyInputInteger = new PropertyInteger();
                                    // The label is the property name with a '~' prefix. Every
                                    // change handler recovers the property name by dropping the
                                    // first character of Name.Value, so the prefix and the name
                                    // must stay in this form.
                                    MyInputInteger.Name = new LangText("~" + MyFields[i].Name);
                                    MyInputInteger.Value = (int)MyFields[i].GetValue(MyObject, null);
                                    MyInputInteger.Max = MyAttribute[0].Max;
                                    MyInputInteger.Min = MyAttribute[0].Min;
                                    MyInputs.Add(MyInputInteger);
                                    Controls.Add(MyInputInteger);
                                    // Dictionary.Add throws on a repeated key, so each property
                                    // name can receive only one input per build.
                                    MyHInputs.Add(MyFields[i].Name, MyInputInteger);
                                    // The handler is attached after the initial Value has been
                                    // set, so filling the input does not itself write back to the
                                    // object.
                                    MyInputInteger.OnChanged += new VObject(PInteger_OnChanged);
                                    // Initial visibility comes from the attribute's Requires and
                                    // RequiresValue lists, checked against the object's current
                                    // values.
                                    MyInputInteger.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                    // A ReadOnly property still gets an input, which is shown but
                                    // disabled.
                                    MyInputInteger.Enabled = !MyAttribute[0].ReadOnly;
                                    // Help text is optional; a null or empty Help on the attribute
                                    // leaves the input's own Help untouched.
                                    if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                    {
                                        MyInputInteger.Help = new LangText(MyAttribute[0].Help);
                                    }
                                    break;
                                // Mirrors the integer branch for double values, including the Min
                                // and Max bounds from the attribute.
                                case "System.Double":
                                    MyInputDouble = new PropertyDouble();
                                    MyInputDouble.Name = new LangText("~" + MyFields[i].Name);
                                    MyInputDouble.Value = (double)MyFields[i].GetValue(MyObject, null);
                                    MyInputDouble.Max = MyAttribute[0].Max;
                                    MyInputDouble.Min = MyAttribute[0].Min;
                                    MyInputs.Add(MyInputDouble);
                                    MyHInputs.Add(MyFields[i].Name, MyInputDouble);
                                    Controls.Add(MyInputDouble);
                                    MyInputDouble.OnChanged += new VObject(PDouble_OnChanged);
                                    MyInputDouble.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                    MyInputDouble.Enabled = !MyAttribute[0].ReadOnly;
                                    if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                    {
                                        MyInputDouble.Help = new LangText(MyAttribute[0].Help);
                                    }
                                    break;
                                // A string property becomes a drop-down when the attribute has a
                                // Choice array, and a free-text input otherwise.
                                case "System.String":
                                    if (MyAttribute[0].Choice != null)
                                    {
                                        MyInputChoice = new PropertyChoice();
                                        MyInputChoice.Name = new LangText("~" + MyFields[i].Name);
                                        string[] MyChoices = MyAttribute[0].Choice;
                                        // A single Choice entry is treated as a list key rather
                                        // than as one literal option. "#StandardFontList" loads
                                        // the system font list and marks the input as a font
                                        // picker, "#WebSafeFontList" loads the web-safe list, and
                                        // any other key is looked up through OnCustomChoice.
                                        if (MyChoices.Length == 1)
                                        {
                                            // The key is stored so that a later GlobalChoice
                                            // notification with the same key can rebuild this
                                            // input's list.
                                            MyInputChoice.CustomChoice = MyChoices[0];
                                            switch (MyChoices[0])
                                            {
                                                case "#StandardFontList":
                                                    MyChoices = Tools.GetFontList();
                                                    MyInputChoice.IsFont = true;
                                                    break;
                                                case "#WebSafeFontList":
                                                    MyChoices = Tools.GetWebSafeFontList();
                                                    break;
                                                default:
                                                    if (OnCustomChoice == null)
                                                    {
                                                        MyChoices = new string[0];
                                                    }
                                                    else
                                                    {
                                                        MyChoices = OnCustomChoice(MyChoices[0]);
                                                    }
                                                    break;
                                            }
                                        }
                                        // With two or more entries, the attribute strings
                                        // themselves are the options, each wrapped in a LangText
                                        // with no prefix.
                                        LangText[] MyChoices2 = new LangText[MyChoices.Length];
                                        for (int ii = 0; ii < MyChoices.Length; ii++)
                                        {
                                            MyChoices2[ii] = new LangText(MyChoices[ii]);
                                        }
                                        MyInputChoice.Choice = MyChoices2;
                                        // A null property value becomes a null selection instead
                                        // of having ToString called on it.
                                        Object objValue = MyFields[i].GetValue(MyObject, null);
                                        if (objValue == null)
                                        {
                                            MyInputChoice.Value = null;
                                        }
                                        else
                                        {
                                            MyInputChoice.Value = objValue.ToString();
                                        }
                                        MyInputs.Add(MyInputChoice);
                                        Controls.Add(MyInputChoice);
                                        MyHInputs.Add(MyFields[i].Name, MyInputChoice);
                                        // String choices use PChoice_OnChanged, which writes
                                        // Sender.Value back as a string. IsEnum is not set in this
                                        // branch, and GlobalChange_OnValueChanged reads it to pick
                                        // which handler to detach.
                                        MyInputChoice.OnChanged += new VObject(PChoice_OnChanged);
                                        MyInputChoice.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                        MyInputChoice.Enabled = !MyAttribute[0].ReadOnly;
                                        if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                        {
                                            MyInputChoice.Help = new LangText(MyAttribute[0].Help);
                                        }
                                    }
                                    else
                                    {
                                        MyInputString = new PropertyString();
                                        // OwnerName is given only for objects that implement
                                        // IEditableObject, and it is the id passed to SetObject,
                                        // which may be null.
                                        if (NewObject is IEditableObject)
                                        {
                                            MyInputString.OwnerName = NewId;
                                        }
                                        // MultiLine is copied before the PositionId decision
                                        // below, which depends on it.
                                        MyInputString.MultiLine = MyAttribute[0].MultiLine;
                                        MyInputString.Name = new LangText("~" + MyFields[i].Name);
                                        if (MyInputString.MultiLine)
                                        {
                                            // A multi-line input gets a key made of the object's
                                            // hash code, a dot and the property name, for example
                                            // "4711.Description"; a single-line input gets none.
                                            MyInputString.PositionId = MyObject.GetHashCode().ToString() + "." + MyFields[i].Name;
                                        }
                                        MyInputString.Value = (string)MyFields[i].GetValue(MyObject, null);
                                        MyInputs.Add(MyInputString);
                                        MyHInputs.Add(MyFields[i].Name, MyInputString);
                                        Controls.Add(MyInputString);
                                        MyInputString.OnChanged += new VObject(PString_OnChanged);
                                        MyInputString.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                        MyInputString.Enabled = !MyAttribute[0].ReadOnly;
                                        if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                        {
                                            MyInputString.Help = new LangText(MyAttribute[0].Help);
                                        }
                                    }
                                    break;
                                // ScriptId properties get their own input type, with no bounds
                                // taken from the attribute.
                                case "ZalneMex.CustomValues.ScriptId":
                                    MyInputScriptId = new PropertyScriptId();
                                    MyInputScriptId.Name = new LangText("~" + MyFields[i].Name);
                                    MyInputScriptId.Value = (ScriptId)MyFields[i].GetValue(MyObject, null);
                                    MyInputs.Add(MyInputScriptId);
                                    MyHInputs.Add(MyFields[i].Name, MyInputScriptId);
                                    Controls.Add(MyInputScriptId);
                                    MyInputScriptId.OnChanged += new VObject(PScriptId_OnChanged);
                                    MyInputScriptId.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                    MyInputScriptId.Enabled = !MyAttribute[0].ReadOnly;
                                    if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                    {
                                        MyInputScriptId.Help = new LangText(MyAttribute[0].Help);
                                    }
                                    break;
                                // Script inputs always get a PositionId, and they also get an
                                // OwnerName for IEditableObject objects, as multi-line strings do.
                                case "ZalneMex.CustomValues.Script":
                                    MyInputScript = new PropertyScript();
                                    if (NewObject is IEditableObject)
                                    {
                                        MyInputScript.OwnerName = NewId;
                                    }
                                    MyInputScript.Name = new LangText("~" + MyFields[i].Name);
                                    MyInputScript.PositionId = MyObject.GetHashCode().ToString() + "." + MyFields[i].Name;
                                    MyInputScript.Value = (Script)MyFields[i].GetValue(MyObject, null);
                                    MyInputs.Add(MyInputScript);
                                    MyHInputs.Add(MyFields[i].Name, MyInputScript);
                                    Controls.Add(MyInputScript);
                                    MyInputScript.OnChanged += new VObject(PScript_OnChanged);
                                    MyInputScript.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                    MyInputScript.Enabled = !MyAttribute[0].ReadOnly;
                                    if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                    {
                                        MyInputScript.Help = new LangText(MyAttribute[0].Help);
                                    }
                                    break;
                                // CSS inputs always get a PositionId made of the hash code, a dot
                                // and the property name, but never an OwnerName.
                                case "ZalneMex.CustomValues.CSS":
                                    MyInputCSS = new PropertyCSS();
                                    MyInputCSS.Name = new LangText("~" + MyFields[i].Name);
                                    MyInputCSS.PositionId = MyObject.GetHashCode().ToString() + "." + MyFields[i].Name;
                                    MyInputCSS.Value = (CSS)MyFields[i].GetValue(MyObject, null);
                                    MyInputs.Add(MyInputCSS);
                                    MyHInputs.Add(MyFields[i].Name, MyInputCSS);
                                    Controls.Add(MyInputCSS);
                                    MyInputCSS.OnChanged += new VObject(PCSS_OnChanged);
                                    MyInputCSS.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                    MyInputCSS.Enabled = !MyAttribute[0].ReadOnly;
                                    if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                    {
                                        MyInputCSS.Help = new LangText(MyAttribute[0].Help);
                                    }
                                    break;
                                // HTMLSource inputs follow the CSS branch: they get a PositionId
                                // and no OwnerName.
                                case "ZalneMex.CustomValues.HTMLSource":
                                    MyInputHTMLSource = new PropertyHTMLSource();
                                    MyInputHTMLSource.Name = new LangText("~" + MyFields[i].Name);
                                    MyInputHTMLSource.PositionId = MyObject.GetHashCode().ToString() + "." + MyFields[i].Name;
                                    MyInputHTMLSource.Value = (HTMLSource)MyFields[i].GetValue(MyObject, null);
                                    MyInputs.Add(MyInputHTMLSource);
                                    MyHInputs.Add(MyFields[i].Name, MyInputHTMLSource);
                                    Controls.Add(MyInputHTMLSource);
                                    MyInputHTMLSource.OnChanged += new VObject(PHTMLSource_OnChanged);
                                    MyInputHTMLSource.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                    MyInputHTMLSource.Enabled = !MyAttribute[0].ReadOnly;
                                    if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                    {
                                        MyInputHTMLSource.Help = new LangText(MyAttribute[0].Help);
                                    }
                                    break;
                                // XMLSource inputs follow the CSS branch as well, with the XML
                                // change handler.
                                case "ZalneMex.CustomValues.XMLSource":
                                    MyInputXML = new PropertyXML();
                                    MyInputXML.Name = new LangText("~" + MyFields[i].Name);
                                    MyInputXML.PositionId = MyObject.GetHashCode().ToString() + "." + MyFields[i].Name;
                                    MyInputXML.Value = (XMLSource)MyFields[i].GetValue(MyObject, null);
                                    MyInputs.Add(MyInputXML);
                                    MyHInputs.Add(MyFields[i].Name, MyInputXML);
                                    Controls.Add(MyInputXML);
                                    MyInputXML.OnChanged += new VObject(PXML_OnChanged);
                                    MyInputXML.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                    MyInputXML.Enabled = !MyAttribute[0].ReadOnly;
                                    if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                    {
                                        MyInputXML.Help = new LangText(MyAttribute[0].Help);
                                    }
                                    break;
                                // Pixel sizes take Min, Max and the XY flag from the attribute.
                                // Their handler, PPixelSize_OnChanged, wraps the undo call in a
                                // try/catch.
                                case "ZalneMex.CustomValues.PixelSize":
                                    MyInputPixelSize = new PropertyPixelSize();
                                    MyInputPixelSize.Name = new LangText("~" + MyFields[i].Name);
                                    MyInputPixelSize.Value = (PixelSize)MyFields[i].GetValue(MyObject, null);
                                    MyInputPixelSize.Max = MyAttribute[0].Max;
                                    MyInputPixelSize.Min = MyAttribute[0].Min;
                                    MyInputPixelSize.XY = MyAttribute[0].XY;
                                    MyInputs.Add(MyInputPixelSize);
                                    MyHInputs.Add(MyFields[i].Name, MyInputPixelSize);
                                    Controls.Add(MyInputPixelSize);
                                    MyInputPixelSize.OnChanged += new VObject(PPixelSize_OnChanged);
                                    MyInputPixelSize.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                    MyInputPixelSize.Enabled = !MyAttribute[0].ReadOnly;
                                    if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                    {
                                        MyInputPixelSize.Help = new LangText(MyAttribute[0].Help);
                                    }
                                    break;
                                // Boolean inputs have no bounds. Their handler recomputes
                                // visibility, because Requires rules test boolean properties.
                                case "System.Boolean":
                                    MyInputBoolean = new PropertyBoolean();
                                    MyInputBoolean.Name = new LangText("~" + MyFields[i].Name);
                                    MyInputBoolean.Value = (bool)MyFields[i].GetValue(MyObject, null);
                                    MyInputs.Add(MyInputBoolean);
                                    Controls.Add(MyInputBoolean);
                                    MyHInputs.Add(MyFields[i].Name, MyInputBoolean);
                                    MyInputBoolean.OnChanged += new VObject(PBoolean_OnChanged);
                                    MyInputBoolean.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                    MyInputBoolean.Enabled = !MyAttribute[0].ReadOnly;
                                    if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                    {
                                        MyInputBoolean.Help = new LangText(MyAttribute[0].Help);
                                    }
                                    break;
                                // Min, Max and IsPercent are assigned before Value, so the bounds
                                // are already in place when the initial value is set.
                                case "ZalneMex.CustomValues.Percent":
                                    MyInputPercent = new PropertyPercent();
                                    MyInputPercent.Name = new LangText("~" + MyFields[i].Name);
                                    MyInputPercent.Max = MyAttribute[0].Max;
                                    MyInputPercent.Min = MyAttribute[0].Min;
                                    MyInputPercent.IsPercent = MyAttribute[0].IsPercent;
                                    MyInputPercent.Value = (Percent)MyFields[i].GetValue(MyObject, null);
                                    MyInputs.Add(MyInputPercent);
                                    Controls.Add(MyInputPercent);
                                    MyHInputs.Add(MyFields[i].Name, MyInputPercent);
                                    MyInputPercent.OnChanged += new VObject(PPercent_OnChanged);
                                    MyInputPercent.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                    MyInputPercent.Enabled = !MyAttribute[0].ReadOnly;
                                    if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                    {
                                        MyInputPercent.Help = new LangText(MyAttribute[0].Help);
                                    }
                                    break;
                                // Degree inputs take no bounds from the attribute.
                                case "ZalneMex.CustomValues.Degrees":
                                    MyInputDegrees = new PropertyDegrees();
                                    MyInputDegrees.Name = new LangText("~" + MyFields[i].Name);
                                    MyInputDegrees.Value = (Degrees)MyFields[i].GetValue(MyObject, null);
                                    MyInputs.Add(MyInputDegrees);
                                    Controls.Add(MyInputDegrees);
                                    MyHInputs.Add(MyFields[i].Name, MyInputDegrees);
                                    MyInputDegrees.OnChanged += new VObject(PDegrees_OnChanged);
                                    MyInputDegrees.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                    MyInputDegrees.Enabled = !MyAttribute[0].ReadOnly;
                                    if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                    {
                                        MyInputDegrees.Help = new LangText(MyAttribute[0].Help);
                                    }
                                    break;
                                // Easing inputs take Min and Max from the attribute, and these are
                                // set before the initial Value.
                                case "ZalneMex.CustomValues.Easing":
                                    MyInputEasing = new PropertyEasing();
                                    MyInputEasing.Name = new LangText("~" + MyFields[i].Name);
                                    MyInputEasing.Max = MyAttribute[0].Max;
                                    MyInputEasing.Min = MyAttribute[0].Min;
                                    MyInputEasing.Value = (Easing)MyFields[i].GetValue(MyObject, null);
                                    MyInputs.Add(MyInputEasing);
                                    Controls.Add(MyInputEasing);
                                    MyHInputs.Add(MyFields[i].Name, MyInputEasing);
                                    MyInputEasing.OnChanged += new VObject(PEasing_OnChanged);
                                    MyInputEasing.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                    MyInputEasing.Enabled = !MyAttribute[0].ReadOnly;
                                    if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                    {
                                        MyInputEasing.Help = new LangText(MyAttribute[0].Help);
                                    }
                                    break;
                                // WebFont inputs take no extra settings from the attribute.
                                case "ZalneMex.CustomValues.WebFont":
                                    MyInputWebFont = new PropertyWebFont();
                                    MyInputWebFont.Name = new LangText("~" + MyFields[i].Name);
                                    MyInputWebFont.Value = (WebFont)MyFields[i].GetValue(MyObject, null);
                                    MyInputs.Add(MyInputWebFont);
                                    Controls.Add(MyInputWebFont);
                                    MyHInputs.Add(MyFields[i].Name, MyInputWebFont);
                                    MyInputWebFont.OnChanged += new VObject(PWebFont_OnChanged);
                                    MyInputWebFont.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                    MyInputWebFont.Enabled = !MyAttribute[0].ReadOnly;
                                    if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                    {
                                        MyInputWebFont.Help = new LangText(MyAttribute[0].Help);
                                    }
                                    break;
                                // AllowAlpha from the attribute is applied before the initial
                                // colour is assigned.
                                case "System.Drawing.Color":
                                    MyInputColor = new PropertyColor();
                                    MyInputColor.Name = new LangText("~" + MyFields[i].Name);
                                    MyInputColor.AllowAlpha = MyAttribute[0].AllowAlpha;
                                    MyInputColor.Value = (Color)MyFields[i].GetValue(MyObject, null);
                                    MyInputs.Add(MyInputColor);
                                    Controls.Add(MyInputColor);
                                    MyHInputs.Add(MyFields[i].Name, MyInputColor);
                                    MyInputColor.OnChanged += new VObject(PColor_OnChanged);
                                    MyInputColor.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                    MyInputColor.Enabled = !MyAttribute[0].ReadOnly;
                                    if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                    {
                                        MyInputColor.Help = new LangText(MyAttribute[0].Help);
                                    }
                                    break;
                                // Symbols and EasingTypes are matched by name before the default
                                // branch, so each gets a dedicated input even if it is an enum.
                                case "ZalneMex.Utilities.Symbols":
                                    MyInputSymbol = new PropertySymbol();
                                    MyInputSymbol.Name = new LangText("~" + MyFields[i].Name);
                                    MyInputSymbol.Value = (Symbols)MyFields[i].GetValue(MyObject, null);
                                    MyInputs.Add(MyInputSymbol);
                                    Controls.Add(MyInputSymbol);
                                    MyHInputs.Add(MyFields[i].Name, MyInputSymbol);
                                    MyInputSymbol.OnChanged += new VObject(PSymbol_OnChanged);
                                    MyInputSymbol.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                    MyInputSymbol.Enabled = !MyAttribute[0].ReadOnly;
                                    if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                    {
                                        MyInputSymbol.Help = new LangText(MyAttribute[0].Help);
                                    }
                                    break;
                                // EasingTypes edits are handled by PEasingType_OnChanged, which
                                // also recomputes visibility and runs a new layout.
                                case "ZalneMex.CustomValues.EasingTypes":
                                    MyInputEasingType = new PropertyEasingType();
                                    MyInputEasingType.Name = new LangText("~" + MyFields[i].Name);
                                    MyInputEasingType.Value = (EasingTypes)MyFields[i].GetValue(MyObject, null);
                                    MyInputs.Add(MyInputEasingType);
                                    Controls.Add(MyInputEasingType);
                                    MyHInputs.Add(MyFields[i].Name, MyInputEasingType);
                                    MyInputEasingType.OnChanged += new VObject(PEasingType_OnChanged);
                                    MyInputEasingType.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                    MyInputEasingType.Enabled = !MyAttribute[0].ReadOnly;
                                    if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                    {
                                        MyInputEasingType.Help = new LangText(MyAttribute[0].Help);
                                    }
                                    break;
                                // Covers every other type. An enum gets a drop-down of its member
                                // names, a type whose attribute sets Custom gets a PropertyCustom
                                // driven by OnCustomEdit, and anything else gets no input and only
                                // has its type name logged.
                                default:
                                    // Compares the name of the direct base type with System.Enum,
                                    // which holds for every enum type.
                                    if (MyFields[i].PropertyType.BaseType.ToString() == "System.Enum")
                                    {
                                        MyInputChoice = new PropertyChoice();
                                        MyInputChoice.Name = new LangText("~" + MyFields[i].Name);
                                        // The options are the enum member names, each given a '~'
                                        // prefix like the property labels.
                                        string[] MyEnums = Enum.GetNames(MyFields[i].PropertyType);
                                        LangText[] MyEnumsL = new LangText[MyEnums.Length];
                                        for (int ii = 0; ii < MyEnums.Length; ii++)
                                        {
                                            MyEnumsL[ii] = new LangText("~" + MyEnums[ii]);
                                        }
                                        MyInputChoice.Choice = MyEnumsL;
                                        // ToString on the boxed enum gives the selected member
                                        // name, which PEnum_OnChanged later turns back into a
                                        // value with Enum.Parse.
                                        MyInputChoice.Value = MyFields[i].GetValue(MyObject, null).ToString();
                                        MyInputs.Add(MyInputChoice);
                                        Controls.Add(MyInputChoice);
                                        MyHInputs.Add(MyFields[i].Name, MyInputChoice);
                                        MyInputChoice.OnChanged += new VObject(PEnum_OnChanged);
                                        // IsEnum is set after the handler is attached;
                                        // GlobalChange_OnValueChanged reads it to detach
                                        // PEnum_OnChanged instead of PChoice_OnChanged.
                                        MyInputChoice.IsEnum = true;
                                        MyInputChoice.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                        MyInputChoice.Enabled = !MyAttribute[0].ReadOnly;
                                        if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                        {
                                            MyInputChoice.Help = new LangText(MyAttribute[0].Help);
                                        }
                                    }
                                    else if (MyAttribute[0].Custom)
                                    {
                                        // The raw property value is stored unconverted, and the
                                        // icon comes from the attribute.
                                        MyInputCustom = new PropertyCustom();
                                        MyInputCustom.Icon = MyAttribute[0].Icon;
                                        MyInputCustom.Name = new LangText("~" + MyFields[i].Name);
                                        MyInputCustom.Value = MyFields[i].GetValue(MyObject, null);
                                        MyInputs.Add(MyInputCustom);
                                        MyHInputs.Add(MyFields[i].Name, MyInputCustom);
                                        Controls.Add(MyInputCustom);
                                        MyInputCustom.OnChanged += new VObject(PCustom_OnChanged);
                                        // OnEdit goes to PCustom_OnEdit, which decides whether the
                                        // value was replaced; OnChanged is wired separately to
                                        // write the value back.
                                        MyInputCustom.OnEdit += new BoolObject(PCustom_OnEdit);
                                        MyInputCustom.Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                                        MyInputCustom.Enabled = !MyAttribute[0].ReadOnly;
                                        if (!String.IsNullOrEmpty(MyAttribute[0].Help))
                                        {
                                            MyInputCustom.Help = new LangText(MyAttribute[0].Help);
                                        }
                                    }
                                    else
                                    {
                                        // No input is made for such a property; only its type name
                                        // is written out.
                                        Tools.WriteLine(MyFields[i].PropertyType.ToString());
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            // Lays out the new inputs, or an empty form when the object is null.
            Refresh();
            if (MyObject != null && OnGetScroll != null)
            {
                OnGetScroll();
            }
            // Attached last, so interface size changes are followed again only once the form is
            // complete.
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }

        /// <summary>
        /// Called by a PropertyCustom with itself as the argument. The value returned by
        /// OnCustomEdit is compared by reference. Returning the same instance, even after changing
        /// its contents, counts as no change and gives false. Any other object, null included,
        /// becomes the new value and gives true. Without a subscriber nothing changes.
        /// </summary>
        bool PCustom_OnEdit(object Value)
        {
            PropertyCustom Sender = (PropertyCustom)Value;
            if (OnCustomEdit != null)
            {
                object O = OnCustomEdit(Sender.Value);
                if (O != Sender.Value)
                {
                    Sender.Value = O;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A change in visibility triggers a new layout before base handling runs.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            Refresh();
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// Checks the Requires and RequiresValue rules again for every input after a value that
        /// other inputs may depend on has changed. For each input it recovers the property name
        /// from the label, fetches that property's EditableAttribute again and sets Visible. Every
        /// entry in MyInputs must therefore be a PropertyInput whose '~'-prefixed name matches a
        /// property that carries the attribute.
        /// </summary>
        void UpdateRequirements()
        {
            if (MyObject != null)
            {
                PropertyInfo MyField = null;
                EditableAttribute[] MyAttribute;
                string MyName = null;
                for (int i = 0; i < MyInputs.Count; i++)
                {
                    // Drops the '~' prefix added in SetObject, so a label of "~Width" gives
                    // "Width".
                    MyName = ((PropertyInput)MyInputs[i]).Name.Value.Substring(1);
                    MyField = MyObject.GetType().GetProperty(MyName);
                    MyAttribute = (EditableAttribute[])MyField.GetCustomAttributes(typeof(EditableAttribute), true);
                    // Only Visible changes here; the callers run Refresh afterwards so that hidden
                    // inputs leave the layout.
                    MyInputs[i].Visible = CheckRequires(MyAttribute[0].Requires, MyAttribute[0].RequiresValue);
                }
            }
        }
        /// <summary>
        /// Returns true when every rule holds, and false at the first rule that fails. Requirements
        /// lists the names of bool properties: a plain name needs the property to be true, and a
        /// name starting with '!' needs it to be false. A null or empty array sets no rule.
        /// </summary>
        bool CheckRequires(string[] Requirements, string[] ValueRequirements)
        {
            PropertyInfo MyField;
            if (Requirements != null && Requirements.Length > 0)
            {
                for (int i = 0; i < Requirements.Length; i++)
                {
                    if (Requirements[i].StartsWith("!"))
                    {
                        MyField = MyObject.GetType().GetProperty(Requirements[i].Substring(1));
                        // The property is unboxed to bool, so every name in Requirements must
                        // refer to a bool property of the edited object.
                        if ((bool)MyField.GetValue(MyObject, null) == true)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        MyField = MyObject.GetType().GetProperty(Requirements[i]);
                        if ((bool)MyField.GetValue(MyObject, null) == false)
                        {
                            return false;
                        }
                    }
                }
            }
            // ValueRequirements holds pairs of a property name and an expected text, and each pair
            // is compared with the ToString of the property's current value.
            if (ValueRequirements != null && ValueRequirements.Length > 0)
            {
                // The loop steps by two, so the array is laid out as name, value, name, value and
                // needs an even length.
                for (int i = 0; i < ValueRequirements.Length; i += 2)
                {
                    MyField = MyObject.GetType().GetProperty(ValueRequirements[i]);
                    if (ValueRequirements[i + 1].StartsWith("!"))
                    {
                        // With the pair {"Mode", "!Auto"}, a Mode whose text is "Auto" fails the
                        // rule and hides the input; any other value passes.
                        if (MyField.GetValue(MyObject, null).ToString() == ValueRequirements[i + 1].Substring(1))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // A plain expected value must match exactly and with the same case, so the
                        // pair {"Mode", "Fixed"} fails when the value's text is "fixed".
                        if (MyField.GetValue(MyObject, null).ToString() != ValueRequirements[i + 1])
                        {
                            return false;
                        }
                    }
                }
            }
            // Reached only when no rule failed, including when both arrays are null or empty.
            return true;
        }
        /// <summary>
        /// Writes a colour edit back to the object. Like every change handler here, it gets the
        /// property name from the input label without its '~' prefix. It also records the property
        /// with the undo history before calling the setter, so ChangeProperty runs while the object
        /// still holds the old value.
        /// </summary>
        void PColor_OnChanged(object Value)
        {
            PropertyColor Sender = (PropertyColor)Value;
            string MyName = Sender.Name.Value.Substring(1);

            GetUndo().ChangeProperty(MyObject, MyName);
            MyObject.GetType().GetProperty(MyName).SetValue(MyObject, Sender.Value, null);

        }
        /// <summary>
        /// Uses the same record-then-set steps for symbol values; no visibility update follows.
        /// </summary>
        void PSymbol_OnChanged(object Value)
        {
            PropertySymbol Sender = (PropertySymbol)Value;
            string MyName = Sender.Name.Value.Substring(1);

            GetUndo().ChangeProperty(MyObject, MyName);
            MyObject.GetType().GetProperty(MyName).SetValue(MyObject, Sender.Value, null);
        }
        /// <summary>
        /// After the value is written, host rendering is paused while visibility is recomputed and
        /// the form laid out again, so the changed layout appears in one redraw. This needs a host
        /// control to be present.
        /// </summary>
        void PEasingType_OnChanged(object Value)
        {
            PropertyEasingType Sender = (PropertyEasingType)Value;
            string MyName = Sender.Name.Value.Substring(1);

            GetUndo().ChangeProperty(MyObject, MyName);
            MyObject.GetType().GetProperty(MyName).SetValue(MyObject, Sender.Value, null);
            Controls.HostControl.Rendering = false;
            UpdateRequirements();
            Refresh();
            Controls.HostControl.Rendering = true;
        }
        /// <summary>
        /// Turns the selected name back into the enum value and then refreshes visibility, because
        /// RequiresValue rules compare the text of values such as this one.
        /// </summary>
        void PEnum_OnChanged(object Value)
        {
            PropertyChoice Sender = (PropertyChoice)Value;
            string MyName = Sender.Name.Value.Substring(1);

            GetUndo().ChangeProperty(MyObject, MyName);
            // Enum.Parse is called with ignoreCase set to true, so "fixed" is accepted for a
            // member named Fixed. The result has the property's own enum type, so SetValue accepts
            // it.
            MyObject.GetType().GetProperty(MyName).SetValue(MyObject, Enum.Parse(MyObject.GetType().GetProperty(MyName).PropertyType, Sender.Value, true), null);
            Controls.HostControl.Rendering = false;
            UpdateRequirements();
            Refresh();
            Controls.HostControl.Rendering = true;
        }
        /// <summary>
        /// Writes the chosen string unchanged. It does nothing when no object is shown, and it
        /// pauses and resumes rendering only when a host control exists.
        /// </summary>
        void PChoice_OnChanged(object Value)
        {
            if (MyObject != null)
            {
                PropertyChoice Sender = (PropertyChoice)Value;
                string MyName = Sender.Name.Value.Substring(1);

                GetUndo().ChangeProperty(MyObject, MyName);
                MyObject.GetType().GetProperty(MyName).SetValue(MyObject, Sender.Value, null);
                // Keeps a local copy, so the same host that was paused is the one resumed after
                // the refresh.
                RenderForm Fm = Controls.HostControl;
                if (Fm != null)
                {
                    Fm.Rendering = false;
                }
                UpdateRequirements();
                Refresh();
                if (Fm != null)
                {
                    Fm.Rendering = true;
                }
            }
        }
        /// <summary>
        /// Requires rules test boolean properties, so after the value is written, visibility is
        /// recomputed and the form laid out again during a rendering pause.
        /// </summary>
        void PBoolean_OnChanged(object Value)
        {
            PropertyBoolean Sender = (PropertyBoolean)Value;
            string MyName = Sender.Name.Value.Substring(1);

            GetUndo().ChangeProperty(MyObject, MyName);
            MyObject.GetType().GetProperty(MyName).SetValue(MyObject, Sender.Value, null);
            Controls.HostControl.Rendering = false;
            UpdateRequirements();
            Refresh();
            Controls.HostControl.Rendering = true;
        }
        /// <summary>
        /// Does nothing when no object is shown or the sender is null. The undo record is made
        /// before the property lookup, and the setter runs only when a property with that name
        /// exists.
        /// </summary>
        void PPercent_OnChanged(object Value)
        {
            if (MyObject != null)
            {
                PropertyPercent Sender = (PropertyPercent)Value;
                if (Sender != null)
                {
                    string MyName = Sender.Name.Value.Substring(1);

                    GetUndo().ChangeProperty(MyObject, MyName);
                    PropertyInfo Pi = MyObject.GetType().GetProperty(MyName);
                    if (Pi != null)
                    {
                        Pi.SetValue(MyObject, Sender.Value, null);
                    }
                    // Visibility and layout are refreshed here without pausing host rendering.
                    UpdateRequirements();
                    Refresh();
                }
            }
        }
        /// <summary>
        /// Has the same guards as the percent handler, apart from the property lookup, followed by
        /// a visibility update and a new layout.
        /// </summary>
        void PDegrees_OnChanged(object Value)
        {
            if (MyObject != null)
            {
                PropertyDegrees Sender = (PropertyDegrees)Value;
                if (Sender != null)
                {
                    string MyName = Sender.Name.Value.Substring(1);

                    GetUndo().ChangeProperty(MyObject, MyName);
                    MyObject.GetType().GetProperty(MyName).SetValue(MyObject, Sender.Value, null);
                    UpdateRequirements();
                    Refresh();
                }
            }
        }
        /// <summary>
        /// Records, writes the easing value, then recomputes visibility and runs a new layout.
        /// </summary>
        void PEasing_OnChanged(object Value)
        {
            PropertyEasing Sender = (PropertyEasing)Value;
            string MyName = Sender.Name.Value.Substring(1);

            GetUndo().ChangeProperty(MyObject, MyName);
            MyObject.GetType().GetProperty(MyName).SetValue(MyObject, Sender.Value, null);
            UpdateRequirements();
            Refresh();
        }
        /// <summary>
        /// Records, writes the web font value, then recomputes visibility and runs a new layout.
        /// </summary>
        void PWebFont_OnChanged(object Value)
        {
            PropertyWebFont Sender = (PropertyWebFont)Value;
            string MyName = Sender.Name.Value.Substring(1);

            GetUndo().ChangeProperty(MyObject, MyName);
            MyObject.GetType().GetProperty(MyName).SetValue(MyObject, Sender.Value, null);
            UpdateRequirements();
            Refresh();
        }
        /// <summary>
        /// Script edits are only recorded and written back; no visibility update or new layout
        /// follows.
        /// </summary>
        void PScript_OnChanged(object Value)
        {
            PropertyScript Sender = (PropertyScript)Value;
            string MyName = Sender.Name.Value.Substring(1);

            GetUndo().ChangeProperty(MyObject, MyName);
            MyObject.GetType().GetProperty(MyName).SetValue(MyObject, Sender.Value, null);
        }
        /// <summary>
        /// CSS edits are only recorded and written back, like script edits.
        /// </summary>
        void PCSS_OnChanged(object Value)
        {
            PropertyCSS Sender = (PropertyCSS)Value;
            string MyName = Sender.Name.Value.Substring(1);

            GetUndo().ChangeProperty(MyObject, MyName);
            MyObject.GetType().GetProperty(MyName).SetValue(MyObject, Sender.Value, null);
        }
        /// <summary>
        /// HTML source edits are only recorded and written back.
        /// </summary>
        void PHTMLSource_OnChanged(object Value)
        {
            PropertyHTMLSource Sender = (PropertyHTMLSource)Value;
            string MyName = Sender.Name.Value.Substring(1);

            GetUndo().ChangeProperty(MyObject, MyName);
            MyObject.GetType().GetProperty(MyName).SetValue(MyObject, Sender.Value, null);
        }
        /// <summary>
        /// XML source edits are only recorded and written back.
        /// </summary>
        void PXML_OnChanged(object Value)
        {
            PropertyXML Sender = (PropertyXML)Value;
            string MyName = Sender.Name.Value.Substring(1);

            GetUndo().ChangeProperty(MyObject, MyName);
            MyObject.GetType().GetProperty(MyName).SetValue(MyObject, Sender.Value, null);
        }
        /// <summary>
        /// Writes back the value the PropertyCustom holds, which PCustom_OnEdit may have replaced.
        /// </summary>
        void PCustom_OnChanged(object Value)
        {
            PropertyCustom Sender = (PropertyCustom)Value;
            string MyName = Sender.Name.Value.Substring(1);

            GetUndo().ChangeProperty(MyObject, MyName);
            MyObject.GetType().GetProperty(MyName).SetValue(MyObject, Sender.Value, null);
        }
        /// <summary>
        /// The undo step is optional here. A null history skips it, and an exception from
        /// ChangeProperty is logged through Tools.Track with the build number, object, property and
        /// value, after which the new value is still written.
        /// </summary>
        void PPixelSize_OnChanged(object Value)
        {
            if (MyObject != null)
            {
                PropertyPixelSize Sender = (PropertyPixelSize)Value;
                if (Sender != null && MyObject != null)
                {
                    string MyName = Sender.Name.Value.Substring(1);

                    try
                    {
                        if (GetUndo() != null)
                        {
                            GetUndo().ChangeProperty(MyObject, MyName);
                        }
                    }
                    catch (Exception ex)
                    {
                        Tools.Track("Temp Exception (" + Tools.Version.Build + ") PixelSize " + MyObject + "," + MyName + "," + Sender.Value + " " + ex);
                    }

                    // If no public property has this name, the setter is skipped.
                    PropertyInfo Pi = MyObject.GetType().GetProperty(MyName);
                    if (Pi != null)
                    {
                        Pi.SetValue(MyObject, Sender.Value, null);
                    }
                }
            }
        }
        /// <summary>
        /// Writes free-text edits back as strings; no visibility update follows.
        /// </summary>
        void PString_OnChanged(object Value)
        {
            PropertyString Sender = (PropertyString)Value;
            string MyName = Sender.Name.Value.Substring(1);

            GetUndo().ChangeProperty(MyObject, MyName);
            MyObject.GetType().GetProperty(MyName).SetValue(MyObject, Sender.Value, null);
        }
        /// <summary>
        /// Writes a changed script id back to its property; no visibility update follows.
        /// </summary>
        void PScriptId_OnChanged(object Value)
        {
            PropertyScriptId Sender = (PropertyScriptId)Value;
            string MyName = Sender.Name.Value.Substring(1);

            GetUndo().ChangeProperty(MyObject, MyName);
            MyObject.GetType().GetProperty(MyName).SetValue(MyObject, Sender.Value, null);
        }
        /// <summary>
        /// SetValue boxes Sender.Value, which fits because SetObject creates this input only for
        /// System.Int32 properties.
        /// </summary>
        void PInteger_OnChanged(object Value)
        {
            PropertyInteger Sender = (PropertyInteger)Value;
            string MyName = Sender.Name.Value.Substring(1);

            GetUndo().ChangeProperty(MyObject, MyName);
            MyObject.GetType().GetProperty(MyName).SetValue(MyObject, Sender.Value, null);
        }
        /// <summary>
        /// Writes double values back in the same way as the integer handler.
        /// </summary>
        void PDouble_OnChanged(object Value)
        {
            PropertyDouble Sender = (PropertyDouble)Value;
            string MyName = Sender.Name.Value.Substring(1);

            GetUndo().ChangeProperty(MyObject, MyName);
            MyObject.GetType().GetProperty(MyName).SetValue(MyObject, Sender.Value, null);
        }
        /// <summary>
        /// Runs a layout pass with the parent's current size. It does nothing until a parent exists
        /// that is wider than two gaps, the same threshold that the overload checks.
        /// </summary>
        public override void Refresh()
        {
            if (Parent != null && Parent.Width > Art.Gap * 2)
            {
                Refresh(Parent.Width, Parent.Height);
            }
        }
        /// <summary>
        /// Lays out the visible inputs in list order inside a column as wide as the parent minus a
        /// gap on each side, and never narrower than 200. For example, with a Gap of 8, a 500-wide
        /// parent gives 484, while a 150-wide parent gives 134, which is raised to 200. The editor
        /// itself ends up one pixel narrower than that column, as tall as the layout reports.
        /// </summary>
        public void Refresh(int NewParentWidth, int NewParentHeight)
        {
            int Gap = Art.Gap;
            if (Parent != null && NewParentWidth > Gap + Gap)
            {
                int Width = NewParentWidth - Gap - Gap;
                if (Width < 200)
                {
                    Width = 200;
                }
                // A new LayoutManager is made for each pass, so positions from earlier layouts
                // never carry over; hidden inputs are left out and take no space.
                LayoutManager MyLayout = new LayoutManager();
                for (int i = 0; i < MyInputs.Count; i++)
                {
                    if (MyInputs[i].Visible)
                    {
                        MyLayout.AddInput(MyInputs[i]);
                    }
                }
                // Inputs start one gap in from the top-left corner, and the same width minus one
                // is used for both arranging and measuring, so the two agree.
                MyLayout.Arrange(Gap, Gap, Width - 1);
                Size = new Size(Width - 1, MyLayout.GetFormHeight(Width - 1));
            }
        }

        /// <summary>
        /// Maps each runtime type to its public properties, filled by SetObject.
        /// </summary>
        Dictionary<Type, PropertyInfo[]> MyInfos = new Dictionary<Type, PropertyInfo[]>();
        /// <summary>
        /// Holds the inputs in creation order, which is also layout order; UpdateRequirements walks
        /// this list to reset visibility.
        /// </summary>
        List<RenderControl> MyInputs = new List<RenderControl>();
        /// <summary>
        /// Holds the same inputs keyed by property name, used to route GlobalChange notifications;
        /// it always holds the same entries as MyInputs.
        /// </summary>
        Dictionary<string, RenderControl> MyHInputs = new Dictionary<string, RenderControl>();
        /// <summary>
        /// The edited object, which is null for an empty form; the change handlers read and write
        /// its properties through reflection.
        /// </summary>
        object MyObject = null;
        /// <summary>
        /// Optional history for this editor; when it is null, GetUndo returns GlobalChange.Undo.
        /// </summary>
        UndoHistory MyHistory = null;
        /// <summary>
        /// The id from the last SetObject, reused by Reload and given as OwnerName to string and
        /// script inputs.
        /// </summary>
        string MyId = null;
    }
}
