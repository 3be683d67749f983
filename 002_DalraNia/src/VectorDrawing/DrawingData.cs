/*
 * Holds a vector drawing as an ordered list of layers plus grid settings (size, visibility,
 * snapping and colour), loads it from the program's own XML format or from SVG, and writes it back
 * in either format. Loaders read grid attributes first, then build layers from Layer nodes; Shape
 * or Lines nodes that come before any Layer go into a layer created for them. Every loader ends by
 * refreshing all layers. GetBounds merges layer bounds, and SaveSVG uses the result for its canvas
 * size and offset. The undo interfaces insert and remove layers through AddItem and RemoveItem.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using ZalneMex;
using ZalneMex.Languages;
using ZalneMex.Utilities;
using DalraNia.Animation;
using DalraNia.SVG;

namespace DalraNia.VectorDrawing
{
	class DrawingData : IUndoItemList , IUndoNamedItem
	{
		List<DrawingLayer>	MyLayers		= new List<DrawingLayer>();
		int					MyGridSize		= 10;
		bool				MyShowGrid		= true;
		bool				MySnapToGrid;
		/// <summary>
		/// Static field initializers run before instance ones, so this default is set in time.
		/// ToXml omits gridcolor when it equals the default, so the default must stay the same for
		/// saved files to read back unchanged.
		/// </summary>
		Color				MyGridColor		= MyDefaultGridColor;
		static Color        MyDefaultGridColor = IconColors.LightBlue;

		public DrawingData(ISceneHolder NewMovie)
		{
			if (NewMovie != null)
			{
				MyGridSize = NewMovie.GridSize;
				MyGridColor = NewMovie.GridColor;
			}
		}

		public DrawingData()
		{
		}

		public DrawingData(string Filename, int Quality)
		{
			// The name is lowercased, so the extension check ignores case. Any other ending leaves
			// an empty drawing with default grid settings.
			if (Tools.StringToLower(Filename).EndsWith("hdrw")) LoadDrarevexDrawing(Filename);
			else if (Tools.StringToLower(Filename).EndsWith("svg")) LoadSVG(Filename, Quality);
		}

		private void LoadSVG(string Filename, int Quality)
		{
			string T = Tools.Load(Filename);
			
			SVGGroup G = new SVGGroup();
			G.LoadFromXml(T);

			// Conversion fills this drawing's layers at the given Quality. Refresh then brings
			// every layer up to date.
			G.Convert(this, Quality);
			Refresh();
		}

		private void LoadDrarevexDrawing(string Filename)
		{
			string T = Tools.Load(Filename);

			XmlDocument xml = new XmlDocument();
			xml.LoadXml(T);

			// Only a root named Drawing is read; for anything else the drawing stays empty, though
			// Refresh still runs.
			if (xml.DocumentElement.Name == "Drawing")
			{
				// The root's first child is the Data element that ToXml writes. Grid attributes
				// come from it, and its children are walked in order.
				XmlNode N = xml.DocumentElement.FirstChild;
				DrawingLayer Layer = null;

				if (N != null)
				{
					LoadGrid(N);

					for (XmlNode N1 = N.FirstChild; N1 != null; N1 = N1.NextSibling)
					{
						if (N1.Name == "Layer")
						{
							Layer = new DrawingLayer(N1);
							// FindName only sees layers added so far, so a generated name is
							// unique among earlier layers only.
							if (Layer.Name == null) Layer.Name = FindName(Layer.IsClosed);
							MyLayers.Add(Layer);
						}
						else if (N1.Name == "Shape")
						{
							// Later Shape or Lines nodes join whichever layer was made last,
							// closed or not.
							if (Layer == null)
							{
								Layer = new DrawingLayer();
                                Layer.Name = this.FindName(true);
								Layer.LoadStyle(N);
								Layer.IsClosed = true;
								MyLayers.Add(Layer);
							}

							Layer.Add(new DrawingShape(N1));
						}
						else if (N1.Name == "Lines")
						{
							if (Layer == null)
							{
								Layer = new DrawingLayer();
                                Layer.Name = this.FindName(false);
								Layer.LoadStyle(N);
								Layer.IsClosed = false;
								MyLayers.Add(Layer);
							}
							Layer.Add(new DrawingLines(N1));
                        }
					}
				}
			}

			Refresh();
		}

		public DrawingData(XmlNode N)
		{
			LoadGrid(N);

			DrawingLayer Layer = null;

			for (XmlNode N1 = N.FirstChild; N1 != null; N1 = N1.NextSibling)
			{	
				if (N1.Name == "Layer")
				{
					Layer = new DrawingLayer(N1);
					if (Layer.Name == null) Layer.Name = FindName(Layer.IsClosed);
					MyLayers.Add(Layer);
				}
				else if (N1.Name == "Shape")
				{
					if (Layer == null)
					{
						Layer = new DrawingLayer();
						Layer.Name = FindName(true);
						// Unlike the file loader, which takes the style from the Data node itself,
						// this constructor takes implicit-layer style from the parent of N.
						Layer.LoadStyle(N.ParentNode);
						Layer.IsClosed = true;
						MyLayers.Add(Layer);
					}
					
					Layer.Add(new DrawingShape(N1));
				}
				else if (N1.Name == "Lines")
				{
					if (Layer == null)
					{
						Layer = new DrawingLayer();
						Layer.Name = FindName(false);
						Layer.LoadStyle(N.ParentNode);
						Layer.IsClosed = false;
						MyLayers.Add(Layer);
					}
					Layer.Add(new DrawingLines(N1));
				}
			}

			Refresh();
		}

		/// <summary>
		/// Each setting changes only when its attribute is present. Otherwise the field keeps its
		/// initial value: grid shown, size 10, no snapping, default colour.
		/// </summary>
		void LoadGrid(XmlNode Root)
		{
			if (Root.Attributes["showgrid"] != null)
				MyShowGrid = Convert.ToBoolean(Root.Attributes["showgrid"].Value);

			if (Root.Attributes["snaptogrid"] != null)
				MySnapToGrid = Convert.ToBoolean(Root.Attributes["snaptogrid"].Value);

			if (Root.Attributes["gridcolor"] != null)
				MyGridColor = Tools.ToColor(Root.Attributes["gridcolor"].Value, MyDefaultGridColor);

			if (Root.Attributes["gridsize"] != null)
				MyGridSize = Tools.ToInt(Root.Attributes["gridsize"].Value);
		}

		/// <summary>
		/// Builds the localized word plus the smallest counter that no layer name matches. The
		/// do-while rescans because raising n can collide with a name already passed. Example: with
		/// Shape1, Shape3 and Shape2 in that order, the first pass reaches n=3, the second reaches
		/// n=4, and the third finds nothing, giving Shape4.
		/// </summary>
		public string FindName(bool IsClosed)
		{
			int n = 1;
			bool found = false;
			string S = null;
            if (IsClosed) S = Lang.Get("Shape");
            else S = Lang.Get("Line");

            do
            {
                found = false;
                for (int i = 0; i < MyLayers.Count; i++)
                {
                    if (MyLayers[i].Name == S + n)
                    {
                        n++;
                        found = true;
                    }
                }

            } while (found);

            return S + n;
		}

		/// <summary>
		/// Sums the item counts of all layers.
		/// </summary>
		public int CountLines
		{
			get 
			{
				int Count = 0;
				for (int i = 0; i < MyLayers.Count; i++)
				{
					Count += MyLayers[i].Count;
				}

				return Count;
			}
		}

		public void Clear()
		{
			MyLayers.Clear();
		}

		public void Scale(double ScaleX, double ScaleY)
		{
			for (int i = 0; i < MyLayers.Count; i++)
			{
				MyLayers[i].Scale(ScaleX, ScaleY);
				MyLayers[i].Refresh();
			}
		}

		public void Refresh()
		{
			for (int i = 0; i < MyLayers.Count; i++)
			{
				MyLayers[i].Refresh();
			}
		}

		/// <summary>
		/// Starts from layer 0's bounds even when it is empty; later layers count only if they hold
		/// items. Each right or bottom edge further out widens R, and each left or top edge further
		/// out moves it. Example: R=(0,0,10,10) and R1=(5,-4,20,6) give (0,-4,25,14).
		/// </summary>
		public Rectangle GetBounds()
		{
			RectangleF R = new RectangleF();

			if (MyLayers.Count > 0) R = MyLayers[0].Bounds;

			RectangleF R1;
			for (int i = 1; i < MyLayers.Count; i++)
			{
				if (MyLayers[i].Count > 0)
				{
					R1 = MyLayers[i].Bounds;
					if (R1.Right > R.Right) R.Width += R1.Right - R.Right;
					if (R1.Bottom > R.Bottom) R.Height += R1.Bottom - R.Bottom;
					if (R1.Left < R.Left)
					{
						R.Width += R.Left - R1.Left;
						R.X = R1.Left;
					}
					if (R1.Top < R.Top)
					{
						R.Height += R.Top - R1.Top;
						R.Y = R1.Top;
					}
				}
			}

			// The widest border among non-empty layers whose border is not Invisible becomes the
			// minimum width and height.
			int MaxBorder = 0;
			int LayerBorder = 0;
			for (int i = 0; i < Count; i++)
			{
				if (MyLayers[i].Count > 0 && MyLayers[i].BorderType != BorderTypes.Invisible)
				{
					LayerBorder = MyLayers[i].BorderWidth;
					if (LayerBorder > MaxBorder) MaxBorder = LayerBorder;
				}
			}

			if (R.Width < MaxBorder) R.Width = MaxBorder;
			if (R.Height < MaxBorder) R.Height = MaxBorder;

			// Zero sizes become 1, so an empty drawing still yields a 1x1 rectangle.
			if (R.Width == 0) R.Width = 1;
			if (R.Height == 0) R.Height = 1;

			return new Rectangle((int)R.Left, (int)R.Top, (int)R.Width, (int)R.Height);
		}

		/// <summary>
		/// Copies grid settings, duplicates each layer in order, then refreshes the copies.
		/// </summary>
		public DrawingData(DrawingData NewData)
		{
			this.MyGridColor = NewData.GridColor;
			this.MyGridSize = NewData.GridSize;
			this.MyShowGrid = NewData.ShowGrid;
			this.MySnapToGrid = NewData.SnapToGrid;

			for (int i = 0; i < NewData.Count; i++)
			{
				Add(NewData[i].Duplicate());
			}

			Refresh();
		}

		public DrawingData Duplicate()
		{
			return new DrawingData(this);
		}

		/// <summary>
		/// True only when grid settings and layer count agree and every layer matches its
		/// counterpart at the same index.
		/// </summary>
		public bool Match(DrawingData NewData)
		{
			if (MyGridSize != NewData.GridSize) return false;
			if (MyGridColor != NewData.GridColor) return false;
			if (MyShowGrid != NewData.ShowGrid) return false;
			if (MySnapToGrid != NewData.SnapToGrid) return false;
			if (MyLayers.Count != NewData.Count) return false;

			for (int i = 0; i < MyLayers.Count; i++)
			{
				if (!MyLayers[i].Match(NewData[i])) return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the first layer in list order, skipping CurrentLayer, that has an item whose
		/// Contains gives an index above -1 at X,Y. The grab kind is discarded; null means no hit.
		/// </summary>
		public DrawingLayer FindNewLayer(int X, int Y, DrawingLayer CurrentLayer)
		{
			DrawingLayer L;
			LineGrabs LG = LineGrabs.None;
			for (int i = 0; i < MyLayers.Count; i++)
			{
				L = MyLayers[i];
				if (L != CurrentLayer)
				{
					for (int a = 0; a < L.Count; a++)
					{
						if (L[a].Contains(X, Y, out LG) > -1)
						{
							return L;
						}
					}
				}
			}

			return null;
		}

		public int GridSize
		{
			get { return MyGridSize; }
			set { MyGridSize = value; }
		}

		public bool ShowGrid
		{
			get { return MyShowGrid; }
			set { MyShowGrid = value; }
		}

		public bool SnapToGrid
		{
			get { return MySnapToGrid; }
			set { MySnapToGrid = value; }
		}

		public Color GridColor
		{
			get { return MyGridColor; }
			set { MyGridColor = value; }
		}

		public int Count
		{
			get { return MyLayers.Count; }
		}

		public void Add(DrawingLayer NewLayer)
		{
			MyLayers.Add(NewLayer);
		}

		public void Add(int Index, DrawingLayer NewLayer)
		{
			MyLayers.Insert(Index, NewLayer);
		}

		public void Remove(int Index)
		{
			MyLayers.RemoveAt(Index); 
		}

		/// <summary>
		/// Fails if any layer already has NewName, including when it equals OldName. Otherwise
		/// renames every layer called OldName.
		/// </summary>
		public bool RenameItem(string OldName, string NewName)
		{
			for (int i = 0; i < MyLayers.Count; i++)
			{
				if (MyLayers[i].Name == NewName) return false;
			}

			for (int i = 0; i < MyLayers.Count; i++)
			{
				if (MyLayers[i].Name == OldName) MyLayers[i].Name = NewName;
			}

			return true;
		}

		public DrawingLayer this[int Index]
		{
			get {return MyLayers[Index]; }
		}

		/// <summary>
		/// Walks layers from last to first and cleans each.
		/// </summary>
		public void Clean()
		{
			DrawingLayer L = null;
			for (int a = MyLayers.Count - 1; a >= 0; a--)
			{
				L = MyLayers[a];
				L.Clean();
			}

		}

		/// <summary>
		/// Wraps the Data element in a Drawing root, the layout LoadDrarevexDrawing expects.
		/// </summary>
		public void SaveDrarevex(string Filename)
		{
			System.Text.StringBuilder Text = new System.Text.StringBuilder();

			Text.Append("<Drawing>\r\n");
			Text.Append(ToXml());
			Text.Append("</Drawing>\r\n");

			Tools.Save(Filename, Text.ToString());
		}

		public void SaveSVG(string Filename)
		{
			System.Text.StringBuilder Text = new System.Text.StringBuilder();

			Rectangle R = GetBounds();

			Text.Append("<?xml version=\"1.0\"?>\r\n");
			Text.Append("<!DOCTYPE svg PUBLIC \"-//W3C//DTD SVG 1.1//EN\" \"http://www.w3.org/Graphics/SVG/1.1/DTD/svg11.dtd\">\r\n");
			// Canvas size comes from GetBounds, and its left and top are passed on to every layer.
			Text.Append("<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"" + R.Width + "\" height=\"" + R.Height + "\">\r\n");

			Text.Append(ToSVG(R.Left, R.Top));

			Text.Append("</svg>\r\n");

			Tools.Save(Filename, Text.ToString());
		}

		public String ToSVG(int Left, int Top)
		{
			System.Text.StringBuilder Text = new System.Text.StringBuilder();

			for (int i = 0; i < MyLayers.Count; i++)
			{
				// Layers receive a 1-based position.
				Text.Append( MyLayers[i].ToSVG(Left, Top, i + 1));
			}

			return Text.ToString();
		}

		public string ToXml()
		{
			System.Text.StringBuilder Text = new System.Text.StringBuilder();

			Text.Append("\t<Data");
			// Only values that differ from the field defaults are written; LoadGrid keeps those
			// defaults when an attribute is missing.
			if (!ShowGrid) Text.Append(" showgrid=\"" + ShowGrid + "\"");
			if (GridSize != 10) Text.Append(" gridsize=\"" + GridSize + "\"");
			if (SnapToGrid) Text.Append(" snaptogrid=\"" + SnapToGrid + "\"");
			if (GridColor != MyDefaultGridColor) Text.Append(" gridcolor=\"" + Tools.FromColor(GridColor) + "\"");
			Text.Append(">\r\n");

			for (int i = 0; i < MyLayers.Count; i++ )
			{
				Text.Append(MyLayers[i].ToXml());
			}

			Text.Append("\t</Data>\r\n");

			return Text.ToString();
		}

		public override string ToString()
		{
			return "DrawingData[" + MyLayers.Count + " layers]";
		}

        /// <summary>
        /// A non-layer item throws InvalidCastException from the cast.
        /// </summary>
        public void AddItem(int Index, object NewItem)
        {
            MyLayers.Insert(Index, (DrawingLayer)NewItem);
        }

        public void RemoveItem(object NewItem)
        {
            MyLayers.Remove((DrawingLayer)NewItem);
        }

        /// <summary>
        /// A drawing reports no parent, and the setter ignores any value.
        /// </summary>
        public object ParentItem
        {
            get { return null; }
            set { }
        }

    }
}
