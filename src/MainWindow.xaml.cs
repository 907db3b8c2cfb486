using analytic.WPF.Entites;
using analytic.WPF.Services;
using analytic.WPF.ViewModels.Shared;
using analytic.WPF.Views.Forms;
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using System;
using System.Configuration;
using System.Linq;
using System.Media;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace analytic.WPF
{
    public partial class MainWindow : ThemedWindow
    {
        /// <summary>
        /// Forms are kept in fields so that a repeated click activates the open window. A closed
        /// window is no longer visible, so a new one is created.
        /// </summary>
        private AlarmsForm _alarmsForm;
        private readonly AlarmSignalRService _signalR = new AlarmSignalRService();

        // URL сервера и отделение из app.config (<appSettings>).
        private static readonly string ServerUrl =
            (ConfigurationManager.AppSettings["ServerUrl"] ?? string.Empty).TrimEnd('/');
        /// <summary>
        /// Sent to the alarm server on connect. Falls back to "ЦДНГ-3" when the setting is absent.
        /// </summary>
        private static readonly string Department =
            ConfigurationManager.AppSettings["Department"] ?? "ЦДНГ-3";

        private ApprovalForm approvalForm;
        private ShortfallsForm shortfallsForm;
        private LegendForm legendForm;

        public MainWindow()
        {
            InitializeComponent();

            // Кнопка Users — только для администратора.
            _usersBtn.Visibility = Session.IsAdmin ? Visibility.Visible : Visibility.Collapsed;

            // Подключаемся к присылке тревог после загрузки окна
            Loaded += async (sender, args) => await ConnectSignalRAsync();
        }

        /// <summary>
        /// Подключение к серверу тревог. Сервер может быть выключен или временно
        /// недоступен: тогда показываем это в строке состояния и повторяем
        /// попытки до успешного подключения — окно при этом не блокируется.
        /// </summary>
        private async Task ConnectSignalRAsync()
        {
            // Subscribed once, before the retry loop, so failed attempts never add duplicate
            // handlers.
            _signalR.AlarmReceived += OnAlarmReceived;

            // Retries every 20 seconds with no limit. The await keeps the UI thread free between
            // attempts.
            while (true)
            {
                try
                {
                    await _signalR.ConnectAsync(ServerUrl, Department);
                    // Clears the "no connection" status left by earlier failed attempts.
                    Messenger.Default.Send(StatusMessage.Idle);
                    break;
                }
                catch (Exception)
                {
                    Messenger.Default.Send(new StatusMessage("нет связи с сервером"));
                    await Task.Delay(TimeSpan.FromSeconds(20));
                }
            }
        }

        /// <summary>Открытие окна тревог.</summary>
        private void AlarmsButton_Click(object sender, RoutedEventArgs e)
        {
            if (_alarmsForm == null || !_alarmsForm.IsVisible)
            {
                // Shares the main window's MainViewModel, so both windows work on the same state.
                _alarmsForm = new AlarmsForm { Owner = this, DataContext = this.DataContext };
                _alarmsForm.Show();
            }
            else
            {
                _alarmsForm.Activate();
            }
        }

        /// <summary>Доставка тревоги в UI-поток: передаём по Messenger всем подписчикам.</summary>
        private void OnAlarmReceived(AlarmNotification alarm)
        {
            // BeginInvoke moves delivery to the UI thread without blocking the caller. Subscribers
            // and the sound run there, in arrival order.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Messenger.Default.Send(alarm);

                // Для красных тревог — системный звук.
                if (alarm.Severity == AlarmSeverity.RED)
                    SystemSounds.Exclamation.Play();
            }));
        }

        #region Поиск скважины (кнопка в правом верхнем углу)

        /// <summary>Открывается popup с полем ввода, фокус сразу в поле.</summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            _searchPopup.IsOpen = true;
            _wellSearchEdit.Focus();
        }

        /// <summary>Поиск по мере ввода — только среди уже загруженных на карту скважин.</summary>
        private void WellSearch_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            var vm = DataContext as MainViewModel;
            var text = (_wellSearchEdit.EditValue as string ?? string.Empty).Trim();

            // Text shorter than two characters clears the list instead of matching almost every
            // well.
            if (vm?.CurrentHeatMap == null || text.Length < 2)
            {
                _wellSearchResults.ItemsSource = null;
                return;
            }

            // Case-insensitive substring match on code, name or field. Results are sorted by
            // field, then name, and capped at 500 rows.
            _wellSearchResults.ItemsSource = vm.CurrentHeatMap.AllWells
                .Where(w => Matches(w.Uwi, text)
                         || Matches(w.Name, text)
                         || Matches(w.Field, text))
                .OrderBy(w => w.Field)
                .ThenBy(w => w.Name)
                .Take(500)
                .ToList();
        }

        /// <summary>
        /// A null field never matches. Ordinal comparison does not depend on the current culture.
        /// </summary>
        private static bool Matches(string value, string text) =>
            value != null && value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>Двойной клик по строке результата — сразу переходим к карточке.</summary>
        private void WellSearchResult_Click(object sender, MouseButtonEventArgs e)
        {
            OpenFound(_wellSearchResults.SelectedItem as WellTile);
        }

        /// <summary>Перейти по выделенной строке; без выделения — по первой найденной.</summary>
        private void FindWell_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the first result is used. An empty list leads to no action,
            // because OpenFound ignores null.
            OpenFound(_wellSearchResults.SelectedItem as WellTile
                      ?? _wellSearchResults.Items.OfType<WellTile>().FirstOrDefault());
        }

        /// <summary>Переход к карточке найденной скважины — по выбранной строке или по первой.</summary>
        private void OpenFound(WellTile well)
        {
            if (well == null)
                return;

            _searchPopup.IsOpen = false;
            (DataContext as MainViewModel)?.OpenWellByUwi(well.Uwi);
        }
        #endregion

        private void TasksButton_Click(object sender, RoutedEventArgs e)
        {
            // A new window on every click, so several task windows can be open at once.
            var form = new TasksForm { Owner = this };
            form.Show();   // немодально
        }

        private void ShortfallsButton_Click(object sender, RoutedEventArgs e)
        {
            // если окно Shortfalls закрыто — создаём новое
            if (shortfallsForm == null || !shortfallsForm.IsVisible)
            {
                shortfallsForm = new ShortfallsForm
                {
                    Owner = this
                };
                shortfallsForm.Show();
            }
            else
            {
                shortfallsForm.Activate();
            }
        }

        private void ApprovalButton_Click(object sender, RoutedEventArgs e)
        {
            // если окно Approval закрыто — создаём новое
            if (approvalForm == null || !approvalForm.IsVisible)
            {
                approvalForm = new ApprovalForm
                {
                    Owner = this
                };
                approvalForm.Show();
            }
            else
            {
                approvalForm.Activate();
            }
        }

        // по нажатию на кнопку открывается окно с описанием значения цвета
        private void BrushButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other forms, a second click closes the legend instead of activating it.
            if (legendForm == null || !legendForm.IsVisible)
            {                
                legendForm = new LegendForm
                {
                    Owner = this
                };
                legendForm.Show();
            }
            else
            {
                legendForm.Close();
                legendForm = null;
            }
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>Admin-кнопка: справочник пользователей (только в режиме администратора).</summary>
        private void UsersButton_Click(object sender, RoutedEventArgs e)
        {
            // Modal: the main window stays blocked until the users form is closed.
            new UsersForm { Owner = this }.ShowDialog();
        }
    }
}
