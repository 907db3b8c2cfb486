/*
 * Dialog for setting a new password: it checks the length and that both entries match, then calls
 * AuthService and closes with a true result only when the call returns null.
 */
using analytic.WPF.Services;
using System.Windows;
using System.Windows.Controls;

namespace analytic.WPF.Views.Forms
{
    public partial class ChangePasswordForm
    {
        public ChangePasswordForm()
        {
            InitializeComponent();
            Loaded += (s, e) => _new.Focus();
        }

        private async void Change_Click(object sender, RoutedEventArgs e)
        {
            _error.Text = "";
            if (_new.Password.Length < 12)
            {
                _error.Text = "Пароль должен быть не короче 12 символов.";
                return;
            }
            if (_new.Password != _repeat.Password)
            {
                _error.Text = "Пароли не совпадают.";
                return;
            }

            // The button is disabled while the request runs, so it can't be sent twice.
            _ok.IsEnabled = false;
            var result = await AuthService.ChangePasswordAsync(_new.Password);
            _ok.IsEnabled = true;

            // A non-null result is shown as the error text and keeps the dialog open.
            if (result != null)
            {
                _error.Text = result;
                return;
            }

            DialogResult = true;
        }
    }
}
