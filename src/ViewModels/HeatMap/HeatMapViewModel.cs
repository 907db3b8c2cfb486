/*
 * Loads the active wells for a date over GraphQL, turns each into a WellTile, sizes the tiles by
 * flow rate and publishes them through Wells, then announces the result with a HeatMapReady
 * message. AllWells keeps the full loaded set. ApplyFilters narrows it into Wells and recomputes
 * the flow value, group key and size of the tiles it keeps. LoadStatesAsync writes alarm fields
 * onto the same tile objects, so the full and filtered views share them. LoadAsync starts
 * LoadStatesAsync without awaiting it, after AllWells has been replaced. Failures in both loads
 * are shown in a message box and are not thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using analytic.WPF.Entites;
using analytic.WPF.GraphQL;
using GraphQL;
using GraphQL.Client.Http;

namespace analytic.WPF.ViewModels.HeatMap
{
    public class HeatMapViewModel : BindableBase
    {
        /// <summary>
        /// Stands in for blank or whitespace values, so such wells still get a filter value and a
        /// group.
        /// </summary>
        private const string NotSet = "не указано";

        /// <summary>
        /// The well of rank 0 gets MinTile and the well of top rank gets MaxTile.
        /// </summary>
        private const double MinTile = 1;
        private const double MaxTile = 200;
        // Показатель степени кривой морфинга: Curve → 1 — линейно, Curve → ∞ — бинарно (граница — 200)
        private const double Curve = 10;

        #region Properties

        public ObservableCollection<WellTile> Wells
        {
            get => GetProperty(() => Wells);
            set => SetProperty(() => Wells, value);
        }

        public DelegateCommand LoadCommand { get; }

        public bool IsLoaded { get; private set; }

        public static HeatMapViewModel Shared { get; private set; } = new HeatMapViewModel();

        /// <summary>
        /// Дата, на которую построена текущая карта (null — «сегодня», бэк подставит текущий день).
        /// </summary>
        public DateTime? LoadedDate { get; private set; }

        #endregion

        #region Fields

        // Полный набор скважин — источник для фильтров
        public List<WellTile> AllWells { get; private set; } = new List<WellTile>();

        #endregion

        #region ctor

        public HeatMapViewModel()
        {
            Wells = new ObservableCollection<WellTile>();

            // Reloads for the date of the last successful load; LoadedDate is null until then, so
            // the first load asks for the current day.
            LoadCommand = new DelegateCommand(async () => await LoadAsync(LoadedDate));
        }

        #endregion

        #region FetchData

        public async Task LoadAsync(DateTime? date = null)
        {
            // Reset to Idle in the finally block on every path, including the early return on
            // GraphQL errors.
            Messenger.Default.Send(new StatusMessage("загрузка тепловой"));

            try
            {
                GraphQLHttpClient client = GraphQLClientFactory.Create();

                GraphQLRequest request = new GraphQLRequest
                {
                    Query = @"query ($date: Date) { activeWells(date: $date) { uwi name department field unp pad gatheringObject nature productionMethod qzh qn injectivity state } }",
                    Variables = new { date = date?.ToString("yyyy-MM-dd") }
                };

                var response = await client.SendQueryAsync<WellsResponse>(request);

                // Returns before AllWells and Wells are touched, so the previously loaded map
                // stays on screen.
                if (response.Errors != null && response.Errors.Any())
                {
                    MessageBox.Show(GraphQLErrors.Describe(response.Errors), "Ошибка GraphQL");
                    return;
                }

                // Null data counts as zero wells, which ends in the empty-map warning below.
                WellDto[] wells = response.Data?.ActiveWells ?? new WellDto[0];

                // Missing numbers become 0, FlowRate starts as oil rate Qn, grouping starts by
                // department, and the date falls back to today.
                WellTile[] tiles = wells.Select(w => new WellTile
                {
                    Uwi = w.Uwi,
                    Name = w.Name,
                    Shop = w.Department,
                    Field = w.Field,
                    Unp = w.Unp,
                    Pad = w.Pad,
                    GatheringObject = w.GatheringObject,
                    Nature = w.Nature,
                    ProductionMethod = w.ProductionMethod,
                    Qzh = w.Qzh ?? 0,
                    Qn = w.Qn ?? 0,
                    Injectivity = w.Injectivity ?? 0,
                    FlowRate = w.Qn ?? 0,
                    State = w.State,
                    GroupKey = Normalize(w.Department),
                    Date = date ?? DateTime.Today
                }).ToArray();

                // AllWells is sized and published before the ready message is sent, so receivers
                // see the new set and IsLoaded already true.
                AllWells = tiles.ToList();
                Rescale(AllWells);
                Wells = new ObservableCollection<WellTile>(AllWells);
                IsLoaded = true;
                LoadedDate = date;
                Messenger.Default.Send(new HeatMapReady(this));

                // Подгружаем тревоги — без них карта уже есть и пользоваться можно
                _ = LoadStatesAsync(ConfigurationManager.AppSettings["Department"] ?? string.Empty);

                // An empty result is still marked loaded and published before this warning.
                if (tiles.Length == 0)
                {
                    MessageBox.Show("Запрос вернул 0 скважин", "Тепловая карта пуста");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString(), "Связь с бэком не удалась");
            }
            finally
            {
                Messenger.Default.Send(StatusMessage.Idle);
            }
        }

        /// <summary>
        /// Fetches alarm states for a department and copies them onto the tiles in AllWells,
        /// matched by trimmed UWI.
        /// </summary>
        public async Task LoadStatesAsync(string department)
        {
            try
            {
                GraphQLHttpClient client = GraphQLClientFactory.Create();

                GraphQLRequest request = new GraphQLRequest
                {
                    Query = @"
                        query ($dep: String!) {
                          wellStates(department: $dep) {
                            uwi
                            severity
                            isAcknowledged
                            hasOm
                          }
                        }",
                    Variables = new { dep = department ?? string.Empty }
                };

                var response = await client.SendQueryAsync<WellStatesResponse>(request);

                // Returns before the reset below, so the tiles keep their previous states.
                if (response.Errors != null && response.Errors.Any())
                {
                    MessageBox.Show(GraphQLErrors.Describe(response.Errors),
                        "Ошибка GraphQL (состояния скважин)");
                    return;
                }

                // Сбрасываем состояние плиток — каждый refresh начинает с чистого листа
                foreach (WellTile w in AllWells)
                {
                    w.Severity = "normal";
                    w.IsAcknowledged = false;
                    w.HasOm = false;
                }

                WellStateDto[] rows = response.Data?.WellStates;

                // The reset above has already run, so null data leaves every tile normal and
                // unacknowledged.
                if (rows == null)
                {
                    return;
                }

                // A lookup rather than a dictionary, so duplicate UWIs are allowed and each tile
                // with that UWI gets the row. Tiles with no UWI never match. Both sides are
                // trimmed, so " A1 " matches "A1".
                ILookup<string, WellTile> byUwi = AllWells
                    .Where(w => w.Uwi != null)
                    .ToLookup(w => w.Uwi.Trim());

                foreach (WellStateDto row in rows)
                {
                    if (row.Uwi == null)
                    {
                        continue;
                    }

                    // An unknown UWI yields an empty sequence. When several rows share a UWI, the
                    // last one wins.
                    foreach (WellTile w in byUwi[row.Uwi.Trim()])
                    {
                        w.Severity = row.Severity;
                        w.IsAcknowledged = row.IsAcknowledged;
                        w.HasOm = row.HasOm;
                    }
                }

                // Пересоздание коллекции заставляет обновить представление целиком
                Wells = new ObservableCollection<WellTile>(Wells.ToList());
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString(), "Состояния скважин не загрузились");
            }
        }

        #endregion

        #region Filtering

        private static string Normalize(string value) =>
            string.IsNullOrWhiteSpace(value) ? NotSet : value;

        /// <summary>
        /// Any other grouping value, null included, groups by Shop.
        /// </summary>
        private static string Group(WellTile w, string grouping) =>
            grouping switch
            {
                "УНП" => Normalize(w.Unp),
                "Куст" => Normalize(w.Pad),
                "Объект сбора" => Normalize(w.GatheringObject),
                _ => Normalize(w.Shop)
            };

        /// <summary>
        /// Пропорционально: размер — морфинг кривой от наименьшего TileSize к наибольшему.
        /// Размер = 1 + 199 · q^10, q — ранг скважины от 0 до 1 — среди текущего набора.
        /// Curve → 1 — линейно; Curve → ∞ — бинарно (граница — 200).
        /// </summary>
        public static void Rescale(List<WellTile> list)
        {
            // An empty list is left as is.
            if (list.Count == 0) return;

            // One well gets the largest size, because the rank formula would divide by zero.
            if (list.Count == 1)
            {
                list[0].TileSize = MaxTile;
                return;
            }

            // Sizes depend on rank, not on the flow values. OrderBy is stable, so tied rates keep
            // list order yet still get different sizes.
            var sorted = list.OrderBy(w => w.FlowRate).ToList();

            for (int i = 0; i < sorted.Count; i++)
            {
                double q = i / (double)(sorted.Count - 1);
                // For example, with 11 wells: i = 0 gives 1, i = 10 gives 200, and i = 5 gives q =
                // 0.5, so 1 + 199 · 0.5^10 ≈ 1.19. Most tiles stay near the minimum.
                sorted[i].TileSize = MinTile + (MaxTile - MinTile) * Math.Pow(q, Curve);
            }
        }

        /// <summary>
        /// Ограничивает набор по ключу — если набор фильтра пуст, ничего не делает.
        /// </summary>
        private static IEnumerable<WellTile> Restrict(IEnumerable<WellTile> source,
            Dictionary<string, List<string>> selection, string key,
            Func<WellTile, string> value)
        {
            // A missing key or an empty list means no restriction. Values are compared after
            // Normalize, so choosing NotSet selects wells with blank values.
            if (!selection.TryGetValue(key, out var chosen) || chosen.Count == 0)
            {
                return source;
            }
            return source.Where(w => chosen.Contains(Normalize(value(w))));
        }

        /// <summary>
        /// Keys combine with AND, and the values listed under one key combine with OR. The Restrict
        /// chain is deferred and runs only at ToList.
        /// </summary>
        public void ApplyFilters(Dictionary<string, List<string>> selection, string display, string grouping)
        {
            IEnumerable<WellTile> filtered = AllWells;
            filtered = Restrict(filtered, selection, "shop", w => w.Shop);
            filtered = Restrict(filtered, selection, "nature", w => w.Nature);
            filtered = Restrict(filtered, selection, "unp", w => w.Unp);
            filtered = Restrict(filtered, selection, "method", w => w.ProductionMethod);
            filtered = Restrict(filtered, selection, "field", w => w.Field);
            filtered = Restrict(filtered, selection, "gathering", w => w.GatheringObject);
            filtered = Restrict(filtered, selection, "pad", w => w.Pad);
            List<WellTile> result = filtered.ToList();

            // Проекция дебита и ключ группы — вместе с фильтрацией: нужны для размера и раскладки плиток
            foreach (WellTile w in result)
            {
                // "Qж" selects the liquid rate Qzh; any other display value selects Qn. The tiles
                // are shared, so wells outside the filter keep their earlier FlowRate and
                // GroupKey.
                w.FlowRate = display == "Qж" ? w.Qzh : w.Qn;
                w.GroupKey = Group(w, grouping);
            }

            // Ranks are taken within the filtered set only, so the same well can change size when
            // filters change.
            Rescale(result);
            Wells = new ObservableCollection<WellTile>(result);
        }

        #endregion
    }
}
