// Stand-in for DevExpress (not served here): BarButtonItem of DevExpress.Xpf.Bars, as a menu entry.
using System.Windows;

namespace DevExpress.Xpf.Bars
{
    public class BarButtonItem : FrameworkContentElement
    {
        public object Content { get; set; }

        public event ItemClickEventHandler ItemClick;

        internal void PerformClick() => ItemClick?.Invoke(this, new ItemClickEventArgs(this));
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : RoutedEventArgs
    {
        public ItemClickEventArgs(BarButtonItem item) => Item = item;

        public BarButtonItem Item { get; }
    }
}
