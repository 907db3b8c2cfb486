using DevExpress.Mvvm;

namespace analytic.WPF.ViewModels.Shared
{
    /// <summary>
    /// Базовый класс для всех элементов меню
    /// </summary>
    public abstract class ItemModelBase : BindableBase
    {
        /// <summary>
        /// Признак альтернативного расположения в меню
        /// </summary>
        public bool IsAlternatePlacementItem
        {
            // Values live in the BindableBase property store, and setting an equal value raises no
            // PropertyChanged.
            get { return GetProperty(() => IsAlternatePlacementItem); }
            set { SetProperty(() => IsAlternatePlacementItem, value); }
        }

        /// <summary>
        /// Флаг, указывающий, нужно ли закрывать меню после клика по элементу. Применим только к элементам основного меню.
        /// </summary>
        public bool CloseMenuOnClick
        {
            get => GetProperty(() => CloseMenuOnClick);
            set => SetProperty(() => CloseMenuOnClick, value);
        }

        /// <summary>
        /// Protected because the class is abstract, so only derived menu item types are created.
        /// </summary>
        protected ItemModelBase() {}
    }

    /// <summary>
    /// Базовый класс для элементов, поддерживающих глифы
    /// </summary>
    public abstract class GlyphItemModel : ItemModelBase
    {
        /// <summary>
        /// Глиф элемента
        /// </summary>
        public string Glyph
        {
            get => GetProperty(() => Glyph);
            set => SetProperty(() => Glyph, value);
        }

        protected GlyphItemModel() {}
    }
}
