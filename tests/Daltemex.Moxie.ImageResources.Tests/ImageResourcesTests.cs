using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Daltemex.Moxie.ImageResources;
using Xunit;

/// <summary>
/// WPF (BitmapImage, IValueConverter) does not load on Mono, so the image lookup is followed below
/// the window: the resource set that ResourceExists lists, and the ribbon sizing of ImageDpiHelper
/// with the DPI that DetermineDpiFactor would otherwise read through gdi32.
/// </summary>
public class ImageResourcesTests
{
    private static readonly Assembly Part = typeof(ImageDpiHelper).Assembly;

    [Fact]
    public void FirstResourceSetHoldsThePlaceholderEveryUnknownNameFallsBackOn()
    {
        // Read the way ImageDpiConverter.ResourceExists reads it: the first manifest resource,
        // entries under "images/", and the name InitializeMissingImage builds.
        string first = Part.GetManifestResourceNames()[0];
        using (var set = new ResourceSet(Part.GetManifestResourceStream(first)))
        {
            var entries = set.Cast<DictionaryEntry>().ToDictionary(e => e.Key.ToString(), e => e.Value);
            Assert.Contains("images/common/colors/emptyimage.png", entries.Keys);
            Assert.DoesNotContain("images/open_96.png", entries.Keys);

            var png = new MemoryStream();
            ((Stream)entries["images/common/colors/emptyimage.png"]).CopyTo(png);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.ToArray().Take(4).ToArray());
        }
    }

    [Fact]
    public void LaterCallsGiveTheSameDpiBucketAsTheFirst()
    {
        // The raw DPI the first call read through gdi32 and kept.
        typeof(ImageDpiHelper).GetField("xDpiFactor", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 120.0);

        Assert.Equal(144, ImageDpiHelper.DetermineDpiFactor());
    }

    [Theory]
    [InlineData(96.0, 86.0, 106.0)]
    [InlineData(120.0, 96.0, 116.0)]
    [InlineData(144.0, 110.0, 124.0)]
    [InlineData(192.0, 122.0, 132.0)]
    [InlineData(110.0, 86.0, 86.0)]
    public void RibbonHeightsFollowTheDpi(double dpi, double bar, double ribbon)
    {
        typeof(ImageDpiHelper).GetField("xDpiFactor", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, dpi);

        Assert.Equal(bar, ImageDpiHelper.RibbonBarHeight(ImageDpiHelper.RibbonSection.RibbonBar));
        Assert.Equal(ribbon, ImageDpiHelper.RibbonBarHeight(ImageDpiHelper.RibbonSection.Ribbon));
        // A tab is not sized by DPI; the section names the callers pass follow bar and ribbon.
        Assert.Equal(86.0, ImageDpiHelper.RibbonBarHeight(ImageDpiHelper.RibbonSection.RibbonTab));
        Assert.Equal(bar, ImageDpiHelper.RibbonBarHeight(ImageDpiHelper.RibbonSection.PageCommandBar));
        Assert.Equal(bar, ImageDpiHelper.RibbonBarHeight());
        Assert.Equal(ribbon, ImageDpiHelper.RibbonBarHeight(ImageDpiHelper.RibbonSection.Large));
    }
}
