using System.Collections.Specialized;
using System.Windows;
using DevExpress.Xpf.Charts;
using analytic.WPF.Entites;

namespace analytic.WPF.Behaviors
{
/// <summary>
/// Закрашивает временные зоны на оси X графика цветными полосами <see cref="Strip"/>.
/// Зоны передаются через attached-свойство <see cref="ZonesProperty"/>,
/// полосы перестраиваются при смене свойства или изменении коллекции.
/// </summary>
public static class ChartStripsBehavior
{
    /// <summary>
    /// Registered with a null default, so OnZonesChanged also runs when the value is set back to
    /// null, and the strips are cleared.
    /// </summary>
    public static readonly DependencyProperty ZonesProperty =
        DependencyProperty.RegisterAttached("Zones", typeof(System.Collections.IEnumerable),
            typeof(ChartStripsBehavior), new PropertyMetadata(null, OnZonesChanged));

    /// <summary>
    /// Keys are held weakly, so an entry does not keep its axis alive after the chart drops it.
    /// </summary>
    private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<AxisX2D, NotifyCollectionChangedEventHandler> Handlers =
        new System.Runtime.CompilerServices.ConditionalWeakTable<AxisX2D, NotifyCollectionChangedEventHandler>();

    public static void SetZones(DependencyObject o, System.Collections.IEnumerable v) => o.SetValue(ZonesProperty, v);

    public static System.Collections.IEnumerable GetZones(DependencyObject o) =>
        (System.Collections.IEnumerable)o.GetValue(ZonesProperty);

    private static void OnZonesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // On any other element the value is stored but ignored.
        if (!(d is AxisX2D axis)) return;

        // One handler per axis, so the old collection gives up the very handler it was given.
        var handler = Handlers.GetValue(axis, a => (_, __) => Rebuild(a));
        if (e.OldValue is INotifyCollectionChanged oldC)
            oldC.CollectionChanged -= handler;
        if (e.NewValue is INotifyCollectionChanged newC)
            newC.CollectionChanged += handler;

        // Runs even when the new value does not notify, so a plain list is drawn once and redrawn
        // only when the property is set again.
        Rebuild(axis);
    }

    private static void Rebuild(AxisX2D axis)
    {
        // Cleared before the null check, so setting Zones to null removes the old strips.
        axis.Strips.Clear();
        var zones = GetZones(axis);
        if (zones == null) return;

        // Each element is cast to AnomalyZone; an element of another type throws
        // InvalidCastException.
        foreach (AnomalyZone z in zones)
        {
            axis.Strips.Add(new Strip
            {
                MinLimit = z.Start,
                MaxLimit = z.End,
                Brush = new System.Windows.Media.SolidColorBrush(z.Color)
            });
        }
    }
}
}
