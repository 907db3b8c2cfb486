/*
 * Users window: loads users through UsersViewModel and remembers the row on which the grid context
 * menu was opened. The menu's role and name commands act on that row. Add opens UserEditForm in
 * add mode with a create callback.
 */
using analytic.WPF.ViewModels.Forms;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;

namespace analytic.WPF.Views.Forms
{
    public partial class UsersForm
    {
        private readonly UsersViewModel vm = new UsersViewModel();
        /// <summary>
        /// This is set when the menu opens, so clicks act on the row under the cursor at that
        /// moment.
        /// </summary>
        private UserRow menuRow;

        public UsersForm()
        {
            InitializeComponent();
            DataContext = vm;
            Loaded += async (s, e) => await vm.LoadAsync();
        }

        private void View_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            // It becomes null when the menu is opened outside a data cell, and the handlers then
            // do nothing.
            menuRow = (e.MenuInfo as GridCellMenuInfo)?.Row?.Row as UserRow;
        }

        private async void Role_ItemClick(object sender, ItemClickEventArgs e)
        {
            var row = menuRow;
            var role = e.Item.Tag as string;
            // It also stops when the user already has the chosen role.
            if (row == null || role == null || role == row.Role)
                return;

            // The prompt falls back to the login when the full name is empty.
            var name = string.IsNullOrEmpty(row.FullName) ? row.Login : row.FullName;
            var answer = MessageBox.Show(
                $"Изменить роль пользователя {name} на \"{UserRow.RoleNames[role]}\"?\n\n" +
                "Роль применится после повторного входа пользователя в программу.",
                "Изменение роли",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);
            if (answer != MessageBoxResult.Yes)
                return;

            await vm.SetRoleAsync(row, role);
        }

        private void FullName_ItemClick(object sender, ItemClickEventArgs e)
        {
            var row = menuRow;
            if (row == null)
                return;

            // The callback captures this row, so the name is saved for that user even if menuRow
            // changes meanwhile.
            var form = new UserEditForm(row, f => vm.SetFullNameAsync(row, f.FullName)) { Owner = this };
            form.ShowDialog();
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            var form = new UserEditForm(null, f => vm.CreateAsync(f.Login, f.FullName, f.Role)) { Owner = this };
            form.ShowDialog();
        }
    }
}
