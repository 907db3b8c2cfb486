/*
 * Backs a form that records an operational measure for a well alarm and can also send a proposed
 * well mode for approval. The constructor that takes a WellInfoDto copies its approved and current
 * figures into the Approved and Tm rows. The user then fills the text fields, the planned date,
 * the two flags and the NewMode row. SaveCommand posts all of this as one createOperationalMeasure
 * mutation and raises Saved on success. SubmitModeCommand separately posts Tm as the old mode and
 * NewMode as the new one. Neither command calls the other, and each reports GraphQL errors and
 * exceptions in a message box instead of throwing.
 */
using analytic.WPF.GraphQL;
using analytic.WPF.Views.WellCard;
using DevExpress.Mvvm;
using GraphQL;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;

namespace analytic.WPF.ViewModels.Forms
{
    public class OperationEventViewModel : BindableBase
    {

        /// <summary>
        /// Well identifier and alarm id sent with the mutations; only the three-argument
        /// constructor assigns them.
        /// </summary>
        private string uwi;
        private int alarmId;

        /// <summary>
        /// Each of these stays null until the user picks a value from the matching option list, and
        /// SaveOM treats null as not filled in.
        /// </summary>
        public string ReasonAnomaly { get => GetProperty(() => ReasonAnomaly); set => SetProperty(() => ReasonAnomaly, value); }
        public string LossType { get => GetProperty(() => LossType); set => SetProperty(() => LossType, value); }
        public string ReturnActions { get => GetProperty(() => ReturnActions); set => SetProperty(() => ReturnActions, value); }
        public string Task { get => GetProperty(() => Task); set => SetProperty(() => Task, value); }
        public DateTime? PlannedDate { get => GetProperty(() => PlannedDate); set => SetProperty(() => PlannedDate, value); }
        /// <summary>
        /// Sent unchanged as the includeInShortfall flag of the measure.
        /// </summary>
        public bool IncludeInShortfall { get => GetProperty(() => IncludeInShortfall); set => SetProperty(() => IncludeInShortfall, value); }
        public bool LoadToShax { get => GetProperty(() => LoadToShax); set => SetProperty(() => LoadToShax, value); }

        /// <summary>
        /// Approved and Tm are filled by LoadInfo, while NewMode starts empty and only the user
        /// fills it. Approved goes out with the measure, Tm with both mutations, and NewMode only
        /// with SubmitMode.
        /// </summary>
        public ModeRow Approved { get; } = new ModeRow();
        public ModeRow Tm { get; } = new ModeRow();
        public ModeRow NewMode { get; } = new ModeRow();

        public DelegateCommand SubmitModeCommand { get; }
        public DelegateCommand SaveCommand { get; }

        /// <summary>
        /// Fixed choices for the form; the chosen text is sent as is in reasonAnomaly, lossType,
        /// returnAction and task.
        /// </summary>
        public ObservableCollection<string> ReasonAnomalyOptions { get; } = new()
        {
            "Засорение лифта НКТ АСПО",
            "Влияние свободного газа на приеме ЭЦН",
            "Износ ГНО",
            "Рост Рлин",
            "Замерзание ОК/ФА/ВЛ",
            "Засорение ГНО",
            "После ВСП",
            "Негерметичность лифта НКТ",
            "Не установившийся режим",
            "Негерметичность ЭК",
            "Неисправность ГФУ/МКУ",
            "Низкое погружение под Нд",
            "Не проход скребка",
            "Солеотложение в ГНО",
            "Снижение Кпр, Рпл",
            "Влияние ППД (снижение закачки)",
            "Не определены"
        };

        public ObservableCollection<string> LossTypeOptions { get; } = new()
        {
            "Технология",
            "Геология"
        };

        public ObservableCollection<string> ReturnActionsOptions { get; } = new()
        {
            "СПО скребка",
            "Корректировка программы",
            "Увеличение частоты",
            "Обработка ВЛ/НСК",
            "Отогрев ОК/ФА/ВЛ",
            "Проведение обратной промывки",
            "Вывод на режим",
            "Проведение регламентных работ",
            "Уменьшение частоты",
            "Отбор контрольных проб",
            "Ремонт наземного оборудования",
            "Снижение частоты",
            "ГО лифта НКТ",
            "Проведение СКО ГНО",
            "ППР ГНО",
            "Корректировка ТР",
            "Совместные работы с ЭПУС",
            "Возобновление закачки ППД",
            "Проверка устьевых параметров"
        };

        public ObservableCollection<string> TaskOptions { get; } = new()
        {
            "Замер Рл, Рб, Рз контрольным манометром",
            "Проверка герметичности ОК на ФА",
            "Опрессовка на закрытую задвижку",
            "Проверка герметичности НКТ с остановкой ЭЦН",
            "Определение соответствия Q-H характеристик",
            "Замер Нд",
            "Отбор контрольных проб",
            "Контроль отработки по программе (ВПП, наличие подачи в цикле)",
            "Другое (ручной ввод)"
        };

        /// <summary>
        /// LoadInfo runs before the commands are built, so Approved and Tm are populated before
        /// either command can fire. Each async lambda handed to DelegateCommand becomes async void,
        /// so the try/catch inside SaveOM and SubmitMode is what keeps failures from escaping.
        /// </summary>
        public OperationEventViewModel(string uwi, WellInfoDto well, int alarmId)
        {
            this.uwi = uwi;
            this.alarmId = alarmId;
            LoadInfo(well);

            SubmitModeCommand = new DelegateCommand(async () =>
            {
                await SubmitMode();
            }
            );

            SaveCommand = new DelegateCommand(async () =>
            {
                await SaveOM();
            }
            );
        }

        /// <summary>
        /// Builds the same two commands plus a CancelCommand with an empty body, but calls no
        /// LoadInfo, so the ModeRows stay empty and uwi and alarmId keep their default values.
        /// </summary>
        public OperationEventViewModel()
        {
            SubmitModeCommand = new DelegateCommand(async () =>
            {
                await SubmitMode();
            }
            );

            SaveCommand = new DelegateCommand(async () =>
            {
                await SaveOM();
            }
            );

            CancelCommand = new DelegateCommand(() =>
            {

            }
            );
        }

        public DelegateCommand CancelCommand { get; }
        /// <summary>
        /// Raised only after createOperationalMeasure returns without GraphQL errors; SubmitMode
        /// never raises it.
        /// </summary>
        public event Action Saved;

        private async Task SaveOM()
        {
            // The request is skipped only when all four text fields and PlannedDate are null. If
            // any one of them is set, the save goes ahead and the missing text fields are sent as
            // empty strings.
            if (ReasonAnomaly == null && LossType == null && ReturnActions == null && Task == null)
            {
                if (PlannedDate == null)
                {
                    return;
                }
            }

            try
            {
                // string.Join renders null entries as empty, so with only ReasonAnomaly set to "A"
                // the description is "A; ; ; ".
                string description = string.Join("; ", ReasonAnomaly, LossType, ReturnActions, Task);
                // A new client is created on every call; nothing is kept between saves.
                var graphQL = GraphQLClientFactory.Create();
                // The mutation declares the four text arguments and planDate as non-null, so the
                // variables below substitute empty strings and today's date for missing values.
                // The six mode and current figures are nullable Floats and go out as null when
                // unset.
                var request = new GraphQLRequest
                {
                    Query = @"
                        mutation CreateOperationalMeasure(
                                $uwi: String!, 
                                $alarmId: Int!,

                                $description: String!,
                                $reasonAnomaly: String!,
                                $lossType: String!,
                                $returnAction: String!,
                                $task: String!,

                                $assignedTo: String!,
                                $createdBy: String!,
                                $planDate: DateTime!,

                                $modeQn: Float,
                                $modeQzh: Float,
                                $modeWatercut: Float,
                                $curQn: Float,
                                $curQzh: Float,
                                $curWatercut: Float,

                                $includeInShortfall: Boolean!, 
                                $syncToOracle: Boolean!) {
                            createOperationalMeasure(
                                uwi: $uwi,
                                alarmId: $alarmId,
                                description: $description,
                                reasonAnomaly: $reasonAnomaly,
                                lossType: $lossType,
                                returnAction: $returnAction,
                                task: $task,
                                assignedTo: $assignedTo,
                                createdBy: $createdBy,
                                planDate: $planDate,
                                modeQn: $modeQn,
                                modeQzh: $modeQzh,
                                modeWatercut: $modeWatercut,
                                curQn: $curQn,
                                curQzh: $curQzh,
                                curWatercut: $curWatercut,
                                includeInShortfall: $includeInShortfall,
                                syncToOracle: $syncToOracle) {
                            success
                          }
                        }",
                    Variables = new
                    {
                        uwi = uwi,
                        alarmId = alarmId,
                        description = description,
                        reasonAnomaly = ReasonAnomaly ?? "",
                        lossType = LossType ?? "",
                        returnAction = ReturnActions ?? "",
                        task = Task ?? "",
                        assignedTo = "",
                        createdBy = "",
                        planDate = PlannedDate ?? DateTime.Today,
                        modeQn = Approved.Qn,
                        modeQzh = Approved.Qzh,
                        modeWatercut = Approved.Percent,
                        curQn = Tm.Qn,
                        curQzh = Tm.Qzh,
                        curWatercut = Tm.Percent,
                        includeInShortfall = IncludeInShortfall,
                        // The "load to Шахматка" box of the form decides whether the measure is
                        // synced to Oracle.
                        syncToOracle = LoadToShax
                    }
                };

                // SaveOMResponse has no members, so only the Errors part of the reply is
                // inspected, and any reply without errors counts as success.
                GraphQLResponse<SaveOMResponse> response = await graphQL.SendQueryAsync<SaveOMResponse>(request);

                if (response.Errors != null && response.Errors.Any())
                {
                    // Returning here skips Saved, so subscribers are not notified and the form
                    // state stays as entered.
                    MessageBox.Show(
                        GraphQLErrors.Describe(response.Errors),
                        "Ошибка GraphQL (Создание ОМ)");

                    return;
                }

                Saved?.Invoke();
            }
            catch (Exception ex)
            {
                // Any exception, such as a transport failure in SendQueryAsync, is shown in full
                // with its stack trace and then swallowed.
                MessageBox.Show(
                    ex.ToString(),
                    "Произошла ошибка во время создания ОМ");
            }
        }

        /// <summary>
        /// Sends Tm as the old mode and NewMode as the new one; Approved takes no part in this
        /// request.
        /// </summary>
        private async Task SubmitMode()
        {
            // Only Percent, Qn and Qzh decide whether a new mode exists; a NewMode with just Hd or
            // Pz set is not sent.
            var applyNewMode = NewMode.Percent != null || NewMode.Qn != null || NewMode.Qzh != null;
            if (!applyNewMode)
            {
                return;
            }

            try
            {
                var graphQL = GraphQLClientFactory.Create();
                var request = new GraphQLRequest
                {
                    Query = @"
                        mutation SendWellModeToApproval($uwi: String!, $oldQn: Float, $oldQzh: Float, $oldPercent: Float, $oldHd: Float, $oldPz: Float, $newQn: Float, $newQzh: Float, $newPercent: Float, $newHd: Float, $newPz: Float) {
                            sendWellModeToApproval(uwi: $uwi, oldQn: $oldQn, oldQzh: $oldQzh, oldPercent: $oldPercent, oldHd: $oldHd, oldPz: $oldPz, newQn: $newQn, newQzh: $newQzh, newPercent: $newPercent, newHd: $newHd, newPz: $newPz) {
                            success
                          }
                        }",
                     Variables = new
                     {
                         uwi = uwi,
                         oldQn = Tm.Qn,
                         oldQzh = Tm.Qzh,
                         oldPercent = Tm.Percent,
                         oldHd = Tm.Hd,
                         oldPz = Tm.Pz,
                         newQn = NewMode.Qn,
                         newQzh = NewMode.Qzh,
                         newPercent = NewMode.Percent,
                         newHd = NewMode.Hd,
                         newPz = NewMode.Pz
                     }
                };

                // Reuses the empty QuittierenResponse type, since only the errors of the reply are
                // checked.
                GraphQLResponse<QuittierenResponse> response = await graphQL.SendQueryAsync<QuittierenResponse>(request);

                if (response.Errors != null && response.Errors.Any())
                {
                    // Neither this path nor the success path raises an event; the user sees a
                    // message only on failure.
                    MessageBox.Show(
                        GraphQLErrors.Describe(response.Errors),
                        "Ошибка GraphQL (Обновление режима скважины)");

                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    ex.ToString(),
                    "Произошла ошибка во время обновления режима скважины");
            }
        }

        /// <summary>
        /// Reads well without a null check, so the three-argument constructor needs a non-null
        /// WellInfoDto. Both Date fields get the current UTC time formatted with the current
        /// culture, not a timestamp taken from the well data.
        /// </summary>
        private void LoadInfo(WellInfoDto well)
        {
            Approved.Date = DateTime.UtcNow.ToString();
            // Approved gets no Hd or Pz here, so those stay null.
            Approved.Qn = well.QnApproved;
            Approved.Qzh = well.QzhApproved;
            Approved.Percent = well.WatercutApproved;

            Tm.Date = DateTime.UtcNow.ToString();
            Tm.Qn = well.Qn;
            Tm.Qzh = well.QzhFact;
            Tm.Percent = well.WatercutFact;
            Tm.Hd = well.Hd;
            Tm.Pz = well.Pz;
        }

        /// <summary>
        /// Empty deserialization target; the success field of the mutation is not mapped.
        /// </summary>
        public class SaveOMResponse
        {
        }
    }

    /// <summary>
    /// Bindable set of mode figures shown as one row of the form; every figure is nullable, so a
    /// value the user has not entered is sent as null.
    /// </summary>
    public class ModeRow : BindableBase
    {
        /// <summary>
        /// Display text only; neither mutation sends it.
        /// </summary>
        public string Date { get => GetProperty(() => Date); set => SetProperty(() => Date, value); }
        public double? Qzh { get => GetProperty(() => Qzh); set => SetProperty(() => Qzh, value); }
        public double? Qn { get => GetProperty(() => Qn); set => SetProperty(() => Qn, value); }
        public double? Percent { get => GetProperty(() => Percent); set => SetProperty(() => Percent, value); }

        public double? Hd { get => GetProperty(() => Hd); set => SetProperty(() => Hd, value); }
        public double? Pz { get => GetProperty(() => Pz); set => SetProperty(() => Pz, value); }
    }
}
