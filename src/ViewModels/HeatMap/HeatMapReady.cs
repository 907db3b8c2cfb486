/*
 * Message carrying the view model, sent once a heat map load has finished.
 */
using DevExpress.Mvvm;

namespace analytic.WPF.ViewModels.HeatMap
{
    public class HeatMapReady
    {
        public HeatMapReady(HeatMapViewModel vm)
        {
            Vm = vm;
        }

        public HeatMapViewModel Vm { get; }
    }
}
