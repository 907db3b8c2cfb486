/*
 * Builds the history form and gives it its own view model instead of the DataContext inherited
 * from its parent.
 */
using analytic.WPF.ViewModels.Forms;

namespace analytic.WPF.Views.Forms
{
    /// <summary>История изменений оперативных мероприятий по всем скважинам.</summary>
    public partial class OperationEventHistoryForm
    {
        public OperationEventHistoryForm()
        {
            InitializeComponent();
            // Set after InitializeComponent, so it overrides any DataContext the XAML assigned.
            DataContext = new OperationEventHistoryFormViewModel();
        }
    }
}
