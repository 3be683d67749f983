/*
 * Wraps a DrawingData object as a multi-shape library item. Every indexed accessor reads the shape
 * at that index of the data, and the size and bounds come from the data's overall bounds. Data
 * arrives from a Data child element, from a copied Drawing, or through the editable DrawingData
 * property, whose setter publishes the change. It leaves through SaveCustomContent, through a
 * standalone Drarevex file wrapped in a Drawing root, or through an SVG file chosen by extension.
 * The preview renders the drawing to a square image beside the script id text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Xml;
using DalraNia.Exporters;
using DalraNia.VectorDrawing;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Render;
using ZalneMex.Utilities;
using Color=System.Drawing.Color;

namespace DalraNia.Animation
{
	internal class Drawing : Shapes
	{
		private DrawingData MyData;

		public Drawing()
		{
		}
		public Drawing(XmlNode N)
			: base(N)
		{
		}
		public Drawing(Shapes NewDrawing)
			: base(NewDrawing)
		{
		}

		public override LibraryItemTypes Type
		{
			get
			{
				return LibraryItemTypes.Drawing;
			}
		}
		public override ILibraryItem Duplicate()
		{
			return new Drawing(this);
		}
		/// <summary>
		/// Without data the size falls back to 100 by 100. Otherwise it is the width and height of
		/// the data's overall bounds, and their position is ignored.
		/// </summary>
		public override Size DefaultSize
		{
			get
			{
				if (MyData != null)
				{
					Rectangle R = MyData.GetBounds();
					return new Size(R.Width, R.Height);
				}
				return new Size(100, 100);
			}
		}
		public override RenderImage GetEditorImage()
		{
			return ImageManager.Get("Drawing");
		}
		/// <summary>
		/// Ratio is not used here; the elements come straight from the shape at Index.
		/// </summary>
		public override List<ShapeElement> GetElements(int Index, double Ratio)
		{
			return MyData[Index].GetElements();
		}
		public override bool IsClosed(int Index)
		{
            return MyData[Index].IsClosed;
		}
		public override bool IsEmpty(int Index)
		{
            return MyData[Index].Count == 0;
		}
		public override Color BorderColor(int Index)
		{
            return MyData[Index].BorderColor;
		}
		public override Color GradientColor(int Index)
		{
            return MyData[Index].GradientColor;
		}
		public override Color Color(int Index)
		{
            return MyData[Index].Color;
		}
		public override BorderTypes BorderType(int Index)
		{
            return MyData[Index].BorderType;
		}
		public override int BorderWidth(int Index)
		{
            return MyData[Index].BorderWidth;
		}
        public override Degrees GradientAngle(int Index)
        {
            return MyData[Index].GradientAngle;
        }
        public override Easing GradientCenterX(int Index)
        {
            return MyData[Index].GradientCenterX;
        }
        public override Easing GradientCenterY(int Index)
        {
            return MyData[Index].GradientCenterY;
        }
		public override FillTypes FillType(int Index)
		{
            return MyData[Index].FillType;
		}
		/// <summary>
		/// Each float edge is cast to int, which truncates toward zero, so a Left of 2.7 and a
		/// Width of 10.9 become 2 and 10.
		/// </summary>
		public override Rectangle Bounds(int Index)
		{
            RectangleF R = MyData[Index].Bounds;
            return new Rectangle((int)R.Left, (int)R.Top, (int)R.Width, (int)R.Height);
		}
		public override Rectangle AllBounds
		{
			get
			{
				return MyData.GetBounds();
			}
		}

		[Editable(Custom = true, Icon = "DrawLine", Help = "~DrawingDataHelp")]
		public DrawingData DrawingData
		{
			get
			{
				return MyData;
			}
			set
			{
				// A change is announced only for a different reference. "Size" is announced too,
				// because Size is computed from this data's bounds and changes with it.
				if (MyData != value)
				{
					MyData = value;
					GlobalChange.ChangeValue(this, "DrawingData");
					GlobalChange.ChangeValue(this, "Size");
				}
			}
		}
        /// <summary>
        /// No field backs this value; it is recomputed from the data's bounds on each read.
        /// </summary>
        [Editable(ReadOnly = true, Help = "~SizeHelp")]
        public PixelSize Size
        {
            get
            {
                Rectangle R = MyData.GetBounds();
                return new PixelSize(R.Width, R.Height);
            }
        }
		public override int Count
		{
			get
			{
				return MyData.Count;
			}
		}
		/// <summary>
		/// Saves either a Drarevex Drawing (See DrawingData for details), or an SVG drawing
		/// </summary>
		public void Save(string Filename)
		{
			// The extension check ignores case, and any name that does not end in ".svg" is saved
			// in Drarevex format.
			if (Tools.StringToLower(Filename).EndsWith(".svg"))
			{
				SaveSVG(Filename);
			}
			else
			{
				SaveDrarevex(Filename);
			}
		}
		/// <summary>
		/// Without data nothing is written and no file is created.
		/// </summary>
		private void SaveSVG(string Filename)
		{
			if (MyData != null)
			{
				MyData.SaveSVG(Filename);
			}
		}
		/// <summary>
		/// Saves this Shape in Drarevex format
		/// </summary>
		private void SaveDrarevex(string Filename)
		{
			if (MyData != null)
			{
				// The data's XML goes between a Drawing open tag and close tag, each followed by
				// CRLF, and the whole text is then written in one call.
				StringBuilder Out = new StringBuilder();
				Out.Append("<Drawing>\r\n");
                Out.Append(MyData.ToXml());
				Out.Append("</Drawing>\r\n");
				Tools.Save(Filename, Out.ToString());
			}
		}
        /// <summary>
        /// Only the first child named Data is read. Finding it returns before the base loader runs,
        /// so base.LoadCustomValues runs only when no Data child exists.
        /// </summary>
        protected internal override void LoadCustomValues(XmlNode N)
        {
            for (XmlNode C = N.FirstChild; C != null; C = C.NextSibling)
            {
                if (C.Name == "Data")
                {
                    this.MyData = new DrawingData(C);
                    return;
                }
            }
            base.LoadCustomValues(N);
        }
        protected internal override void CopyCustomValues(Shapes NewShape)
        {
        	// The argument is the source, and its data is copied into this object. The cast throws
        	// InvalidCastException if the source is not a Drawing. Duplicate gives this object its
        	// own data rather than sharing the source's.
        	Drawing NewDrawing = (Drawing)NewShape;
            if (NewDrawing.DrawingData == null)
            {
                this.MyData = null;
            }
            else
            {
                this.MyData = NewDrawing.DrawingData.Duplicate();
            }
            base.CopyCustomValues(NewShape);
        }
        /// <summary>
        /// A null result means there is no data to save.
        /// </summary>
        protected internal override string SaveCustomContent()
        {
            if (this.MyData != null)
            {
                return this.MyData.ToXml();
            }
            return null;
        }

        public override void RenderPreview(RenderGraphics Canvas, System.Drawing.Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
        {
            // A 200 by 40 box gives a 38 by 38 square at (Left+1, Top+1) and a text area starting
            // at Left+44 with width 156. State must be the Library that PNGRender needs, and the
            // image is disposed right after it is drawn.
            System.Drawing.Rectangle R1 = new System.Drawing.Rectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
            RenderImage Img = PNGRender.Drawing((Library)State, this, new Size(R1.Width, R1.Height));
            Canvas.DrawImage(Img, R1);
            Img.Dispose();
            Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new System.Drawing.Rectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
        }
	}
}
