/*
 * Hosts the well card. Once loaded, it announces its view model as a WellCardReady message over
 * the Messenger. Mouse-wheel input that starts inside a chart goes to that chart instead of
 * scrolling the card.
 */
using analytic.WPF.ViewModels.WellCard;
using DevExpress.Mvvm;
using DevExpress.Xpf.Charts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace analytic.WPF.View.WellCard
{
    public partial class WellCardView : UserControl
    {
        // После загрузки сообщаем через Messenger, что карточка с её VM готова.
        public WellCardView()
        {
            InitializeComponent();
            Loaded += (s, e) =>
            {
                // If the DataContext is not a WellCardViewModel when Loaded fires, no message is
                // sent.
                if (DataContext is WellCardViewModel vm)
                    Messenger.Default.Send(new WellCardReady(vm));
            };
        }
        private void Charts_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Колесо над графиком отдаём самому графику, а не прокрутке карточки.
            var chart = FindParent<ChartControl>(e.OriginalSource as DependencyObject);
            if (chart == null) return;

            e.Handled = true;

            // Handling the preview event stops the outer scroll. A new MouseWheel event with the
            // same device, timestamp and delta is then raised on the chart, so the chart's own
            // wheel handling still receives it.
            var args = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = Mouse.MouseWheelEvent,
                Source = chart
            };
            chart.RaiseEvent(args);
        }
        private static T FindParent<T>(DependencyObject d) where T : DependencyObject
        {
            // Walks up the visual tree, returning d itself if it is already T, or null once the
            // root is passed.
            while (d != null && !(d is T))
                d = VisualTreeHelper.GetParent(d);
            return d as T;
        }
    }
}
