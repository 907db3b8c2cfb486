namespace analytic.WPF.ViewModels.Shared
{
    /// <summary>
    /// Элемент панели навигации представляющий собой кнопку вкл/выкл
    /// </summary>
    public class BottomBarCheckableItemModel : GlyphItemModel, IHamburgerMenuBottomBarItemViewModel
    {
        /// <summary>
        /// Состояние кнопки (вкл/выкл)
        /// </summary>
        public bool IsChecked
        {
            // Starts false, and setting the same value again raises no change notification.
            get { return GetProperty(() => IsChecked); }
            set { SetProperty(() => IsChecked, value); }
        }
    }
}
