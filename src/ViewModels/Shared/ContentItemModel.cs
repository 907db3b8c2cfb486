namespace analytic.WPF.ViewModels.Shared
{
    /// <summary>
    /// Элемент меню с содержимым
    /// </summary>
    public class ContentItemModel : GlyphItemModel
    {
        public object Content
        {
            get => GetProperty(() => Content);
            set => SetProperty(() => Content, value);
        }

        public ContentItemModel(object content)
        {
            Content = content;
        }
    }

    /// <summary>
    /// Элемент меню, который можно выбрать
    /// </summary>
    public class SelectableItemModel : ContentItemModel
    {
        public SelectableItemModel(object content) : base(content) {}
    }

    /// <summary>
    /// Элемент подменю, по клику на который происходит навигация
    /// </summary>
    public class SubMenuNavigationItemModel : NavigationItemModel
    {
        public SubMenuNavigationItemModel(object content) : base(content) {}
    }
}
