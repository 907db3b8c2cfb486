/*
 * Picks a fill brush for a WellTile by fixed priority. A pending operational measure (HasOm) wins
 * first, then a RED or YELLOW severity, then operator acknowledgement, then the State code checked
 * below, and otherwise green. All brushes are shared static instances, and the hatched ones are
 * frozen drawing brushes repeated on an 8-unit grid. ConvertBack throws, so the converter only
 * supports one-way bindings.
 */
using analytic.WPF.Entites;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace analytic.WPF.Converters
{
public class SeverityToBrushConverter : IValueConverter
{
    private static readonly Brush Red = new SolidColorBrush(Colors.Red);
    private static readonly Brush Yellow = new SolidColorBrush(Colors.Yellow);
    private static readonly Brush Green = new SolidColorBrush(Colors.Green);
    private static readonly Brush Gray = new SolidColorBrush(Colors.LightGray);
    private static readonly Brush White = new SolidColorBrush(Colors.White);

    private static readonly Brush HatchOnWhite = MakeHatch(Colors.White, Colors.Red);
    private static readonly Brush HatchOnRed = MakeHatch(Colors.Red, Colors.White);

    /// <summary>
    /// Draws one 8x8 tile: the background square plus a diagonal stroke from bottom-left to
    /// top-right. The two short corner segments continue the diagonal past the tile edges, so the
    /// stripes join up without gaps when tiles repeat.
    /// </summary>
    private static Brush MakeHatch(Color background, Color line)
    {
        var lines = new GeometryGroup
        {
            Children =
        {
            new LineGeometry(new Point(0, 8), new Point(8, 0)),
            new LineGeometry(new Point(-1, 1), new Point(1, -1)),
            new LineGeometry(new Point(7, 9), new Point(9, 7))
        }
        };
        var brush = new DrawingBrush(new DrawingGroup
        {
            Children =
        {
            new GeometryDrawing(new SolidColorBrush(background), null,
                new RectangleGeometry(new Rect(0, 0, 8, 8))),
            new GeometryDrawing { Geometry = lines, Pen = new Pen(new SolidColorBrush(line), 1.5) }
        }
        })
        {
            // Absolute viewport with Stretch.None keeps each tile at 8x8 device-independent units
            // whatever the target's size, so stripe spacing never scales with the element.
            TileMode = TileMode.Tile,
            Viewport = new Rect(0, 0, 8, 8),
            ViewportUnits = BrushMappingMode.Absolute,
            Stretch = Stretch.None
        };
        // A frozen brush is immutable, which is what lets one static instance be shared by every
        // element this converter paints.
        brush.Freeze();
        return brush;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Anything that is not a WellTile, null included, is painted white.
        if (!(value is WellTile tile)) return White;

        if (tile.HasOm) return HatchOnRed;  // есть невыполненное ТУ -> красный с штриховкой 

        // 2. Ошибки анализа текущего состояния -> цветом без штриховки
        if (string.Equals(tile.Severity, "RED", StringComparison.OrdinalIgnoreCase)) return Red;
        // Severity is compared case-insensitively. Any other value, such as the default "normal"
        // or null, falls through to the later checks.
        if (string.Equals(tile.Severity, "YELLOW", StringComparison.OrdinalIgnoreCase)) return Yellow;

        // 3. Не нуждается в реакции / квитирована -> серый
        if (tile.IsAcknowledged) return Gray;

        // 4. Скважина бездействует (останов) -> белая
        if (string.Equals(tile.State, "SS0002", StringComparison.OrdinalIgnoreCase)) return White;

        // 5. Ошибок нет -> зелёный
        return Green;
    }

    /// <summary>
    /// Always throws because a brush cannot be turned back into a tile.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
}
