/*
 * Computes a scale factor from a Graphics DPI and resizes images to it, optionally asking a
 * callback for a better source image first.
 */
using System;
using System.Drawing;

static class DpiScaling
{
    const float NominalDpi = 96f;

    public static float GetScaleFactor(Graphics graphics)
    {
        float dpi = graphics.DpiX;

        // A DPI within 0.001 of 96 gives exactly 1, and 144 gives 1.5.
        if (Math.Abs(dpi - NominalDpi) <= 0.001f)
            return 1;

        return dpi / NominalDpi;
    }

    public static Image ScaleImage(Image image, float factor, Func<float, Image> rescaleFunction)
    {
        // Returns the same instance rather than a copy.
        if (factor == 1)
            return image;

        // A null callback or a null result falls back to the original image. The size always comes
        // from the original, so 16×16 at 1.5 becomes 24×24.
        Image rescaled = rescaleFunction?.Invoke(factor);
        if (rescaled == null)
            rescaled = image;

        return new Bitmap(rescaled, new Size(
            (int)Math.Round(image.Width * factor),
            (int)Math.Round(image.Height * factor)));
    }
}
