namespace ReasonLauncher;

using Microsoft.Xna.Framework.Graphics;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FabricGUI;

/// <summary>
///     Provides functionality to load PNG images into Texture2D objects.
/// </summary>
internal static class PNGLoader
{
    #region Load a texture from a PNG file

    /// <summary>
    ///     Loads a texture from a PNG, JPG, or BMP file.
    /// </summary>
    /// <param name="optArt">The path to the file.</param>
    /// <param name="imageType">The type of the image.</param>
    /// <param name="graphics">The GraphicsDevice object.</param>
    /// <returns>Texture2D object.</returns>
    public static Texture2D readTexFromPng(string optArt, ImageType imageType, GraphicsDevice graphics)
    {
        if (File.Exists(optArt))
        {
            try
            {
                using (var f = new FileStream(optArt, FileMode.Open, FileAccess.Read))
                {
                    BitmapSource bitmapSource;
                    switch (imageType)
                    {
                        case ImageType.PNG:
                            var pngDecoder = new PngBitmapDecoder(f, BitmapCreateOptions.PreservePixelFormat,
                                BitmapCacheOption.Default);
                            bitmapSource = pngDecoder.Frames[0];
                            break;

                        case ImageType.JPG:
                            var jpgDecoder = new JpegBitmapDecoder(f, BitmapCreateOptions.PreservePixelFormat,
                                BitmapCacheOption.Default);
                            bitmapSource = jpgDecoder.Frames[0];
                            break;

                        case ImageType.BMP:
                            var bmpDecoder = new BmpBitmapDecoder(f, BitmapCreateOptions.PreservePixelFormat,
                                BitmapCacheOption.Default);
                            bitmapSource = bmpDecoder.Frames[0];
                            break;

                        default:
                            var defaultDecoder = new JpegBitmapDecoder(f, BitmapCreateOptions.PreservePixelFormat,
                                BitmapCacheOption.Default);
                            bitmapSource = defaultDecoder.Frames[0];
                            break;
                    }

                    var width = bitmapSource.PixelWidth;
                    var height = bitmapSource.PixelHeight;
                    var length = width * height;
                    var stride = width * (bitmapSource.Format.BitsPerPixel / 8);
                    var memoryBlockPointer = new byte[height * stride];

                    bitmapSource.CopyPixels(memoryBlockPointer, stride, 0);

                    var num = bitmapSource.Format.BitsPerPixel / 8;
                    var Data = new Microsoft.Xna.Framework.Color[length];

                    for (var index = 0; index < length; ++index)
                    {
                        byte b = memoryBlockPointer[index * num];
                        var green = memoryBlockPointer[index * num + 1];
                        byte red = memoryBlockPointer[index * num + 2];
                        if (num > 3)
                        {
                            var alpha = memoryBlockPointer[index * 4 + 3];
                            Data[index] = new Microsoft.Xna.Framework.Color(red, green, b, alpha);
                        }
                        else
                        {
                            var byte2 = (byte)byte.MaxValue;
                            Data[index] = new Microsoft.Xna.Framework.Color(red, green, b, byte2);
                        }
                    }

                    var texture2D = new Texture2D(graphics, width, height);
                    texture2D.SetData(Data);
                    return texture2D;
                }
            }
            catch
            {
                // ignored
            }
        }

        return null;
    }

    #endregion
}
