/*
 * Turns an SVG path or basic shape element into drawing layers of straight and curved lines. The
 * constructors read geometry, the optional transform, the id and the style from an XmlNode. For a
 * path, the "d" text is split into tokens and grouped by command letter. For a basic shape, the
 * same move, line, arc and close elements are built directly. Convert walks those elements,
 * tracking the current point and the subpath start, and emits DrawingLine objects through the
 * combined transform. It then applies fill, gradient and stroke, and merges the layer into one of
 * the last few layers of the DrawingData or appends it. A fill that needs a separate outline makes
 * Convert run a second time with ForceLinePath set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalneMex;
using ZalneMex.Render;
using System.IO;
using System.Xml;
using System.Drawing;
using ZalneMex.CustomValues;
using DalraNia.VectorDrawing;

namespace DalraNia.SVG {
	internal class SVGPath : ISVGObject {
		private SVGStyle MyStyle;
		
		private ISVGObject MyParent;
		private RenderMatrix MyTransform;
		private string MyId;
		private SVGStyleSheet MySS;
		/// <summary>
		/// Ordered path elements filled by whichever constructor runs. Convert reads them in this
		/// order and never changes the list.
		/// </summary>
		private List<ISVGElement> MyElements = new List<ISVGElement>();

		/// <summary>
		/// Set by Convert when an open path is treated as closed only so that it can be filled.
		/// That pass gets no border, and Convert then runs again to emit the outline.
		/// </summary>
		public bool RequiresLinePath = false;
		/// <summary>
		/// Set before the second, outline-only pass. It is never cleared, so later Convert calls on
		/// this object never auto-close an open path for filling.
		/// </summary>
		public bool ForceLinePath = false;

		/// <summary>
		/// Constructor for a path element. Without a "d" attribute no elements are loaded. The
		/// style is built last and receives this object as its owner.
		/// </summary>
		public SVGPath(XmlNode Node, ISVGObject NewParent, SVGStyleSheet SS) {
			MyParent = NewParent;
			MySS = SS;
			if(Node.Attributes["d"] != null) {
				LoadData(Node.Attributes["d"].Value);

			}
			if(Node.Attributes["transform"] != null) {
				MyTransform = SVGStyleSheet.LoadTransform(Node.Attributes["transform"].Value);
			}
			if(Node.Attributes["id"] != null) {
				MyId = Node.Attributes["id"].Value;
			}

			MyStyle = new SVGStyle(Node, this, SS);
		}

		/// <summary>
		/// Constructor for basic shapes. Name is compared in lower case to pick a loader; any other
		/// name leaves the element list empty. Transform, id and style are read the same way as for
		/// a path.
		/// </summary>
		public SVGPath(string Name, XmlNode Node, ISVGObject NewParent, SVGStyleSheet SS) {
			MyParent = NewParent;
			MySS = SS;
			switch(Tools.StringToLower(Name)) {
				case "rect":
					LoadRect(Node);
					break;
				case "line":
					LoadLine(Node);
					break;
				case "circle":
					LoadCircle(Node);
					break;
				case "ellipse":
					LoadEllipse(Node);
					break;
				case "polyline":
					LoadPolyline(Node);
					break;
				case "polygon":
					LoadPolygon(Node);
					break;
			}
			if(Node.Attributes["transform"] != null) {
				MyTransform = SVGStyleSheet.LoadTransform(Node.Attributes["transform"].Value);
			}
			if(Node.Attributes["id"] != null) {
				MyId = Node.Attributes["id"].Value;
			}

			MyStyle = new SVGStyle(Node, this, SS);
		}

		public string Id {
			get {
				return MyId;
			}
		}

		public ISVGObject Parent {
			get {
				return MyParent;
			}
		}

		#region Shape loading
		/// <summary>
		/// Missing attributes count as 0. The outline starts at the top edge and runs clockwise
		/// through the four sides.
		/// </summary>
		private void LoadRect(XmlNode Node) {
			double X = 0;
			double Y = 0;
			double Width = 0;
			double Height = 0;
			double RX = 0;
			double RY = 0;
			if(Node.Attributes["x"] != null) {
				X = Tools.ToDouble(Node.Attributes["x"].Value);
			}
			if(Node.Attributes["y"] != null) {
				Y = Tools.ToDouble(Node.Attributes["y"].Value);
			}
			if(Node.Attributes["rx"] != null) {
				RX = Tools.ToDouble(Node.Attributes["rx"].Value);
			}
			if(Node.Attributes["ry"] != null) {
				RY = Tools.ToDouble(Node.Attributes["ry"].Value);
			}
			if(Node.Attributes["width"] != null) {
				Width = Tools.ToDouble(Node.Attributes["width"].Value);
			}
			if(Node.Attributes["height"] != null) {
				Height = Tools.ToDouble(Node.Attributes["height"].Value);
			}

			// Each radius is clamped to between 0 and half the matching side. Example: width 100,
			// height 40, rx 30 and ry 30 gives rx 30 and ry 20.
			if(RX > Width / 2) {
				RX = Width / 2;
			} else if(RX < 0) {
				RX = 0;
			}
			if(RY > Height / 2) {
				RY = Height / 2;
			} else if(RY < 0) {
				RY = 0;
			}

			// If either radius ends up 0, the corners are square. Giving rx alone therefore yields
			// square corners here.
			if(RX == 0 || RY == 0) {
				MyElements.Add(new SVGMoveElement(X, Y));
				MyElements.Add(new SVGLineElement(X + Width, Y));
				MyElements.Add(new SVGLineElement(X + Width, Y + Height));
				MyElements.Add(new SVGLineElement(X, Y + Height));
				MyElements.Add(new SVGCloseElement());
			}else{
				MyElements.Add(new SVGMoveElement(X + RX, Y));
				MyElements.Add(new SVGLineElement(X + Width - RX, Y));
				MyElements.Add(new SVGArcElement(X + Width, Y + RY, RX, RY, 0, false, true));
				MyElements.Add(new SVGLineElement(X + Width, Y + Height - RY));
				MyElements.Add(new SVGArcElement(X + Width - RX, Y + Height, RX, RY, 0, false, true));
				MyElements.Add(new SVGLineElement(X + RX, Y + Height));
				MyElements.Add(new SVGArcElement(X, Y + Height - RY, RX, RY, 0, false, true));
				MyElements.Add(new SVGLineElement(X, Y + RY));
				MyElements.Add(new SVGArcElement(X + RX, Y, RX, RY, 0, false, true));
				MyElements.Add(new SVGCloseElement());
			}
		}

		/// <summary>
		/// A line is an open subpath of one segment, so Convert draws it as lines unless the fill
		/// rules close it.
		/// </summary>
		private void LoadLine(XmlNode Node) {
			double X1 = 0;
			double Y1 = 0;
			double X2 = 0;
			double Y2 = 0;
			if(Node.Attributes["x1"] != null) {
				X1 = Tools.ToDouble(Node.Attributes["x1"].Value);
			}
			if(Node.Attributes["y1"] != null) {
				Y1 = Tools.ToDouble(Node.Attributes["y1"].Value);
			}
			if(Node.Attributes["x2"] != null) {
				X2 = Tools.ToDouble(Node.Attributes["x2"].Value);
			}
			if(Node.Attributes["y2"] != null) {
				Y2 = Tools.ToDouble(Node.Attributes["y2"].Value);
			}

			MyElements.Add(new SVGMoveElement(X1, Y1));
			MyElements.Add(new SVGLineElement(X2, Y2));
		}

		/// <summary>
		/// Starts at the top point (CX, CY-R) and draws four quarter arcs: to the right, the
		/// bottom, the left and back to the top. A close element then ends the subpath.
		/// </summary>
		private void LoadCircle(XmlNode Node) {
			double CX = 0;
			double CY = 0;
			double R = 0;
			if(Node.Attributes["cx"] != null) {
				CX = Tools.ToDouble(Node.Attributes["cx"].Value);
			}
			if(Node.Attributes["cy"] != null) {
				CY = Tools.ToDouble(Node.Attributes["cy"].Value);
			}
			if(Node.Attributes["r"] != null) {
				R = Tools.ToDouble(Node.Attributes["r"].Value);
			}

			MyElements.Add(new SVGMoveElement(CX, CY - R));
			MyElements.Add(new SVGArcElement(CX + R, CY, R, R, 0, false, true));
			MyElements.Add(new SVGArcElement(CX, CY + R, R, R, 0, false, true));
			MyElements.Add(new SVGArcElement(CX - R, CY, R, R, 0, false, true));
			MyElements.Add(new SVGArcElement(CX, CY - R, R, R, 0, false, true));
			MyElements.Add(new SVGCloseElement());
		}

		/// <summary>
		/// Same four-arc pattern as the circle, using RX horizontally and RY vertically.
		/// </summary>
		private void LoadEllipse(XmlNode Node) {
			double CX = 0;
			double CY = 0;
			double RX = 0;
			double RY = 0;
			if(Node.Attributes["cx"] != null) {
				CX = Tools.ToDouble(Node.Attributes["cx"].Value);
			}
			if(Node.Attributes["cy"] != null) {
				CY = Tools.ToDouble(Node.Attributes["cy"].Value);
			}
			if(Node.Attributes["rx"] != null) {
				RX = Tools.ToDouble(Node.Attributes["rx"].Value);
			}
			if(Node.Attributes["ry"] != null) {
				RY = Tools.ToDouble(Node.Attributes["ry"].Value);
			}

			MyElements.Add(new SVGMoveElement(CX, CY - RY));
			MyElements.Add(new SVGArcElement(CX + RX, CY, RX, RY, 0, false, true));
			MyElements.Add(new SVGArcElement(CX, CY + RY, RX, RY, 0, false, true));
			MyElements.Add(new SVGArcElement(CX - RX, CY, RX, RY, 0, false, true));
			MyElements.Add(new SVGArcElement(CX, CY - RY, RX, RY, 0, false, true));
			MyElements.Add(new SVGCloseElement());
		}

		/// <summary>
		/// Unlike the polygon loader, no close element is added, so the result stays open. A single
		/// point gives only a move.
		/// </summary>
		private void LoadPolyline(XmlNode Node) {
			List<PointF> Points = new List<PointF>();
			if(Node.Attributes["points"] != null) {
				Points = ParsePoints(Node.Attributes["points"].Value);
			}
			if(Points.Count > 0) {
				MyElements.Add(new SVGMoveElement(Points[0].X, Points[0].Y));
				for(int i = 1; i < Points.Count; i++) {
					MyElements.Add(new SVGLineElement(Points[i].X, Points[i].Y));
				}
			}
		}

		/// <summary>
		/// Same as the polyline loader, but the subpath is closed after the last point.
		/// </summary>
		private void LoadPolygon(XmlNode Node) {
			List<PointF> Points = new List<PointF>();
			if(Node.Attributes["points"] != null) {
				Points = ParsePoints(Node.Attributes["points"].Value);
			}
			if(Points.Count > 0) {
				MyElements.Add(new SVGMoveElement(Points[0].X, Points[0].Y));
				for(int i = 1; i < Points.Count; i++) {
					MyElements.Add(new SVGLineElement(Points[i].X, Points[i].Y));
				}
				MyElements.Add(new SVGCloseElement());
			}
		}

		/// <summary>
		/// Tokenizes a points list into x,y pairs. X says whether characters go to the x buffer
		/// (sb) or the y buffer (tsb). A pair is emitted when a comma, a new sign or whitespace
		/// follows a non-empty y. A trailing lone x is dropped.
		/// </summary>
		private List<PointF> ParsePoints(string Value) {
			List<PointF> Points = new List<PointF>();
			if(!string.IsNullOrEmpty(Value)) {
				StringBuilder sb = new StringBuilder();
				StringBuilder tsb = new StringBuilder();
				bool X = true;
				bool LastE = false;

				// The loop runs one step past the end with a virtual space, which flushes the last
				// pair. Example: "10,20 30-5" yields (10,20) and then (30,-5).
				for(int Pos = 0; Pos < Value.Length + 1; Pos++) {
					char Chr;
					if(Pos == Value.Length) {
						Chr = ' ';
					} else {
						Chr = Value[Pos];
					}
					switch(Chr) {
						case ',':
							if(X) {
								X = false;
								LastE = false;
							} else {
								X = true;
								LastE = false;
								Points.Add(new PointF((float)Tools.ToDouble(sb.ToString()), (float)Tools.ToDouble(tsb.ToString())));
								sb.Length = 0;
								tsb.Length = 0;
							}
							break;
						case '-':
						case '+':
							// A sign right after 'e' or 'E' belongs to the exponent and stays in
							// the current number, as in "1e-5".
							if(LastE) {
								LastE = false;
							} else {
								// A sign after a non-empty x starts the y value. A sign after a
								// non-empty y emits the pair and starts a new x.
								if((X) && (sb.Length > 0)) {
									X = false;
								} else if(tsb.Length > 0) {
									X = true;
									Points.Add(new PointF((float)Tools.ToDouble(sb.ToString()), (float)Tools.ToDouble(tsb.ToString())));
									sb.Length = 0;
									tsb.Length = 0;
								}
							}

							if(X) {
								sb.Append(Chr);
							} else {
								tsb.Append(Chr);
							}
							break;
						case (char)13:
						case (char)10:
						case (char)9:
						case ' ':
							// Whitespace after a y value ends the point. Whitespace after an x
							// value switches to y. Extra whitespace, such as after a comma, does
							// nothing.
							if((!X) && (tsb.Length > 0)) {
								X = true;
								LastE = false;
								Points.Add(new PointF((float)Tools.ToDouble(sb.ToString()), (float)Tools.ToDouble(tsb.ToString())));
								sb.Length = 0;
								tsb.Length = 0;
							} else if((X) && (sb.Length > 0)) {
								X = false;
								LastE = false;
							}
							break;
						default:
							if((Chr == 'e') || (Chr == 'E')) {
								LastE = true;
							}
							if(X) {
								sb.Append(Chr);
							} else {
								tsb.Append(Chr);
							}
							break;
					}
				}
			}
			return Points;
		}
		#endregion

		public SVGStyle Style {
			get {
				return MyStyle;
			}
		}

		/// <summary>
		/// Takes token groups one at a time, each starting at a command letter, and builds one
		/// element per group. The letter is matched in lower case. Unknown letters are written out
		/// and skipped. The do-while runs once even with no tokens, but an empty group adds
		/// nothing.
		/// </summary>
		private void LoadData(string D) {
			List<string> MyPath = SplitData(D);
			int Pos = 0;
			do {
				List<string> MyData = GetDataElement(MyPath, ref Pos);
				if(MyData.Count > 0) {
					switch(Tools.StringToLower(MyData[0])) {
						case "m":
							MyElements.Add(new SVGMoveElement(MyData));
							break;
						case "l":
							MyElements.Add(new SVGLineElement(MyData));
							break;
						case "h":
							MyElements.Add(new SVGHLineElement(MyData));
							break;
						case "v":
							MyElements.Add(new SVGVLineElement(MyData));
							break;
						case "a":
							MyElements.Add(new SVGArcElement(MyData));
							break;
						case "c":
							MyElements.Add(new SVGCurveElement(MyData));
							break;
						case "s":
							MyElements.Add(new SVGCurveElement(MyData, true));
							break;
						case "q":
							MyElements.Add(new SVGQCurveElement(MyData));
							break;
						case "t":
							MyElements.Add(new SVGQCurveElement(MyData, true));
							break;
						case "z":
							MyElements.Add(new SVGCloseElement(MyData));
							break;
						default:
							Tools.WriteLine(D);
							Tools.WriteLine("Unknown path element " + MyData[0]);
							break;
					}
				}
			} while(Pos < MyPath.Count);
		}

		/// <summary>
		/// Splits path data into command letters and number strings. Example: "M10-5L3e-2,4"
		/// becomes "M", "10", "-5", "L", "3e-2", "4". 'e' and 'E' are always read as exponent
		/// marks, never as commands.
		/// </summary>
		private List<string> SplitData(string Data) {
			List<string> Result = new List<string>();
			StringBuilder sb = new StringBuilder();
			bool LastE = false;
			for(int Pos = 0; Pos < Data.Length; Pos++) {
				char Chr = Data[Pos];
				switch(Chr) {
					case ' ':
					case ',':
					case '\r':
					case '\n':
					case '\t':
						if(sb.Length > 0) {
							Result.Add(sb.ToString());
							sb.Length = 0;
							LastE = false;
						}
						break;
					case '-':
					case '+':
						// A sign ends the pending number and starts a new one, unless it follows
						// an exponent mark.
						if(LastE) {
							LastE = false;
						} else if(sb.Length > 0) {
							Result.Add(sb.ToString());
							sb.Length = 0;
							LastE = false;
						}
						sb.Append(Chr);
						break;
					case 'e':
					case 'E':
						LastE = true;
						sb.Append(Chr);
						break;
					default:
						// Every other letter is a command. It ends any pending number and becomes
						// a token of its own.
						if(char.IsLetter(Chr)) {
							if(sb.Length > 0) {
								Result.Add(sb.ToString());
								sb.Length = 0;
							}
							Result.Add(Chr.ToString());
						} else {
							sb.Append(Chr);
						}
						break;
				}
			}
			if(sb.Length > 0) {
				Result.Add(sb.ToString());
				sb.Length = 0;
				LastE = false;
			}
			return Result;
		}

		/// <summary>
		/// Skips tokens until the first one starting with a letter, then collects that letter and
		/// the tokens after it. Pos moves past every examined token but stops on the next letter,
		/// so the next call begins there. Empty tokens are skipped but still counted.
		/// </summary>
		private List<string> GetDataElement(List<string> P, ref int Pos) {
			List<string> Result = new List<string>();
			bool Found = false;
			for(int i = Pos; i < P.Count; i++) {
				if(P[i].Length > 0) {
					if(char.IsLetter(P[i][0])) {
						if(Found) {
							break;
						} else {
							Found = true;
						}
					}
					if(Found) {
						Result.Add(P[i]);
					}
				}
				Pos++;
			}
			return Result;
		}

		public void Convert(DrawingData Data, ConvertState State, int Quality) {
			// Restored before styling and merging, so a recursive outline pass starts from the
			// inherited transform again.
			RenderMatrix LastTransform = State.Transform; //Need to reset to this after.
			if(MyTransform != null) {
				// A copy is multiplied, so the matrix still held in LastTransform is not changed
				// in place.
				RenderMatrix RM = State.Transform.Duplicate();
				RM.Multiply(MyTransform);
				State.Transform = RM;
			}

			// Last control point, reflected by the smooth curve commands. Non-curve elements set
			// it to the current point, so a reflection then gives the current point itself.
			PointF LastP = new PointF();

			// CurX and CurY stay in untransformed path coordinates. The transform is applied only
			// when points go into DrawingLine objects through Trans.
			double CurX = 0;
			double CurY = 0;
			double StartX = 0;
			double StartY = 0;
			List<DrawingLine> MyLines = new List<DrawingLine>();
			// Never reset inside the loop. After the first closed subpath, every later flushed
			// subpath is added as a DrawingShape.
			bool Closed = false;

			float StartAngle = 0;
			float EndAngle = 0;

			// Collects every subpath of this path as one layer.
			DrawingLayer LastLayer = new DrawingLayer();
			for(int i = 0; i < MyElements.Count; i++) {
				ISVGElement MyElement = MyElements[i];
				switch(MyElement.Type) {
					case SVGElementTypes.Close:
						// Flushes the current subpath as a shape. The current point returns to the
						// subpath start even when no lines were pending.
						if(MyLines.Count > 0) {
							LastLayer.Add(new DrawingShape(MyLines));
							MyLines = new List<DrawingLine>();
							Closed = true;
						}
						CurX = StartX;
						CurY = StartY;
						LastP = new PointF((float)CurX, (float)CurY);
						break;
					case SVGElementTypes.Move:
						if(MyLines.Count > 0) {
							if(!Closed) {
								if(Tools.ToDoubleOrInt(MyLines[0].A.X) == Tools.ToDoubleOrInt(MyLines[MyLines.Count - 1].B.X) && Tools.ToDoubleOrInt(MyLines[0].A.Y) == Tools.ToDoubleOrInt(MyLines[MyLines.Count - 1].B.Y)) {
									Closed = true;
								}
							}
							if(!Closed) {
								// An earlier subpath with a visible fill colour or a fill
								// reference is kept as a shape so that it can be filled.
								if(Style.FillOpacity > 0 && Style.Fill.A > 0 || !string.IsNullOrEmpty(Style.FillId)) {
									Closed = true;
								}
							}
							if(Closed) {
								LastLayer.Add(new DrawingShape(MyLines));
							} else {
								LastLayer.Add(new DrawingLines(MyLines));
							}
							MyLines = new List<DrawingLine>();
						}
						SVGMoveElement SME = (SVGMoveElement)MyElement;
						// The first pair sets the start point. Further pairs become implicit
						// lines. Example: relative "m 10 10 5 0" starts at (10,10) and draws a
						// line to (15,10).
						if(SME.Count > 0) {
							if(MyElement.Relative) {
								CurX += SME[0].X;
								CurY += SME[0].Y;
							} else {
								CurX = SME[0].X;
								CurY = SME[0].Y;
							}
							// Remembered so that a close element returns the current point here.
							StartX = CurX;
							StartY = CurY;

							for(int j = 1; j < SME.Count; j++) {
								if(MyElement.Relative) {
									MyLines.Add(new DrawingLine(Trans(new PointF((float)CurX, (float)CurY), State), Trans(new PointF((float)(CurX + SME[j].X), (float)(CurY + SME[j].Y)), State)));
									CurX += SME[j].X;
									CurY += SME[j].Y;
								} else {
									MyLines.Add(new DrawingLine(Trans(new PointF((float)CurX, (float)CurY), State), Trans(new PointF((float)SME[j].X, (float)SME[j].Y), State)));
									CurX = SME[j].X;
									CurY = SME[j].Y;
								}
							}
						}
						LastP = new PointF((float)CurX, (float)CurY);
						break;
					case SVGElementTypes.Line:
						SVGLineElement SLE = (SVGLineElement)MyElement;
						// Every pair adds a segment, and relative pairs accumulate. Example:
						// relative "l 5 0 5 0" from (0,0) gives (0,0)-(5,0) and then (5,0)-(10,0).
						for(int j = 0; j < SLE.Count; j++) {
							if(MyElement.Relative) {
								MyLines.Add(new DrawingLine(Trans(new PointF((float)CurX, (float)CurY), State), Trans(new PointF((float)(CurX + SLE[j].X), (float)(CurY + SLE[j].Y)), State)));
								CurX += SLE[j].X;
								CurY += SLE[j].Y;
							} else {
								MyLines.Add(new DrawingLine(Trans(new PointF((float)CurX, (float)CurY), State), Trans(new PointF((float)SLE[j].X, (float)SLE[j].Y), State)));
								CurX = SLE[j].X;
								CurY = SLE[j].Y;
							}
						}
						LastP = new PointF((float)CurX, (float)CurY);
						break;
					case SVGElementTypes.HLine:
						SVGHLineElement SHLE = (SVGHLineElement)MyElement;
						// Only the X value is used; Y stays at the current point.
						if(MyElement.Relative) {
							MyLines.Add(new DrawingLine(Trans(new PointF((float)CurX, (float)CurY), State), Trans(new PointF((float)(CurX + SHLE.X), (float)CurY), State)));
							CurX += SHLE.X;
						} else {
							MyLines.Add(new DrawingLine(Trans(new PointF((float)CurX, (float)CurY), State), Trans(new PointF((float)SHLE.X, (float)CurY), State)));
							CurX = SHLE.X;
						}
						LastP = new PointF((float)CurX, (float)CurY);
						break;
					case SVGElementTypes.VLine:
						SVGVLineElement SVLE = (SVGVLineElement)MyElement;
						// Only the Y value is used; X stays at the current point.
						if(MyElement.Relative) {
							MyLines.Add(new DrawingLine(Trans(new PointF((float)CurX, (float)CurY), State), Trans(new PointF((float)CurX, (float)(CurY + SVLE.Y)), State)));
							CurY += SVLE.Y;
						} else {
							MyLines.Add(new DrawingLine(Trans(new PointF((float)CurX, (float)CurY), State), Trans(new PointF((float)CurX, (float)SVLE.Y), State)));
							CurY = SVLE.Y;
						}
						LastP = new PointF((float)CurX, (float)CurY);
						break;
					case SVGElementTypes.Arc:
						SVGArcElement SAE = (SVGArcElement)MyElement;
						// FindArc returns the centre and sets the start and sweep angles in
						// degrees for the segment from the current point to the endpoint. AddArc
						// then moves the current point to the computed end of the arc.
						for(int j = 0; j < SAE.Count; j++) {
							PointF Center;
							if(MyElement.Relative) {
								Center = FindArc(SAE[j], (float)CurX, (float)CurY, (float)(CurX + SAE[j].X), (float)(CurY + SAE[j].Y), ref StartAngle, ref EndAngle);
								AddArc(MyLines, State, ref CurX, ref CurY, SAE[j], Center, StartAngle, EndAngle, Quality);
							} else {
								Center = FindArc(SAE[j], (float)CurX, (float)CurY, (float)SAE[j].X, (float)SAE[j].Y, ref StartAngle, ref EndAngle);
								AddArc(MyLines, State, ref CurX, ref CurY, SAE[j], Center, StartAngle, EndAngle, Quality);
							}
						}
						LastP = new PointF((float)CurX, (float)CurY);
						break;
					case SVGElementTypes.Curve:

						SVGCurveElement SCE = (SVGCurveElement)MyElement;
						// The smooth form reads points two at a time. Its first control point is
						// the reflection of LastP about the current point: current (10,10) and
						// LastP (6,10) give (14,10). The full form reads three at a time. Leftover
						// points are ignored. AddCurve updates LastP.
						if(SCE.IsShorthand) {
							for(int j = 0; j < SCE.Count - 1; j += 2) {
								AddCurve(MyLines, State, ref CurX, ref CurY, ref LastP, SCE, new PointF((float)(CurX + CurX) - LastP.X, (float)(CurY + CurY) - LastP.Y), SCE[j], SCE[j + 1], Quality);
							}
						} else {
							for(int j = 0; j < SCE.Count - 2; j += 3) {
								AddCurve(MyLines, State, ref CurX, ref CurY, ref LastP, SCE, SCE[j], SCE[j + 1], SCE[j + 2], Quality);
							}
						}
						break;
					case SVGElementTypes.QCurve:
						SVGQCurveElement SQCE = (SVGQCurveElement)MyElement;
						// The smooth form uses one point per segment, with the control point
						// reflected from LastP. The full form reads pairs of control and end
						// points.
						if(SQCE.IsShorthand) {
							for(int j = 0; j < SQCE.Count; j++) {
								AddQCurve(MyLines, State, ref CurX, ref CurY, ref LastP, SQCE, new PointF((float)(CurX + CurX) - LastP.X, (float)(CurY + CurY) - LastP.Y), SQCE[j], Quality);
							}
						} else {
							for(int j = 0; j < SQCE.Count - 1; j += 2) {
								AddQCurve(MyLines, State, ref CurX, ref CurY, ref LastP, SQCE, SQCE[j], SQCE[j + 1], Quality);
							}
						}
						break;
				}
			}
			// From here on, Trans uses only the inherited transform. This includes the radial
			// gradient centre mapping below.
			State.Transform = LastTransform;
			if(MyLines.Count > 0) {
				// The last subpath gets the same closed tests as a flush on move. If it is closed
				// only to be filled, and this is not the outline pass, RequiresLinePath asks for
				// that pass.
				if(!Closed) {
					if(Tools.ToDoubleOrInt(MyLines[0].A.X) == Tools.ToDoubleOrInt(MyLines[MyLines.Count - 1].B.X) && Tools.ToDoubleOrInt(MyLines[0].A.Y) == Tools.ToDoubleOrInt(MyLines[MyLines.Count - 1].B.Y)) {
						Closed = true;
					}
				}
				if(!Closed) {
					if(Style.FillOpacity > 0 && Style.Fill.A > 0 || !string.IsNullOrEmpty(Style.FillId)) {
						if(!ForceLinePath) {
							Closed = true;
							RequiresLinePath = true;
						}
					}
				}
				IDrawingShape NewLayer = null;
				if(Closed) {
					NewLayer = new DrawingShape(MyLines);
				} else {
					NewLayer = new DrawingLines(MyLines);
				}
				LastLayer.Add(NewLayer);
			}
			if(Closed) {
				// The fill reference is looked up in the style sheet. A missing object or one of
				// another type leaves the layer's fill untouched. Opacities from 0 to 1 are scaled
				// to alpha values from 0 to 255.
				if(!string.IsNullOrEmpty(Style.FillId)) {
					ISVGObject G = MySS.GetObject(Style.FillId);
					if(G != null && G.Type == SVGObjectTypes.LinearGradient) {
						SVGLinearGradient Gr = (SVGLinearGradient)G;
						Gr.UpdateLink(MySS);
						LastLayer.FillType = DalraNia.Animation.FillTypes.Gradient;
						LastLayer.Color = Color.FromArgb((int)Math.Round(255.0 * Gr.StartOpacity), Gr.StartColor);
						LastLayer.GradientColor = Color.FromArgb((int)Math.Round(255.0 * Gr.EndOpacity), Gr.EndColor);
						LastLayer.GradientAngle = new Degrees(Gr.Angle);
					} else if(G != null && G.Type == SVGObjectTypes.RadialGradient) {
						LastLayer.Refresh();
						SVGRadialGradient Gr = (SVGRadialGradient)G;
						Gr.UpdateLink(MySS);
						LastLayer.FillType = DalraNia.Animation.FillTypes.RadialGradient;
						LastLayer.Color = Color.FromArgb((int)Math.Round(255.0 * Gr.StartOpacity), Gr.StartColor);
						LastLayer.GradientColor = Color.FromArgb((int)Math.Round(255.0 * Gr.EndOpacity), Gr.EndColor);
						// The radial centre becomes a percent offset from the middle of the layer
						// bounds, clamped to between -50 and 50. Example: bounds left 100, width
						// 200 and a mapped centre x of 250 give round(75) - 50 = 25.
						RectangleF Bounds = LastLayer.Bounds;

						double XX = 0;
						double YY = 0;
						if(Gr.CXPercent) {
							XX = Gr.CX - 50;
						} else {
							PointF P = Trans(new PointF((float)Gr.CX, 0), State);
							XX = (int)Math.Round((P.X - Bounds.Left) / Bounds.Width * 100) - 50;
						}
						if(Gr.CYPercent) {
							YY = Gr.CY - 50;
						} else {
							PointF P = Trans(new PointF(0, (float)Gr.CY), State);
							YY = (int)Math.Round((P.Y - Bounds.Top) / Bounds.Height * 100) - 50;
						}
						if(XX < -50) {
							XX = -50;
						} else if(XX > 50) {
							XX = 50;
						}
						if(YY < -50) {
							YY = -50;
						} else if(YY > 50) {
							YY = 50;
						}
						LastLayer.GradientCenterX = new Easing(XX);
						LastLayer.GradientCenterY = new Easing(YY);
					}
				} else {
					// A fully transparent fill colour switches filling off. Otherwise FillOpacity
					// sets the alpha: 0.5 gives Math.Round(127.5) = 128.
					if(Style.Fill.A == 0) {
						LastLayer.FillType = DalraNia.Animation.FillTypes.None;
					} else {
						LastLayer.Color = Color.FromArgb((int)Math.Round(Style.FillOpacity * 255), Style.Fill);
					}
				}
			}
			// No border is drawn during the fill-only pass or for a transparent stroke. The width
			// is rounded to an integer, so a width of 0.4 becomes 0 and also gives no border.
			if(Style.Stroke.A == 0 || RequiresLinePath) {
				LastLayer.BorderType = BorderTypes.None;
			} else {
				LastLayer.BorderColor = Color.FromArgb((int)Math.Round(Style.StrokeOpacity * 255), Style.Stroke);
				LastLayer.BorderWidth = (int)Math.Round(Style.StrokeWidth);
				if(LastLayer.BorderColor.A > 0 && LastLayer.BorderWidth > 0) {
					LastLayer.BorderType = BorderTypes.Color;
					// A dash shorter than 1.5 times the stroke width gives Dashed, and a longer
					// one gives DoubleDash. Example: for width 2, a dash of 2 gives Dashed and a
					// dash of 4 gives DoubleDash.
					if(Style.DashLength > 0) {
						if(Style.DashLength < Style.StrokeWidth * 1.5) {
							LastLayer.BorderType = BorderTypes.Dashed;
						} else {
							LastLayer.BorderType = BorderTypes.DoubleDash;
						}
					}
				} else {
					LastLayer.BorderType = BorderTypes.None;
				}
			}
			if(!string.IsNullOrEmpty(Id)) {
				// The suffix keeps the fill layer and the outline layer built from the same id
				// apart.
				if(RequiresLinePath) {
					LastLayer.Name = Id + "Fill";
				} else if(ForceLinePath) {
					LastLayer.Name = Id + "Line";
				} else {
					LastLayer.Name = Id;
				}
			}
			LastLayer.IsClosed = Closed;
			// A non-empty layer is merged into one of the last four layers of Data when its style
			// matches. A closed layer must not overlap the target, and no newer layer in between
			// may overlap it. After a merge, a pending outline pass runs before returning.
			if(LastLayer.Count > 0) {
				LastLayer.LightClean(Quality);
				if(Data.Count > 0) {
					if(Data[Data.Count - 1].MatchStyle(LastLayer)) {
						if(!Closed || !Data[Data.Count - 1].Overlap(LastLayer)) {
							for(int i = 0; i < LastLayer.Count; i++) {
								Data[Data.Count - 1].Add(LastLayer[i]);
							}
							if(RequiresLinePath) {
								ForceLinePath = true;
								RequiresLinePath = false;
								Convert(Data, State, Quality);
							}
							return;
						}
					}
					if(Data.Count > 1) {
						// In either two-pass mode, the second-to-last layer is tried here without
						// checking overlap with the last layer.
						if(ForceLinePath || RequiresLinePath) {
							if(Data[Data.Count - 2].MatchStyle(LastLayer)) {
								if(!Closed || !Data[Data.Count - 2].Overlap(LastLayer)) {
									for(int i = 0; i < LastLayer.Count; i++) {
										Data[Data.Count - 2].Add(LastLayer[i]);
									}
									if(RequiresLinePath) {
										ForceLinePath = true;
										RequiresLinePath = false;
										Convert(Data, State, Quality);
									}
									return;
								}
							}
						}
					}
					if(Data.Count > 1) {
						if(Data[Data.Count - 2].MatchStyle(LastLayer)) {
							if(!Closed || !Data[Data.Count - 2].Overlap(LastLayer)) {
								if(!Data[Data.Count - 1].Overlap(LastLayer)) {
									for(int i = 0; i < LastLayer.Count; i++) {
										Data[Data.Count - 2].Add(LastLayer[i]);
									}
									if(RequiresLinePath) {
										ForceLinePath = true;
										RequiresLinePath = false;
										Convert(Data, State, Quality);
									}
									return;
								}
							}
						}
					}
					if(Data.Count > 2) {
						if(Data[Data.Count - 3].MatchStyle(LastLayer)) {
							if(!Closed || !Data[Data.Count - 3].Overlap(LastLayer)) {
								if(!Data[Data.Count - 2].Overlap(LastLayer) && !Data[Data.Count - 1].Overlap(LastLayer)) {
									for(int i = 0; i < LastLayer.Count; i++) {
										Data[Data.Count - 3].Add(LastLayer[i]);
									}
									if(RequiresLinePath) {
										ForceLinePath = true;
										RequiresLinePath = false;
										Convert(Data, State, Quality);
									}
									return;
								}
							}
						}
					}
					if(Data.Count > 3) {
						if(Data[Data.Count - 4].MatchStyle(LastLayer)) {
							if(!Closed || !Data[Data.Count - 4].Overlap(LastLayer)) {
								if(!Data[Data.Count - 3].Overlap(LastLayer) && !Data[Data.Count - 2].Overlap(LastLayer) && !Data[Data.Count - 1].Overlap(LastLayer)) {
									for(int i = 0; i < LastLayer.Count; i++) {
										Data[Data.Count - 4].Add(LastLayer[i]);
									}
									if(RequiresLinePath) {
										ForceLinePath = true;
										RequiresLinePath = false;
										Convert(Data, State, Quality);
									}
									return;
								}
							}
						}
					}

				}
				// An unnamed layer gets a name from Data.FindName, which is told whether the layer
				// is closed.
				if(string.IsNullOrEmpty(LastLayer.Name)) {
					LastLayer.Name = Data.FindName(Closed);
				}
				Data.Add(LastLayer);
			}
			// Runs the outline pass after the fill layer has been appended. ForceLinePath stops
			// the recursion from asking again.
			if(RequiresLinePath) {
				ForceLinePath = true;
				RequiresLinePath = false;
				Convert(Data, State, Quality);
			}
		}

		/// <summary>
		/// Maps one point through whatever State.Transform holds at the time of the call.
		/// </summary>
		private PointF Trans(PointF P, ConvertState State) {
			PointF[] A = new PointF[1] { P };
			State.Transform.TransformPoints(A);
			return A[0];
		}

		public void Render(RenderGraphics Canvas) {
		}

		/// <summary>
		/// Samples the quadratic curve from t = 0 up to just below 1, then adds the exact endpoint
		/// at t = 1. In relative form, the end point, and the control point unless it was
		/// reflected, are offset by the current point. LastP and the current point are updated for
		/// the next command.
		/// </summary>
		private void AddQCurve(List<DrawingLine> MyLines, ConvertState State, ref double X, ref double Y, ref PointF ControlPoint, SVGQCurveElement Curve, PointF P1, PointF P0, int Quality) {
			PointF P = new PointF((float)X, (float)Y);
			PointF P11 = new PointF((float)P1.X, (float)P1.Y);
			PointF P00 = new PointF((float)P0.X, (float)P0.Y);
			if(Curve.Relative) {
				if(!Curve.IsShorthand) {
					P11.X += (float)X;
					P11.Y += (float)Y;
				}
				P00.X += (float)X;
				P00.Y += (float)Y;
			}
			ControlPoint = P11;
			double HQ = 0.01;
			double LQ = 0.5;
			double Guess = 20;
			// The step is 20 divided by the largest distance between the start, control and end
			// points, then limited and adjusted for Quality. Example: a distance of 200 at Quality
			// 50 gives a step of 0.1, about ten samples. A zero distance gives infinity, which is
			// clamped to 0.5.
			double GA = GetDirAmount(HQ, LQ, Guess / Dist(P, P11, P00), Quality);

			List<PointF> NewLines = new List<PointF>();
			NewLines.Add(Trans(new PointF((float)X, (float)Y), State));
			PointF LastPt = new PointF();
			for(double i = 0; i < 1.0; i += GA) {
				LastPt.X = (float)((1 - i) * (1 - i) * P.X + 2 * (1 - i) * i * P11.X + i * i * P00.X);
				LastPt.Y = (float)((1 - i) * (1 - i) * P.Y + 2 * (1 - i) * i * P11.Y + i * i * P00.Y);
				NewLines.Add(Trans(new PointF((float)LastPt.X, (float)LastPt.Y), State));
			}
			double i12 = 1;

			LastPt.X = (float)((1 - i12) * (1 - i12) * P.X + 2 * (1 - i12) * i12 * P11.X + i12 * i12 * P00.X);
			LastPt.Y = (float)((1 - i12) * (1 - i12) * P.Y + 2 * (1 - i12) * i12 * P11.Y + i12 * i12 * P00.Y);
			NewLines.Add(Trans(new PointF((float)LastPt.X, (float)LastPt.Y), State));

			X = LastPt.X;
			Y = LastPt.Y;

			AddPointCurve(MyLines, NewLines);
		}

		/// <summary>
		/// Returns the largest distance between any two of the given points, or 0 for fewer than
		/// two points.
		/// </summary>
		private double Dist(params PointF[] A) {
			double Result = 0;
			double L = 0;
			for(int i = 0; i < A.Length - 1; i++) {
				for(int j = 1; j < A.Length; j++) {
					if(i != j) {
						L = Math.Sqrt((A[i].X - A[j].X) * (A[i].X - A[j].X) + (A[i].Y - A[j].Y) * (A[i].Y - A[j].Y));
						if(L > Result) {
							Result = L;
						}
					}
				}
			}
			return Result;
		}

		/// <summary>
		/// Clamps Guess to between HQ and LQ, then moves it toward HQ for Quality above 50 or
		/// toward LQ below 50. Example: Guess 0.1 and Quality 75 give 0.1 - 0.09 * 0.5 = 0.055.
		/// Quality 100 gives HQ and Quality 0 gives LQ.
		/// </summary>
		private double GetDirAmount(double HQ, double LQ, double Guess, double Quality) {
			if(Guess < HQ) {
				Guess = HQ;
			}
			if(Guess > LQ) {
				Guess = LQ;
			}
			if(Quality > 50) {
				return Guess - (Guess - HQ) * ((Quality - 50) / 50);
			} else {
				return Guess + (LQ - Guess) * ((50 - Quality) / 50);
			}
		}

		/// <summary>
		/// Cubic version of the quadratic sampler. Here t runs down from 1 to 0 because B1 weights
		/// the start point and B4 the end point. The second control point goes back through
		/// ControlPoint so that a following smooth curve can reflect it.
		/// </summary>
		private void AddCurve(List<DrawingLine> MyLines, ConvertState State, ref double X, ref double Y, ref PointF ControlPoint, SVGCurveElement Curve, PointF P1, PointF P2, PointF P0, int Quality) {
			PointF P = new PointF((float)X, (float)Y);
			PointF P11 = new PointF((float)P1.X, (float)P1.Y);
			PointF P22 = new PointF((float)P2.X, (float)P2.Y);
			PointF P00 = new PointF((float)P0.X, (float)P0.Y);
			if(Curve.Relative) {
				if(!Curve.IsShorthand) {
					P11.X += (float)X;
					P11.Y += (float)Y;
				}
				P22.X += (float)X;
				P22.Y += (float)Y;
				P00.X += (float)X;
				P00.Y += (float)Y;
			}
			ControlPoint = P22;
			double HQ = 0.01;
			double LQ = 0.5;
			double Guess = 20;
			double GA = GetDirAmount(HQ, LQ, Guess / Dist(P, P11, P22, P00), Quality);

			List<PointF> NewLines = new List<PointF>();
			NewLines.Add(Trans(new PointF((float)X, (float)Y), State));
			PointF LastPt = new PointF();
			for(double t = 1; t > 0; t -= GA) {
				LastPt.X = (float)(P.X * B1(t) + P11.X * B2(t) + P22.X * B3(t) + P00.X * B4(t));
				LastPt.Y = (float)(P.Y * B1(t) + P11.Y * B2(t) + P22.Y * B3(t) + P00.Y * B4(t));
				NewLines.Add(Trans(new PointF((float)LastPt.X, (float)LastPt.Y), State));
			}
			double tt = 0;

			LastPt.X = (float)(P.X * B1(tt) + P11.X * B2(tt) + P22.X * B3(tt) + P00.X * B4(tt));
			LastPt.Y = (float)(P.Y * B1(tt) + P11.Y * B2(tt) + P22.Y * B3(tt) + P00.Y * B4(tt));
			NewLines.Add(Trans(new PointF((float)LastPt.X, (float)LastPt.Y), State));

			X = LastPt.X;
			Y = LastPt.Y;

			AddPointCurve(MyLines, NewLines);
		}

		/// <summary>
		/// The four cubic weights, with t measured from the end of the curve. They always sum to 1.
		/// At t = 0.5 they are 0.125, 0.375, 0.375 and 0.125.
		/// </summary>
		private double B1(double t) {
			return t * t * t;
		}

		private double B2(double t) {
			return 3 * t * t * (1 - t);
		}

		private double B3(double t) {
			return 3 * t * (1 - t) * (1 - t);
		}

		private double B4(double t) {
			return (1 - t) * (1 - t) * (1 - t);
		}

		/// <summary>
		/// When the radii differ by less than 1, the sweep is cut into pieces of at most 90
		/// degrees. Each piece becomes a three-point curved DrawingLine through its start, middle
		/// and end angles. Example: a sweep of 135 degrees gives pieces of 90 and 45. A zero sweep
		/// adds nothing and leaves X and Y unchanged.
		/// </summary>
		private void AddArc(List<DrawingLine> MyLines, ConvertState State, ref double X, ref double Y, ArcPart Arc, PointF Center, float StartAngle, float SweepAngle, int Quality) {
			if(Arc.RX > Arc.RY - 1 && Arc.RX < Arc.RY + 1) {
				StartAngle = (StartAngle + (float)Arc.Rotation) / 180 * (float)Math.PI;
				SweepAngle = SweepAngle / 180 * (float)Math.PI;
				double EndAngle = StartAngle + SweepAngle;
				PointF[] NextP = new PointF[3];
				double MidAngle = 0;
				if(SweepAngle > 0) {
					for(double Angle = StartAngle; Angle < EndAngle; Angle += Math.PI / 2) {
						double Angle2 = Angle + Math.PI / 2;
						if(Angle2 > EndAngle) {
							Angle2 = EndAngle;
						}
						MidAngle = (Angle + Angle2) / 2;
						NextP[0] = Trans(new PointF((float)(Center.X + (float)(Arc.RX * Math.Cos(Angle))), (float)(Center.Y + (float)(Arc.RY * Math.Sin(Angle)))), State);
						NextP[1] = Trans(new PointF((float)(Center.X + (float)(Arc.RX * Math.Cos(MidAngle))), (float)(Center.Y + (float)(Arc.RY * Math.Sin(MidAngle)))), State);
						PointF P = new PointF((float)(Center.X + (float)(Arc.RX * Math.Cos(Angle2))), (float)(Center.Y + (float)(Arc.RY * Math.Sin(Angle2))));
						NextP[2] = Trans(P, State);
						MyLines.Add(new DrawingLine(NextP[0], NextP[1], NextP[2]));
						X = P.X;
						Y = P.Y;
					}

				} else {
					for(double Angle = StartAngle; Angle > EndAngle; Angle -= Math.PI / 2) {
						double Angle2 = Angle - Math.PI / 2;
						if(Angle2 < EndAngle) {
							Angle2 = EndAngle;
						}
						MidAngle = (Angle + Angle2) / 2;
						NextP[0] = Trans(new PointF((float)(Center.X + (float)(Arc.RX * Math.Cos(Angle))), (float)(Center.Y + (float)(Arc.RY * Math.Sin(Angle)))), State);
						NextP[1] = Trans(new PointF((float)(Center.X + (float)(Arc.RX * Math.Cos(MidAngle))), (float)(Center.Y + (float)(Arc.RY * Math.Sin(MidAngle)))), State);
						PointF P = new PointF((float)(Center.X + (float)(Arc.RX * Math.Cos(Angle2))), (float)(Center.Y + (float)(Arc.RY * Math.Sin(Angle2))));
						NextP[2] = Trans(P, State);
						MyLines.Add(new DrawingLine(NextP[0], NextP[1], NextP[2]));
						X = P.X;
						Y = P.Y;
					}
				}

				return;
			}
			// Elliptical case: points are sampled along the angle, rotated about the centre by the
			// arc rotation and then transformed. The step comes from 50 / (RX + RY); for example,
			// 250 at Quality 50 gives 0.2 radians. The loop steps backward for negative sweeps.
			StartAngle = StartAngle / 180 * (float)Math.PI;
			SweepAngle = SweepAngle / 180 * (float)Math.PI;
			double EndAngle2 = StartAngle + SweepAngle;
			double ArcAdd = GetDirAmount(0.02, 0.4, 50 / (Arc.RX + Arc.RY), Quality);
			double ActLen = ArcAdd;
			if(SweepAngle < 0) {
				ActLen = -ArcAdd;
			}
			List<PointF> NewLines = new List<PointF>();
			NewLines.Add(Trans(new PointF((float)X, (float)Y), State));
			RenderMatrix RM = new RenderMatrix();
			RM.RotateAt((float)Arc.Rotation, Center);
			PointF[] P2 = new PointF[1];
			for(double L = StartAngle; ((ActLen > 0 && L < EndAngle2) || (ActLen < 0 && L > EndAngle2)); L += ActLen) {
				P2[0] = new PointF(Center.X + (float)(Arc.RX * Math.Cos(L)), Center.Y + (float)(Arc.RY * Math.Sin(L)));
				RM.TransformPoints(P2);
				NewLines.Add(Trans(new PointF((float)P2[0].X, (float)P2[0].Y), State));
			}
			// The exact end angle is always added, so even a zero sweep yields a two-point
			// straight line.
			P2[0] = new PointF(Center.X + (float)(Arc.RX * Math.Cos(EndAngle2)), Center.Y + (float)(Arc.RY * Math.Sin(EndAngle2)));
			RM.TransformPoints(P2);
			NewLines.Add(Trans(new PointF((float)P2[0].X, (float)P2[0].Y), State));
			AddPointCurve(MyLines, NewLines);
			X = (float)P2[0].X;
			Y = (float)P2[0].Y;
		}

		/// <summary>
		/// Needs at least two points. The first pair becomes a straight line, then each next pair
		/// is a control point and an end point of a curved line. When the count is odd, the last
		/// point is left over and joined with a straight line.
		/// </summary>
		private void AddPointCurve(List<DrawingLine> MyLines, List<PointF> NewPoints) {
			double PX = NewPoints[1].X;
			double PY = NewPoints[1].Y;
			MyLines.Add(new DrawingLine(NewPoints[0], NewPoints[1], 0));
			if(NewPoints.Count > 2) {
				for(int N = 2; N < NewPoints.Count - 1; N += 2) {
					MyLines.Add(new DrawingLine(new PointF((float)PX, (float)PY), NewPoints[N], NewPoints[N + 1]));

					PX = NewPoints[N + 1].X;
					PY = NewPoints[N + 1].Y;
				}
			}
			if(NewPoints.Count > 0 && NewPoints.Count % 2 == 1) {
				MyLines.Add(new DrawingLine(new PointF((float)PX, (float)PY), NewPoints[NewPoints.Count - 1]));
				PX = NewPoints[NewPoints.Count - 1].X;
				PY = NewPoints[NewPoints.Count - 1].Y;
			}
		}

		/// <summary>
		/// Signed angle in radians from vector u to vector v. The size comes from the arccosine of
		/// the normalized dot product and the sign from the cross product. Example: u = (1,0) and v
		/// = (0,1) give +π/2, while v = (0,-1) gives -π/2.
		/// </summary>
		private double ArcRadian(double ux, double uy, double vx, double vy) {
			double d = ux * vx + uy * vy;
			double l = Math.Sqrt((ux * ux + uy * uy) * (vx * vx + vy * vy));
			double r = Math.Acos(d / l);
			if(ux * vy - uy * vx < 0) {
				r = -r;
			}
			return r;
		}

		/// <summary>
		/// Converts an arc given by two endpoints, radii, rotation and flags into a centre, a start
		/// angle and a sweep in degrees. M_PI holds a full turn, 2π. A zero radius returns the
		/// start point and leaves both angles unchanged.
		/// </summary>
		private PointF FindArc(ArcPart Arc, float x1, float y1, float x2, float y2, ref float StartAngle, ref float SweepAngle) {
			double M_PI = Math.PI * 2;
			double RX = Arc.RX;
			double RY = Arc.RY;
			double cx, cy, t1, td;
			double ang = Arc.Rotation / 180 * Math.PI;
			// Brings the rotation into the range above -2π and up to 0. This gives the same sine
			// and cosine.
			while(ang < 0) {
				ang += M_PI;
			}
			while(ang > 0) {
				ang -= M_PI;
			}
			bool is_large = Arc.LargeArc;
			bool sweep = Arc.Sweep;
			if(RX == 0 || RY == 0) {
				return new PointF(x1, y1);
			}

			double s_ang = Math.Sin(ang);
			double c_ang = Math.Cos(ang);

			// Half the difference and the midpoint of the endpoints. The difference is rotated
			// into the ellipse's own axes before solving for the centre.
			double xp = (x1 - x2) / 2;
			double yp = (y1 - y2) / 2;
			double mpx = (x1 + x2) / 2;
			double mpy = (y1 + y2) / 2;

			double rpx = c_ang * xp + s_ang * yp;
			double rpy = c_ang * yp - s_ang * xp;
			double num = RX * RY;
			double dx = RX * rpy;
			double dy = RY * rpx;
			double z = dx * dx + dy * dy;

			// When the radii are too small to reach both endpoints, the ratio is not positive. The
			// root is then 0 and the centre falls on the midpoint.
			double relation = (num * num - z) / z;
			double sq;
			if(relation > 0) {
				sq = Math.Sqrt(relation);
			} else {
				sq = 0;
			}
			// Of the two possible centres, equal large-arc and sweep flags select the one on the
			// negative side of the root.
			if(is_large == sweep) {
				sq = -sq;
			}
			double cpx = sq * dx / RY;
			double cpy = -sq * dy / RX;
			cx = c_ang * cpx - s_ang * cpy + mpx;
			cy = s_ang * cpx + c_ang * cpy + mpy;
			double ux = (rpx - cpx) / RX;
			double uy = (rpy - cpy) / RY;
			double vx = (rpx + cpx) / RX;
			double vy = (rpy + cpy) / RY;
			// t1 is the angle from the x axis to the start vector u. td is the turn from u to -v,
			// wrapped into one turn and made negative when sweep is false. Example: u = (1,0) and
			// -v = (0,1) give 90 degrees with sweep, or -270 without.
			t1 = ArcRadian(1, 0, ux, uy);
			td = ArcRadian(ux, uy, -vx, -vy);
			while(td > M_PI) {
				td -= M_PI;
			}
			while(td < 0) {
				td += M_PI;
			}
			if(!sweep) {
				td -= M_PI;
			}
			t1 = t1 * 180 / Math.PI;
			td = td * 180 / Math.PI;
			StartAngle = (float)t1;
			SweepAngle = (float)td;
			return new PointF((float)cx, (float)cy);
		}

		/// <summary>
		/// Lets callers that switch on Type, such as the gradient lookup above, recognize this
		/// object as a path.
		/// </summary>
		public SVGObjectTypes Type {
			get { return SVGObjectTypes.Path; }
		}
	}
}
