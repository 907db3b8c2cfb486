/*
 * Dialog for an operation event of one well and alarm; when the view model raises Saved, the
 * window closes with a true result.
 */
using analytic.WPF.ViewModels.Forms;
using analytic.WPF.Views.WellCard;
using System.Windows;

namespace analytic.WPF.Views.Forms
{
    public partial class OperationEventForm
    {
        public OperationEventForm(string uwi, WellInfoDto well, int alarmId)
        {
            InitializeComponent();
            var vm = new OperationEventViewModel(uwi, well, alarmId);
            vm.Saved += () =>
            {
                DialogResult = true;
                Close();
            };
            DataContext = vm;
        }
    }
}
