namespace analytic.WPF.ViewModels.Shared
{
    /// <summary>
    /// Элемент-разделитель
    /// </summary>
    public class SeparatorItem : ItemModelBase, IHamburgerMenuItemViewModel
    {
    }
}
