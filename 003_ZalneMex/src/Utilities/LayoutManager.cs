/*
 * Places a list of controls either in one stacked column or in several side-by-side columns of
 * capped width. Controls are laid out in the order they were added; each ordinary control goes to
 * the column whose bottom is highest up, and a PropertyGap spans the full width below the tallest
 * column and then levels all columns to its bottom, acting as a section break. GetFormHeight runs
 * the same placement without touching the controls to compute the needed height, while Arrange
 * assigns Bounds, so the two placement loops have to be changed together.
 */
using System;
using System.Collections.Generic;
using ZalneMex.Render;
using System.Drawing;
using ZalneMex.Controls;

namespace ZalneMex.Utilities 
{
    public class LayoutManager
    {
        List<RenderControl> MyInputs = new List<RenderControl>();

        public PropertyGap CreateGap()
        {
            PropertyGap Gap = new PropertyGap();
            MyInputs.Add(Gap);
            return Gap;
        }

        public void AddInput(RenderControl NewInput)
        {
            MyInputs.Add(NewInput);
        }

        /// <summary>
        /// Height of all visible controls stacked in one column, with Art.Gap between neighbours
        /// but not above the first; e.g. heights 20 and 30 with a gap of 10 give 60.
        /// </summary>
        public int GetHeight(int Width)
        {
            int Height = 0;
            for (int I = 0; I < MyInputs.Count; I++)
            {
                if (MyInputs[I].Visible)
                {
                    if (Height > 0) Height += Art.Gap;
                    Height += MyInputs[I].Height;
                }
            }
            return Height;
        }

        public int GetFormHeight(int Width)
        {
            int TotalWidth = Width;
            if (Width > 400) Width = 400;

            int Y = 0;
            int X = 0;
            int Bigger = Width - Art.Gap - Art.Gap;

            List<int> YOffset = new List<int>();
            List<int> XOffset = new List<int>();

            YOffset.Add(X);
            XOffset.Add(Y);

            int YHeight = 0;
            int WhichOffset = 0;
            int YMax = 0;

            for (int I = 0; I < MyInputs.Count; I++)
            {
                if (MyInputs[I].Visible)
                {
                    if (MyInputs[I] is PropertyGap)
                    {
                        YHeight = -1;
                        WhichOffset = 0;

                        int Max = 0;
                        for (int C = 0; C < YOffset.Count; C++)
                        {
                            if (YOffset[C] > Max) Max = YOffset[C];
                        }
                        YOffset[0] = Max;
                    }
                    else
                    {
                        YHeight = -1;
                        WhichOffset = -1;
                        // Picks the column whose current bottom is smallest, the first on ties;
                        // the extra pass at C == Count opens a new column only when every column
                        // already holds something (its lowest bottom is below the start) and one
                        // more column width still fits inside TotalWidth.
                        for (int C = 0; C <= XOffset.Count; C++)
                        {
                            if (C == XOffset.Count)
                            {
							    if(YHeight > Y && XOffset[C-1]+Bigger+Art.Gap+Bigger < TotalWidth)
							    {
								    YOffset.Add(Y);
                                    XOffset.Add(XOffset[C - 1] + Bigger + Art.Gap);
								    YHeight = Y;
								    WhichOffset = C;
							    }
                            }else if(WhichOffset == -1 || YOffset[C] < YHeight)
                            {
                                YHeight = YOffset[C];
                                WhichOffset = C;
                            }
                        }
                    }

                    // Adds a gap only when the column already has content, so the first control in
                    // a column sits at the top.
                    if (YOffset[WhichOffset] > Y)
                    {
                        YOffset[WhichOffset] += Art.Gap;
                    }

                    if (MyInputs[I] is PropertyGap)
                    {
                        YOffset[WhichOffset] += MyInputs[I].Height;
                        // After a gap every column resumes from the gap's bottom edge.
                        for (int C = 0; C < YOffset.Count; C++)
                        {
                            YOffset[C] = YOffset[WhichOffset];
                        }
                    }
                    else
                    {
                        YOffset[WhichOffset] += MyInputs[I].Height;
                    }
                }
            }

            YMax = 0;
			for(int I = 0; I < YOffset.Count; I++)
			{
				if(YOffset[I] > YMax) YMax = YOffset[I];
			}

			// The needed height is the tallest column plus a gap above and below.
			Y = YMax;

			Y += Art.Gap+Art.Gap;

            return Y;
        }

        public void Arrange(Rectangle InnerBounds)
        {
            // Insets by one gap at the left and top and narrows the width by one gap.
            Arrange(InnerBounds.X + Art.Gap, InnerBounds.Y + Art.Gap, InnerBounds.Width - Art.Gap);
        }
        public void Arrange(int X, int Y, int Width)
        {
            int TotalWidth = Width;
            if (Width > 400) Width = 400;
            // For X = 0, a gap of 10 and Width 1000, columns are 380 wide; a second column starts
            // at 390 since 0+380+10+380 = 770 < 1000, but a third would need 390+380+10+380 =
            // 1160, so it doesn't open.
            int Bigger = Width - Art.Gap - Art.Gap;

            List<int> YOffset = new List<int>();
            List<int> XOffset = new List<int>();
            YOffset.Add(Y);
            XOffset.Add(X);

            int YHeight = 0;
            int WhichOffset = 0;
            int YMax = 0;

            for (int I = 0; I < MyInputs.Count; I++)
            {
                if (MyInputs[I].Visible)
                {
                    if (MyInputs[I] is PropertyGap)
                    {
                        YHeight = -1;
                        WhichOffset = 0;

                        int Max = 0;
                        for (int C = 0; C < YOffset.Count; C++)
                        {
                            if (YOffset[C] > Max) Max = YOffset[C];
                        }
                        YOffset[0] = Max;
                    }
                    else
                    {
                        YHeight = -1;
						WhichOffset = -1;
                        for (int C = 0; C <= XOffset.Count; C++)
                        {
                            if (C == XOffset.Count)
                            {
							    if(YHeight > Y && XOffset[C-1]+Bigger+Art.Gap+Bigger < TotalWidth)
							    {
								    YOffset.Add(Y);
                                    XOffset.Add(XOffset[C - 1] + Bigger + Art.Gap);
								    YHeight = Y;
								    WhichOffset = C;
							    }
                            }else if(WhichOffset == -1 || YOffset[C] < YHeight)
                            {
                                YHeight = YOffset[C];
                                WhichOffset = C;
                            }
                        }
                    }

                    if (YOffset[WhichOffset] > Y)
                    {
                        YOffset[WhichOffset] += Art.Gap;
                    }

                    if (MyInputs[I] is PropertyGap)
                    {
                        // A gap control takes the whole TotalWidth starting at column 0, whose
                        // bottom was raised to the tallest column above.
                        MyInputs[I].Bounds = new Rectangle(XOffset[WhichOffset], YOffset[WhichOffset], TotalWidth, MyInputs[I].Height);
                        YOffset[WhichOffset] += MyInputs[I].Height;
                        for (int C = 0; C < YOffset.Count; C++)
                        {
                            YOffset[C] = YOffset[WhichOffset];
                        }
                    }
                    else
                    {
                        // Ordinary controls are sized to one column width, Bigger.
                        MyInputs[I].Bounds = new Rectangle(XOffset[WhichOffset], YOffset[WhichOffset], Bigger, MyInputs[I].Height);
                        YOffset[WhichOffset] += MyInputs[I].Height;
                    }
                }
            }

			YMax = 0;
			for(int I = 0; I < YOffset.Count; I++)
			{
				if(YOffset[I] > YMax) YMax = YOffset[I];
			}
        }

    }
}
