namespace analytic.WPF.ViewModels.Shared
{
    /// <summary>
    /// Элемент основного меню
    /// </summary>
    public interface IHamburgerMenuItemViewModel
    {
    }

    /// <summary>
    /// Элемент нижней панели меню
    /// </summary>
    public interface IHamburgerMenuBottomBarItemViewModel
    {
    }
}
