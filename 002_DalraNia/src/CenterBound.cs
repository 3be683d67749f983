namespace DalraNia {
	namespace Animation {

		// Holds a bounding box for an item, using centre and size
		class CenterBound {
			/// <summary>
			/// The edges lie half of Width and Height either side of the centre, so a bound of
			/// (50,50) (20,10) spans 40 to 60 across and 45 to 55 down.
			/// </summary>
			public double CenterX;
			public double CenterY;
			public double Width;
			public double Height;

			// Create a new bounds with zero values
			public CenterBound() {
			}

			// Create a new bounds instance
			public CenterBound(double NewCenterX, double NewCenterY, double NewWidth, double NewHeight) {
				CenterX = NewCenterX;
				CenterY = NewCenterY;
				Width = NewWidth;
				Height = NewHeight;
			}

			public override string ToString() {
				// This text is meant for debugging output and is never read back.
				return "[CenterBound (" + CenterX + "," + CenterY + ") (" + Width + "," + Height + ")]";
			}
		}

	} //Animation
}
