/*
 * Plain data holder for one well as sent by the server: identity and location fields, nature and
 * production method, and the latest daily measurements. The measurements are nullable, so a
 * missing reading stays distinct from zero.
 */
namespace analytic.WPF.Entites
{
public class WellDto
{
    public string Uwi { get; set; }       
    public string Name { get; set; }
    public string Department { get; set; }   // подразделение 
    public string Field { get; set; }
    public string Unp { get; set; }
    public string Pad { get; set; }   // куст скважин
    public string GatheringObject { get; set; }

    public string Nature { get; set; }
    public string ProductionMethod { get; set; }

    // Последние суточные замеры
    public double? Qzh { get; set; }
    public double? Qn { get; set; }
    public double? Injectivity { get; set; }
    public string State { get; set; }     // состояние по последнему отчёту (Состояние)
}
}
