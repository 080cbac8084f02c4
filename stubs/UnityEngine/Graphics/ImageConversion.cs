// Stand-in for UnityEngine.ImageConversion: EncodeToPNG writes a texture's (blank) pixels as a real PNG file's bytes.
using System.IO;
using System.IO.Compression;

namespace UnityEngine {

public static class ImageConversion {
    // An 8-bit RGB PNG of the texture's size; every pixel black (nothing is drawn).
    public static byte[] EncodeToPNG(this Texture2D tex) {
        int w = tex.width, h = tex.height;
        var raw = new MemoryStream();
        using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true)) {
            var row = new byte[1 + w * 3]; // filter byte 0, then the row's pixels
            for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
        }
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
        var ihdr = new byte[13];
        BigEndian(ihdr, 0, (uint)w); BigEndian(ihdr, 4, (uint)h);
        ihdr[8] = 8; ihdr[9] = 2; // bit depth 8, colour type RGB
        Chunk(png, "IHDR", ihdr);
        Chunk(png, "IDAT", raw.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data) {
        var head = new byte[8];
        BigEndian(head, 0, (uint)data.Length);
        for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
        s.Write(head, 0, 8);
        s.Write(data, 0, data.Length);
        uint crc = 0xFFFFFFFF;
        for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
        foreach (var b in data) crc = Crc(crc, b);
        var tail = new byte[4];
        BigEndian(tail, 0, crc ^ 0xFFFFFFFF);
        s.Write(tail, 0, 4);
    }

    static uint Crc(uint crc, byte b) {
        crc ^= b;
        for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        return crc;
    }

    static void BigEndian(byte[] a, int at, uint v) {
        a[at] = (byte)(v >> 24); a[at + 1] = (byte)(v >> 16); a[at + 2] = (byte)(v >> 8); a[at + 3] = (byte)v;
    }
}

}
