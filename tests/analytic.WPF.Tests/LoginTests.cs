/*
 * Drives AuthService against the in-process server and reads the static Session it fills. Windows
 * sign-in goes by the current Windows login and gets no token. Admin sign-in goes by password and
 * gets a session token, which a password change needs. The tests edit server.Store directly to add
 * or disable users. Each test starts its own server, which loads its data again, so a password
 * changed in one test does not carry over.
 */
using System.Linq;
using System.Threading.Tasks;
using analytic.WPF.Services;
using AnalyticServer;
using Xunit;

namespace analytic.WPF.Tests
{
    [Collection("server")]
    public class LoginTests
    {
        /// <summary>
        /// Password of the admin record in the data the server loads at start.
        /// </summary>
        private const string AdminPassword = "Start-Admin-2026";

        [Fact]
        public async Task WindowsLogin_KnownUserIn_UnknownAndDisabledRefused_NoServerIsError()
        {
            // No server runs yet, so the request fails; AuthService must report Error with a text
            // instead of throwing.
            var down = await AuthService.LoginWindowsAsync();
            Assert.Equal(LoginStatus.Error, down.Status);
            Assert.False(string.IsNullOrEmpty(down.Error));

            await using var server = await StandInServer.StartAsync();
            // Expects no user with the current Windows login in the data at start.
            Assert.Equal(LoginStatus.NotFound, (await AuthService.LoginWindowsAsync()).Status);

            var user = new User { Id = 99, Login = Session.WindowsLogin, FullName = "Иванов Иван", Role = "Analyst" };
            server.Store.Users.Add(user);
            var outcome = await AuthService.LoginWindowsAsync();
            Assert.Equal(LoginStatus.Ok, outcome.Status);
            Assert.Equal(Session.WindowsLogin, Session.Login);
            Assert.Equal("Иванов Иван", Session.FullName);
            Assert.Equal("Analyst", Session.Role);
            // The Windows sign-in answer carries a null token.
            Assert.Null(Session.Token);

            user.Role = "Disabled";
            Assert.Equal(LoginStatus.Disabled, (await AuthService.LoginWindowsAsync()).Status);
        }

        [Fact]
        public async Task AdminLogin_RightPasswordGivesTokenAndChangeDemand_WrongIsRefused()
        {
            await using var server = await StandInServer.StartAsync();

            Assert.Equal(LoginStatus.InvalidCredentials, (await AuthService.LoginAdminAsync("admin", "wrong")).Status);

            var outcome = await AuthService.LoginAdminAsync("admin", AdminPassword);
            Assert.Equal(LoginStatus.Ok, outcome.Status);
            // The server demands a change only for a token sign-in whose user record is flagged,
            // and the test expects the admin record to be flagged.
            Assert.True(outcome.MustChangePassword);
            Assert.True(Session.IsAdmin);
            Assert.Equal(server.Store.Sessions.Single().Key, Session.Token);
        }

        [Fact]
        public async Task ChangePassword_InAdminSessionTakesEffect_WithoutSessionServerRefuses()
        {
            await using var server = await StandInServer.StartAsync();

            // Clears any token an earlier test left in the static Session, so the change is tried
            // without a session and must come back with an error text.
            Session.Token = null;
            var refused = await AuthService.ChangePasswordAsync("new-password-2026");
            Assert.False(string.IsNullOrEmpty(refused));

            await AuthService.LoginAdminAsync("admin", AdminPassword);
            // Null means the change succeeded. Afterwards the old password is refused, and the new
            // one signs in without a change demand.
            Assert.Null(await AuthService.ChangePasswordAsync("new-password-2026"));

            Assert.Equal(LoginStatus.InvalidCredentials, (await AuthService.LoginAdminAsync("admin", AdminPassword)).Status);
            var again = await AuthService.LoginAdminAsync("admin", "new-password-2026");
            Assert.Equal(LoginStatus.Ok, again.Status);
            Assert.False(again.MustChangePassword);
        }
    }
}
