/*
 * Tests ParameterChart's range logic on hourly points that share one band: yellow 8..12 and red
 * 5..15. ComputeRange sets the full Y range to cover the red band and every point, with padding.
 * It also gathers runs of out-of-band points into zones. FitYToWindow fits Y to the points inside
 * the visible window, or falls back to the full range when the window holds none.
 */
using System;
using analytic.WPF.Entites;
using analytic.WPF.ViewModels.WellCard;
using Xunit;

namespace analytic.WPF.Tests
{
    public class ParameterChartTests
    {
        private static readonly DateTime T0 = new DateTime(2026, 12, 1);

        private static ParameterChart Chart(params double[] values)
        {
            var chart = new ParameterChart();
            for (int i = 0; i < values.Length; i++)
            {
                chart.Points.Add(new ChartPoint { Arg = T0.AddHours(i), Val = values[i] });
                chart.Band.Add(new BandPoint { Arg = T0.AddHours(i), Low = 8, High = 12, LowRed = 5, HighRed = 15 });
            }
            return chart;
        }

        [Fact]
        public void ComputeRange_CoversRedBandAndMarksYellowAndRedRuns()
        {
            // in, yellow, in, yellow, red, yellow (open at the end)
            var chart = Chart(10, 13, 10, 7, 20, 13);

            chart.ComputeRange();

            // lo 5 (red band), hi 20 (point): centre 12.5, half 7.5 * 1.2
            Assert.Equal(3.5, chart.MinVal, 6);
            Assert.Equal(21.5, chart.MaxVal, 6);
            // Adjacent yellow and red points form one zone, which is red when any of its points
            // lies outside the red band; so hours 3 to 5 merge. A zone ends at the next in-band
            // point, as zone 0 ends at hour 2, or at the last point when the run is still open.
            Assert.Equal(2, chart.Zones.Count);
            Assert.False(chart.Zones[0].IsRed);
            Assert.Equal(T0.AddHours(1), chart.Zones[0].Start);
            Assert.Equal(T0.AddHours(2), chart.Zones[0].End);
            Assert.True(chart.Zones[1].IsRed);
            Assert.Equal(T0.AddHours(3), chart.Zones[1].Start);
            Assert.Equal(T0.AddHours(5), chart.Zones[1].End);
        }

        [Fact]
        public void FitYToWindow_FitsVisiblePointsAndRedBand_EmptyWindowFallsBack()
        {
            var chart = Chart(10, 30, 11);
            chart.ComputeRange();

            // A zero-width window at hour 2 still holds the point exactly on its edge, so both
            // window bounds are inclusive.
            chart.VisualStart = T0.AddHours(2);
            chart.VisualEnd = T0.AddHours(2);
            chart.FitYToWindow();

            // One point (11) inside the red band 5..15: span 10, padded by a quarter each side.
            Assert.Equal(2.5, chart.VisualMinY, 6);
            Assert.Equal(17.5, chart.VisualMaxY, 6);
            // Markers are expected on when the window shows a single point.
            Assert.True(chart.ShowMarkers);
            Assert.False(chart.IsEmpty);

            // This window lies days after the last point and holds nothing, so IsEmpty is set and
            // Y returns to the range from ComputeRange.
            chart.VisualStart = T0.AddDays(5);
            chart.VisualEnd = T0.AddDays(6);
            chart.FitYToWindow();

            Assert.True(chart.IsEmpty);
            Assert.Equal(chart.MinVal, chart.VisualMinY);
            Assert.Equal(chart.MaxVal, chart.VisualMaxY);
        }
    }
}
