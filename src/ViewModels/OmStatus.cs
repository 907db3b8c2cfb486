namespace analytic.WPF.ViewModels
{
    // Статус оперативного мероприятия; имена совпадают с enum OmStatus на сервере.
    public enum OmStatus
    {
        NEW,
        IN_PROGRESS,
        DONE,
        CANCELLED
    }
}
