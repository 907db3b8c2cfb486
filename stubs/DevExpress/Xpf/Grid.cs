// Stand-in for DevExpress (not served here): GridControl, TableView and GridColumn of DevExpress.Xpf.Grid
// on top of the stock DataGrid. The layout file keeps column order and widths; the xlsx export
// hands on to ClosedXML.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using ClosedXML.Excel;
using DevExpress.Xpf.Bars;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Grid
{
    public class GridControl : DataGrid
    {
        private TableView view;

        public GridControl()
        {
            AutoGenerateColumns = false;
            CanUserAddRows = false;
            CanUserDeleteRows = false;
            // The edited value reaches the row when the row commits, so the change is reported after it.
            CellEditEnding += (s, e) =>
            {
                if (e.EditAction != DataGridEditAction.Commit)
                    return;
                Dispatcher.BeginInvoke(() =>
                {
                    CommitEdit(DataGridEditingUnit.Row, true);
                    View?.RaiseCellValueChanged(new CellValueChangedEventArgs(e.Row.Item, e.Row.GetIndex(), (GridColumn)e.Column));
                });
            };
            PreviewMouseRightButtonUp += ShowRowMenu;
        }

        public TableView View
        {
            get => view;
            set { view = value; view.Grid = this; IsReadOnly = !view.AllowEditing; }
        }

        /// <summary>
        /// The row handle is ignored and every item is refreshed, whereas DevExpress refreshes only
        /// the given row.
        /// </summary>
        public void RefreshRow(int rowHandle) => Items.Refresh();

        /// <summary>
        /// Only each column's field name, display index and actual width are written; a DevExpress
        /// layout also holds sorting, grouping, filters and more.
        /// </summary>
        public void SaveLayoutToXml(string path)
        {
            new XElement("Layout", Columns.OfType<GridColumn>().Select(c => new XElement("Column",
                new XAttribute("FieldName", c.FieldName),
                new XAttribute("Index", c.DisplayIndex),
                new XAttribute("Width", c.ActualWidth)))).Save(path);
        }

        public void RestoreLayoutFromXml(string path)
        {
            foreach (var saved in XElement.Load(path).Elements("Column").OrderBy(c => (int)c.Attribute("Index")))
            {
                var column = Columns.OfType<GridColumn>().FirstOrDefault(c => c.FieldName == (string)saved.Attribute("FieldName"));
                if (column == null)
                    continue;
                column.DisplayIndex = (int)saved.Attribute("Index");
                column.Width = (double)saved.Attribute("Width");
            }
        }

        /// <summary>Right click on a row: ShowGridMenu names the row, then the row menu opens.</summary>
        private void ShowRowMenu(object sender, MouseButtonEventArgs e)
        {
            var row = ContainerFromElement(this, (DependencyObject)e.OriginalSource) as DataGridRow;
            // ShowGridMenu fires only for a row and only when RowCellMenuCustomizations has items;
            // DevExpress also raises it for other grid menus, such as the column header menu.
            if (row == null || View == null || View.RowCellMenuCustomizations.Count == 0)
                return;

            View.RaiseShowGridMenu(new GridMenuEventArgs(new GridCellMenuInfo(new RowData(row.Item))));
            var menu = new ContextMenu();
            foreach (var item in View.RowCellMenuCustomizations)
            {
                var menuItem = new MenuItem { Header = item.Content };
                menuItem.Click += (s, a) => item.PerformClick();
                menu.Items.Add(menuItem);
            }
            menu.IsOpen = true;
            e.Handled = true;
        }
    }

    public class TableView
    {
        internal GridControl Grid { get; set; }

        /// <summary>The stand-in has no group panel; the flag is only kept.</summary>
        public bool ShowGroupPanel { get; set; }

        public bool AllowEditing { get; set; } = true;

        public Collection<BarButtonItem> RowCellMenuCustomizations { get; } = new Collection<BarButtonItem>();

        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event GridMenuEventHandler ShowGridMenu;

        internal void RaiseCellValueChanged(CellValueChangedEventArgs e) => CellValueChanged?.Invoke(this, e);

        internal void RaiseCellValueChanging(CellValueChangedEventArgs e) => CellValueChanging?.Invoke(this, e);

        internal void RaiseShowGridMenu(GridMenuEventArgs e) => ShowGridMenu?.Invoke(this, e);

        /// <summary>Commits the open editor, as leaving the cell would.</summary>
        public void PostEditor() => Grid.CommitEdit(DataGridEditingUnit.Cell, true);

        /// <summary>The visible columns in their order, a header row and a row a record.</summary>
        public void ExportToXlsx(string filePath, XlsxExportOptionsEx options)
        {
            // The options are ignored, so DataAware and WYSIWYG give the same sheet of raw
            // property values, whereas DevExpress shapes the file by ExportType.
            var columns = Grid.Columns.OfType<GridColumn>()
                .Where(c => c.Visibility == Visibility.Visible)
                .OrderBy(c => c.DisplayIndex).ToList();
            using (var book = new XLWorkbook())
            {
                var sheet = book.AddWorksheet("Лист1");
                for (int c = 0; c < columns.Count; c++)
                {
                    sheet.Cell(1, c + 1).Value = columns[c].Header?.ToString();
                    int r = 2;
                    foreach (var item in Grid.Items)
                        sheet.Cell(r++, c + 1).Value = XLCellValue.FromObject(GridColumn.ValueOf(item, columns[c].FieldName));
                }
                book.SaveAs(filePath);
            }
        }
    }

    /// <summary>A column of one field: a check box for a bool field, else text.</summary>
    public class GridColumn : DataGridBoundColumn
    {
        private string fieldName;

        public string FieldName
        {
            get => fieldName;
            set { fieldName = value; Binding = new Binding(value); }
        }

        public bool ReadOnly
        {
            get => IsReadOnly;
            set => IsReadOnly = value;
        }

        internal static object ValueOf(object item, string field) => item?.GetType().GetProperty(field)?.GetValue(item);

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem) =>
            Generate(dataItem, editing: false);

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem) =>
            Generate(dataItem, editing: true);

        private FrameworkElement Generate(object dataItem, bool editing)
        {
            var changing = new CellValueChangedEventArgs(dataItem, DataGridOwner.Items.IndexOf(dataItem), this);
            if (ValueOf(dataItem, FieldName) is bool)
            {
                var box = new CheckBox { IsHitTestVisible = editing, HorizontalAlignment = HorizontalAlignment.Center };
                BindingOperations.SetBinding(box, ToggleButton.IsCheckedProperty, Binding);
                box.Click += (s, e) => (DataGridOwner as GridControl)?.View?.RaiseCellValueChanging(changing);
                return box;
            }
            if (!editing)
            {
                var text = new TextBlock();
                BindingOperations.SetBinding(text, TextBlock.TextProperty, Binding);
                return text;
            }
            var edit = new TextBox();
            BindingOperations.SetBinding(edit, TextBox.TextProperty, Binding);
            edit.TextChanged += (s, e) => (DataGridOwner as GridControl)?.View?.RaiseCellValueChanging(changing);
            return edit;
        }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    /// <summary>
    /// Holds only the row, its index and the column; the DevExpress arguments also carry the new
    /// Value and the OldValue.
    /// </summary>
    public class CellValueChangedEventArgs : RoutedEventArgs
    {
        public CellValueChangedEventArgs(object row, int rowHandle, GridColumn column)
        {
            Row = row;
            RowHandle = rowHandle;
            Column = column;
        }

        public object Row { get; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
    }

    public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);

    public class GridMenuEventArgs : RoutedEventArgs
    {
        public GridMenuEventArgs(object menuInfo) => MenuInfo = menuInfo;

        public object MenuInfo { get; }
    }

    public class GridCellMenuInfo
    {
        public GridCellMenuInfo(RowData row) => Row = row;

        public RowData Row { get; }
    }

    public class RowData
    {
        public RowData(object row) => Row = row;

        public object Row { get; }
    }
}
