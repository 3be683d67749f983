/*
 * Hosts a movie player and sizes it according to the chosen movie scale. In the two document
 * scales the player keeps the movie's aspect ratio along one axis, and a scrollbar shifts it along
 * the other axis when it overflows the holder. In any other scale the player simply fills the
 * holder. Changing the player or the scale resets it to the origin with the scroll at zero, then
 * lays it out again.
 */
using System.Drawing;
using ZalneMex;
using ZalneMex.Render;

namespace DalraNia.Controls
{
    internal class MoviePlayerHolder:RenderControl
    {
        MoviePlayer MyControl;
        Animation.MovieScale MyScale;
        /// <summary>
        /// Shown only in the two document scales. Its Value is how far the player is shifted up or
        /// left.
        /// </summary>
        ZalneMex.Controls.ScrollPlus MyScroll = new ZalneMex.Controls.ScrollPlus();

        public MoviePlayerHolder()
        {
            ClipBounds = true;
            IsSolid = true;
            Controls.Add(MyScroll);
            MyScroll.Visible = false;
            MyScroll.OnValueChanged += new VObject(MyScroll_OnValueChanged);
        }

        /// <summary>
        /// Moves the player by the negative scroll value along the scale's axis. In other scales
        /// the event changes nothing.
        /// </summary>
        void MyScroll_OnValueChanged(object Value)
        {
            switch (MyScale)
            {
                case Animation.MovieScale.VerticalDocument:
                    MyControl.Top = -MyScroll.Value;
                    break;
                case Animation.MovieScale.HorizontalDocument:
                    MyControl.Left = -MyScroll.Value;
                    break;
            }

        }

        /// <summary>
        /// Adds Y in vertical document mode or X in horizontal mode and ignores the other delta. In
        /// other scales the call does nothing.
        /// </summary>
        public void ScrollBy(int X, int Y)
        {
            switch (MyScale)
            {
                case Animation.MovieScale.VerticalDocument:
                    MyScroll.Value += Y;
                    break;
                case Animation.MovieScale.HorizontalDocument:
                    MyScroll.Value += X;
                    break;
            }
        }

        public void ScrollTo(int X, int Y)
        {
            switch (MyScale)
            {
                case Animation.MovieScale.VerticalDocument:
                    MyScroll.Value = Y;
                    break;
                case Animation.MovieScale.HorizontalDocument:
                    MyScroll.Value = X;
                    break;
            }
        }

        public MoviePlayer Control
        {
            get { return MyControl; }
            set 
            { 
                // Swapping players removes the old child first. The new one is then placed at the
                // origin with the scroll at zero before it is sized.
                if (MyControl!=null)
                {
                    Controls.Remove(MyControl);
                }
                MyControl=value;
                if (MyControl!=null)
                {
                    Controls.Add(MyControl);
                    MyControl.Left = 0;
                    MyControl.Top = 0;
                    MyScroll.Value = 0;
                    OnResize();
                }
            }
        }

        public Animation.MovieScale Scale
        {
            get { return MyScale; }
            set 
            {
                // Any change of scale restarts at the origin with the scroll at zero, and shows
                // the scrollbar only for the document scales.
                MyScale = value;
                if (MyControl!=null)
                {
                    MyControl.Left = 0;
                    MyControl.Top = 0;
                }
                MyScroll.Value = 0; 
                MyScroll.Visible = MyScale == Animation.MovieScale.VerticalDocument || MyScale==Animation.MovieScale.HorizontalDocument; 
                OnResize(); 
            }
        }

        protected override void OnResize()
        {
            if (MyControl != null)
            {
                switch (MyScale)
                {
                    // Width fills the holder minus the scrollbar, and height follows the movie's
                    // aspect ratio. For a 400x300 holder with a 17-pixel bar, a 1080x1920 movie
                    // gives 383x680 and a scroll maximum of 380. A 1920x1080 movie gives 383x215,
                    // which fits, so the maximum is 0 and the top is reset.
                    case Animation.MovieScale.VerticalDocument:
                        int ScrollWidth = Tools.VScrollWidth;
                        MyControl.Size = new Size(Size.Width - ScrollWidth, (int)((Size.Width - ScrollWidth) * ((double)MyControl.Movie.Height / (double)MyControl.Movie.Width)));
                        MyScroll.Bounds = new Rectangle(Size.Width - ScrollWidth, 0, ScrollWidth, Size.Height);
                        int MyCtrlHeight = MyControl.Height - Size.Height;
                        if (MyCtrlHeight > 0)
                        {
                            MyScroll.Maximum = MyCtrlHeight;
                        }
                        else
                        {
                            MyScroll.Maximum = 0;
                            MyControl.Top = 0;
                        }
                        break;
                    // Mirrors the vertical case. Height fills the holder minus the bar height,
                    // width is that height divided by the height/width ratio, and any width beyond
                    // the holder's becomes the scroll range.
                    case Animation.MovieScale.HorizontalDocument:
                        int Size2 = Tools.HScrollHeight;
                        MyControl.Size = new Size((int)((Size.Height - Size2) / ((double)MyControl.Movie.Height / (double)MyControl.Movie.Width)), Size.Height - Size2);
                        MyScroll.Bounds = new Rectangle(0, Size.Height - Size2, Size.Width, Size2);
                        int MyCtrlWidth = MyControl.Width - Size.Width;
                        if (MyCtrlWidth > 0)
                        {
                            MyScroll.Maximum = MyCtrlWidth;
                        }
                        else
                        {
                            MyScroll.Maximum = 0;
                            MyControl.Left = 0;
                        }
                        break;
                    // All other scales stretch the player over the whole holder.
                    default:
                        MyControl.Size = Size;
                        break;
                }
            }
        }
    }
}
