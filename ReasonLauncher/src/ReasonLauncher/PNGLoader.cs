namespace ReasonLauncher;

using Microsoft.Xna.Framework.Graphics;
using System.IO;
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
    /// <param name="path">The path to the file.</param>
    /// <param name="imageType">The type of the image.</param>
    /// <param name="graphics">The GraphicsDevice object.</param>
    /// <returns>Texture2D object.</returns>
    public static Texture2D readTexFromPng(string path, ImageType imageType, GraphicsDevice graphics)
    {
        if (File.Exists(path))
        {
            // Every exception is swallowed, so a failed load only shows up as null.
            try
            {
                // Read-only access lets files without write permission load.
                using (var f = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    return Texture2D.FromStream(graphics, f);
                }
            }
            catch
            {
                // ignored
            }
        }

        // Callers get null both when the file is missing and when it cannot be opened or decoded.
        return null;
    }

    #endregion
}
