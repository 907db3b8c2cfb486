/*
 * Tests WellCardViewModel's SetIntervalCommand. The window length comes from TimeValue in the unit
 * TimeMetric. Each parameter chart's window ends at that chart's own last point, so charts of
 * different length are not aligned to one clock. Each chart's Y axis is then fitted to its window,
 * and the axis unit and grid spacing follow the chosen interval.
 */
using System;
using analytic.WPF.Entites;
using analytic.WPF.ViewModels.WellCard;
using DevExpress.Xpf.Charts;
using Xunit;

namespace analytic.WPF.Tests
{
    public class WellCardTests
    {
        private static readonly DateTime T0 = new DateTime(2026, 12, 1);

        /// <summary>Hourly points, the red band 20 % around each value.</summary>
        private static ParameterChart Chart(int hours, Func<int, double> value)
        {
            var chart = new ParameterChart();
            for (int h = 0; h < hours; h++)
            {
                chart.Points.Add(new ChartPoint { Arg = T0.AddHours(h), Val = value(h) });
                // No yellow band is set, so only the red band and the points bound the fitted Y
                // range.
                chart.Band.Add(new BandPoint { Arg = T0.AddHours(h), LowRed = value(h) * 0.8, HighRed = value(h) * 1.2 });
            }
            return chart;
        }

        [Fact]
        public void SetInterval_EachChartEndsAtItsLastPointSpansTheChosenTimeAndFitsY()
        {
            var card = new WellCardViewModel();
            var longer = Chart(48, h => h < 40 ? 100 : 10 * h);   // 400..470 in its last 8 hours
            var shorter = Chart(30, h => 50);
            card.Parameters.Add(longer);
            card.Parameters.Add(shorter);

            card.TimeMetric = 'ч';
            card.TimeValue = 6;
            // Six hours means longer shows hours 41..47 and shorter shows 23..29, with a grid line
            // every 6 hours.
            card.SetIntervalCommand.Execute(null);

            Assert.Equal(T0.AddHours(47), longer.VisualEnd);
            Assert.Equal(T0.AddHours(41), longer.VisualStart);
            Assert.Equal(T0.AddHours(29), shorter.VisualEnd);
            Assert.Equal(T0.AddHours(23), shorter.VisualStart);
            Assert.Equal(DateTimeMeasureUnit.Hour, longer.AxisUnit);
            Assert.Equal(6, longer.AxisGridSpacing);
            // Visible 410..470 with the red band 328..564: span 236 padded by a quarter.
            Assert.Equal(328 - 59, longer.VisualMinY, 6);
            Assert.Equal(564 + 59, longer.VisualMaxY, 6);

            // With TimeMetric back at its default char and TimeValue still 6, the window comes out
            // 24 hours long (hours 23 to 47) with a grid spacing of 2.
            card.TimeMetric = default;
            card.SetIntervalCommand.Execute(null);

            Assert.Equal(T0.AddHours(23), longer.VisualStart);
            Assert.Equal(2, longer.AxisGridSpacing);
        }
    }
}
