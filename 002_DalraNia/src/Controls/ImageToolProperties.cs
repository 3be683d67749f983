/*
 * Keeps the image editor's current tool and its drawing settings. The constructor loads each
 * setting from SoftwareSettings, and each setter writes the new value back. Each public setter
 * follows the same path: assign the field, announce the property name through
 * GlobalChange.ChangeValue, store the value under its own ImageTool key, then call
 * SoftwareSettings.Save. The read-only Is… properties build gates from CurrentTool, BorderType and
 * FillType, and the Editable attributes name those gates in Requires. Which settings apply
 * therefore depends on the chosen tool and on the fill and border types.
 */
using System;
using System.Drawing;
using ZalneMex;
using DalraNia.Animation;
using ZalneMex.Utilities;
using ZalneMex.Controls;
using ZalneMex.CustomValues;

namespace DalraNia.Controls
{
	class ImageToolProperties
	{
		#region MyData

		private System.Drawing.Color MyColor = IconColors.Blue;
		private System.Drawing.Color MyBorderColor = IconColors.DarkBlue;
		private System.Drawing.Color MyGradientColor = IconColors.LightBlue;
		private FillTypes MyFillType = FillTypes.None;
		/// <summary>
		/// No initializer, so if the stored ImageToolBorderType text does not parse this stays at
		/// the enum's default value.
		/// </summary>
		private BorderTypes MyBorderType;
		private int MyBorderWidth = 1;
		private int MyWidth = 20;
		private Degrees MyGradientAngle = new Degrees(0);
		private Easing MyGradientCenterX = new Easing(0);
		private Easing MyGradientCenterY = new Easing(0);
		private bool MyClose;
		private ImageCuts MyShape = ImageCuts.DrawBox;
		private Percent MyOpacity = new Percent(100);
		private Percent MyTolerance = new Percent(25);
		/// <summary>
		/// No initializer either; an unparsable ImageTool setting leaves it at the enum's default
		/// value.
		/// </summary>
		private ImageTools MyCurrentTool;

		#endregion
		#region Constructor

		public ImageToolProperties()
		{
			// Enum.Parse throws when the stored text names no member of the enum. The empty catch
			// swallows that, and the field keeps the value it already held.
			try
			{
				this.MyCurrentTool = (ImageTools)Enum.Parse(typeof(ImageTools), SoftwareSettings.GetString("ImageTool", "Draw"));
			}
			catch
			{
			}
			try
			{
				this.MyShape = (ImageCuts)Enum.Parse(typeof(ImageCuts), SoftwareSettings.GetString("ImageToolShape", "DrawBox"));
			}
			catch
			{
			}
			// The second argument of each Get call matches the field initializer above.
			this.MyClose = SoftwareSettings.GetBoolean("ImageToolClose", false);
			this.MyColor = SoftwareSettings.GetColor("ImageToolColor", IconColors.Blue);
			this.MyBorderColor = SoftwareSettings.GetColor("ImageToolBorderColor", IconColors.DarkBlue);
			this.MyGradientColor = SoftwareSettings.GetColor("ImageToolGradientColor", IconColors.LightBlue);
			try
			{
				this.MyFillType = (FillTypes)Enum.Parse(typeof(FillTypes), SoftwareSettings.GetString("ImageToolFillType", "None"));
			}
			catch
			{
			}
			try
			{
				this.MyBorderType = (BorderTypes)Enum.Parse(typeof(BorderTypes), SoftwareSettings.GetString("ImageToolBorderType", "Solid"));
			}
			catch
			{
			}
			this.MyBorderWidth = SoftwareSettings.GetInteger("ImageToolBorderWidth", 1);
			this.MyWidth = SoftwareSettings.GetInteger("ImageToolWidth", 20);
			// Degrees and Easing are rebuilt from doubles here, matching the SetDouble calls on
			// value.Value in their setters.
			this.MyGradientAngle = new Degrees(SoftwareSettings.GetDouble("ImageToolGradientAngle", 0));
			this.MyGradientCenterX = new Easing(SoftwareSettings.GetDouble("ImageToolGradientCenterX", 0));
			this.MyGradientCenterY = new Easing(SoftwareSettings.GetDouble("ImageToolGradientCenterY", 0));
			// Opacity and Tolerance are stored as integers and wrapped back into Percent; their
			// setters write them with an (int) cast.
			this.MyOpacity = new Percent((int)SoftwareSettings.GetInteger("ImageToolOpacity", 100));
			this.MyTolerance = new Percent((int)SoftwareSettings.GetInteger("ImageToolTolerance", 25));
		}

		#endregion
		#region Properties

		/// <summary>
		/// Joins these in order, with no separators: the tool name, the three colours as converted
		/// by Tools.FromColor, border type, border width, gradient angle, both gradient centres and
		/// Width. FillType, Shape, Close, Opacity and Tolerance are not part of it.
		/// </summary>
		public string ToolStringCode
		{
			get
			{
				return this.MyCurrentTool + Tools.FromColor(this.Color) + Tools.FromColor(this.BorderColor) + Tools.FromColor(this.GradientColor) + this.BorderType + this.BorderWidth + this.GradientAngle + this.GradientCenterX + this.GradientCenterY + this.Width;
			}
		}

		#region Tools

		public ImageTools CurrentTool
		{
			get
			{
				return this.MyCurrentTool;
			}
			// There is no equality check here, unlike the other setters. Assigning the current
			// tool again still announces the change and saves the settings.
			set
			{
				this.MyCurrentTool = value;
				GlobalChange.ChangeValue(this, "CurrentTool");
				SoftwareSettings.SetString("ImageTool", value.ToString());
				SoftwareSettings.Save();
			}
		}
		/// <summary>
		/// True for the four drawing tools only; most fill and border settings list it in Requires.
		/// </summary>
		public bool IsDrawing
		{
			get
			{
				return this.CurrentTool == ImageTools.Draw || this.CurrentTool == ImageTools.DrawBox || this.CurrentTool == ImageTools.DrawCircle || this.CurrentTool == ImageTools.DrawLine;
			}
		}
		/// <summary>
		/// Draw and ColorDropper always count, while box, circle and line count only when
		/// BorderType is not None. BorderColor is gated by this.
		/// </summary>
		public bool IsDrawingOrDrop
		{
			get
			{
				return this.CurrentTool == ImageTools.Draw || this.CurrentTool == ImageTools.ColorDropper || (this.BorderType != BorderTypes.None && (this.CurrentTool == ImageTools.DrawBox || this.CurrentTool == ImageTools.DrawCircle || this.CurrentTool == ImageTools.DrawLine));
			}
		}
		/// <summary>
		/// FloodFill and ColorDropper always count, while the four drawing tools count only when
		/// FillType is not None. For example, Draw with FillType None gives false, and Color is
		/// gated by this.
		/// </summary>
		public bool IsDrawingOrDropOrFill
		{
			get
			{
				return this.CurrentTool == ImageTools.FloodFill || this.CurrentTool == ImageTools.ColorDropper || (this.FillType != FillTypes.None && (this.CurrentTool == ImageTools.Draw || this.CurrentTool == ImageTools.DrawBox || this.CurrentTool == ImageTools.DrawCircle || this.CurrentTool == ImageTools.DrawLine));
			}
		}
		/// <summary>
		/// True only for Cutout and Crop; Shape lists it in Requires.
		/// </summary>
		public bool IsCut
		{
			get
			{
				return (this.CurrentTool == ImageTools.Cutout || this.CurrentTool == ImageTools.Crop);
			}
		}
		[Editable(Requires = new string[]
		{
			"IsCut"
		}, Help = "~ShapeHelp")]
		public ImageCuts Shape
		{
			get
			{
				return this.MyShape;
			}
			set
			{
				// An unchanged value skips the whole block, so nothing is announced and nothing is
				// saved.
				if (this.MyShape != value)
				{
					this.MyShape = value;

					// The string passed to ChangeValue is the property's own name, as in every
					// other setter.
					GlobalChange.ChangeValue(this, "Shape");
					SoftwareSettings.SetString("ImageToolShape", value.ToString());
					SoftwareSettings.Save();
				}
			}
		}

		#endregion
		#region Fills

		[Editable(Requires = new string[]
		{
			"IsDrawing"
		}, Help = "~FillTypeHelp")]
		public FillTypes FillType
		{
			get
			{
				return this.MyFillType;
			}
			set
			{
				if (this.MyFillType != value)
				{
					this.MyFillType = value;
					GlobalChange.ChangeValue(this, "FillType");
					SoftwareSettings.SetString("ImageToolFillType", value.ToString());
					SoftwareSettings.Save();
				}
			}
		}

		/// <summary>
		/// RequiresValue pairs FillType with Gradient here, while the two centre properties pair it
		/// with RadialGradient.
		/// </summary>
		[Editable(Requires = new string[]
		{
			"IsDrawing"
		}, RequiresValue = new string[]
		{
			"FillType",
			"Gradient"
		}, Help = "~GradientAngleHelp")]
		public Degrees GradientAngle
		{
			get
			{
				return this.MyGradientAngle;
			}
			set
			{
				if (this.MyGradientAngle != value)
				{
					this.MyGradientAngle = value;
					GlobalChange.ChangeValue(this, "GradientAngle");
					SoftwareSettings.SetDouble("ImageToolGradientAngle", value.Value);
					SoftwareSettings.Save();
				}
			}
		}
		[Editable(Requires = new string[]
		{
			"IsDrawing"
		}, Min = -50, Max = 50, RequiresValue = new string[]
		{
			"FillType",
			"RadialGradient"
		}, Help = "~GradientCenterXHelp")]
		public Easing GradientCenterX
		{
			get
			{
				return this.MyGradientCenterX;
			}
			set
			{
				if (this.MyGradientCenterX != value)
				{
					this.MyGradientCenterX = value;
					GlobalChange.ChangeValue(this, "GradientCenterX");
					SoftwareSettings.SetDouble("ImageToolGradientCenterX", value.Value);
					SoftwareSettings.Save();
				}
			}
		}
		[Editable(Requires = new string[]
		{
			"IsDrawing"
		}, Min = -50, Max = 50, RequiresValue = new string[]
		{
			"FillType",
			"RadialGradient"
		}, Help = "~GradientCenterYHelp")]
		public Easing GradientCenterY
		{
			get
			{
				return this.MyGradientCenterY;
			}
			set
			{
				if (this.MyGradientCenterY != value)
				{
					this.MyGradientCenterY = value;
					GlobalChange.ChangeValue(this, "GradientCenterY");
					SoftwareSettings.SetDouble("ImageToolGradientCenterY", value.Value);
					SoftwareSettings.Save();
				}
			}
		}

		[Editable(Requires = new string[]
		{
			"IsDrawingOrDropOrFill"
		}, AllowAlpha = true, Help = "~ColorHelp")]
		public System.Drawing.Color Color
		{
			get
			{
				return this.MyColor;
			}
			set
			{
				if (this.MyColor != value)
				{
					this.MyColor = value;
					GlobalChange.ChangeValue(this, "Color");
					SoftwareSettings.SetColor("ImageToolColor", value);
					SoftwareSettings.Save();
				}
			}
		}
		/// <summary>
		/// True for Gradient and RadialGradient. GradientColor lists both this and IsDrawing in
		/// Requires.
		/// </summary>
		public bool IsGradientFill
		{
			get
			{
				return (this.FillType == FillTypes.Gradient || this.FillType == FillTypes.RadialGradient);
			}
		}
		[Editable(AllowAlpha = true, Requires = new string[]
		{
			"IsDrawing",
			"IsGradientFill"
		}, Help = "~GradientColorHelp")]
		public System.Drawing.Color GradientColor
		{
			get
			{
				return this.MyGradientColor;
			}
			set
			{
				if (this.MyGradientColor != value)
				{
					this.MyGradientColor = value;
					GlobalChange.ChangeValue(this, "GradientColor");
					SoftwareSettings.SetColor("ImageToolGradientColor", value);
					SoftwareSettings.Save();
				}
			}
		}
		
		#endregion
		#region Borders

		[Editable(Requires = new string[]
		{
			"IsDrawing"
		}, Help = "~BorderTypeHelp")]
		public BorderTypes BorderType
		{
			get
			{
				return this.MyBorderType;
			}
			set
			{
				if (this.MyBorderType != value)
				{
					this.MyBorderType = value;
					GlobalChange.ChangeValue(this, "BorderType");
					SoftwareSettings.SetString("ImageToolBorderType", value.ToString());
					SoftwareSettings.Save();
				}
			}
		}
		[Editable(Requires = new string[]
		{
			"IsDrawingOrDrop"
		}, AllowAlpha = true, Help = "~BorderColorHelp")]
		public System.Drawing.Color BorderColor
		{
			get
			{
				return this.MyBorderColor;
			}
			set
			{
				if (this.MyBorderColor != value)
				{
					this.MyBorderColor = value;
					GlobalChange.ChangeValue(this, "BorderColor");
					SoftwareSettings.SetColor("ImageToolBorderColor", value);
					SoftwareSettings.Save();
				}
			}
		}
		[Editable(Requires = new string[]
		{
			"IsDrawing"
		}, Min = 0, Max = 100, RequiresValue = new string[]
		{
			"BorderType",
			"!None"
		}, Help = "~BorderWidthHelp")]
		public int BorderWidth
		{
			get
			{
				return this.MyBorderWidth;
			}
			set
			{
				if (this.MyBorderWidth != value)
				{
					this.MyBorderWidth = value;
					GlobalChange.ChangeValue(this, "BorderWidth");
					SoftwareSettings.SetInteger("ImageToolBorderWidth", value);
					SoftwareSettings.Save();
				}
			}
		}
		[Editable(Min = 1, Max = 100, RequiresValue = new string[]
		{
			"CurrentTool",
			"Erase"
		}, Help = "~OpacityHelp")]
		public Percent Opacity
		{
			get
			{
				return this.MyOpacity;
			}
			set
			{
				if (this.MyOpacity != value)
				{
					this.MyOpacity = value;
					GlobalChange.ChangeValue(this, "Opacity");
					// Saved as an integer through the (int) cast, the same way the constructor
					// reads it with GetInteger.
					SoftwareSettings.SetInteger("ImageToolOpacity", (int)value);
					SoftwareSettings.Save();
				}
			}
		}
		/// <summary>
		/// Unlike Opacity, the attribute sets IsPercent to false with a range of 0 to 255. The
		/// value still goes through the same Percent and (int) path.
		/// </summary>
		[Editable(Min = 0, Max = 255, IsPercent = false, RequiresValue = new string[]
		{
			"CurrentTool",
			"FloodFill"
		}, Help = "~ToleranceHelp")]
		public Percent Tolerance
		{
			get
			{
				return this.MyTolerance;
			}
			set
			{
				if (this.MyTolerance != value)
				{
					this.MyTolerance = value;
					GlobalChange.ChangeValue(this, "Tolerance");
					SoftwareSettings.SetInteger("ImageToolTolerance", (int)value);
					SoftwareSettings.Save();
				}
			}
		}
		[Editable(Min = 1, Max = 100, RequiresValue = new string[]
		{
			"CurrentTool",
			"Erase"
		}, Help = "~ImageToolWidthHelp")]
		public int Width
		{
			get
			{
				return this.MyWidth;
			}
			set
			{
				if (this.MyWidth != value)
				{
					this.MyWidth = value;
					GlobalChange.ChangeValue(this, "Width");
					SoftwareSettings.SetInteger("ImageToolWidth", value);
					SoftwareSettings.Save();
				}
			}
		}
		[Editable(Requires = new string[]
		{
			"IsDrawing"
		}, Help = "~CloseShapeHelp")]
		public bool Close
		{
			get
			{
				return this.MyClose;
			}
			set
			{
				if (this.MyClose != value)
				{
					this.MyClose = value;
					GlobalChange.ChangeValue(this, "Close");
					SoftwareSettings.SetBoolean("ImageToolClose", value);
					SoftwareSettings.Save();
				}
			}
		}
		#endregion
		#endregion
	}
}
