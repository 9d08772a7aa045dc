/*
 * Converts between a SlidingPanoramaControl's Value, measured from north in its current unit, and
 * the pixel ImageOffset of its sliding image, and formats a value converted between two units as
 * display text. Each Convert call takes the control from the converter parameter and stores it in
 * _SPC, which the private helpers then read, so they work only after a Convert or ConvertBack has
 * set it. The Reference extension resolves a named element like its base, but yields null at
 * design time.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

// ReSharper disable RedundantNameQualifier

namespace LanreVik
{
    [ValueConversion(typeof(double), typeof(double))]
    public class SlidingUnitsConverterExtension : MarkupExtension, IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// Returns itself so XAML can use the extension directly as a converter instance, without a
        /// separate resource.
        /// </summary>
        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// Control taken from the last converter parameter; the helpers all read it, and every
        /// Convert or ConvertBack call replaces it, so one instance serves whichever control called
        /// last.
        /// </summary>
        private SlidingPanoramaControl _SPC;

        /// <summary>
        /// Both pixel helpers fall back to the unchanged value when the control has no unit table.
        /// </summary>
        private double ConvertFromPixel(double value)
        {
            if (_SPC.SlidingUnits != null)
            {
                return _SPC.SlidingUnits.Convert(value, SlidingUnitType.Pixel, _SPC.CurrentUnit);
            }
            else
            {
                return value;
            }
        }

        private double ConvertToPixel(double value)
        {
            if (_SPC.SlidingUnits != null)
            {
                return _SPC.SlidingUnits.Convert(value, _SPC.CurrentUnit, SlidingUnitType.Pixel);
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Wraps into one turn of the given unit; the value is unchanged when the control has no
        /// unit table.
        /// </summary>
        private double Normalize(double value, SlidingUnitType unit)
        {
            if (_SPC.SlidingUnits != null)
            {
                return _SPC.SlidingUnits.Normalize(value, unit);
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Value to ImageOffset: subtract north, convert to pixels with a sign flip, then
        /// optionally wrap. E.g. Value 90°, north 0, pixel range 0 to 3600: 90/360·3600 = 900,
        /// negated to −900, normalized to 2700. A missing or wrong-typed parameter passes the value
        /// through unchanged.
        /// </summary>
        public Object Convert(Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            var NewValue = (double)value;

            _SPC = parameter as SlidingPanoramaControl;
            if (_SPC != null)
            {
                // substract the north direction without modifying the Value property in the control
                NewValue -= _SPC.NorthDirection;
                // In pixel mode there is no conversion and no negation, so only the north shift
                // applies.
                if (_SPC.CurrentUnit != SlidingUnitType.Pixel)
                {
                    // transform the value in current unit to the pixel unit (1px = 1° or 1°C or 1%...)
                    NewValue = -ConvertToPixel(NewValue);
                }
                if (_SPC.IsNormalized)
                {
                    // use pixel because the image is expected pixel based (!)
                    NewValue = Normalize(NewValue, SlidingUnitType.Pixel);
                }
            }

            return NewValue;
        }

        /// <summary>
        /// Inverse of Convert in reverse order: un-negate from pixels, add north, then wrap in the
        /// current unit. E.g. −900 px with range 0 to 3600 gives −90°, negated to 90°.
        /// </summary>
        public Object ConvertBack(Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            var NewValue = (double)value;

            _SPC = parameter as SlidingPanoramaControl;
            if (_SPC != null)
            {
                if (_SPC.CurrentUnit != SlidingUnitType.Pixel)
                {
                    // transform the value in pixel unit (1px = 1° or 1°C or 1%...) to the current
                    NewValue = -ConvertFromPixel(NewValue);
                }

                // add the north direction without modifying the Value property in the control
                NewValue += _SPC.NorthDirection;
                if (_SPC.IsNormalized)
                {
                    // Wraps in the current unit here because the result goes back into Value
                    // rather than to the image.
                    NewValue = Normalize(NewValue, _SPC.CurrentUnit);
                }
            }

            return NewValue;
        }

        /// <summary>
        /// Needs at least three values: a double, its source unit and the target unit; anything
        /// else yields an empty string. E.g. 0.5, Cycle, Degree gives 180, printed with Degree's
        /// one decimal as "180.0 Degree" in the given culture.
        /// </summary>
        public Object Convert(Object[] values, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            var Result = String.Empty;

            _SPC = parameter as SlidingPanoramaControl;
            if (_SPC != null)
            {
                if ((values != null) && (values.Length > 2))
                {
                    if ((values[0] is Double) && (values[1] is SlidingUnitType) && (values[2] is SlidingUnitType))
                    {
                        var Value = (double)values[0];
                        var Source = (SlidingUnitType)values[1];
                        var Target = (SlidingUnitType)values[2];

                        var Units = _SPC.SlidingUnits;
                        Value = Units.Convert(Value, Source, Target);
                        // Indexes the unit table by the enum's numeric value to read its decimal
                        // count; the suffix is the enum name, not the unit's abbreviation.
                        Result = Value.ToString("F" + Units[(int)Target].ADP, culture) + " " + Target;

                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Turning the text back into values is not supported, so multi-bindings using this
        /// converter must be one-way.
        /// </summary>
        public Object[] ConvertBack(Object value, System.Type[] targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Name is the content property, so the element name can be written as the element's content in
    /// XAML.
    /// </summary>
    [ContentProperty("Name")]
    public class Reference : System.Windows.Markup.Reference
    {
        public Reference() : base() { }

        public Reference(string name) : base(name) { }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // A throwaway DependencyObject is enough to query the design-mode flag; in a designer
            // the reference yields null.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return null;
            }

            return base.ProvideValue(serviceProvider);
        }
    }
}
