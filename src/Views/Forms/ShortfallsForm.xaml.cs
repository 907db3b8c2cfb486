/*
 * Editable shortfalls grid. On load it restores the user's saved column layout and then loads rows
 * through ShortfallsViewModel. Each edited cell saves its row back through the view model, and
 * closing the window writes the layout again. A button exports the grid to Excel as it looks on
 * screen.
 */
using analytic.WPF.ViewModels.Forms;
using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;

namespace analytic.WPF.Views.Forms
{
    public partial class ShortfallsForm
    {
        /// <summary>
        /// For example, it resolves to AppData\analytic\ShortfallsForm_GridSave.xml, because the
        /// file is named after the runtime type.
        /// </summary>
        private string LayoutPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "analytic",
            GetType().Name + "_GridSave.xml");

        public ShortfallsForm()
        {
            InitializeComponent();

            var vm = new ShortfallsViewModel();
            DataContext = vm;

            Loaded += async (s, e) =>
            {
                RestoreLayout();
                await vm.LoadAsync();
            };
            Closing += (s, e) => SaveLayout();
        }

        //  И раскладка сохраняется в AppData пользователя — у каждого своя.
        private void RestoreLayout()
        {
            if (!File.Exists(LayoutPath)) return;
            try
            {
                grid.RestoreLayoutFromXml(LayoutPath);
                //  Сохранённая раскладка возвращает группировку — прибиваем её
                ((TableView)grid.View).ShowGroupPanel = false;
            }
            catch (Exception)
            {
                // An unreadable layout file is deleted, so the next opening falls back to the
                // default layout instead of failing again.
                File.Delete(LayoutPath);
            }
        }

        private void SaveLayout()
        {
            // The analytic folder may not exist yet on the first save.
            Directory.CreateDirectory(Path.GetDirectoryName(LayoutPath));
            grid.SaveLayoutToXml(LayoutPath);
        }

        private async void View_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Every changed cell is saved at once, and the row is redrawn after the save
            // completes.
            await ((ShortfallsViewModel)DataContext).SaveRowAsync((ShortfallRow)e.Row);
            grid.RefreshRow(e.RowHandle);
        }

        private void View_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            // Posting the editor when the IsDone checkbox is toggled commits the value at once, so
            // CellValueChanged and the save fire immediately rather than when the cell loses
            // focus.
            if (e.Column.FieldName == "IsDone")
                ((TableView)sender).PostEditor();
        }

        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog
            {
                Filter = "Excel (*.xlsx)|*.xlsx",
                FileName = "Недоборы_" + DateTime.Today.ToString("dd.MM.yyyy") + ".xlsx"
            };
            if (dialog.ShowDialog(this) != true)
                return;

            // WYSIWYG export keeps the grid's on-screen look and formatting in the file.
            grid.View.ExportToXlsx(dialog.FileName, new DevExpress.XtraPrinting.XlsxExportOptionsEx
            {
                ExportType = DevExpress.Export.ExportType.WYSIWYG
            });
        }
    }
}
