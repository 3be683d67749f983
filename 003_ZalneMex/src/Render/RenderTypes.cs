// The small types of ZalneMex.Render that the render files and their callers
// name: the enums that copy Windows Forms values (BaseForm casts between them and the framework
// enums), the cursor, clip, brush and path kinds, and the delegates and interfaces beside them.
using System.Drawing;

namespace ZalneMex.Render
{
    [System.Flags]
    public enum MouseButtons
    {
        None = 0,
        Left = 0x100000,
        Right = 0x200000,
        Middle = 0x400000,
        XButton1 = 0x800000,
        XButton2 = 0x1000000,
    }

    /// <summary>
    /// Render mouse event buttons are compared against these, so they are constants of MouseButtons.
    /// </summary>
    public static class RenderMouseButtons
    {
        public const MouseButtons None = MouseButtons.None;
        public const MouseButtons Left = MouseButtons.Left;
        public const MouseButtons Right = MouseButtons.Right;
    }

    /// <summary>
    /// Import is the extra result of the new image dialog.
    /// </summary>
    public enum DialogResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7,
        Import = 8,
    }

    [System.Flags]
    public enum DragDropEffects
    {
        None = 0,
        Copy = 1,
        Move = 2,
        Link = 4,
        Scroll = unchecked((int)0x80000000),
        All = Copy | Move | Scroll,
    }

    [System.Flags]
    public enum ControlStyles
    {
        UserPaint = 0x2,
        Opaque = 0x4,
        ResizeRedraw = 0x10,
        Selectable = 0x200,
        UserMouse = 0x400,
        SupportsTransparentBackColor = 0x800,
        AllPaintingInWmPaint = 0x2000,
        OptimizedDoubleBuffer = 0x20000,
    }

    public enum MessageBoxButtons
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4,
    }

    /// <summary>
    /// The first kinds map to Windows Forms cursors in RenderConvert; the others show as the arrow.
    /// </summary>
    public enum RenderCursor
    {
        Default = 0,
        Arrow,
        Cross,
        Hand,
        Help,
        HSplit,
        VSplit,
        IBeam,
        SizeAll,
        SizeNESW,
        SizeNS,
        SizeNWSE,
        SizeWE,
        WaitCursor,
        DragNone,
        DragCopy,
        Pointer,
        PointingFinger,
        Zoom,
        Normal,
    }

    public enum HitTests
    {
        MouseMove,
        MouseDown,
        MouseWheel,
    }

    /// <summary>
    /// RenderGraphics handles Add, Intersect and Exclude; any other kind leaves the clip alone.
    /// </summary>
    public enum GraphicsClipTypes
    {
        Intersect,
        Add,
        Exclude,
        Replace,
        Difference,
        And,
        Clip,
        ClipChildren,
        Include,
    }

    public enum RenderBrushTypes
    {
        Solid,
        Linear,
        Radial,
        Hatch,
        Texture,
    }

    public enum RenderPathPartTypes
    {
        Start,
        Close,
        Line,
        Ellipse,
        Rectangle,
        Arc,
    }

    /// <summary>
    /// One recorded step of a RenderPath, replayed onto a GraphicsPath when the path is built.
    /// </summary>
    public interface IRenderPathPart
    {
        RenderPathPartTypes Type { get; }
        void AddToPath(System.Drawing.Drawing2D.GraphicsPath Path);
    }

    /// <summary>
    /// Draws one printed page and returns true when another page follows.
    /// </summary>
    public delegate bool BoolDrawPage(RenderPrintDocument Document, RenderGraphics Canvas, Rectangle Bounds, int Page);

    public enum PushButtonState
    {
        Normal,
        Over,
        Pressed,
        Focus,
        ControlFocus,
        ControlOver,
        Disabled,
        Hot,
        Default,
        Down,
        Up,
        Highlighted,
        Selected,
    }

    /// <summary>
    /// What RenderControl and the native BaseControl share, so scenes can hold either.
    /// </summary>
    public interface IControl
    {
        bool Visible { get; set; }
        void Dispose();
    }

    /// <summary>
    /// A list shown inside a popup: the holder scrolls the selection into view and passes the
    /// chosen value on.
    /// </summary>
    public interface IPopupControlList
    {
        event VObject OnSelectionChanged;
        event VString OnSelect;
        Rectangle GetSelectionBox();
        int GetPreferredHeight(int NewWidth);
    }
}

namespace ZalneMex.Controls
{
    /// <summary>
    /// The part of a RenderForm's frame under the mouse: the title moves the form, the edges and
    /// corners resize it.
    /// </summary>
    public enum FormGrab
    {
        None,
        Title,
        TopLeft,
        TopRight,
        BottomRight,
        BottomLeft,
        Top,
        Bottom,
        Left,
        Right,
    }
}

namespace ZalneMex.Utilities
{
    /// <summary>
    /// A point with double coordinates. A struct, so fields that are never assigned start at 0,0.
    /// </summary>
    public struct PointD
    {
        public double X;
        public double Y;
        public PointD(double NewX, double NewY)
        {
            X = NewX;
            Y = NewY;
        }
    }
}
