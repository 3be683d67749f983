/*
 * Central static theme store. It keeps a light and a dark GUIDetails instance and points
 * CurrentGUI at one of them according to Interface. Every color, brush and pen property reads
 * through CurrentGUI each time it is accessed, so a theme switch shows up at the next read. Load
 * restores the interface and toolbar-icon settings. The Get… helpers map hover, press, focus and
 * disabled flags to brushes, pens or colors, checking Disabled first, then Press, then focus or
 * hover.
 */
using System;
using System.Drawing;
using ZalneMex.Utilities;
using ZalneMex.Render;

namespace ZalneMex.Utilities {
	public class ArtColors {
		/// <summary>
		/// Used until Load replaces it from settings; ToolbarIcons is the public way to change it.
		/// </summary>
		static ToolbarIcons MyToolbarIcons = ToolbarIcons.IconsBigText;
		public static ToolbarIcons ToolbarIcons {
			get { return MyToolbarIcons;}
			set {
				// Assigning the current value does nothing, so handlers and the interface resize
				// run only on a real change.
				if ( MyToolbarIcons != value ) {
					MyToolbarIcons = value;
					if ( OnToolbarIconsChanged != null ) {
						OnToolbarIconsChanged();
					}
					// Runs after the change event, so subscribers have already reacted to the new
					// icon mode before the interface is resized.
					Art.ResizeInterface();
				}
			}
		}
		/// <summary>
		/// The interface setting defaults to "Dark" and goes through SetInterfaceFromName, so a
		/// change from the initial Light state swaps CurrentGUI and raises OnInterfaceChanged. The
		/// toolbar setting is written straight to the backing field. That skips
		/// OnToolbarIconsChanged and Art.ResizeInterface, and an unparsable value keeps the current
		/// mode.
		/// </summary>
		public static void Load() {
			string Interface = SoftwareSettings.GetString( "Interface", "Dark" );
			SetInterfaceFromName( Interface );
			string Icons = SoftwareSettings.GetString( "ToolbarIcons", "IconsBigText" );
			try {
				// Parsing ignores case, so "iconsbigtext" matches IconsBigText.
				MyToolbarIcons = (ToolbarIcons)Enum.Parse( typeof(ToolbarIcons), Icons, true );
			}
			catch {}
		}
		public static event VEmpty OnToolbarIconsChanged;
		public static event VEmpty OnInterfaceChanged;
		public static RenderPen GrabBackPen {
			get { return CurrentGUI.BackGrabPen; }
		}
		static GUIDetails MyLightGUI = new GUIDetails();
		static GUIDetails MyDarkGUI = new DarkGUIDetails();
		/// <summary>
		/// Public field, so assigning it directly swaps colors without updating Interface or
		/// raising OnInterfaceChanged. Static initializers run in textual order, and MyLightGUI is
		/// declared above this line, so CurrentGUI starts non-null and matches MyInterface's
		/// initial Light.
		/// </summary>
		public static GUIDetails CurrentGUI = MyLightGUI;
		/// <summary>
		/// Case-insensitive; any parse failure, including a null or unknown name, falls back to
		/// Light instead of throwing.
		/// </summary>
		public static void SetInterfaceFromName( string NewInterface ) {
			try {
				Interface = (Interfaces)Enum.Parse( typeof(Interfaces), NewInterface, true );
			}
			catch {
				Interface = Interfaces.Light;
			}
		}
		static Interfaces MyInterface = Interfaces.Light;
		public static Interfaces Interface {
			get { return MyInterface; }
			set {
				if ( MyInterface != value ) {
					MyInterface = value;
					// Only Light and Dark swap CurrentGUI. Any other Interfaces value would update
					// MyInterface and raise the event but leave the old GUIDetails in use.
					switch ( value ) {
					case Interfaces.Light:
						CurrentGUI = MyLightGUI;
						break;
					case Interfaces.Dark:
						CurrentGUI = MyDarkGUI;
						break;
					}
					if ( OnInterfaceChanged != null ) {
						OnInterfaceChanged();
					}
				}
			}
		}
		public static Color Focus {
			get { return CurrentGUI.Focus; }
		}
		public static Color Over {
			get { return CurrentGUI.Over; }
		}
		public static Color Highlight {
			get { return CurrentGUI.Highlight; }
		}
		public static RenderBrush GrabBrush {
			get { return CurrentGUI.GrabBrush; }
		}
		public static RenderBrush HighlightBrush {
			get { return CurrentGUI.HighlightBrush; }
		}
		public static RenderBrush HighlightTextBrush {
			get { return CurrentGUI.HighlightTextBrush; }
		}
		public static Color HighlightText {
			get { return CurrentGUI.HighlightText; }
		}
		public static RenderBrush FocusBrush {
			get { return CurrentGUI.FocusBrush; }
		}
		public static RenderPen FocusPen {
			get { return CurrentGUI.FocusPen; }
		}
		public static RenderBrush OverBrush {
			get { return CurrentGUI.OverBrush; }
		}
		public static RenderPen GrabPen {
			get { return CurrentGUI.GrabPen; }
		}
		public static RenderPen GrabPen2 {
			get { return CurrentGUI.GrabPen2; }
		}
		public static RenderPen GrabLightPen {
			get { return CurrentGUI.LightGrabPen; }
		}
		public static RenderPen GrabHiddenPen {
			get { return CurrentGUI.HiddenGrabPen; }
		}
		/// <summary>
		/// Precedence is Disabled, then Press, then Over, so a pressed hovered item gets
		/// PressTextBrush and a disabled one always gets the dimmed brush.
		/// </summary>
		public static RenderBrush GetTextBrush( bool Over, bool Press, bool Disabled ) {
			if ( Disabled ) {
				return DisabledTextBrush;
			}
			if ( Press ) {
				return PressTextBrush;
			}
			if ( Over ) {
				return OverTextBrush;
			}
			return TextBrush;
		}
		/// <summary>
		/// Focus maps to OverTextBrush. Hover alone falls back to the plain TextBrush, the same as
		/// the idle case.
		/// </summary>
		public static RenderBrush GetControlTextBrush( bool Over, bool Focus, bool Press, bool Disabled ) {
			if ( Disabled ) {
				return DisabledTextBrush;
			}
			if ( Press ) {
				return PressTextBrush;
			}
			if ( Focus ) {
				return OverTextBrush;
			}
			if ( Over ) {
				return TextBrush;
			}
			return TextBrush;
		}
		/// <summary>
		/// Only the idle case differs from GetTextBrush: it returns CurrentGUI's level-50 brush in
		/// place of TextBrush.
		/// </summary>
		public static RenderBrush GetShortcutTextBrush( bool Over, bool Press, bool Disabled ) {
			if ( Disabled ) {
				return DisabledTextBrush;
			}
			if ( Press ) {
				return PressTextBrush;
			}
			if ( Over ) {
				return OverTextBrush;
			}
			return CurrentGUI.GetBrush( 50 );
		}
		/// <summary>
		/// Only the idle case differs: it returns InputTextBrush, so help text matches input-field
		/// text until hovered or pressed.
		/// </summary>
		public static RenderBrush GetHelpTextBrush( bool Over, bool Press, bool Disabled ) {
			if ( Disabled ) {
				return DisabledTextBrush;
			}
			if ( Press ) {
				return PressTextBrush;
			}
			if ( Over ) {
				return OverTextBrush;
			}
			return InputTextBrush;
		}
		/// <summary>
		/// Color counterpart of GetTextBrush with the same precedence.
		/// </summary>
		public static Color GetText( bool Over, bool Press, bool Disabled ) {
			if ( Disabled ) {
				return DisabledText;
			}
			if ( Press ) {
				return PressText;
			}
			if ( Over ) {
				return OverText;
			}
			return Text;
		}
		/// <summary>
		/// A zero or negative width or height gets a new black brush. Any state not listed here,
		/// for example ControlFocus or ControlOver, returns null, so callers must check for it.
		/// </summary>
		public static RenderBrush GetButtonFaceBrush( Rectangle Box, PushButtonState State ) {
			if ( Box.Width <= 0 || Box.Height <= 0 ) return new RenderBrush( RenderColors.Black );
			
			switch ( State ) {
				case PushButtonState.Normal:
					return ButtonFaceBrush;
				case PushButtonState.Focus:
					return FocusBrush;
				case PushButtonState.Over:
					return OverBrush;
				case PushButtonState.Pressed:
					return PressBrush;
			}
			return null;
		}
		/// <summary>
		/// Like GetButtonFaceBrush, but it also covers ControlFocus (same as Focus) and ControlOver
		/// (ButtonFaceOverBrush).
		/// </summary>
		public static RenderBrush GetButtonFace( Rectangle Box, PushButtonState State ) {
			if ( Box.Width <= 0 || Box.Height <= 0 ) return new RenderBrush( RenderColors.Black );
			
			switch ( State ) {
				case PushButtonState.Normal:
					return ButtonFaceBrush;
				case PushButtonState.Focus:
					return FocusBrush;
				case PushButtonState.ControlFocus:
					return FocusBrush;
				case PushButtonState.Over:
					return OverBrush;
				case PushButtonState.ControlOver:
					return ButtonFaceOverBrush;
				case PushButtonState.Pressed:
					return PressBrush;
			}
			return null;
		}
		/// <summary>
		/// Builds a new pen on each call by passing the state's fill color to Art.Adjust: 10 for
		/// Normal, 30 for the others. ControlFocus and Focus share a case.
		/// </summary>
		public static RenderPen GetButtonEdge( Rectangle Box, PushButtonState State ) {
			if ( Box.Width <= 0 || Box.Height <= 0 ) return new RenderPen( RenderColors.Black );
			
			switch ( State ) {
				case PushButtonState.Normal:
					return new RenderPen( Art.Adjust( ButtonFace, 10 ) );
				case PushButtonState.ControlFocus:
				case PushButtonState.Focus:
					return new RenderPen( Art.Adjust( Focus, 30 ) );
				case PushButtonState.Over:
					return new RenderPen( Art.Adjust( Over, 30 ) );
				case PushButtonState.ControlOver:
					return new RenderPen( Art.Adjust( ButtonFaceOver, 30 ) );
				case PushButtonState.Pressed:
					return new RenderPen( Art.Adjust( Highlight, 30 ) );
			}
			return null;
		}
		public static RenderBrush DialogMenuBrush {
			// Unlike the GetBrush-based properties below, this uses GetAdjustBrush at 255.
			get { return CurrentGUI.GetAdjustBrush( 255 ); }
		}
		public static RenderPen BorderPen {
			get { return CurrentGUI.BorderPen; }
		}
		public static RenderBrush ControlBrush {
			get { return CurrentGUI.GetBrush( 230 ); }
		}
		public static Color ButtonFace {
			get { return CurrentGUI.GetColor( 210 ); }
		}
		public static RenderBrush ButtonFaceBrush {
			get { return CurrentGUI.GetBrush( 210 ); }
		}
		public static Color ButtonFaceOver {
			get { return CurrentGUI.GetColor( 180 ); }
		}
		public static RenderBrush ButtonFaceOverBrush {
			get { return CurrentGUI.GetBrush( 180 ); }
		}
		public static RenderBrush ControlDarkBrush {
			get { return CurrentGUI.GetBrush( 160 ); }
		}
		public static Color ControlDark {
			get { return CurrentGUI.GetColor( 160 ); }
		}
		public static Color Window {
			get { return CurrentGUI.GetColor( 250 ); }
		}
		public static RenderBrush WindowBrush {
			get { return CurrentGUI.GetBrush( 250 ); }
		}
		public static RenderBrush InfoBrush {
			get { return CurrentGUI.InfoBrush; }
		}
		public static Color AppWorkspace {
			// Level 128 plus the theme's own Lighten(-40) result, so the final shade depends on
			// which GUIDetails is current.
			get { return CurrentGUI.GetColor( 128 + CurrentGUI.Lighten( -40 ) ); }
		}
		public static RenderBrush AppWorkspaceBrush {
			get { return CurrentGUI.GetBrush( 128 + CurrentGUI.Lighten( -40 ) ); }
		}
		public static Color ControlLight {
			get { return CurrentGUI.GetColor( 245 ); }
		}
		public static RenderBrush ControlLightBrush {
			get { return CurrentGUI.GetBrush( 245 ); }
		}
		public static Color ControlLightLight {
			get { return CurrentGUI.GetColor( 255 ); }
		}
		public static RenderBrush ControlLightLightBrush {
			get { return CurrentGUI.GetBrush( 255 ); }
		}
		public static RenderPen ControlLightPen {
			get { return CurrentGUI.GetPen( 245 ); }
		}
		public static RenderPen ControlDarkPen {
			get { return CurrentGUI.GetPen( 160 ); }
		}
		public static Color Control {
			get { return CurrentGUI.GetColor( 220 ); }
		}
		public static Color ScrollBack {
			get { return CurrentGUI.GetColor( 210 ); }
		}
		public static RenderBrush ScrollBackBrush {
			get { return CurrentGUI.GetBrush( 190 ); }
		}
		public static RenderBrush TextBrush {
			get { return CurrentGUI.GetBrush( 0 ); }
		}
		public static RenderPen TextPen {
			get { return CurrentGUI.GetPen( 0 ); }
		}
		/// <summary>
		/// PressBrush and the other directly forwarded members return whatever instance CurrentGUI
		/// holds, not a new object per call.
		/// </summary>
		public static RenderBrush PressBrush {
			get { return CurrentGUI.PressBrush; }
		}
		public static RenderBrush CarotBrush {
			get { return CurrentGUI.CarotBrush; }
		}
		public static Color Text {
			get { return CurrentGUI.GetColor( 0 ); }
		}
		public static RenderBrush OverTextBrush {
			get { return CurrentGUI.OverTextBrush; }
		}
		public static Color Input {
			get { return CurrentGUI.Input; }
		}
		public static RenderBrush InputBrush {
			get { return CurrentGUI.InputBrush; }
		}
		public static Color InputText {
			get { return CurrentGUI.InputText; }
		}
		public static RenderBrush InputTextBrush {
			get { return CurrentGUI.InputTextBrush; }
		}
		public static Color InputEdge {
			// The edge uses the shadow family at 150, not the plain GetColor scale used by
			// DisabledText.
			get { return CurrentGUI.GetShadowColor( 150 ); }
		}
		public static RenderPen InputEdgePen {
			get { return CurrentGUI.GetShadowPen( 150 ); }
		}
		public static RenderPen InputFocusEdgePen {
			get { return CurrentGUI.InputFocusEdgePen; }
		}
		public static RenderPen InputOverEdgePen {
			get { return CurrentGUI.InputOverEdgePen; }
		}
		public static Color OverText {
			get { return CurrentGUI.OverText; }
		}
		/// <summary>
		/// Pressed text reuses the highlight text brush, and PressText below reuses the highlight
		/// color, so the two stay in step.
		/// </summary>
		public static RenderBrush PressTextBrush {
			get { return CurrentGUI.HighlightTextBrush; }
		}
		public static Color PressText {
			get { return CurrentGUI.HighlightText; }
		}
		public static RenderBrush DisabledTextBrush {
			get { return CurrentGUI.GetBrush( 150 ); }
		}
		public static Color DisabledText {
			get { return CurrentGUI.GetColor( 150 ); }
		}
		/// <summary>
		/// The shadow brushes and pens are translucent black with fixed alpha values (75, 25, 8 and
		/// 125) and are shared by both themes. They are public static fields, so replacing one
		/// affects every user.
		/// </summary>
		public static RenderBrush ShadowBrush = new RenderBrush( Color.FromArgb( 75, 0,0,0 ) );
		public static RenderPen ShadowPen = new RenderPen( Color.FromArgb( 75, 0, 0, 0 ) );
		public static RenderPen LightShadowPen = new RenderPen( Color.FromArgb( 25, 0, 0, 0 ) );
		public static RenderBrush LightShadowBrush = new RenderBrush( Color.FromArgb( 25, 0, 0, 0 ) );
		public static RenderBrush VeryLightShadowBrush = new RenderBrush( Color.FromArgb( 8, 0, 0, 0 ) );
		public static RenderBrush DarkShadowBrush = new RenderBrush( Color.FromArgb( 125, 0, 0, 0 ) );
	}
}
