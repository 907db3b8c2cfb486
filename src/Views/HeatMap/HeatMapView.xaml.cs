/*
 * Displays the heat map bound to the single shared HeatMapViewModel. Each time it loads, it
 * announces that view model with a HeatMapReady message and starts loading if the data is not
 * there yet. A selected well tile is forwarded over the Messenger.
 */
using analytic.WPF.Entites;
using analytic.WPF.ViewModels.HeatMap;
using DevExpress.Mvvm;
using DevExpress.Xpf.TreeMap;
using System.Windows;
using System.Windows.Controls;

namespace analytic.WPF.Views.HeatMap
{
    public partial class HeatMapView : UserControl
    {
        public HeatMapView()
        {
            InitializeComponent();

            // Общая VM карты. После загрузки сообщаем о готовности через Messenger
            // и при необходимости загружаем данные.
            DataContext = HeatMapViewModel.Shared;
            Loaded += (s, e) =>
            {
                if (DataContext is HeatMapViewModel vm)
                {
                    Messenger.Default.Send(new HeatMapReady(vm));
                    // Данные ещё не загружены — загружаем
                    if (!vm.IsLoaded)
                        vm.LoadCommand.Execute(null);
                }
            };
        }

        private void OnWellSelected(object sender, TreeMapSelectionChangedEventArgs e)
        {
            // Only the first selected item is sent, and only if it is a WellTile. An empty
            // selection sends nothing.
            if (e.Selection.Count > 0 && e.Selection[0] is WellTile w)
                Messenger.Default.Send(w);
        }
    }
}
