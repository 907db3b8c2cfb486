/*
 * Logs the user in through the server's HTTP auth endpoints, fills the static Session from the
 * reply, and maps server refusals to a LoginStatus. RunStartupLoginAsync first tries the
 * Windows-account login; if that fails, it shows the refusal and offers the administrator form as
 * a fallback. Both login paths share PostLoginAsync, which keeps the token only for the
 * administrator path, so Session.Token is set after an admin login and null after a Windows login.
 * ChangePasswordAsync uses GraphQL instead and returns null on success or an error text.
 */
using analytic.WPF.GraphQL;
using analytic.WPF.Views.Forms;
using GraphQL;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace analytic.WPF.Services
{
    public static class AuthService
    {
        private static string ServerUrl
        {
            // A missing setting becomes an empty string rather than null, and trimming the
            // trailing slash avoids a doubled slash when a path such as "/auth/login" is appended.
            get { return (ConfigurationManager.AppSettings["ServerUrl"] ?? "").TrimEnd('/'); }
        }

        /// <summary>Вход по Windows-сессии с обработкой отказа в доступе. true - приложение можно открывать.</summary>
        public static async Task<bool> RunStartupLoginAsync()
        {
            var outcome = await LoginWindowsAsync();
            if (outcome.Status == LoginStatus.Ok)
                return true;

            string message;
            switch (outcome.Status)
            {
                case LoginStatus.NotFound:
                    message = "Доступ к ОНИКС Аналитик не предоставлен.\n\n" +
                              $"Учетная запись {Session.WindowsLogin} не зарегистрирована в системе.\n" +
                              "Для получения доступа направьте заявку администратору системы, указав имя учетной записи.";
                    break;
                case LoginStatus.Disabled:
                    message = $"Учетная запись {Session.WindowsLogin} отключена.\n\n" +
                              "Для восстановления доступа обратитесь к администратору системы.";
                    break;
                // Every other status lands here, including Error from network or parsing failures;
                // a null outcome.Error leaves just the heading line.
                default:
                    message = "Не удалось связаться с сервером.\n\n" + outcome.Error;
                    break;
            }

            // A true dialog result means the user chose to sign in as administrator; any other
            // result ends startup with false.
            var adminChosen = new AccessDeniedForm(message).ShowDialog() == true;
            if (!adminChosen)
                return false;

            // The application opens only if the administrator form itself closes with a true
            // result.
            return new AdminLoginForm().ShowDialog() == true;
        }

        /// <summary>Вход по Windows-сессии</summary>
        public static async Task<LoginOutcome> LoginWindowsAsync()
        {
            using (var http = new HttpClient())
            {
                // The Windows login sends an empty body and identifies the caller only by this
                // header.
                http.DefaultRequestHeaders.Add("X-User", Session.WindowsLogin);
                return await PostLoginAsync(http, "/auth/login", "", withToken: false);
            }
        }

        /// <summary>Вход как администратор по логину и паролю</summary>
        public static async Task<LoginOutcome> LoginAdminAsync(string login, string password)
        {
            using (var http = new HttpClient())
            {
                var body = JsonConvert.SerializeObject(new { Login = login, Password = password });
                return await PostLoginAsync(http, "/auth/admin-login", body, withToken: true);
            }
        }

        /// <summary>
        /// Posts body as JSON to ServerUrl plus path and turns the reply into a LoginOutcome
        /// without ever throwing: any exception, including one from deserializing the reply,
        /// becomes Status Error carrying the exception message.
        /// </summary>
        private static async Task<LoginOutcome> PostLoginAsync(HttpClient http, string path, string body, bool withToken)
        {
            try
            {
                var content = new StringContent(body, Encoding.UTF8, "application/json");
                var resp = await http.PostAsync(ServerUrl + path, content);
                var json = await resp.Content.ReadAsStringAsync();

                if (resp.IsSuccessStatusCode)
                {
                    var dto = JsonConvert.DeserializeObject<LoginDto>(json);
                    Session.Login = dto.Login;
                    Session.FullName = dto.FullName;
                    Session.Role = dto.Role;
                    // A Windows login clears any token left from an earlier administrator login,
                    // so AlarmSignalRService falls back to identifying by the Windows login.
                    Session.Token = withToken ? dto.Token : null;
                    return new LoginOutcome
                    {
                        Status = LoginStatus.Ok,
                        MustChangePassword = dto.MustChangePassword
                    };
                }

                // Причину отказа сервер присылает кодовым словом в теле ответа
                var reason = string.IsNullOrWhiteSpace(json)
                    ? null
                    : JsonConvert.DeserializeObject<ReasonDto>(json).Reason;

                // An empty body gives a null reason, and a reason word not listed below falls to
                // default, so for example a 500 reply with no body yields an Error outcome
                // carrying the number 500.
                switch (reason)
                {
                    case "not_found":
                        return new LoginOutcome { Status = LoginStatus.NotFound };
                    case "disabled":
                        return new LoginOutcome { Status = LoginStatus.Disabled };
                    case "invalid_credentials":
                        return new LoginOutcome { Status = LoginStatus.InvalidCredentials };
                    default:
                        return new LoginOutcome { Status = LoginStatus.Error, Error = "Ответ сервера: " + (int)resp.StatusCode };
                }
            }
            catch (Exception ex)
            {
                return new LoginOutcome { Status = LoginStatus.Error, Error = ex.Message };
            }
        }

        /// <summary>Задает пользователю новый пароль</summary>
        public static async Task<string> ChangePasswordAsync(string newPassword)
        {
            try
            {
                var client = GraphQLClientFactory.Create();
                var request = new GraphQLRequest
                {
                    Query = "mutation ($p: String!) { changePassword(newPassword: $p) }",
                    Variables = new { p = newPassword }
                };

                var response = await client.SendMutationAsync<ChangePasswordResponse>(request);
                // Only the first GraphQL error is reported, with its exception prefix stripped by
                // UserMessage.
                if (response.Errors != null && response.Errors.Any())
                    return UserMessage(response.Errors[0].Message);

                // Null signals success to the caller; any non-null return is text to show the
                // user.
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>Убирает техническую обвязку исключений, чтобы пользователь видел только текст</summary>
        public static string UserMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
                return message;

            // Example: "InvalidOperationException: Password too short" has ": " at index 25, and
            // the prefix ends with "Exception", so "Password too short" is returned; text without
            // such a prefix, or with ": " at index 0, comes back unchanged.
            var at = message.IndexOf(": ", StringComparison.Ordinal);
            if (at > 0 && message.Substring(0, at).EndsWith("Exception"))
                return message.Substring(at + 2);

            return message;
        }

        private class LoginDto
        {
            public string Token { get; set; }
            public string Login { get; set; }
            public string FullName { get; set; }
            public string Role { get; set; }
            /// <summary>
            /// Passed through to the outcome only; it is not stored in Session.
            /// </summary>
            public bool MustChangePassword { get; set; }
        }

        private class ReasonDto
        {
            public string Reason { get; set; }
        }

        private class ChangePasswordResponse
        {
            public bool ChangePassword { get; set; }
        }
    }
}
