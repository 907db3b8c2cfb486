/*
 * The dialog is in add mode when row is null. Find looks up the display name for the typed login
 * in the domain, off the UI thread. Save checks the login and hands the form to the caller's
 * callback, and the dialog closes only when that callback returns true.
 */
using analytic.WPF.Services;
using analytic.WPF.ViewModels.Forms;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace analytic.WPF.Views.Forms
{
    //  Форма пользователя: при добавлении — логин, ФИО из домена и роль;
    //  при изменении — только ФИО. Сохранение выполняет переданный коллбэк.
    public partial class UserEditForm
    {
        /// <summary>
        /// The callback receives this form to read its values; false leaves the dialog open for
        /// another try.
        /// </summary>
        private readonly Func<UserEditForm, Task<bool>> save;

        public string Login => _login.Text.Trim();
        public string FullName => _fullName.Text.Trim();
        /// <summary>
        /// The role key is the Tag of the selected combo item, not its display text.
        /// </summary>
        public string Role => (string)((ComboBoxItem)_role.SelectedItem).Tag;

        public UserEditForm(UserRow row, Func<UserEditForm, Task<bool>> save)
        {
            InitializeComponent();
            this.save = save;

            if (row != null)
            {
                Title = "Изменение ФИО";
                _login.Text = row.Login;
                _login.IsReadOnly = true;
                _fullName.Text = row.FullName;

                _roleLabel.Visibility = Visibility.Collapsed;
                _role.Visibility = Visibility.Collapsed;
            }

            // New users start at the login field, and edited ones at the name, since their login
            // is read-only.
            Loaded += (s, e) => (row == null ? _login : _fullName).Focus();
        }

        private async void Find_Click(object sender, RoutedEventArgs e)
        {
            _error.Text = "";
            _find.IsEnabled = false;
            try
            {
                // Login reads a text box, so it is read here on the UI thread before Task.Run.
                var login = Login;
                var name = await Task.Run(() => DomainLookup.FindDisplayName(login));
                // A null or empty name means the account was not found, while lookup exceptions
                // are shown as their message.
                if (string.IsNullOrEmpty(name))
                    _error.Text = "Учетная запись не найдена в домене.";
                else
                    _fullName.Text = name;
            }
            catch (Exception ex)
            {
                _error.Text = ex.Message;
            }
            finally
            {
                _find.IsEnabled = true;
            }
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            _error.Text = "";
            // Login is trimmed, so a login made only of spaces is rejected here.
            if (Login.Length == 0)
            {
                _error.Text = "Укажите учетную запись.";
                return;
            }

            _ok.IsEnabled = false;
            var ok = await save(this);
            _ok.IsEnabled = true;
            if (ok)
                DialogResult = true;
        }
    }
}
