/*
 * Aligns, resizes, spaces and centres the selected timeline frames of a scene, with each public
 * method being one layout command. Every method first checks through LocalChange.Get(MyMovie) that
 * more than one frame is selected and that the selected frame is not a script. It then fetches the
 * selected frames, hands them to Undo before any write, and changes only X, Y, ZoomX or ZoomY.
 * Edge and size work treats a frame as centred on its X,Y with a half-extent of |Zoom*50|, so a
 * zoom of 1 spans 100 units. The selected frame is the reference the others are matched to, except
 * in the spacing and centring commands, which work from the bounds of the whole group.
 */
using System;
using System.Collections.Generic;

namespace DalraNia.Animation
{
    /// <summary>
    /// Holds no state: every method is static and works only on the frames reached through the
    /// ISceneHolder passed in.
    /// </summary>
    class AlignItems
    {
        /// <summary>
        /// Moves each selected frame so that its low-Y edge, Y - |ZoomY*50|, matches the selected
        /// frame's low-Y edge; sizes are left as they are.
        /// </summary>
        public static void AlignTops(ISceneHolder MyMovie)
        {
            // Nothing happens with fewer than two selected frames or when the selected frame is a
            // script; the same guard opens every method below.
            if (LocalChange.Get(MyMovie).SelectedFrameCount > 1 && !LocalChange.Get(MyMovie).SelectedFrame.IsScript)
            {
                ITimelineFrame[] MyFrames = LocalChange.Get(MyMovie).GetSelectedFrames(false);
                // Undo receives the frames while they still hold their old Y values, ahead of the
                // loop that overwrites them.
                LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrames, "Y");

                // Val is the selected frame's low-Y edge; Math.Abs makes a negative zoom still
                // give a positive half-height.
                double Val = LocalChange.Get(MyMovie).SelectedFrame.Y - Math.Abs(LocalChange.Get(MyMovie).SelectedFrame.ZoomY * 50);

                for (int I = 0; I < MyFrames.Length; I++)
                {
                    // Example: selected Y=200 with ZoomY=1 gives an edge at 150, so a frame with
                    // ZoomY=0.5 is placed at 150+25=175 and its own edge also sits at 150.
                    MyFrames[I].Y = Val + Math.Abs(MyFrames[I].ZoomY * 50);
                }
            }
        }

        /// <summary>
        /// Mirror of AlignTops on the high-Y edge: Val is the selected Y + |ZoomY*50| and each
        /// frame is pulled back by its own half-height. Example: selected Y=200 with ZoomY=1 gives
        /// 250, so a frame with ZoomY=2 lands at Y=150.
        /// </summary>
        public static void AlignBottoms(ISceneHolder MyMovie)
        {
            if (LocalChange.Get(MyMovie).SelectedFrameCount > 1 && !LocalChange.Get(MyMovie).SelectedFrame.IsScript)
            {
                ITimelineFrame[] MyFrames = LocalChange.Get(MyMovie).GetSelectedFrames(false);
                LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrames, "Y");

                double Val = LocalChange.Get(MyMovie).SelectedFrame.Y + Math.Abs(LocalChange.Get(MyMovie).SelectedFrame.ZoomY * 50);

                for (int I = 0; I < MyFrames.Length; I++)
                {
                    MyFrames[I].Y = Val - Math.Abs(MyFrames[I].ZoomY * 50);
                }
            }
        }

        /// <summary>
        /// Same as AlignTops on the X axis with ZoomX: every frame's low-X edge is set to the
        /// selected frame's X - |ZoomX*50|.
        /// </summary>
        public static void AlignLefts(ISceneHolder MyMovie)
        {
            if (LocalChange.Get(MyMovie).SelectedFrameCount > 1 && !LocalChange.Get(MyMovie).SelectedFrame.IsScript)
            {
                ITimelineFrame[] MyFrames = LocalChange.Get(MyMovie).GetSelectedFrames(false);
                LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrames, "X");

                double Val = LocalChange.Get(MyMovie).SelectedFrame.X - Math.Abs(LocalChange.Get(MyMovie).SelectedFrame.ZoomX * 50);

                for (int I = 0; I < MyFrames.Length; I++)
                {
                    MyFrames[I].X = Val + Math.Abs(MyFrames[I].ZoomX * 50);
                }
            }
        }

        /// <summary>
        /// Matches high-X edges. Example: selected X=100 with ZoomX=1 gives 150, so a frame with
        /// ZoomX=0.4 goes to 150-20=130.
        /// </summary>
        public static void AlignRights(ISceneHolder MyMovie)
        {
            if (LocalChange.Get(MyMovie).SelectedFrameCount > 1 && !LocalChange.Get(MyMovie).SelectedFrame.IsScript)
            {
                ITimelineFrame[] MyFrames = LocalChange.Get(MyMovie).GetSelectedFrames(false);
                LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrames, "X");

                double Val = LocalChange.Get(MyMovie).SelectedFrame.X + Math.Abs(LocalChange.Get(MyMovie).SelectedFrame.ZoomX * 50);

                for (int I = 0; I < MyFrames.Length; I++)
                {
                    MyFrames[I].X = Val - Math.Abs(MyFrames[I].ZoomX * 50);
                }
            }
        }

        /// <summary>
        /// Puts every frame's X on the selected frame's X, lining the centres up along one vertical
        /// line; Y is untouched.
        /// </summary>
        public static void AlignVCenters(ISceneHolder MyMovie)
        {
            if (LocalChange.Get(MyMovie).SelectedFrameCount > 1 && !LocalChange.Get(MyMovie).SelectedFrame.IsScript)
            {
                ITimelineFrame[] MyFrames = LocalChange.Get(MyMovie).GetSelectedFrames(false);
                LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrames, "X");

                for (int I = 0; I < MyFrames.Length; I++)
                {
                    // SelectedFrame is read on each pass; if it is among MyFrames it is given its
                    // own X, so later frames still get the same value.
                    MyFrames[I].X = LocalChange.Get(MyMovie).SelectedFrame.X;
                }
            }
        }

        /// <summary>
        /// Counterpart of AlignVCenters: copies the selected frame's Y to all frames so their
        /// centres share one horizontal line.
        /// </summary>
        public static void AlignHCenters(ISceneHolder MyMovie)
        {
            if (LocalChange.Get(MyMovie).SelectedFrameCount > 1 && !LocalChange.Get(MyMovie).SelectedFrame.IsScript)
            {
                ITimelineFrame[] MyFrames = LocalChange.Get(MyMovie).GetSelectedFrames(false);
                LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrames, "Y");

                for (int I = 0; I < MyFrames.Length; I++)
                {
                    MyFrames[I].Y = LocalChange.Get(MyMovie).SelectedFrame.Y;
                }
            }
        }


        /// <summary>
        /// Copies ZoomX rather than X from the selected frame, so every frame gets the width
        /// |ZoomX*100| while keeping its centre.
        /// </summary>
        public static void AlignWidths(ISceneHolder MyMovie)
        {
            if (LocalChange.Get(MyMovie).SelectedFrameCount > 1 && !LocalChange.Get(MyMovie).SelectedFrame.IsScript)
            {
                ITimelineFrame[] MyFrames = LocalChange.Get(MyMovie).GetSelectedFrames(false);
                LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrames, "ZoomX");

                for (int I = 0; I < MyFrames.Length; I++)
                {
                    MyFrames[I].ZoomX = LocalChange.Get(MyMovie).SelectedFrame.ZoomX;
                }
            }
        }

        /// <summary>
        /// Same as AlignWidths for ZoomY, the height factor.
        /// </summary>
        public static void AlignHeights(ISceneHolder MyMovie)
        {
            if (LocalChange.Get(MyMovie).SelectedFrameCount > 1 && !LocalChange.Get(MyMovie).SelectedFrame.IsScript)
            {
                ITimelineFrame[] MyFrames = LocalChange.Get(MyMovie).GetSelectedFrames(false);
                LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrames, "ZoomY");

                for (int I = 0; I < MyFrames.Length; I++)
                {
                    MyFrames[I].ZoomY = LocalChange.Get(MyMovie).SelectedFrame.ZoomY;
                }
            }
        }

        public static void AlignSizes(ISceneHolder MyMovie)
        {
            if (LocalChange.Get(MyMovie).SelectedFrameCount > 1 && !LocalChange.Get(MyMovie).SelectedFrame.IsScript)
            {
                ITimelineFrame[] MyFrames = LocalChange.Get(MyMovie).GetSelectedFrames(false);
                // Both zoom properties go to Undo in one call, before either one is changed.
                LocalChange.Get(MyMovie).Undo.ChangeTwoProperties(MyFrames, "ZoomX", "ZoomY");

                for (int I = 0; I < MyFrames.Length; I++)
                {
                    MyFrames[I].ZoomX = LocalChange.Get(MyMovie).SelectedFrame.ZoomX;
                    MyFrames[I].ZoomY = LocalChange.Get(MyMovie).SelectedFrame.ZoomY;
                }
            }
        }






        /// <summary>
        /// Keeps the outer left and right edges of the group and moves the frames along X so that
        /// the empty space between neighbours is equal, with the frames taken in order of their
        /// current X.
        /// </summary>
        public static void AlignSpaceH(ISceneHolder MyMovie)
        {
            if (LocalChange.Get(MyMovie).SelectedFrameCount > 1 && !LocalChange.Get(MyMovie).SelectedFrame.IsScript)
            {
                ITimelineFrame[] MyFrames = LocalChange.Get(MyMovie).GetSelectedFrames(true);
                LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrames, "X");

                // The span starts as the selected frame's own extent and grows in the loop to the
                // lowest left edge and the highest right edge of all the frames.
                double MinX = LocalChange.Get(MyMovie).SelectedFrame.X - Math.Abs(50 * LocalChange.Get(MyMovie).SelectedFrame.ZoomX);
                double MaxX = LocalChange.Get(MyMovie).SelectedFrame.X + Math.Abs(50 * LocalChange.Get(MyMovie).SelectedFrame.ZoomX);
                double VarX = 0;
                double VarW = 0;
                double All = 0;
                List<ITimelineFrame> MyList = new List<ITimelineFrame>();
                for (int I = 0; I < MyFrames.Length; I++)
                {
                    VarX = MyFrames[I].X - Math.Abs(50 * MyFrames[I].ZoomX);
                    VarW = MyFrames[I].X + Math.Abs(50 * MyFrames[I].ZoomX);
                    if (VarX < MinX)
                    {
                        MinX = VarX;
                    }
                    if (VarW > MaxX)
                    {
                        MaxX = VarW;
                    }
                    // All sums the full widths, |ZoomX*100|, of every frame.
                    All += Math.Abs(100 * MyFrames[I].ZoomX);
                    MyList.Add(MyFrames[I]);
                }
                // Gap is the span minus the total width, shared over the Length-1 spaces between
                // frames, and it is negative when the frames overlap. Example: three frames with
                // ZoomX 1 at X 100, 150 and 400 span 50..450 = 400 and All = 300, so Gap = 50.
                double Gap = ((MaxX - MinX) - All) / (MyFrames.Length - 1);
                ITimelineFrame Swap = null;

                bool Done;
                // Bubble sort on X: passes repeat until one makes no swap, and equal X values are
                // never swapped, so their order is kept. The sort reads X before any frame has
                // been moved.
                do
                {
                    Done = false;
                    for (int I = 0; I < MyList.Count - 1; I++)
                    {
                        if (MyList[I].X > MyList[I + 1].X)
                        {
                            Swap = MyList[I];
                            MyList[I] = MyList[I + 1];
                            MyList[I + 1] = Swap;
                            Done = true;
                        }
                    }
                } while (Done);

                // Lays the frames out from MinX: each frame's left edge goes at the running MinX,
                // which then advances by that frame's width plus Gap. Continuing the example, X
                // becomes 100, 250 and 400, leaving 50 between each, and the last right edge is
                // 450 again.
                for (int I = 0; I < MyList.Count; I++)
                {
                    MyList[I].X = MinX + Math.Abs(MyList[I].ZoomX * 50);
                    MinX += Gap + Math.Abs(MyList[I].ZoomX * 100);
                }
            }
        }

        /// <summary>
        /// Same as AlignSpaceH on the Y axis with ZoomY: the outer edges stay, and the gaps between
        /// frames taken in order of Y become equal.
        /// </summary>
        public static void AlignSpaceV(ISceneHolder MyMovie)
        {
            if (LocalChange.Get(MyMovie).SelectedFrameCount > 1 && !LocalChange.Get(MyMovie).SelectedFrame.IsScript)
            {
                ITimelineFrame[] MyFrames = LocalChange.Get(MyMovie).GetSelectedFrames(true);
                LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrames, "Y");

                double MinY = LocalChange.Get(MyMovie).SelectedFrame.Y - Math.Abs(50 * LocalChange.Get(MyMovie).SelectedFrame.ZoomY);
                double MaxY = LocalChange.Get(MyMovie).SelectedFrame.Y + Math.Abs(50 * LocalChange.Get(MyMovie).SelectedFrame.ZoomY);
                double VarY = 0;
                double VarH = 0;
                double All = 0;
                List<ITimelineFrame> MyList = new List<ITimelineFrame>();
                for (int I = 0; I < MyFrames.Length; I++)
                {
                    VarY = MyFrames[I].Y - Math.Abs(50 * MyFrames[I].ZoomY);
                    VarH = MyFrames[I].Y + Math.Abs(50 * MyFrames[I].ZoomY);
                    if (VarY < MinY)
                    {
                        MinY = VarY;
                    }
                    if (VarH > MaxY)
                    {
                        MaxY = VarH;
                    }
                    All += Math.Abs(100 * MyFrames[I].ZoomY);
                    MyList.Add(MyFrames[I]);
                }
                // Example: two frames with ZoomY 1 at Y 0 and 300 span -50..350 = 400 and All =
                // 200, so Gap = 200 for the single space between them.
                double Gap = ((MaxY - MinY) - All) / (MyFrames.Length - 1);
                ITimelineFrame Swap = null;

                bool Done;
                do
                {
                    Done = false;
                    for (int I = 0; I < MyList.Count - 1; I++)
                    {
                        if (MyList[I].Y > MyList[I + 1].Y)
                        {
                            Swap = MyList[I];
                            MyList[I] = MyList[I + 1];
                            MyList[I + 1] = Swap;
                            Done = true;
                        }
                    }
                } while (Done);

                for (int I = 0; I < MyList.Count; I++)
                {
                    MyList[I].Y = MinY + Math.Abs(MyList[I].ZoomY * 50);
                    MinY += Gap + Math.Abs(MyList[I].ZoomY * 100);
                }
            }
        }


        /// <summary>
        /// Spaces frame centres rather than edges: the lowest and highest X stay put and the other
        /// frames are spread at one fixed step between them, in order of X; widths play no part.
        /// </summary>
        public static void AlignSpaceCentersH(ISceneHolder MyMovie)
        {
            if (LocalChange.Get(MyMovie).SelectedFrameCount > 1 && !LocalChange.Get(MyMovie).SelectedFrame.IsScript)
            {
                ITimelineFrame[] MyFrames = LocalChange.Get(MyMovie).GetSelectedFrames(true);
                LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrames, "X");

                double MinX = LocalChange.Get(MyMovie).SelectedFrame.X;
                double MaxX = LocalChange.Get(MyMovie).SelectedFrame.X;
                double VarX = 0;
                List<ITimelineFrame> MyList = new List<ITimelineFrame>();
                for (int I = 0; I < MyFrames.Length; I++)
                {
                    VarX = MyFrames[I].X;
                    if (VarX < MinX)
                    {
                        MinX = VarX;
                    }
                    if (VarX > MaxX)
                    {
                        MaxX = VarX;
                    }
                    MyList.Add(MyFrames[I]);
                }
                // Example: X values 0, 10 and 90 give a step of 90/2 = 45, so after sorting the
                // frames go to 0, 45 and 90.
                double VarIncre = (MaxX - MinX) / (MyFrames.Length - 1);
                ITimelineFrame Swap = null;

                bool Done;
                do
                {
                    Done = false;
                    for (int I = 0; I < MyList.Count - 1; I++)
                    {
                        if (MyList[I].X > MyList[I + 1].X)
                        {
                            Swap = MyList[I];
                            MyList[I] = MyList[I + 1];
                            MyList[I + 1] = Swap;
                            Done = true;
                        }
                    }
                } while (Done);

                // MinX is reused as the running position, so the frame with the lowest X stays
                // where it was.
                for (int I = 0; I < MyList.Count; I++)
                {
                    MyList[I].X = MinX;
                    MinX += VarIncre;
                }
            }
        }

        /// <summary>
        /// Same as AlignSpaceCentersV's horizontal twin but on Y: centres are spread evenly between
        /// the lowest and highest Y, in order of Y.
        /// </summary>
        public static void AlignSpaceCentersV(ISceneHolder MyMovie)
        {
            if (LocalChange.Get(MyMovie).SelectedFrameCount > 1 && !LocalChange.Get(MyMovie).SelectedFrame.IsScript)
            {
                ITimelineFrame[] MyFrames = LocalChange.Get(MyMovie).GetSelectedFrames(true);
                LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrames, "Y");

                double MinY = LocalChange.Get(MyMovie).SelectedFrame.Y;
                double MaxY = LocalChange.Get(MyMovie).SelectedFrame.Y;
                double VarY = 0;
                List<ITimelineFrame> MyList = new List<ITimelineFrame>();
                for (int I = 0; I < MyFrames.Length; I++)
                {
                    VarY = MyFrames[I].Y;
                    if (VarY < MinY)
                    {
                        MinY = VarY;
                    }
                    if (VarY > MaxY)
                    {
                        MaxY = VarY;
                    }
                    MyList.Add(MyFrames[I]);
                }
                double VarIncre = (MaxY - MinY) / (MyFrames.Length - 1);
                ITimelineFrame Swap = null;

                bool Done;
                do
                {
                    Done = false;
                    for (int I = 0; I < MyList.Count - 1; I++)
                    {
                        if (MyList[I].Y > MyList[I + 1].Y)
                        {
                            Swap = MyList[I];
                            MyList[I] = MyList[I + 1];
                            MyList[I + 1] = Swap;
                            Done = true;
                        }
                    }
                } while (Done);

                for (int I = 0; I < MyList.Count; I++)
                {
                    MyList[I].Y = MinY;
                    MinY += VarIncre;
                }
            }
        }

        #region Center all items
        /// <summary>
        /// Shifts the whole group by one offset so that the midpoint between its lowest and highest
        /// X lies at half the scene width; the spacing between frames is kept.
        /// </summary>
        public static void AlignCenterH(ISceneHolder MyMovie)
        {
            if (LocalChange.Get(MyMovie).SelectedFrameCount > 1 && !LocalChange.Get(MyMovie).SelectedFrame.IsScript)
            {
                ITimelineFrame[] MyFrames = LocalChange.Get(MyMovie).GetSelectedFrames(true);
                LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrames, "X");

                double MinX = LocalChange.Get(MyMovie).SelectedFrame.X;
                double MaxX = LocalChange.Get(MyMovie).SelectedFrame.X;
                double VarX = 0;
                List<ITimelineFrame> MyList = new List<ITimelineFrame>();
                for (int I = 0; I < MyFrames.Length; I++)
                {
                    VarX = MyFrames[I].X;
                    if (VarX < MinX)
                    {
                        MinX = VarX;
                    }
                    if (VarX > MaxX)
                    {
                        MaxX = VarX;
                    }
                    MyList.Add(MyFrames[I]);
                }
                // Example: Width 800 with X running from 100 to 300 gives 400 - 200 = 200, so
                // every X moves right by 200 and the group's midpoint lands on 400.
                double VarIncre = MyMovie.Width / 2 - ((MaxX + MinX) / 2);

                // No sort is needed here because every frame gets the same offset.
                for (int I = 0; I < MyList.Count; I++)
                {
                    MyList[I].X += VarIncre;
                }
            }
        }

        /// <summary>
        /// Same as AlignCenterH on Y, placing the group's midpoint Y at half of MyMovie.Height.
        /// </summary>
        public static void AlignCenterV(ISceneHolder MyMovie)
        {
            if (LocalChange.Get(MyMovie).SelectedFrameCount > 1 && !LocalChange.Get(MyMovie).SelectedFrame.IsScript)
            {
                ITimelineFrame[] MyFrames = LocalChange.Get(MyMovie).GetSelectedFrames(true);
                LocalChange.Get(MyMovie).Undo.ChangeProperty(MyFrames, "Y");

                double MinY = LocalChange.Get(MyMovie).SelectedFrame.Y;
                double MaxY = LocalChange.Get(MyMovie).SelectedFrame.Y;
                double VarY = 0;
                List<ITimelineFrame> MyList = new List<ITimelineFrame>();
                for (int I = 0; I < MyFrames.Length; I++)
                {
                    VarY = MyFrames[I].Y;
                    if (VarY < MinY)
                    {
                        MinY = VarY;
                    }
                    if (VarY > MaxY)
                    {
                        MaxY = VarY;
                    }
                    MyList.Add(MyFrames[I]);
                }
                double VarIncre = MyMovie.Height / 2 - ((MaxY + MinY) / 2);

                for (int I = 0; I < MyList.Count; I++)
                {
                    MyList[I].Y += VarIncre;
                }
            }
        }
        #endregion
    }
}
