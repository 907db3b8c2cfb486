/*
 * Dialog for acknowledging one alarm id; when the QuittierenViewModel raises Saved, the window
 * closes with a true result.
 */
using analytic.WPF.ViewModels.Forms;
using System.Windows;

namespace analytic.WPF.Views.Forms
{
    public partial class quittierenForm
    {
        public quittierenForm(int alarmId)
        {
            InitializeComponent();
            var vm = new QuittierenViewModel(alarmId);
            vm.Saved += () =>
            {
                DialogResult = true;
                Close();
            };
            DataContext = vm;
        }
    }
}
