using System;
using System.Windows.Media;

namespace analytic.WPF.Entites
{
/// <summary>Точка графика: время + значение.</summary>
public class ChartPoint
{
    public DateTime Arg { get; set; }
    public double Val { get; set; }
}

/// <summary>Точка эталонной полосы: время + low/high.</summary>
public class BandPoint
{
    public DateTime Arg { get; set; }
    public double Low { get; set; }
    public double High { get; set; }
    public double LowRed { get; set; }
    public double HighRed { get; set; }
}

/// <summary>Запись о событии.</summary>
public class Anomaly
{
    public Anomaly(string time, string text, Color color)
    {
        Time = time;
        Text = text;
        // The colour is kept only as a brush; there is no separate Color property.
        Dot = new SolidColorBrush(color);
    }

    public string Time { get; set; }
    public string Text { get; set; }
    public Brush Dot { get; set; }

    public int Id { get; set; }
    public bool IsActive { get; set; } // true - аномалия, false - норма

}

/// <summary>Временная зона аномалии на графике.</summary>
public class AnomalyZone
{
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
    public bool IsRed { get; set; }

    /// <summary>
    /// Alpha 51 of 255 gives about 20% opacity, so the zone tints the chart without hiding the
    /// series beneath it.
    /// </summary>
    public Color Color => IsRed
        ? Color.FromArgb(51, 244, 67, 54)
        : Color.FromArgb(51, 255, 193, 7);
}

/// <summary>Одна строка блока "Основная информация о скважине": название и значение.</summary>
public class InfoRow
{
    public InfoRow(string label, string value)
    {
        Label = label;
        Value = value;
    }

    public string Label { get; set; }
    public string Value { get; set; }

    /// <summary>Строка-заголовок группы.</summary>
    public bool IsHeader { get; set; }

    /// <summary>
    /// A header row carries only the label; Value stays null.
    /// </summary>
    public static InfoRow Header(string text) => new InfoRow(text, null) { IsHeader = true };
}

/// <summary>Строка сообщения в блоке "Сообщения" панели скважины.</summary>
public class StatusMessage
{
    public string Text { get; private set; }

    /// <summary>Пустое состояние: сообщений нет.</summary>
    public static StatusMessage Idle => new StatusMessage(null);

    public StatusMessage(string text)
    {
        Text = text;
    }
}
}
