// Stand-in for the analytic backend: the in-memory store, loaded from data.json at start. Dates in the
// file may be numbers: days from today (-1.5 is yesterday at noon), so the data stays recent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using HotChocolate;
using Microsoft.AspNetCore.Http;

namespace AnalyticServer
{
    public class Store
    {
        public List<User> Users { get; set; } = new List<User>();
        public List<Well> Wells { get; set; } = new List<Well>();
        public List<Parameter> Parameters { get; set; } = new List<Parameter>();
        public List<Alarm> Alarms { get; set; } = new List<Alarm>();
        public List<AlarmAction> AlarmActions { get; set; } = new List<AlarmAction>();
        public List<BandChange> BandChanges { get; set; } = new List<BandChange>();
        public List<OperationalMeasure> Measures { get; set; } = new List<OperationalMeasure>();
        public List<OmHistory> MeasureHistory { get; set; } = new List<OmHistory>();
        public List<Approval> Approvals { get; set; } = new List<Approval>();
        public List<Shortfall> Shortfalls { get; set; } = new List<Shortfall>();

        /// <summary>Hourly readings of the last 45 days, generated at start.</summary>
        [JsonIgnore] public List<TimeSeriesPoint> Series { get; } = new List<TimeSeriesPoint>();

        /// <summary>Admin sign-in sessions: token to login.</summary>
        [JsonIgnore] public Dictionary<string, string> Sessions { get; } = new Dictionary<string, string>();

        public static Store Load(string path)
        {
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                Converters = { new JsonStringEnumConverter(), new RelativeDateTime(), new RelativeDate() }
            };
            var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options);
            foreach (var alarm in store.Alarms)
                alarm.ParamName = store.Parameters.FirstOrDefault(p => p.Id == alarm.ParamId)?.Name;
            store.GenerateSeries(new Random(7));
            return store;
        }

        private void GenerateSeries(Random random)
        {
            var end = DateTime.Today.AddHours(DateTime.Now.Hour);
            var start = end.AddDays(-45);
            foreach (var well in Wells)
            foreach (var parameter in Parameters)
            {
                double mean = parameter.Mean ?? well.Qzh ?? 0;
                // A few hours off the norm: 40 % is outside the yellow band, 70 % outside the red one;
                // the last one falls in the last day, which the card shows first.
                var excursions = Enumerable.Range(0, 3).Select(k => (
                    From: k == 2 ? end.AddHours(-random.Next(4, 20)) : start.AddHours(random.Next(48, 45 * 24)),
                    Hours: random.Next(3, 6),
                    Factor: random.Next(2) == 0 ? 1.4 : 1.7)).ToList();
                for (var t = start; t <= end; t = t.AddHours(1))
                {
                    double value = mean * (1 + 0.05 * Math.Sin(2 * Math.PI * t.Hour / 24) + 0.03 * (random.NextDouble() * 2 - 1));
                    foreach (var e in excursions.Where(e => t >= e.From && t < e.From.AddHours(e.Hours)))
                        value *= e.Factor;
                    Series.Add(new TimeSeriesPoint
                    {
                        Uwi = well.Uwi,
                        ParamId = parameter.Id,
                        Name = parameter.Name,
                        RecTime = t,
                        Value = value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)
                    });
                }
            }
        }

        public static bool InPeriod(DateTime time, DateOnly from, DateOnly to)
        {
            var day = DateOnly.FromDateTime(time);
            return day >= from && day <= to;
        }

        public User FindUser(string login) =>
            Users.FirstOrDefault(u => string.Equals(u.Login, login, StringComparison.OrdinalIgnoreCase));

        public Well FindWell(string uwi) => Wells.FirstOrDefault(w => w.Uwi == uwi?.Trim());

        /// <summary>The caller by its session token, else by the Windows login it names.</summary>
        public User Caller(HttpContext context)
        {
            string token = context.Request.Headers["X-Token"];
            if (!string.IsNullOrEmpty(token))
                return Sessions.TryGetValue(token, out var login) ? FindUser(login) : null;
            return FindUser(context.Request.Headers["X-User"]);
        }

        public string CallerName(HttpContext context)
        {
            var user = Caller(context);
            return user == null ? (string)context.Request.Headers["X-User"] : user.FullName ?? user.Login;
        }

        public void RequireAdmin(HttpContext context)
        {
            if (Caller(context)?.Role != "Admin")
                throw new GraphQLException("Действие доступно только администратору.");
        }

        public IEnumerable<WellState> WellStates(string department) =>
            Wells.Where(w => string.IsNullOrEmpty(department) || w.Department == department).Select(w =>
            {
                var alarms = Alarms.Where(a => a.Uwi == w.Uwi).ToList();
                var active = alarms.Where(a => a.Status == "active").ToList();
                return new WellState
                {
                    Uwi = w.Uwi,
                    Severity = active.Count == 0 ? "normal" : active.Max(a => a.Severity).ToString(),
                    IsAcknowledged = active.Count == 0 && alarms.Any(a => a.Status == "acknowledged"),
                    HasOm = Measures.Any(m => m.Uwi == w.Uwi && (m.Status == OmStatus.NEW || m.Status == OmStatus.IN_PROGRESS))
                };
            }).ToList();

        public Alarm RaiseAlarm(string uwi, int paramId, string algorithm, AlarmSeverity severity)
        {
            var well = FindWell(uwi) ?? throw new ArgumentException("Нет скважины " + uwi);
            var alarm = new Alarm
            {
                Id = Alarms.Select(a => a.Id).DefaultIfEmpty().Max() + 1,
                Uwi = well.Uwi,
                ParamId = paramId,
                ParamName = Parameters.FirstOrDefault(p => p.Id == paramId)?.Name,
                Algorithm = algorithm,
                Severity = severity,
                Status = "active",
                DetectedAt = DateTime.Now
            };
            Alarms.Add(alarm);
            return alarm;
        }

        public void LogMeasure(OperationalMeasure m, string fieldChanged, string newValue, string changedBy)
        {
            MeasureHistory.Add(new OmHistory
            {
                Id = MeasureHistory.Select(h => h.Id).DefaultIfEmpty().Max() + 1,
                Unp = m.Unp,
                Well = m.Well,
                Task = m.Task,
                FieldChanged = fieldChanged,
                NewValue = newValue,
                PlanDate = m.PlanDate,
                ChangedBy = changedBy,
                ChangedAt = DateTime.Now
            });
        }

        private class RelativeDateTime : JsonConverter<DateTime>
        {
            public override DateTime Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options) =>
                reader.TokenType == JsonTokenType.Number ? DateTime.Today.AddDays(reader.GetDouble()) : reader.GetDateTime();

            public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options) =>
                writer.WriteStringValue(value);
        }

        private class RelativeDate : JsonConverter<DateOnly>
        {
            public override DateOnly Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options) =>
                reader.TokenType == JsonTokenType.Number
                    ? DateOnly.FromDateTime(DateTime.Today.AddDays(reader.GetDouble()))
                    : DateOnly.Parse(reader.GetString());

            public override void Write(Utf8JsonWriter writer, DateOnly value, JsonSerializerOptions options) =>
                writer.WriteStringValue(value.ToString("yyyy-MM-dd"));
        }
    }
}
