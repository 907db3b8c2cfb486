/*
 * Drives a single-well card. When a WellTile arrives as Parameter, it sets the UWI, title and a
 * 30-day window, then starts three separate backend loads: time series into per-parameter charts,
 * info rows, and the alarm list. LoadAsync groups the GraphQL points by parameter id into
 * ParameterChart objects. It adds a running-mean norm band to each and then windows all charts
 * through ApplyInterval using TimeMetric and TimeValue. WellSearch is the UWI shared by the chart
 * load and the shahmatka, band-history and history dialogs. The `well` field keeps the last info
 * DTO for the OM form. The OM and acknowledge actions pick the current active alarm and reload
 * alarms when their dialog returns true.
 */
using analytic.WPF.Entites;
using analytic.WPF.GraphQL;
using analytic.WPF.Services;
using analytic.WPF.Views.Forms;
using analytic.WPF.Views.WellCard;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Charts;
using GraphQL;
using GraphQL.Client.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace analytic.WPF.ViewModels.WellCard
{
    /// <summary>
    /// Receives its WellTile through ISupportParameter. Bindable values are kept in BindableBase
    /// storage via GetProperty/SetProperty, except TimeMetric and TimeValue, which use backing
    /// fields.
    /// </summary>
    public class WellCardViewModel : BindableBase, ISupportParameter
    {
        public object Parameter
{
    get => GetProperty(() => Parameter);
    // OnParameterChanged is passed as the change callback, so assigning the same object again does
    // not trigger a reload.
    set => SetProperty(() => Parameter, value, OnParameterChanged);
}

private void OnParameterChanged()
{
    // Any parameter that is not a WellTile is ignored and leaves the current card contents as they
    // are.
    if (!(Parameter is WellTile tile))
        return;

    // WellSearch must be set before LoadCommand runs, because LoadAsync reads the UWI from
    // WellSearch and not from the tile.
    WellSearch = tile.Uwi;
    // Example: Name "12" with an empty Field gives "Скважина 12"; with Field "Север" it gives
    // "Скважина 12 Север".
    Title = string.IsNullOrEmpty(tile.Field)
        ? $"Скважина {tile.Name}"
        : $"Скважина {tile.Name} {tile.Field}";
    
    // tile.Date may be null, leaving both dates null; LoadAsync then falls back to today and 30
    // days before.
    EndDate = tile.Date;
    StartDate = tile.Date?.AddDays(-30);

    // The command body is an async lambda, so this call returns at LoadAsync's first await and the
    // next two loads start right after it.
    LoadCommand.Execute(null);
    // The returned Task is not awaited; LoadInfoAsync reports its own errors. It receives
    // tile.Date as is, so a null date is sent to the server as null rather than as today.
    LoadInfoAsync(tile.Uwi, tile.Date);
    LoadAlarmsAsync(tile.Uwi);   // подгружаем алармы по скважине
}

        /// <summary>
        /// One chart per parameter id. It is rebuilt by LoadAsync and re-windowed by ApplyInterval.
        /// </summary>
        public ObservableCollection<ParameterChart> Parameters { get; }

        /// <summary>
        /// The last info DTO returned by LoadInfoAsync, passed to OperationEventForm. It becomes
        /// null when the server returns no info.
        /// </summary>
        private WellInfoDto well;
        public ObservableCollection<InfoRow> Info { get; }
        /// <summary>
        /// Filled by LoadAlarmsAsync with active alarms first, each group newest first.
        /// CurrentAlarm relies on that order.
        /// </summary>
        public ObservableCollection<Anomaly> Anomalies { get; }

        private static string Text(string v)
        {
            // Blank or whitespace-only text is shown as "-", anything else is trimmed.
            return string.IsNullOrWhiteSpace(v) ? "-" : v.Trim();
        }

        private static string Num(double? v)
        {
            // Example: 12.345 becomes "12.35" and 3.0 becomes "3", using the current culture's
            // decimal separator; null becomes "-".
            return v.HasValue ? v.Value.ToString("0.##", CultureInfo.CurrentCulture) : "-";
        }

        private static string Date(DateTime? v)
        {
            return v.HasValue ? v.Value.ToString("dd.MM.yyyy") : "-";
        }

        // ----- Свойства для формы
        public string Title
        {
            get => GetProperty(() => Title);
            set => SetProperty(() => Title, value);
        }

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
        public string WellSearch
        {
            get => GetProperty(() => WellSearch);
            set => SetProperty(() => WellSearch, value);
        }

        public bool ShowBand
        {
            get => GetProperty(() => ShowBand);
            set => SetProperty(() => ShowBand, value);
        }

        /// <summary>
        /// CurrentAlarm uses the selection only when it is active; otherwise it falls back to the
        /// first active alarm.
        /// </summary>
        public Anomaly SelectedAnomaly
        {
            get => GetProperty(() => SelectedAnomaly);
            set => SetProperty(() => SelectedAnomaly, value);
        }

        // ----- Команды
        public DelegateCommand BackCommand { get; }
        public DelegateCommand OpenShahmatkaCommand { get; }
        public DelegateCommand AssignOmCommand { get; }
        public DelegateCommand HistoryCommand { get; }
        public DelegateCommand BandHistoryCommand { get; }
        public DelegateCommand AcknowledgeCommand { get; }
        public DelegateCommand LoadCommand { get; }
        public DelegateCommand SetIntervalCommand { get; }

        /// <summary>
        /// These defaults give a 30-day window ending today. OnParameterChanged overwrites them
        /// from the tile.
        /// </summary>
        public WellCardViewModel()
        {
            Title = "Скважина";
            EndDate = DateTime.Today;
            ShowBand = true;
            StartDate = DateTime.Today.AddDays(-30);

            Parameters = new ObservableCollection<ParameterChart>();
            Info = new ObservableCollection<InfoRow>();
            Anomalies = new ObservableCollection<Anomaly>();
            // Navigation back is left to whichever recipient is registered for GoBackMessage on
            // the default Messenger.
            BackCommand = new DelegateCommand(() => Messenger.Default.Send(new GoBackMessage()));
            OpenShahmatkaCommand = new DelegateCommand(OpenShahmatka);
            AssignOmCommand = new DelegateCommand(OpenOmForm);
            HistoryCommand = new DelegateCommand(() => OpenHistory());
            BandHistoryCommand = new DelegateCommand(() =>
                new SetBandHistoryForm(WellSearch) { Owner = Application.Current.MainWindow }.ShowDialog());
            AcknowledgeCommand = new DelegateCommand(OpenAcknowledge);

            // LoadAsync catches its own exceptions and shows them, so nothing escapes the command.
            LoadCommand = new DelegateCommand(async () => await LoadAsync());

            SetIntervalCommand = new DelegateCommand(ApplyInterval);

            // Minutes, hours and days, matching the cases in ApplyInterval. TimeMetric starts as
            // '\0', which falls to ApplyInterval's default branch.
            TimeMetricsList = new List<char>() { 'м', 'ч', 'д' };
        }

        public List<char> TimeMetricsList { get; private set; }

        private char timeMetric;
        public char TimeMetric
        {
            get { return timeMetric; }
            // Raises PropertyChanged by hand because the value lives in a field rather than in
            // BindableBase storage.
            set { timeMetric = value; RaisePropertyChanged("TimeMetric"); }
        }

        private int timeValue;
        public int TimeValue
        {
            get { return timeValue; }
            set { timeValue = value; RaisePropertyChanged("TimeValue"); }
        }

        /// <summary>
        /// Returns null when no alarm is active. Because Anomalies is sorted active-first and then
        /// newest-first, the fallback is the newest active alarm.
        /// </summary>
        private Anomaly CurrentAlarm()
{
    if (SelectedAnomaly != null && SelectedAnomaly.IsActive)
        return SelectedAnomaly;

    return Anomalies.FirstOrDefault(a => a.IsActive);
}

private void OpenOmForm()
{
    // Uses the UWI from the tile rather than the WellSearch text.
    string uwi = ((WellTile)Parameter).Uwi;
    var alarm = CurrentAlarm();
    // 0 is passed as the alarm id when there is no active alarm.
    int alarmId = alarm == null ? 0 : alarm.Id;

    var dlg = new OperationEventForm(uwi, well, alarmId)
    {
        Owner = Application.Current != null ? Application.Current.MainWindow : null
    };
    // Alarms are reloaded only when the dialog reports success (true); cancel or close leaves the
    // list as it is.
    if (dlg.ShowDialog() == true)
        LoadAlarmsAsync(uwi);
}

        private void OpenShahmatka()
        {
            // Null becomes empty and surrounding spaces are removed, so a whitespace-only search
            // shows the error instead of opening.
            var uwi = (WellSearch ?? "").Trim();
            if (string.IsNullOrEmpty(uwi))
            {
                MessageBox.Show("Ошибка получения ID скважины", "Шахматка");
                return;
            }
            ChessLauncher.Open(uwi);
        }

        private void OpenAcknowledge()
{
    var alarm = CurrentAlarm();
    if (alarm == null)
    {
        MessageBox.Show("По скважине нет активных алармов.", "Квитирование");
        return;
    }

    // Acknowledges the alarm chosen by CurrentAlarm: the selected one if active, otherwise the
    // newest active one.
    var dlg = new quittierenForm(alarm.Id)
    {
        Owner = Application.Current.MainWindow
    };
    if (dlg.ShowDialog() == true)
        LoadAlarmsAsync(((WellTile)Parameter).Uwi); // перечитать алармы после квитирования
}

        private void OpenHistory()
        {
            var dlg = new AlarmsHistoryForm(WellSearch)
            {
                Owner = Application.Current.MainWindow
            };
            // Modal; nothing on the card is refreshed after it closes.
            dlg.ShowDialog();
        }

        /// <summary>
        /// Maps TimeMetric and TimeValue to a visible window length and an axis grid. Example: 'ч'
        /// with 6 gives a 6-hour window ending at the last point, with hour units and grid spacing
        /// 6. An unknown metric gives a 1-day window with hour gridlines spaced 2 apart.
        /// </summary>
        private void ApplyInterval()
        {
            TimeSpan span;
            DateTimeMeasureUnit unit;
            DateTimeGridAlignment align;
            int spacing;

            switch (TimeMetric)
            {
                case 'м':
                    // A TimeValue of 0 gives a zero-length span, so VisualStart equals VisualEnd.
                    span = TimeSpan.FromMinutes(TimeValue);
                    unit = DateTimeMeasureUnit.Minute;
                    align = DateTimeGridAlignment.Minute;
                    spacing = TimeValue;
                    break;
                case 'ч':
                    span = TimeSpan.FromHours(TimeValue);
                    unit = DateTimeMeasureUnit.Hour;
                    align = DateTimeGridAlignment.Hour;
                    spacing = TimeValue;
                    break;
                case 'д':
                    span = TimeSpan.FromDays(TimeValue);
                    unit = DateTimeMeasureUnit.Day;
                    align = DateTimeGridAlignment.Day;
                    spacing = TimeValue;
                    break;
                default:
                    span = TimeSpan.FromDays(1);
                    unit = DateTimeMeasureUnit.Hour;
                    align = DateTimeGridAlignment.Hour;
                    spacing = 2;
                    break;
            }

            foreach (var chart in Parameters)
            {
                // Points are added in RecTime order by LoadAsync, so the last point is the latest.
                // A chart without points anchors to EndDate, or to now when EndDate is null.
                var end = chart.Points.Count > 0
                    ? chart.Points[chart.Points.Count - 1].Arg
                    : (EndDate ?? DateTime.Now);

                chart.VisualEnd = end;
                chart.VisualStart = end - span;

                chart.AxisUnit = unit;
                chart.AxisGridAlignment = align;
                chart.AxisGridSpacing = spacing;

                chart.FitYToWindow();     // + Y по видимому окну (нужно для шторки)
            }
        }


        // ===== Загрузка с бэка =====
        public async Task LoadAsync()
        {
            // Validates the UWI before touching anything else; an empty UWI shows a prompt and
            // leaves the existing charts in place.
            var uwi = (WellSearch ?? "").Trim();
            if (string.IsNullOrEmpty(uwi))
            {
                MessageBox.Show("Укажите скважину (UWI)");
                return;
            }

            // The previous well's charts go before the request, so an error or an empty period
            // leaves no charts under the new well's title.
            Parameters.Clear();
            try
            {
                // A new client is created for each load; the info and alarm loads create their own
                // as well.
                var client = GraphQLClientFactory.Create();

                var req = new GraphQLRequest
                {
                    // ВАЖНО: бэк требует и from, и to (оба non-null String)
                    Query = @"
                        query ($uwi: String!, $from: Date!, $to: Date!) {
                          WellTimeSeries: getUsoiShax(uwi: $uwi, from: $from, to: $to) {
                            paramId
                            value
                            recTime
                            name
                          }
                        }",
                    Variables = new
                    {
                        uwi = uwi,
                        from = (StartDate ?? DateTime.Today.AddDays(-30)).ToString("yyyy-MM-dd"),
                        to = (EndDate ?? DateTime.Today).ToString("yyyy-MM-dd")
                    }
                };

                var resp = await client.SendQueryAsync<WellTimeSeriesResponse>(req);

                // Only the first error message is shown, and no charts are built.
                if (resp.Errors != null && resp.Errors.Any())
                {
                    MessageBox.Show("Ошибка GraphQL: " + resp.Errors[0].Message);
                    return;
                }
                // An empty period leaves Parameters empty, since it was cleared above.
                if (resp.Data?.WellTimeSeries == null || resp.Data.WellTimeSeries.Length == 0)
                {
                    MessageBox.Show("Нет данных по этой скважине за период");
                    return;
                }

                // Точки приходят МК + параметрами — раскладываем по графикам

                foreach (var group in resp.Data.WellTimeSeries
                    .GroupBy(p => p.ParamId)
                    .OrderBy(g => g.Key))
                {
                    // Groups are ordered by ParamId. The chart name is taken from the group's
                    // first point, falling back to "Параметр <id>".
                    var chart = new ParameterChart
                    {
                        Name = group.First().Name ?? $"Параметр {group.Key}",
                        IsSelected = true
                    };

                    // Points are sorted by time because BuildBand and ApplyInterval depend on
                    // ascending order. Values that do not parse as numbers under the invariant
                    // culture are skipped, and RecTime is shown in local clock time.
                    foreach (var p in group.OrderBy(p => p.RecTime))
                    {
                        double y;
                        if (double.TryParse(p.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out y))
                        {
                            chart.Points.Add(new ChartPoint
                            {
                                Arg = p.RecTime.LocalDateTime,
                                Val = y
                            });
                        }
                    }

                    // The same fallbacks as the request, so each chart stores the period that was
                    // actually queried.
                    chart.StartDate = StartDate ?? DateTime.Today.AddDays(-30);
                    chart.EndDate = EndDate ?? DateTime.Today;
                    // The band is built from the finished, sorted point list, so it has to come
                    // after the loop above.
                    BuildBand(chart);
                    chart.ComputeRange();
                    Parameters.Add(chart);
                }

                // Applies the current TimeMetric/TimeValue window to the freshly built charts.
                ApplyInterval();
            }
            catch (Exception ex)
            {
                // Network or deserialization failures end up here. Charts already added before the
                // failure stay in Parameters.
                MessageBox.Show(ex.ToString(), "Связь с бэком не удалась");
            }
        }


        // Полоса нормы — бегущее среднее по ~суткам
        private static void BuildBand(ParameterChart chart)
        {
            // For each point, this walks backwards while points stay within one day of it and
            // averages them (inclusive); the walk assumes ascending Arg. Example: a mean of 100
            // gives a yellow band from 70 to 130 and a red band from 50 to 150. Math.Abs keeps Low
            // below High when the mean is negative.
            var window = TimeSpan.FromDays(1);
            chart.Band.Clear();
            for (int i = 0; i < chart.Points.Count; i++)
            {
                var t = chart.Points[i].Arg;
                double sum = 0; int n = 0;
                for (int j = i; j >= 0 && chart.Points[j].Arg >= t - window; j--)
                { sum += chart.Points[j].Val; n++; }
                // No band point is added while the window holds fewer than 3 points or the point
                // lies within the first day of the series, so the band starts one day after the
                // first point.
                if (n < 3 || (t - chart.Points[0].Arg) < window) continue; // прогрев окна
                double mean = sum / n;
                double amber = Math.Abs(mean) * 0.30;   // жёлтая зона ±30 %
                double red = Math.Abs(mean) * 0.50;     // красная ±50 %
                chart.Band.Add(new BandPoint
                {
                    Arg = t,
                    Low = mean - amber,
                    High = mean + amber,
                    LowRed = mean - red,
                    HighRed = mean + red
                });
            }
        }


        /// <summary>
        /// Rebuilds the rows in a fixed order, with headers between the sections. A null DTO would
        /// turn every value into "-", but LoadInfoAsync calls this only with a non-null one.
        /// </summary>
        private void BuildInfo(WellInfoDto d)
        {
            Info.Clear();

            Info.Add(new InfoRow("ЭПО", Text(d?.EPO)));
            Info.Add(new InfoRow("Нсп", Num(d?.NSP)));
            Info.Add(new InfoRow("ПЭД", Text(d?.PED)));
            Info.Add(new InfoRow("Пакер", Text(d?.Packer)));
            Info.Add(new InfoRow("ТМС", Text(d?.TMS)));
            Info.Add(new InfoRow("ОФ", Text(d?.OF)));
            Info.Add(new InfoRow("Режим работы", Text(d?.WorkMode)));
            Info.Add(new InfoRow("Наработка, сутки",
                d?.DateStart == null ? "-" : Num((DateTime.Today - d.DateStart.Value.Date).TotalDays)));
            Info.Add(new InfoRow("СУ", Text(d?.SU)));

            Info.Add(InfoRow.Header("Утвержденный ТР"));
            Info.Add(new InfoRow("Qж", Num(d?.QzhApproved)));
            Info.Add(new InfoRow("Qн", Num(d?.QnApproved)));
            Info.Add(new InfoRow("%", Num(d?.WatercutApproved)));

            Info.Add(InfoRow.Header("Фактический режим"));
            Info.Add(new InfoRow("Qж", Num(d?.QzhFact)));
            Info.Add(new InfoRow("Qн", Num(d?.Qn)));
            Info.Add(new InfoRow("%", Num(d?.WatercutFact)));

            Info.Add(InfoRow.Header("Прочее"));
            Info.Add(new InfoRow("АГЗУ", Text(d?.AGZU)));
            Info.Add(new InfoRow("Состояние", Text(d?.State)));
            Info.Add(new InfoRow("Замер", Text(d?.Measure)));
            Info.Add(new InfoRow("Достоверность", Text(d?.Reliability)));
            Info.Add(new InfoRow("МРП", Num(d?.MRP)));
            Info.Add(new InfoRow("СНО", Num(d?.SNO)));
            Info.Add(new InfoRow("Последний ремонт", FormatRepair(d)));
            Info.Add(new InfoRow("Вид ГТМ", FormatGtm(d)));
        }

        private static string FormatRepair(WellInfoDto d)
        {
            // Trim removes the trailing space when LastRepairType is null or empty, so only the
            // date is shown.
            return d != null && d.LastRepairDate != null
                ? string.Format("{0:dd.MM.yyyy} {1}", d.LastRepairDate, d.LastRepairType).Trim()
                : "-";
        }

        private static string FormatGtm(WellInfoDto d)
        {
            return d != null && d.GtmDate != null
                ? string.Format("{0:dd.MM.yyyy} {1}", d.GtmDate, d.GtmType).Trim()
                : "-";
        }

        public async Task LoadInfoAsync(string uwi, DateTime? date)
        {
            // Nothing is loaded or cleared for an empty UWI.
            if (string.IsNullOrEmpty(uwi)) return;
            try
            {
                var client = GraphQLClientFactory.Create();
                var req = new GraphQLRequest
                {
                    Query = @"
                        query ($uwi: String!, $date: Date) {
                          WellInfo: getWellInfo(uwi: $uwi, date: $date) {
                            dateStart
                            uptime
                            measure
                            reliability
                            lastRepairDate
                            lastRepairType
                            gtmDate
                            gtmType
                            qzhFact
                            qzhApproved
                            qnApproved
                            watercutFact
                            watercutApproved
                            qn
                            epo
                            nsp
                            ped
                            packer
                            tms
                            of
                            su
                            agzu
                            mrp
                            sno
                            workMode
                            state
                            hd
                            pz
                          }
                        }",
                    Variables = new
                    {
                        uwi = uwi,
                        date = date.HasValue ? date.Value.ToString("yyyy-MM-dd") : null
                    }
                };

                var resp = await client.SendQueryAsync<WellInfoResponse>(req);
                if (resp.Errors != null && resp.Errors.Any())
                {
                    MessageBox.Show(GraphQLErrors.Describe(resp.Errors), "Ошибка GraphQL (информация о скважине)");
                    return;
                }

                // well is overwritten even when the server returns no info, but Info keeps the
                // rows of the previous load in that case.
                var d = resp.Data == null ? null : resp.Data.WellInfo;
                well = d;
                if (d == null) return;
                BuildInfo(d);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Информация о скважине не загрузилась");
            }
        }


        /// <summary>
        /// The WellInfo property matches the "WellInfo:" alias in the query, which is how the field
        /// is mapped during deserialization.
        /// </summary>
        public class WellInfoResponse
{
    public WellInfoDto WellInfo { get; set; }
}


        /// <summary>
        /// Loads alarms from 30 days ago through tomorrow's date, which keeps today's alarms inside
        /// the range.
        /// </summary>
        public async Task LoadAlarmsAsync(string uwi)
        {
            if (string.IsNullOrEmpty(uwi)) return;
            try
            {
                var client = GraphQLClientFactory.Create();
                var req = new GraphQLRequest
                {
                    Query = @"
                        query ($uwi: String!, $from: Date!, $to: Date!) {
                          alarmHistory(uwi: $uwi, from: $from, to: $to) {
                            id
                            paramId
                            algorithm
                            paramName
                            severity
                            status
                            detectedAt
                            ackReason
                          }
                        }",
                    Variables = new
                    {
                        uwi = uwi,
                        from = DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd"),
                        to = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd")
                    }
                };

                var resp = await client.SendQueryAsync<AlarmHistoryResponse>(req);
                if (resp.Errors != null && resp.Errors.Any())
                {
                    MessageBox.Show(GraphQLErrors.Describe(resp.Errors), "Ошибка GraphQL (алармы скважины)");
                    return;
                }

                // The list is cleared only after an error-free response; on GraphQL errors or
                // exceptions the previous alarms remain.
                Anomalies.Clear();
                // A null payload becomes an empty list. Sorting puts active alarms first and then
                // newest first within each group.
                foreach (var a in ((resp.Data == null || resp.Data.AlarmHistory == null)
                             ? new WellAlarmDto[0]
                             : resp.Data.AlarmHistory)
                         .OrderByDescending(a => IsActive(a))
                         .ThenByDescending(a => a.DetectedAt))
                {
                    // ToLocalTime treats a DetectedAt of unspecified kind as UTC before converting
                    // it for display.
                    Anomalies.Add(new Anomaly(a.DetectedAt.ToLocalTime().ToString("dd.MM.yyyy HH:mm"),
                        Describe(a), DotColor(a)) { Id = a.Id, IsActive = IsActive(a) });
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Алармы скважины не загрузились");
            }
        }

/// <summary>
/// The AlarmHistory property matches the unaliased alarmHistory field of the query.
/// </summary>
public class AlarmHistoryResponse
{
    public WellAlarmDto[] AlarmHistory { get; set; }
}

public class WellAlarmDto
{
    public int Id { get; set; }
    public int ParamId { get; set; }
    public string Algorithm { get; set; }
    public string ParamName { get; set; }
    public string Severity { get; set; }
    public string Status { get; set; }
    public DateTime DetectedAt { get; set; }
    public string AckReason { get; set; }
}
        /// <summary>
        /// Case-insensitive match on "active"; a null or any other status counts as closed.
        /// </summary>
        private static bool IsActive(WellAlarmDto a)
            => string.Equals(a.Status, "active", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Example: an empty ParamName, ParamId 7, algorithm "trend" and a closed alarm give
        /// "параметр 7 - тренд (закрыт)".
        /// </summary>
        private static string Describe(WellAlarmDto a)
        {
            string what = string.IsNullOrWhiteSpace(a.ParamName)
                ? "параметр " + a.ParamId : a.ParamName;
            string det = DetectorName(a.Algorithm);
            if (det.Length > 0) what += " - " + det;
            return IsActive(a) ? what : what + " (закрыт)";
        }

        private static string DetectorName(string algorithm)
        {
            if (string.Equals(algorithm, "jump", StringComparison.OrdinalIgnoreCase)) return "резкое изменение";
            if (string.Equals(algorithm, "trend", StringComparison.OrdinalIgnoreCase)) return "тренд";
            // Any other algorithm, including null, yields no detector suffix in Describe.
            return string.Empty;
        }

        /// <summary>
        /// Closed alarms are gray. Active ones are red only for severity "RED" in any case, and
        /// yellow for any other severity, including null.
        /// </summary>
        private static System.Windows.Media.Color DotColor(WellAlarmDto a)
        {
            if (!IsActive(a)) return System.Windows.Media.Colors.LightGray;
            return string.Equals(a.Severity, "RED", StringComparison.OrdinalIgnoreCase)
                ? System.Windows.Media.Colors.Red
                : System.Windows.Media.Colors.Yellow;
        }
    }
}
