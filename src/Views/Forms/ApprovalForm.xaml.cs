/*
 * Builds the approval form from its markup and gives each instance its own new ApprovalViewModel
 * as DataContext.
 */
using analytic.WPF.ViewModels.Forms;

namespace analytic.WPF.Views.Forms
{
    /// <summary>Режимы скважин, ожидающие согласования.</summary>
    public partial class ApprovalForm
    {
        public ApprovalForm()
        {
            InitializeComponent();
            DataContext = new ApprovalViewModel();
        }
    }
}
