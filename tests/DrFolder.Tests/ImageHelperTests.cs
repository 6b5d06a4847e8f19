/*
 * Converts blank PNG pictures with ImagingHelper.ConvertToIcon and checks the header and first
 * directory entry of the icon it writes.
 */
using System.Drawing;
using System.IO;
using DrFolder.Helper;
using Xunit;

namespace DrFolder.Tests
{
    public class ImageHelperTests
    {
        private static byte[] Convert(int width, int height, int size, bool preserveAspectRatio)
        {
            using (Bitmap picture = new Bitmap(width, height))
            using (MemoryStream input = new MemoryStream())
            using (MemoryStream output = new MemoryStream())
            {
                picture.Save(input, System.Drawing.Imaging.ImageFormat.Png);
                input.Position = 0;
                Assert.True(ImageHelper.ImagingHelper.ConvertToIcon(input, output, size, preserveAspectRatio));
                return output.ToArray();
            }
        }

        [Fact]
        public void ConvertToIconWritesOneImageOfTheChosenSize()
        {
            byte[] icon = Convert(64, 64, 256, false);
            // Reserved 0, type 1 (icon), one image; 256 is stored as 0.
            Assert.Equal(new byte[] { 0, 0, 1, 0, 1, 0, 0, 0 }, new[] { icon[0], icon[1], icon[2], icon[3], icon[4], icon[5], icon[6], icon[7] });
            // Image data starts at byte 22, after the 6-byte header and one 16-byte directory
            // entry.
            using (Bitmap image = new Bitmap(new MemoryStream(icon, 22, icon.Length - 22)))
            {
                Assert.Equal(new Size(256, 256), image.Size);
            }
        }

        [Fact]
        public void PreservingTheAspectRatioHalvesTheHeightOfAWidePicture()
        {
            byte[] icon = Convert(100, 50, 32, true);
            // Bytes 6 and 7 are the entry's width and height: 100 by 50 fitted to 32 keeps the 2:1
            // ratio, giving 32 by 16.
            Assert.Equal(32, icon[6]);
            Assert.Equal(16, icon[7]);
        }
    }
}
