/*
 * Holds a set of help videos and lays them out as a grid of thumbnail tiles, each with a play
 * mark, a caption and an optional new marker. The list is filled either from an XML node, where an
 * optional watch-all entry collects the other videos into a playlist, or one video at a time
 * through Add. Measure and Render work out the column count the same way. Render records each
 * tile's screen rectangle on its video so that Click can hit-test later.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ZalneMex.Controls;
using ZalneMex.Forms;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ZalneMex.Help
{
    class HelpVideoListData : IHelpPageItem
    {
        private int MyHeight;
        private int MyPrintHeight;

        private System.Version MyVersion = new System.Version(1, 0);
        public System.Version MaxVersion
        {
            get
            {
                return MyMaxVersion;
            }
        }
        private System.Version MyMaxVersion = new System.Version(int.MaxValue, 0);

        private List<HelpVideoData> MyVideos = new List<HelpVideoData>();

        private RenderForm MyParent;

        /// <summary>
        /// Unscaled tile stride in pixels. The drawn tile is this size minus the scaled 20 pixel
        /// gap, so the gap sits to the right of and below each tile.
        /// </summary>
        private Size VSize = new Size(230, 190);


        public HelpVideoListData()
        {
        }

        public HelpVideoListData(RenderForm NewParent, XmlNode N)
        {
            MyParent = NewParent;

            if (N.Attributes["maxversion"] != null)
                MyMaxVersion = new System.Version(N.Attributes["maxversion"].Value);
            
            if (N.Attributes["version"] != null)
                MyVersion = new System.Version(N.Attributes["version"].Value);

            HelpVideoData PlaylistVideo = null;
            HelpVideoData YouTubeVideo = null;
            bool HasPlaylist = false;

            // Convert.ToBoolean accepts only true or false text, in any case, and throws on other
            // values. The watch-all entry goes first. Each following video adds its id and
            // duration to that entry's playlist, and the first video's id is reused as its
            // thumbnail.
            if (N.Attributes["allowwatchall"] != null && Convert.ToBoolean(N.Attributes["allowwatchall"].Value))
            {
                PlaylistVideo = new HelpVideoData(NewParent, "~WatchAllVideos");
                MyVideos.Add(PlaylistVideo);
                HasPlaylist = true;
            }

            for (XmlNode C = N.FirstChild; C != null; C = C.NextSibling)
            {
                if (C.Name == "Video")
                {
                    YouTubeVideo = new HelpVideoData(NewParent, C);
                    
                    // The list's version rises to match the newest child video, so the list
                    // reports the newest child version.
                    if (YouTubeVideo.Version > MyVersion)
                    {
                        MyVersion = YouTubeVideo.Version;
                    }

                    MyVideos.Add(YouTubeVideo);

                    if (PlaylistVideo != null)
                    {
                        if (PlaylistVideo.YouTube == null)
                            PlaylistVideo.YouTube = YouTubeVideo.YouTube;

                        PlaylistVideo.AddToPlaylist(YouTubeVideo.YouTube, YouTubeVideo.Duration);
                    }
                }
            }

            // A watch-all entry is dropped when it would cover fewer than two videos. With one
            // video the count is 2 and the entry at index 0 is removed; with two videos the count
            // is 3 and the entry stays.
            if (HasPlaylist && MyVideos.Count < 3)
            {
                MyVideos.RemoveAt(0);
            }
        }

        public int Count
        {
            get
            {
                return MyVideos.Count;
            }
        }

        public HelpVideoData this[int Index]
        {
            get
            {
                return MyVideos[Index];
            }
        }

        public void Add(HelpVideoData NewVideo)
        {
            MyVideos.Add(NewVideo);
        }

        public string BasicText
        {
            get
            {
                StringBuilder SB = new StringBuilder();

                for (int I = 0; I < MyVideos.Count; I++)
                {
                    // Each video's text is preceded by a line break, so the result starts with
                    // one, and it is empty when there are no videos.
                    SB.Append("\r\n" + MyVideos[I].BasicText);
                }

                return SB.ToString();
            }
        }

        public void GetSearchWords(Dictionary<string, int> NewWords)
        {
            for (int I = 0; I < MyVideos.Count; I++)
            {
                MyVideos[I].GetSearchWords(NewWords);
            }
        }

        public bool Contains(List<string> Words)
        {
            for (int I = 0; I < MyVideos.Count; I++)
            {
                if (MyVideos[I].Contains(Words))
                    return true;
            }

            return false;
        }

        public System.Version Version
        {
            get { return MyVersion; }
        }

        public ClickableTypes Clickable
        {
            get
            {
                return ClickableTypes.Grid;
            }
        }
   
        /// <summary>
        /// Bounds come from the last screen Render, since printing does not update them. Every tile
        /// that contains P is clicked, not just the first.
        /// </summary>
        public void Click(RenderControl Parent, Point P)
        {
            for (int I = 0; I < MyVideos.Count; I++)
            {
                if (MyVideos[I].Bounds.Contains(P))
                {
                    MyVideos[I].Click(Parent, P);
                }
            }
        }

        public void Refresh()
        {
        }

        public int Height
        {
            get
            {
                return MyHeight;
            }
        }

        public int PrintHeight
        {
            get
            {
                return MyPrintHeight;
            }
        }

        public void Measure(RenderGraphics Canvas, int Width, float Scale, bool Print)
        {
            if (MyVideos.Count > 0)
            {
                int VSpace = (int)(20 * Scale);
                int VW = (int)(VSize.Width * Scale);
                int VH = (int)(VSize.Height * Scale);

                // The column count fits as many strides as possible, counting the gap that is
                // missing after the last tile. At Scale 1 and Width 700, (700 + 20) / 230 gives 3
                // columns, 7 videos need ceil(7 / 3) = 3 rows, and the height is 10 + 3 * 190 - 20
                // = 560. A width too narrow for one tile still gets one column.
                int Columns = (int)Math.Floor((float)(Width + VSpace) / (float)(VW));
                if (Columns == 0)
                    Columns = 1;
                int Rows = (int)Math.Ceiling((float)MyVideos.Count / (float)Columns);

                if (Print)
                {
                    MyPrintHeight = 10 + (Rows * VH - VSpace);
                }
                else
                {
                    MyHeight = 10 + (Rows * VH - VSpace);
                }
            }
            else
            {
                if (Print)
                {
                    MyPrintHeight = 10;
                }
                else
                {
                    MyHeight = 10;
                }
            }
        }

        public void Render(RenderGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
            if (MyVideos.Count > 0)
            {
                int VSpace = (int)(20 * Scale);
                int VW = (int)(VSize.Width * Scale);
                int VH = (int)(VSize.Height * Scale);

                // Must match the column count in Measure, otherwise tiles would wrap at a
                // different place than the one the height was computed for.
                int Columns = (int)Math.Floor((float)(Width + VSpace) / (float)(VW));
                if (Columns == 0)
                    Columns = 1;
                Rectangle Bounds;
                Rectangle CoverBounds;
                int VideoX = 0;
                int VideoY = 0;
                HelpVideoData V;
                RenderImage YouTubeImage;
                RenderFont Font = Art.GetFont(14 * Scale);
                RenderPath P = null;

                for (int I = 0; I < MyVideos.Count; I++)
                {
                    V = MyVideos[I];
                    Bounds = new Rectangle(Left + VW * VideoX, Top + VH * VideoY, VW - VSpace, VH - VSpace);

                    // Only screen rendering stores the rectangle, so printing leaves the hit-test
                    // layout untouched.
                    if (!Print)
                        V.Bounds = Bounds;

                    // The top three quarters of the tile hold the cover and the bottom quarter
                    // holds the caption.
                    CoverBounds = new Rectangle(Bounds.Left, Bounds.Top, Bounds.Width, (int)(Bounds.Height * 0.75));
                    if (!string.IsNullOrEmpty(V.Playlist))
                    {
                        // Playlist entries draw two dark frames behind the cover, offset by 10 and
                        // 5 pixels. The cover then shrinks by 10 in each direction, so the three
                        // look stacked.
                        Canvas.FillRectangle(RenderBrush.DarkGray, new Rectangle(CoverBounds.Left + 10, CoverBounds.Top + 10, CoverBounds.Width - 10, CoverBounds.Height - 11));
                        Canvas.DrawRectangle(RenderPen.Black, new Rectangle(CoverBounds.Left + 10, CoverBounds.Top + 10, CoverBounds.Width - 10, CoverBounds.Height - 11));
                        Canvas.FillRectangle(RenderBrush.DarkGray, new Rectangle(CoverBounds.Left + 5, CoverBounds.Top + 5, CoverBounds.Width - 10, CoverBounds.Height - 11));
                        Canvas.DrawRectangle(RenderPen.Black, new Rectangle(CoverBounds.Left + 5, CoverBounds.Top + 5, CoverBounds.Width - 10, CoverBounds.Height - 11));
                        CoverBounds = new Rectangle(CoverBounds.Left, CoverBounds.Top, CoverBounds.Width - 10, CoverBounds.Height - 10);
                    }
                    Rectangle TextBounds = new Rectangle(Bounds.Left, Bounds.Top + (int)(Bounds.Height * 0.75), Bounds.Width, (int)(Bounds.Height * 0.25));
                    Canvas.FillRectangle(RenderBrush.Black, CoverBounds);
                    Canvas.FillRectangle(RenderBrush.LightGray, TextBounds);

                    YouTubeImage = GetYouTubeImage(V.YouTube);

                    if (YouTubeImage != null)
                    {
                        // The image is scaled to the cover width and centred, and clipping cuts
                        // off any height that overflows. For example, a 480 x 360 image on a 210
                        // pixel wide cover scales by 0.4375 to 210 x 157.
                        float AspectRatio = (float)(CoverBounds.Width / (float)YouTubeImage.Width);
                        int W = (int)(AspectRatio * YouTubeImage.Width);
                        int H = (int)(AspectRatio * YouTubeImage.Height);

                        Canvas.SaveState();
                        Canvas.ClipRectangle(CoverBounds, GraphicsClipTypes.Intersect);
                        Canvas.DrawImage(YouTubeImage, new Rectangle(CoverBounds.Left + (CoverBounds.Width - W) / 2, CoverBounds.Top + (CoverBounds.Height - H) / 2, W, H));
                        Canvas.RestoreState();
                    }

                    // A dark rounded square, 40 percent of the cover height, is centred on the
                    // cover, and a white play symbol at 35 percent is drawn on top.
                    int D = (int)(CoverBounds.Height * 0.4);
                    Art.FillRoundRectangle(Canvas, ArtColors.DarkShadowBrush, new Rectangle(CoverBounds.Left + (CoverBounds.Width - D) / 2, CoverBounds.Top + (CoverBounds.Height - D) / 2, D, D));

                    D = (int)(CoverBounds.Height * 0.35);
                    P = ArtSymbols.Get(Symbols.Play, new RectangleF(CoverBounds.Left + (CoverBounds.Width - D) / 2, CoverBounds.Top + (CoverBounds.Height - D) / 2, D, D));
                    Canvas.FillPath(RenderBrush.White, P);

                    int TextX = TextBounds.Left + 2;
                    int TextY = TextBounds.Top + 2;
                    string Name = Lang.Parse(V.Text);
                    if (!string.IsNullOrEmpty(V.Duration))
                        Name = Name + " [" + V.Duration + "]";
                    HelpArt.DrawText(Canvas, Name, Font, RenderBrush.Black, TextBounds.Left + 2, TextBounds.Right - 2, ref TextX, ref TextY, Print, Search);

                    // A video whose version is at least the major.minor of Tools.Version gets the
                    // new marker at its top-left corner.
                    if (V.Version >= new System.Version(Tools.Version.Major, Tools.Version.Minor))
                    {
                        Art.DrawAddition(Canvas, Additions.New, new Rectangle(Bounds.Left - (int)(10 * Scale), Bounds.Top - (int)(10 * Scale), (int)(20 * Scale), (int)(20 * Scale)));
                    }

                    VideoX++;

                    if (VideoX == Columns)
                    {
                        VideoX = 0;
                        VideoY++;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the YouTube thumbnail address from the video id and fetches it through ImageCache
        /// with CacheTypes.Forever. Render skips the thumbnail when this returns null.
        /// </summary>
        private static RenderImage GetYouTubeImage(string VideoId)
        {
            return ImageCache.GetImage("http://img.youtube.com/vi/" + VideoId + "/0.jpg", CacheTypes.Forever);
        }
    }
}
