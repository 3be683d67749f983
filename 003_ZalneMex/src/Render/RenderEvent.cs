/*
 * Holds the data passed to render handlers: a drawing surface with its clip, a mouse position with
 * button, wheel delta and drag flag, or a typed character with a shortcut key.
 */
using System.Drawing;
using ZalneMex.Menus;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
namespace ZalneMex.Render
{
public class RenderEvent
	{
		public RenderGraphics Graphics;
		/// <summary>
		/// Reads Graphics.ClipBounds on every access, so it can differ from OriginalClip. The float
		/// bounds are cast to int, so 10.7 becomes 10.
		/// </summary>
		public Rectangle Clip {
			get {
				RectangleF C = Graphics.ClipBounds;
				return new Rectangle((int)C.Left, (int)C.Top, (int)C.Width, (int)C.Height);
			}
		}
		public Rectangle OriginalClip;
		public RenderEvent(RenderGraphics NewGraphics, Rectangle NewClip)
		{
			OriginalClip = NewClip;
			Graphics = NewGraphics;
		}
	}

	public class RenderMouseEvent
	{
		public MouseButtons Button;
		public int X;
		public int Y;
		public int Delta;
		public bool DragDrop;
		public RenderMouseEvent(int NewX, int NewY, MouseButtons NewButton, int NewDelta)
		{
			X = NewX;
			Y = NewY;
			Delta = NewDelta;
			Button = NewButton;
		}
		public RenderMouseEvent(int NewX, int NewY, MouseButtons NewButton, int NewDelta, bool NewDragDrop)
		{
			X = NewX;
			Y = NewY;
			Delta = NewDelta;
			Button = NewButton;
			DragDrop = NewDragDrop;
		}
		public Point Location {
			get { return new Point(X, Y); }
		}
	}

	public class RenderKeyEvent
	{
		public char KeyChar;
		public ShortcutKey Key;
		public RenderKeyEvent(char NewKeyChar, ShortcutKey NewKey)
		{
			KeyChar = NewKeyChar;
			Key = NewKey;
		}
		public RenderKeyEvent(ShortcutKey NewKey)
		{
			// '\0' means no typed character accompanies the key.
			KeyChar = '\0';
			Key = NewKey;
		}
		public RenderKeyEvent(char NewKeyChar)
		{
			KeyChar = NewKeyChar;
			// A newly built ShortcutKey fills Key when only a character is given.
			Key = new ShortcutKey();
		}
	}
}
