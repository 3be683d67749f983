/*
 * Dialog that edits a scene holder's grid settings: show, snap, size and colour. Each control
 * starts from the holder's value and writes changes straight back, marking the work unsaved. All
 * but snap also raise a Grid change. Create keeps one shared instance, rebinding it when it
 * already exists, and that instance is cleared when the form is disposed.
 */
using System;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;
using DalraNia.Animation;

namespace DalraNia.Forms
{
	/// <summary>
	/// Summary description for MovieGridForm.
	/// </summary>
	internal class MovieGridForm : RenderForm
	{
		LayoutManager LM = new LayoutManager();
		public MovieGridForm(ISceneHolder NewMovie)
			: base(false, false)
		{
			Icon = ImageManager.GetIconFromImage("Grid");
			
			MyMovie = NewMovie;

			Text = Lang.Get("Grid");

			CenterParent();

			Controls.Add(MyShowGrid);
			LM.AddInput(MyShowGrid);
			MyShowGrid.Name = new LangText("~ShowGrid");
			MyShowGrid.Help = new LangText("~MovieShowGridHelp");
			MyShowGrid.Value = NewMovie.ShowGrid;
			MyShowGrid.OnChanged += new VObject(MyShowGrid_OnChanged);

			Controls.Add(MySnapToGrid);
			LM.AddInput(MySnapToGrid);
			MySnapToGrid.Name = new LangText("~SnapToGrid");
			MySnapToGrid.Help = new LangText("~MovieSnapToGridHelp");
			MySnapToGrid.Value = NewMovie.SnapToGrid;
			MySnapToGrid.OnChanged += new VObject(MySnapToGrid_OnChanged);

			Controls.Add(MyGridSize);
			LM.AddInput(MyGridSize);
			MyGridSize.Name = new LangText("~GridSize");
			MyGridSize.Help = new LangText("~GridSizeHelp");
			MyGridSize.Value = NewMovie.GridSize;
			MyGridSize.Min = 1;
			MyGridSize.Max = 100;
			MyGridSize.OnChanged += new VObject(MyGridSize_OnChanged);

			Controls.Add(MyGridColor);
			LM.AddInput(MyGridColor);
			MyGridColor.Name = new LangText("~GridColor");
			MyGridColor.Help = new LangText("~GridColorHelp");
			MyGridColor.Value = NewMovie.GridColor;
			MyGridColor.OnChanged += new VObject(MyGridColor_OnChanged);

			AddDefaultDialogButton(DialogButtonTypes.OK);

			// The form is 300 wide and as tall as the layout needs at that width; the same sizing
			// runs again whenever the interface size changes.
			SetInnerSize(new System.Drawing.Size(300, LM.GetFormHeight(300)));
			
			LoadMax(true);

			Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
			// The handler is removed when the form is disposed, so the interface size event no
			// longer reaches a disposed form.
			this.Disposed += delegate { Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged); };
		}

		protected override void OnResize(System.EventArgs e)
		{
			// Rendering is off while the layout arranges the inputs and the base resize runs, and
			// is turned back on afterwards.
			Rendering = false;
			LM.Arrange(InnerBounds);

			base.OnResize (e);
			Rendering = true;
		}

		private void Art_OnInterfaceSizeChanged()
		{
			SetInnerSize(new System.Drawing.Size(300, LM.GetFormHeight(300)));
		}

		private void MyGridSize_OnChanged(object Value)
		{
			MyMovie.GridSize = MyGridSize.Value;

			LocalChange.Saved = false;
			GlobalChange.ChangeValue(MyMovie, "Grid");
		}

		private void MyGridColor_OnChanged(object Value)
		{
			MyMovie.GridColor = MyGridColor.Value;

			LocalChange.Saved = false;
			GlobalChange.ChangeValue(MyMovie, "Grid");
		}

		private void MySnapToGrid_OnChanged(object Value)
		{
			// Unlike the other three handlers, this one marks the work unsaved without raising a
			// Grid change.
			MyMovie.SnapToGrid = MySnapToGrid.Value;
			LocalChange.Saved = false;
		}

		private void MyShowGrid_OnChanged(object Value)
		{
			MyMovie.ShowGrid = MyShowGrid.Value;
			LocalChange.Saved = false;
			GlobalChange.ChangeValue(MyMovie, "Grid");
		}

		private ISceneHolder MyMovie;

		private PropertyBoolean MyShowGrid = new PropertyBoolean();
		private PropertyBoolean MySnapToGrid = new PropertyBoolean();
		private PropertyInteger MyGridSize = new PropertyInteger();
		private PropertyColor MyGridColor = new PropertyColor();

		private static MovieGridForm MyForm;

		public static MovieGridForm Create(ISceneHolder NewMovie)
		{
			// Only one form exists at a time: a later call reuses it, swapping in the new holder
			// and reloading, until disposal clears MyForm.
			if (MyForm == null)
			{
				MyForm = new MovieGridForm(NewMovie);
				MyForm.Disposed += new EventHandler(MyForm_Disposed);
			}
			else
			{
				MyForm.Movie = NewMovie;
				MyForm.LoadMax();
			}

			return MyForm;
		}

		private static void MyForm_Disposed(object sender, EventArgs e)
		{
			MyForm = null;
		}

		public ISceneHolder Movie
		{
			set
			{
				// Setting the holder also copies its four grid values into the controls, so they
				// show the new holder's state.
				MyMovie = value;
				MyShowGrid.Value = value.ShowGrid;
				MySnapToGrid.Value = value.SnapToGrid;
				MyGridSize.Value = value.GridSize;
				MyGridColor.Value = value.GridColor;
			}
			get
			{
				return MyMovie;
			}
		}
	}
}
