// Stand-in for the school's web server and the directory host: makes the PNG pictures it serves (profile pictures, the logo, sent files).
using System.IO.Compression;
using System.Text;

namespace Stubs.School
{
    public static class Png
    {
        /// <summary>
        /// A width x height picture of one colour (8-bit RGB).
        /// </summary>
        public static byte[] Solid(int width, int height, byte red, byte green, byte blue)
        {
            var rows = new MemoryStream();
            using (var z = new ZLibStream(rows, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * 3];
                for (var x = 0; x < width; x++)
                {
                    row[1 + x * 3] = red;
                    row[2 + x * 3] = green;
                    row[3 + x * 3] = blue;
                }
                for (var y = 0; y < height; y++)
                {
                    z.Write(row, 0, row.Length);
                }
            }

            var header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 2;

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", rows.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var number = new byte[4];
            WriteInt(number, 0, data.Length);
            png.Write(number);
            png.Write(typeAndData);
            WriteInt(number, 0, (int)Crc(typeAndData));
            png.Write(number);
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint Crc(byte[] data)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in data)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc ^ 0xFFFFFFFFu;
        }
    }
}
