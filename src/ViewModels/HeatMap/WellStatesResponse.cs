/*
 * Shapes of two GraphQL results: per-well state rows matched to tiles by UWI, and active alarm
 * rows carrying a UWI and a severity.
 */
namespace analytic.WPF.ViewModels.HeatMap
{
    public class WellStatesResponse
    {
        public WellStateDto[] WellStates { get; set; }
    }

    public class WellStateDto
    {
        public string Uwi { get; set; }
        public string Severity { get; set; }
        public bool IsAcknowledged { get; set; }
        public bool HasOm { get; set; }
    }

    public class ActiveAlarmsResponse
    {
        public ActiveAlarmDto[] ActiveAlarms { get; set; }
    }

    public class ActiveAlarmDto
    {
        public string Uwi { get; set; }
        public string Severity { get; set; }
    }
}
