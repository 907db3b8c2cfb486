/*
 * Checks that AlarmSignalRService hears only alarms of the department it joined. The test starts
 * the in-process server and connects the service with one department. It then posts two alarms
 * through POST /alarms, one for a well of another department and one for a well of the joined
 * department, and waits for the first push. RaiseAsync writes the JSON body by hand, with the
 * severity as the enum name.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using analytic.WPF.Services;
using Xunit;

namespace analytic.WPF.Tests
{
    [Collection("server")]
    public class AlarmPushTests
    {
        private static Task<HttpResponseMessage> RaiseAsync(HttpClient http, string uwi, string severity) =>
            http.PostAsync(StandInServer.Url + "/alarms", new StringContent(
                $"{{\"uwi\":\"{uwi}\",\"paramId\":1,\"algorithm\":\"jump\",\"severity\":\"{severity}\"}}",
                Encoding.UTF8, "application/json"));

        [Fact]
        public async Task AlarmOfTheJoinedDepartmentArrives_OtherDepartmentsDoNot()
        {
            await using var server = await StandInServer.StartAsync();
            var service = new AlarmSignalRService();
            // The test awaits this for the first push. TrySetResult is used because SetResult
            // would throw on a second push inside the handler, and count still records that push.
            var received = new TaskCompletionSource<AlarmNotification>();
            int count = 0;
            service.AlarmReceived += a => { count++; received.TrySetResult(a); };
            await service.ConnectAsync(StandInServer.Url, "ЦДНГ-3");

            using var http = new HttpClient();
            // Taken before the posts so the pushed DetectedAt, which the server stamps when it
            // records the alarm, can be bounded with a second of slack on each side.
            var before = DateTime.Now;
            (await RaiseAsync(http, "1001", "YELLOW")).EnsureSuccessStatusCode();   // ЦДНГ-1
            (await RaiseAsync(http, "3001", "RED")).EnsureSuccessStatusCode();      // ЦДНГ-3

            var alarm = await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
            // Waits after the first push so that a wrongly routed second alarm would have time to
            // arrive and raise count to 2 before the disconnect.
            await Task.Delay(300);
            await service.DisconnectAsync();

            Assert.Equal(1, count);
            Assert.Equal("3001", alarm.Uwi);
            Assert.Equal("ЦДНГ-3", alarm.Department);
            Assert.Equal(AlarmSeverity.RED, alarm.Severity);
            Assert.InRange(alarm.DetectedAt, before.AddSeconds(-1), DateTime.Now.AddSeconds(1));
        }
    }
}
