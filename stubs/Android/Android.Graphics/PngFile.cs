// Part of the Bitmap stand-in: writes a bitmap as a PNG file (the cloud save's cover image).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Android.Graphics
{
    /// <summary>
    /// A minimal PNG writer: 8-bit RGBA, no filtering, one IDAT chunk.
    /// </summary>
    internal static class PngFile
    {
        /// <summary>
        /// Writes a bitmap's ARGB pixels to a PNG file: each row becomes a filter byte 0 and then
        /// R, G, B, A bytes, all rows are zlib-compressed into one IDAT chunk, and each chunk gets
        /// its big-endian length and a CRC-32 taken over its type and data, using the table built
        /// once here.
        /// </summary>
        private static readonly uint[] crcTable = MakeCrcTable();

        internal static void Write(Bitmap bitmap, string path)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;
            int[] pixels = bitmap.Pixels;

            // Each row is a filter byte (0, none) and then R, G, B, A per pixel.
            byte[] raw = new byte[height * (1 + width * 4)];
            int at = 0;
            for (int y = 0; y < height; y++)
            {
                raw[at++] = 0;
                for (int x = 0; x < width; x++)
                {
                    int argb = pixels[y * width + x];
                    raw[at++] = (byte)(argb >> 16);
                    raw[at++] = (byte)(argb >> 8);
                    raw[at++] = (byte)argb;
                    raw[at++] = (byte)(argb >> 24);
                }
            }

            MemoryStream compressed = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                zlib.Write(raw, 0, raw.Length);
            }

            byte[] header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 6;

            using (FileStream file = File.Create(path))
            {
                file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                WriteChunk(file, "IHDR", header);
                WriteChunk(file, "IDAT", compressed.ToArray());
                WriteChunk(file, "IEND", new byte[0]);
            }
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            byte[] number = new byte[4];

            WriteBigEndian(number, 0, (uint)data.Length);
            stream.Write(number, 0, 4);
            stream.Write(typeBytes, 0, 4);
            stream.Write(data, 0, data.Length);

            uint crc = 0xffffffff;
            crc = UpdateCrc(crc, typeBytes);
            crc = UpdateCrc(crc, data);
            WriteBigEndian(number, 0, crc ^ 0xffffffff);
            stream.Write(number, 0, 4);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint UpdateCrc(uint crc, byte[] data)
        {
            foreach (byte b in data)
            {
                crc = crcTable[(crc ^ b) & 0xff] ^ (crc >> 8);
            }

            return crc;
        }

        private static uint[] MakeCrcTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xedb88320 ^ (c >> 1) : c >> 1;
                }

                table[n] = c;
            }

            return table;
        }
    }
}
