using analytic.WPF.Services;
using System;
using System.Configuration;
using System.Threading.Tasks;
using System.Windows;

namespace analytic.WPF
{
    public partial class App : Application
    {
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Пока идёт вход, главного окна ещё нет — приложение не должно
            // завершиться лишь потому, что закрылось окно авторизации.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            // Updates are checked before login, so an accepted update restarts the process without
            // asking for credentials first.
            await CheckForUpdatesAsync();

            if (!await AuthService.RunStartupLoginAsync())
            {
                // Needed because ShutdownMode is still OnExplicitShutdown here; without this call
                // the process would stay alive with no windows.
                Shutdown();
                return;
            }

            var main = new MainWindow();
            MainWindow = main;
            // Switched only after MainWindow is assigned, so from now on closing the main window
            // ends the application.
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            main.Show();
        }

        /// <summary>
        /// Проверка обновлений (Velopack).
        /// Пустая настройка UpdateUrl — обновления выключены. При ошибке проверки
        /// показывается предупреждение, и приложение запускается как обычно.
        /// </summary>
        private static async Task CheckForUpdatesAsync()
        {
            var updateUrl = ConfigurationManager.AppSettings["UpdateUrl"];
            if (string.IsNullOrWhiteSpace(updateUrl))
                return;

            try
            {
                // AllowVersionDowngrade lets the update feed move clients back to an older
                // release.
                var manager = new Velopack.UpdateManager(updateUrl,
                    new Velopack.UpdateOptions { AllowVersionDowngrade = true });

                // Запуск не из-под Velopack (разработка из IDE и т.п.) — молча к работе.
                if (!manager.IsInstalled)
                    return;

                var update = await manager.CheckForUpdatesAsync();
                if (update == null)
                    return;

                var answer = MessageBox.Show(
                    $"Доступна версия {update.TargetFullRelease.Version}. Закрыть приложение и обновить его?",
                    "Обновление Аналитика", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (answer != MessageBoxResult.Yes)
                    return;

                await manager.DownloadUpdatesAsync(update);
                manager.ApplyUpdatesAndRestart(update);   // процесс завершится здесь
            }
            catch (Exception ex)
            {
                // Any failure, including a failed download, ends in a normal start.
                MessageBox.Show("Не удалось проверить обновления: " + ex.Message,
                    "Обновление Аналитика", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
