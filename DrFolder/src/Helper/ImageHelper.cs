using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Linq;

namespace DrFolder.Helper
{
	class ImageHelper
	{
		public ImageHelper()
		{
		}

		public static class ImagingHelper
		{
			/// <summary>
			/// Generate icon from image stream.
			/// </summary>
			/// <param name="input">Input image stream.</param>
			/// <param name="output">Output icon stream.</param>
			/// <param name="size">Target icon width/height.</param>
			/// <param name="preserveAspectRatio">Whether to preserve the aspect ratio.</param>
			/// <returns>Whether generation succeed.</returns>
			public static bool ConvertToIcon(Stream input, Stream output, int size = 16, bool preserveAspectRatio = false)
			{
				using (Bitmap inputBitmap = (Bitmap)Image.FromStream(input))
				// if input image is found.
				if (inputBitmap != null)
				{
					int width, height;
					if (preserveAspectRatio)
					{
						width = size;
						height = (int)(((double)inputBitmap.Height / inputBitmap.Width) * size);
					}
					else
					{
						width = height = size;
					}
					using (Bitmap newBitmap = new Bitmap(inputBitmap, new System.Drawing.Size(width, height)))
					// if resize succeed.
					if (newBitmap != null)
					{
						using (MemoryStream m = new MemoryStream())
						{
							newBitmap.Save(m, ImageFormat.Png);

							BinaryWriter iconWriter = new BinaryWriter(output);

							// if stream is not null and the writer is not null
							if ((output != null) && (iconWriter != null))
							{
								// Write icondir
								iconWriter.Write((byte)0);					// 0: reserved
								iconWriter.Write((byte)0);					// 1: reserved
								iconWriter.Write((short)1);					// 2: image type (icon)
								iconWriter.Write((short)1);					// 4: number of images

								// Write icondirresoure
								iconWriter.Write((byte)width);				// 0: width
								iconWriter.Write((byte)height);				// 1: height
								iconWriter.Write((byte)0);					// 2: number of colors in the palette
								iconWriter.Write((byte)0);					// 3: reserved
								iconWriter.Write((short)0);					// 4: color planes
								iconWriter.Write((short)32);					// 6: bits per pixel
								iconWriter.Write((int)m.Length);				// 8: size of image data
								iconWriter.Write((int)(6 + 16));				// 12: offset of image data

								// Write image data
								iconWriter.Write(m.ToArray());

								iconWriter.Flush();

								// output icon file succeed.
								return true;
							}
						} // using (MemoryStream m = new MemoryStream())
					} // if(newBitmap != null)
					return false;
				} // if (inputBitmap != null)
				return false;
			}

			/// <summary>
			/// Generate icon from image file.
			/// </summary>
			/// <param name="inputPath">Input image path.</param>
			/// <param name="outputPath">Outout icon path.</param>
			/// <param name="size">Target icon width/height.</param>
			/// <param name="preserveAspectRatio">Whether to preserve the aspect ratio.</param>
			/// <returns>Whether generation succeed.</returns>
			public static bool ConvertToIcon(string inputPath, string outputPath, int size = 16, bool preserveAspectRatio = false)
			{
				using (FileStream inputStream = new FileStream(inputPath, FileMode.Open, FileAccess.Read))
				{
					using (FileStream outputStream = new FileStream(outputPath, FileMode.Create))
					{
						return ConvertToIcon(inputStream, outputStream, size, preserveAspectRatio);
					}
				}
			}

		}
	}
}
