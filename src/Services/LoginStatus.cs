namespace analytic.WPF.Services
{
    // Итог входа: допущен, нет учетной записи, она отключена, неверный пароль, нет связи.
    public enum LoginStatus
    {
        Ok,
        NotFound,
        Disabled,
        InvalidCredentials,
        Error
    }
}
