using System.Collections.Generic;

namespace analytic.WPF.ViewModels.Shared
{
    /// <summary>
    /// Элемент бокового меню подменю
    /// </summary>
    public class SubMenuItemModel : ContentItemModel, IHamburgerMenuItemViewModel
    {
        /// <summary>
        /// Признак того, что нужно брать IsSelected локально или в родительском HamburgerItemModel
        /// false - в родительском
        /// true - локально
        /// </summary>
        public bool IsStandaloneSelection
        {
            get => GetProperty(() => IsStandaloneSelection);
            set => SetProperty(() => IsStandaloneSelection, value);
        }

        /// <summary>
        /// A plain List, so items added after binding raise no collection change notification. It
        /// is created in the constructor and so is never null.
        /// </summary>
        public List<SubMenuNavigationItemModel> Items { get; private set; }

        public SubMenuItemModel(object content) : base(content)
        {
            Items = new List<SubMenuNavigationItemModel>();
        }
    }
}
