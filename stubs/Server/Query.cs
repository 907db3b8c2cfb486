// Stand-in for the analytic backend: the GraphQL queries the client sends, answered from the store.
using System;
using System.Collections.Generic;
using System.Linq;
using HotChocolate;
using Microsoft.AspNetCore.Http;

namespace AnalyticServer
{
    public class Query
    {
        /// <summary>Wells already started on that date (all wells when no date is given).</summary>
        public List<Well> ActiveWells(DateOnly? date, [Service] Store store)
        {
            lock (store)
                return store.Wells.Where(w => date == null || w.Info?.DateStart == null
                                              || DateOnly.FromDateTime(w.Info.DateStart.Value) <= date).ToList();
        }

        public List<WellState> WellStates(string department, [Service] Store store)
        {
            lock (store)
                return store.WellStates(department).ToList();
        }

        [GraphQLName("getUsoiShax")]
        public List<TimeSeriesPoint> GetUsoiShax(string uwi, DateOnly from, DateOnly to, [Service] Store store)
        {
            lock (store)
                return store.Series.Where(p => p.Uwi == uwi && Store.InPeriod(p.RecTime, from, to)).ToList();
        }

        [GraphQLName("getWellInfo")]
        public WellInfo GetWellInfo(string uwi, DateOnly? date, [Service] Store store)
        {
            lock (store)
                return store.FindWell(uwi)?.Info;
        }

        public List<Alarm> AlarmHistory(string uwi, DateOnly from, DateOnly to, [Service] Store store)
        {
            lock (store)
                return store.Alarms.Where(a => a.Uwi == uwi && Store.InPeriod(a.DetectedAt, from, to)).ToList();
        }

        public List<AlarmAction> AlarmActionLog(string uwi, DateOnly from, DateOnly to, [Service] Store store)
        {
            lock (store)
                return store.AlarmActions.Where(a => a.Uwi == uwi && Store.InPeriod(a.At, from, to))
                    .OrderByDescending(a => a.At).ToList();
        }

        public List<BandChange> BandHistory(string uwi, DateOnly from, DateOnly to, [Service] Store store)
        {
            lock (store)
                return store.BandChanges.Where(b => b.Uwi == uwi && Store.InPeriod(b.ChangeData, from, to))
                    .OrderByDescending(b => b.ChangeData).ToList();
        }

        public List<OmHistory> OperationalMeasureHistory(DateOnly from, DateOnly to, [Service] Store store)
        {
            lock (store)
                return store.MeasureHistory.Where(h => Store.InPeriod(h.ChangedAt, from, to))
                    .OrderByDescending(h => h.ChangedAt).ToList();
        }

        /// <summary>Pending approvals, or with history the decided ones.</summary>
        public List<Approval> ApprovalWellModeList(bool history, [Service] Store store)
        {
            lock (store)
                return store.Approvals.Where(a => (a.Status != "pending") == history)
                    .OrderByDescending(a => a.CreationDate).ToList();
        }

        /// <summary>An empty department means every department.</summary>
        public List<Shortfall> Shortfalls(string department, bool isActive, DateOnly from, DateOnly to, [Service] Store store)
        {
            lock (store)
            {
                var rows = store.Shortfalls.Where(s => (string.IsNullOrEmpty(department) || s.Department == department)
                                                       && s.IsActive == isActive && s.Date >= from && s.Date <= to).ToList();
                foreach (var row in rows)
                    row.OmStatus = store.Measures.FirstOrDefault(m => m.Id == row.OmId)?.Status.ToString();
                return rows;
            }
        }

        public List<OperationalMeasure> OperationalMeasures(DateOnly from, DateOnly to, [Service] Store store)
        {
            lock (store)
                return store.Measures.Where(m => Store.InPeriod(m.DeviationDate, from, to))
                    .OrderByDescending(m => m.DeviationDate).ToList();
        }

        public List<User> Users([Service] Store store, [Service] IHttpContextAccessor http)
        {
            lock (store)
            {
                store.RequireAdmin(http.HttpContext);
                return store.Users.OrderBy(u => u.Login).ToList();
            }
        }
    }
}
