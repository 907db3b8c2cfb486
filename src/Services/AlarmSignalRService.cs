/*
 * Maintains a SignalR connection to the server's alarm hub and re-raises each pushed alarm as a
 * .NET event for subscribers. ConnectAsync stores the department, builds the connection with
 * identity headers taken from Session, registers the alarm handler, and joins the department group
 * both after start and after every automatic reconnect. DisconnectAsync stops and disposes the
 * connection and clears the field, so a later ConnectAsync builds a fresh one.
 */
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Threading.Tasks;

namespace analytic.WPF.Services
{
    public class AlarmSignalRService
    {
        private HubConnection _connection;
        /// <summary>
        /// Kept in a field so that the Reconnected handler rejoins the same department that was
        /// passed to the latest ConnectAsync call.
        /// </summary>
        private string _department = string.Empty;

        public event Action<AlarmNotification> AlarmReceived;

        public async Task ConnectAsync(string serverUrl, string department)
        {
            _department = department;

            _connection = new HubConnectionBuilder()
                .WithUrl(serverUrl.TrimEnd('/') + "/hubs/alarms", o =>
                {
                    // При входе администратора идентифицируемся по токену сессии,
                    // иначе - по Windows-логину
                    if (!string.IsNullOrEmpty(Session.Token))
                        o.Headers.Add("X-Token", Session.Token);
                    else
                        o.Headers.Add("X-User", Session.WindowsLogin);
                })
                .WithAutomaticReconnect()
                .Build();

            _connection.On<AlarmNotification>("ReceiveAlarm", alarm =>
            {
                // With no subscribers the null-conditional call does nothing, and the alarm is
                // dropped.
                AlarmReceived?.Invoke(alarm);
            });

            // При каждом переподключении заново войти в группу отдела
            _connection.Reconnected += async _ =>
            {
                await _connection.InvokeAsync("JoinDepartment", _department);
            };

            await _connection.StartAsync();
            // The group is joined only after StartAsync completes, because hub methods cannot be
            // invoked before the connection is established.
            await _connection.InvokeAsync("JoinDepartment", _department);
        }

        public async Task DisconnectAsync()
        {
            if (_connection != null)
            {
                await _connection.StopAsync();
                await _connection.DisposeAsync();
                // Clearing the field makes a second DisconnectAsync call do nothing.
                _connection = null;
            }
        }
    }

    public class AlarmNotification
    {
        public int Id { get; set; }
        public int ParamId { get; set; }
        public string Uwi { get; set; } = string.Empty;
        public string Department { get; set; } = string.Empty;
        public string Algorithm { get; set; } = string.Empty;
        public AlarmSeverity Severity { get; set; }
        public DateTime DetectedAt { get; set; }
    }
}
