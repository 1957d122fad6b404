using System;
using System.IO;
using System.Net.Sockets;
using OpenCvSharp;
using OpenCvSharp.Blob;
using OpenCvSharp.Extensions;

namespace みまもりカム;
public static class MatExtensions
{
    public static MemoryStream ToMemoryStream(this Mat src, string ext, ImageEncodingParam[]? prms = null)
    {
        if (src == null)
            throw new ArgumentNullException(nameof(src));

        ext = "." + ext.TrimStart('.');

        return src.ToMemoryStream();
    }
    public static bool ImEncodeShim(string ext, Mat src, out byte[] buf, ImageEncodingParam[]? prms = null)
    {
        buf = null;
        var ms = src.ToMemoryStream(ext, prms);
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
