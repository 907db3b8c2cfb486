namespace analytic.WPF.Views.Forms
{
    /// <summary>Что означает каждый цвет плитки тепловой карты.</summary>
    public partial class LegendForm
    {
        public LegendForm()
        {
            InitializeComponent();
        }
    }
}
