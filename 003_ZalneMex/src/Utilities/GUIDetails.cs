/*
 * Supplies the drawing palette: colors, plus brushes and pens built from them, which are created
 * on first request and then kept for reuse. Numeric indices pick shades along ramps. GetColor runs
 * from BottomColor to MidColor over 0–128 and from MidColor to TopColor over 129–255. The tint,
 * shadow and adjust ramps interpolate all four ARGB channels across 0–255. The ramp end points and
 * most named colors are virtual, so DarkGUIDetails changes the palette by overriding them, which
 * turns the gray ramp around to run from white toward near black.
 */
using ZalneMex.Render;
using System;
using System.Drawing;
using System.Collections.Generic;
namespace ZalneMex.Utilities
{
	public class GUIDetails
	{
		#region " Colors "

		/// <summary>
		/// Each Get…Brush or Get…Pen method fills its own dictionary on a miss, so a given index
		/// returns the same shared object on every later call.
		/// </summary>
		private Dictionary<int, RenderBrush> MyBrushes = new Dictionary<int, RenderBrush>();
		private Dictionary<int, RenderPen> MyPens = new Dictionary<int, RenderPen>();
		private Dictionary<int, RenderBrush> MyTintBrushes = new Dictionary<int, RenderBrush>();
		private Dictionary<int, RenderBrush> MyShadowBrushes = new Dictionary<int, RenderBrush>();
		private Dictionary<int, RenderPen> MyShadowPens = new Dictionary<int, RenderPen>();
		private Dictionary<int, RenderBrush> MyAdjustBrushes = new Dictionary<int, RenderBrush>();
		private Dictionary<int, RenderPen> MyAdjustPens = new Dictionary<int, RenderPen>();

		/// <summary>
		/// Each of these stays null until its property is first read, then holds the object built
		/// at that moment.
		/// </summary>
		private RenderBrush MyInfoTextBrush;
		private RenderBrush MyGrabBrush;
		private RenderBrush MyPressBrush;
		private RenderBrush MyFocusBrush;
		private RenderBrush MyHighlightBrush;
		private RenderBrush MyHighlightTextBrush;
		private RenderBrush MyOverBrush;
		private RenderBrush MyCarotBrush;
		private RenderBrush MyInfoBrush;
		private RenderBrush MyInputBrush;
		private RenderBrush MyInputTextBrush;
		private RenderBrush MyOverTextBrush;

		private RenderPen MyFocusPen;
		private RenderPen MyInputOverEdgePen;
		private RenderPen MyGrabPen2;
		private RenderPen MyGrabPen;
		private RenderPen MyLightGrabPen;
		private RenderPen MyHiddenGrabPen;
		private RenderPen MyBackGrabPen;
		private RenderPen MyLoopPen;
		private RenderPen MyHighlightLoopPen;
		private RenderPen MyNormalPlayPen;
		private RenderPen MyHighlightTransitionPen;
		private RenderPen MyTransitionPen;
		private RenderPen MyHighlightSoundWavePen;
		private RenderPen MySoundWavePen;
		private RenderPen MyInputFocusEdgePen;

		/// <summary>
		/// The grab pens share this width; HiddenGrabPen doubles it to 2.
		/// </summary>
		private float GrabPenWidth = 1f;

		private Color MyMidColor = Color.FromArgb(128, 128, 128);
		/// <summary>
		/// Shadow ramp ends: index 0 gives black at alpha 150, and index 255 gives black at alpha
		/// 20.
		/// </summary>
		private Color MyBottomShadowColor = Color.FromArgb(150, 0, 0, 0);
		private Color MyTopShadowColor = Color.FromArgb(20, 0, 0, 0);
		/// <summary>
		/// Adjust ramp ends: both have alpha 100, running from black at index 0 to white at index
		/// 255.
		/// </summary>
		private Color MyBottomAdjustColor = Color.FromArgb(100, 0, 0, 0);
		private Color MyTopAdjustColor = Color.FromArgb(100, 255, 255, 255);
		private Color MyHighlight = IconColors.DarkBlue;
		private Color MyLightFocus = IconColors.Blue;
		private Color MyLightOver = IconColors.LightBlue;
		private Color MyPress = IconColors.Red;
		private Color MyCarot = IconColors.Red;
		private Color MyInput = RenderColors.White;
		private Color MyInputText = RenderColors.Black;
		private Color MyOverText = RenderColors.White;
		private Color MyHighlightText = RenderColors.White;
		/// <summary>
		/// The color that Art.Adjust returns, at alpha 235.
		/// </summary>
		private Color MyInfo = Color.FromArgb(235, Art.Adjust(IconColors.LightYellow, 80));
		private Color MyBorder = Color.FromArgb(140, 140, 140);
		/// <summary>
		/// Returns the amount unchanged here. DarkGUIDetails negates it because its gray ramp
		/// darkens as the index rises, while this one lightens.
		/// </summary>
		public virtual int Lighten(int Amount)
		{
			return Amount;
		}
		public virtual Color Border {
			get { return MyBorder; }
		}
		public virtual Color Focus {
			get { return MyLightFocus; }
		}
		public virtual Color Over {
			get { return MyLightOver; }
		}
		/// <summary>
		/// Built from MyPress on first read and reused afterwards; the lazy properties below follow
		/// the same null check.
		/// </summary>
		public virtual RenderBrush PressBrush {
			get {
				if (MyPressBrush == null) {
					MyPressBrush = new RenderBrush(MyPress);
				}
				return MyPressBrush;
			}
		}
		/// <summary>
		/// Uses the top of the gray ramp, while GetBrush(0) below uses the bottom, which is
		/// BottomColor.
		/// </summary>
		public virtual RenderBrush PanelActiveTextBrush {
			get { return GetBrush(255); }
		}
		public virtual RenderBrush PanelInactiveTextBrush {
			get { return GetBrush(0); }
		}
		public RenderPen BorderPen {
			// Reads from ArtColors.CurrentGUI rather than from this instance, so the pen follows
			// whichever palette is current there.
			get { return ArtColors.CurrentGUI.GetPen(180); }
		}
		public RenderPen LoopPen {
			get {
				if (MyLoopPen == null) {
					// Width 2, dotted, in shade 20, which lies near BottomColor.
					MyLoopPen = new RenderPen(GetColor(20), 2);
					MyLoopPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
				}
				return MyLoopPen;
			}
		}
		public RenderPen InputFocusEdgePen {
			get {
				if (MyInputFocusEdgePen == null) {
					// Focus is virtual, so the dark palette's override is used when this pen is
					// built.
					MyInputFocusEdgePen = new RenderPen(Focus, 2);
				}
				return MyInputFocusEdgePen;
			}
		}
		public RenderPen InputOverEdgePen {
			get {
				if (MyInputOverEdgePen == null) {
					MyInputOverEdgePen = new RenderPen(Over, 2);
				}
				return MyInputOverEdgePen;
			}
		}
		public RenderPen HighlightLoopPen {
			get {
				if (MyHighlightLoopPen == null) {
					MyHighlightLoopPen = new RenderPen(Highlight, 2);
					MyHighlightLoopPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
				}
				return MyHighlightLoopPen;
			}
		}
		public RenderPen TransitionPen {
			get {
				if (MyTransitionPen == null) {
					// Index 0 gives exactly BottomColor: black-based in this palette, white in the
					// dark one.
					MyTransitionPen = new RenderPen(GetColor(0), 3);
				}
				return MyTransitionPen;
			}
		}
		public RenderPen HighlightTransitionPen {
			get {
				if (MyHighlightTransitionPen == null) {
					MyHighlightTransitionPen = new RenderPen(Highlight, 3);
				}
				return MyHighlightTransitionPen;
			}
		}
		public RenderPen SoundWavePen {
			get {
				if (MySoundWavePen == null) {
					MySoundWavePen = new RenderPen(GetColor(0), 1);
				}
				return MySoundWavePen;
			}
		}
		public RenderPen HighlightSoundWavePen {
			get {
				if (MyHighlightSoundWavePen == null) {
					MyHighlightSoundWavePen = new RenderPen(Highlight, 1);
				}
				return MyHighlightSoundWavePen;
			}
		}
		public RenderPen NormalPlayPen {
			get {
				if (MyNormalPlayPen == null) {
					MyNormalPlayPen = new RenderPen(GetColor(60), 2);
					MyNormalPlayPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
				}
				return MyNormalPlayPen;
			}
		}
		public RenderPen GrabPen {
			get {
				if (MyGrabPen == null) {
					MyGrabPen = new RenderPen(GrabColor, GrabPenWidth);
					MyGrabPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				}
				return MyGrabPen;
			}
		}
		public RenderPen GrabPen2 {
			get {
				if (MyGrabPen2 == null) {
					// Uses a fixed red rather than GrabColor, so overriding GrabColor leaves this
					// pen unchanged.
					MyGrabPen2 = new RenderPen(IconColors.Red, GrabPenWidth);
					MyGrabPen2.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				}
				return MyGrabPen2;
			}
		}
		public RenderPen LightGrabPen {
			get {
				if (MyLightGrabPen == null) {
					// GrabColor at alpha 50, a faint form of GrabPen.
					MyLightGrabPen = new RenderPen(Color.FromArgb(50, GrabColor), GrabPenWidth);
					MyLightGrabPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				}
				return MyLightGrabPen;
			}
		}
		public RenderPen HiddenGrabPen {
			get {
				if (MyHiddenGrabPen == null) {
					// Twice GrabPenWidth, and dotted instead of dashed.
					MyHiddenGrabPen = new RenderPen(IconColors.Yellow, GrabPenWidth * 2);
					MyHiddenGrabPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
				}
				return MyHiddenGrabPen;
			}
		}
		public RenderPen BackGrabPen {
			get {
				if (MyBackGrabPen == null) {
					MyBackGrabPen = new RenderPen(RenderColors.White, GrabPenWidth);
				}
				return MyBackGrabPen;
			}
		}
		/// <summary>
		/// Virtual. GrabPen, LightGrabPen and GrabBrush read it when each is first built.
		/// </summary>
		public virtual Color GrabColor {
			get { return IconColors.Blue; }
		}
		public RenderBrush GrabBrush {
			get {
				if (MyGrabBrush == null) {
					MyGrabBrush = new RenderBrush(GrabColor);
				}
				return MyGrabBrush;
			}
		}
		public virtual Color OverText {
			get { return MyOverText; }
		}
		public RenderBrush OverTextBrush {
			get {
				if (MyOverTextBrush == null) {
					MyOverTextBrush = new RenderBrush(OverText);
				}
				return MyOverTextBrush;
			}
		}
		public virtual Color HighlightText {
			get { return MyHighlightText; }
		}
		public RenderBrush HighlightTextBrush {
			get {
				if (MyHighlightTextBrush == null) {
					MyHighlightTextBrush = new RenderBrush(HighlightText);
				}
				return MyHighlightTextBrush;
			}
		}
		public virtual Color Highlight {
			get { return MyHighlight; }
		}
		public RenderBrush HighlightBrush {
			get {
				if (MyHighlightBrush == null) {
					MyHighlightBrush = new RenderBrush(Highlight);
				}
				return MyHighlightBrush;
			}
		}
		public virtual Color InputText {
			get { return MyInputText; }
		}
		public RenderBrush InputTextBrush {
			get {
				if (MyInputTextBrush == null) {
					MyInputTextBrush = new RenderBrush(InputText);
				}
				return MyInputTextBrush;
			}
		}
		public virtual Color Input {
			get { return MyInput; }
		}
		public RenderBrush InputBrush {
			get {
				if (MyInputBrush == null) {
					MyInputBrush = new RenderBrush(Input);
				}
				return MyInputBrush;
			}
		}
		public virtual Color Info {
			get { return MyInfo; }
		}
		public RenderBrush InfoBrush {
			get {
				if (MyInfoBrush == null) {
					MyInfoBrush = new RenderBrush(Info);
				}
				return MyInfoBrush;
			}
		}
		public virtual Color InfoText {
			get { return RenderColors.Black; }
		}
		public RenderBrush InfoTextBrush {
			get {
				if (MyInfoTextBrush == null) {
					MyInfoTextBrush = new RenderBrush(InfoText);
				}
				return MyInfoTextBrush;
			}
		}
		public virtual Color Carot {
			get { return MyCarot; }
		}
		public RenderBrush CarotBrush {
			get {
				if (MyCarotBrush == null) {
					MyCarotBrush = new RenderBrush(Carot);
				}
				return MyCarotBrush;
			}
		}
		public RenderBrush FocusBrush {
			get {
				if (MyFocusBrush == null) {
					MyFocusBrush = new RenderBrush(Focus);
				}
				return MyFocusBrush;
			}
		}
		public RenderPen FocusPen {
			get {
				if (MyFocusPen == null) {
					MyFocusPen = new RenderPen(Focus);
				}
				return MyFocusPen;
			}
		}
		public RenderBrush OverBrush {
			get {
				if (MyOverBrush == null) {
					MyOverBrush = new RenderBrush(Over);
				}
				return MyOverBrush;
			}
		}
		public virtual Color BottomColor {
			get { return RenderColors.Black; }
		}
		public virtual Color TopColor {
			get { return RenderColors.White; }
		}
		public virtual Color BottomTintColor {
			get { return RenderColors.Transparent; }
		}
		public virtual Color TopTintColor {
			get { return RenderColors.White; }
		}
		public virtual Color BottomShadowColor {
			get { return MyBottomShadowColor; }
		}
		public virtual Color TopShadowColor {
			get { return MyTopShadowColor; }
		}
		public virtual Color BottomAdjustColor {
			get { return MyBottomAdjustColor; }
		}
		public virtual Color TopAdjustColor {
			get { return MyTopAdjustColor; }
		}
		public virtual Color MidColor {
			get { return MyMidColor; }
		}
		/// <summary>
		/// Splits the gray ramp in two halves so that index 128 lands exactly on MidColor, and the
		/// result is always opaque. With the base colors, index 64 gives D = 0.5 and red 0 + 128 ×
		/// 0.5 = 64. Index 200 takes the upper branch, with D = 72 / 127 and red 128 + 127 × 72 /
		/// 127 = 200. An index outside 0–255 pushes D past the ends and can put a channel outside
		/// 0–255, which makes Color.FromArgb throw ArgumentException.
		/// </summary>
		public Color GetColor(int Index)
		{
			float D = 0;
			if (Index <= 128) {
				D = Index / 128f;
				Color C = BottomColor;
				return Color.FromArgb(C.R + Tools.RoundDouble((MidColor.R - BottomColor.R) * D), BottomColor.G + Tools.RoundDouble((MidColor.G - BottomColor.G) * D), BottomColor.B + Tools.RoundDouble((MidColor.B - BottomColor.B) * D));
			} else {
				// Divides by 127 because the upper half spans 128 to 255; at 255, D is 1 and the
				// result equals TopColor.
				D = (Index - 128) / 127f;
				Color C = MidColor;
				return Color.FromArgb(C.R + Tools.RoundDouble((TopColor.R - MidColor.R) * D), MidColor.G + Tools.RoundDouble((TopColor.G - MidColor.G) * D), MidColor.B + Tools.RoundDouble((TopColor.B - MidColor.B) * D));
			}
		}
		/// <summary>
		/// On a miss, builds a brush from GetColor and stores it. An index whose color throws is
		/// never cached.
		/// </summary>
		public RenderBrush GetBrush(int Index)
		{
			if (MyBrushes.ContainsKey(Index)) {
				return MyBrushes[Index];
			} else {
				RenderBrush NewB = new RenderBrush(GetColor(Index));
				MyBrushes.Add(Index, NewB);
				return NewB;
			}
		}
		public RenderPen GetPen(int Index)
		{
			if (MyPens.ContainsKey(Index)) {
				return MyPens[Index];
			} else {
				RenderPen NewP = new RenderPen(GetColor(Index));
				MyPens.Add(Index, NewP);
				return NewP;
			}
		}
		/// <summary>
		/// Interpolates alpha as well as RGB with D = Index / 255, so 0 gives BottomTintColor and
		/// 255 gives TopTintColor.
		/// </summary>
		public Color GetTintColor(int Index)
		{
			float D = Index / 255f;
			Color C = BottomTintColor;
			return Color.FromArgb(C.A + Tools.RoundDouble((TopTintColor.A - BottomTintColor.A) * D), BottomTintColor.R + Tools.RoundDouble((TopTintColor.R - BottomTintColor.R) * D), BottomTintColor.G + Tools.RoundDouble((TopTintColor.G - BottomTintColor.G) * D), BottomTintColor.B + Tools.RoundDouble((TopTintColor.B - BottomTintColor.B) * D));
		}
		public RenderBrush GetTintBrush(int Index)
		{
			if (MyTintBrushes.ContainsKey(Index)) {
				return MyTintBrushes[Index];
			} else {
				RenderBrush NewB = new RenderBrush(GetTintColor(Index));
				MyTintBrushes.Add(Index, NewB);
				return NewB;
			}
		}
		public Color GetShadowColor(int Index)
		{
			// With the base shadow colors, index 255 gives alpha 150 + (20 − 150) × 1 = 20, and
			// every RGB channel stays 0.
			float D = Index / 255f;
			Color C = BottomShadowColor;
			return Color.FromArgb(C.A + Tools.RoundDouble((TopShadowColor.A - BottomShadowColor.A) * D), BottomShadowColor.R + Tools.RoundDouble((TopShadowColor.R - BottomShadowColor.R) * D), BottomShadowColor.G + Tools.RoundDouble((TopShadowColor.G - BottomShadowColor.G) * D), BottomShadowColor.B + Tools.RoundDouble((TopShadowColor.B - BottomShadowColor.B) * D));
		}
		public RenderBrush GetShadowBrush(int Index)
		{
			if (MyShadowBrushes.ContainsKey(Index)) {
				return MyShadowBrushes[Index];
			} else {
				RenderBrush NewB = new RenderBrush(GetShadowColor(Index));
				MyShadowBrushes.Add(Index, NewB);
				return NewB;
			}
		}
		public RenderPen GetShadowPen(int Index)
		{
			if (MyShadowPens.ContainsKey(Index)) {
				return MyShadowPens[Index];
			} else {
				RenderPen NewP = new RenderPen(GetShadowColor(Index));
				MyShadowPens.Add(Index, NewP);
				return NewP;
			}
		}
		public Color GetAdjustColor(int Index)
		{
			// Uses the same 0–255 interpolation. With the base colors, index 128 gives alpha 100
			// and each RGB channel near 128.
			float D = Index / 255f;
			Color C = BottomAdjustColor;
			return Color.FromArgb(C.A + Tools.RoundDouble((TopAdjustColor.A - BottomAdjustColor.A) * D), BottomAdjustColor.R + Tools.RoundDouble((TopAdjustColor.R - BottomAdjustColor.R) * D), BottomAdjustColor.G + Tools.RoundDouble((TopAdjustColor.G - BottomAdjustColor.G) * D), BottomAdjustColor.B + Tools.RoundDouble((TopAdjustColor.B - BottomAdjustColor.B) * D));
		}
		public RenderBrush GetAdjustBrush(int Index)
		{
			if (MyAdjustBrushes.ContainsKey(Index)) {
				return MyAdjustBrushes[Index];
			} else {
				RenderBrush NewB = new RenderBrush(GetAdjustColor(Index));
				MyAdjustBrushes.Add(Index, NewB);
				return NewB;
			}
		}
		/// <summary>
		/// Shares one pen per index across callers, kept apart from the adjust brushes' cache.
		/// </summary>
		public RenderPen GetAdjustPen(int Index)
		{
			if (MyAdjustPens.ContainsKey(Index)) {
				return MyAdjustPens[Index];
			} else {
				RenderPen NewP = new RenderPen(GetAdjustColor(Index));
				MyAdjustPens.Add(Index, NewP);
				return NewP;
			}
		}
		#endregion
	}

	/// <summary>
	/// Overrides the virtual colors so the gray ramp runs from white at index 0 through (200, 200,
	/// 200) at 128 to (20, 20, 0) at 255, and swaps the adjust ramp ends. Its private fields are
	/// separate from the base class's fields of the same names; they take effect only through the
	/// overriding properties.
	/// </summary>
	internal class DarkGUIDetails : GUIDetails
	{
		private Color MyMidColor = Color.FromArgb(200, 200, 200);
		private Color MyBottomColor = Color.FromArgb(20, 20, 0);
		private Color MyHighlight = IconColors.DarkBlue;
		private Color MyDarkFocus = IconColors.Blue;
		private Color MyDarkOver = IconColors.LightBlue;
		/// <summary>
		/// Static, so every dark palette shares one info color at alpha 230.
		/// </summary>
		private static Color MyDarkInfo = Color.FromArgb(230, Art.Adjust(IconColors.Red, -120));
		public override int Lighten(int Amount)
		{
			return -Amount;
		}
		public override Color Border {
			get { return RenderColors.Black; }
		}
		public override RenderBrush PanelActiveTextBrush {
			// Returns a fixed white brush instead of GetBrush(255), which in this palette would be
			// (20, 20, 0).
			get { return RenderBrush.White; }
		}
		/// <summary>
		/// InputBrush picks this up when first built, replacing the base input fill.
		/// </summary>
		public override Color Input {
			get { return Color.FromArgb(245, 245, 245); }
		}
		public override Color OverText {
			get { return RenderColors.White; }
		}
		public override Color Info {
			get { return MyDarkInfo; }
		}
		public override Color Highlight {
			get { return MyHighlight; }
		}
		public override Color Focus {
			get { return MyDarkFocus; }
		}
		public override Color Over {
			get { return MyDarkOver; }
		}
		/// <summary>
		/// Bottom and top are reversed relative to the base palette, so GetColor(0) yields this
		/// color and GetColor(255) yields (20, 20, 0).
		/// </summary>
		public override Color BottomColor {
			get { return RenderColors.White; }
		}
		public override Color TopColor {
			get { return MyBottomColor; }
		}
		public override Color MidColor {
			get { return MyMidColor; }
		}
		/// <summary>
		/// The tint ramp ends at the gray MidColor; BottomTintColor keeps the base value.
		/// </summary>
		public override Color TopTintColor {
			get { return MyMidColor; }
		}
		/// <summary>
		/// The reverse of the base adjust ramp: white at alpha 100 at index 0, and black at alpha
		/// 100 at index 255.
		/// </summary>
		public override Color BottomAdjustColor {
			get { return Color.FromArgb(100, 255, 255, 255); }
		}
		public override Color TopAdjustColor {
			get { return Color.FromArgb(100, 0, 0, 0); }
		}
		public override Color BottomShadowColor {
			get { return RenderColors.Black; }
		}
	}
}
