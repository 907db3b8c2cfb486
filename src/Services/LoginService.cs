/*
 * Logs in through a GraphQL login mutation, copies the returned user into Session and reports
 * errors in a message box. LoginAsync returns true only when the reply has no errors and carries a
 * user. An absent user returns false silently, while GraphQL errors and exceptions show a message
 * before returning false.
 */
using analytic.WPF.GraphQL;
using GraphQL;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace analytic.WPF.Services
{
    public static class LoginService
    {
        public class UserDto
        {
            /// <summary>
            /// Not selected by the mutation below, so it stays null after LoginAsync.
            /// </summary>
            public string LoginName { get; set; }
            public string Login { get; set; }
            public string FullName { get; set; }
            public string Role { get; set; }
        }

        public class LoginResponse
        {
            public UserDto Login { get; set; }
        }

        /// <summary>
        /// Выполняет login mutation и заполняет Session.
        /// Если пользователь не найден - return false.
        /// Если ошибка - показывает сообщение, return false.
        /// </summary>
        public static async Task<bool> LoginAsync()
        {
            try
            {
                var client = GraphQLClientFactory.Create();

                // fullName is sent as an explicit null, and only login, fullName and role are
                // requested back.
                var request = new GraphQLRequest
                {
                    Query = @"
                        mutation ($fullName: String) {
                            login(fullName: $fullName) {
                                login
                                fullName
                                role
                            }
                        }",
                    Variables = new { fullName = (string)null }
                };

                var response = await client.SendMutationAsync<LoginResponse>(request);

                if (response.Errors != null && response.Errors.Any())
                {
                    MessageBox.Show(GraphQLErrors.Describe(response.Errors), "Вход не выполнен");
                    return false;
                }

                var user = response.Data?.Login;
                if (user == null)
                {
                    return false;
                }

                // Unlike AuthService, this path leaves Session.Token as it was.
                Session.Login = user.Login;
                Session.FullName = user.FullName;
                Session.Role = user.Role;
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Вход не выполнен");
                return false;
            }
        }
    }
}
