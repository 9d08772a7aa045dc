/*
 * Renders a visual into a bitmap at the screen's DPI, optionally through a brush so that the
 * visual's own placement is ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LanreVik
{
    public class VisualUtility
    {
        public static BitmapSource CreateBitmapFromVisual(double width, double height, Visual visualToRender, bool undoTransformation)
        {
            if (visualToRender == null)
            {
                return null;
            }

            // Pixel size is the DIP size scaled by screen PPI over 96 and rounded up, e.g. 100
            // wide at 144 PPI gives 150 pixels.
            var Result = new RenderTargetBitmap(
                            (Int32)Math.Ceiling(width * DeviceHelper.PixelsPerInch(Orientation.Horizontal) / 96.0),
                            (Int32)Math.Ceiling(height * DeviceHelper.PixelsPerInch(Orientation.Vertical) / 96.0),
                            DeviceHelper.PixelsPerInch(Orientation.Horizontal),
                            DeviceHelper.PixelsPerInch(Orientation.Vertical),
                            PixelFormats.Pbgra32);

            // The VisualBrush stretches the visual's content into a width-by-height rectangle at
            // the origin, so the visual's offset and transforms do not shift the result.
            if (undoTransformation)
            {
                var DrawingVisual = new DrawingVisual();
                using (var Context = DrawingVisual.RenderOpen())
                {
                    var VisualBrush = new VisualBrush(visualToRender);
                    Context.DrawRectangle(VisualBrush, null, new Rect(new Point(), new Size(width,height)));
                }
                
                Result.Render(DrawingVisual);
            }
            else
            {
                Result.Render(visualToRender);
            }

            return Result;
        }
    }
}
