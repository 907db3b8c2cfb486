// Stand-in for the analytic backend: the GraphQL mutations the client sends; each changes the store so
// that the next query shows it.
using System;
using System.Linq;
using HotChocolate;
using Microsoft.AspNetCore.Http;

namespace AnalyticServer
{
    public class Mutation
    {
        private static readonly string[] Roles = { "Admin", "Manager", "Analyst", "Disabled" };
        private static readonly MutationResult Ok = new MutationResult { Success = true };

        public MutationResult ChangeStatusWellMode(int id, bool approve, [Service] Store store)
        {
            lock (store)
            {
                var approval = store.Approvals.FirstOrDefault(a => a.Id == id && a.Status == "pending")
                               ?? throw new GraphQLException($"Нет режима {id}, ожидающего согласования.");
                approval.Status = approve ? "approved" : "rejected";
                return Ok;
            }
        }

        /// <summary>A new measure: in the tasks and their history, and with includeInShortfall a shortfall row.</summary>
        public MutationResult CreateOperationalMeasure(string uwi, int alarmId, string description, string reasonAnomaly,
            string lossType, string returnAction, string task, string assignedTo, string createdBy, DateTime planDate,
            double? modeQn, double? modeQzh, double? modeWatercut, double? curQn, double? curQzh, double? curWatercut,
            bool includeInShortfall, bool syncToOracle, [Service] Store store, [Service] IHttpContextAccessor http)
        {
            lock (store)
            {
                var well = store.FindWell(uwi) ?? throw new GraphQLException($"Нет скважины {uwi}.");
                var author = string.IsNullOrEmpty(createdBy) ? store.CallerName(http.HttpContext) : createdBy;
                var measure = new OperationalMeasure
                {
                    Id = store.Measures.Select(m => m.Id).DefaultIfEmpty().Max() + 1,
                    Uwi = well.Uwi,
                    AlarmId = alarmId,
                    SyncToOracle = syncToOracle,
                    Unp = well.Unp,
                    Well = well.Name,
                    Kust = well.Pad,
                    Field = well.Field,
                    ModeQzh = modeQzh ?? 0,
                    ModeQn = modeQn ?? 0,
                    ModeWatercut = modeWatercut ?? 0,
                    CurQzh = curQzh ?? 0,
                    CurQn = curQn ?? 0,
                    CurWatercut = curWatercut ?? 0,
                    DeviationDate = DateTime.Now,
                    Initiator = author,
                    Task = task,
                    PlanDate = planDate,
                    Status = OmStatus.NEW,
                    Comment = description
                };
                store.Measures.Add(measure);
                store.LogMeasure(measure, "Создано", task, author);

                if (includeInShortfall)
                    store.Shortfalls.Add(new Shortfall
                    {
                        Id = store.Shortfalls.Select(s => s.Id).DefaultIfEmpty().Max() + 1,
                        OmId = measure.Id,
                        Uwi = well.Uwi,
                        WellName = well.Name,
                        Department = well.Department,
                        Field = well.Field,
                        Unp = well.Unp,
                        Pad = well.Pad,
                        GatheringObject = well.GatheringObject,
                        ProductionMethod = well.ProductionMethod,
                        Date = DateOnly.FromDateTime(DateTime.Today),
                        IsActive = true,
                        ModeQzh = measure.ModeQzh,
                        ModeQn = measure.ModeQn,
                        ModeWatercut = measure.ModeWatercut,
                        CurQzh = measure.CurQzh,
                        CurQn = measure.CurQn,
                        CurWatercut = measure.CurWatercut,
                        Reason = reasonAnomaly,
                        LossCode = lossType,
                        Initiator = author,
                        PlannedAction = returnAction,
                        Task = task,
                        PlanDate = DateOnly.FromDateTime(planDate)
                    });
                return Ok;
            }
        }

        /// <summary>A pending approval, tied to the well's open measure when it has one.</summary>
        public MutationResult SendWellModeToApproval(string uwi, double? oldQn, double? oldQzh, double? oldPercent,
            double? oldHd, double? oldPz, double? newQn, double? newQzh, double? newPercent, double? newHd, double? newPz,
            [Service] Store store, [Service] IHttpContextAccessor http)
        {
            lock (store)
            {
                var well = store.FindWell(uwi) ?? throw new GraphQLException($"Нет скважины {uwi}.");
                var measure = store.Measures.LastOrDefault(m => m.Uwi == well.Uwi && m.Status != OmStatus.CANCELLED);
                store.Approvals.Add(new Approval
                {
                    Id = store.Approvals.Select(a => a.Id).DefaultIfEmpty().Max() + 1,
                    Uwi = well.Uwi,
                    Old = new[] { oldQn, oldQzh, oldPercent, oldHd, oldPz },
                    NewQn = newQn,
                    NewQzh = newQzh,
                    NewWatercut = newPercent,
                    NewHd = newHd,
                    NewPz = newPz,
                    Status = "pending",
                    Author = store.CallerName(http.HttpContext),
                    CreationDate = DateTime.Now,
                    TaskName = measure?.Task,
                    TaskPlanDate = measure?.PlanDate
                });
                return Ok;
            }
        }

        /// <summary>The alarm stops being active and the action log gets an entry.</summary>
        public MutationResult AknowledgeAlarm(int alarmId, string reason, bool suppress,
            [Service] Store store, [Service] IHttpContextAccessor http)
        {
            lock (store)
            {
                var alarm = store.Alarms.FirstOrDefault(a => a.Id == alarmId)
                            ?? throw new GraphQLException($"Нет аларма {alarmId}.");
                alarm.Status = "acknowledged";
                alarm.AckReason = reason;
                alarm.Suppressed = suppress;
                store.AlarmActions.Add(new AlarmAction
                {
                    Uwi = alarm.Uwi,
                    AlarmId = alarm.Id,
                    Alarm = $"{alarm.ParamName} ({alarm.Algorithm}, {alarm.Severity})",
                    At = DateTime.Now,
                    Actor = store.CallerName(http.HttpContext),
                    Action = "Квитирование",
                    Comment = reason,
                    IsSuppressed = suppress
                });
                return Ok;
            }
        }

        /// <summary>False when the row is not in the store.</summary>
        public bool SaveShortfall(ShortfallEditInput row, [Service] Store store)
        {
            lock (store)
            {
                var stored = store.Shortfalls.FirstOrDefault(s => s.Id == row.Id);
                if (stored == null)
                    return false;
                foreach (var property in typeof(ShortfallEditInput).GetProperties())
                    property.SetValue(stored, property.GetValue(row));
                return true;
            }
        }

        public MutationResult UpdateOperationalMeasureStatus(int id, OmStatus status,
            [Service] Store store, [Service] IHttpContextAccessor http)
        {
            lock (store)
            {
                var measure = store.Measures.FirstOrDefault(m => m.Id == id)
                              ?? throw new GraphQLException($"Нет мероприятия {id}.");
                measure.Status = status;
                measure.FactDate = status == OmStatus.DONE ? DateTime.Now : (DateTime?)null;
                store.LogMeasure(measure, "Статус", status.ToString(), store.CallerName(http.HttpContext));
                return Ok;
            }
        }

        public User CreateUser(string login, string fullName, string role,
            [Service] Store store, [Service] IHttpContextAccessor http)
        {
            lock (store)
            {
                store.RequireAdmin(http.HttpContext);
                CheckRole(role);
                if (store.FindUser(login) != null)
                    throw new GraphQLException($"Пользователь {login} уже есть.");
                var user = new User
                {
                    Id = store.Users.Select(u => u.Id).DefaultIfEmpty().Max() + 1,
                    Login = login.Trim(),
                    FullName = fullName,
                    Role = role,
                    CreatedAt = DateTime.Now
                };
                store.Users.Add(user);
                return user;
            }
        }

        public User SetUserRole(int id, string role, [Service] Store store, [Service] IHttpContextAccessor http)
        {
            lock (store)
            {
                store.RequireAdmin(http.HttpContext);
                CheckRole(role);
                var user = FindUser(store, id);
                user.Role = role;
                return user;
            }
        }

        public User SetUserFullName(int id, string fullName, [Service] Store store, [Service] IHttpContextAccessor http)
        {
            lock (store)
            {
                store.RequireAdmin(http.HttpContext);
                var user = FindUser(store, id);
                user.FullName = fullName;
                return user;
            }
        }

        /// <summary>Only in an admin sign-in session, whose token names the user.</summary>
        public bool ChangePassword(string newPassword, [Service] Store store, [Service] IHttpContextAccessor http)
        {
            lock (store)
            {
                string token = http.HttpContext.Request.Headers["X-Token"];
                if (string.IsNullOrEmpty(token) || !store.Sessions.ContainsKey(token))
                    throw new GraphQLException("Пароль меняется только после входа по логину и паролю.");
                var user = store.Caller(http.HttpContext);
                user.Password = newPassword;
                user.MustChangePassword = false;
                return true;
            }
        }

        /// <summary>The older sign-in: the X-User account, its full name updated when one is given.</summary>
        public User Login(string fullName, [Service] Store store, [Service] IHttpContextAccessor http)
        {
            lock (store)
            {
                var user = store.Caller(http.HttpContext);
                if (user == null || user.Role == "Disabled")
                    return null;
                if (!string.IsNullOrEmpty(fullName))
                    user.FullName = fullName;
                user.LastLoginAt = DateTime.Now;
                return user;
            }
        }

        private static void CheckRole(string role)
        {
            if (!Roles.Contains(role))
                throw new GraphQLException($"Нет роли {role}.");
        }

        private static User FindUser(Store store, int id) =>
            store.Users.FirstOrDefault(u => u.Id == id) ?? throw new GraphQLException($"Нет пользователя {id}.");
    }
}
