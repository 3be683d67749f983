/*
 * A single-instance tool window for editing a drawing's grid settings: show grid, snap to grid,
 * grid size and grid color. Create reuses the open window and only rebinds its data, and the
 * Disposed handler clears the static reference so that the next call builds a fresh window. Each
 * control's change handler writes its value into the bound DrawingData and marks the document
 * unsaved. Three of the four handlers also broadcast a "Grid" change. The layout is computed by a
 * LayoutManager at a fixed width of 300 and is redone when the interface size changes or the
 * window resizes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ZalneMex;
using ZalneMex.Utilities;
using ZalneMex.Languages;
using ZalneMex.Controls;
using ZalneMex.Render;
using DalraNia.VectorDrawing;

namespace DalraNia.Forms {
	internal class DrawingGridForm : RenderForm {
		static DrawingGridForm MyForm;
		/// <summary>
		/// Returns the window that is already open when there is one, refreshing its controls
		/// through the Data setter instead of building a new window.
		/// </summary>
		public static DrawingGridForm Create(DrawingData NewData) {
			if(MyForm==null) {
				MyForm=new DrawingGridForm(NewData);
				MyForm.Disposed+=MyForm_Disposed;
			}
			else MyForm.Data=NewData;
			return MyForm;
		}
		static void MyForm_Disposed(object sender,EventArgs e) {
			MyForm=null;
		}
		#region MyData
		DrawingData MyData;
		public DrawingData Data {
			get {
				return MyData;
			}
			// Copies each grid value into its control so the window matches the new data; value
			// must not be null, because its fields are read at once.
			set {
				MyData=value;
				MyShowGrid.Value=value.ShowGrid;
				MySnapToGrid.Value=value.SnapToGrid;
				MyGridSize.Value=value.GridSize;
				MyGridColor.Value=value.GridColor;
			}
		}
		#endregion
		#region Constructor
		PropertyBoolean MyShowGrid;
		PropertyBoolean MySnapToGrid;
		PropertyInteger MyGridSize;
		PropertyColor MyGridColor;
		LayoutManager LM=new LayoutManager();
		public DrawingGridForm(DrawingData NewData) : base(true,false) {
			Icon=ImageManager.GetIconFromImage("Grid");
			MyData=NewData;
			Text=Lang.Get("Grid");
			this.CenterParent();
			Controls.Add(MyShowGrid=new PropertyBoolean());
			LM.AddInput(MyShowGrid);
			MyShowGrid.Name=new LangText("~ShowGrid");
			MyShowGrid.Help=new LangText("~DrawingShowGridHelp");
			MyShowGrid.Value=NewData.ShowGrid;
			MyShowGrid.OnChanged+=MyShowGrid_OnChanged;
			Controls.Add(MySnapToGrid=new PropertyBoolean());
			LM.AddInput(MySnapToGrid);
			MySnapToGrid.Name=new LangText("~SnapToGrid");
			MySnapToGrid.Help=new LangText("~DrawingSnapToGridHelp");
			MySnapToGrid.Value=NewData.SnapToGrid;
			MySnapToGrid.OnChanged+=MySnapToGrid_OnChanged;
			Controls.Add(MyGridSize=new PropertyInteger());
			LM.AddInput(MyGridSize);
			MyGridSize.Name=new LangText("~GridSize");
			MyGridSize.Help=new LangText("~GridSizeHelp");
			MyGridSize.Value=NewData.GridSize;
			// Grid size is limited to the range 1 through 100.
			MyGridSize.Min=1;
			MyGridSize.Max=100;
			MyGridSize.OnChanged+=MyGridSize_OnChanged;
			Controls.Add(MyGridColor=new PropertyColor());
			LM.AddInput(MyGridColor);
			MyGridColor.Name=new LangText("~GridColor");
			MyGridColor.Help=new LangText("~GridColorHelp");
			MyGridColor.Value=NewData.GridColor;
			MyGridColor.OnChanged+=MyGridColor_OnChanged;
			AddDefaultDialogButton(DialogButtonTypes.Close);
			// The inner height comes from the inputs laid out at the fixed width of 300.
			SetInnerSize(new System.Drawing.Size(300,LM.GetFormHeight(300)));
			// Subscribes to a static event, so the handler holds a reference to this window until
			// the window is disposed.
			ZalneMex.Utilities.Art.OnInterfaceSizeChanged+=new ZalneMex.VEmpty(Art_OnInterfaceSizeChanged);
			Disposed+=delegate(object sender,EventArgs e) {
				ZalneMex.Utilities.Art.OnInterfaceSizeChanged-=new ZalneMex.VEmpty(Art_OnInterfaceSizeChanged);
			};
		}
		void Art_OnInterfaceSizeChanged() {
			SetInnerSize(new System.Drawing.Size(300,LM.GetFormHeight(300)));
		}
		void MyGridSize_OnChanged(object Value) {
			MyData.GridSize=MyGridSize.Value;
			LocalChange.Saved=false;
			GlobalChange.ChangeValue(MyData,"Grid");
		}
		void MyGridColor_OnChanged(object Value) {
			MyData.GridColor=MyGridColor.Value;
			LocalChange.Saved=false;
			GlobalChange.ChangeValue(MyData,"Grid");
		}
		/// <summary>
		/// Unlike the other three handlers, this one sends no "Grid" change notice; the value is
		/// only stored and the document marked unsaved.
		/// </summary>
		void MySnapToGrid_OnChanged(object Value) {
			MyData.SnapToGrid=MySnapToGrid.Value;
			LocalChange.Saved=false;
		}
		void MyShowGrid_OnChanged(object Value) {
			MyData.ShowGrid=MyShowGrid.Value;
			LocalChange.Saved=false;
			GlobalChange.ChangeValue(MyData,"Grid");
		}
		#endregion Constructor
		protected override void OnResize(EventArgs e) {
			// Rendering is turned off while the inputs are rearranged within InnerBounds, and
			// turned back on only after the base resize has run.
			Rendering=false;
			LM.Arrange(InnerBounds);
			base.OnResize(e);
			Rendering=true;
		}
	}
}
