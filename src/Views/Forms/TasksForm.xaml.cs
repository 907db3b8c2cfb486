/*
 * Builds the tasks form from its markup and gives each instance its own new TasksViewModel as
 * DataContext.
 */
using analytic.WPF.ViewModels.Forms;

namespace analytic.WPF.Views.Forms
{
    /// <summary>Оперативные мероприятия за период.</summary>
    public partial class TasksForm
    {
        public TasksForm()
        {
            InitializeComponent();
            DataContext = new TasksViewModel();
        }
    }
}
