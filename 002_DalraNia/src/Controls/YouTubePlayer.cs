/*
 * Shows a video from the public video service inside a render control. Open builds an embed
 * address from an id and options. Play creates a hidden web browser child on first use, navigates
 * it and shows it, while Stop hides it and loads a blank black page. Until the browser is visible,
 * OnRender paints a placeholder with the id and a play symbol. A second class runs a bundled
 * encoder executable in a hidden window and waits for it, to recompress MP3 files or convert
 * between MP3 and WAV.
 */
namespace DalraNia.Controls {
  using System;
  using ZalneMex;
  using System.Windows.Forms;
  using System.Drawing;
  using System.Drawing.Imaging;
  using ZalneMex.Render;
  using ZalneMex.Utilities;

  internal class YouTubePlayer : RenderControl {
    BaseWebBrowser MyBrowser;

    string MyScriptId;
    string MyUrl;

    //Current Playing
    string PlayingUrl;

    string MyVideoId;
    public YouTubePlayer() {
    }

    public string ScriptId {
      get {
        return MyScriptId;
      }
      set {
        MyScriptId = value;
      }
    }

    public override void OnRender(RenderEvent e) {
      RenderGraphics g = e.Graphics;
      if (MyBrowser != null && MyBrowser.Visible) {
        base.OnRender(e);
      } else {
        Rectangle r = new Rectangle(0, 0, Width, Height);
        g.FillFlatRectangle(RenderBrush.Black, r);
        // Play symbol size is 64, shrunk to fit 4 pixels inside the control but never below 4,
        // e.g. a 40 by 30 control gives 26.
        int w = 64;
        if (w > r.Width - 4) w = r.Width - 4;
        if (w > r.Height - 4) w = r.Height - 4;
        if (w < 4) w = 4;

        int d = Art.DialogButtonHeight;
        // Arrow is 80% of the button height, capped at a quarter of the inner width.
        int d2 = (int)(d * 0.8);
        int d3 = Art.Gap;

        if (d2 > ((Width - d3 - d3) / 4)) {
          d2 = (Width - d3 - d3) / 4;
        }

        if (!string.IsNullOrEmpty(MyVideoId)) {
          //Get the bottom section stuff
          Rectangle videoRect = new Rectangle(r.Left + d3, r.Top + d3, Width - d3 - d3, Height - d3 - d3 - d);

          Rectangle btResult = new Rectangle(r.Left + d3, r.Bottom - d3 - d, Width - d3 - d3, d);
          RectangleF btArrow = new RectangleF(r.Left + d3 + 2, btResult.Top + (d - d2) / 2, d2, d2);
          Rectangle btLocation = new Rectangle(r.Left + d3 + d2 + 3, btResult.Top + 2, Width - 4 - d2 - d3 - d3, d - 3);

          //Draw the video background
          if (videoRect.Width > 0 && videoRect.Height > 0) {
            if (SoftwareSettings.GetBoolean("ShowVideoPlayer", false) == false) {
              Art.DrawBlankVideo(e.Graphics, videoRect);
            } else {
              e.Graphics.FillFlatRectangle(RenderBrush.Black, videoRect);
            }
          }

          if (btArrow.Width > 0 && btArrow.Height > 0) {
            g.FillPath(RenderBrush.White, ArtSymbols.Get(Symbols.Play, btArrow));

          }
          Art.DrawImageInCentre(e.Graphics, ImageManager.Get("YouTube"), new Rectangle(btResult.Right - btResult.Height + 2, btResult.Top + 2, btResult.Height - 2, btResult.Height - 2));

          if (!string.IsNullOrEmpty(MyVideoId) && btLocation.Width > 0 && btLocation.Height > 0) {
            string t = MyVideoId;
            Art.DrawTextInCenterLeft(g, t, Art.TextHeight, RenderBrush.White, btLocation);
          }
        } else {
          g.FillPath(RenderBrush.White, ArtSymbols.Get(Symbols.Play, new Rectangle(r.Left + (r.Width - w) / 2 + w / 4, r.Top + (r.Height - w) / 2 + w / 4, w / 2, w / 2)));
        }
      }
    }
    public void Play() {
      // PlayingUrl is recorded even when nothing was navigated, so repeated calls with the same
      // address do nothing.
      if (PlayingUrl != MyUrl) {

        if (!string.IsNullOrEmpty(MyUrl) && SoftwareSettings.GetBoolean("ShowVideoPlayer", false) == true && !string.IsNullOrEmpty(MyUrl)) {
          // Created once, hidden, without scrollbars, on a black page, then placed by OnResize.
          if (MyBrowser == null) {
            MyBrowser = new BaseWebBrowser();
            MyBrowser.Visible = false;
            MyBrowser.ScrollBarsEnabled = false;
            MyBrowser.DocumentText = "<html><body style=\"overflow:hidden;background-color:black;\"></body></html>";
            


            Controls.Add(MyBrowser);
            OnResize();
          }
          MyBrowser.Navigate(MyUrl);
          MyBrowser.Visible = true;
        }

        PlayingUrl = MyUrl;
      }
    }
    public void Stop() {
      if (PlayingUrl != null && MyBrowser != null) {
        PlayingUrl = null;
        MyBrowser.Visible = false;
        // Replacing the document unloads the video rather than only hiding it.
        MyBrowser.DocumentText = "<html><body style=\"overflow:hidden;background-color:black;\"></body></html>";
      }
    }
    public void Open(string VideoId, bool Loop, bool AutoPlay, bool ShowControls) {
      MyVideoId = VideoId;
      // An empty id leaves MyUrl null, so Play then shows nothing; Open never starts playback
      // itself.
      MyUrl = null;
      if (!string.IsNullOrEmpty(VideoId)) {
        MyUrl = "http://www.youtube.com/embed/" + VideoId + "?version=3&iv_load_policy=3&rel=0&showinfo=0&showsearch=0&modestbranding=1";
        if (Loop) {
          MyUrl += "&loop=1&playlist=" + VideoId;
        }
        if (AutoPlay) {
          MyUrl += "&autoplay=1";
        }
        if (ShowControls == false) {
          MyUrl += "&controls=0";
        }
      }

    }

    protected override void OnResize() {
      if (MyBrowser != null) {
        // The browser is placed in host coordinates, so this control's origin is converted.
        Point topLeft = PointToHost(new Point());
        MyBrowser.Bounds = new Rectangle(topLeft.X, topLeft.Y, Width, Height);
      }
    }
  }
}

namespace DalraNia.Exporters {
  using System.Diagnostics;
  using System;
  using System.IO;
  using System.Text;
  using ZalneMex;
  using ZalneMex.Render;

  internal class Lame {

    static string MyFilename;
    /// <summary>
    /// Computed once and cached: beside the executable on Windows, or in the bundle's Resources
    /// folder on the Mac.
    /// </summary>
    static string Filename {
      get {
        if (MyFilename == null) {
          if (Tools.IsRunningOnMac) {
            MyFilename = Path.GetDirectoryName(SystemInformation.ExecutablePath).Replace("MonoBundle", "Resources") + Path.DirectorySeparatorChar + "lame";
          } else {
            MyFilename = Path.GetDirectoryName(SystemInformation.ExecutablePath) + Path.DirectorySeparatorChar + "Lame.exe";
          }
        }
        return MyFilename;
      }
    }

    //Wraps a value in quotes so that it is passed as a single argument
    static string Quote(string Value) {
      // Backslashes stay literal unless they precede a quote; before an embedded quote they are
      // doubled plus one to escape it, and trailing ones are doubled before the closing quote.
      // E.g. C:\dir\ becomes "C:\dir\\" and a\"b becomes "a\\\"b"; null counts as empty.
      StringBuilder sb = new StringBuilder("\"");
      int slashes = 0;
      foreach (char c in Value ?? "") {
        if (c == '\\') {
          slashes++;
          continue;
        }
        if (c == '"') {
          sb.Append('\\', slashes * 2 + 1);
          sb.Append('"');
        } else {
          sb.Append('\\', slashes);
          sb.Append(c);
        }
        slashes = 0;
      }
      sb.Append('\\', slashes * 2);
      sb.Append('"');
      return sb.ToString();
    }

    public static void CompressMP3(string MP3, string MP3Compress, string Settings) {
      // Settings loses its first two characters to form the resample value, so it needs at least
      // two; the call blocks until the encoder exits.
      string s = "-V9 -a -q0 --mp3input --resample " + Quote(Settings.Substring(2)) + " -B32 --verbose  " + Quote(MP3) + " " + Quote(MP3Compress);
      ProcessStartInfo ps = new ProcessStartInfo(Filename, s);
      ps.WindowStyle = ProcessWindowStyle.Hidden;
      Process p = new Process();
      p.StartInfo = ps;
      p.Start();
      p.WaitForExit();
    }

    public static void CompressMP3(string MP3, string MP3Compress) {
      // Same as above but with a fixed resample value of 16.
      string s = "-V9 -a -q0 --mp3input --resample 16 -B32 --verbose  " + Quote(MP3) + " " + Quote(MP3Compress);
      ProcessStartInfo ps = new ProcessStartInfo(Filename, s);
      ps.WindowStyle = ProcessWindowStyle.Hidden;
      Process p = new Process();
      p.StartInfo = ps;
      p.Start();
      p.WaitForExit();
    }

    public static void MP3ToWav(string MP3, string Wav) {
      string s = "--decode --mp3input " + Quote(MP3) + " " + Quote(Wav);

      ProcessStartInfo ps = new ProcessStartInfo(Filename, s);
      ps.WindowStyle = ProcessWindowStyle.Hidden;
      Process p = new Process();
      p.StartInfo = ps;
      p.Start();
      p.WaitForExit();
    }

    public static void WavToMp3(string Wav, string MP3) {
      // Only the two paths are passed, so the encoder's defaults apply.
      string s = Quote(Wav) + " " + Quote(MP3);

      ProcessStartInfo ps = new ProcessStartInfo(Filename, s);
      ps.WindowStyle = ProcessWindowStyle.Hidden;
      Process p = new Process();
      p.StartInfo = ps;
      p.Start();
      p.WaitForExit();
    }
  }
}
