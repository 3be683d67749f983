using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;

namespace ZalneMex.Render.PNG
{
    /// <summary>
    /// Writes a PNG file from ARGB pixels (A&lt;&lt;24|R&lt;&lt;16|G&lt;&lt;8|B): 32 bits gives RGBA,
    /// 24 bits RGB with the alpha dropped, and 8 bits a palette image whose pixels are palette
    /// indexes, with a tRNS chunk when any palette entry is not opaque.
    /// </summary>
    internal class PngEncoder
    {
        int[] MyPixels;
        int MyWidth;
        int MyHeight;
        int MyBits;
        Color[] MyPalette;

        public PngEncoder(int[] Pixels, int Width, int Height, int Bits)
        {
            MyPixels = Pixels;
            MyWidth = Width;
            MyHeight = Height;
            MyBits = Bits;
        }

        public PngEncoder(int[] Indexes, int Width, int Height, int Bits, Color[] Palette) : this(Indexes, Width, Height, Bits)
        {
            MyPalette = Palette;
        }

        public byte[] pngEncode()
        {
            MemoryStream MS = new MemoryStream();
            // Every PNG stream must begin with this fixed eight-byte signature.
            MS.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);

            bool Palette = MyBits == 8 && MyPalette != null;
            // Any Bits value other than 24, and 8 without a palette, is written as four-channel
            // RGBA.
            int Channels = Palette ? 1 : (MyBits == 24 ? 3 : 4);
            byte[] Header = new byte[13];
            PutInt(Header, 0, MyWidth);
            PutInt(Header, 4, MyHeight);
            Header[8] = 8;
            // Bit depth is 8 per sample. Colour type 3 is palette, 2 is RGB and 6 is RGBA.
            Header[9] = (byte)(Palette ? 3 : (Channels == 3 ? 2 : 6));
            WriteChunk(MS, "IHDR", Header);

            if (Palette)
            {
                byte[] Plte = new byte[MyPalette.Length * 3];
                // Holds one past the index of the last translucent entry. For a 5-entry palette
                // where only entry 2 is translucent, tRNS gets 3 bytes.
                int LastAlpha = 0;
                for (int I = 0; I < MyPalette.Length; I++)
                {
                    Plte[I * 3] = MyPalette[I].R;
                    Plte[I * 3 + 1] = MyPalette[I].G;
                    Plte[I * 3 + 2] = MyPalette[I].B;
                    if (MyPalette[I].A != 255) LastAlpha = I + 1;
                }
                WriteChunk(MS, "PLTE", Plte);
                // tRNS lists alphas up to the last translucent entry; later entries are opaque.
                if (LastAlpha > 0)
                {
                    byte[] Trns = new byte[LastAlpha];
                    for (int I = 0; I < LastAlpha; I++) Trns[I] = MyPalette[I].A;
                    WriteChunk(MS, "tRNS", Trns);
                }
            }

            WriteChunk(MS, "IDAT", Compress(GetRows(Channels), Channels));
            WriteChunk(MS, "IEND", new byte[0]);
            return MS.ToArray();
        }

        /// <summary>
        /// The raw scanlines, Channels bytes per pixel in R,G,B,A order, without filter bytes.
        /// </summary>
        private byte[] GetRows(int Channels)
        {
            // MyPixels must hold at least Width * Height values, or the loop runs past its end.
            byte[] Raw = new byte[MyWidth * MyHeight * Channels];
            int P = 0;
            for (int I = 0; I < MyWidth * MyHeight; I++)
            {
                int V = MyPixels[I];
                if (Channels == 1)
                {
                    // Only the low byte of an index is kept, so values above 255 wrap.
                    Raw[P++] = (byte)V;
                    continue;
                }
                Raw[P++] = (byte)(V >> 16);
                Raw[P++] = (byte)(V >> 8);
                Raw[P++] = (byte)V;
                // Alpha comes last, matching PNG's RGBA order, although the input holds it in the
                // top byte.
                if (Channels == 4) Raw[P++] = (byte)(V >> 24);
            }
            return Raw;
        }

        /// <summary>
        /// Filters each row with whichever of the five PNG filters gives the smallest sum of
        /// absolute values (palette rows stay unfiltered), then wraps the
        /// deflated data in a zlib header and Adler-32 checksum.
        /// </summary>
        private byte[] Compress(byte[] Raw, int Channels)
        {
            int Stride = MyWidth * Channels;
            MemoryStream Out = new MemoryStream();
            // DeflateStream writes raw deflate, so PNG's required zlib header is written here by
            // hand.
            Out.WriteByte(0x78);
            Out.WriteByte(0x9C);
            uint A = 1, B = 0;
            // The stream is left open so that disposing Deflate flushes the final block into Out.
            // The Adler-32 must be appended only after that.
            using (DeflateStream Deflate = new DeflateStream(Out, CompressionMode.Compress, true))
            {
                byte[] Line = new byte[Stride + 1];
                byte[] Best = new byte[Stride + 1];
                for (int Y = 0; Y < MyHeight; Y++)
                {
                    int Row = Y * Stride;
                    long BestSum = long.MaxValue;
                    // Palette images try only filter 0, so each of their rows is stored as is.
                    for (int Filter = 0; Filter < (Channels == 1 ? 1 : 5); Filter++)
                    {
                        Line[0] = (byte)Filter;
                        long Sum = 0;
                        for (int X = 0; X < Stride; X++)
                        {
                            int Cur = Raw[Row + X];
                            // Left is the same channel of the previous pixel. For the first pixel
                            // it is 0, and Up is 0 on the first row, as PNG defines.
                            int Left = X >= Channels ? Raw[Row + X - Channels] : 0;
                            int Up = Y > 0 ? Raw[Row - Stride + X] : 0;
                            int UpLeft = (Y > 0 && X >= Channels) ? Raw[Row - Stride + X - Channels] : 0;
                            int Pred = 0;
                            switch (Filter)
                            {
                                case 1: Pred = Left; break;
                                case 2: Pred = Up; break;
                                // Integer division floors the average: Left 200 and Up 101 predict
                                // 150.
                                case 3: Pred = (Left + Up) / 2; break;
                                case 4: Pred = Paeth(Left, Up, UpLeft); break;
                            }
                            // The byte cast wraps modulo 256: Cur 10 with Pred 20 stores 246.
                            byte V = (byte)(Cur - Pred);
                            Line[X + 1] = V;
                            // The byte counts as a signed distance from zero, so 246 adds 10. A
                            // smaller sum tends to deflate better.
                            Sum += V < 128 ? V : 256 - V;
                        }
                        // Strict comparison keeps the lower-numbered filter on ties.
                        if (Sum < BestSum)
                        {
                            BestSum = Sum;
                            Buffer.BlockCopy(Line, 0, Best, 0, Line.Length);
                        }
                    }
                    Deflate.Write(Best, 0, Best.Length);
                    for (int I = 0; I < Best.Length; I++)
                    {
                        // Adler-32 runs over the uncompressed bytes exactly as written to Deflate,
                        // filter bytes included.
                        A = (A + Best[I]) % 65521;
                        B = (B + A) % 65521;
                    }
                }
            }
            byte[] Adler = new byte[4];
            // The cast keeps all 32 bits. The checksum goes out high byte first after the deflated
            // data.
            PutInt(Adler, 0, (int)((B << 16) | A));
            Out.Write(Adler, 0, 4);
            return Out.ToArray();
        }

        private static int Paeth(int A, int B, int C)
        {
            int P = A + B - C;
            int PA = Math.Abs(P - A), PB = Math.Abs(P - B), PC = Math.Abs(P - C);
            // Ties resolve to A, then B, then C, the order the Paeth predictor requires.
            if (PA <= PB && PA <= PC) return A;
            return PB <= PC ? B : C;
        }

        private static void PutInt(byte[] Data, int Offset, int Value)
        {
            // PNG stores every integer big-endian, so the high byte comes first.
            Data[Offset] = (byte)(Value >> 24);
            Data[Offset + 1] = (byte)(Value >> 16);
            Data[Offset + 2] = (byte)(Value >> 8);
            Data[Offset + 3] = (byte)Value;
        }

        private static uint[] MyCrcTable;

        private static void WriteChunk(Stream S, string Type, byte[] Data)
        {
            byte[] Len = new byte[4];
            PutInt(Len, 0, Data.Length);
            S.Write(Len, 0, 4);
            // Type must be four ASCII characters, since only four bytes are written.
            byte[] Head = System.Text.Encoding.ASCII.GetBytes(Type);
            S.Write(Head, 0, 4);
            S.Write(Data, 0, Data.Length);
            // The CRC covers the type and data but not the length. It starts at all ones and is
            // inverted at the end.
            uint Crc = Update(0xFFFFFFFF, Head);
            Crc = Update(Crc, Data) ^ 0xFFFFFFFF;
            byte[] CrcBytes = new byte[4];
            PutInt(CrcBytes, 0, (int)Crc);
            S.Write(CrcBytes, 0, 4);
        }

        /// <summary>
        /// CRC-32 (polynomial 0xEDB88320) over the chunk type and data, as PNG requires.
        /// </summary>
        private static uint Update(uint Crc, byte[] Data)
        {
            // The table is built on first use and reused for every later chunk.
            if (MyCrcTable == null)
            {
                uint[] Table = new uint[256];
                for (uint N = 0; N < 256; N++)
                {
                    uint C = N;
                    for (int K = 0; K < 8; K++) C = (C & 1) != 0 ? 0xEDB88320 ^ (C >> 1) : C >> 1;
                    Table[N] = C;
                }
                MyCrcTable = Table;
            }
            for (int I = 0; I < Data.Length; I++) Crc = MyCrcTable[(Crc ^ Data[I]) & 0xFF] ^ (Crc >> 8);
            return Crc;
        }
    }
}
