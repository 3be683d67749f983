using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using ZalneMex.Languages;
using ZalneMex.Render;

namespace ZalneMex.Help
{
    /// <summary>
    /// One help video, from a Video node whose inner text
    /// is the caption and whose "youtube" and "duration" attributes give the video id and length.
    /// A "watch all" tile gathers the ids of a list into its playlist. Clicking opens the video or
    /// the playlist in the web browser. On a page of its own it is drawn as a one-tile list.
    /// </summary>
    class HelpVideoData : IHelpPageItem
    {
        private string MyYouTube;
        private string MyDuration;
        private string MyPlaylist;
        private TimeSpan MyPlaylistLength;
        private LangText MyText;
        private Rectangle MyBounds;
        private HelpVideoListData MyTile;

        private Version MyVersion = new Version(1, 0);
        private Version MyMaxVersion = new Version(int.MaxValue, 0);

        public HelpVideoData(RenderForm NewParent, XmlNode N)
        {
            if (N.Attributes["maxversion"] != null)
            {
                MyMaxVersion = new Version(N.Attributes["maxversion"].Value);
            }
            if (N.Attributes["version"] != null)
            {
                MyVersion = new Version(N.Attributes["version"].Value);
            }
            if (N.Attributes["youtube"] != null)
            {
                MyYouTube = N.Attributes["youtube"].Value;
            }
            if (N.Attributes["duration"] != null)
            {
                MyDuration = N.Attributes["duration"].Value;
            }
            MyText = new LangText(N.InnerText);
        }

        /// <summary>
        /// This constructor is for a "watch all" tile: it has no id or duration, and AddToPlaylist
        /// fills them in. The version range stays at its defaults.
        /// </summary>
        public HelpVideoData(RenderForm NewParent, string NewText)
        {
            MyText = new LangText(NewText);
        }

        public string YouTube
        {
            get { return MyYouTube; }
            set { MyYouTube = value; }
        }

        public string Duration
        {
            get { return MyDuration; }
        }

        /// <summary>
        /// Comma-separated video ids, or null for a single video.
        /// </summary>
        public string Playlist
        {
            get { return MyPlaylist; }
        }

        /// <summary>
        /// Adds a video to the playlist; the tile's duration becomes the sum of the durations
        /// given as "m:ss" or "h:mm:ss".
        /// </summary>
        public void AddToPlaylist(string Id, string NewDuration)
        {
            // The first id goes in without a leading comma.
            MyPlaylist = string.IsNullOrEmpty(MyPlaylist) ? Id : MyPlaylist + "," + Id;
            // A video without a duration adds its id but no length.
            if (!string.IsNullOrEmpty(NewDuration))
            {
                string[] Parts = NewDuration.Split(':');
                int Seconds = 0;
                for (int I = 0; I < Parts.Length; I++)
                {
                    // The parts fold from the left: "1:02:05" gives ((1 × 60) + 2) × 60 + 5 = 3725
                    // seconds, and "4:30" gives 270.
                    Seconds = Seconds * 60 + Tools.ToInt(Parts[I]);
                }
                MyPlaylistLength += TimeSpan.FromSeconds(Seconds);
                // The total is shown as minutes and seconds with no hour part: 3725 + 270 = 3995
                // seconds gives "66:35".
                MyDuration = ((int)MyPlaylistLength.TotalMinutes) + ":" + MyPlaylistLength.Seconds.ToString("00");
            }
        }

        public LangText Text
        {
            get { return MyText; }
        }

        public Rectangle Bounds
        {
            get { return MyBounds; }
            set { MyBounds = value; }
        }

        public Version Version
        {
            get { return MyVersion; }
        }

        public Version MaxVersion
        {
            get { return MyMaxVersion; }
        }

        public string BasicText
        {
            get { return MyText.Text; }
        }

        public ClickableTypes Clickable
        {
            get { return ClickableTypes.Button; }
        }

        public void GetSearchWords(Dictionary<string, int> NewWords)
        {
            HelpData.ParseSearchWords(NewWords, MyText);
        }

        public bool Contains(List<string> Words)
        {
            string S = Tools.StringToLower(MyText.Text) ?? "";
            for (int I = 0; I < Words.Count; I++)
            {
                if (S.IndexOf(Words[I]) > -1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every word must occur, and an empty list gives true. Contains needs only one word.
        /// </summary>
        public bool ContainsAll(List<string> Words)
        {
            string S = Tools.StringToLower(MyText.Text) ?? "";
            for (int I = 0; I < Words.Count; I++)
            {
                if (S.IndexOf(Words[I]) == -1)
                {
                    return false;
                }
            }
            return true;
        }

        public void Click(RenderControl Parent, Point P)
        {
            // The playlist wins, so a tile with ids opens them all together.
            if (!string.IsNullOrEmpty(MyPlaylist))
            {
                Tools.OpenWebBrowser(new Uri("http://www.youtube.com/watch_videos?video_ids=" + MyPlaylist));
            }
            else if (!string.IsNullOrEmpty(MyYouTube))
            {
                Tools.OpenWebBrowser(new Uri("http://www.youtube.com/watch?v=" + MyYouTube));
            }
        }

        public void Refresh()
        {
            MyText.Refresh();
        }

        private HelpVideoListData Tile
        {
            get
            {
                // The tile is created on first use and holds only this video, so a video on its
                // own is measured and drawn as a one-tile list. Height, Measure and Render share
                // it, so the measured height fits the drawing.
                if (MyTile == null)
                {
                    MyTile = new HelpVideoListData();
                    MyTile.Add(this);
                }
                return MyTile;
            }
        }

        public int Height
        {
            get { return Tile.Height; }
        }

        public int PrintHeight
        {
            get { return Tile.PrintHeight; }
        }

        public void Measure(RenderGraphics Canvas, int Width, float Scale, bool Print)
        {
            Tile.Measure(Canvas, Width, Scale, Print);
        }

        public void Render(RenderGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
            Tile.Render(Canvas, Left, Top, Width, Scale, Over, Pressed, Print, Search);
        }
    }
}
