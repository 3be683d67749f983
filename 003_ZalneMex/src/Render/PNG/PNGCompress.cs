/*
 * Encodes a RenderImage as PNG bytes written to a stream, a file or a base64 data URI. The 8-bit
 * path counts the image's colors and coarsens rare colors with a dithered step until a workable
 * number remains. It then sorts them by frequency into a 256-entry palette, maps every pixel to a
 * palette index, and pads each row before handing the indices to PngEncoder. Other bit depths pack
 * the BGRA bytes into ARGB ints. MakeSafe forces alpha to fully opaque or fully clear, by a
 * threshold or a dithered pattern.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ZalneMex.Render.PNG
{
    class PNGCompress
    {
        /// <summary>
        /// Fully clear black; SortColorList pins this value to palette slot 0 when the color list
        /// holds it.
        /// </summary>
        static Color Transparent = Color.FromArgb(0, 0, 0, 0);

        /// <summary>
        /// MaxBase64Size counts thousands of base64 characters, and 0 or below turns the limit off.
        /// Example: 60000 characters against the default 48 exceeds 48000 and throws.
        /// </summary>
        public static string SaveImageToBase64(RenderImage C, int NewBits, bool MakeSafe)
        {
            MemoryStream MS = new MemoryStream();
            SaveImage(C, MS, NewBits, MakeSafe);
            String S = Convert.ToBase64String(MS.ToArray());
            MS.Close();
            int MB = SoftwareSettings.GetInteger("MaxBase64Size", 48);
            if (MB > 0 && S.Length > MB * 1000)
                throw new Exception(Languages.Lang.Get("ErrorBase64TooLarge", S.Length / 1000, MB));
            return "data:image/png;base64," + S;
        }
        public static void SaveImage(RenderImage C, string Location, int NewBits, bool MakeSafe)
        {
            // FileMode.Create truncates an existing file before encoding.
            FileStream FS = System.IO.File.Open(Location, FileMode.Create, FileAccess.Write);
            SaveImage(C, FS, NewBits, MakeSafe);
            FS.Close();
        }

        public static unsafe void SaveImage(RenderImage C, Stream FS, int NewBits, bool MakeSafe)
        {
            if (NewBits == 8)//need to add padding
            {
                Boolean HasAlpha = false;
                int PadCount = 0;

                // Width remainders 2 and 3 put one pad column before the pixels; remainder 1 pads
                // only on the right.
                if (C.Width % 4 >= 2)
                    PadCount = 1;

                // A width not divisible by 4 asks GetColorList to seed a transparent color, so a
                // pad index can exist.
                System.Collections.Generic.Dictionary<Color, int> List = GetColorList(C, NewBits, MakeSafe, ((C.Width % 4 != 0)), out HasAlpha);
                Color[] Pal;
                int[,] NI = Compress(C, List, MakeSafe, out Pal);
                // Adds the remainder itself: width 5 gives 6, width 6 gives 8, width 7 gives 10.
                int PaddedWidth = C.Width + (C.Width % 4);
                int TransIndex = 0;

                // The last palette slot with alpha 0 becomes the pad index; unfilled slots of the
                // 256-entry palette are default colors, which also have alpha 0.
                if (C.Width % 4 != 0)
                    for (int i = 0; i < Pal.Length; i++)
                        if (Pal[i].A == 0)
                            TransIndex = i;
                // Row-major index buffer; with PadCount 1 each pixel shifts right by one. Width 6:
                // pad at 0, pixels at 1 to 6, pad at 7.
                int[] Add = new int[C.Height * PaddedWidth];
                for (int Y = 0; Y < C.Height; Y++)
                {
                    for (int X = 0; X < C.Width; X++)
                        Add[Y * PaddedWidth + X + PadCount] = NI[X, Y];
                    if (PadCount == 1) Add[Y * PaddedWidth] = TransIndex;
                    for (int X = C.Width; X < PaddedWidth - PadCount; X++)
                        Add[Y * PaddedWidth + X + PadCount] = TransIndex;
                }
                PngEncoder PNG = new PngEncoder(Add, PaddedWidth, C.Height, 8, Pal);
                byte[] B = PNG.pngEncode();
                FS.Write(B, 0, B.Length);
            }
            else
            {
                // Each pixel is four bytes in B, G, R, A order and is packed with alpha in the top
                // byte; rows are read back to back with no stride gap.
                int[] D = new int[C.Height * C.Width];
                byte* Ptr = (byte*)C.CreatePointerToData().ToPointer();
                int R;
                int Val;
                int o;

                for (o = 0; o < C.Height; o++)
                {
                    for (int x = 0; x < C.Width; x++)
                    {
                        Val = 0;
                        // MakeSafe turns alpha above 128 into 255 and anything else into 0.
                        if (MakeSafe)
                        {
                            R = *(Ptr + 3);
                            if (R > 128)
                                Val |= 255 << 24;
                        }
                        else
                            Val |= *(Ptr + 3) << 24;
                        Val |= *(Ptr + 2) << 16;
                        Val |= *(Ptr + 1) << 8;
                        Val |= *(Ptr + 0);
                        D[o * C.Width + x] = Val;
                        Ptr += 4;
                    }
                }
                C.ReleasePointerToData();
                PngEncoder PNG = new PngEncoder(D, C.Width, C.Height, NewBits);
                byte[] B = PNG.pngEncode();
                FS.Write(B, 0, B.Length);
            }
        }
        /// <summary>
        /// Candidate quantization steps, tried in order by GetSteps.
        /// </summary>
        private static int[] Steps = new int[] { 2, 3, 5, 9, 13, 19 };
        /// <summary>
        /// Returns a width-by-height grid of palette indices; Step stays 1, meaning no
        /// quantization, unless there are more than 384 distinct colors.
        /// </summary>
        private static int[,] Compress(RenderImage C, System.Collections.Generic.Dictionary<Color, int> ColorList, Boolean MakeSafe, out Color[] Pal)
        {
            int MaxCols = 256;

            int Step = 1;
            if (ColorList.Count > MaxCols * 1.5)
            {
                Step = GetSteps(ColorList.Count, MaxCols);

                System.Collections.Generic.Dictionary<Color, int> Reduced = null;
                // Pre-adding 2 makes the first try use GetSteps' value; each try under 225 colors
                // drops the step by 2 until it reaches 3 or less. Example: start 9 tries 9, 7, 5,
                // 3.
                Step += 2; //So we go back two steps to check
                do
                {
                    Step -= 2;
                    Reduced = ReduceColorList(ColorList, C.Width, C.Height, Step, MakeSafe);
                    if (Reduced.Count >= 225)
                        break; //If we are below 225, then go back a few steps and try again
                } while (Step > 3);
                // Then the step grows by 1 until at most 1500 colors remain, since every color
                // past the first 256 costs a nearest-color search in GetPalette.
                while (Reduced.Count > 1500)   //Make new Step larger
                {
                    Step++;
                    Reduced = ReduceColorList(ColorList, C.Width, C.Height, Step, MakeSafe);
                }
                ColorList = Reduced;
            }

            List<Color> Sort = SortColorList(ColorList);

            int[,] NewImage = new int[C.Width, C.Height];
            System.Collections.Generic.Dictionary<Color, int> Index = new System.Collections.Generic.Dictionary<Color, int>();

            // Fills Index for every listed color before DrawImage runs.
            Pal = GetPalette(Sort, Index, MaxCols, Step);

            // Pixels are stepped again with the same Step but at their own positions, so colors
            // absent from Index get a nearest slot through AddColorToIndex.
            DrawImage(C, NewImage, Index, Sort, MaxCols, Step, MakeSafe);

            return NewImage;
        }

        unsafe private static void DrawImage(RenderImage Source, int[,] NewImage, System.Collections.Generic.Dictionary<Color, int> Index, List<Color> Sort, int MaxCols, int Step, Boolean MakeSafe)
        {
            // A missing image or native handle leaves NewImage as all zeros.
            if (Source == null || Source.GetNative() == null) return;

            int Wid = Source.Width;
            int Hit = Source.Height;
            // An exception silently ends the loop; pixels not yet reached keep index 0.
            try
            {
                byte* fPtr = (byte*)Source.CreatePointerToData().ToPointer();

                Color C;
                for (int y = 0; y < Hit; y++)
                {
                    for (int x = 0; x < Wid; x++)
                    {
                        // Each channel is stepped using the pixel's x and y, so neighbours round
                        // differently and form an ordered dither.
                        C = Color.FromArgb(GetStep(*(fPtr + 3), Step, x, y, true, MakeSafe),
                                           GetStep(*(fPtr + 2), Step, x, y, false, MakeSafe),
                                           GetStep(*(fPtr + 1), Step, x, y, false, MakeSafe),
                                           GetStep(*(fPtr + 0), Step, x, y, false, MakeSafe));

                        if (!Index.ContainsKey(C))
                            AddColorToIndex(C, Index, Sort, MaxCols, Step);

                        NewImage[x, y] = Index[C];
                        fPtr += 4;
                    }
                }
                Source.ReleasePointerToData();
            }
            catch { }
        }

        /// <summary>
        /// Colors seen fewer than Width*Height/200 times (0.5% of pixels) are replaced by their
        /// stepped value and their counts summed; frequent colors keep their exact value. Example:
        /// 100x100 gives Min 50.
        /// </summary>
        private static System.Collections.Generic.Dictionary<Color, int> ReduceColorList(System.Collections.Generic.Dictionary<Color, int> CountList, int Width, int Height, int Step, Boolean MakeSafe)
        {
            System.Collections.Generic.Dictionary<Color, int> NewL = new System.Collections.Generic.Dictionary<Color, int>();
            System.Collections.Generic.Dictionary<Color, int>.Enumerator Keys = CountList.GetEnumerator();
            Color C;
            int Min = Width * Height / 200;
            while (Keys.MoveNext())
            {
                C = Keys.Current.Key;
                // Position (0,0) selects the round-to-nearest branch of GetStep, and the even-x,
                // even-y cases for MakeSafe alpha.
                if (Keys.Current.Value < Min)
                    C = Color.FromArgb(GetStep(C.A, Step, 0, 0, true, MakeSafe),
                                       GetStep(C.R, Step, 0, 0, false, MakeSafe),
                                       GetStep(C.G, Step, 0, 0, false, MakeSafe),
                                       GetStep(C.B, Step, 0, 0, false, MakeSafe));
                if (!NewL.ContainsKey(C))
                    NewL.Add(C, Keys.Current.Value);
                else NewL[C] += Keys.Current.Value;
            }
            return NewL;
        }
        /// <summary>
        /// Quantizes one channel to a multiple of Step using a 2x2 position pattern; alpha uses
        /// twice the step.
        /// </summary>
        private static int GetStep(int Value, int Step, int X, int Y, Boolean Alpha, Boolean MakeSafe)
        {
            // 0, 255 and Step 1 pass through unchanged, except MakeSafe alpha, which always goes
            // through the threshold block.
            if (!MakeSafe || !Alpha)
            {
                if (Value == 255 || Value == 0 || Step == 1) return Value;
            }

            if (Alpha)
            {
                if (MakeSafe)
                {
                    // MakeSafe alpha ends as 0 or 255: 40 to 117 is opaque on 1 of 4 pixels (even
                    // x and y), 118 to 161 on half in a checkerboard, and 162 to 235 on 3 of 4.
                    if (Value > 235) return 255;
                    if (Value < 40) return 0;
                    if (Value < 118)
                    {
                        if (X % 2 == 0 && Y % 2 == 0) return 255;
                        return 0;    //<255 stripped diag
                    }
                    if (Value < 162)
                    {
                        if (X % 2 == Y % 2) return 255;
                        return 0;    //<255 normal checker
                    }

                    if (X % 2 == 0 && Y % 2 == 0) return 0; //<255 all blk
                    return 255;
                }
            }
            // Reached for alpha only when MakeSafe is false.
            if (Alpha)
                Step *= 2;


            int XP = X % 2;
            int YP = Y % 2;

            int V;
            // Example with Value 100 and Step 9: checker cells round 11.1 to 11, giving 99; even x
            // with odd y floors to 99; odd x with even y ceils to 12, giving 108. Rounding up is
            // clamped at 255.
            if (XP == YP) //checker
            {
                V = Step * (int)Math.Round((Double)Value / Step);
                if (V > 255) V = 255;
                return V;
            }

            if (XP == 0) //Stripes down
                return Step * (int)Math.Floor((Double)Value / Step);

            V = Step * (int)Math.Ceiling((Double)Value / Step);
            if (V > 255) V = 255;
            return V;
        }
        /// <summary>
        /// Sorts by descending count, repeating adjacent-swap passes until one makes no swap; it
        /// removes Transparent from CountList and, if present, fixes it at index 0 outside the
        /// sort.
        /// </summary>
        private static List<Color> SortColorList(System.Collections.Generic.Dictionary<Color, int> CountList)
        {
            List<Color> C = new List<Color>();
            int Start = 0;//If we have a transparent then start at #2

            if (CountList.ContainsKey(Transparent))
            {
                C.Add(Transparent);
                CountList.Remove(Transparent);
                Start++;
            }

            System.Collections.Generic.Dictionary<Color, int>.Enumerator Keys = CountList.GetEnumerator();
            while (Keys.MoveNext())
                C.Add(Keys.Current.Key);

            Color CO;
            int Cnt = 0;
            Boolean Done = false;
            do
            {
                Cnt++;
                Done = false;
                for (int x = Start; x < C.Count - 1; x++)
                {
                    if (CountList[C[x]] < CountList[C[x + 1]])
                    {
                        CO = C[x];
                        C[x] = C[x + 1];
                        C[x + 1] = CO;
                        Done = true;
                    }
                }
            } while (Done);
            return C;
        }

        /// <summary>
        /// Returns the first step whose quotient falls under MaxCols*6 (1536), or 19 if none does.
        /// Example: 5000 colors gives 2500, 1666, then 1000 at step 5.
        /// </summary>
        private static int GetSteps(int Count, int MaxCols)
        {
            int StepsFac = 1;
            for (int cnt = 0; cnt < Steps.Length; cnt++)
            {
                //If our color count is way too much... so we must begin to skip colors...
                StepsFac = Steps[cnt];
                if (Count / Steps[cnt] < MaxCols * 6)
                    break;
            }
            return StepsFac;
        }
        /// <summary>
        /// The 256 most frequent colors each get their own slot. Each further color is indexed to
        /// the nearest of those by summed absolute ARGB differences, with ties going to the
        /// earlier, more frequent slot.
        /// </summary>
        private static Color[] GetPalette(List<Color> Sort, System.Collections.Generic.Dictionary<Color, int> Index, int MaxCols, int Step)
        {
            Color[] C = new Color[MaxCols];
            for (int x = 0; x < MaxCols && x < Sort.Count; x++)
            {
                C[x] = Sort[x];
                Index.Add(Sort[x], x);
            }

            if (Sort.Count > MaxCols)
            {
                int D = 0;
                int MinD = int.MaxValue;
                int MinI = 0;
                Color C2, C1;
                for (int x = MaxCols; x < Sort.Count; x++)
                {
                    C1 = Sort[x];
                    MinI = 0;
                    MinD = int.MaxValue;
                    for (int y = 0; y < MaxCols; y++)
                    {
                        C2 = Sort[y];
                        D = Math.Abs(C1.A - C2.A) + Math.Abs(C1.R - C2.R) + Math.Abs(C1.G - C2.G) + Math.Abs(C1.B - C2.B);
                        if (D < MinD)
                        {
                            MinD = D;
                            MinI = y;
                            if (MinD == 0) break;
                        }
                    }
                    Index.Add(Sort[x], MinI);
                }
            }

            return C;
        }
        /// <summary>
        /// Same nearest-slot search as GetPalette, for a stepped pixel color missing from Index; an
        /// exact match stops the scan early.
        /// </summary>
        private static void AddColorToIndex(Color Col, System.Collections.Generic.Dictionary<Color, int> Index, List<Color> Sort, int MaxCols, int Step)
        {
            int D = 0;
            int MinD = int.MaxValue;
            int MinI = 0;
            Color C2;
            MinD = int.MaxValue;
            for (int y = 0; y < MaxCols && y < Sort.Count; y++)
            {
                C2 = Sort[y];

                D = Math.Abs(Col.A - C2.A) + Math.Abs(Col.R - C2.R) + Math.Abs(Col.G - C2.G) + Math.Abs(Col.B - C2.B);

                if (D < MinD)
                {
                    MinD = D;
                    MinI = y;
                    if (MinD == 0)
                        break;
                }
            }
            Index.Add(Col, MinI);
        }

        /// <summary>
        /// Counts distinct colors from the BGRA pixel bytes; HasAlpha reports whether any entry
        /// with alpha below 255 was added.
        /// </summary>
        unsafe private static System.Collections.Generic.Dictionary<Color, int> GetColorList(RenderImage NewImage, int Bits, Boolean MakeSafe, Boolean IncludeTransparent, out Boolean HasAlpha)
        {
            System.Collections.Generic.Dictionary<Color, int> Alpha65Colors = new System.Collections.Generic.Dictionary<Color, int>();

            if (NewImage == null)
            {
                HasAlpha = false;
                return Alpha65Colors;
            }

            int Wid = NewImage.Width;
            int Hit = NewImage.Height;

            HasAlpha = false;
            // An exception ends the scan and returns what was counted so far.
            try
            {
                Color C;
                // Seeds the transparent color with count 1 so that a pad index exists.
                if (IncludeTransparent)
                {
                    C = RenderColors.Transparent;
                    if (!Alpha65Colors.ContainsKey(C))
                    {
                        HasAlpha = true;
                        Alpha65Colors.Add(C, 1);
                    }
                }

                byte* fPtr = (byte*)NewImage.CreatePointerToData().ToPointer();
                int A;
                int y, x;
                for (y = 0; y < Hit; y++)
                {
                    for (x = 0; x < Wid; x++)
                    {
                        A = *(fPtr + 3);
                        if (MakeSafe)
                        {
                            // MakeSafe records a translucent pixel twice: an alpha-0 variant at
                            // count 0, which never grows, and the opaque variant, which is
                            // counted. DrawImage's dithered alpha yields either one, so both need
                            // palette entries.
                            if (A < 255)
                            {
                                C = Color.FromArgb(0, *(fPtr + 2), *(fPtr + 1), *fPtr);
                                if (!Alpha65Colors.ContainsKey(C))
                                {
                                    HasAlpha = true;
                                    Alpha65Colors.Add(C, 0);
                                }
                            }
                            C = Color.FromArgb(255, *(fPtr + 2), *(fPtr + 1), *fPtr);
                        }
                        else
                            C = Color.FromArgb(*(fPtr + 3), *(fPtr + 2), *(fPtr + 1), *fPtr);

                        //Add Date to Alpha65Colors
                        if (!Alpha65Colors.ContainsKey(C))
                        {
                            // A new opaque color starts at 2 and a new translucent one at 0, and
                            // each repeat adds 1. So translucent colors sort below opaque ones of
                            // equal frequency.
                            if (C.A < 255)
                            {
                                HasAlpha = true;
                                Alpha65Colors.Add(C, 0);
                            }
                            else Alpha65Colors.Add(C, 2); //count
                        }
                        else Alpha65Colors[C]++; //Count
                        fPtr += 4;
                    }
                }
                NewImage.ReleasePointerToData();
            }
            catch { }

            return Alpha65Colors;
        }
    }
}
