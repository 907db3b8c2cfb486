using System;

namespace analytic.WPF.ViewModels.Shared
{
    /// <summary>
    /// Элемент, по клику на который происходит навигация на указанную страницу
    /// </summary>
    public class NavigationItemModel :  SelectableItemModel, IHamburgerMenuItemViewModel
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
            // Holds the page's Type, not a string name. The region is named separately by
            // NavigationTargetName.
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
        
        /// <summary>
        /// Содержимое по правой части элемента меню.
        /// Возможно только как часть основного меню
        /// </summary>
        public object RightContent
        {
            get => GetProperty(() => RightContent);
            set => SetProperty(() => RightContent, value);
        }

        /// <summary>
        /// Content goes unchanged to the SelectableItemModel constructor. The navigation properties
        /// start null and are set afterwards.
        /// </summary>
        public NavigationItemModel(object content) : base(content){}
    }
}
