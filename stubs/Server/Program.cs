// Stand-in for the analytic backend: sign-in (a plain stand-in), GraphQL on /graphql, the alarm hub on
// /hubs/alarms and POST /alarms, its own way to raise an alarm by hand or in a test.
// Start: dotnet run --project stubs/Server [--urls http://localhost:5080]
using System;
using System.IO;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using HotChocolate.Types;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace AnalyticServer
{
    public static class ServerApp
    {
        public const string DefaultUrl = "http://localhost:5080";

        public static void Main(string[] args) => Create(args).Run();

        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null)
                builder.WebHost.UseUrls(DefaultUrl);
            builder.Logging.AddFilter("Microsoft", LogLevel.Warning);

            builder.Services.AddSingleton(Store.Load(Path.Combine(AppContext.BaseDirectory, "data.json")));
            builder.Services.AddHttpContextAccessor();
            builder.Services.AddSignalR();
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Converters.Add(new JsonStringEnumConverter()));
            builder.Services.AddGraphQLServer()
                .AddQueryType<Query>()
                .AddMutationType<Mutation>()
                .BindRuntimeType<DateOnly, DateType>();

            var app = builder.Build();
            app.MapPost("/auth/login", WindowsLogin);
            app.MapPost("/auth/admin-login", AdminLogin);
            app.MapPost("/alarms", RaiseAlarm);
            app.MapHub<AlarmHub>("/hubs/alarms");
            app.MapGraphQL();
            return app;
        }

        private static IResult Refuse(string reason) => Results.Json(new { reason }, statusCode: StatusCodes.Status403Forbidden);

        private static IResult Admit(User user, string token) => Results.Json(new
        {
            token,
            login = user.Login,
            fullName = user.FullName,
            role = user.Role,
            mustChangePassword = token != null && user.MustChangePassword
        });

        private static IResult WindowsLogin(HttpContext context, Store store)
        {
            lock (store)
            {
                var user = store.FindUser(context.Request.Headers["X-User"]);
                if (user == null)
                    return Refuse("not_found");
                if (user.Role == "Disabled")
                    return Refuse("disabled");
                user.LastLoginAt = DateTime.Now;
                return Admit(user, null);
            }
        }

        private static IResult AdminLogin(Credentials credentials, Store store)
        {
            lock (store)
            {
                var user = store.FindUser(credentials.Login);
                if (user?.Password == null || user.Password != credentials.Password)
                    return Refuse("invalid_credentials");
                if (user.Role == "Disabled")
                    return Refuse("disabled");
                var token = Guid.NewGuid().ToString("N");
                store.Sessions[token] = user.Login;
                user.LastLoginAt = DateTime.Now;
                return Admit(user, token);
            }
        }

        /// <summary>Records the alarm and pushes it to the group of its well's department.</summary>
        private static async Task<IResult> RaiseAlarm(NewAlarm body, Store store, IHubContext<AlarmHub> hub)
        {
            Alarm alarm;
            string department;
            lock (store)
            {
                alarm = store.RaiseAlarm(body.Uwi, body.ParamId, body.Algorithm, body.Severity);
                department = store.FindWell(alarm.Uwi).Department;
            }
            await hub.Clients.Group(department).SendAsync("ReceiveAlarm", new
            {
                id = alarm.Id,
                paramId = alarm.ParamId,
                uwi = alarm.Uwi,
                department,
                algorithm = alarm.Algorithm,
                severity = alarm.Severity,
                detectedAt = alarm.DetectedAt
            });
            return Results.Json(alarm, statusCode: StatusCodes.Status201Created);
        }

        public record Credentials(string Login, string Password);

        public record NewAlarm(string Uwi, int ParamId, string Algorithm, AlarmSeverity Severity);
    }

    public class AlarmHub : Hub
    {
        public Task JoinDepartment(string department) => Groups.AddToGroupAsync(Context.ConnectionId, department);
    }
}
