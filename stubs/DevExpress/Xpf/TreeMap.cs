// Stand-in for DevExpress (not served here): TreeMapControl of DevExpress.Xpf.TreeMap with a flat data
// adapter. The layout is plain: a box a group, a square a leaf whose area follows its value.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DevExpress.Xpf.TreeMap
{
    [ContentProperty(nameof(DataAdapter))]
    public class TreeMapControl : ContentControl
    {
        public static readonly DependencyProperty DataAdapterProperty = DependencyProperty.Register(
            nameof(DataAdapter), typeof(TreeMapFlatDataAdapter), typeof(TreeMapControl),
            new PropertyMetadata(null, (d, e) => ((TreeMapFlatDataAdapter)e.NewValue).Owner = (TreeMapControl)d));

        public static readonly DependencyProperty LeafContentTemplateProperty = DependencyProperty.Register(
            nameof(LeafContentTemplate), typeof(DataTemplate), typeof(TreeMapControl));

        public TreeMapFlatDataAdapter DataAdapter
        {
            get => (TreeMapFlatDataAdapter)GetValue(DataAdapterProperty);
            set => SetValue(DataAdapterProperty, value);
        }

        public DataTemplate LeafContentTemplate
        {
            get => (DataTemplate)GetValue(LeafContentTemplateProperty);
            set => SetValue(LeafContentTemplateProperty, value);
        }

        /// <summary>A click selects one leaf whatever the mode.</summary>
        public SelectionMode SelectionMode { get; set; }

        public event TreeMapSelectionChangedEventHandler SelectionChanged;

        internal void Rebuild()
        {
            var adapter = DataAdapter;
            var items = (adapter.DataSource as IEnumerable ?? new object[0]).Cast<object>();
            // Only the first group definition is used, so items are grouped on a single level;
            // DevExpress nests a level for each definition in Groups.
            var groupMember = adapter.Groups.FirstOrDefault()?.GroupDataMember;
            var groups = new StackPanel();
            foreach (var group in items.GroupBy(i => Member(i, groupMember)))
            {
                var leaves = new WrapPanel();
                foreach (var item in group)
                {
                    var side = 10 * Math.Sqrt(Convert.ToDouble(Member(item, adapter.ValueDataMember) ?? 0.0));
                    var leaf = new ContentPresenter
                    {
                        Content = item,
                        ContentTemplate = LeafContentTemplate,
                        Width = side,
                        Height = side,
                        Margin = new Thickness(1),
                        ToolTip = Member(item, adapter.LabelDataMember)
                    };
                    leaf.MouseLeftButtonUp += (s, e) =>
                        SelectionChanged?.Invoke(this, new TreeMapSelectionChangedEventArgs(new[] { item }));
                    leaves.Children.Add(leaf);
                }
                groups.Children.Add(new GroupBox { Header = group.Key, Content = leaves });
            }
            Content = new ScrollViewer { Content = groups };
        }

        private static object Member(object item, string name) =>
            name == null ? null : item.GetType().GetProperty(name)?.GetValue(item);
    }

    public class TreeMapFlatDataAdapter : Freezable
    {
        /// <summary>
        /// Only assigning a new DataSource rebuilds the map, so items added to or removed from the
        /// same collection are not shown until the next rebuild; DevExpress follows collection
        /// change notifications.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            nameof(DataSource), typeof(object), typeof(TreeMapFlatDataAdapter),
            new PropertyMetadata(null, (d, e) => ((TreeMapFlatDataAdapter)d).Owner?.Rebuild()));

        private TreeMapControl owner;

        internal TreeMapControl Owner
        {
            get => owner;
            set { owner = value; owner.Rebuild(); }
        }

        public object DataSource
        {
            get => GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public string LabelDataMember { get; set; }
        public string ValueDataMember { get; set; }
        public Collection<TreeMapGroupDefinition> Groups { get; } = new Collection<TreeMapGroupDefinition>();

        protected override Freezable CreateInstanceCore() => new TreeMapFlatDataAdapter();
    }

    public class TreeMapGroupDefinition
    {
        public string GroupDataMember { get; set; }
    }

    public delegate void TreeMapSelectionChangedEventHandler(object sender, TreeMapSelectionChangedEventArgs e);

    public class TreeMapSelectionChangedEventArgs : RoutedEventArgs
    {
        public TreeMapSelectionChangedEventArgs(IList selection) => Selection = selection;

        public IList Selection { get; }
    }
}
