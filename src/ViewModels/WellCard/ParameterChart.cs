/*
 * Holds one parameter's time series (Points), its tolerance band (Band) and the anomaly zones
 * derived from them, plus axis and empty-state values for a DevExpress chart. ComputeRange should
 * run once Points and Band are filled: it sets the whole-series Y limits MinVal and MaxVal, then
 * rebuilds Zones. FitYToWindow recomputes the Y axis for the points between VisualStart and
 * VisualEnd and refreshes the empty-state values. When that window holds no points, it falls back
 * to MinVal and MaxVal. BuildZones matches each point to the band point with the same timestamp
 * and groups consecutive out-of-band points into zones.
 */
using analytic.WPF.Entites;
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Xpf.Charts;

namespace analytic.WPF.ViewModels.WellCard
{
    public class ParameterChart : BindableBase
    {
        public bool IsSelected
        {
            get => GetProperty(() => IsSelected);
            set => SetProperty(() => IsSelected, value);
        }

        public double NormYellow { get; private set; }
        public double NormRed { get; private set; }

        public ObservableCollection<ChartPoint> Points { get; } = new ObservableCollection<ChartPoint>();
        public ObservableCollection<BandPoint> Band { get; } = new ObservableCollection<BandPoint>();
        public ObservableCollection<AnomalyZone> Zones { get; } = new ObservableCollection<AnomalyZone>();
        /// <summary>
        /// Whole-series Y limits written only by ComputeRange; they stay 0 until it runs with at
        /// least one point.
        /// </summary>
        public double MinVal { get; private set; }
        public double MaxVal { get; private set; }
        public string Name { get; set; }
        public double Norm { get; private set; }
        public DateTime? NormStart { get; private set; }
        public DateTime? NormEnd { get; private set; }

        public DateTime? StartDate
        {
            get => GetProperty(() => StartDate);
            set => SetProperty(() => StartDate, value);
        }
        public DateTime? EndDate
        {
            get => GetProperty(() => EndDate);
            set => SetProperty(() => EndDate, value);
        }

        /// <summary>
        /// Inclusive time window that FitYToWindow filters points and band points by.
        /// </summary>
        public DateTime VisualStart
        {
            get => GetProperty(() => VisualStart);
            set => SetProperty(() => VisualStart, value);
        }
        public DateTime VisualEnd
        {
            get => GetProperty(() => VisualEnd);
            set => SetProperty(() => VisualEnd, value);
        }

        public DateTimeMeasureUnit AxisUnit
        {
            get => GetProperty(() => AxisUnit);
            set => SetProperty(() => AxisUnit, value);
        }
        public DateTimeGridAlignment AxisGridAlignment
        {
            get => GetProperty(() => AxisGridAlignment);
            set => SetProperty(() => AxisGridAlignment, value);
        }
        public int AxisGridSpacing
        {
            get => GetProperty(() => AxisGridSpacing);
            set => SetProperty(() => AxisGridSpacing, value);
        }
        /// <summary>
        /// Y axis limits for the current window, written by FitYToWindow.
        /// </summary>
        public double VisualMinY
        {
            get => GetProperty(() => VisualMinY);
            set => SetProperty(() => VisualMinY, value);
        }
        public double VisualMaxY
        {
            get => GetProperty(() => VisualMaxY);
            set => SetProperty(() => VisualMaxY, value);
        }

        /// <summary>
        /// FitYToWindow always sets IsEmpty to the negation of HasData.
        /// </summary>
        public bool HasData
        {
            get => GetProperty(() => HasData);
            set => SetProperty(() => HasData, value);
        }
        public bool IsEmpty
        {
            get => GetProperty(() => IsEmpty);
            set => SetProperty(() => IsEmpty, value);
        }
        public string EmptyText
        {
            get => GetProperty(() => EmptyText);
            set => SetProperty(() => EmptyText, value);
        }
        /// <summary>
        /// FitYToWindow sets this true when the window holds zero or one point.
        /// </summary>
        public bool ShowMarkers
        {
            get => GetProperty(() => ShowMarkers);
            set => SetProperty(() => ShowMarkers, value);
        }

        /// <summary>
        /// Example: visible values 10..30 and red limits 5..40 give lo 5 and hi 40, so pad is 8.75
        /// and the Y range is -3.75..48.75.
        /// </summary>
        public void FitYToWindow()
        {
            var visible = Points.Where(p => p.Arg >= VisualStart && p.Arg <= VisualEnd).ToList();
            HasData = visible.Count > 0;
            IsEmpty = !HasData;
            ShowMarkers = visible.Count <= 1;
            EmptyText = $"с {VisualStart:dd.MM.yyyy HH:mm} по {VisualEnd:dd.MM.yyyy HH:mm} данных по текущему параметру нет";

            // EmptyText is already set by this point; an empty window reuses the whole-series
            // range.
            if (visible.Count == 0) { VisualMinY = MinVal; VisualMaxY = MaxVal; return; }

            double lo = visible.Min(p => p.Val);
            double hi = visible.Max(p => p.Val);

            // Only band points inside the window widen the range, so red limits outside it do not
            // stretch the axis.
            var visibleBand = Band.Where(b => b.Arg >= VisualStart && b.Arg <= VisualEnd).ToList();
            if (visibleBand.Count > 0)
            {
                lo = Math.Min(lo, visibleBand.Min(b => b.LowRed));
                hi = Math.Max(hi, visibleBand.Max(b => b.HighRed));
            }

            double pad = (hi - lo) * 0.25;
            // Flat data gets a nonzero pad: every value 50 gives 50*0.1+1 = 6, so the range is
            // 44..56.
            if (pad == 0) pad = Math.Abs(hi) * 0.1 + 1;
            VisualMinY = lo - pad;
            VisualMaxY = hi + pad;
        }

        /// <summary>
        /// With no points this returns early and leaves MinVal, MaxVal and Zones untouched.
        /// Example: lo 10 and hi 30 give center 20 and half 10, so the range is 8..32.
        /// </summary>
        public void ComputeRange()
        {
            if (Points.Count == 0) return;
            double lo = Points.Min(p => p.Val);
            double hi = Points.Max(p => p.Val);
            if (Band.Count > 0)
            {
                lo = Math.Min(lo, Band.Min(b => b.LowRed));
                hi = Math.Max(hi, Band.Max(b => b.HighRed));
            }
            double center = (lo + hi) / 2;
            double half = (hi - lo) / 2;
            // A single value 50 gives half 6, which scaled by 1.2 yields 42.8..57.2.
            if (half == 0) half = Math.Abs(center) * 0.1 + 1;
            MinVal = center - half * 1.2;
            MaxVal = center + half * 1.2;
            BuildZones();
        }

        private void BuildZones()
        {
            Zones.Clear();
            var bandByArg = new Dictionary<DateTime, BandPoint>();
            // If two band points share a timestamp, the later one wins.
            foreach (var b in Band) bandByArg[b.Arg] = b;
            int runStart = -1;
            bool runRed = false;
            // The loop runs one step past the last index, where viol stays false, so a run that
            // reaches the final point is still closed.
            for (int i = 0; i <= Points.Count; i++)
            {
                BandPoint band = null;
                bool viol = false;
                // A point with no band point at its exact timestamp counts as non-violating and
                // ends any open run.
                if (i < Points.Count && bandByArg.TryGetValue(Points[i].Arg, out band))
                {
                    viol = Points[i].Val < band.Low || Points[i].Val > band.High;
                }
                if (viol)
                {
                    if (runStart < 0) { runStart = i; runRed = false; }
                    // A single point outside LowRed..HighRed marks the whole run red.
                    if (Points[i].Val < band.LowRed || Points[i].Val > band.HighRed) runRed = true;
                }
                else if (runStart >= 0)
                {
                    // The zone ends at the first non-violating point, or at the last point when i
                    // equals Count. With five points where 2 and 3 violate, the zone spans
                    // Points[2] to Points[4].
                    int k = Math.Min(i, Points.Count - 1);
                    Zones.Add(new AnomalyZone { Start = Points[runStart].Arg, End = Points[k].Arg, IsRed = runRed });
                    runStart = -1;
                }
            }
        }
    }
}
