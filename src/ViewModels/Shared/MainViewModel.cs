/*
 * Main window view model that switches between a heat map report and a well card, driven by
 * messenger messages registered in its constructor. Ready messages set the current heat map or
 * well card, status messages animate the window title, and alarms are collected newest first. When
 * a heat map announces itself, each filter's option list is rebuilt from its wells. The apply
 * command reloads data if the date changed, passes the selected filter values, display and
 * grouping to the heat map, then rebuilds the options.
 */
using analytic.WPF.Entites;
using analytic.WPF.Services;
using analytic.WPF.ViewModels.HeatMap;
using analytic.WPF.ViewModels.WellCard;
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;

namespace analytic.WPF.ViewModels.Shared
{
    public class MainViewModel : NavigationViewModelBase
    {
        private const string AppName = "Аналитик";
        private const string NotSet = "не указано";

        public ObservableCollection<FilterField> Filters { get; } = new ObservableCollection<FilterField>();
        public ObservableCollection<AlarmNotification> Alarms { get; } = new ObservableCollection<AlarmNotification>();

        public ObservableCollection<string> GroupingItems { get; } = new ObservableCollection<string> { "УНП", "ЦДНГ", "Куст", "Объект сбора" };
        public ObservableCollection<string> DisplayItems { get; } = new ObservableCollection<string> { "Qж", "Qн" };

        /// <summary>
        /// Runs only while a non-empty status is shown; SetStatus starts and stops it.
        /// </summary>
        private readonly DispatcherTimer statusTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
        private string statusText;
        /// <summary>
        /// Number of trailing dots in the title, cycling 0 to 3.
        /// </summary>
        private int dots;

        public MainViewModel()
        {
            // Each registration uses this instance as the recipient, so all handlers belong to
            // this view model.
            Messenger.Default.Register<WellTile>(this, well => OpenWellCard(well));
            Messenger.Default.Register<GoBackMessage>(this, _ => GoBackToHeatMap());
            Messenger.Default.Register<WellCardReady>(this, m => CurrentWell = m.Vm);
            Messenger.Default.Register<HeatMapReady>(this, m => OnHeatMapReady(m));
            Messenger.Default.Register<StatusMessage>(this, m => SetStatus(m.Text));
            Messenger.Default.Register<AlarmNotification>(this, a => AddAlarm(a));
            statusTimer.Tick += (s, e) => TickStatus();

            WindowTitle = AppName;
            IsReportMode = true;

            // These keys must match the ones used in FillFilterItems and PadSource; without a
            // "field" entry, PadSource throws.
            Filters.Add(new FilterField("shop", "ЦДНГ"));
            Filters.Add(new FilterField("nature", "Характер"));
            Filters.Add(new FilterField("unp", "УНП"));
            Filters.Add(new FilterField("method", "Способ эксплуатации"));
            Filters.Add(new FilterField("field", "Месторождение"));
            Filters.Add(new FilterField("gathering", "Объект сбора"));
            Filters.Add(new FilterField("pad", "Куст"));

            SelectedGrouping = "ЦДНГ";
            SelectedDisplay = "Qн";
            IsFiltersOpen = true;
            FilterDate = DateTime.Today;

            ApplyCommand = new DelegateCommand(ApplyFilters);
        }

        public DelegateCommand ApplyCommand { get; }

        public string SelectedGrouping { get => GetProperty(() => SelectedGrouping); set => SetProperty(() => SelectedGrouping, value); }
        public string SelectedDisplay { get => GetProperty(() => SelectedDisplay); set => SetProperty(() => SelectedDisplay, value); }
        public bool IsFiltersOpen { get => GetProperty(() => IsFiltersOpen); set => SetProperty(() => IsFiltersOpen, value); }

        public int AlarmCount { get => GetProperty(() => AlarmCount); set => SetProperty(() => AlarmCount, value); }
        public bool HasAlarms { get => GetProperty(() => HasAlarms); set => SetProperty(() => HasAlarms, value); }

        public bool IsReportMode
        {
            get => GetProperty(() => IsReportMode);
            // IsWellMode is computed from this value, so its change must be raised by hand.
            set { SetProperty(() => IsReportMode, value); RaisePropertyChanged(nameof(IsWellMode)); }
        }
        public bool IsWellMode => !IsReportMode;

        public WellCardViewModel CurrentWell { get => GetProperty(() => CurrentWell); set => SetProperty(() => CurrentWell, value); }
        public HeatMapViewModel CurrentHeatMap { get => GetProperty(() => CurrentHeatMap); set => SetProperty(() => CurrentHeatMap, value); }

        public DateTime? FilterDate { get => GetProperty(() => FilterDate); set => SetProperty(() => FilterDate, value); }

        public string WindowTitle { get => GetProperty(() => WindowTitle); set => SetProperty(() => WindowTitle, value); }

        private void SetStatus(string text)
        {
            // Stopping first means a new status starts again with no dots.
            statusTimer.Stop();
            statusText = text;
            dots = 0;
            // Null or empty text restores the plain title and leaves the timer stopped.
            if (string.IsNullOrEmpty(text))
            {
                WindowTitle = AppName;
                return;
            }
            WindowTitle = $"{AppName} - {text}";
            statusTimer.Start();
        }

        private void TickStatus()
        {
            // Starting from 0, ticks give 1, 2, 3, 0, so the title shows one, two, three, then no
            // dots.
            dots = (dots + 1) % 4;
            WindowTitle = $"{AppName} - {statusText}{new string('.', dots)}";
        }

        private void AddAlarm(AlarmNotification alarm)
        {
            // Count and flag are recomputed after each insert so bindings stay in step.
            Alarms.Insert(0, alarm);
            AlarmCount = Alarms.Count;
            HasAlarms = AlarmCount > 0;
        }

        private void OnHeatMapReady(HeatMapReady msg)
        {
            CurrentHeatMap = msg.Vm;
            FillFilterItems();
        }

        private void FillFilterItems()
        {
            // Nothing to fill before a heat map has announced itself.
            if (CurrentHeatMap == null) return;
            var wells = CurrentHeatMap.AllWells;

            Fill("shop", wells.Select(w => w.Shop));
            Fill("nature", wells.Select(w => w.Nature));
            Fill("unp", wells.Select(w => w.Unp));
            Fill("method", wells.Select(w => w.ProductionMethod));
            Fill("field", wells.Select(w => w.Field));
            Fill("gathering", wells.Select(w => w.GatheringObject));
            // Pad options come only from wells in the chosen fields, so they follow the field
            // selection.
            Fill("pad", PadSource().Select(w => w.Pad));
        }

        private IEnumerable<WellTile> PadSource()
        {
            // Chosen values were normalized when the options were built, so a blank field on a
            // well must be normalized before it can match.
            var chosen = Filters.First(f => f.Key == "field").Selected.ToList();
            if (chosen.Count > 0)
                return CurrentHeatMap.AllWells.Where(w => chosen.Contains(Normalize(w.Field)));
            return CurrentHeatMap.AllWells;
        }

        private void Fill(string key, IEnumerable<string> values)
        {
            var filter = Filters.FirstOrDefault(f => f.Key == key);
            if (filter == null) return;
            // Null and whitespace values collapse into one NotSet entry; for example, "B", null, "
            // ", "A" gives three distinct options, sorted.
            var items = values.Select(Normalize).Distinct().OrderBy(v => v).ToList();
            filter.Items.Clear();
            foreach (var i in items) filter.Items.Add(i);
        }

        private static string Normalize(string value) => string.IsNullOrWhiteSpace(value) ? NotSet : value;

        /// <summary>
        /// An async void handler, so an exception thrown by LoadAsync is not returned to the
        /// command.
        /// </summary>
        private async void ApplyFilters()
        {
            if (CurrentHeatMap == null) return;

            // Data is reloaded only when the chosen date differs from the loaded one, including a
            // change to or from null.
            if (FilterDate != CurrentHeatMap.LoadedDate)
                await CurrentHeatMap.LoadAsync(FilterDate);

            // Each selection is copied to a list, keyed by filter key, so the heat map gets a
            // snapshot.
            var selected = Filters.ToDictionary(f => f.Key, f => f.Selected.ToList());
            CurrentHeatMap.ApplyFilters(selected, SelectedDisplay, SelectedGrouping);
            // Rebuilt after applying so the pad options follow the current field selection and any
            // reloaded wells.
            FillFilterItems();
        }

        private void OpenWellCard(WellTile well)
        {
            // Mode switches even if no navigation service is found.
            IsReportMode = false;
            var navigation = GetService<INavigationService>();
            // CurrentWell is set separately, when a WellCardReady message arrives.
            navigation?.Navigate("WellCardView", well, this);
        }

        public bool OpenWellByUwi(string uwi)
        {
            if (CurrentHeatMap == null || string.IsNullOrWhiteSpace(uwi)) return false;
            var key = uwi.Trim();
            // Both sides are trimmed and compared exactly, case included; wells with no identifier
            // are skipped.
            var well = CurrentHeatMap.AllWells.FirstOrDefault(w => w.Uwi != null && w.Uwi.Trim() == key);
            if (well == null) return false;
            OpenWellCard(well);
            return true;
        }

        private void GoBackToHeatMap()
        {
            var navigation = GetService<INavigationService>();
            // Report mode is restored even when there is no page to go back to.
            if (navigation != null && navigation.CanGoBack)
                navigation.GoBack();
            IsReportMode = true;
        }
    }

    /// <summary>
    /// One filter: a fixed key and title, its options, and the selection bound from the view.
    /// </summary>
    public class FilterField : BindableBase
    {
        public string Key { get; }
        public string Title { get; }
        public ObservableCollection<string> Items { get; }

        /// <summary>
        /// Held as objects; Selected yields only the string entries.
        /// </summary>
        public List<object> SelectedItems
        {
            get => GetProperty(() => SelectedItems);
            set => SetProperty(() => SelectedItems, value);
        }

        public FilterField(string key, string title)
        {
            Key = key;
            Title = title;
            Items = new ObservableCollection<string>();
        }

        /// <summary>
        /// A null selection counts as empty, which callers treat as no restriction on that key.
        /// </summary>
        public IEnumerable<string> Selected => SelectedItems != null
            ? SelectedItems.OfType<string>()
            : Enumerable.Empty<string>();
    }
}
