/*
 * Loads shortfall rows for a date range through one GraphQL query and saves edits to a single row
 * through a saveShortfall mutation. LoadCommand calls LoadAsync, which replaces the contents of
 * Rows. SaveRowAsync is public and takes a row already in Rows, recomputes its deviation fields
 * and sends its editable values. The same ShortfallRow objects are shared between the collection
 * and the save call, and a row the server answers false for is removed from Rows. Failures in
 * either call show a message box and are not rethrown.
 */
using analytic.WPF.GraphQL;
using DevExpress.Mvvm;
using GraphQL;
using GraphQL.Client.Http;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;

namespace analytic.WPF.ViewModels.Forms
{
    /// <summary>
    /// VM окна «Список недоборов». Загружает недоборы за период из GraphQL и сохраняет
    /// изменения строк (правки мутируют ту же запись ShortfallRow и уходят в saveShortfall).
    /// </summary>
    public class ShortfallsViewModel : BindableBase
    {
        /// <summary>
        /// Bound list of loaded rows; LoadAsync replaces its contents and SaveRowAsync can remove
        /// entries from it.
        /// </summary>
        public ObservableCollection<ShortfallRow> Rows { get; } = new();

        public DelegateCommand LoadCommand { get; }

        public ShortfallsViewModel()
        {
            // The default period runs from one month ago up to today. Both dates stay nullable, so
            // the user can clear them.
            StartDate = DateTime.Today.AddMonths(-1);
            EndDate = DateTime.Today;

            // The async lambda becomes async void under DelegateCommand; LoadAsync catches its own
            // exceptions.
            LoadCommand = new DelegateCommand(async () => await LoadAsync());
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

        /// <summary>
        /// Queries unacknowledged shortfalls with an empty department, because dep is "" and active
        /// is true, and refills Rows from the reply.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                var graphQL = GraphQLClientFactory.Create();
                // A cleared StartDate falls back to one month before today. The end bound is sent
                // one day after EndDate, so an EndDate on the 10th goes out as the 11th.
                var request = new GraphQLRequest
                {
                    Query = @"
                        query ($dep: String!, $active: Boolean!, $from: Date!, $to: Date!) {
                          shortfalls(department: $dep, isActive: $active, from: $from, to: $to) {
                            id omId uwi wellName department field unp pad gatheringObject productionMethod
                            date isActive omStatus
                            modeQzh curQzh devQzh
                            modeQn curQn devQn
                            modeWatercut curWatercut devWatercut
                            modePpr modePzt modePl modeWorkTime modeF
                            curPpr curPzt curPl curWorkTime curF
                            devPpr devPzt devPl devWorkTime devF
                            reason lossCode initiator plannedAction task planDate isDone factDate
                            restQzh restQn restWatercut restPpr restPzt restPl restF
                            devRestQzh devRestQn devRestWatercut devRestPpr devRestPzt devRestPl devRestF
                          }
                        }",
                    Variables = new
                    {
                        dep = "",
                        active = true, //True - неквитированные 
                        from = StartDate?.ToString("yyyy-MM-dd") ?? DateTime.Today.AddMonths(-1).ToString("yyyy-MM-dd"), //Начало периода
                        to = (EndDate ?? DateTime.Today).AddDays(1).ToString("yyyy-MM-dd") //Конец периода
                    }
                };

                // Deserializes into ShortfallsResponse, whose Shortfalls array receives the
                // shortfalls list of the query.
                var response = await graphQL.SendQueryAsync<ShortfallsResponse>(request);

                if (response.Errors != null && response.Errors.Any())
                {
                    MessageBox.Show(
                        GraphQLErrors.Describe(response.Errors),
                        "Ошибка GraphQL (недоборы)");
                    return;
                }

                // Rows are cleared only after an error-free reply, so after a GraphQL error or
                // exception the previous rows stay visible. A reply without data leaves Rows
                // empty.
                Rows.Clear();
                if (response.Data?.Shortfalls != null)
                {
                    foreach (var row in response.Data.Shortfalls)
                    {
                        Rows.Add(row);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    ex.ToString(),
                    "Недоборы не загрузились");
            }
        }

        /// <summary>
        /// Changes r in place before sending, so the deviation fields are updated locally even if
        /// the save then fails.
        /// </summary>
        public async Task SaveRowAsync(ShortfallRow r)
        {
            // Пересчёт отклонений = текущее − режим (и для остатка − режим).
            r.DevQzh = r.CurQzh - r.ModeQzh;
            // Qn and Watercut, like Qzh above, are non-nullable, so plain subtraction always gives
            // a value: CurQn 12 with ModeQn 15 gives DevQn -3.
            r.DevQn = r.CurQn - r.ModeQn;
            r.DevWatercut = r.CurWatercut - r.ModeWatercut;
            // The nullable figures go through Dev, which yields null when either side is missing.
            r.DevPpr = Dev(r.CurPpr, r.ModePpr);
            r.DevPzt = Dev(r.CurPzt, r.ModePzt);
            r.DevPl = Dev(r.CurPl, r.ModePl);
            r.DevWorkTime = Dev(r.CurWorkTime, r.ModeWorkTime);
            r.DevF = Dev(r.CurF, r.ModeF);
            // Each rest deviation compares a rest figure with the mode value, not with the current
            // value.
            r.DevRestQzh = Dev(r.RestQzh, r.ModeQzh);
            r.DevRestQn = Dev(r.RestQn, r.ModeQn);
            r.DevRestWatercut = Dev(r.RestWatercut, r.ModeWatercut);
            r.DevRestPpr = Dev(r.RestPpr, r.ModePpr);
            r.DevRestPzt = Dev(r.RestPzt, r.ModePzt);
            r.DevRestPl = Dev(r.RestPl, r.ModePl);
            r.DevRestF = Dev(r.RestF, r.ModeF);

            try
            {
                var graphQL = GraphQLClientFactory.Create();
                var request = new GraphQLRequest
                {
                    Query = @"mutation ($row: ShortfallEditInput!) { saveShortfall(row: $row) }"
                };
                // The payload below holds no Dev fields, so the recomputed deviations only change
                // the local row.
                request.Variables = new
                {
                    // OM/скважина/время не редактируются.
                    row = new
                    {
                        id = r.Id,
                        modeQzh = r.ModeQzh, modeQn = r.ModeQn, modeWatercut = r.ModeWatercut,
                        modePpr = r.ModePpr, modePzt = r.ModePzt, modePl = r.ModePl,
                        modeWorkTime = r.ModeWorkTime, modeF = r.ModeF,
                        curQzh = r.CurQzh, curQn = r.CurQn, curWatercut = r.CurWatercut,
                        curPpr = r.CurPpr, curPzt = r.CurPzt, curPl = r.CurPl,
                        curWorkTime = r.CurWorkTime, curF = r.CurF,
                        reason = r.Reason, lossCode = r.LossCode, initiator = r.Initiator,
                        plannedAction = r.PlannedAction, task = r.Task,
                        // Даты — строкой "yyyy-MM-dd" (Date-скаляр HC).
                        planDate = r.PlanDate?.ToString("yyyy-MM-dd"),
                        isDone = r.IsDone,
                        factDate = r.FactDate?.ToString("yyyy-MM-dd"),

                        restQzh = r.RestQzh, restQn = r.RestQn, restWatercut = r.RestWatercut,
                        restPpr = r.RestPpr, restPzt = r.RestPzt, restPl = r.RestPl, restF = r.RestF,
                    }
                };

                // Sent with SendMutationAsync; SaveShortfallResponse maps the Boolean that the
                // mutation returns.
                var response = await graphQL.SendMutationAsync<SaveShortfallResponse>(request);

                if (response.Errors != null && response.Errors.Any())
                {
                    MessageBox.Show(
                        GraphQLErrors.Describe(response.Errors),
                        "Недобор не сохранён");

                    return;
                } 

                // A false result removes the row from Rows. A true result keeps the row as edited,
                // and the list is not reloaded.
                if (response.Data != null && response.Data.SaveShortfall == false)
                {
                    Rows.Remove(r);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    ex.ToString(),
                    "Недобор не сохранён");
            }
        }
        

        /// <summary>
        /// For example, value 7.5 and mode 5 give 2.5, while value 7.5 with a null mode gives null.
        /// </summary>
        private static double? Dev(double? value, double? mode) =>
            (value != null && mode != null) ? value - mode : null;
    }

    /// <summary>
    /// Target of the LoadAsync query; LoadAsync checks Shortfalls for null before copying rows.
    /// </summary>
    public class ShortfallsResponse
    {
        public ShortfallRow[] Shortfalls { get; set; }
    }

    /// <summary>
    /// Receives the Boolean result of saveShortfall, which decides whether SaveRowAsync keeps the
    /// row in the list.
    /// </summary>
    public class SaveShortfallResponse
    {
        public bool SaveShortfall { get; set; }
    }

    /// <summary>Строка списка недоборов: 3 состояния (режим/текущие/расчёт) + доп. поля по выключению.</summary>
    public class ShortfallRow
    {
        /// <summary>
        /// Id is the only identifying field SaveRowAsync sends back; OmId and the well fields are
        /// used for display only.
        /// </summary>
        public int Id { get; set; }
        public int OmId { get; set; }
        public string Uwi { get; set; }
        public string Unp { get; set; }
        public string WellName { get; set; }
        public string Pad { get; set; }
        public string Field { get; set; }
        public string Agzu { get; set; }
        public string GatheringObject { get; set; }
        public string ProductionMethod { get; set; }
        public string Department { get; set; }
        /// <summary>
        /// Date and IsActive come from the query and are not part of the save payload.
        /// </summary>
        public DateTime Date { get; set; }
        public bool IsActive { get; set; }
        public string OmStatus { get; set; }
        public bool IsDone { get; set; }

        // Режим
        public double ModeQzh { get; set; }
        public double ModeQn { get; set; }
        public double ModeWatercut { get; set; }
        /// <summary>
        /// From here on the mode figures are nullable, and SaveRowAsync derives their deviations
        /// through Dev.
        /// </summary>
        public double? ModePpr { get; set; }
        public double? ModePzt { get; set; }
        public double? ModePl { get; set; }
        public double? ModeWorkTime { get; set; }
        public double? ModeF { get; set; }

        // Текущие
        public double CurQzh { get; set; }
        public double CurQn { get; set; }
        public double CurWatercut { get; set; }
        public double? CurPpr { get; set; }
        public double? CurPzt { get; set; }
        public double? CurPl { get; set; }
        public double? CurWorkTime { get; set; }
        public double? CurF { get; set; }

        // Расчёт
        public double DevQzh { get; set; }
        /// <summary>
        /// Every deviation field is overwritten by SaveRowAsync from the current and mode values
        /// before saving.
        /// </summary>
        public double DevQn { get; set; }
        public double DevWatercut { get; set; }
        public double? DevPpr { get; set; }
        public double? DevPzt { get; set; }
        public double? DevPl { get; set; }
        public double? DevWorkTime { get; set; }
        public double? DevF { get; set; }

        // Доп. по выключению
        public string Reason { get; set; }
        public string LossCode { get; set; }
        public string Initiator { get; set; }
        public string PlannedAction { get; set; }
        public string Task { get; set; }
        /// <summary>
        /// Sent as yyyy-MM-dd strings, or null when unset, so the time of day is dropped.
        /// </summary>
        public DateTime? PlanDate { get; set; }
        public DateTime? FactDate { get; set; }
        public double? RestQzh { get; set; }
        public double? RestQn { get; set; }
        public double? RestWatercut { get; set; }
        public double? RestPpr { get; set; }
        public double? RestPzt { get; set; }
        public double? RestPl { get; set; }
        public double? RestF { get; set; }
        /// <summary>
        /// Recomputed locally by SaveRowAsync as rest minus mode; only the Rest values are sent to
        /// the server.
        /// </summary>
        public double? DevRestQzh { get; set; }
        public double? DevRestQn { get; set; }
        public double? DevRestWatercut { get; set; }
        public double? DevRestPpr { get; set; }
        public double? DevRestPzt { get; set; }
        public double? DevRestPl { get; set; }
        public double? DevRestF { get; set; }
    }
}
