using System;
using System.IO;

using ZalneMex;
using ZalneMex.Render;

namespace DalraNia.Exporters
{
    /// <summary>
    /// Pure C# implementation of an AVI file maker
    /// Linux/Mac
    /// </summary>
    internal class AviWriter
    {
        /// <summary>
        /// Frames per second; it is also the stream rate, with scale 1.
        /// </summary>
        private int frameRate;

        /// <summary>
        /// How many frames we will write in the file
        /// </summary>
        private int frameCount;

        /// <summary>
        /// How many frames we have written
        /// </summary>
        private int  currentFrameNumber;

        /// <summary>
        /// Width of each image frame in pixels.
        /// Must be a multiple of four.
        /// </summary>
        private int frameWidth;

        /// <summary>
        /// Height of each image frame in pixels.
        /// </summary>
        private int  frameHeight;

        private int bitCount;
        private int  frameBufferSize;
        private byte[] frameBuffer;
        private int dataOffset;
        private int []frameDataIndex;
        private int posInFile;

        private FileStream fileOutputStream;


        /// <summary>
        /// Opens the movie file for writing and writes header with
        /// the file name.
        /// </summary>
        /// <param name="fileName">Name of the .avi file that will
        ///        be created or truncated when we opened for writing.</param>
        /// <param name="waveFileName">Name of a .wav file.
        ///        Audio is not written; the movie is always silent.</param>
        /// <param name="width">Width of the move in pixels</param>
        /// <param name="height">Height of the movie in pixels</param>
        /// <param name="nFrames">Number of frames. Cannot be changed later. </param>
        /// <param name="framesPerSecond">Framerate</param>
        public AviWriter(string fileName, string waveFileName,
                      int width, int height,
                      int nFrames, int framesPerSecond)
        {
            frameWidth = width;
            frameHeight = height;
            frameCount = nFrames;
            frameRate = framesPerSecond;

            bitCount = 24;
    
            int RIFFindexSize = 8;
            int RIFFheaderSize = 12;

            int numberOfStreams = 1;

            // Width must divide by 4 so each 24-bit row is a multiple of 4 bytes with no padding;
            // height must be even.
            if ((frameWidth & 3) != 0 || (frameHeight & 1) != 0)
                throw new Exception("Bad frame format. Width must be divisible by 4, and height by 2");

            fileOutputStream = new FileStream(fileName, FileMode.Create);

            // 3 bytes per pixel at 24 bits: floor(25 / 8) = 3. For example, 640x480 gives 921600
            // bytes.
            frameBufferSize = frameWidth * frameHeight * (int)Math.Floor((bitCount + 1.0f) / 8.0f);

            frameBuffer = new byte[frameBufferSize];
            // One file offset is recorded for each frame and written out in the idx1 index by
            // close.
            frameDataIndex = new int[frameCount];

            // Number of usecs per frame. FPS = 1e6 / frameTime;
            int frameTime = (int)(1000000.0f / frameRate);

            int aviFlags = 16 + 2048; // has index + trust the chunk types
            int numValidFrames = 0;
            int scale = 1;
            int quality = 0;

            int listHeaderSize = 192;

            // 16 bytes for each index entry plus 8 for the "idx1" tag and its size. For example,
            // 10 frames gives 168.
            int AVIindexSize = 16 * frameCount + 8; // index entries plus "idx1" and its size
	        // Every frame chunk is an 8-byte header plus the pixels; the extra 12 bytes cover
	        // "LIST", its size and "movi".
	        int aviMovieSize = (frameBufferSize + RIFFindexSize) * frameCount + RIFFheaderSize;
            // Fixed length of everything from the "AVI " tag to the movi list; it has to match the
            // header fields written below.
            int headerSize = 204;
            int riffSize = headerSize + aviMovieSize + AVIindexSize;

             ccOut("RIFF");
             dWordOut(riffSize);
    
             ccOut("AVI ");
             ccOut("LIST");
             dWordOut(listHeaderSize);

             ccOut("hdrl");
             ccOut("avih");
          dWordOut(56);
          dWordOut(frameTime); // "MicroSecPerFrame"
          dWordOut(frameBufferSize * frameRate);
            dWordOut(0);
            dWordOut(aviFlags);
            dWordOut(frameCount);
            dWordOut(numValidFrames);
            dWordOut(numberOfStreams); // streams
            dWordOut(frameBufferSize);
          dWordOut(frameWidth);
          dWordOut(frameHeight);
            dWordOut(0); // reserved
            dWordOut(0);
            dWordOut(0);
            dWordOut(0);

            // write stream information
            ccOut("LIST");
            dWordOut(116); // size of this list,
            ccOut("strl");

            ccOut("strh");
            dWordOut(56);
            ccOut("vids");
            dWordOut(0); //position 32: stream type
            dWordOut(0);
            wordOut(0); // priority
            wordOut(0); // language
            dWordOut(0); //initial frames!!!
            dWordOut(scale);
            dWordOut(frameRate); // rate
            dWordOut(0); // start
            dWordOut(frameCount); // length
            dWordOut(frameBufferSize); //position 52! suggested buffer size
            dWordOut(quality);
            dWordOut(0);
            wordOut(0);
            wordOut(0);
            wordOut(frameWidth); // rframe
            wordOut(frameHeight); // rframe

            //position 76: stream format
            ccOut("strf");
            dWordOut(40);
            dWordOut(40);
            dWordOut(frameWidth);
            dWordOut(frameHeight);
            wordOut(1);
            wordOut(bitCount); 
            dWordOut(0); //position 92 (compression, pixel format BI_RGB)
            dWordOut(frameBufferSize);
            dWordOut(0);
            dWordOut(0);
            dWordOut(0);
            dWordOut(0);

            ccOut("LIST");
            dWordOut(aviMovieSize - 8); // Subtract LIST itself size
            ccOut("movi");
            // Index offsets count from the "movi" tag, so the first chunk is at 4.
            dataOffset = 4;
            currentFrameNumber = 0;
        }

        /// <summary>
        /// Adds single frame to the AVI file. 
        /// Throws exception when adding the frame beyond the
        /// range announced when opening the file, or on disk I/O error.
        /// Constructs an AVI chunk. All the chunk headers are built automatically here.
        /// </summary>
        /// <param name="NewImage">RenderImage</param>
        public unsafe void AddImage(RenderImage NewImage)
        {
            if (NewImage != null && NewImage.Width == frameWidth && NewImage.Height == frameHeight)
            {
                int width = NewImage.Width;
                int height = NewImage.Height;

                try
                {
                    // Source pixels are 4 bytes each in B, G, R, A order; the alpha byte is
                    // skipped.
                    byte* p = (byte*)NewImage.CreatePointerToData().ToPointer();
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            setPixel(x, y, p[2], p[1], p[0]);
                            p += 4;
                        }

                        // Rows follow each other with no padding: RenderImage locks 32bpp rows of
                        // Width * 4 bytes on every platform, as its other readers assume.
                    }

                    NewImage.ReleasePointerToData();
                }
                catch
                {
                }
            }

            // A frame is always written, even for a missing or wrongly sized image; the buffer
            // then keeps whatever the last frame left there.
            addFrame();
        }

        public void addFrame()
        {
            // No more frames can be added than the constructor declared, because all header sizes
            // were worked out from that count.
            if (currentFrameNumber >= frameCount)
                throw new Exception("Can't add frame " + (currentFrameNumber + 1) + ", only " + frameCount + " allocated");

            frameDataIndex[currentFrameNumber] = dataOffset;

            ccOut("00db");
            dWordOut(frameBufferSize);
            fileOutputStream.Write(frameBuffer, 0, frameBuffer.Length);

            dataOffset = dataOffset + 8 + frameBufferSize;
            currentFrameNumber++;
        }

        public void wordOut(int i)
        {
            int b0 = i & 0xFF; i >>= 8;
            int b1 = i & 0xFF;
            fileOutputStream.WriteByte((byte)b0);
            fileOutputStream.WriteByte((byte)b1);

            posInFile += 2;
        }

        public void dWordOut(int i)
        {
            int b0 = i & 0xFF; i >>= 8;
            int b1 = i & 0xFF; i >>= 8;
            int b2 = i & 0xFF; i >>= 8;
            int b3 = i & 0xFF;
            fileOutputStream.WriteByte((byte)b0);
            fileOutputStream.WriteByte((byte)b1);
            fileOutputStream.WriteByte((byte)b2);
            fileOutputStream.WriteByte((byte)b3);

            posInFile += 4;
        }                

        public void ccOut(String text)
        {
            for (int i = 0; i < 4; i++)
                fileOutputStream.WriteByte((byte)text[i]);

            posInFile += 4;
        }

        /// <summary>
        /// Writes the index with one entry per declared frame, then closes the file; frames never
        /// added keep offset 0.
        /// </summary>
        public void close()
        {
            // Now we can calculate the size of index
            int aviIndexSize = 16 * frameCount;

            ccOut("idx1");
            dWordOut(aviIndexSize); // size of the rest of the AVI index

            for (int i = 0; i < frameCount; i++)
            {
                ccOut("00db");
                dWordOut(16);
                dWordOut(frameDataIndex[i]);
                dWordOut(frameBufferSize);
            }

            fileOutputStream.Close();
        }

        /// <summary>
        /// Sets individual pixel to the given RGB value. If the active
        /// frame is not set, does nothing (will not throw exceptions, 
        /// array out of bounds errors etc).
        /// </summary>
        /// <param name="x">X position</param>
        /// <param name="y">Y position</param>
        /// <param name="r">Red component [0x00 .. 0xFF]</param>
        /// <param name="g">Green component [0x00 .. 0xFF]</param>
        /// <param name="b">Blue component [0x00 .. 0xFF]</param>
        public void setPixel(int x, int y, int r, int g, int b) 
        { 
            // AVI bitmaps are stored bottom-up, so row 0 of the image goes to the last row of the
            // buffer.
            y = frameHeight - y - 1;

            if (x < 0 || y < 0 || x > frameWidth || y > frameHeight)
                return;

            // Three bytes per pixel in B, G, R order; rows need no padding because the width is a
            // multiple of 4.
            int i = (y * frameWidth + x) * 3;
            frameBuffer[i] = (byte)b;
            frameBuffer[i + 1] = (byte)g;
            frameBuffer[i + 2] = (byte)r;
        }

        private void clearFrame(int r, int g, int b)
        {
            for (int i = 0; i < frameBufferSize; i += 3)
            {
                frameBuffer[i] = (byte)b;
                frameBuffer[i + 1] = (byte)g;
                frameBuffer[i + 2] = (byte)r;
            }
        }
 
        public void errMessage(string s)
        {
            ZalneMex.Forms.MessageForm.Show(s, "~Error", "Error", MessageBoxButtons.OK);
        }
        }
    }
