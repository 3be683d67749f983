/*
 * Implements a self-drawn text box that stores its content as a list of lines and tracks a caret
 * (line and column) plus a selection anchor kept as a flat offset, in which every line break
 * counts as two characters to match the \r\n joins of Text. Mouse, key and menu handlers move the
 * caret or edit the lines through shared helpers (GetPos, SetPos, SplitText, SetText) and then
 * call Invalidate so OnRender repaints. OnRender and FindPosition both derive the scroll offsets
 * from the caret, so the view follows the caret. Edits set AddedText, which AddHistory later turns
 * into an undo snapshot.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ZalneMex.Menus;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Controls
{
  public class TextBoxPlus : RenderControl, IKeyControl
  {
    /// <summary>
    /// Raised after typing, deleting, line breaks, cut, paste and the clear button change the
    /// content; assigning Text, Undo, Redo and the indent and comment helpers do not raise it.
    /// </summary>
    public event VObject TextChanged;

    public event VObject OnEnterPressed;
    public event VObject OnEscapePressed;
    /// <summary>
    /// Raised with 1 when Up is pressed on the first line and with -1 when Down is pressed on the
    /// last line.
    /// </summary>
    public event VObjectInt OnUpDown;
    /// <summary>
    /// Reports character codes: every key press character (accepted or not), 13 for Return and 27
    /// for Escape when the box is not read-only.
    /// </summary>
    public event VObjectInt OnKeyPressed;

    public TextBoxPlus()
    {
      MyCharWidths = new Dictionary<char, SizeF>();

      MyLines = new List<string>();
      MyKeyboardType = KeyboardTypes.Text;

      // -1 means no length limit; every MaxLength check tests for -1 before comparing lengths.
      MyMaxLength = -1;
      // Inner padding in pixels used for text layout; Customize adds its border width to it.
      Border = 2;
      MyPasswordChar = '•';

      MyHistory = new List<TextHistory>();

      CarotBox = Rectangle.Empty;

      // The order of these AddItem calls fixes the indexes UpdateMenu uses: 0 Cut, 1 Copy, 2
      // Paste, 3 Undo, 4 Redo, 5 SelectAll, 6 SelectNone.
      MyMenu = new PopupMenu();
      MyMenu.AddItem(new RenderMenuItem("~Cut", "Cut", ImageManager.Get("Cut"), OnMenuPress, new ShortcutKey(Keys.Control, Keys.X)));
      MyMenu.AddItem(new RenderMenuItem("~Copy", "Copy", ImageManager.Get("Copy"), OnMenuPress, new ShortcutKey(Keys.Control, Keys.C)));
      MyMenu.AddItem(new RenderMenuItem("~Paste", "Paste", ImageManager.Get("Paste"), OnMenuPress, new ShortcutKey(Keys.Control, Keys.V)));
      MyMenu.AddItem(new RenderMenuItem("~Undo", "Undo", ImageManager.Get("Undo"), OnMenuPress, new ShortcutKey(Keys.Control, Keys.Z)));
      MyMenu.AddItem(new RenderMenuItem("~Redo", "Redo", ImageManager.Get("Redo"), OnMenuPress, new ShortcutKey(Keys.Control, Keys.Y), new ShortcutKey(Keys.LWin, Keys.Shift, Keys.Z)));
      MyMenu.AddItem(new RenderMenuItem("~SelectAll", "SelectAll", null, OnMenuPress, new ShortcutKey(Keys.Control, Keys.A)));
      MyMenu.AddItem(new RenderMenuItem("~SelectNone", "SelectNone", null, OnMenuPress, new ShortcutKey(Keys.Control, Keys.B)));

      MyCarotTime = TimeSpan.Zero;

      MyLastTime = DateTime.Now;

      CBorderWidth = 1;

      ClipBounds = true;

      MyFont = Art.GetFont(Art.TextItemHeight * 0.5F);

      Selectable = true;

      Cursor = RenderCursor.IBeam;

      // Assigning Text runs SetText, which leaves MyLines with at least one line, and seeds the
      // undo history with the empty state; later code indexes MyLines[SelectLine] without checking
      // for an empty list.
      Text = "";

      Height = Art.TextItemHeight + 4;

      // Removed again in Dispose.
      Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
    }

    /// <summary>
    /// Measured size per character for the current font; cleared whenever the font name, the font
    /// size or the interface size changes, because the stored widths no longer match.
    /// </summary>
    private Dictionary<char, SizeF> MyCharWidths;
    /// <summary>
    /// The content split at line breaks, without the break characters; after SetText it always has
    /// at least one entry.
    /// </summary>
    private List<string> MyLines;
    private KeyboardTypes MyKeyboardType;
    private int MyMaxLength;
    private int Border;
    private char MyPasswordChar;
    /// <summary>
    /// Undo snapshots of text and selection. HistoryIndex counts the entries in effect, so the
    /// current state is MyHistory[HistoryIndex - 1] and entries at HistoryIndex or later are redo
    /// steps.
    /// </summary>
    private List<TextHistory> MyHistory;

    /// <summary>
    /// Caret rectangle from the last render; the blink tick repaints only this area, and the
    /// keyboard menu opens at it.
    /// </summary>
    private Rectangle CarotBox;
    private PopupMenu MyMenu;

    /// <summary>
    /// Caret column within SelectLine. The SelectPos property clamps negatives to 0; GoLeft writes
    /// this field directly so it can reach -1 and wrap to the end of the previous line.
    /// </summary>
    private int MySelectPos;
    private int SelectPos
    {
      get { return MySelectPos; }
      set
      {
        MySelectPos = value;
        if (MySelectPos < 0) MySelectPos = 0;
      }
    }
    /// <summary>
    /// Caret line, an index into MyLines.
    /// </summary>
    private int SelectLine;
    /// <summary>
    /// First line scrolled into view in multiline mode; OnRender and FindPosition recompute it so
    /// the caret line stays visible.
    /// </summary>
    private int StartLine;

    /// <summary>
    /// Horizontal pixel origin of the text; it goes negative when a long line is scrolled left to
    /// keep the caret in view.
    /// </summary>
    private int StartLeft;
    /// <summary>
    /// Selection anchor as a flat offset into Text. The selection runs between this and
    /// GetPos(SelectPos, SelectLine) in either order, and equal values mean nothing is selected.
    /// </summary>
    private int MySelectionStart;

    /// <summary>
    /// Real time accumulated since the caret was last reset; the caret is drawn while its
    /// Milliseconds part is under 500.
    /// </summary>
    private TimeSpan MyCarotTime;
    private DateTime MyLastTime;

    /// <summary>
    /// True while the left button drags the scrollbar thumb.
    /// </summary>
    private bool ScrollGrabbed;
    private bool MyMultiline;
    private bool MyPassword;
    /// <summary>
    /// True while the left button drags a text selection.
    /// </summary>
    private bool Grabbed;
    private bool MyReadOnly;
    /// <summary>
    /// True while the pointer is over the clear button; MyPressedClear marks a press that began on
    /// it, and the text is cleared only if both still hold at mouse up.
    /// </summary>
    private bool MyOverClear;
    private bool MyPressedClear;

    private int HistoryIndex;

    private RenderFont MyFont;
    /// <summary>
    /// Returns the custom font once FontName or FontSize has been set, otherwise the default font
    /// sized to the interface.
    /// </summary>
    private RenderFont GetFont()
    {
      if (MyCustomFont == null) return MyFont;
      return MyCustomFont;
    }
    /// <summary>
    /// The line pitch is 1.3 times the font size, truncated: a size of 10 gives 13 pixels.
    /// Rendering, hit-testing and scrolling all use this same value.
    /// </summary>
    private int GetLineHeight()
    {
      if (MyCustomFont == null) return (int)(MyFont.Size * 1.3);
      return (int)(MyCustomFont.Size * 1.3);
    }
    /// <summary>
    /// Setting either font property first creates MyCustomFont from MyFont.Duplicate(), so the
    /// change goes to that font and GetFont returns it from then on.
    /// </summary>
    public string FontName
    {
      get { return MyFont.Name; }
      set
      {
        if (MyCustomFont == null) MyCustomFont = MyFont.Duplicate();
        if (MyCustomFont.Name != value)
        {
          MyCustomFont.Name = value;
          MyCharWidths.Clear();
        }
      }
    }
    public float FontSize
    {
      get { return MyFont.Size; }
      set
      {
        if (MyCustomFont == null) MyCustomFont = MyFont.Duplicate();
        if (MyCustomFont.Size != value)
        {
          MyCustomFont.Size = value;
          MyCharWidths.Clear();
        }
      }
    }

    /// <summary>
    /// Caret blink timer. OnLostFocus, Dispose, the finalizer, and OnTick (when there is no host)
    /// dispose it and set it to null.
    /// </summary>
    private SafeTimer MyTimer;

    private bool MyOver;
    private bool MyAllowTab;
    private bool MyAllowClear;

    /// <summary>
    /// Set by Customize, CustomizeOver and CustomizeFocus; OnRender uses the custom brushes and
    /// pens only when the matching flag is set.
    /// </summary>
    private bool MyCustom;
    private bool MyCustomOver;
    private bool MyCustomFocus;

    private RenderBrush CBackBrush;
    private RenderBrush CFontBrush;
    private BorderTypes CBorderType;
    private RenderPen CBorderPen;
    private int CBorderWidth;
    private RenderFont MyCustomFont;

    private RenderBrush COverBackBrush;
    private RenderBrush COverFontBrush;
    private RenderPen COverBorderPen;

    private RenderBrush CFocusBackBrush;
    private RenderBrush CFocusFontBrush;
    private RenderPen CFocusBorderPen;

    /// <summary>
    /// Switches rendering to the given colors and border. When a border is used, Border grows by
    /// NewBorderWidth, moving the text inward by that many pixels. CustomizeOver and CustomizeFocus
    /// read CBorderType and CBorderWidth, so call this first.
    /// </summary>
    public void Customize(Color NewBackColor, Color NewFontColor, BorderTypes NewBorderType, Color NewBorderColor, int NewBorderWidth)
    {
      MyCustom = true;

      CBackBrush = new RenderBrush(NewBackColor);
      CFontBrush = new RenderBrush(NewFontColor);
      CBorderType = NewBorderType;
      CBorderWidth = NewBorderWidth;
      if (NewBorderType != BorderTypes.None)
      {
        Border += NewBorderWidth;
        CBorderPen = new RenderPen(NewBorderColor, NewBorderWidth);
        if (NewBorderType == BorderTypes.Dotted) CBorderPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
        else if (NewBorderType == BorderTypes.Dashed) CBorderPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
      }
    }
    /// <summary>
    /// Hover colors. A border pen is created only if Customize has already set a border type other
    /// than None, and it uses that type's width and dash style.
    /// </summary>
    public void CustomizeOver(Color NewBackColor, Color NewFontColor, Color NewBorderColor)
    {
      MyCustomOver = true;
      COverBackBrush = new RenderBrush(NewBackColor);
      COverFontBrush = new RenderBrush(NewFontColor);
      if (CBorderType != BorderTypes.None)
      {
        COverBorderPen = new RenderPen(NewBorderColor, CBorderWidth);
        if (CBorderType == BorderTypes.Dotted) COverBorderPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
        else if (CBorderType == BorderTypes.Dashed) COverBorderPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
      }
    }
    /// <summary>
    /// Focus colors. The border pen follows the same rule as CustomizeOver.
    /// </summary>
    public void CustomizeFocus(Color NewBackColor, Color NewFontColor, Color NewBorderColor)
    {
      MyCustomFocus = true;
      CFocusBackBrush = new RenderBrush(NewBackColor);
      CFocusFontBrush = new RenderBrush(NewFontColor);
      if (CBorderType != BorderTypes.None)
      {
        CFocusBorderPen = new RenderPen(NewBorderColor, CBorderWidth);
        if (CBorderType == BorderTypes.Dotted) CFocusBorderPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
        else if (CBorderType == BorderTypes.Dashed) CFocusBorderPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
      }
    }

    /// <summary>
    /// Decides whether the thin scrollbar shows and picks the cursor. It shows for an enabled,
    /// visible multiline box that is focused or that contains the given point, so (-1, -1) tests
    /// focus alone. Over the right strip the cursor becomes a hand only when LineHeight times the
    /// line count exceeds Height - 4. Otherwise the scrollbar is hidden again.
    /// </summary>
    private void CheckShowScrollbar(int X, int Y)
    {
      ShowScrollbar = Multiline && Enabled && Visible && (Focused || (X >= 0 && Y >= 0 && X < Width && Y < Width));
      if (ShowScrollbar && X >= Width - 3 - SystemInformation.VerticalScrollBarWidth / 2)
      {
        int LineHeight = GetLineHeight();
        if (LineHeight * MyLines.Count > Height - 4) Cursor = RenderCursor.Hand;
        else
        {
          ShowScrollbar = false;
          Cursor = RenderCursor.IBeam;
        }
      }
      else Cursor = RenderCursor.IBeam;
    }

    public bool AllowClear
    {
      get { return MyAllowClear; }
      set { MyAllowClear = value; }
    }

    /// <summary>
    /// Rebuilds the default font at the new interface size and clears the width cache to match.
    /// </summary>
    private void Art_OnInterfaceSizeChanged()
    {
      MyFont = Art.GetFont(Art.TextItemHeight * 0.5F);
      MyCharWidths.Clear();
    }

    /// <summary>
    /// Shows or hides each popup item for the current state before the menu opens. AddHistory runs
    /// first, so pending typing is committed and the Undo and Redo items reflect it. Undo needs
    /// HistoryIndex &gt; 1 because entry 0 is the state set through Text.
    /// </summary>
    private void UpdateMenu()
    {
      AddHistory();

      string SelText = SelectedText;
      MyMenu[0].Visible = !ReadOnly && !string.IsNullOrEmpty(SelText);
      MyMenu[1].Visible = !string.IsNullOrEmpty(SelText);

      bool ContainsText = false;

      ContainsText = Clipboard.ContainsText();
      MyMenu[2].Visible = ReadOnly ? false : ContainsText;

      MyMenu[3].Visible = !ReadOnly && HistoryIndex > 1;
      MyMenu[4].Visible = !ReadOnly && HistoryIndex < MyHistory.Count;

      MyMenu[5].Visible = MyLines.Count > 1 || !string.IsNullOrEmpty(Text);
      MyMenu[6].Visible = !string.IsNullOrEmpty(SelText);
    }
    /// <summary>
    /// Runs the popup command named by NewId. Cut and Copy do nothing without a selection. In a
    /// read-only box Cut still copies but does not delete. Deletion is AddText(""), which replaces
    /// the selection with nothing.
    /// </summary>
    private void OnMenuPress(object Sender, string NewId)
    {
      string NewText = null;
      switch (NewId)
      {
        case "Cut":
          NewText = SelectedText;
          if (string.IsNullOrEmpty(NewText)) break;
          Clipboard.SetText(NewText);
          if (ReadOnly) break;
          AddText("");
          Invalidate();
          break;
        case "Copy":
          NewText = SelectedText;
          if (string.IsNullOrEmpty(NewText)) break;
          Clipboard.SetText(NewText);
          break;
        case "Paste":
          if (ReadOnly || !Clipboard.ContainsText()) break;
          AddText(Clipboard.GetText());
          Invalidate();
          break;
        case "Undo":
          if (ReadOnly) break;
          Undo();
          Invalidate();
          break;
        case "Redo":
          if (ReadOnly) break;
          Redo();
          Invalidate();
          break;
        case "SelectAll":
          SelectAll();
          break;
        case "SelectNone":
          SelectNone();
          break;
      }
    }

    /// <summary>
    /// Puts the anchor at offset 0 and the caret at the end of the last line, so the selection
    /// covers all of Text.
    /// </summary>
    public void SelectAll()
    {
      MySelectionStart = 0;
      SelectLine = MyLines.Count - 1;
      SelectPos = MyLines[SelectLine].Length;
      Invalidate();
    }
    /// <summary>
    /// Collapses the selection by moving the anchor onto the caret; the caret stays put.
    /// </summary>
    public void SelectNone()
    {
      MySelectionStart = GetPos(SelectPos, SelectLine);
      Invalidate();
    }

    /// <summary>
    /// Disposes the blink timer when Dispose was never called.
    /// </summary>
    ~TextBoxPlus()
    {
      if (MyTimer != null)
      {
        MyTimer.Dispose();
        MyTimer = null;
      }
    }
    /// <summary>
    /// Disposes the timer and every custom brush and pen, and removes the interface size handler
    /// added in the constructor.
    /// </summary>
    public override void Dispose()
    {
      if (MyTimer != null)
      {
        MyTimer.Dispose();
        MyTimer = null;
      }
      if (CBackBrush != null) CBackBrush.Dispose();
      if (CFontBrush != null) CFontBrush.Dispose();
      if (CBorderPen != null) CBorderPen.Dispose();
      if (COverBackBrush != null) COverBackBrush.Dispose();
      if (COverFontBrush != null) COverFontBrush.Dispose();
      if (COverBorderPen != null) COverBorderPen.Dispose();
      if (CFocusBackBrush != null) CFocusBackBrush.Dispose();
      if (CFocusFontBrush != null) CFocusFontBrush.Dispose();
      if (CFocusBorderPen != null) CFocusBorderPen.Dispose();
      Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
      base.Dispose();
    }

    public bool AllowTab
    {
      get { return MyAllowTab; }
      set { MyAllowTab = value; }
    }

    /// <summary>
    /// The anchor offset. The setter clamps it to 0..Text.Length, where Text counts each line break
    /// as two characters.
    /// </summary>
    public int SelectionStart
    {
      get
      {
        return MySelectionStart;
      }
      set
      {
        if (value < 0) value = 0;
        else
        {
          string Temp = Text;
          if (value > Temp.Length) value = Temp.Length;
        }
        MySelectionStart = value;
        Invalidate();
      }
    }
    public int SelectionLength
    {
      get
      {
        return (GetPos(SelectPos, SelectLine) - MySelectionStart);
      }
      set
      {
        int NewPos = MySelectionStart + value;
        if (NewPos < 0) NewPos = 0;
        else
        {
          string Temp = Text;
          if (NewPos > Temp.Length) NewPos = Temp.Length;
        }
        SetPos(NewPos);
      }
    }

    /// <summary>
    /// Returns a cached size, so each character is measured once per font. A character that
    /// measures zero wide gets 35% of the width of "A", and a tab gets a fixed width equal to the
    /// interface's text item height.
    /// </summary>
    private SizeF MeasureChar(RenderGraphics Canvas, char C)
    {
      if (MyCharWidths.ContainsKey(C)) return MyCharWidths[C];

      RenderFont Font = GetFont();
      SizeF Size = Canvas.MeasureString(C.ToString(), Font, 1000, Art.SFormat);
      if (Size.Width == 0)
      {
        Size = Canvas.MeasureString("A", Font, 1000, Art.SFormat);
        Size.Width *= 0.35F;
      }
      if (C == '\t')
      {
        Size = new SizeF(Art.TextItemHeight, Size.Height);
      }
      MyCharWidths.Add(C, Size);
      return Size;
    }
    /// <summary>
    /// Sums per-character widths and keeps the tallest height, advancing the same way DrawString
    /// does, so hit-testing and drawing agree on positions. Null or empty text measures 0 by 0.
    /// </summary>
    private SizeF MeasureString(RenderGraphics Canvas, string Text)
    {
      if (string.IsNullOrEmpty(Text)) return new SizeF(0, 0);

      float Width = 0;
      float Height = 0;

      SizeF Size;
      for (int I = 0; I < Text.Length; I++)
      {
        Size = MeasureChar(Canvas, Text[I]);
        Width += Size.Width;
        if (Size.Height > Height) Height = Size.Height;
      }
      return new SizeF(Width, Height);
    }

    /// <summary>
    /// Blocks typing, paste, deletion, cut's removal, undo and redo; selection, copy and caret
    /// movement still work.
    /// </summary>
    public bool ReadOnly
    {
      get { return MyReadOnly; }
      set
      {
        MyReadOnly = value;
      }
    }

    private void DrawString(RenderGraphics Canvas, string Text, RenderBrush B, float X, float Y, int Pos, int SelectionEnd)
    {
      if (string.IsNullOrEmpty(Text)) return;

      SizeF Size;
      bool Selected = false;

      RenderFont Font = GetFont();
      for (int I = 0; I < Text.Length; I++)
      {
        Size = MeasureChar(Canvas, Text[I]);

        if (MySelectionStart < SelectionEnd)
        {
          Selected = ((Pos + I >= MySelectionStart) && Pos + I < SelectionEnd);
        }
        else if (MySelectionStart > SelectionEnd)
        {
          Selected = ((Pos + I >= SelectionEnd) && Pos + I < MySelectionStart);
        }

        if (Selected && Focused)
        {
          Canvas.FillFlatRectangle(ArtColors.HighlightBrush, new Rectangle((int)Math.Round(X), (int)Math.Round(Y), (int)Math.Ceiling(Size.Width), (int)Math.Round(Size.Height)));
          Canvas.DrawString(Text[I].ToString(), Font, ArtColors.HighlightTextBrush, X, Y, Art.SFormat);
        }
        else Canvas.DrawString(Text[I].ToString(), Font, B, X, Y, Art.SFormat);

        X += Size.Width;
      }
    }

    /// <summary>
    /// -1 means unlimited. Lowering the limit truncates the current text through the Text setter,
    /// which also resets the undo history. Lengths include two characters per line break.
    /// </summary>
    public int MaxLength
    {
      get { return MyMaxLength; }
      set
      {
        MyMaxLength = value;
        if (Text != null && MyMaxLength > -1 && Text.Length > MyMaxLength) Text = Text.Substring(0, MyMaxLength);
      }
    }
    public char PasswordChar
    {
      get { return MyPasswordChar; }
      set { MyPasswordChar = value; }
    }
    public bool Password
    {
      get { return MyPassword; }
      set { MyPassword = value; }
    }
    public KeyboardTypes KeyboardType
    {
      get { return MyKeyboardType; }
      set { MyKeyboardType = value; }
    }
    /// <summary>
    /// In multiline mode, appends an empty line unless the last line is already empty; the caret
    /// does not move.
    /// </summary>
    public void ForceEmptyLine()
    {
      if (Multiline)
      {
        string LastLine = MyLines[MyLines.Count - 1];
        if (!string.IsNullOrEmpty(LastLine))
        {
          MyLines.Add("");
          Invalidate();
        }
      }
    }

    public bool Multiline
    {
      get { return MyMultiline; }
      set { MyMultiline = value; }
    }

    /// <summary>
    /// Restarts the caret blink in its visible phase and creates the blink timer if none exists.
    /// </summary>
    protected override void OnGotFocus()
    {
      CheckShowScrollbar(-1, -1);
      ResetCarot();
      Invalidate();
      if (MyTimer == null) MyTimer = new SafeTimer(OnTick, 500, 500);
    }
    /// <summary>
    /// Resets the blink phase and replaces the timer with a new one; a new timer is created only
    /// while focused.
    /// </summary>
    private void ResetTimer()
    {
      MyLastTime = DateTime.Now;
      MyCarotTime = TimeSpan.Zero;
      if (MyTimer != null)
      {
        MyTimer.Dispose();
        MyTimer = null;
      }
      if (Focused) MyTimer = new SafeTimer(OnTick, 500, 500);
    }
    /// <summary>
    /// Zeroes the blink time so the caret is drawn at once, without touching the timer.
    /// </summary>
    private void ResetCarot()
    {
      MyLastTime = DateTime.Now;
      MyCarotTime = TimeSpan.Zero;
    }

    /// <summary>
    /// Timer callback. With no host it disposes the timer. Otherwise it runs VTick on the control's
    /// thread, going through Invoke when InvokeRequired is true. Exceptions from Invoke are caught
    /// and dropped.
    /// </summary>
    private void OnTick(object State)
    {
      if (Controls.HostControl == null)
      {
        if (MyTimer != null)
        {
          MyTimer.Dispose();
          MyTimer = null;
        }
      }
      else
      {
        if (InvokeRequired)
        {
          try
          {
            Invoke(new VEmpty(VTick));
          }
          catch { }
        }
        else VTick();
      }
    }
    /// <summary>
    /// Adds the real time since the last tick to MyCarotTime, so the blink phase follows the clock
    /// rather than the tick count. It repaints only CarotBox, and only while no popup is open.
    /// </summary>
    private void VTick()
    {
      DateTime Now = DateTime.Now;
      MyCarotTime = MyCarotTime.Add(Now - MyLastTime);
      MyLastTime = Now;
      if (Controls.HostControl != null && !Controls.HostControl.HasPopups) this.Invalidate(CarotBox);
    }
    /// <summary>
    /// Hides the scrollbar (the box is no longer focused and no point is given), stops the blink
    /// timer and clears the clear-button states.
    /// </summary>
    protected override void OnLostFocus()
    {
      CheckShowScrollbar(-1, -1);
      if (MyTimer != null)
      {
        MyTimer.Dispose();
        MyTimer = null;
      }
      MyOverClear = false;
      MyPressedClear = false;
      Invalidate();
    }

    /// <summary>
    /// Selects the word around the caret on its own line. The first loop moves left to column 0 or
    /// to just after an ASCII or ideographic space and sets the anchor there. The second loop
    /// restores the caret and moves right to the line end or the next such space. Example: "foo
    /// bar" with the caret at 1 selects columns 0 to 3, "foo". An empty line changes nothing.
    /// </summary>
    public override void OnDoubleClick()
    {
      ResetTimer();
      if (MyLines[SelectLine].Length > 0)
      {
        char C;

        int LastSelectPos = SelectPos;
        int LastSelectLine = SelectLine;
        while (SelectPos > 0 || SelectLine > 0)
        {
          SelectPos--;
          if (SelectPos < 0)
          {
            SelectLine--;
            SelectPos = MyLines[SelectLine].Length;
          }
          else if (SelectPos == 0) break;
          else
          {
            C = MyLines[SelectLine][SelectPos - 1];
            if (C == ' ' || C == '　') break;
          }
        }
        MySelectionStart = GetPos(SelectPos, SelectLine);

        // Restore the caret before scanning right; the anchor already holds the word start.
        SelectPos = LastSelectPos;
        SelectLine = LastSelectLine;
        while (SelectPos < MyLines[SelectLine].Length)
        {
          SelectPos += 1;
          if (SelectPos >= MyLines[SelectLine].Length) break;
          else
          {
            C = MyLines[SelectLine][SelectPos];
            if (C == ' ' || C == '　') break;
          }
        }
        Invalidate();
      }
    }
    /// <summary>
    /// Right button: focuses the box if needed, refreshes the menu items and opens the popup at the
    /// pointer. The left button has three cases, in order. A press on the clear button only marks
    /// it pressed, and clearing waits for mouse up. A press on the scrollbar strip scrolls and
    /// starts a thumb drag. Anything else puts both caret and anchor at the clicked character and
    /// starts a selection drag.
    /// </summary>
    public override void OnMouseDown(RenderMouseEvent e)
    {
      ResetTimer();

      if (e.Button == MouseButtons.Right)
      {
        Controls.HostControl.Rendering = false;
        if (!Focused)
        {
          Focus();
          Invalidate();
        }
        UpdateMenu();
        Controls.HostControl.ShowPopup(MyMenu, this, new Point(e.X, e.Y));
        Controls.HostControl.Rendering = true;
      }
      else
      {
        Controls.HostControl.Rendering = false;
        if (MyOverClear)
        {
          MyPressedClear = true;
          Invalidate();
        }
        else if (ShowScrollbar && e.X >= Width - 3 - SystemInformation.VerticalScrollBarWidth / 2)
        {
          int LineHeight = GetLineHeight();
          // Loc is the click's fraction of the track inside the 3-pixel margins, clamped to 0..1,
          // and NewStart maps it onto the range of first lines. Example: Height 106 and LineHeight
          // 20 give 5 visible lines; with 25 lines, a click at Y 53 gives Loc 0.5 and NewStart 10.
          double Loc = (e.Y - 3) / (Height - 6.0);
          if (Loc < 0) Loc = 0;
          else if (Loc > 1) Loc = 1;

          int NLines = ((Height - 6) / LineHeight);
          int NewStart = (int)((MyLines.Count - NLines) * Loc);
          // The view scrolls because GoUp and GoDown move the caret by the difference in lines;
          // the next render then moves StartLine to keep the caret visible.
          int Applies = Math.Abs(NewStart - StartLine);
          if (NewStart > StartLine)
          {
            for (int I = 0; I < Applies; I++) GoDown();
          }
          else if (NewStart < StartLine)
          {
            for (int I = 0; I < Applies; I++) GoUp();
          }
          ScrollGrabbed = true;
          Focus();
          Invalidate();
        }
        else
        {
          Point NewPoint = FindPosition(e.X, e.Y);
          SelectPos = NewPoint.X;
          SelectLine = NewPoint.Y;
          MySelectionStart = GetPos(SelectPos, SelectLine);
          Focus();
          Invalidate();
          Grabbed = true;
          // Commits any pending edit as an undo step; with no pending edit and a non-empty
          // history, nothing is recorded.
          AddHistory();
        }
        Controls.HostControl.Rendering = true;
      }
    }
    private int GetPos(int Pos, int Line)
    {
      int RPos = 0;
      for (int I = 0; I < MyLines.Count; I++)
      {
        if (I == Line)
        {
          RPos += Pos;
          break;
        }
        else RPos += MyLines[I].Length + 2;
      }
      return RPos;
    }
    private void SetPos(int Pos)
    {
      for (int I = 0; I < MyLines.Count; I++)
      {
        if (Pos > MyLines[I].Length)
        {
          Pos -= (MyLines[I].Length + 2);
        }
        else
        {
          SelectLine = I;
          SelectPos = Pos;
          break;
        }
      }
    }

    /// <summary>
    /// In multiline mode, each wheel event moves the caret one line, and the view follows on the
    /// next render.
    /// </summary>
    public override void OnMouseWheel(RenderMouseEvent e)
    {
      if (Multiline)
      {
        if (e.Delta < 0) GoDown();
        else GoUp();
      }
    }
    /// <summary>
    /// Works in three modes. While dragging the thumb, it repeats the press mapping from the
    /// current Y. While dragging a selection, it moves only the caret and leaves the anchor where
    /// the press put it. Otherwise it tracks hover over the clear button.
    /// </summary>
    public override void OnMouseMove(RenderMouseEvent e)
    {
      if (ScrollGrabbed)
      {
        Controls.HostControl.Rendering = false;
        int LineHeight = GetLineHeight();
        double Loc = (e.Y - 3) / (Height - 6.0);
        if (Loc < 0) Loc = 0;
        else if (Loc > 1) Loc = 1;

        int NLines = ((Height - 6) / LineHeight);
        int NewStart = (int)((MyLines.Count - NLines) * Loc);
        int Applies = Math.Abs(NewStart - StartLine);
        if (NewStart > StartLine)
        {
          for (int I = 0; I < Applies; I++) GoDown();
        }
        else if (NewStart < StartLine)
        {
          for (int I = 0; I < Applies; I++) GoUp();
        }
        Invalidate();
        Controls.HostControl.Rendering = true;
      }
      else
      {
        CheckShowScrollbar(e.X, e.Y);
        if (Grabbed)
        {
          ResetTimer();
          Point NewPoint = FindPosition(e.X, e.Y);
          if (SelectPos != NewPoint.X || SelectLine != NewPoint.Y)
          {
            SelectPos = NewPoint.X;
            SelectLine = NewPoint.Y;
            Invalidate();
          }
        }
        else if (AllowClear && !ReadOnly && Enabled && (Focused || MyOver) && Text.Length > 0)
        {
          // Uses the same geometry as the button drawn in OnRender: a square half of
          // PropertyMediumHeight wide, inset by half its size from the right and top, or centered
          // vertically in shorter boxes. Example: PropertyMediumHeight 24 gives a 12-pixel square
          // at x = Width - 18, y = 6.
          int ClearSize = (int)(Art.PropertyMediumHeight * 0.5F);
          Rectangle ClearRect = new Rectangle(Width - ClearSize - ClearSize / 2, ClearSize / 2, ClearSize, ClearSize);
          if (Height < Art.PropertyMediumHeight)
            ClearRect = new Rectangle(Width - ClearSize - ClearSize / 2, (Height - ClearSize) / 2, ClearSize, ClearSize);
          if (ClearRect.Contains(e.X, e.Y))
          {
            if (!MyOverClear)
            {
              MyOverClear = true;
              Cursor = RenderCursor.Hand;
              Invalidate();
            }
          }
          else if (MyOverClear)
          {
            MyOverClear = false;
            Cursor = RenderCursor.IBeam;
            Invalidate();
          }
        }
      }
    }
    /// <summary>
    /// Ends both drags. The clear button fires only if the press began on it and the pointer is
    /// still over it. It empties the text with SetText and keeps the earlier history, so the clear
    /// can be undone.
    /// </summary>
    public override void OnMouseUp(RenderMouseEvent e)
    {
      AddHistory();

      Grabbed = false;
      ScrollGrabbed = false;
      if (MyPressedClear)
      {
        MyPressedClear = false;
        if (MyOverClear)
        {
          SetText("", true);
          MyOverClear = false;
          Cursor = RenderCursor.IBeam;
          // AddedText is set so that AddHistory records the emptied text as an undoable step after
          // the earlier text.
          AddedText = true;
          AddHistory();
          if (TextChanged != null) TextChanged(this);
        }
        Invalidate();
      }
    }
    /// <summary>
    /// Passing (0, 0) counts as inside, so a multiline box shows its scrollbar on hover. During a
    /// drag the blink timer restarts.
    /// </summary>
    public override void OnMouseEnter()
    {
      CheckShowScrollbar(0, 0);
      if (Grabbed) ResetTimer();
      MyOver = true;
      Invalidate();
    }
    /// <summary>
    /// Clears the hover and pressed states, so a clear press cannot complete once the pointer has
    /// left.
    /// </summary>
    public override void OnMouseLeave()
    {
      CheckShowScrollbar(-1, -1);
      if (Grabbed) ResetTimer();
      MyOver = false;
      MyOverClear = false;
      MyPressedClear = false;
      Invalidate();
    }

    /// <summary>
    /// Converts a point in control coordinates to a caret column and line. It first recomputes
    /// StartLeft and StartLine from the current caret, in the same way OnRender does, so the
    /// mapping matches the screen. It then picks the line from the Y offset divided by LineHeight,
    /// clamped to existing lines, and walks that line's character widths.
    /// </summary>
    private Point FindPosition(int X, int Y)
    {
      // A local padding of 2 is used here instead of the Border field.
      int Border = 2;
      if (StartLine > MyLines.Count) StartLine = MyLines.Count;

      string Text1 = null;
      string Text2 = null;
      if (Password)
      {
        Text1 = new string(PasswordChar, SelectPos);
        Text2 = new string(PasswordChar, MyLines[SelectLine].Length - SelectPos);
      }
      else
      {
        Text1 = MyLines[SelectLine].Substring(0, SelectPos);
        Text2 = MyLines[SelectLine].Substring(SelectPos);
      }

      SizeF Size;

      RenderGraphics G = CreateGraphics();
      SizeF Size1 = MeasureString(G, Text1);
      SizeF Size2 = MeasureString(G, Text2);
      float TextWidth = Size1.Width + Size2.Width;

      int LineHeight = GetLineHeight();
      int LineTotalHeight = MyLines.Count * LineHeight;
      int SelectTop = SelectLine * LineHeight;
      // Horizontal scrolling applies only when the caret line is wider than Width - 10. StartLeft
      // then moves just enough to keep the caret between the left padding and half a line height
      // from the right edge. Example: Width 200, Border 2, LineHeight 20, StartLeft 0 and a caret
      // 250 pixels into the line give 250 > 188, so StartLeft becomes 200 - 2 - 10 - 250 = -62.
      if (TextWidth > Width - 10)
      {
        if (StartLeft + Size1.Width > Width - Border - LineHeight * 0.5)
        {
          StartLeft = Width - Border - (int)(LineHeight * 0.5) - (int)Size1.Width;
        }
        else if (StartLeft + Size1.Width < Border)
        {
          StartLeft = Border - (int)Size1.Width;
        }
      }
      else StartLeft = Border;

      int TopStart = Border;
      if (Multiline)
      {
        if (LineTotalHeight > Height - Border)
        {
          TopStart = Border - StartLine * LineHeight;
          if (TopStart + SelectTop < Border)
          {
            StartLine = SelectLine;
            TopStart = Border - StartLine * LineHeight;
          }
          else if (TopStart + SelectTop > Height - Border - LineHeight)
          {
            StartLine = SelectLine - ((Height - Border - Border) / LineHeight) + 1;
            TopStart = Border - StartLine * LineHeight;
          }
        }
        else StartLine = 0;
      }
      else TopStart = (Height - LineHeight) / 2;

      float OriginalLeft = 0;
      int Line = (-TopStart + Y) / LineHeight;
      int RPos = 0;

      if (Line >= MyLines.Count) Line = MyLines.Count - 1;
      if (Line < 0) Line = 0;
      int LeftPos = -StartLeft + X;

      string Text = Password ? new string(PasswordChar, MyLines[Line].Length) : MyLines[Line];
      bool Found = false;
      // Finds the first character whose right edge passes the point and snaps to the nearer side
      // of it. Example: with 10-pixel characters and a point 14 pixels in, the second character
      // spans 10 to 20, and 14 is left of its middle at 15, so the column is 1. A point past the
      // end gives the line length.
      for (int I = 0; I < Text.Length; I++)
      {
        Size = MeasureChar(G, Text[I]);
        OriginalLeft += Size.Width;
        if (LeftPos < OriginalLeft)
        {
          if (LeftPos < OriginalLeft - Size.Width / 2) RPos = I;
          else RPos = I + 1;
          Found = true;
          break;
        }
      }
      G.Dispose();
      if (!Found) RPos = Text.Length;
      return new Point(RPos, Line);
    }

    private void ClearHistory()
    {
      MyHistory.Clear();
      HistoryIndex = 0;
      AddedText = false;
    }
    /// <summary>
    /// Records the current text and selection as an undo step, but only if an edit happened since
    /// the last snapshot (AddedText) or the history is empty; the flag is cleared either way.
    /// Entries from HistoryIndex on are removed, so a new step discards the redo steps. A snapshot
    /// with the same text as the previous entry replaces that entry, updating its stored selection
    /// instead of adding a step.
    /// </summary>
    private void AddHistory()
    {
      if (!AddedText && MyHistory.Count > 0)
      {
        AddedText = false;
        return;
      }
      AddedText = false;

      while (MyHistory.Count > HistoryIndex)
      {
        MyHistory.RemoveAt(HistoryIndex);
      }
      string Text = this.Text;
      int S = SelectionStart;
      int E = GetPos(SelectPos, SelectLine);
      TextHistory newHistory = new TextHistory(Text, S, E);

      // A snapshot equal under == to the previous entry is not stored again.
      if (HistoryIndex > 0 && MyHistory[HistoryIndex - 1] == newHistory) return;
      else if (HistoryIndex > 0 && MyHistory[HistoryIndex - 1].Text == newHistory.Text)
      {
        MyHistory[HistoryIndex - 1] = new TextHistory(Text, S, E);
      }
      else
      {
        MyHistory.Add(new TextHistory(Text, S, E));
        HistoryIndex++;
      }
    }
    /// <summary>
    /// Commits pending typing first so that typing can itself be undone. It then steps HistoryIndex
    /// back and restores that entry's text, anchor and caret. Example: entries A, B and C with
    /// HistoryIndex 3 move to index 2 and restore B. Returns false when only the first entry is in
    /// effect.
    /// </summary>
    public bool Undo()
    {
      if (AddedText) AddHistory();
      if (HistoryIndex > 1)
      {
        Tools.WriteLine("Undo " + HistoryIndex);
        HistoryIndex--;
        TextHistory History = MyHistory[HistoryIndex - 1];
        SetText(History.Text, false);
        MySelectionStart = History.Start;
        SetPos(History.End);
        return true;
      }
      return false;
    }
    /// <summary>
    /// Mirror of Undo: it moves HistoryIndex forward and restores the entry now at HistoryIndex -
    /// 1. Any newly recorded step removes these redo entries.
    /// </summary>
    public bool Redo()
    {
      if (AddedText) AddHistory();
      if (HistoryIndex < MyHistory.Count)
      {
        Tools.WriteLine("Redo " + HistoryIndex);
        HistoryIndex++;
        TextHistory History = MyHistory[HistoryIndex - 1];
        SetText(History.Text, false);
        MySelectionStart = History.Start;
        SetPos(History.End);
        return true;
      }
      return false;
    }

    /// <summary>
    /// The getter joins lines with \r\n, so offsets from GetPos index straight into it. The setter
    /// replaces all lines, places the caret by SetText's GoToEnd rules and restarts the undo
    /// history with the new text as its only entry.
    /// </summary>
    public override string Text
    {
      get
      {
        System.Text.StringBuilder SB = new System.Text.StringBuilder();
        for (int I = 0; I < MyLines.Count; I++)
        {
          if (I > 0) SB.Append("\r\n");
          SB.Append(MyLines[I]);
        }
        return SB.ToString();
      }
      set
      {
        SetText(value, true);
        ClearHistory();
        AddHistory();
        Invalidate();
      }
    }

    /// <summary>
    /// Flat offset of the first character of the caret line.
    /// </summary>
    public int LineStart
    {
      get
      {
        int LStart = 0;
        for (int I = 0; I < SelectLine; I++)
        {
          LStart += MyLines[I].Length + 2;
        }
        return LStart;
      }
    }

    public int[] CurrentPosition
    {
      get
      {
        int TempSelectPos = SelectPos;
        int TempSelectLine = SelectLine;
        int TempSelectionLength = SelectionLength;
        if (TempSelectionLength < 0) TempSelectionLength = -TempSelectionLength;
        else
        {
          int Remove = TempSelectionLength;
          while (Remove > 0)
          {
            TempSelectPos--;
            Remove--;
            if (TempSelectPos < 0)
            {
              if (TempSelectLine > 0)
              {
                TempSelectLine--;
                Remove--;
                TempSelectPos = MyLines[TempSelectLine].Length;
              }
              else
              {
                TempSelectPos = 0;
                break;
              }
            }
          }
        }
        return new int[] { TempSelectPos, TempSelectLine, TempSelectionLength };
      }
      // Puts caret and anchor at the given column and line, clamping the line to the last one,
      // then extends the caret forward by the length through SelectionLength.
      set
      {
        SelectPos = value[0];
        SelectLine = value[1];
        if (SelectLine >= MyLines.Count) SelectLine = MyLines.Count - 1;
        MySelectionStart = GetPos(SelectPos, SelectLine);
        SelectionLength = value[2];
      }
    }

    /// <summary>
    /// The caret line's text. Setting it replaces only that line, turns null into an empty string,
    /// and leaves caret and anchor together at the line's end.
    /// </summary>
    public string Line
    {
      get { return MyLines[SelectLine]; }
      set
      {
        if (value == null) value = "";
        MyLines[SelectLine] = value;
        SelectPos = value.Length;
        SelectionStart = GetPos(SelectPos, SelectLine);
        this.Invalidate();
      }
    }
    /// <summary>
    /// Rebuilds MyLines from value after truncating it to MaxLength. Each step looks for the next
    /// \r\n and, failing that, the next \n, and takes the text before it as a line; a break at the
    /// very end adds an empty last line. The loop repeats only in multiline mode, so a single-line
    /// box stops after the first break. Null or empty input yields one empty line. Failures are
    /// logged with the text masked in password mode.
    /// </summary>
    private void SetText(string value, bool GoToEnd)
    {
      try
      {
        if (value == null) value = "";
        if (MaxLength > -1 && value.Length > MaxLength) value = value.Substring(0, MaxLength);
        MyLines.Clear();
        int Pos = 0;
        int NewPos = 0;
        int Gap = 2;
        do
        {
          NewPos = value.IndexOf("\r\n", Pos);
          if (NewPos == -1)
          {
            Gap = 1;
            NewPos = value.IndexOf("\n", Pos);
          }
          else Gap = 2;

          if (NewPos == -1)
          {
            MyLines.Add(value.Substring(Pos, value.Length - Pos));
            Pos = value.Length;
          }
          else
          {
            MyLines.Add(value.Substring(Pos, NewPos - Pos));
            Pos = NewPos + Gap;
            if (Pos == value.Length) MyLines.Add("");  
          }
        }
        while (Pos < value.Length && Multiline);

        // With GoToEnd, a multiline box puts caret and anchor at the start. A single-line box puts
        // the caret at the line's end and the anchor at its start, selecting the whole line.
        if (GoToEnd)
        {
          if (Multiline)
          {
            SelectLine = 0;
            SelectPos = 0;
            MySelectionStart = GetPos(SelectPos, SelectLine);
          }
          else
          {
            SelectLine = MyLines.Count - 1;
            SelectPos = MyLines[SelectLine].Length;
            SelectionLength = MyLines[SelectLine].Length;
            MySelectionStart = GetPos(0, SelectLine);
          }
        }
      }
      catch (Exception e)
      {
        Tools.Track("Temp Exception (" + Tools.Version.Build + ") Set Text - " + e.Message + " - " + (Password ? "***" : value) + " - " + (Password ? "***" : Text) + " " + SelectionStart + " to " + SelectionLength);
      }
    }
    /// <summary>
    /// Moves the caret one line up and clamps the column to the new line's length. Without Shift
    /// the anchor follows, collapsing the selection; with Shift the anchor stays, extending it. On
    /// the first line it raises OnUpDown with 1 instead.
    /// </summary>
    private void GoUp()
    {
      ResetCarot();
      if (SelectLine > 0)
      {
        SelectLine--;
        if (SelectPos > MyLines[SelectLine].Length) SelectPos = MyLines[SelectLine].Length;
        if (!KeyboardInfo.IsPressed(ZalneMex.Render.Keys.ShiftKey)) MySelectionStart = GetPos(SelectPos, SelectLine);
        Invalidate();
        AddHistory();
      }
      else if (OnUpDown != null)
      {
        OnUpDown(this, 1);
      }
    }
    /// <summary>
    /// Moves the caret one line down under the same rules as GoUp; on the last line it raises
    /// OnUpDown with -1.
    /// </summary>
    private void GoDown()
    {
      ResetCarot();
      if (SelectLine < MyLines.Count - 1)
      {
        SelectLine++;
        if (SelectPos > MyLines[SelectLine].Length) SelectPos = MyLines[SelectLine].Length;
        if (!KeyboardInfo.IsPressed(ZalneMex.Render.Keys.ShiftKey)) MySelectionStart = GetPos(SelectPos, SelectLine);
        Invalidate();
        AddHistory();
      }
      else if (OnUpDown != null)
      {
        OnUpDown(this, -1);
      }
    }
    /// <summary>
    /// With Control, it jumps left to a word start: it stops at column 0 or just after an ASCII or
    /// ideographic space, and at column 0 of a later line it first wraps to the end of the previous
    /// line. Without Control it moves one character, wrapping across the line break. At the very
    /// start it only collapses the selection unless Shift is held. In every branch, Shift keeps the
    /// anchor.
    /// </summary>
    private void GoLeft()
    {
      ResetCarot();
      if (KeyboardInfo.IsPressed(ZalneMex.Render.Keys.ControlKey))
      {
        while (SelectPos > 0 || SelectLine > 0)
        {
          MySelectPos--;
          if (MySelectPos < 0)
          {
            SelectLine--;
            MySelectPos = MyLines[SelectLine].Length;
          }
          else if (MySelectPos == 0) break;
          else
          {
            char C = MyLines[SelectLine][MySelectPos - 1];
            if (C == ' ' || C == '　') break;
          }
        }
        if (!KeyboardInfo.IsPressed(ZalneMex.Render.Keys.ShiftKey)) MySelectionStart = GetPos(MySelectPos, SelectLine);
        Invalidate();
      }
      else if (MySelectPos > 0 || SelectLine > 0)
      {
        MySelectPos--;
        if (MySelectPos < 0)
        {
          SelectLine--;
          MySelectPos = MyLines[SelectLine].Length;
        }
        if (!KeyboardInfo.IsPressed(ZalneMex.Render.Keys.ShiftKey)) MySelectionStart = GetPos(MySelectPos, SelectLine);
        Invalidate();
      }
      else
      {
        if (!KeyboardInfo.IsPressed(ZalneMex.Render.Keys.ShiftKey))
        {
          int NewPos = GetPos(MySelectPos, SelectLine);
          if (MySelectionStart != NewPos)
          {
            SelectionStart = NewPos;
            Invalidate();
          }
        }
      }
      AddHistory();
    }
    /// <summary>
    /// With Control, it advances until the character just passed is a space, or it steps past a
    /// line end to column 0 of the next line and stops there. Without Control it moves one
    /// character, wrapping to the next line. At the very end it only collapses the selection unless
    /// Shift is held.
    /// </summary>
    private void GoRight()
    {
      ResetCarot();
      if (KeyboardInfo.IsPressed(ZalneMex.Render.Keys.ControlKey))
      {
        while (SelectPos < MyLines[SelectLine].Length || SelectLine < MyLines.Count - 1)
        {
          SelectPos += 1;
          if (SelectPos > MyLines[SelectLine].Length)
          {
            SelectPos = 0;
            SelectLine++;
            break;
          }
          else
          {
            char C = MyLines[SelectLine][SelectPos - 1];
            if (C == ' ' || C == '　') break;
          }
        }
        if (!KeyboardInfo.IsPressed(ZalneMex.Render.Keys.ShiftKey)) MySelectionStart = GetPos(SelectPos, SelectLine);
        Invalidate();
      }
      else if (SelectPos < MyLines[SelectLine].Length || SelectLine < MyLines.Count - 1)
      {
        SelectPos += 1;
        if (SelectPos > MyLines[SelectLine].Length)
        {
          SelectPos = 0;
          SelectLine++;
        }
        if (!KeyboardInfo.IsPressed(ZalneMex.Render.Keys.ShiftKey)) MySelectionStart = GetPos(SelectPos, SelectLine);
        Invalidate();
      }
      else
      {
        if (!KeyboardInfo.IsPressed(ZalneMex.Render.Keys.ShiftKey))
        {
          int NewPos = GetPos(SelectPos, SelectLine);
          if (MySelectionStart != NewPos)
          {
            SelectionStart = NewPos;
            Invalidate();
          }
        }
      }
      AddHistory();
    }
    /// <summary>
    /// Moves to column 0 of the caret line, or of the first line when Control is held.
    /// </summary>
    private void GoHome()
    {
      ResetCarot();
      SelectPos = 0;
      if (KeyboardInfo.IsPressed(ZalneMex.Render.Keys.ControlKey)) SelectLine = 0;
      if (!KeyboardInfo.IsPressed(ZalneMex.Render.Keys.ShiftKey)) MySelectionStart = GetPos(SelectPos, SelectLine);
      Invalidate();
      AddHistory();
    }
    /// <summary>
    /// Moves to the end of the caret line, or of the last line when Control is held.
    /// </summary>
    private void GoEnd()
    {
      ResetCarot();
      if (KeyboardInfo.IsPressed(ZalneMex.Render.Keys.ControlKey)) SelectLine = MyLines.Count - 1;
      SelectPos = MyLines[SelectLine].Length;
      if (!KeyboardInfo.IsPressed(ZalneMex.Render.Keys.ShiftKey)) MySelectionStart = GetPos(SelectPos, SelectLine);
      Invalidate();
      AddHistory();
    }
    /// <summary>
    /// Splits the caret line at the caret and moves the caret to the start of the new line. The
    /// anchor follows, so nothing stays selected. Nothing happens once the text has reached
    /// MaxLength.
    /// </summary>
    private void AddEnter()
    {
      ResetCarot();
      if (MaxLength == -1 || Text.Length < MaxLength)
      {
        AddedText = true;
        string Text1 = null;
        string Text2 = null;
        Text1 = MyLines[SelectLine].Substring(0, SelectPos);
        Text2 = MyLines[SelectLine].Substring(SelectPos);
        MyLines[SelectLine] = Text1;
        SelectLine++;
        SelectPos = 0;
        MyLines.Insert(SelectLine, Text2);
        MySelectionStart = GetPos(SelectPos, SelectLine);
        Invalidate();
        if (TextChanged != null) TextChanged(this);
        AddHistory();
      }
    }
    /// <summary>
    /// Deletes forward. With a selection it removes the range through SplitText and SetText and
    /// puts both ends at its start. Otherwise it removes the character after the caret, or, at a
    /// line end in multiline mode, joins the next line onto this one.
    /// </summary>
    private void GoDelete()
    {
      ResetCarot();
      AddedText = true;
      string Text1 = null;
      string Text2 = null;
      int SelEnd = GetPos(SelectPos, SelectLine);
      if (MySelectionStart != SelEnd)
      {
        int Pos = SplitText(MySelectionStart, SelEnd, ref Text1, ref Text2);
        SetText(Text1 + Text2, false);
        SetPos(Pos);
        MySelectionStart = GetPos(SelectPos, SelectLine);
      }
      else
      {
        Text1 = MyLines[SelectLine].Substring(0, SelectPos);
        Text2 = MyLines[SelectLine].Substring(SelectPos);
        if (SelectPos < MyLines[SelectLine].Length)
        {
          MyLines[SelectLine] = Text1 + Text2.Substring(1);
        }
        else
        {
          if (Multiline && SelectLine < MyLines.Count - 1)
          {
            MyLines[SelectLine] += MyLines[SelectLine + 1];
            MyLines.RemoveAt(SelectLine + 1);
          }
        }
      }
      Invalidate();
      if (TextChanged != null) TextChanged(this);
    }

    /// <summary>
    /// Handles navigation and shortcut keys; returning true marks the key as handled. Home and End
    /// are checked on the key as given, before modifiers are stripped. Value is true when Control
    /// or the left Windows key is held, and for keys other than C, V and X the Menu key must also
    /// be up.
    /// </summary>
    public override bool ProcessCmdKey(ShortcutKey keyData)
    {
      if (keyData.IsHome)
      {
        GoHome();
        return true;
      }
      else if (keyData.IsEnd)
      {
        GoEnd();
        return true;
      }

      keyData = keyData.Duplicate();
      keyData.RemoveModifiers();

      bool Value;
      Keys K = keyData.GetFirstKey();
      switch (K)
      {
        case Keys.C:
        case Keys.V:
        case Keys.X:
          Value = (KeyboardInfo.IsPressed(Keys.ControlKey) || KeyboardInfo.IsPressed(Keys.LWin));
          break;
        default:
          Value = (!KeyboardInfo.IsPressed(Keys.Menu) && (KeyboardInfo.IsPressed(Keys.ControlKey) || KeyboardInfo.IsPressed(Keys.LWin)));
          break;
      }
      switch (K)
      {
        // Opens the popup at the left middle of the last caret rectangle.
        case Keys.Apps:
        case Keys.Menu:
          UpdateMenu();
          Controls.HostControl.ShowPopup(MyMenu, this, new Point(CarotBox.Left, CarotBox.Top + CarotBox.Height / 2));
          break;
        // Tab reaches the text only through here and only with AllowTab, because OnKeyPress drops
        // whitespace other than space.
        case Keys.Tab:
          if (!ReadOnly && AllowTab)
          {
            AddChar((int)keyData.GetFirstKey());
            Invalidate();
            return true;
          }
          break;
        case Keys.Z:
          if (!ReadOnly && Value)
          {
            Undo();
            Invalidate();
            return true;
          }
          break;
        case Keys.Y:
          if (!ReadOnly && Value)
          {
            Redo();
            Invalidate();
            return true;
          }
          break;
        case Keys.A:
          if (Value)
          {
            SelectAll();
            return true;
          }
          break;
        case Keys.B:
          if (Value)
          {
            SelectNone();
            return true;
          }
          break;
        case Keys.V:
          if (!ReadOnly && Value)
          {
            Paste();
            return true;
          }
          break;
        case Keys.C:
          if (Value)
          {
            string Text1 = SelectedText;
            if (!string.IsNullOrEmpty(Text1)) Clipboard.SetText(Text1);
            return true;
          }
          break;
        // Control+Insert copies and Shift+Insert pastes; Insert is reported as handled either way.
        case Keys.Insert:
          if (Value)
          {
            string Text2 = SelectedText;
            if (!string.IsNullOrEmpty(Text2)) Clipboard.SetText(Text2);
          }
          else if (!ReadOnly && KeyboardInfo.IsPressed(ZalneMex.Render.Keys.ShiftKey))
          {
            Paste();
          }
          return true;
        case Keys.X:
          if (Value)
          {
            string Temp = SelectedText;
            if (!string.IsNullOrEmpty(Temp))
            {
              Clipboard.SetText(Temp);
              if (!ReadOnly)
              {
                AddText("");
                Invalidate();
              }
            }
            return true;
          }
          break;
        case Keys.Left:
          GoLeft();
          return true;
        case Keys.Right:
          GoRight();
          return true;
        case Keys.Home:
          GoHome();
          return true;
        case Keys.End:
          GoEnd();
          return true;
        case Keys.Up:
          GoUp();
          return true;
        case Keys.Down:
          GoDown();
          return true;
        case Keys.PageUp:
          for (int I = 0; I < 5; I++) GoUp();
          return true;
        case Keys.PageDown:
          for (int I = 0; I < 5; I++) GoDown();
          return true;
        // Shift+Delete cuts; plain Delete deletes forward.
        case Keys.Delete:
          if (KeyboardInfo.IsPressed(ZalneMex.Render.Keys.ShiftKey))
          {
            string Temp = SelectedText;
            if (!string.IsNullOrEmpty(Temp))
            {
              Clipboard.SetText(Temp);
              if (!ReadOnly)
              {
                AddText("");
                Invalidate();
              }
            }
          }
          else if (!ReadOnly)
          {
            GoDelete();
          }
          return true;
        // Return inserts a line break only in multiline mode and is then handled. In single-line
        // mode it is reported through OnKeyPressed and left unhandled.
        case Keys.Return:
          if (!ReadOnly)
          {
            if (Multiline)
            {
              AddEnter();
              if (OnKeyPressed != null) OnKeyPressed(this, 13);
              return true;
            }
            if (OnKeyPressed != null) OnKeyPressed(this, 13);
          }
          break;
        case Keys.Escape:
          if (!ReadOnly && OnKeyPressed != null) OnKeyPressed(this, 27);
          break;
      }
      return false;
    }
    /// <summary>
    /// Replaces the selection with the clipboard text; the callers check ReadOnly.
    /// </summary>
    private void Paste()
    {
      if (Clipboard.ContainsText())
      {
        AddText(Clipboard.GetText());
        Invalidate();
      }
    }
    /// <summary>
    /// OnEnterPressed and OnEscapePressed fire when the key is released.
    /// </summary>
    public override void OnKeyUp(RenderKeyEvent e)
    {
      ResetTimer();
      if (e.Key.IsReturn)
      {
        if (OnEnterPressed != null) OnEnterPressed(this);
      }
      else if (e.Key.IsEscape)
      {
        if (OnEscapePressed != null) OnEscapePressed(this);
      }

      base.OnKeyUp(e);
    }

    /// <summary>
    /// Filters typed characters by KeyboardType. Backspace (8) always passes, and types with no
    /// case here, such as Text, accept everything. Example: in Number mode '5' passes and '.' is
    /// rejected, while Decimal accepts both.
    /// </summary>
    private bool AllowKey(char NewKey)
    {
      if (NewKey == 8) return true;

      switch (KeyboardType)
      {
        case KeyboardTypes.Name:
          if (!char.IsLetter(NewKey) && NewKey != '\'' && NewKey != '-' && NewKey != ' ')
            return false;
          break;
        case KeyboardTypes.EMail:
          if (!char.IsLetterOrDigit(NewKey) && NewKey != '@' && NewKey != '-' && NewKey != '_')
            return false;
          break;
        case KeyboardTypes.Url:
          if (!char.IsLetterOrDigit(NewKey) && NewKey != ':' && NewKey != '-' && NewKey != '_' && NewKey != '+' && NewKey != '=' && NewKey != '?' && NewKey != '/' && NewKey != '.')
            return false;
          break;
        case KeyboardTypes.Number:
          if (!char.IsDigit(NewKey))
            return false;
          break;
        case KeyboardTypes.Decimal:
          if (!char.IsDigit(NewKey) && NewKey != '.')
            return false;
          break;
        case KeyboardTypes.NumberPM:
          if (!char.IsDigit(NewKey) && NewKey != '+' && NewKey != '-')
            return false;
          break;
        case KeyboardTypes.DecimalPM:
          if (!char.IsDigit(NewKey) && NewKey != '.' && NewKey != '+' && NewKey != '-')
            return false;
          break;
        case KeyboardTypes.PhoneNumber:
          if (!char.IsDigit(NewKey) && NewKey != '(' && NewKey != '+' && NewKey != ')' && NewKey != ' ')
            return false;
          break;
        case KeyboardTypes.Postcode:
          if (!char.IsLetterOrDigit(NewKey) && NewKey != ' ')
            return false;
          break;
        case KeyboardTypes.Password:
          if (!char.IsLetterOrDigit(NewKey))
            return false;
          break;
        case KeyboardTypes.Username:
          if (!char.IsLetterOrDigit(NewKey) && NewKey != ' ' && NewKey != '-' && NewKey != '_')
            return false;
          break;
      }
      return true;
    }
    /// <summary>
    /// Inserts the typed character when the box is editable and the key is allowed. The Trim test
    /// passes space and any non-whitespace character. Backspace (8) is not whitespace, so it
    /// reaches AddChar and deletes, while tab and return are dropped here. OnKeyPressed is raised
    /// for every key press, accepted or not.
    /// </summary>
    public override void OnKeyPress(RenderKeyEvent e)
    {
      ResetTimer();
      if (!ReadOnly && AllowKey(e.KeyChar))
      {
        if (e.KeyChar == ' ' || !string.IsNullOrEmpty(e.KeyChar.ToString().Trim()))
        {
          int I = e.KeyChar;
          AddChar(I);
          Invalidate();
        }
      }
      if (OnKeyPressed != null) OnKeyPressed(this, e.KeyChar);
    }
    /// <summary>
    /// Applies one key code. 13 and 3 are ignored, 8 and 127 delete backward, and anything else is
    /// inserted. With a selection, the range is removed first and any character goes at its start.
    /// Backspace at column 0 joins the line onto the previous one in multiline mode. Insertion
    /// stops at MaxLength or when the line has 5000 characters. AddedText is set even when nothing
    /// changes.
    /// </summary>
    private void AddChar(int L)
    {
      AddedText = true;
      if (L == 13 || L == 3) return;

      int SelEnd = GetPos(SelectPos, SelectLine);
      string Text1 = null;
      string Text2 = null;
      if (MySelectionStart != SelEnd)
      {
        int Pos = SplitText(MySelectionStart, SelEnd, ref Text1, ref Text2);
        if (L == 8 || L == 127)
        {
          SetText(Text1 + Text2, false);
          SetPos(Pos);
        }
        else
        {
          SetText(Text1 + (char)L + Text2, false);
          SetPos(Pos + 1);
        }
        MySelectionStart = GetPos(SelectPos, SelectLine);
      }
      else
      {
        Text1 = MyLines[SelectLine].Substring(0, SelectPos);
        Text2 = MyLines[SelectLine].Substring(SelectPos);
        if (L == 8 || L == 127)
        {
          if (SelectPos > 0)
          {
            MyLines[SelectLine] = Text1.Substring(0, Text1.Length - 1) + Text2;
            SelectPos -= 1;
          }
          else
          {
            if (Multiline && SelectLine > 0)
            {
              SelectLine--;
              SelectPos = MyLines[SelectLine].Length;
              MyLines[SelectLine] += Text2;
              MyLines.RemoveAt(SelectLine + 1);
            }
          }
          MySelectionStart = GetPos(SelectPos, SelectLine);
        }
        else
        {
          if (MaxLength == -1 || Text.Length < MaxLength)
          {
            if (MyLines[SelectLine].Length < 5000)
            {
              MyLines[SelectLine] = Text1 + (char)L + Text2;
              SelectPos += 1;
              MySelectionStart = GetPos(SelectPos, SelectLine);
            }
          }
        }
      }
      if (TextChanged != null) TextChanged(this);
    }

    public void Indent()
    {
      // Commits any pending edit first; setting AddedText afterwards makes the next snapshot
      // record the indented text.
      AddHistory();
      AddedText = true;
      int StartLine = GetSelStartLine();
      int EndLine = GetSelEndLine();
      bool Forward = StartLine <= EndLine;
      if (!Forward)
      {
        int TempValue = StartLine;
        StartLine = EndLine;
        EndLine = TempValue;
      }
      for (int I = StartLine; I <= EndLine; I++)
      {
        MyLines[I] = "\t" + MyLines[I];
      }
      int NSelected = EndLine - StartLine + 1;

      if (Forward)
      {
        MySelectionStart += 1;
        SelectPos += 1;
      }
      else
      {
        MySelectionStart += NSelected;
        SelectPos += 1;
      }
      Invalidate();
    }
    /// <summary>
    /// Removes one leading tab or space from each touched line that has one, counting those lines
    /// in Removed. The anchor moves back 1 when it is on the first line, or by Removed when it is
    /// on the last line. The caret column moves back 1 when it is above 0.
    /// </summary>
    public void Unindent()
    {
      AddHistory();
      AddedText = true;
      int StartLine = GetSelStartLine();
      int EndLine = GetSelEndLine();
      int Pos = GetSelStartLinePos();
      bool Forward = StartLine <= EndLine;
      if (!Forward)
      {
        int TempValue = StartLine;
        StartLine = EndLine;
        EndLine = TempValue;
      }
      int Removed = 0;
      for (int I = StartLine; I <= EndLine; I++)
      {
        if (MyLines[I].StartsWith("\t") || MyLines[I].StartsWith(" "))
        {
          Removed += 1;
          MyLines[I] = MyLines[I].Substring(1);
        }
      }
      if (Removed > 0)
      {
        if (Forward)
        {
          MySelectionStart -= 1;
          if (SelectPos > 0) SelectPos -= 1;
        }
        else
        {
          MySelectionStart -= Removed;
          if (SelectPos > 0) SelectPos -= 1;
        }
        if (MySelectionStart < Pos) MySelectionStart = Pos;
        Invalidate();
      }
    }

    /// <summary>
    /// Works like Indent with a "//" prefix. Each line gains two characters, so an anchor on the
    /// last line moves by twice the line count.
    /// </summary>
    public void Comment()
    {
      AddHistory();
      AddedText = true;
      int StartLine = GetSelStartLine();
      int EndLine = GetSelEndLine();
      bool Forward = StartLine <= EndLine;
      if (!Forward)
      {
        int TempValue = StartLine;
        StartLine = EndLine;
        EndLine = TempValue;
      }
      for (int I = StartLine; I <= EndLine; I++)
      {
        MyLines[I] = "//" + MyLines[I];
      }
      int NSelected = EndLine - StartLine + 1;

      if (Forward)
      {
        MySelectionStart += 2;
        SelectPos += 2;
      }
      else
      {
        MySelectionStart += NSelected * 2;
        SelectPos += 2;
      }
      Invalidate();
    }
    /// <summary>
    /// Strips a leading "//" from each touched line that has one. The caret column moves back 2
    /// only when it is above 1.
    /// </summary>
    public void Uncomment()
    {
      AddHistory();
      AddedText = true;
      int StartLine = GetSelStartLine();
      int EndLine = GetSelEndLine();
      int Pos = GetSelStartLinePos();
      bool Forward = StartLine <= EndLine;
      if (!Forward)
      {
        int TempValue = StartLine;
        StartLine = EndLine;
        EndLine = TempValue;
      }
      int Removed = 0;
      for (int I = StartLine; I <= EndLine; I++)
      {
        if (MyLines[I].StartsWith("//"))
        {
          Removed += 1;
          MyLines[I] = MyLines[I].Substring(2);
        }
      }
      if (Removed > 0)
      {
        if (Forward)
        {
          MySelectionStart -= 2;
          if (SelectPos > 1) SelectPos -= 2;
        }
        else
        {
          MySelectionStart -= Removed * 2;
          if (SelectPos > 1) SelectPos -= 2;
        }
        if (MySelectionStart < Pos) MySelectionStart = Pos;
        Invalidate();
      }
    }

    /// <summary>
    /// Index of the line that contains the anchor offset; an offset at a line's end belongs to that
    /// line. Returns 0 when the offset lies past all lines.
    /// </summary>
    private int GetSelStartLine()
    {
      int LPos = 0;
      int SStart = MySelectionStart;
      for (int I = 0; I < MyLines.Count; I++)
      {
        if (SStart <= LPos + MyLines[I].Length) return I;
        LPos += MyLines[I].Length + 2;
      }
      return 0;
    }
    /// <summary>
    /// Column of the anchor within its line, found by the same search.
    /// </summary>
    private int GetSelStartLinePos()
    {
      int LPos = 0;
      int SStart = MySelectionStart;
      for (int I = 0; I < MyLines.Count; I++)
      {
        if (SStart <= LPos + MyLines[I].Length) return SStart - LPos;
        LPos += MyLines[I].Length + 2;
      }
      return 0;
    }
    /// <summary>
    /// The same search applied to the caret's offset.
    /// </summary>
    private int GetSelEndLine()
    {
      int LPos = 0;
      int SStart = GetPos(SelectPos, SelectLine);
      for (int I = 0; I < MyLines.Count; I++)
      {
        if (SStart <= LPos + MyLines[I].Length) return I;
        LPos += MyLines[I].Length + 2;
      }
      return 0;
    }

    /// <summary>
    /// Replaces the selection, or inserts at the caret, with L, and puts caret and anchor just
    /// after the new text. Example: "hello" with anchor 1 and caret 3 and AddText("XY") gives
    /// "hXYlo" with the caret at offset 3. Line breaks in L become separate lines through SetText.
    /// </summary>
    public void AddText(string L)
    {
      AddedText = true;
      int SelEnd = GetPos(SelectPos, SelectLine);
      string Text1 = null;
      string Text2 = null;
      int Pos = SplitText(MySelectionStart, SelEnd, ref Text1, ref Text2);
      SetText(Text1 + L + Text2, false);
      if (L == null) SetPos(Pos);
      else SetPos(Pos + L.Length);
      MySelectionStart = GetPos(SelectPos, SelectLine);
      if (TextChanged != null) TextChanged(this);
    }
    /// <summary>
    /// Substring of Text between the two ends in either order; empty when they are equal or the
    /// range does not fit in Text.
    /// </summary>
    public string SelectedText
    {
      get
      {
        int SStart = MySelectionStart;
        int SEnd = GetPos(SelectPos, SelectLine);
        if (SStart == SEnd) return "";
        if (SStart > SEnd)
        {
          int Temp = SStart;
          SStart = SEnd;
          SEnd = Temp;
        }

        string CText = Text;
        if (SStart >= 0 && (SEnd - SStart) <= (CText.Length - SStart)) return CText.Substring(SStart, SEnd - SStart);
        return "";
      }
    }
    /// <summary>
    /// Builds the text before Start and the text from End onward, using flat offsets, and returns
    /// the smaller offset. The results are appended to the ref strings, so callers pass them in as
    /// null. Example: lines "ab" and "cd" with Start 1 and End 5 give "a" and "d", removing
    /// "b\r\nc".
    /// </summary>
    private int SplitText(int Start, int End, ref string LeftText, ref string RightText)
    {
      int Temp;
      if (Start > End)
      {
        Temp = Start;
        Start = End;
        End = Temp;
      }

      int LPos = 0;
      for (int I = 0; I < MyLines.Count; I++)
      {
        if (Start <= LPos + MyLines[I].Length)
        {
          LeftText += MyLines[I].Substring(0, Start - LPos);
          break;
        }
        else
        {
          LeftText += MyLines[I] + "\r\n";
          LPos += MyLines[I].Length + 2;
        }
      }

      LPos = 0;
      for (int I = 0; I < MyLines.Count; I++)
      {
        // The line containing End contributes its remainder, and later lines follow with their
        // breaks. An End exactly at a line's end takes nothing from that line, and the next line
        // supplies the break.
        if (End - LPos >= 0 && End - LPos < MyLines[I].Length)
        {
          RightText += MyLines[I].Substring(End - LPos);
        }
        else if (End < LPos)
        {
          RightText += "\r\n" + MyLines[I];
        }
        LPos += MyLines[I].Length + 2;
      }
      return Start;
    }

    /// <summary>
    /// Set by CheckShowScrollbar; it controls both drawing the thumb and treating presses on the
    /// right strip as scrolling.
    /// </summary>
    private bool ShowScrollbar;

    /// <summary>
    /// Paints the background, the text with selection and caret, the row shading, the scrollbar,
    /// the clear button and the border, so later layers sit on top. When customized, colors come
    /// from the custom sets by state (focus, then hover, then normal); otherwise they come from the
    /// theme. Any exception is logged, with the text masked in password mode.
    /// </summary>
    public override void OnRender(RenderEvent e)
    {
      e.Graphics.Smooth();
      try
      {
        Rectangle R = new Rectangle(0, 0, Width - 1, Height - 1);
        Color BackColor;
        if (Enabled)
        {
          if (MyCustom)
          {
            if (Focused && MyCustomFocus)
            {
              e.Graphics.FillFlatRectangle(CFocusBackBrush, R);
              BackColor = CFocusBackBrush.Color;
            }
            else if (MyOver && MyCustomOver)
            {
              e.Graphics.FillFlatRectangle(COverBackBrush, R);
              BackColor = COverBackBrush.Color;
            }
            else
            {
              e.Graphics.FillFlatRectangle(CBackBrush, R);
              BackColor = CBackBrush.Color;
            }
            if (CBorderPen == null) Art.FillCutout(e.Graphics, ArtColors.ShadowBrush, R);
            else
            {
              int BorderPenX2 = (int)CBorderPen.Width - 1;
              Art.FillCutout(e.Graphics, ArtColors.ShadowBrush, new Rectangle(R.Left + BorderPenX2, R.Top + BorderPenX2, R.Width - BorderPenX2 - BorderPenX2, R.Height - BorderPenX2 - BorderPenX2));
            }
          }
          else
          {
            e.Graphics.FillFlatRectangle(ArtColors.InputBrush, R);
            Art.FillCutout(e.Graphics, ArtColors.ShadowBrush, R);
            BackColor = ArtColors.Input;
          }
        }
        else BackColor = ArtColors.Input;

        // The usable text width shrinks while the clear button is showing, so scrolling keeps the
        // caret left of it.
        int RightWidth = Width;
        if (AllowClear && !ReadOnly && Enabled && (Focused || MyOver)) RightWidth -= (int)(Art.PropertySmallHeight * 0.6);
        if (StartLine > MyLines.Count) StartLine = MyLines.Count;
        int MySelectEnd = GetPos(SelectPos, SelectLine);

        RenderBrush MyBrush;
        if (Enabled)
        {
          if (MyCustom)
          {
            if (Focused && MyCustomFocus)
            {
              MyBrush = CFocusFontBrush;
            }
            else if (MyOver && MyCustomOver)
            {
              MyBrush = COverFontBrush;
            }
            else
            {
              MyBrush = CFontBrush;
            }
          }
          else
          {
            MyBrush = ArtColors.InputTextBrush;
          }
        }
        else MyBrush = ArtColors.CurrentGUI.GetBrush(128);
        string Text1 = null;
        string Text2 = null;
        string Text3 = null;
        if (Password)
        {
          Text1 = new string(PasswordChar, SelectPos);
          Text2 = new string(PasswordChar, MyLines[SelectLine].Length - SelectPos);
        }
        else
        {
          Text1 = MyLines[SelectLine].Substring(0, SelectPos);
          Text2 = MyLines[SelectLine].Substring(SelectPos);
        }

        SizeF Size;

        SizeF Size1 = MeasureString(e.Graphics, Text1);
        SizeF Size2 = MeasureString(e.Graphics, Text2);
        float TextWidth = Size1.Width + Size2.Width;
        int LeftStart = Border;

        int LineHeight = GetLineHeight();
        int LineTotalHeight = MyLines.Count * LineHeight;
        int SelectTop = SelectLine * LineHeight;
        // Applies the same scroll rules as FindPosition, measured against RightWidth; the
        // StartLeft and StartLine stored here are what the next hit-test starts from.
        if (TextWidth > RightWidth - 10)
        {
          if (StartLeft + Size1.Width > RightWidth - Border - LineHeight * 0.5)
          {
            StartLeft = RightWidth - Border - (int)(LineHeight * 0.5) - ((int)Size1.Width);
          }
          else if (StartLeft + Size1.Width < Border)
          {
            StartLeft = Border - ((int)Size1.Width);
          }
        }
        else StartLeft = Border;
        LeftStart = StartLeft;

        int TopStart = Border;
        if (Multiline)
        {
          if (LineTotalHeight > Height - 2)
          {
            TopStart = Border - StartLine * LineHeight;
            if (TopStart + SelectTop < Border)
            {
              StartLine = SelectLine;
              TopStart = Border - StartLine * LineHeight;
            }
            else if (TopStart + SelectTop > Height - Border - LineHeight)
            {
              StartLine = SelectLine - ((Height - Border - Border) / LineHeight) + 1;
              TopStart = Border - StartLine * LineHeight;
            }
          }
          else StartLine = 0;
        }
        else TopStart = (Height - LineHeight) / 2;

        int Line = 0;
        int Pos = 0;
        int ActualTop = 0;
        // Lines outside the clip rectangle are skipped, but Pos still advances by their length
        // plus 2, so DrawString's selection offsets stay aligned. The caret line is drawn in two
        // parts with the caret between them.
        for (Line = 0; Line < MyLines.Count; Line++)
        {
          ActualTop = TopStart + Line * LineHeight;
          if (ActualTop < e.Clip.Bottom && ActualTop > e.Clip.Top - LineHeight)
          {
            if (Multiline && Line % 2 == 1)
              e.Graphics.FillFlatRectangle(ArtColors.LightShadowBrush, 0, ActualTop, Width, LineHeight);
            if (Line == SelectLine)
            {
              DrawString(e.Graphics, Text1, MyBrush, LeftStart, ActualTop + (LineHeight - Size1.Height) / 2, Pos, MySelectEnd);
              Pos += Text1.Length;

              if (Focused)
              {
                CarotBox = new Rectangle(LeftStart + (int)Size1.Width, ActualTop + 2, 2, LineHeight - 3);
                // The caret shows during the first 500 ms of each second of MyCarotTime. Example:
                // at 1.2 s Milliseconds is 200 and the caret is drawn; at 1.7 s it is 700 and the
                // caret is hidden.
                if (MyCarotTime.Milliseconds < 500)
                {
                  e.Graphics.FillFlatRectangle(ArtColors.ShadowBrush, new Rectangle(CarotBox.Left + 1, CarotBox.Top + 1, 1, CarotBox.Height - 1));
                  e.Graphics.FillFlatRectangle(ArtColors.CarotBrush, new Rectangle(CarotBox.Left, CarotBox.Top, 1, CarotBox.Height - 1));
                }
              }

              DrawString(e.Graphics, Text2, MyBrush, LeftStart + Size1.Width, ActualTop + (LineHeight - Size2.Height) / 2, Pos, MySelectEnd);
              Pos += Text2.Length + 2;
            }
            else
            {
              if (Password) Text3 = new string(PasswordChar, MyLines[Line].Length);
              else Text3 = MyLines[Line];
              Size = MeasureString(e.Graphics, Text3);
              DrawString(e.Graphics, Text3, MyBrush, LeftStart, ActualTop + (LineHeight - Size.Height) / 2, Pos, MySelectEnd);
              Pos += Text3.Length + 2;
            }
          }
          else Pos += MyLines[Line].Length + 2;
        }

        // Continues the shading of alternate rows below the last line to the bottom of the box,
        // with a lighter shade when read-only.
        if (Multiline)
        {
          while (ActualTop < Height - LineHeight)
          {
            ActualTop = TopStart + Line * LineHeight;
            if (ActualTop < Height && ActualTop > -LineHeight && Line % 2 == 1)
            {
              if (ReadOnly)
                e.Graphics.FillFlatRectangle(ArtColors.VeryLightShadowBrush, 0, ActualTop, Width, LineHeight);
              else
                e.Graphics.FillFlatRectangle(ArtColors.LightShadowBrush, 0, ActualTop, Width, LineHeight);
            }
            Line++;
          }
        }

        // The thumb length is the visible fraction of the total text height, and its top follows
        // StartLine divided by the line count. Example: a 100-pixel track with 50 lines of 20
        // pixels gives a fraction of 0.1 and a 10-pixel thumb; StartLine 25 puts its top at 3 +
        // 50.
        if (ShowScrollbar && R.Height > 6)
        {
          double NLines = (R.Height - 6) / (MyLines.Count * (double)LineHeight);
          if (NLines < 1)
          {
            double PHeight = (R.Height - 6) * (StartLine / (double)MyLines.Count);
            int ScrollWidth = SystemInformation.VerticalScrollBarWidth / 2;
            Rectangle Scroll = new Rectangle(R.Right - 3 - ScrollWidth, 3 + (int)PHeight, ScrollWidth, (int)((R.Height - 6) * NLines));
            Art.FillRoundRectangle(e.Graphics, ArtColors.ShadowBrush, Scroll);
          }
        }
        if (AllowClear && !ReadOnly && Enabled)
        {
          if (Focused || MyOver)
          {
            if (Text.Length > 0)
            {
              // A gradient from transparent to the background color at alpha 180 fades the text
              // under the clear button.
              Rectangle ClearRect = new Rectangle(Width - Art.PropertySmallHeight - 6, 1, Art.PropertySmallHeight + 5, Height - 2);
              RenderBrush ClearBrush = new RenderBrush(ClearRect, RenderColors.Transparent, BackColor, 0F);
              ClearBrush.LinearBlend = new System.Drawing.Drawing2D.ColorBlend();
              Color BackColor2 = Color.FromArgb(180, BackColor);
              ClearBrush.LinearBlend.Colors = new Color[] { RenderColors.Transparent, BackColor2, BackColor2 };
              ClearBrush.LinearBlend.Positions = new float[] { 0F, 0.3F, 1F };
              e.Graphics.FillRectangle(ClearBrush, ClearRect);
              ClearBrush.Dispose();

              // The button square uses the same formula as the hit test in OnMouseMove, so the two
              // must change together.
              int VaryWidth = (int)(Art.PropertyMediumHeight * 0.5F);
              Rectangle ClearRect2 = new Rectangle(Width - VaryWidth - VaryWidth / 2, VaryWidth / 2, VaryWidth, VaryWidth);
              if (Height < Art.PropertyMediumHeight)
                ClearRect2 = new Rectangle(Width - VaryWidth - VaryWidth / 2, (Height - VaryWidth) / 2, VaryWidth, VaryWidth);

              if (MyPressedClear)
              {
                Art.DrawCircleButton(e.Graphics, ClearRect2, PushButtonState.Pressed);
                e.Graphics.FillPath(ArtColors.GetTextBrush(false, true, false), ArtSymbols.Get(Symbols.RoundClose, new RectangleF(ClearRect2.Left + 3, ClearRect2.Top + 3, ClearRect2.Width - 7, ClearRect2.Height - 7)));
              }
              else if (MyOverClear)
              {
                Art.DrawCircleButton(e.Graphics, ClearRect2, PushButtonState.Over);
                e.Graphics.FillPath(ArtColors.GetTextBrush(true, false, false), ArtSymbols.Get(Symbols.RoundClose, new RectangleF(ClearRect2.Left + 3, ClearRect2.Top + 3, ClearRect2.Width - 7, ClearRect2.Height - 7)));
              }
              else
              {
                Art.DrawCircleButton(e.Graphics, ClearRect2, PushButtonState.Normal);
                e.Graphics.FillPath(ArtColors.GetTextBrush(false, false, false), ArtSymbols.Get(Symbols.RoundClose, new RectangleF(ClearRect2.Left + 3, ClearRect2.Top + 3, ClearRect2.Width - 7, ClearRect2.Height - 7)));
              }
            }
          }
        }
        if (Enabled)
        {
          e.Graphics.Rough();

          if (MyCustom)
          {
            if (CBorderPen != null)
            {
              // Rectangles are inset by half the pen width so a wide border stays inside the
              // control.
              int L = (int)(CBorderPen.Width / 2);
              if (Focused && MyCustomFocus)
              {
                e.Graphics.DrawRectangle(CFocusBorderPen, new Rectangle(R.Left + L, R.Top + L, R.Width - L - L, R.Height - L - L));
              }
              else if (MyOver && MyCustomOver)
              {
                e.Graphics.DrawRectangle(COverBorderPen, new Rectangle(R.Left + L, R.Top + L, R.Width - L - L, R.Height - L - L));
              }
              else
              {
                e.Graphics.DrawRectangle(CBorderPen, new Rectangle(R.Left + L, R.Top + L, R.Width - L - L, R.Height - L - L));
              }
            }
          }
          else if (Focused)
          {
            e.Graphics.DrawRectangle(ArtColors.InputFocusEdgePen, new Rectangle(R.Left + 1, R.Top + 1, R.Width - 2, R.Height - 2));
          }
          else if (MyOver)
          {
            e.Graphics.DrawRectangle(ArtColors.InputOverEdgePen, new Rectangle(R.Left + 1, R.Top + 1, R.Width - 2, R.Height - 2));
          }
          else
          {
            e.Graphics.DrawRectangle(ArtColors.InputEdgePen, R);
          }
          e.Graphics.Smooth();
        }
      }
      catch (Exception E)
      {
        Tools.Track("Temp Exception (" + Tools.Version.Build + ") TextBox " + E.Message + " " + (Password ? "***" : Text) + " " + SelectPos + "," + SelectLine + "," + MyLines.Count + "," + MySelectionStart);
      }
    }

    /// <summary>
    /// Set by every edit path; it tells AddHistory that the current text has not been recorded yet.
    /// </summary>
    private bool AddedText;

    #region IKeyControl Members

    public KeyControlTypes AllowedKeyTypes
    {
      get
      {
        return KeyControlTypes.None;
      }
    }
    /// <summary>
    /// Runs a named shortcut and reports whether it was handled; Undo and Redo count as handled
    /// only when there was a step to apply.
    /// </summary>
    public bool RunShortcut(string NewId)
    {
      Tools.WriteLine("Run " + NewId);

      switch (NewId)
      {
        case "MoveLeft":
          GoLeft();
          return true;
        case "MoveRight":
          GoRight();
          return true;
        case "MoveUp":
          GoUp();
          return true;
        case "MoveDown":
          GoDown();
          return true;
        case "SelectAll":
          SelectAll();
          return true;
        case "SelectNone":
          SelectNone();
          return true;
        case "Undo":
          if (Undo())
          {
            Invalidate();
            return true;
          }
          break;
        case "Redo":
          if (Redo())
          {
            Invalidate();
            return true;
          }
          break;
      }
      return false;
    }

    #endregion
  }
}
