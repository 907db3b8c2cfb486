/*
 * Wraps a WellCardViewModel that is set once by the constructor and exposed read-only.
 */
namespace analytic.WPF.ViewModels.WellCard
{
    public class WellCardReady
    {
        public WellCardReady(WellCardViewModel vm) => Vm = vm;
        public WellCardViewModel Vm { get; }
    }
}
