// Stand-in for the Unity engine's PNG image codec (Texture2D.LoadImage and EncodeToPNG): 8-bit
// grey, grey with alpha, RGB, RGBA and palette images without interlacing.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    internal static class Png
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static readonly uint[] CrcTable = MakeCrcTable();

        // Pixels come out bottom row first, as a texture holds them.
        internal static bool Decode(byte[] data, out int width, out int height, out Color[] pixels)
        {
            width = height = 0;
            pixels = null;
            // Data without the PNG signature gives false here, JPEG included, while Unity's
            // Texture2D.LoadImage also reads JPEG files.
            if (data == null || data.Length < 8 || !data.AsSpan(0, 8).SequenceEqual(Signature)) return false;
            int colorType = -1;
            byte[] palette = new byte[0], paletteAlpha = new byte[0];
            var idat = new MemoryStream();
            for (int pos = 8; pos + 8 <= data.Length;)
            {
                int len = (int)ReadUInt(data, pos);
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                if (len < 0 || pos + 12 + len > data.Length) return false;
                var chunk = new ArraySegment<byte>(data, pos + 8, len);
                pos += 12 + len;
                if (type == "IHDR")
                {
                    width = (int)ReadUInt(data, chunk.Offset);
                    height = (int)ReadUInt(data, chunk.Offset + 4);
                    colorType = data[chunk.Offset + 9];
                    // Any bit depth other than 8 gives false in this stub, while Unity also loads
                    // 16-bit PNG images.
                    if (data[chunk.Offset + 8] != 8 || data[chunk.Offset + 12] != 0) return false;
                }
                else if (type == "PLTE") palette = chunk.ToArray();
                else if (type == "tRNS") paletteAlpha = chunk.ToArray();
                else if (type == "IDAT") idat.Write(chunk);
                else if (type == "IEND") break;
            }
            int channels = colorType switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            if (channels == 0 || width <= 0 || height <= 0) return false;

            var raw = new MemoryStream();
            idat.Position = 0;
            try
            {
                using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(raw);
            }
            catch (InvalidDataException) { return false; }
            byte[] bytes = raw.ToArray();
            int stride = width * channels;
            if (bytes.Length < height * (stride + 1)) return false;

            pixels = new Color[width * height];
            var prev = new byte[stride];
            var cur = new byte[stride];
            for (int row = 0; row < height; row++)
            {
                int start = row * (stride + 1);
                byte filter = bytes[start];
                for (int i = 0; i < stride; i++)
                {
                    int left = i >= channels ? cur[i - channels] : 0;
                    int up = prev[i];
                    int upLeft = i >= channels ? prev[i - channels] : 0;
                    int pred = filter switch
                    {
                        1 => left,
                        2 => up,
                        3 => (left + up) / 2,
                        4 => Paeth(left, up, upLeft),
                        _ => 0
                    };
                    cur[i] = (byte)(bytes[start + 1 + i] + pred);
                }
                int y = height - 1 - row;
                for (int x = 0; x < width; x++)
                {
                    int p = x * channels;
                    Color c;
                    switch (colorType)
                    {
                        case 0: c = Gray(cur[p], 255); break;
                        case 4: c = Gray(cur[p], cur[p + 1]); break;
                        case 2: c = Rgba(cur[p], cur[p + 1], cur[p + 2], 255); break;
                        case 6: c = Rgba(cur[p], cur[p + 1], cur[p + 2], cur[p + 3]); break;
                        default:
                            int k = cur[p];
                            if (k * 3 + 2 >= palette.Length) return false;
                            c = Rgba(palette[k * 3], palette[k * 3 + 1], palette[k * 3 + 2], k < paletteAlpha.Length ? paletteAlpha[k] : (byte)255);
                            break;
                    }
                    pixels[y * width + x] = c;
                }
                var swap = prev;
                prev = cur;
                cur = swap;
            }
            return true;
        }

        // An RGBA (or RGB) image with no filtering, top row first as PNG wants it.
        internal static byte[] Encode(int width, int height, Color[] pixels, bool alpha)
        {
            int channels = alpha ? 4 : 3;
            var raw = new byte[height * (width * channels + 1)];
            int o = 0;
            for (int row = 0; row < height; row++)
            {
                raw[o++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[(height - 1 - row) * width + x];
                    raw[o++] = ToByte(c.r);
                    raw[o++] = ToByte(c.g);
                    raw[o++] = ToByte(c.b);
                    if (alpha) raw[o++] = ToByte(c.a);
                }
            }
            var compressed = new MemoryStream();
            using (var z = new ZLibStream(compressed, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);

            var header = new byte[13];
            WriteUInt(header, 0, (uint)width);
            WriteUInt(header, 4, (uint)height);
            header[8] = 8;
            header[9] = (byte)(alpha ? 6 : 2);
            var png = new MemoryStream();
            png.Write(Signature);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(Stream s, string type, byte[] content)
        {
            var buf = new byte[content.Length + 12];
            WriteUInt(buf, 0, (uint)content.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, buf, 4);
            content.CopyTo(buf, 8);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8 + content.Length; i++) crc = CrcTable[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
            WriteUInt(buf, 8 + content.Length, crc ^ 0xFFFFFFFFu);
            s.Write(buf);
        }

        static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        static Color Gray(byte v, byte a) { return Rgba(v, v, v, a); }

        static Color Rgba(byte r, byte g, byte b, byte a) { return new Color(r / 255f, g / 255f, b / 255f, a / 255f); }

        static byte ToByte(float v) { return (byte)MathF.Round(Math.Clamp(v, 0f, 1f) * 255f); }

        static uint ReadUInt(byte[] b, int i) { return (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]); }

        static void WriteUInt(byte[] b, int i, uint v)
        {
            b[i] = (byte)(v >> 24);
            b[i + 1] = (byte)(v >> 16);
            b[i + 2] = (byte)(v >> 8);
            b[i + 3] = (byte)v;
        }
    }
}
