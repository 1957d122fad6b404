/*
 * Checks that MatExtensions turns a Mat into encoded bytes of the requested format through both
 * ToMemoryStream and ImEncodeShim, by comparing each result's first two bytes, passes encoding
 * parameters through, and rejects a null Mat.
 */
using System;
using OpenCvSharp;
using Xunit;
using みまもりカム;

namespace Tests;

/// <summary>
/// Job 13: MatExtensions encodes a Mat in the format that ext names.
/// </summary>
public class MatExtensionsTests
{
    /// <summary>
    /// The cases cover an extension with and without a leading dot.
    /// </summary>
    [Theory]
    [InlineData("bmp", new byte[] { 0x42, 0x4D })]
    [InlineData(".jpg", new byte[] { 0xFF, 0xD8 })]
    public void EncodesInTheFormatAsked(string ext, byte[] magic)
    {
        using var mat = new Mat(4, 6, MatType.CV_8UC3, new Scalar(10, 20, 30));

        var fromStream = MatExtensions.ToMemoryStream(mat, ext).ToArray();
        Assert.True(MatExtensions.ImEncodeShim(ext, mat, out var fromShim));

        Assert.Equal(magic, fromStream[..2]);
        Assert.Equal(magic, fromShim[..2]);
    }

    [Fact]
    public void PassesTheEncodingParameters()
    {
        using var mat = new Mat(32, 32, MatType.CV_8UC3);
        // Random noise resists compression, so JPEG quality 10 should yield fewer bytes than
        // quality 100.
        Cv2.Randu(mat, Scalar.All(0), Scalar.All(255));

        var low = MatExtensions.ToMemoryStream(mat, "jpg", [new(ImwriteFlags.JpegQuality, 10)]).Length;
        var high = MatExtensions.ToMemoryStream(mat, "jpg", [new(ImwriteFlags.JpegQuality, 100)]).Length;

        Assert.True(low < high);
    }

    [Fact]
    public void NullMatThrows()
    {
        // Both entry points are expected to reject a null Mat.
        Assert.Throws<ArgumentNullException>(() => MatExtensions.ToMemoryStream(null, "png"));
        Assert.Throws<ArgumentNullException>(() => MatExtensions.ImEncodeShim("png", null, out _));
    }
}
