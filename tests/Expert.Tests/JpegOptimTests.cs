using System.Drawing;
using System.Drawing.Imaging;
using JpegOptimWrapper;
using Xunit;

namespace Expert.Tests;

public class JpegOptimTests
{
    [Fact]
    public async Task ProcessAsync_RecompressesAJpegThroughDebiansJpegoptim()
    {
        // As DxPdfLib calls it: the page image is saved as JPEG and handed on unrewound.
        using var bitmap = new Bitmap(64, 48);
        using (var g = Graphics.FromImage(bitmap))
            g.FillRectangle(Brushes.SteelBlue, 8, 8, 40, 24);
        using var source = new MemoryStream();
        bitmap.Save(source, ImageFormat.Jpeg);

        var optim = new JpegOptim(new JpegOptimOptions { JpegOptimExePath = "/usr/bin/jpegoptim" });
        using var result = await optim.ProcessAsync(source);

        var bytes = result.ToArray();
        Assert.True(bytes.Length > 2 && bytes[0] == 0xFF && bytes[1] == 0xD8, "not a JPEG");
        // Progressive by default: the frame is SOF2.
        Assert.Contains(Enumerable.Range(0, bytes.Length - 1), i => bytes[i] == 0xFF && bytes[i + 1] == 0xC2);
        using var image = Image.FromStream(result); // unrewound, as DxPdfLib reads it
        Assert.Equal(new Size(64, 48), image.Size);
    }
}
