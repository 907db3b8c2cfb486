namespace analytic.WPF.Services
{
    // Результат первой фазы входа: связались с сервером или нет.
    public class LoginOutcome
    {
        public LoginStatus Status { get; set; }
        public bool MustChangePassword { get; set; }
        public string Error { get; set; }
    }
}
