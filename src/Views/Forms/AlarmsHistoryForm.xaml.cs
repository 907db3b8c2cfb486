/*
 * Window for the alarm history of the given uwi, with all its behavior in the view model.
 */
using analytic.WPF.ViewModels.Forms;
using System.Windows;

namespace analytic.WPF.Views.Forms
{
    public partial class AlarmsHistoryForm
    {
        public AlarmsHistoryForm(string uwi)
        {
            InitializeComponent();
            DataContext = new AlarmHistoryFormViewModel(uwi);
        }
    }
}
