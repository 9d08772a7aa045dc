/*
 * Draws an image as a tiled strip that can be shifted along one axis, so the picture wraps around
 * seamlessly as ImageOffset changes. When ImageSource changes, the image's size is computed from
 * its DPI and a tiling ImageBrush is built. MeasureOverride then fixes the scale and the strip's
 * position across the sliding axis, ArrangeOverride moves the brush viewport by the scaled offset,
 * and OnRender fills the background and paints the strip. These steps communicate through the
 * private size, scale, strip and brush fields, so arrange and render use whatever the last measure
 * computed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LanreVik
{
    /// <summary>
    /// Base element without mouse handling; SlidingImageControl adds dragging and the wheel on top
    /// of it.
    /// </summary>
    public class SlidingImageBase : FrameworkElement
    {
        #region DependencyProperty

        /// <summary>
        /// Affects rendering only; the background fills the whole render area under the strip.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(
            "Background",
            typeof(Brush),
            typeof(SlidingImageBase),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Changing the image remeasures, rearranges and repaints the element, and the callback
        /// rebuilds the tiling brush first.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
            "ImageSource",
            typeof(ImageSource),
            typeof(SlidingImageBase),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
                new PropertyChangedCallback(OnImageSourcePropertyChanged)));

        /// <summary>
        /// For vertical sliding, Stretch scales the image to the available width, and the other
        /// values keep the natural size and position the strip; for horizontal sliding it aligns
        /// where the tile starts.
        /// </summary>
        public static readonly DependencyProperty ImageHorizontalAlignmentProperty = DependencyProperty.Register(
            "ImageHorizontalAlignment",
            typeof(HorizontalAlignment),
            typeof(SlidingImageBase),
            new FrameworkPropertyMetadata(
                HorizontalAlignment.Stretch,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Mirror of the horizontal alignment: it sets the scale and strip Y for horizontal
        /// sliding, and the tile start along Y for vertical sliding.
        /// </summary>
        public static readonly DependencyProperty ImageVerticalAlignmentProperty = DependencyProperty.Register(
            "ImageVerticalAlignment",
            typeof(VerticalAlignment),
            typeof(SlidingImageBase),
            new FrameworkPropertyMetadata(
                VerticalAlignment.Stretch,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Picks the axis the image slides along; the alignments scale and position the image on
        /// the other axis.
        /// </summary>
        public static readonly DependencyProperty SlidingDirectionProperty = DependencyProperty.Register(
            "SlidingDirection",
            typeof(SlidingDirection),
            typeof(SlidingImageBase),
            new FrameworkPropertyMetadata(
                SlidingDirection.Horizontal,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Only arrange is affected, so moving the image repositions the brush viewport without a
        /// new measure; it binds two-way by default, so drag changes flow back to a bound source.
        /// </summary>
        public static readonly DependencyProperty ImageOffsetProperty = DependencyProperty.Register(
            "ImageOffset",
            typeof(double),
            typeof(SlidingImageBase),
            new FrameworkPropertyMetadata(
                0.0,
                FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback(OnImageOffsetPropertyChanged)));

        #endregion

        static SlidingImageBase()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SlidingImageBase), new FrameworkPropertyMetadata(typeof(SlidingImageBase)));
        }

        /// <summary>
        /// Tiling brush for the current image; it is null when there is no image, which makes
        /// OnRender skip the strip.
        /// </summary>
        private ImageBrush _ImageTile;
        /// <summary>
        /// Area the strip is drawn into: its cross-axis position and size come from measure, and
        /// its length along the slide axis comes from arrange.
        /// </summary>
        private Rect _ImageStrip = new Rect();
        /// <summary>
        /// Image size in device-independent units, adjusted for bitmaps so that one image pixel
        /// maps to one screen pixel.
        /// </summary>
        private Size _ImageSize = new Size(0, 0);
        /// <summary>
        /// Factor between the natural and the displayed image size; it is 1 unless the cross-axis
        /// alignment is Stretch.
        /// </summary>
        private double _ImageScale = 1;

        public double ImageScale
        {
            get
            {
                return _ImageScale;
            }
        }

        /// <summary>
        /// Unscaled size; SlidingPanoramaControl uses its width as the pixel range for unit
        /// conversion.
        /// </summary>
        public Size ImageSize
        {
            get
            {
                return _ImageSize;
            }
        }

        /// <summary>
        /// ImageSource.Width of a bitmap is PixelWidth·96/DpiX, so multiplying by DpiX over the
        /// screen's pixels per inch gives PixelWidth·96/screen PPI. E.g. a 3000-pixel image at 300
        /// dpi reports Width 960; on a 144 PPI screen the scale is 300/144 and the result is 2000,
        /// which covers 3000 device pixels. Non-bitmap sources keep their own size. Only called
        /// with a non-null source.
        /// </summary>
        private Size CalculateImageSize()
        {
            var ScaleX = 1.0;
            var ScaleY = 1.0;
            var Source = ImageSource as BitmapSource;
            if (Source != null)
            {
                ScaleX = Source.DpiX / DeviceHelper.PixelsPerInch(Orientation.Horizontal);
                ScaleY = Source.DpiY / DeviceHelper.PixelsPerInch(Orientation.Vertical);
            }

            return new System.Windows.Size(ScaleX * ImageSource.Width, ScaleY * ImageSource.Height);
        }

        public SlidingImageBase()
        {
            // Snapping and layout rounding keep the strip's edges on whole device pixels.
            SnapsToDevicePixels = true;
            UseLayoutRounding = true;
        }

        #region Background Property Wrapper

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        #endregion

        #region ImageSource Property Wrapper

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// The brush is rebuilt for each new image; when the image is cleared the old computed size
        /// stays, but the null brush stops the drawing.
        /// </summary>
        private static void OnImageSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pc = (SlidingImageBase)d;
            var NewValue = e.NewValue as ImageSource;
            if (NewValue != null)
            {
                pc._ImageSize = pc.CalculateImageSize();
                pc._ImageTile = new ImageBrush();
                pc._ImageTile.ImageSource = NewValue;
                // Tiling repeats the image in both directions, so any viewport offset, including a
                // negative one, leaves the strip covered.
                pc._ImageTile.TileMode = TileMode.Tile;
                pc._ImageTile.Stretch = Stretch.Fill;
                // Absolute units make the viewport set in ArrangeOverride a rectangle in the
                // element's own coordinates rather than fractions of the painted area.
                pc._ImageTile.ViewportUnits = BrushMappingMode.Absolute;
            }
            else
            {
                pc._ImageTile = null;
            }
        }

        #endregion

        #region ImageHorizontalAlignment Property Wrapper

        public HorizontalAlignment ImageHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(ImageHorizontalAlignmentProperty); }
            set { SetValue(ImageHorizontalAlignmentProperty, value); }
        }

        #endregion

        #region ImageVerticalAlignment Property Wrapper

        public VerticalAlignment ImageVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(ImageVerticalAlignmentProperty); }
            set { SetValue(ImageVerticalAlignmentProperty, value); }
        }

        #endregion

        #region SlidingDirection Property Wrapper

        public SlidingDirection SlidingDirection
        {
            get { return (SlidingDirection)GetValue(SlidingDirectionProperty); }
            set { SetValue(SlidingDirectionProperty, value); }
        }

        #endregion

        #region ImageOffset Property Wrapper

        /// <summary>
        /// Assignments through this property are truncated toward zero, e.g. 12.9 to 12 and −12.9
        /// to −12; bindings and SetValue write the dependency property directly and skip this step.
        /// </summary>
        public double ImageOffset
        {
            get { return (double)GetValue(ImageOffsetProperty); }

            // round the image offset always to filter rounding errors between WPF, XAML & back
            set { SetValue(ImageOffsetProperty, Math.Truncate(value)); }
        }

        /// <summary>
        /// Offset changes take effect through the AffectsArrange flag, which reruns
        /// ArrangeOverride.
        /// </summary>
        public static void OnImageOffsetPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
        }

        #endregion

        /// <summary>
        /// Computes only the scale and the strip placement; it returns the base result of zero
        /// size, so the element asks for no space of its own and shows what its parent gives it.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (ImageSource != null)
            {
                if (this.SlidingDirection == SlidingDirection.Horizontal)
                {
                    if (this.ImageVerticalAlignment == VerticalAlignment.Stretch)
                    {
                        // E.g. a 400-unit-high image in 200 units of height gives scale 0.5, so
                        // the strip is 200 high and spans the full width.
                        _ImageScale = availableSize.Height / _ImageSize.Height;
                    }
                    else
                    {
                        _ImageScale = 1;
                    }

                    _ImageStrip.Width = availableSize.Width;
                    _ImageStrip.Height = _ImageScale * _ImageSize.Height;
                    _ImageStrip.X = 0;
                    switch (ImageVerticalAlignment)
                    {
                        case VerticalAlignment.Top:
                            _ImageStrip.Y = 0;
                            break;
                        case VerticalAlignment.Center:
                        case VerticalAlignment.Stretch:
                            // With Stretch the strip height equals the available height, so this
                            // gives 0; for Center, a 400-high image in 200 units starts at −100.
                            _ImageStrip.Y = (availableSize.Height - _ImageStrip.Height) / 2.0;
                            break;
                        case VerticalAlignment.Bottom:
                            _ImageStrip.Y = availableSize.Height - _ImageStrip.Height;
                            break;
                    }
                }
                else
                {
                    if (this.ImageHorizontalAlignment == HorizontalAlignment.Stretch)
                    {
                        // Same rule across the vertical slide: the scale fits the image width to
                        // the available width.
                        _ImageScale = availableSize.Width / _ImageSize.Width;
                    }
                    else
                    {
                        _ImageScale = 1;
                    }

                    _ImageStrip.Width = _ImageScale * _ImageSize.Width;
                    _ImageStrip.Height = availableSize.Height;
                    switch (ImageHorizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            _ImageStrip.X = 0;
                            break;
                        case HorizontalAlignment.Center:
                        case HorizontalAlignment.Stretch:
                            _ImageStrip.X = (availableSize.Width - _ImageStrip.Width) / 2.0;
                            break;
                        case HorizontalAlignment.Right:
                            _ImageStrip.X = availableSize.Width - _ImageStrip.Width;
                            break;
                    }

                    // Y starts at the top because the strip fills the full height.
                    _ImageStrip.Y = 0;
                }
            }

            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Places the brush viewport: one scaled image tile starts at the offset modulo the tile
        /// length plus the alignment shift, and tiling fills the rest of the strip. The strip's
        /// length is updated to the final size here.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (ImageSource != null)
            {
                // Displayed tile size; the modulo below uses its length, so the start stays within
                // one tile of the alignment point.
                var ImageSize = new Size(_ImageScale * _ImageSize.Width, _ImageScale * _ImageSize.Height);
                Point ViewportOffset;
                if (SlidingDirection == SlidingDirection.Horizontal)
                {
                    _ImageStrip.Width = finalSize.Width;

                    double AlignmentOffset;
                    switch (ImageHorizontalAlignment)
                    {
                        default:
                        case HorizontalAlignment.Left:
                            AlignmentOffset = 0.0;
                            break;

                        case HorizontalAlignment.Center:
                        case HorizontalAlignment.Stretch:
                            // Centring along the slide axis: a 1000-wide tile in 1200 units starts
                            // 100 in; Stretch is treated as Center.
                            AlignmentOffset = (finalSize.Width - ImageSize.Width) / 2.0;
                            break;

                        case HorizontalAlignment.Right:
                            AlignmentOffset = finalSize.Width - ImageSize.Width;
                            break;
                    }

                    // E.g. scale 1, offset 2500, tile width 1000, left aligned: 2500 % 1000 = 500,
                    // so the tile starts at X 500. A negative offset keeps its sign, −300 giving
                    // −300, and the tiling still covers it. Y matches the strip so the rows line
                    // up with it.
                    ViewportOffset = new Point((ImageScale * ImageOffset) % ImageSize.Width + AlignmentOffset, _ImageStrip.Y);
                }
                else
                {
                    _ImageStrip.Height = finalSize.Height;

                    double AlignmentOffset;
                    switch (ImageVerticalAlignment)
                    {
                        default:
                        case VerticalAlignment.Top:
                            AlignmentOffset = 0.0;
                            break;

                        case VerticalAlignment.Center:
                        case VerticalAlignment.Stretch:
                            AlignmentOffset = (finalSize.Height - ImageSize.Height) / 2.0;
                            break;

                        case VerticalAlignment.Bottom:
                            AlignmentOffset = finalSize.Height - ImageSize.Height;
                            break;
                    }

                    // Same calculation along Y for vertical sliding, with X taken from the strip.
                    ViewportOffset = new Point(_ImageStrip.X, ImageScale * ImageOffset % ImageSize.Height + AlignmentOffset);
                }

                // The brush is reused; only its viewport changes on each arrange.
                _ImageTile.Viewport = new Rect(ViewportOffset, ImageSize);
            }

            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Pushing and popping the clip use the same ClipToBounds test, so the drawing context
        /// stays balanced; the background goes first so the strip paints over it.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            var Bounds = new Rect(0, 0, RenderSize.Width, RenderSize.Height);

            if (this.ClipToBounds)
            {
                dc.PushClip(new RectangleGeometry(Bounds));
            }

            if (this.Background != null)
            {
                dc.DrawRectangle(Background, null, Bounds);
            }

            if (_ImageTile != null)
            {
                // Only the strip rectangle is painted with the image; the rest of the bounds shows
                // the background.
                dc.DrawRectangle(_ImageTile, null, _ImageStrip);
            }

            if (this.ClipToBounds)
            {
                dc.Pop();
            }
        }
    }
}
