// Stand-in for the OpenCvSharp4.Extensions package, which is not served here. It holds only what the
// app calls: BitmapConverter.ToBitmap, for the camera's 8-bit 3-channel BGR frames.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace OpenCvSharp.Extensions;

/// <summary>
/// Converts a Mat into a System.Drawing.Bitmap.
/// </summary>
public static class BitmapConverter
{
    /// <summary>
    /// Copies an 8-bit 3-channel BGR Mat into a new 24 bpp Bitmap, row by row. Both keep a pixel as
    /// B, G, R, but their rows may be padded to different strides.
    /// </summary>
    public static Bitmap ToBitmap(this Mat src)
    {
        if (src == null)
            throw new ArgumentNullException(nameof(src));
        if (src.Type() != MatType.CV_8UC3)
            throw new ArgumentException("Only 8-bit 3-channel BGR is supported.", nameof(src));

        int width = src.Width, height = src.Height;
        var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
        var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly,
            PixelFormat.Format24bppRgb);
        try
        {
            var row = new byte[width * 3];
            for (var y = 0; y < height; y++)
            {
                Marshal.Copy(src.Ptr(y), row, 0, row.Length);
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
            }
        }
        finally
        {
            bitmap.UnlockBits(data);
        }

        return bitmap;
    }
}
