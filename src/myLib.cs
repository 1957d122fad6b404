/*
 * Encodes a Mat into an in-memory image stream, and defines Config, the network settings in
 * option.json with their defaults.
 */
using System;
using System.IO;
using OpenCvSharp;

namespace みまもりカム;
public static class MatExtensions
{
    public static MemoryStream ToMemoryStream(this Mat src, string ext, ImageEncodingParam[]? prms = null)
    {
        if (src == null)
            throw new ArgumentNullException(nameof(src));

        // Both png and .png become .png, since TrimStart removes every leading dot.
        ext = "." + ext.TrimStart('.');

        return src.ToMemoryStream(ext, prms ?? []);
    }
    public static bool ImEncodeShim(string ext, Mat src, out byte[] buf, ImageEncodingParam[]? prms = null)
    {
        var ms = ToMemoryStream(src, ext, prms);
        buf = ms.ToArray();
        return buf != null; // 空配列は「成功」とみなす
    }
}

public class Config
{
    public int ipaddr { get; set; } = 255;
    public int port { get; set; } = 201;

    public int mode { get; set; } = 0;
}
