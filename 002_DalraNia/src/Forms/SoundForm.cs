/*
 * Previews an audio clip. An AudioPlayer plays the bytes while a MovieControl strip at the bottom
 * offers restart, pause, resume and seeking. The area above shows a centre line, a red playhead
 * and a waveform. SetSound replaces the player and rebuilds the waveform from a temporary MP3
 * converted to WAV. Once the form is shown, a 200 ms timer updates the strip's position and
 * repaints. Closing disposes the timer and the player.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Languages;
using ZalneMex.Utilities;
using DalraNia.Controls;
using DalraNia.Exporters;
using DalraNia.AudioVideo;
using DialogResult=ZalneMex.Render.DialogResult;

namespace DalraNia.Forms {
 class SoundForm : RenderForm {
  byte[] MySound;
  AudioPlayer SP;

  static SoundForm MyForm;
  MovieControl MyControls;
  int ControlsHeight = 28;
  SafeTimer MyTimer;
  List<int> MyWaveData;
  public static SoundForm Create(byte[] NewSound) {
    if (MyForm == null) {
    MyForm = new SoundForm(NewSound);
    MyForm.Disposed+=MyForm_Disposed;
   } else {
    MyForm.SetSound(NewSound);
    MyForm.LoadMax();
   }
   return MyForm;    
  }

  static void MyForm_Disposed(object sender, EventArgs e) {
   MyForm = null;
  }

  public void SetSound(byte[] NewSound) {
   // The old player is unhooked, stopped and disposed before being replaced, so its end event can
   // no longer reset this form's pause state.
   if (SP!=null) {
    SP.OnEnded -= SP_OnEnded;
    SP.Stop();
    SP.Dispose();
   }
   MySound = NewSound;
   SP = new AudioPlayer(NewSound);
   SP.OnEnded += SP_OnEnded;

   // Needs MyControls to exist, which is why the constructor creates it before calling SetSound.
   MyControls.SetPosition(0, (int)Math.Ceiling(SP.Duration));

   // Failures while writing, converting or reading the temporary files are caught and ignored,
   // leaving MyWaveData as it was.
   try {
    string t = ZalneMex.Render.SystemInformation.TempFolder + System.IO.Path.DirectorySeparatorChar;
    string sfile = t + "Temp.mp3";
    string sfilewav = t + "Temp.wav";
    Tools.SaveBytes(sfile, MySound);

    Lame.MP3ToWav(sfile, sfilewav);
    WaveFile MyFile = new WaveFile(sfilewav);

    double x = 0;
    MyWaveData = MyFile.GetDrawData600(ref x);
   } catch {
   }
   GlobalChange.ChangeThreadValue(this, "WaveImage");
  }

  void SP_OnEnded(object Value) {
   IsPaused = true;
   PausedAt = 0;
   MyControls.SetPlaying(false);
  }


  public SoundForm(byte[] NewSound)
    : base(true, false)
  {
   Tools.Track(Tools.PlatformCode+"SoundEditor");

   Icon = ImageManager.GetIconFromImage("Sound");

   this.Text = Lang.Get("Sound");
   MyControls = new MovieControl();
   MyControls.SetScenes(null);
   MyControls.ShowFullscreen=false;
   MyControls.OnSelectFrame += MyControls_OnSelectFrame;
   MyControls.OnRestart += MyControls_OnRestart;
   MyControls.OnPause += MyControls_OnPause;
   MyControls.OnResume  += MyControls_OnResume;
   Controls.Add(MyControls);
   SetSound(NewSound);

   DalreTo.OnLanguageChanged += DalreTo_OnLanguageChanged;
   MinimumSize = new Size(SoftwareSettings.DialogSize.Width, 100);
   SetInnerSize(new Size(SoftwareSettings.DialogSize.Width, 100));
   LoadMax(true);
  }

  void MyControls_OnResume() {
   IsPaused = false;
   SP.Play(PausedAt);
  }

  void MyControls_OnPause() {
   IsPaused = true;
   PausedAt=SP.CurrentPosition;
   SP.Stop();
  }

  void MyControls_OnRestart() {
   IsPaused = false;
   SP.Stop();
   SP.CurrentPosition = 0;
   SP.Play();
   MyControls.SetPlaying(true);
  }

  bool IsPaused = false;
  /// <summary>
  /// Position saved on pause; seeking while paused moves it, so Resume continues from the chosen
  /// point.
  /// </summary>
  double PausedAt = 0;
  void MyControls_OnSelectFrame(double Value) {
   if (IsPaused) {
    PausedAt=Value;
   }
   SP.CurrentPosition = Value;
  }

  protected override void OnShown(EventArgs e) {
   base.OnShown(e);
   if (MyTimer == null) MyTimer = new SafeTimer(OnTick, 200, 200);

   SP.Play();
   MyControls.SetPlaying(true);
  }

  protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
   if (MyTimer!=null) {
    MyTimer.Dispose();
    MyTimer=null;
   }
   if (SP!=null) {
    SP.Dispose();
    SP=null;
   }
   base.OnClosing(e);
  }

  void OnTick(object State) {
   // The timer callback may run off the UI thread, so it is marshalled with Invoke, and any
   // exception from Invoke is swallowed.
   if (InvokeRequired) {
    try {
     Invoke(new VEmpty(TSTick));
    } catch {
    }
   } else {
    TSTick();
   }
  }

  void TSTick() {
   if (Controls.HostControl != null && SP!=null) {
    Controls.HostControl.Rendering = false;
    AddInvalidate();
    MyControls.SetPosition(SP.CurrentPosition, SP.Duration);

    Controls.HostControl.Rendering = true;
   }
  }

  void DalreTo_OnLanguageChanged() {
   Text = Lang.Get("Sound");
  }

  protected override void Dispose(bool disposing) {
   base.Dispose(disposing);
  }

  protected override void OnRender(RenderEvent e) {
   base.OnRender(e);
   e.Graphics.DrawLine(ArtColors.BorderPen, InnerBounds.Left, InnerBounds.Top+(InnerBounds.Height-ControlsHeight)/2,
                       InnerBounds.Right, InnerBounds.Top+(InnerBounds.Height-ControlsHeight)/2);
   if (SP.Duration>0) {
    // Playhead x is the played fraction of the width: 3 s of 12 s in a 400-pixel width gives 100.
    // It is drawn only inside the width and when there is room above the controls.
    int xpos=(int)Math.Round(InnerBounds.Width*(SP.CurrentPosition/SP.Duration));
    if (InnerBounds.Height>ControlsHeight && xpos>=0) {
     if (xpos<InnerBounds.Width) {
      e.Graphics.FillFlatRectangle(IconColors.RedBrush, InnerBounds.Left+xpos-1, InnerBounds.Top, 2, InnerBounds.Height-ControlsHeight);
     }
    }
   }

   if (MyWaveData!=null && MyWaveData.Count>1) {
    int OldY = 100;
    double StepX = (double)InnerBounds.Width/(double)MyWaveData.Count;
    // Samples are treated as lying between 0 and 200, with 100 on the centre line. With 228 pixels
    // of inner height the drawing area is 200 pixels, so StepY is 1 and a sample of 100 lands at y
    // = 100.
    double StepY = (InnerBounds.Height-ControlsHeight)/200.0;
    for (int i=0; i<MyWaveData.Count; i++) {
     int y = MyWaveData[i];
     e.Graphics.DrawLine(ArtColors.TextPen, InnerBounds.Left+(int)Math.Round((i-1)*StepX), InnerBounds.Top+(int)Math.Round(OldY*StepY),
                                            InnerBounds.Left+(int)Math.Round(i*StepX), InnerBounds.Top+(int)Math.Round(y*StepY));
     OldY=y;
    }
   }
  }

  protected override void OnResize(EventArgs e) {
   Rendering = false;
   AddInvalidate();
   // The control strip is pinned to the bottom ControlsHeight pixels of the inner area.
   MyControls.Bounds=new Rectangle(InnerBounds.Left, InnerBounds.Bottom-ControlsHeight, InnerBounds.Width, ControlsHeight);
   base.OnResize(e);
   Rendering = true;
  }
 }
}
