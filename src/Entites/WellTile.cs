using System;

namespace analytic.WPF.Entites
{
/// <summary>
/// SeverityToBrushConverter checks HasOm before Severity and compares Severity case-insensitively.
/// Any value other than RED or YELLOW, including the default, counts as no error.
/// </summary>
public class WellTile
{
    public string Shop { get; set; }
    public string GroupKey { get; set; }
    public string Field { get; set; }
    public string Unp { get; set; }
    public string Pad { get; set; }
    public string GatheringObject { get; set; }
    public string Nature { get; set; }
    public string ProductionMethod { get; set; }

    public string Uwi { get; set; }
    public string Name { get; set; }

    // Дебит жидкости
    public double FlowRate { get; set; }

    // Размер плитки
    public double TileSize { get; set; }

    // Последние замеры
    public double Qzh { get; set; }
    /// <summary>
    /// Not nullable, unlike WellDto, so an unset measurement reads as 0.
    /// </summary>
    public double Qn { get; set; }
    public double Injectivity { get; set; }

    // Квитирование оператора
    public bool IsAcknowledged { get; set; }
    public string AckReason { get; set; }

    // Есть оперативное мероприятие
    public bool HasOm { get; set; }

    // Состояние скважины по последнему отчёту (поле Состояние)
    public string State { get; set; }
    public DateTime? Date { get; set; }


    /// <summary>"RED" или "YELLOW" из анализов, для иных – "normal"</summary>
    public string Severity { get; set; } = "normal";
}
}
