using System;

namespace analytic.WPF.ViewModels.Shared
{
    /// <summary>
    /// Элемент панели навигации перехода на конкретную вью
    /// </summary>
    public class BottomBarNavigationItemModel : GlyphItemModel, IHamburgerMenuBottomBarItemViewModel
    {
        /// <summary>
        /// Имя области навигации
        /// </summary>
        public string NavigationTargetName
        {
            get { return GetProperty(() => NavigationTargetName); }
            set { SetProperty(() => NavigationTargetName, value); }
        }

        /// <summary>
        /// Имя страницы
        /// </summary>
        public Type NavigationTarget
        {
            // Holds the page's Type, not its name. All properties start null, since only the
            // default constructor exists.
            get { return GetProperty(() => NavigationTarget); }
            set { SetProperty(() => NavigationTarget, value); }
        }

        /// <summary>
        /// Параметр перехода из области MainArea в область NavigationArea
        /// </summary>
        public object NavigationParameter
        {
            get { return GetProperty(() => NavigationParameter); }
            set { SetProperty(() => NavigationParameter, value); }
        }
    }
}
