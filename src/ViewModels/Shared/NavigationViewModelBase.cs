using DevExpress.Mvvm;

namespace analytic.WPF.ViewModels.Shared
{
    /// <summary>
    /// Base of view models that navigate: the view registers its navigation service with it, and
    /// GetService finds it there.
    /// </summary>
    public abstract class NavigationViewModelBase : ViewModelBase
    {
    }
}
