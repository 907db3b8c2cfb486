// Stand-in for DevExpress (not served here): the chart elements of DevExpress.Xpf.Charts that the project
// uses. They hold what the views bind; the stand-in draws no chart.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevExpress.Xpf.Charts
{
    /// <summary>
    /// Only Minute, Hour and Day exist here; the DevExpress enum also has finer and coarser units
    /// such as Second, Week, Month and Year.
    /// </summary>
    public enum DateTimeMeasureUnit
    {
        Minute,
        Hour,
        Day
    }

    /// <summary>
    /// Like the measure unit, this enum has only Minute, Hour and Day, unlike the fuller DevExpress
    /// enum.
    /// </summary>
    public enum DateTimeGridAlignment
    {
        Minute,
        Hour,
        Day
    }

    [ContentProperty(nameof(Diagram))]
    public class ChartControl : Control
    {
        public static readonly DependencyProperty DiagramProperty =
            DependencyProperty.Register(nameof(Diagram), typeof(XYDiagram2D), typeof(ChartControl));

        /// <summary>
        /// Typed as XYDiagram2D here, so no other kind of diagram can be set; in DevExpress this
        /// property takes any Diagram.
        /// </summary>
        public XYDiagram2D Diagram
        {
            get => (XYDiagram2D)GetValue(DiagramProperty);
            set => SetValue(DiagramProperty, value);
        }
    }

    /// <summary>Base of the chart parts: a Freezable, so that bindings inside a chart see its DataContext.</summary>
    public abstract class ChartElement : Freezable
    {
        protected override Freezable CreateInstanceCore() => (Freezable)System.Activator.CreateInstance(GetType());
    }

    [ContentProperty(nameof(Series))]
    public class XYDiagram2D : ChartElement
    {
        public static readonly DependencyProperty AxisXProperty =
            DependencyProperty.Register(nameof(AxisX), typeof(AxisX2D), typeof(XYDiagram2D));
        public static readonly DependencyProperty AxisYProperty =
            DependencyProperty.Register(nameof(AxisY), typeof(AxisY2D), typeof(XYDiagram2D));
        public static readonly DependencyProperty SeriesProperty =
            DependencyProperty.Register(nameof(Series), typeof(FreezableCollection<Series>), typeof(XYDiagram2D));

        public XYDiagram2D() => Series = new FreezableCollection<Series>();

        public AxisX2D AxisX { get => (AxisX2D)GetValue(AxisXProperty); set => SetValue(AxisXProperty, value); }
        public AxisY2D AxisY { get => (AxisY2D)GetValue(AxisYProperty); set => SetValue(AxisYProperty, value); }
        public FreezableCollection<Series> Series { get => (FreezableCollection<Series>)GetValue(SeriesProperty); set => SetValue(SeriesProperty, value); }
    }

    public class AxisY2D : ChartElement
    {
        public static readonly DependencyProperty VisualRangeProperty =
            DependencyProperty.Register(nameof(VisualRange), typeof(Range), typeof(AxisY2D));

        public Range VisualRange { get => (Range)GetValue(VisualRangeProperty); set => SetValue(VisualRangeProperty, value); }
    }

    /// <summary>
    /// Derives from AxisY2D here, so an X axis also passes as a Y axis and carries its VisualRange;
    /// in DevExpress the two axes are siblings with a common base.
    /// </summary>
    public class AxisX2D : AxisY2D
    {
        public static readonly DependencyProperty DateTimeScaleOptionsProperty =
            DependencyProperty.Register(nameof(DateTimeScaleOptions), typeof(ManualDateTimeScaleOptions), typeof(AxisX2D));

        public ManualDateTimeScaleOptions DateTimeScaleOptions
        {
            get => (ManualDateTimeScaleOptions)GetValue(DateTimeScaleOptionsProperty);
            set => SetValue(DateTimeScaleOptionsProperty, value);
        }

        public Collection<Strip> Strips { get; } = new Collection<Strip>();
    }

    public class Range : ChartElement
    {
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register(nameof(MinValue), typeof(object), typeof(Range));
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(nameof(MaxValue), typeof(object), typeof(Range));

        public object MinValue { get => GetValue(MinValueProperty); set => SetValue(MinValueProperty, value); }
        public object MaxValue { get => GetValue(MaxValueProperty); set => SetValue(MaxValueProperty, value); }
    }

    public class ManualDateTimeScaleOptions : ChartElement
    {
        public static readonly DependencyProperty MeasureUnitProperty =
            DependencyProperty.Register(nameof(MeasureUnit), typeof(DateTimeMeasureUnit), typeof(ManualDateTimeScaleOptions));
        public static readonly DependencyProperty GridAlignmentProperty =
            DependencyProperty.Register(nameof(GridAlignment), typeof(DateTimeGridAlignment), typeof(ManualDateTimeScaleOptions));
        public static readonly DependencyProperty GridSpacingProperty =
            DependencyProperty.Register(nameof(GridSpacing), typeof(double), typeof(ManualDateTimeScaleOptions));

        public DateTimeMeasureUnit MeasureUnit { get => (DateTimeMeasureUnit)GetValue(MeasureUnitProperty); set => SetValue(MeasureUnitProperty, value); }
        public DateTimeGridAlignment GridAlignment { get => (DateTimeGridAlignment)GetValue(GridAlignmentProperty); set => SetValue(GridAlignmentProperty, value); }
        public double GridSpacing { get => (double)GetValue(GridSpacingProperty); set => SetValue(GridSpacingProperty, value); }
    }

    public class Strip
    {
        public object MinLimit { get; set; }
        public object MaxLimit { get; set; }
        public Brush Brush { get; set; }
    }

    public abstract class Series : ChartElement
    {
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register(nameof(DataSource), typeof(object), typeof(Series));
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register(nameof(Visible), typeof(bool), typeof(Series), new PropertyMetadata(true));

        public object DataSource { get => GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public bool Visible { get => (bool)GetValue(VisibleProperty); set => SetValue(VisibleProperty, value); }
        public string ArgumentDataMember { get; set; }
        public string ValueDataMember { get; set; }
    }

    public class LineSeries2D : Series
    {
        public static readonly DependencyProperty MarkerVisibleProperty =
            DependencyProperty.Register(nameof(MarkerVisible), typeof(bool), typeof(LineSeries2D));

        public bool MarkerVisible { get => (bool)GetValue(MarkerVisibleProperty); set => SetValue(MarkerVisibleProperty, value); }
    }

    public class RangeAreaSeries2D : Series
    {
        public string Value2DataMember { get; set; }
    }
}
