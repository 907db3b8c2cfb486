namespace analytic.WPF.Views.Forms
{
    /// <summary>
    /// Список пришедших тревог. DataContext — MainViewModel главного окна (его задаёт MainWindow).
    /// </summary>
    public partial class AlarmsForm
    {
        public AlarmsForm()
        {
            InitializeComponent();
        }
    }
}
