/*
 * Admin sign-in dialog that sends the login and password to AuthService. It closes with
 * DialogResult true only after a successful login and, when required, a completed password change.
 */
using analytic.WPF.Services;
using System.Windows;
using System.Windows.Controls;

namespace analytic.WPF.Views.Forms
{
    public partial class AdminLoginForm : Window
    {
        public AdminLoginForm()
        {
            InitializeComponent();
            Loaded += (s, e) => _password.Focus();
        }

        private async void Login_Click(object sender, RoutedEventArgs e)
        {
            // The OK button stays disabled while the request is pending, so a second click cannot
            // start another login.
            _ok.IsEnabled = false;
            _error.Text = "";

            var r = await AuthService.LoginAdminAsync(_login.Text.Trim(), _password.Password);
            _ok.IsEnabled = true;

            if (r.Status == LoginStatus.InvalidCredentials)
            {
                _error.Text = "Неверный логин или пароль.";
                return;
            }
            // Any status other than Ok or InvalidCredentials shows the error text returned with
            // the result.
            if (r.Status != LoginStatus.Ok)
            {
                _error.Text = "Не удалось войти. " + r.Error;
                return;
            }

            if (r.MustChangePassword)
            {
                var change = new ChangePasswordForm { Owner = this };
                if (change.ShowDialog() != true)
                    return;   // пароль не сменён — окно входа остаётся открытым
            }

            DialogResult = true;
        }
    }
}
