/*
 * Declares VScene, the ISceneNames enum and ISceneHolder, the contract for an owner of scenes
 * reached by index up to SceneCount, with a current scene, a Library and Cookies. The holder keeps
 * canvas settings such as grid, guides, snapping, colours, background and MovieScale. It loads a
 * movie or a library from a file into a RenderControl, moves to a time, answers pointer moves with
 * GrabDetails, renders into a RenderGraphics within given bounds at a time, and serialises itself
 * to XML.
 */
using System;
using System.Drawing;
using DalraNia.VectorDrawing;
using ZalneMex.CustomValues;
using ZalneMex.Render;
using ZalneMex.Utilities;
using System.Collections.Generic;

namespace DalraNia.Animation
{
	/// <summary>
	/// Callback delegate that receives one Scene.
	/// </summary>
	internal delegate void VScene(Scene Value);

	/// <summary>
	/// Two names; ISceneHolder.ChangeName returns one of them.
	/// </summary>
	internal enum ISceneNames
	{
		Movie,
		Timeline
	}

	internal interface ISceneHolder
	{
		int SceneCount { get; }
		Scene this[int Index] { get; }
		ISceneNames ChangeName { get; }
		bool Clip{ get;}
		bool Trace { get; set; }
		bool ShowGrid { get; set; }
		bool LockRatio { get; set; }
		Color BackColor { get; set; }
		Color GridColor { get; set; }
		Color GuideColor { get; set; }
		string BackgroundImage { get; }
		BackImageScale BackgroundImageScale { get; }
		MovieScale Scale { get; }
		Library Library { get; }
		bool LockGuide { get; set; }
		bool TransparentBackground { get; }
		Sprite FindScriptId(string NewId);
		Scene CurrentScene { get; }
		int Width { get; }
		int Height { get; }
		void Clear();
		string Filename { get; set; }
		int GridSize { get; set; }
		bool ShowGuide { get; set; }
		bool SnapToGrid { get; set; }
		bool SnapToGuide { get; set; }
		/// <summary>
		/// Checks use either by library item or by name, each with a HasFrames flag.
		/// </summary>
		bool InUse(ILibraryItem I, bool HasFrames);
		bool InUse(string Name, bool HasFrames);
		void Load(RenderControl NewParent, string NewFilename);
		void LoadLibrary(RenderControl NewParent, string NewFilename);
		void MoveToTime(int NewTime);
		/// <summary>
		/// Overload that also takes the Scene to move within.
		/// </summary>
		void MoveToTime(int NewTime, Scene NewScene);
		GrabDetails OnMouseMove(bool Edit, ITimelineFrame CurrentFrame, int X, int Y);
		/// <summary>
		/// ControlItems maps each Sprite to its IControl; the flags switch grabbing, transparency
		/// and edit mode.
		/// </summary>
		void Render(RenderGraphics Canvas, Rectangle Bounds, double Time, Dictionary< Sprite , IControl > ControlItems, bool NewGrabbed, bool AllowTransparency, bool Edit, ParentPosition ParentPos);
		void Reset();
		SceneList SceneList { get; set;}
		CookieManager Cookies { get;}
		string ToXml();
	}
}
