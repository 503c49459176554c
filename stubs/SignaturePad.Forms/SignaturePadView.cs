// Stand-in for Xamarin.Controls.SignaturePad.Forms (not served here): a view that keeps strokes and gives them back as a PNG image.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    /// <summary>
    /// The library's enum also offers Jpeg; only Png exists here.
    /// </summary>
    public enum SignatureImageFormat
    {
        Png
    }

    public class SignaturePadView : View
    {
        const int Border = 4;
        readonly List<List<Point>> strokes = new List<List<Point>>();

        public bool IsBlank => strokes.Count == 0;

        // What a touch does: a finger put down starts a stroke, a finger moved adds to it.
        public void AddPoint(Point point, bool startsStroke = false)
        {
            if (startsStroke || strokes.Count == 0) strokes.Add(new List<Point>());
            strokes[strokes.Count - 1].Add(point);
        }

        /// <summary>
        /// The format argument is ignored. Strokes are always black, three pixels wide, on white,
        /// cropped to the strokes plus a 4-pixel border, whereas the library draws with the view's
        /// StrokeColor, StrokeWidth and BackgroundColor.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format)
        {
            if (IsBlank) return Task.FromResult<Stream>(null);
            var all = strokes.SelectMany(s => s).ToList();
            int left = (int)Math.Floor(all.Min(p => p.X)) - Border, top = (int)Math.Floor(all.Min(p => p.Y)) - Border;
            int width = (int)Math.Ceiling(all.Max(p => p.X)) + Border - left + 1, height = (int)Math.Ceiling(all.Max(p => p.Y)) + Border - top + 1;
            var pixels = new byte[width * height];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = 255;
            foreach (var stroke in strokes)
                for (int i = 0; i < stroke.Count; i++)
                {
                    var a = stroke[Math.Max(i - 1, 0)];
                    var b = stroke[i];
                    int steps = (int)Math.Ceiling(Math.Max(Math.Abs(b.X - a.X), Math.Abs(b.Y - a.Y))) + 1;
                    for (int s = 0; s <= steps; s++)
                    {
                        int x = (int)Math.Round(a.X + (b.X - a.X) * s / steps) - left, y = (int)Math.Round(a.Y + (b.Y - a.Y) * s / steps) - top;
                        for (int dy = -1; dy <= 1; dy++)
                            for (int dx = -1; dx <= 1; dx++) pixels[(y + dy) * width + x + dx] = 0;
                    }
                }
            return Task.FromResult<Stream>(new MemoryStream(EncodePng(pixels, width, height)));
        }

        // 8-bit greyscale PNG: one IHDR, one zlib IDAT of unfiltered rows, IEND.
        static byte[] EncodePng(byte[] pixels, int width, int height)
        {
            var raw = new byte[(width + 1) * height];
            for (int y = 0; y < height; y++) Buffer.BlockCopy(pixels, y * width, raw, y * (width + 1) + 1, width);
            var zlib = new MemoryStream();
            zlib.WriteByte(0x78); zlib.WriteByte(0x9C);
            using (var deflate = new DeflateStream(zlib, CompressionLevel.Optimal, true)) deflate.Write(raw, 0, raw.Length);
            uint s1 = 1, s2 = 0;
            foreach (var b in raw) { s1 = (s1 + b) % 65521; s2 = (s2 + s1) % 65521; }
            WriteBE(zlib, (s2 << 16) | s1);

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var header = new MemoryStream();
            WriteBE(header, (uint)width); WriteBE(header, (uint)height);
            header.Write(new byte[] { 8, 0, 0, 0, 0 }, 0, 5);
            WriteChunk(png, "IHDR", header.ToArray());
            WriteChunk(png, "IDAT", zlib.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(Stream png, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Buffer.BlockCopy(data, 0, body, 4, data.Length);
            WriteBE(png, (uint)data.Length);
            png.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteBE(png, crc ^ 0xFFFFFFFF);
        }

        static void WriteBE(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }
    }
}
