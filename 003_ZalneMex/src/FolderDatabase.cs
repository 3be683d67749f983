/*
 * Declares shared delegate types whose names give the return type and then the parameter types in
 * order. Names starting with V return void, and Bool returns bool. Int returns int, and Object,
 * StringArray and Rect return object, string[] and Rectangle. For example, VStringIntInt takes a
 * string and two ints and returns nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZalneMex;
using ZalneMex.Forms;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Menus;

namespace ZalneMex
{
    public delegate bool BoolEmpty();
    public delegate bool BoolObject(object Value);
    public delegate bool BoolString(string Value);
    public delegate int IntObjectString(object Value1, string Value2);
    public delegate object ObjectObject(object Value);
    public delegate string[] StringArrayString(string Value1);
    public delegate void VBoolean(bool Value);
    public delegate void VDouble(double Value);
    public delegate void VEmpty();
    public delegate void VException(Exception err);
    public delegate void VInt(int Value);
    public delegate void VIntInt(int Value1, int Value2);
    public delegate void VIntIntInt(int Value1, int Value2, int Value3);
    public delegate void VObject(object Value);
    public delegate void VPushToolbarButton(PushToolbarButton Button);
    public delegate void VObjectInt(object Value1, int Value2);
    public delegate void VObjectObject(object Value1, object Value2);
    public delegate void VObjectString(object Value1, string Value2);
    public delegate void VPoint(Point Value);
    public delegate void VString(string Value1);
    public delegate void VStringIntInt(string Value1, int Value2, int Value3);
    public delegate void VStringString(string Value1, string Value2);
    /// <summary>
    /// Besides two strings, this passes a string-to-string dictionary, so a handler receives the
    /// caller's dictionary reference and can read or change its entries.
    /// </summary>
    public delegate void VStringStringDic(string Value1, string Value2, Dictionary<string, string> Dic);
    public delegate void VBooleanIntInt(bool Value, int Value2, int Value3);
    public delegate void VObjectMouse(object Value, RenderMouseEvent e);
    public delegate void VObjectKey(object Value, RenderKeyEvent e);
    public delegate void VObjectDrag(object Value, RenderDragEvent drgevent);
    public delegate void VControl(RenderControl Value);
    public delegate Rectangle RectRect(Rectangle Box);
    /// <summary>
    /// Here the first parameter is a RenderEvent rather than a graphics object, and a handler
    /// returns a Rectangle given that event and a box.
    /// </summary>
    public delegate Rectangle RectGraphicsRect(RenderEvent e, Rectangle Box);
}
