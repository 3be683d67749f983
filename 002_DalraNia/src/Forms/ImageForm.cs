/*
 * Runs one image editor window that hosts an ImageEditor inside a ruler-scrolled viewer panel,
 * next to a property panel that shows the current tool's settings. Toolbar selections and the
 * viewer panel's own buttons are dispatched by string id through OnToolBarSelect. That method
 * turns Rendering off, calls into the editor, then turns it back on. Events from the editor flow
 * back into the ruler (pointer and scroll) and into OpenImage (import). Create keeps a single
 * static instance and retargets it to a new movie and image until that instance is disposed.
 */
using System;
using System.Drawing;
using System.IO;
using DalraNia.Animation;
using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Controls;
using ZalneMex.Forms;
using ZalneMex.Menus;
using ZalneMex.Languages;
using ZalneMex.Utilities;
using System.Collections.Generic;
using DalraNia.Controls;

namespace DalraNia.Forms
{
	/// <summary>
	/// Window for editing a single image.
	/// </summary>
	internal class ImageForm : RenderForm
	{
		#region Private Members
		
		/// <summary>
		/// The one live form. Create sets it, and the Disposed handler clears it, so the next
		/// Create builds a fresh window.
		/// </summary>
		static ImageForm MyForm;

		/// <summary>
		/// Lays out the viewer and properties panels. OnResize keeps its bounds equal to
		/// InnerBounds.
		/// </summary>
		PanelManager MyPanelManager = new PanelManager("Image");
		EditPanel MyPanelImageViewer = new EditPanel();
		/// <summary>
		/// Scroll host for the editor. The editor's move events drive its pointer and scroll, and
		/// arrow keys shift its values by 5.
		/// </summary>
		RulerControl MyScrollImage = new RulerControl();

		/// <summary>
		/// Created in the constructor. UpdateTools, FinalImage and the toolbar dispatch use it
		/// without a null check, so they rely on construction having finished.
		/// </summary>
		ImageEditor MyImageEditor;

		EditPanel MyPanelProperties = new EditPanel();
		ScrollControl MyScrollProperties = new ScrollControl();
		PropertyTitle MyPropertyTitle = new PropertyTitle();
		PropertyEditor MyProperties = new PropertyEditor();

		/// <summary>
		/// Toggle buttons, one per ImageTools value. UpdateTools marks as held only the button
		/// whose tool is current.
		/// </summary>
		PushToolbarButton FloodFillButton;
		PushToolbarButton CropButton;
		PushToolbarButton CutoutButton;
		PushToolbarButton DropperButton;
		PushToolbarButton DrawButton;
		PushToolbarButton DrawLineButton;
		PushToolbarButton EraseButton;
		PushToolbarButton DrawCircleButton;
		PushToolbarButton DrawBoxButton;
		
		/// <summary>
		/// Base of the suggested save file name. SaveAs appends ".png", so "Image" becomes
		/// "Image.png".
		/// </summary>
		string MyName = "Image";

		/// <summary>
		/// Shows the editor's zoom as a percentage. It is rewritten after every ZoomPlus or
		/// ZoomMinus from the value the editor reports back.
		/// </summary>
		PanelLabel ZoomLabel;

		/// <summary>
		/// Remembered property-panel scroll offsets, keyed by each edited object's ToString text.
		/// Two objects with the same text share one entry, and entries are never removed here.
		/// </summary>
		Dictionary<string,Point> MyPropertyScrollPositions = new Dictionary<string,Point>();

		/// <summary>
		/// The editor's import request goes through the same dialog flow as the Open toolbar
		/// command.
		/// </summary>
		void MyImageEditor_OnImport()
		{
			OpenImage();
		}

		void MyImageEditor_OnMove(int Value1,int Value2)
		{
			MyScrollImage.MovePointer(Value1,Value2);
		}

		void MyImageEditor_OnMoveScroll(int Value1,int Value2,int Value3)
		{
			MyScrollImage.MoveScroll(Value1,Value2,Value3);
		}

		/// <summary>
		/// Restores the scroll offset for the object now in the property editor. A null object, or
		/// a key never stored, resets the offset to (0,0), so a new object always opens scrolled to
		/// the top left.
		/// </summary>
		void MyProperties_OnGetScroll()
		{
			if (MyProperties.GetObject()==null)
			{
				MyScrollProperties.HorizontalValue = 0;
				MyScrollProperties.VerticalValue = 0;
			}
			else
			{
				string Key = MyProperties.GetObject().ToString();
				if (MyPropertyScrollPositions.ContainsKey(Key))
				{
					Point Point1 = MyPropertyScrollPositions[Key];
					MyScrollProperties.HorizontalValue = Point1.X;
					MyScrollProperties.VerticalValue = Point1.Y;
				}
				else
				{
					MyScrollProperties.HorizontalValue = 0;
					MyScrollProperties.VerticalValue = 0;
				}
			}
		}

		/// <summary>
		/// Saves the current scroll offset under the object's key, overwriting any earlier value.
		/// With no object loaded, nothing is stored.
		/// </summary>
		void MyProperties_OnSetScroll()
		{
			if (MyProperties.GetObject()!=null)
			{
				string Key = MyProperties.GetObject().ToString();
				Point NewPoint = new Point(MyScrollProperties.HorizontalValue,MyScrollProperties.VerticalValue);
				if (!MyPropertyScrollPositions.ContainsKey(Key))
				{
					MyPropertyScrollPositions.Add(Key,NewPoint);
				}
				else
				{
					MyPropertyScrollPositions[Key] = NewPoint;
				}
			}
		}

		/// <summary>
		/// Calls SetObject only when the reference differs, so passing the object already shown
		/// does not reload the editor. A null object clears the title's name, id and image.
		/// Otherwise an IEditableObject supplies its own image and name, and any other object gets
		/// a name built from "~" plus its type name (a type Foo gives "~Foo"). Only the non-null
		/// branch invalidates the title.
		/// </summary>
		void SetPropertyObject(object Value1,string NewId)
		{
			if(MyProperties.GetObject() != Value1)
			{
				MyProperties.SetObject(Value1,NewId);
			}
			if(Value1 == null)
			{
				MyPropertyTitle.Name = default(LangText);
				MyPropertyTitle.Id = null;
				MyPropertyTitle.Image = null;
			}
			else
			{
				MyPropertyTitle.Id = NewId;

				if (Value1 is IEditableObject)
				{
					MyPropertyTitle.Image = ((IEditableObject)Value1).GetEditorImage();
					MyPropertyTitle.Name = ((IEditableObject)Value1).GetEditorName();
				}
				else
				{
					MyPropertyTitle.Image = null;
					MyPropertyTitle.Name = new LangText("~" + Value1.GetType().Name);
				}
				MyPropertyTitle.Invalidate();
			}
		}

		/// <summary>
		/// The Move menu group is enabled only while the focused control implements IKeyControl.
		/// </summary>
		void Tools_OnFocusChanged()
		{
			RenderControl NewControl = Tools.ActiveControl;
			ToolBar.Enable("Move",NewControl is IKeyControl);
		}
		
		/// <summary>
		/// The viewer panel's buttons (ZoomPlus and ZoomMinus, added in the constructor) pass their
		/// ids into the toolbar dispatch with a null sender.
		/// </summary>
		void MyPanelImageViewer_OnSelect(string Value1)
		{
			OnToolBarSelect(null,Value1);
		}

		#endregion

		#region Factory Methods

		/// <summary>
		/// Returns the image form, creating it or reusing the one already open.
		/// </summary>
		public static ImageForm Create(ISceneHolder NewMovie, RenderImage NewImage, string NewName)
		{
			// On the first call the form is built and its Disposed event hooked. Later calls reuse
			// the open form: SetMovie swaps the image and name, and LoadMax runs again. The reused
			// form keeps its toolbar, zoom, current tool and stored scroll offsets.
			if(MyForm == null)
			{
				MyForm = new ImageForm(NewMovie,NewImage,NewName);
				MyForm.Disposed += new EventHandler(MyForm_Disposed);
			}
			else
			{
				MyForm.SetMovie(NewMovie,NewImage,NewName);
				MyForm.LoadMax();
			}
			return MyForm;
		}
		
		static void MyForm_Disposed(object sender,EventArgs e)
		{
			MyForm = null;
		}
		
		/// <summary>
		/// Clears the editor's undo history before base disposal. The null check covers a
		/// constructor that failed before the editor was assigned.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (MyImageEditor!=null)
			{
				MyImageEditor.ClearHistory();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Must run after every change to CurrentTool. It dereferences all nine tool buttons, so
		/// the constructor can call it only once the last of them exists.
		/// </summary>
		void UpdateTools()
		{
			CropButton.HoldValue = MyImageEditor.ToolProperties.CurrentTool == ImageTools.Crop;
			CutoutButton.HoldValue = MyImageEditor.ToolProperties.CurrentTool == ImageTools.Cutout;
			DropperButton.HoldValue = MyImageEditor.ToolProperties.CurrentTool == ImageTools.ColorDropper;
			DrawButton.HoldValue = MyImageEditor.ToolProperties.CurrentTool == ImageTools.Draw;
			DrawLineButton.HoldValue = MyImageEditor.ToolProperties.CurrentTool == ImageTools.DrawLine;
			DrawCircleButton.HoldValue = MyImageEditor.ToolProperties.CurrentTool == ImageTools.DrawCircle;
			DrawBoxButton.HoldValue = MyImageEditor.ToolProperties.CurrentTool == ImageTools.DrawBox;
			EraseButton.HoldValue = MyImageEditor.ToolProperties.CurrentTool == ImageTools.Erase;
			FloodFillButton.HoldValue = MyImageEditor.ToolProperties.CurrentTool == ImageTools.FloodFill;
		}

		/// <summary>
		/// The toolbar's shortcut table is tried first, so any arrow key it handles never reaches
		/// the scroll branches. Otherwise Down and Right add 5 and Up and Left subtract 5 from the
		/// ruler's values, and other keys go to the base form.
		/// </summary>
		protected override bool OnBaseCmdKeyPressed(ShortcutKey keyData)
		{
			if (ToolBar.RunShortcut(keyData))
			{
				return true;
			}
			else if (keyData.IsDown)
			{
				this.MyScrollImage.VerticalValue += 5;
				return true;
			}
			else if (keyData.IsUp)
			{
				this.MyScrollImage.VerticalValue -= 5;
				return true;
			}
			else if (keyData.IsLeft)
			{
				this.MyScrollImage.HorizontalValue -= 5;
				return true;
			}
			else if (keyData.IsRight)
			{
				this.MyScrollImage.HorizontalValue += 5;
				return true;
			}
			else
			{
				return base.OnBaseCmdKeyPressed(keyData);
			}
		}
		
		/// <summary>
		/// Passes through the editor's current result, which is the same image SaveAs writes.
		/// </summary>
		public RenderImage FinalImage
		{
			get
			{
				return MyImageEditor.FinalImage;
			}
		}
		/// <summary>
		/// Public method which allows the form to change the image editor it's using and reset variables.
		/// </summary>
		public void SetMovie(ISceneHolder NewMovie,RenderImage NewImage,string NewName)
		{
			// OnResize(null) re-applies the panel bounds after the swap. The name is updated so a
			// later SaveAs suggests the new file name.
			MyImageEditor.SetMovie(NewMovie,NewImage);
			this.OnResize(null);
			this.MyName = NewName;
		}
		#endregion

		#region Save Methods
		/// <summary>
		/// The starting folder comes from the LastImportDir setting. The empty catch means a bad
		/// stored path just leaves the dialog's default folder.
		/// </summary>
		private void OpenImage()
		{
			OpenFileDialog OpenDialog = new OpenFileDialog();
			string LastImportDir = SoftwareSettings.GetString("LastImportDir");
			try
			{
				if(Directory.Exists(LastImportDir))
				{
					OpenDialog.InitialDirectory = LastImportDir;
				}
			}
			catch
			{
			}
			OpenDialog.Filter = "Image Files|*.jpg;*.gif;*.bmp;*.png;*.jpeg;*.tif;*.tiff;*.wmf;";
			if(DialogResult.OK == OpenDialog.ShowDialog(this))
			{
				// The folder is remembered and saved before loading, so it is kept even when the
				// load fails.
				SoftwareSettings.SetString("LastImportDir",Path.GetDirectoryName(OpenDialog.FileName));
				SoftwareSettings.Save();
				try
				{
					this.MyImageEditor.OpenImage(OpenDialog.FileName);
				}
				catch(Exception e)
				{
					// A load failure shows the localized error text, a blank line and the
					// exception message.
					MessageForm.Show(this,Lang.Get("ErrorImage") + "\r\n\r\n" + e.Message,Lang.Get("Image"),"Image",MessageBoxButtons.OK);
				}
				// Marks the document unsaved while rendering is paused. This happens after any
				// dialog OK, including a failed load.
				this.Rendering = false;
				LocalChange.Saved = false;
				this.Rendering = true;		
			}
		}
		/// <summary>
		/// Prompts the user for a location to save the image file.
		/// </summary>
		private void SaveAs()
		{
			// Does nothing when the editor has no final image. Only PNG is offered, and the
			// suggested name comes from MyName.
			RenderImage FinalImage = MyImageEditor.FinalImage;
			if (FinalImage!=null)
			{
				string LastSaveDir = SoftwareSettings.GetString("LastSaveDir");
				SaveFileDialog SaveDialog = new SaveFileDialog();
				SaveDialog.Filter = "Image (*.png)|*.png;";
				SaveDialog.FilterIndex = 1;
				try
				{
					if(Directory.Exists(LastSaveDir))
					{
						SaveDialog.InitialDirectory = LastSaveDir;
					}
				}
				catch
				{
				}
				SaveDialog.FileName = this.MyName + ".png";
				// The dialog is owned by the host control, whereas OpenImage uses this form as
				// owner.
				DialogResult Result1 = SaveDialog.ShowDialog(Controls.HostControl);
				if(DialogResult.OK == Result1)
				{
					SoftwareSettings.SetString("LastSaveDir",Path.GetDirectoryName(SaveDialog.FileName));
					SoftwareSettings.Save();
					try
					{
						// Errors from writing the file are reported in a message box rather than
						// passed on.
						FinalImage.Save(SaveDialog.FileName);
					}
					catch(Exception e)
					{
						MessageForm.Show(this,Lang.Get("ErrorSaveImage") + "\r\n\r\n" + e.Message,Lang.Get("Image"),"Image",MessageBoxButtons.OK);
					}
				}
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Each case runs with Rendering off, and it is switched back on at the end. Ids with no
		/// case fall through without any action.
		/// </summary>
		protected override void OnToolBarSelect(object Value1,string NewId)
		{
			this.Rendering = false;
			switch(NewId)
			{
			case "New":
				MyImageEditor.NewImage();
				break;
			case "SaveAs":
				SaveAs();
				break;
			case "Open":
				OpenImage();
				break;
			case "Quit":
				Close();
				break;
			case "ZoomPlus":
				// The zoom steps by 10. The label reads Zoom back after the change, so from 100 it
				// shows "110%", or whatever value the editor actually kept.
				MyImageEditor.Zoom += 10;
				ZoomLabel.Text = new LangText(MyImageEditor.Zoom + "%");
				break;
			case "ZoomMinus":
				MyImageEditor.Zoom -= 10;
				ZoomLabel.Text = new LangText(MyImageEditor.Zoom + "%");
				break;
			case "Crop":
			case "Cutout":
			case "ColorDropper":
			case "Draw":
			case "DrawBox":
			case "DrawLine":
			case "DrawCircle":
			case "Erase":
			case "FloodFill":
				// The id is parsed as an ImageTools member name, so each id in this case group
				// must match an enum name exactly or Enum.Parse throws. The property editor then
				// reloads to show the new tool's settings, and the held buttons are resynced.
				MyImageEditor.ToolProperties.CurrentTool = (ImageTools)System.Enum.Parse(typeof(ImageTools),NewId);
				MyProperties.Reload();
				UpdateTools();
				break;
			case "Undo":
				MyImageEditor.Undo();
				break;
			case "Redo":
				MyImageEditor.Redo();
				break;
			case "Resize":
				MyImageEditor.ResizeImage();
				break;
			case "Blur":
				MyImageEditor.BlurImage();
				break;
			case "Sharpen":
				MyImageEditor.Sharpen();
				break;
			case "Grayscale":
				MyImageEditor.Grayscale();
				break;
			case "Sepia":
				MyImageEditor.Sepia();
				break;
			case "Tint":
				MyImageEditor.Tint();
				break;
			case "Shadow":
				MyImageEditor.Shadow();
				break;
			case "Brighten":
				MyImageEditor.Brighten();
				break;
			case "Darken":
				MyImageEditor.Darken();
				break;
			case "TiltX":
				MyImageEditor.TiltX();
				break;
			case "TiltY":
				MyImageEditor.TiltY();
				break;
			case "IncreaseContrast":
				MyImageEditor.IncreaseContrast();
				break;
			case "DecreaseContrast":
				MyImageEditor.DecreaseContrast();
				break;
			case "Noise":
				MyImageEditor.Noise();
				break;
			case "Negative":
				MyImageEditor.Negative();
				break;
			case "FlipHorizontal":
				MyImageEditor.FlipHorizontal();
				break;
			case "FlipVertical":
				MyImageEditor.FlipVertical();
				break;
			case "RotateClockwise":
				MyImageEditor.RotateClockwise();
				break;
			case "RotateAnticlockwise":
				MyImageEditor.RotateAnticlockwise();
				break;
			}
			this.Rendering = true;
		}

		/// <summary>
		/// The panel bounds are set before the base resize runs.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			MyPanelManager.Bounds = InnerBounds;
			base.OnResize(e);
		}
		#endregion
		#region Constructor
		/// <summary>
		/// Sets up the panels, the toolbar and the image editor.
		/// </summary>
		public ImageForm(ISceneHolder NewMovie,RenderImage NewImage,string NewName):base(true,false)
		{
			
			// The call order here matters: the editor must exist before the zoom label reads Zoom,
			// and the tool buttons must exist before UpdateTools.
			Tools.Track(Tools.PlatformCode + "ImageEditor");
			
			MyProperties.SetUndoHistory(null);
			
			MyName = NewName;
			
			MyImageEditor = new ImageEditor(NewMovie,NewImage);
			
			Icon = ImageManager.GetIconFromImage("Image");
			
			MyPanelImageViewer.Text = new LangText(" ");
			
			MyPanelImageViewer.AddRepeatButton("ZoomPlus","~ZoomPlusHelp",ImageManager.Get("ZoomPlus"));
			ZoomLabel = MyPanelImageViewer.AddLabel(50);
			ZoomLabel.Text = new LangText(MyImageEditor.Zoom + "%");
			MyPanelImageViewer.AddRepeatButton("ZoomMinus","~ZoomMinusHelp",ImageManager.Get("ZoomMinus"));
			
			MyPanelImageViewer.OnSelect += new VString(MyPanelImageViewer_OnSelect);

			MyImageEditor.OnMoveScroll += new VIntIntInt(MyImageEditor_OnMoveScroll);
			MyImageEditor.OnMove += new VIntInt(MyImageEditor_OnMove);

			Controls.Add(MyPanelManager);
			MyPanelManager.SetControls(MyPanelImageViewer,MyPanelProperties,null,null);
			
			MyPanelProperties.Control = MyScrollProperties;
			MyPanelProperties.Text = new LangText("~Properties");
			MyScrollProperties.Bars = ScrollControlBars.Both;
			MyScrollProperties.Control = MyProperties;
			MyProperties.OnSetScroll += new VEmpty(MyProperties_OnSetScroll);
			MyProperties.OnGetScroll += new VEmpty(MyProperties_OnGetScroll);
			// The property panel starts on the editor's tool properties with a null id. The scroll
			// handlers are attached just above.
			SetPropertyObject(MyImageEditor.ToolProperties,null);
			
			Text = NewName;
			Tools.OnFocusChanged += new VEmpty(Tools_OnFocusChanged);

			// The second argument of each Add is the id that OnToolBarSelect switches on, and the
			// quoted "~Top…" value names the menu group.
			ToolBar.Add("~New","New","~NewImageHelp",ImageManager.Get("Document"),"~TopFile",new ShortcutKey(Keys.Control,Keys.N),true);
			ToolBar.Add("~Open","Open","~ImportImageHelp",ImageManager.Get("Open"),"~TopFile",new ShortcutKey(Keys.Control,Keys.O),true);
			ToolBar.Add("~SaveAs","SaveAs",null,ImageManager.Get("SaveAs"),"~TopFile",new ShortcutKey(Keys.Control,Keys.Shift,Keys.S),false);
			ToolBar.Add("~Quit","Quit",null,ImageManager.Get("Delete"),"~TopFile",new ShortcutKey(Keys.Control,Keys.Q),false);
			ToolBar.Add("~Undo","Undo",null,ImageManager.Get("Undo"),"~TopEdit",new ShortcutKey(Keys.Control,Keys.Z),false);
			// Redo takes two shortcuts: Ctrl+Y, and LWin with Shift+Z.
			ToolBar.Add("~Redo","Redo",null,ImageManager.Get("Redo"),"~TopEdit",new ShortcutKey(Keys.Control,Keys.Y),new ShortcutKey(Keys.LWin,Keys.Shift,Keys.Z),false);
			ToolBar.Add("~Resize","Resize","~ResizeImageHelp",ImageManager.Get("ResizeImage"),"~TopEdit");
			ToolBar.Add("~FlipHorizontal","FlipHorizontal",null,ImageManager.Get("FlipH"),"~TopEdit",default(ShortcutKey),false);
			ToolBar.Add("~FlipVertical","FlipVertical",null,ImageManager.Get("FlipV"),"~TopEdit",default(ShortcutKey),false);
			ToolBar.Add("~RotateClockwise","RotateClockwise",null,null,"~TopEdit",new ShortcutKey(Keys.Shift,Keys.OemPeriod),false);
			ToolBar.Add("~RotateAnticlockwise","RotateAnticlockwise",null,null,"~TopEdit",new ShortcutKey(Keys.Shift,Keys.Oemcomma),false);

			// Tools_OnFocusChanged enables and disables this group as a whole. Its children sit
			// under ".Move".
			ToolBar.Add("~Move","Move",null,null,"~TopEdit",default(ShortcutKey),false);
			ToolBar.Add("~MoveLeft","MoveLeft",null,null,".Move",new ShortcutKey(Keys.Left),false);
			ToolBar.Add("~MoveRight","MoveRight",null,null,".Move",new ShortcutKey(Keys.Right),false);
			ToolBar.Add("~MoveUp","MoveUp",null,null,".Move",new ShortcutKey(Keys.Up),false);
			ToolBar.Add("~MoveDown","MoveDown",null,null,".Move",new ShortcutKey(Keys.Down),false);
			ToolBar.Add("~MoveFastLeft","MoveFastLeft",null,null,".Move",new ShortcutKey(Keys.Shift,Keys.Left),false);
			ToolBar.Add("~MoveFastRight","MoveFastRight",null,null,".Move",new ShortcutKey(Keys.Shift,Keys.Right),false);
			ToolBar.Add("~MoveFastUp","MoveFastUp",null,null,".Move",new ShortcutKey(Keys.Shift,Keys.Up),false);
			ToolBar.Add("~MoveFastDown","MoveFastDown",null,null,".Move",new ShortcutKey(Keys.Shift,Keys.Down),false);
			ToolBar.Add("~PageUp","PageUp",null,null,".Move",new ShortcutKey(Keys.PageUp),false);
			ToolBar.Add("~PageDown","PageDown",null,null,".Move",new ShortcutKey(Keys.PageDown),false);
			
			// Hold makes each tool button a toggle whose held state UpdateTools drives.
			DrawButton = ToolBar.Add("~Draw","Draw","~DrawHelp",ImageManager.Get("Drawing"),"~TopDrawShape",new ShortcutKey(Keys.Control,Keys.Shift,Keys.D));
			DrawButton.Hold = true;
			DrawLineButton = ToolBar.Add("~DrawLine","DrawLine","~DrawLineHelp",ImageManager.Get("DrawLine"),"~TopDrawShape",new ShortcutKey(Keys.Control,Keys.Shift,Keys.P));
			DrawLineButton.Hold = true;
			DrawBoxButton = ToolBar.Add("~DrawBox","DrawBox","~DrawBoxHelp",ImageManager.Get("Rectangle"),"~TopDrawShape",new ShortcutKey(Keys.Control,Keys.Shift,Keys.R));
			DrawBoxButton.Hold = true;
			DrawCircleButton = ToolBar.Add("~DrawCircle","DrawCircle","~DrawCircleHelp",ImageManager.Get("Circle"),"~TopDrawShape",new ShortcutKey(Keys.Control,Keys.Shift,Keys.C));
			DrawCircleButton.Hold = true;
			FloodFillButton = ToolBar.Add("~FloodFill","FloodFill","~FloodFillHelp",ImageManager.Get("FloodFill"),"~TopDrawShape",new ShortcutKey(Keys.Control,Keys.Shift,Keys.F));
			FloodFillButton.Hold = true;
			EraseButton = ToolBar.Add("~Erase","Erase","~EraseImageHelp",ImageManager.Get("Eraser"),"~TopDrawShape",new ShortcutKey(Keys.Control,Keys.Shift,Keys.E));
			EraseButton.Hold = true;
			
			ToolBar.Add("~ZoomPlus","ZoomPlus","~ZoomPlusHelp",ImageManager.Get("ZoomPlus"),"~TopImage",new ShortcutKey(Keys.Alt,Keys.Up),false);
			ToolBar.Add("~ZoomMinus","ZoomMinus","~ZoomMinusHelp",ImageManager.Get("ZoomMinus"),"~TopImage",new ShortcutKey(Keys.Alt,Keys.Down),false);
			CropButton = ToolBar.Add("~Crop","Crop","~CropHelp",ImageManager.Get("Crop"),"~TopImage");
			CropButton.Hold = true;
			CutoutButton = ToolBar.Add("~Cutout","Cutout","~CutoutHelp",ImageManager.Get("Cutout"),"~TopImage");
			CutoutButton.Hold = true;
			DropperButton = ToolBar.Add("~ColorDropper","ColorDropper","~ColorDropperHelp",ImageManager.Get("Dropper"),"~TopImage");
			DropperButton.Hold = true;

			// Runs only now, because the three image tool buttons above are the last of the nine
			// that UpdateTools reads.
			UpdateTools();

			ToolBar.Add("~Filters","Filters",null,null,"~TopImage",default(ShortcutKey),false);
			// Marks Blur, Grayscale and Sepia as favourites for the "Image" toolbar, and makes
			// Filters a drop-down.
			ToolBar.SetFavs("Image","Blur,Grayscale,Sepia");
			ToolBar.AddDrop("Filters","~FiltersHelp");

			// Filter entries sit under ".Filters". Their ids map one to one onto the editor calls
			// in OnToolBarSelect.
			ToolBar.Add("~Blur","Blur","~BlurHelp",ImageManager.Get("Blur"),".Filters","Filters",default(ShortcutKey),default(ShortcutKey),true);
			ToolBar.Add("~Sharpen","Sharpen","~SharpenHelp",ImageManager.Get("Sharpen"),".Filters","Filters",default(ShortcutKey),default(ShortcutKey),true);
			ToolBar.Add("~Grayscale","Grayscale","~GrayscaleHelp",ImageManager.Get("Grayscale"),".Filters","Filters",default(ShortcutKey),default(ShortcutKey),true);
			ToolBar.Add("~Sepia","Sepia","~SepiaHelp",ImageManager.Get("Sepia"),".Filters","Filters",default(ShortcutKey),default(ShortcutKey),true);
			ToolBar.Add("~Tint","Tint","~TintHelp",ImageManager.Get("Tint"),".Filters","Filters",default(ShortcutKey),default(ShortcutKey),true);
			ToolBar.Add("~Shadow","Shadow","~ShadowHelp",ImageManager.Get("Shadow"),".Filters","Filters",default(ShortcutKey),default(ShortcutKey),true);
			ToolBar.Add("~Noise","Noise","~NoiseHelp",ImageManager.Get("Noise"),".Filters","Filters",default(ShortcutKey),default(ShortcutKey),true);
			ToolBar.Add("~Negative","Negative","~NegativeHelp",ImageManager.Get("Negative"),".Filters","Filters",default(ShortcutKey),default(ShortcutKey),true);
			ToolBar.Add("~Brighten","Brighten","~BrightenHelp",ImageManager.Get("Brighten"),".Filters","Filters",default(ShortcutKey),default(ShortcutKey),true);
			ToolBar.Add("~Darken","Darken","~DarkenHelp",ImageManager.Get("Darken"),".Filters","Filters",default(ShortcutKey),default(ShortcutKey),true);
			ToolBar.Add("~IncreaseContrast","IncreaseContrast","~IncreaseContrastHelp",ImageManager.Get("IncreaseContrast"),".Filters","Filters",default(ShortcutKey),default(ShortcutKey),true);
			ToolBar.Add("~DecreaseContrast","DecreaseContrast","~DecreaseContrastHelp",ImageManager.Get("DecreaseContrast"),".Filters","Filters",default(ShortcutKey),default(ShortcutKey),true);
			ToolBar.Add("~TiltX","TiltX","~TiltXHelp",ImageManager.Get("TiltX"),".Filters","Filters",default(ShortcutKey),default(ShortcutKey),true);
			ToolBar.Add("~TiltY","TiltY","~TiltYHelp",ImageManager.Get("TiltY"),".Filters","Filters",default(ShortcutKey),default(ShortcutKey),true);
			
			
			MyImageEditor.BackColor = RenderColors.White;
			

			MyImageEditor.OnImport += new VEmpty(MyImageEditor_OnImport);

			// Nesting is viewer panel, then ruler, then editor. AutoCenter keeps the image centred
			// in the ruler.
			MyPanelImageViewer.Control = MyScrollImage;
			MyScrollImage.Control = MyImageEditor;
			MyScrollImage.AutoCenter = true;
			
			
			MyImageEditor.Focus();
		
			// The window cannot shrink below 400x300, opens with an 850x600 inner area, and then
			// LoadMax(true) is applied.
			MinimumSize = new System.Drawing.Size(400,300);
			
			SetInnerSize(new System.Drawing.Size(850,600));

			LoadMax(true);
		}
		#endregion
	}
}
