namespace analytic.WPF.Services
{
    // Уровень тревоги; сервер присылает его числом в этом же порядке.
    public enum AlarmSeverity
    {
        YELLOW,
        RED
    }
}
