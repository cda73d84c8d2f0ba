/*
 * Rasterizes any brush into a bitmap of the given pixel size. It paints one rectangle covering the
 * whole area with the brush onto a DrawingVisual, then renders that visual into a
 * RenderTargetBitmap.
 */
using Dratavo.Logging;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Dratavo.Wpf.Controls
{
    public static class ImageUtility
    {
        public static BitmapSource GetBitmapSourceFromBrush(Brush drawingBrush, int width, int height)
        {
            try
            {
                if (drawingBrush == null) return null;

                var pixelFormat = PixelFormats.Pbgra32;

                // 96 DPI makes one device-independent unit equal one pixel, so the rectangle below
                // fills the bitmap exactly.
                var targetBitmap = new RenderTargetBitmap(width, height, 96, 96, pixelFormat);

                var renderDrawingVisual = new DrawingVisual();
                using (DrawingContext drawingContext = renderDrawingVisual.RenderOpen())
                {
                    drawingContext.DrawRectangle(drawingBrush, null, new Rect(0, 0, width, height));
                }
                targetBitmap.Render(renderDrawingVisual);
                return targetBitmap;
            }
            catch (Exception ex)
            {
                Dratavo.Logging.Logger.Error(ex);
                return null;
            }


        }
    }
}
