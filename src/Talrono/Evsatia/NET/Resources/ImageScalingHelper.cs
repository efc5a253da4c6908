using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace Talrono.Evsatia.NET.Resources
{
    /// <summary>
    /// Image scaling helper.
    /// </summary>
    public static class ImageScalingHelper
    {
        /// <summary>
        /// Returns image scale factor that corresponds to specified graphical context.
        /// </summary>        
        public static float GetScaleFactor(Graphics g)
        {
            // Only the horizontal DPI is read, so the same factor is applied to both width and
            // height. The baseline is 96 DPI; for example, 144 DPI gives 1.5.
            float dpiX = g.DpiX;

            // A tolerance is used so DPI values within 0.001 of 96 count as exactly 1 and images
            // are left unscaled.
            return Math.Abs(dpiX - 96) > 0.001
                ? dpiX / 96
                : 1;
        }

        /// <summary>
        /// Rescale provided image using specified scaling factor.
        /// </summary>
        public static Image ScaleImage(Image image, float scaleFactor, Func<float, Image>? getImage)
        {
            // At a factor of 1 the same instance is returned without copying, so callers must not
            // dispose it as if it were a new bitmap.
            if (scaleFactor == 1)
                return image;

            // The target size always comes from the original image. A larger variant returned by
            // getImage is only resampled down to that size.
            var scaled = getImage?.Invoke(scaleFactor) ?? image;
            return new Bitmap(
                scaled,
                new Size((int)Math.Round(image.Width * scaleFactor), (int)Math.Round(image.Height * scaleFactor)));
        }

        /// <summary>
        /// Rescales specified image according to display settings.
        /// </summary>        
        [return: NotNullIfNotNull("image")]
        public static Image? ScaleImageAccordingToDisplaySettings(Graphics g, Image? image)
        {
            if (g is null || image is null)
                return image;

            return ScaleImage(image, GetScaleFactor(g), null);
        }
    }
}
