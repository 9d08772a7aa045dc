/*
 * A templated control that shows a panorama through a SlidingImageControl template part and
 * exposes its rotation as Value in a selectable unit. On Loaded it looks up the template parts,
 * replays the current PanoramaSource, and binds the image's ImageOffset two-way to Value through
 * SlidingUnitsConverterExtension, with itself as the parameter. When the source changes, a bitmap
 * that is still downloading waits for DownloadCompleted while the loading indicator shows. The
 * image is then applied and the pixel range of SlidingUnits is set to the image width, so a full
 * turn in any unit spans one image width. MouseWheelDelta and NorthDirection are converted to
 * pixels and pushed into the image whenever they or the source change.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

// ReSharper disable RedundantNameQualifier

namespace LanreVik
{
    /// <summary>
    /// Only the loading indicator and sliding image parts are looked up, and the loading indicator
    /// must be a CircularProgressBar.
    /// </summary>
    [TemplatePart(Name = "PART_LayoutRoot", Type = typeof(Panel))]
    [TemplatePart(Name = "PART_ExtraContent", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PART_SlidingPanorama", Type = typeof(SlidingImageControl))]
    [TemplatePart(Name = "PART_LoadingIndicator", Type = typeof(FrameworkElement))]
    public class SlidingPanoramaControl : ContentControl
    {
        private SlidingImageControl _SlidingPanorama;
        private CircularProgressBar _LoadingIndicator;

        #region DependencyProperty

        /// <summary>
        /// Reuses the image element's ImageSource registration with metadata of its own, so this
        /// control's callback handles the changes here.
        /// </summary>
        public static readonly DependencyProperty PanoramaSourceProperty = SlidingImageBase.ImageSourceProperty.AddOwner(
            typeof(SlidingPanoramaControl),
            new FrameworkPropertyMetadata(
                null,
                new PropertyChangedCallback(OnPanoramaSourcePropertyChanged)));

        #endregion

        static SlidingPanoramaControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SlidingPanoramaControl), new FrameworkPropertyMetadata(typeof(SlidingPanoramaControl)));
        }

        /// <summary>
        /// Degree is the default unit, values are not wrapped, and each control owns its own unit
        /// table.
        /// </summary>
        public SlidingPanoramaControl()
        {
            SlidingUnits = new SlidingUnits();
            CurrentUnit = SlidingUnitType.Degree;
            IsNormalized = false;
            Loaded += SlidingPanoramaControl_OnLoaded;
        }

        /// <summary>
        /// Runs after the template is applied; missing or wrong-typed parts throw, so a custom
        /// template must supply both.
        /// </summary>
        private void SlidingPanoramaControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            _LoadingIndicator = GetTemplateChild("PART_LoadingIndicator") as CircularProgressBar;
            if (_LoadingIndicator == null)
            {
                throw new NullReferenceException("Template parts not available!");
            }

            _SlidingPanorama = GetTemplateChild("PART_SlidingPanorama") as SlidingImageControl;
            if (_SlidingPanorama == null)
            {
                throw new NullReferenceException("Template parts not available!");
            }

            // The source may have been set before the parts existed, when the callback could not
            // reach them; replaying it now shows the image and the loading state.
            OnPanoramaSourcePropertyChanged(this, new DependencyPropertyChangedEventArgs(PanoramaSourceProperty, null, PanoramaSource));

            // Value drives ImageOffset through the converter, and drags flow back into Value; the
            // control itself is the parameter so the converter can read its units, north and
            // normalization.
            var Binding = new Binding("Value");
            Binding.Source = this;
            Binding.Converter = new SlidingUnitsConverterExtension();
            Binding.ConverterParameter = this;
            Binding.Mode = BindingMode.TwoWay;
            _SlidingPanorama.SetBinding(SlidingImageBase.ImageOffsetProperty, Binding);
        }

        /// <summary>
        /// Shared with the converter; its pixel range is reset to the image width whenever the
        /// source is applied.
        /// </summary>
        [Browsable(false)]
        public SlidingUnits SlidingUnits { get; private set; }

        /// <summary>
        /// Plain properties: a change applies at the next conversion, while the wheel step and the
        /// north offset are recomputed only when they or the source change.
        /// </summary>
        [Browsable(false)]
        public SlidingUnitType CurrentUnit { get; set; }

        [Browsable(false)]
        public bool IsNormalized { get; set; }

        #region PanoramaSource Property

        public ImageSource PanoramaSource
        {
            get { return (ImageSource)GetValue(PanoramaSourceProperty); }
            set { SetValue(PanoramaSourceProperty, value); }
        }

        /// <summary>
        /// A bitmap that is still downloading is deferred until DownloadCompleted, with the
        /// indicator shown; any other value, including null, is applied at once.
        /// </summary>
        private static void OnPanoramaSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pc = (SlidingPanoramaControl)d;
            if (e.NewValue is BitmapSource && ((BitmapSource)e.NewValue).IsDownloading)
            {
                // subscribe once, also when Loaded runs this again
                ((BitmapSource)e.NewValue).DownloadCompleted -= pc.OnPanoramaDownloadCompleted;
                ((BitmapSource)e.NewValue).DownloadCompleted += pc.OnPanoramaDownloadCompleted;
                if (pc._LoadingIndicator != null)
                {
                    pc._LoadingIndicator.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (pc._LoadingIndicator != null)
                {
                    pc._LoadingIndicator.Visibility = Visibility.Hidden;
                }

                pc.OnPanoramaSourceChanged();
            }
        }

        private void OnPanoramaDownloadCompleted(object sender, EventArgs e)
        {
            if (_LoadingIndicator != null)
            {
                _LoadingIndicator.Visibility = Visibility.Hidden;
            }

            OnPanoramaSourceChanged();
        }

        /// <summary>
        /// Order matters: the image must get the source first, because its property callback
        /// computes ImageSize, which then sets the pixel range; the wheel step and north are
        /// converted last, with that range. E.g. width 3600 makes 1° equal to 10 pixels, so a 15°
        /// wheel step becomes 150.
        /// </summary>
        private void OnPanoramaSourceChanged()
        {
            if (_SlidingPanorama != null)
            {
                _SlidingPanorama.ImageSource = PanoramaSource;
                if (PanoramaSource == null)
                {
                    // Without an image the pixel range falls back to 0 to PixelMax, so conversions
                    // keep a non-zero range.
                    SlidingUnits.SetPixelBounds(0, SlidingUnits.PixelMax);
                }
                else
                {
                    SlidingUnits.SetPixelBounds(0, _SlidingPanorama.ImageSize.Width);
                    OnMouseWheelDeltaChanged();
                    OnNorthDirectionChanged();
                }
            }
        }

        #endregion

        #region Value Property Wrapper

        #region DependencyProperty

        /// <summary>
        /// No callback: Value reaches the image only through the binding set up in the Loaded
        /// handler.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                "Value",
                typeof(double),
                typeof(SlidingPanoramaControl),
                new FrameworkPropertyMetadata(0.0));

        #endregion

        [Description("Panorama image rotation value in degree (default).")]
        [Category("Values")]
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        #endregion

        #region MouseWheelDelta Property Wrapper

        private double _MouseWheelDelta = 15;
        [Description("Mouse wheel delta value in degree (default).")]
        [Category("Values")]
        public double MouseWheelDelta
        {
            get
            {
                return _MouseWheelDelta;
            }

            set
            {
                // Equal values are ignored, so repeated assignments trigger no conversion or push.
                if (value != _MouseWheelDelta)
                {
                    _MouseWheelDelta = value;
                    OnMouseWheelDeltaChanged();
                }
            }
        }

        /// <summary>
        /// Converts the step from the current unit to pixels; it does nothing until the template
        /// part exists.
        /// </summary>
        private void OnMouseWheelDeltaChanged()
        {
            if (_SlidingPanorama != null)
            {
                _SlidingPanorama.MouseWheelDelta = SlidingUnits.ConvertToPixel(MouseWheelDelta, CurrentUnit);
            }
        }

        #endregion

        #region NorthDirection Property Wrapper

        private double _NorthDirection;

        [Category("Values")]
        [Description("North direction value in degree (default).")]
        public double NorthDirection
        {
            get
            {
                return _NorthDirection;
            }

            set
            {
                if (value != _NorthDirection)
                {
                    _NorthDirection = value;
                    OnNorthDirectionChanged();
                }
            }
        }

        /// <summary>
        /// Sets the image offset directly to the north direction in pixels, e.g. 90° with a
        /// 3600-pixel range gives 900.
        /// </summary>
        private void OnNorthDirectionChanged()
        {
            if (_SlidingPanorama != null)
            {
                _SlidingPanorama.ImageOffset = SlidingUnits.ConvertToPixel(NorthDirection, CurrentUnit);
            }
        }

        #endregion
    }
}
