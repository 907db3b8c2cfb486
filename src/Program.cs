using System;

namespace analytic.WPF
{
    // Свой Main: до запуска WPF нужно отдать управление Velopack, чтобы его
    // обработчики установки, обновления и удаления отрабатывали на старте.
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Runs before any WPF object exists, because Velopack hooks may end the process here.
            Velopack.VelopackApp.Build().Run();
            new App().Run();
        }
    }
}
