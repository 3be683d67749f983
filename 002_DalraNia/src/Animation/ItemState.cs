/*
 * Holds a sprite's position, size, rotation, skew, opacity and visibility as script-visible
 * properties. The constructor seeds them from the sprite's first frame when that frame sits at
 * time zero; otherwise the defaults stand: a 100 by 100 box centred at the origin, unrotated,
 * unskewed, fully opaque and visible. X and Y are the centre of the box, which SetBounds converts
 * from a top-left corner.
 */
namespace DalraNia.Animation
{
	using System;

	using ZalneMex;
	using ZalneMex.Languages;
	using ZalneMex.Controls;
	
	internal class ItemState : DalraNia.Scripting.Objects.IDeclaredName
	{
		private double MyAngle = 0;
		private double MyX = 0;
		private double MyY = 0;
		private double MySkewX = 0;
		private double MySkewY = 0;
		private double MyWidth = 100;
		private double MyHeight = 100;
		private double MyOpacity = 100;
		private bool MyVisible = true;
	
		public ItemState(Sprite NewSprite)
		{
			if (NewSprite.Count>0)
			{
				Frame F = NewSprite[0];
				// Only a first frame at time zero seeds the state, so a sprite whose first key
				// frame comes later keeps the defaults.
				if (F.Time==0)
				{
					// Zoom factors become percentages, so a ZoomX of 1.5 gives a Width of 150.
					MyWidth = F.ZoomX*100;
					MyHeight = F.ZoomY*100;
					MyX = F.X;
					MyY = F.Y;
					MyAngle = F.Angle;
					MyOpacity = F.Opacity;
					MyVisible = F.Visible;
					// Skew is copied only for sprites that allow it and otherwise stays 0.
					if (NewSprite.AllowSkew)
					{
						MySkewX = F.SkewX;
						MySkewY = F.SkewY;
					}
				}
			}
		}
		
		[DalraNia.Scripting.Objects.Declared(Foreign=true)]
		public void SetBounds(double NewLeft, double NewTop, double NewWidth, double NewHeight)
		{
			MyWidth = NewWidth;
			MyHeight = NewHeight;
			// Stores the centre, so SetBounds(10, 20, 100, 50) gives X = 60 and Y = 45.
			MyX = NewLeft+(MyWidth/2);
			MyY = NewTop+(MyHeight/2);
		}
		
		[DalraNia.Scripting.Objects.Declared(Foreign=true)]
		public void SetCenter(double NewX, double NewY)
		{
			MyX = NewX;
			MyY = NewY;
		}

		[DalraNia.Scripting.Objects.Declared(Foreign=true)]
		public double X
		{
			get
			{
				return MyX;
			}
			set
			{
				MyX = value;
			}
		}

		[DalraNia.Scripting.Objects.Declared(Foreign=true)]
		public double Y
		{
			get
			{
				return MyY;
			}
			set
			{
				MyY = value;
			}
		}
		
		[DalraNia.Scripting.Objects.Declared(Foreign=true)]
		public double Width
		{
			get
			{
				return MyWidth;
			}
			set
			{
				MyWidth = value;
			}
		}
		
		[DalraNia.Scripting.Objects.Declared(Foreign=true)]
		public double Height
		{
			get
			{
				return MyHeight;
			}
			set
			{
				MyHeight = value;
			}
		}
		
		[DalraNia.Scripting.Objects.Declared(Foreign=true)]
		public double Angle
		{
			get
			{
				return MyAngle;
			}
			set
			{
				MyAngle = value;
			}
		}
		
		[DalraNia.Scripting.Objects.Declared(Foreign=true)]
		public double Opacity
		{
			get
			{
				return MyOpacity;
			}
			set
			{
				// The range is inclusive, so 0 and 100 are accepted; any other value throws and
				// leaves the old opacity in place.
				if (value>=0 && value<=100)
				{
					MyOpacity = value;
				}
				else
				{
					throw new Exception(Lang.Get("ErrorPropertySet", Lang.Get("Opacity") ));
				}
			}
		}
		
		[DalraNia.Scripting.Objects.Declared(Foreign=true)]
		public bool Visible
		{
			get
			{
				return MyVisible;
			}
			set
			{
				MyVisible = value;
			}
		}
		
		[DalraNia.Scripting.Objects.Declared(Foreign=true)]
		public double SkewX
		{
			get
			{
				return MySkewX;
			}
			set
			{
				MySkewX = value;
			}
		}
		
		[DalraNia.Scripting.Objects.Declared(Foreign=true)]
		public double SkewY
		{
			get
			{
				return MySkewY;
			}
			set
			{
				MySkewY = value;
			}
		}

		public string Name
		{
			get
			{
				return "Object";
			}
		}
	}
}
