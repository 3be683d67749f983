/*
 * Hosts one TimelineMoviePlayer child and, in the two document scale modes, sizes it to fill one
 * dimension at the movie's aspect ratio and scrolls it along the other with a ScrollPlus bar.
 * Setting Control or Scale calls OnResize, which recomputes the child's size and the scroll range.
 * A scroll change moves the child by the negative scroll value. Other scale modes fill the holder
 * with the child and hide the bar.
 */
namespace DalraNia.Controls
{
    using DalraNia.Animation;
    using ZalneMex;
    using ZalneMex.Controls;
    using ZalneMex.Render;
    using System.Drawing;
    internal class TimelineMoviePlayerHolder : RenderControl
    {
        private DalraNia.Controls.TimelineMoviePlayer MyControl;
        private DalraNia.Animation.MovieScale MyScale;
        private ZalneMex.Controls.ScrollPlus MyScroll = new ZalneMex.Controls.ScrollPlus();

        public TimelineMoviePlayerHolder()
        {
            base.IsSolid = true;
            base.ClipBounds = true;
            base.Controls.Add(this.MyScroll);
            this.MyScroll.Visible = false;
            // Scrolling moves the child rather than redrawing it, so the child's offset always
            // mirrors the scroll value.
            this.MyScroll.OnValueChanged += new VObject(this.MyScroll_OnValueChanged);
        }

        private void MyScroll_OnValueChanged(object Value)
        {
            // Other scale modes have no visible bar, so scroll changes are ignored there.
            switch (this.MyScale)
            {
                case MovieScale.VerticalDocument:
                    // The value runs from 0 to the overflow, so at maximum the child's bottom edge
                    // meets the holder's bottom edge.
                    this.MyControl.Top = -this.MyScroll.Value;
                    break;

                case MovieScale.HorizontalDocument:
                    this.MyControl.Left = -this.MyScroll.Value;
                    break;
            }
        }

        public DalraNia.Controls.TimelineMoviePlayer Control
        {
            get
            {
                return this.MyControl;
            }
            set
            {
                // The old child is detached first so only one player is ever hosted.
                if (this.MyControl != null)
                {
                    base.Controls.Remove(this.MyControl);
                }
                this.MyControl = value;
                if (this.MyControl != null)
                {
                    base.Controls.Add(this.MyControl);
                    // A new child is sized and the scroll range recomputed at once.
                    this.OnResize();
                }
            }
        }

        public DalraNia.Animation.MovieScale Scale
        {
            get
            {
                return this.MyScale;
            }
            set
            {
                this.MyScale = value;
                if (this.MyControl != null)
                {
                    // Offsets are cleared because the previous mode may have left the child
                    // shifted along the other axis.
                    this.MyControl.Left = 0;
                    this.MyControl.Top = 0;
                }
                this.MyScroll.Value = 0;
                this.MyScroll.Visible = (this.MyScale == MovieScale.VerticalDocument) || (this.MyScale == MovieScale.HorizontalDocument);
                this.OnResize();
            }
        }

        protected override void OnResize()
        {
            if (this.MyControl != null)
            {
                switch (this.MyScale)
                {
                    case MovieScale.VerticalDocument:
                    {
                        int scrollWidth = ZalneMex.Tools.VScrollWidth;
                        // Width is the holder minus the bar, and height follows the movie ratio:
                        // holder 420 wide, bar 20, movie 800x600 gives 400x300.
                        this.MyControl.Size = new Size(base.Size.Width - scrollWidth, (int) (((double) (base.Size.Width - scrollWidth)) * (((double) this.MyControl.Movie.Height) / ((double) this.MyControl.Movie.Width))));
                        this.MyScroll.Bounds = new Rectangle(base.Size.Width - scrollWidth, 0, scrollWidth, base.Size.Height);
                        // For example, a 300-high child in a 200-high holder gives a scroll
                        // maximum of 100.
                        int overflow = this.MyControl.Height - base.Size.Height;
                        if (overflow > 0)
                        {
                            this.MyScroll.Maximum = overflow;
                            break;
                        }
                        // When the child fits, scrolling is disabled and any earlier offset is
                        // cleared.
                        this.MyScroll.Maximum = 0;
                        this.MyControl.Top = 0;
                        break;
                    }
                    case MovieScale.HorizontalDocument:
                    {
                        int scrollHeight = ZalneMex.Tools.HScrollHeight;
                        // Width is the height left above the bar divided by height/width: 320
                        // high, bar 20, movie 800x600 gives 300/0.75 = 400 wide.
                        this.MyControl.Size = new Size((int) (((double) (base.Size.Height - scrollHeight)) / (((double) this.MyControl.Movie.Height) / ((double) this.MyControl.Movie.Width))), base.Size.Height - scrollHeight);
                        this.MyScroll.Bounds = new Rectangle(0, base.Size.Height - scrollHeight, base.Size.Width, scrollHeight);
                        int overflow = this.MyControl.Width - base.Size.Width;
                        if (overflow > 0)
                        {
                            this.MyScroll.Maximum = overflow;
                            break;
                        }
                        this.MyScroll.Maximum = 0;
                        this.MyControl.Left = 0;
                        break;
                    }
                    default:
                        this.MyControl.Size = base.Size;
                        break;
                }
            }
        }
    }
}
