using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Media;
using System.Xml;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Help
{
    /// <summary>
    /// A play button for one embedded WAV sound. As with
    /// HelpImageData, the resource name is the resource folder and the node's inner text joined by
    /// a dot.
    /// </summary>
    class HelpSoundData : IHelpPageItem
    {
        private string MySound;
        private string MySoundFolder;
        private int MyHeight;
        private int MyPrintHeight;

        private Version MyVersion = new Version(1, 0);
        private Version MyMaxVersion = new Version(int.MaxValue, 0);

        public HelpSoundData(RenderForm NewParent, XmlNode N, string NewSounds)
        {
            if (N.Attributes["maxversion"] != null)
            {
                MyMaxVersion = new Version(N.Attributes["maxversion"].Value);
            }
            if (N.Attributes["version"] != null)
            {
                MyVersion = new Version(N.Attributes["version"].Value);
            }
            // The folder and name are kept apart and joined into the resource name on click.
            MySoundFolder = NewSounds;
            MySound = N.InnerText;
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
            // There is no text, so there is nothing to search and Contains is always false.
            get { return null; }
        }

        public ClickableTypes Clickable
        {
            get { return ClickableTypes.Button; }
        }

        public void GetSearchWords(Dictionary<string, int> NewWords)
        {
        }

        public bool Contains(List<string> Words)
        {
            return false;
        }

        /// <summary>
        /// Plays the sound from the start; a missing resource plays nothing.
        /// </summary>
        public void Click(RenderControl Parent, Point P)
        {
            MemoryStream Sound = HelpImageManager.GetSound(MySoundFolder + "." + MySound);
            if (Sound != null)
            {
                // The stream is rewound so the WAV is read from its header, whatever an earlier
                // read left the position at.
                Sound.Position = 0;
                // Play returns at once; the sound plays on another thread.
                new SoundPlayer(Sound).Play();
            }
        }

        public void Refresh()
        {
        }

        public int Height
        {
            get { return MyHeight; }
        }

        public int PrintHeight
        {
            get { return MyPrintHeight; }
        }

        public void Measure(RenderGraphics Canvas, int Width, float Scale, bool Print)
        {
            if (Print)
            {
                // The height is fixed: the 32-unit button plus 10, i.e. 42 at Scale 1. Width plays
                // no part.
                MyPrintHeight = (int)(32 * Scale) + 10;
            }
            else
            {
                MyHeight = (int)(32 * Scale) + 10;
            }
        }

        public void Render(RenderGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
            int Size = (int)(32 * Scale);
            Rectangle Button = new Rectangle(Left, Top, Size, Size);
            // Hover or press shows the highlight colour.
            Canvas.FillEllipse(Over || Pressed ? ArtColors.HighlightBrush : ArtColors.ControlDarkBrush, Button);
            // The play symbol fills the middle half of the button: at Size 32 it is a 16-unit
            // square offset by 8.
            Canvas.FillPath(RenderBrush.White, ArtSymbols.Get(Symbols.Play, new RectangleF(Left + Size / 4, Top + Size / 4, Size / 2, Size / 2)));
            // The sound name sits 10 units right of the button and is centred on its height.
            Art.DrawTextInCenterLeft(Canvas, MySound, Scale * 16, Over || Pressed ? RenderBrush.White : ArtColors.InputTextBrush, new Rectangle(Left + Size + 10, Top, Width - Size - 10, Size));
        }
    }
}
