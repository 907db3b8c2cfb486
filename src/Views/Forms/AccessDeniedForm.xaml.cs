/*
 * Shows a denial message supplied by the caller. The admin button sets DialogResult true, which
 * closes the dialog so ShowDialog returns true.
 */
using System.Windows;
using System.Windows.Controls;

namespace analytic.WPF.Views.Forms
{
    public partial class AccessDeniedForm : Window
    {
        public AccessDeniedForm(string message)
        {
            InitializeComponent();
            _message.Text = message;
        }

        private void Admin_Click(object sender, RoutedEventArgs e) => DialogResult = true;
    }
}
