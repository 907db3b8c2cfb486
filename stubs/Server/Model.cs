// Stand-in for the analytic backend: the records of its in-memory store, which are also its GraphQL types.
using System;
using HotChocolate;

namespace AnalyticServer
{
    public enum AlarmSeverity
    {
        YELLOW,
        RED
    }

    public enum OmStatus
    {
        NEW,
        IN_PROGRESS,
        DONE,
        CANCELLED
    }

    public class User
    {
        public int Id { get; set; }
        public string Login { get; set; }
        public string FullName { get; set; }
        public string Role { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? LastLoginAt { get; set; }
        [GraphQLIgnore] public string Password { get; set; }
        [GraphQLIgnore] public bool MustChangePassword { get; set; }
    }

    public class Well
    {
        public string Uwi { get; set; }
        public string Name { get; set; }
        public string Department { get; set; }
        public string Field { get; set; }
        public string Unp { get; set; }
        public string Pad { get; set; }
        public string GatheringObject { get; set; }
        public string Nature { get; set; }
        public string ProductionMethod { get; set; }
        public double? Qzh { get; set; }
        public double? Qn { get; set; }
        public double? Injectivity { get; set; }
        public string State { get; set; }
        [GraphQLIgnore] public WellInfo Info { get; set; }
    }

    public class WellInfo
    {
        public DateTime? DateStart { get; set; }
        public double? Uptime { get; set; }
        public string Measure { get; set; }
        public string Reliability { get; set; }
        public DateTime? LastRepairDate { get; set; }
        public string LastRepairType { get; set; }
        public DateTime? GtmDate { get; set; }
        public string GtmType { get; set; }
        public double? QzhFact { get; set; }
        public double? QzhApproved { get; set; }
        public double? QnApproved { get; set; }
        public double? WatercutFact { get; set; }
        public double? WatercutApproved { get; set; }
        public double? Qn { get; set; }
        public string Epo { get; set; }
        public double? Nsp { get; set; }
        public string Ped { get; set; }
        public string Packer { get; set; }
        public string Tms { get; set; }
        public string Of { get; set; }
        public string Su { get; set; }
        public string Agzu { get; set; }
        public double? Mrp { get; set; }
        public double? Sno { get; set; }
        public string WorkMode { get; set; }
        public string State { get; set; }
        public double? Hd { get; set; }
        public double? Pz { get; set; }
    }

    /// <summary>A measured parameter; a null Mean takes the well's liquid rate.</summary>
    public class Parameter
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public double? Mean { get; set; }
    }

    public class TimeSeriesPoint
    {
        [GraphQLIgnore] public string Uwi { get; set; }
        public int ParamId { get; set; }
        public string Value { get; set; }
        public DateTime RecTime { get; set; }
        public string Name { get; set; }
    }

    public class WellState
    {
        public string Uwi { get; set; }
        public string Severity { get; set; }
        public bool IsAcknowledged { get; set; }
        public bool HasOm { get; set; }
    }

    public class Alarm
    {
        public int Id { get; set; }
        [GraphQLIgnore] public string Uwi { get; set; }
        public int ParamId { get; set; }
        public string Algorithm { get; set; }
        public string ParamName { get; set; }
        public AlarmSeverity Severity { get; set; }
        /// <summary>active, acknowledged or closed.</summary>
        public string Status { get; set; }
        public DateTime DetectedAt { get; set; }
        public string AckReason { get; set; }
        [GraphQLIgnore] public bool Suppressed { get; set; }
    }

    public class AlarmAction
    {
        [GraphQLIgnore] public string Uwi { get; set; }
        public int AlarmId { get; set; }
        public string Alarm { get; set; }
        public DateTime At { get; set; }
        public string Actor { get; set; }
        public string Action { get; set; }
        public string Comment { get; set; }
        public bool IsSuppressed { get; set; }
    }

    public class BandChange
    {
        [GraphQLIgnore] public string Uwi { get; set; }
        public int BandId { get; set; }
        public string ChangeName { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public string Author { get; set; }
        public DateTime ChangeData { get; set; }
    }

    public class OperationalMeasure
    {
        public int Id { get; set; }
        [GraphQLIgnore] public string Uwi { get; set; }
        [GraphQLIgnore] public int AlarmId { get; set; }
        [GraphQLIgnore] public bool SyncToOracle { get; set; }
        public string Unp { get; set; }
        public string Well { get; set; }
        public string Kust { get; set; }
        public string Field { get; set; }
        public double ModeQzh { get; set; }
        public double ModeQn { get; set; }
        public double ModeWatercut { get; set; }
        public double CurQzh { get; set; }
        public double CurQn { get; set; }
        public double CurWatercut { get; set; }
        public DateTime DeviationDate { get; set; }
        public double DevQzh => CurQzh - ModeQzh;
        public double DevQn => CurQn - ModeQn;
        public double DevWatercut => CurWatercut - ModeWatercut;
        public string Initiator { get; set; }
        public string Task { get; set; }
        public DateTime PlanDate { get; set; }
        public OmStatus Status { get; set; }
        public string Comment { get; set; }
        public DateTime? FactDate { get; set; }
    }

    public class OmHistory
    {
        public long Id { get; set; }
        public string Unp { get; set; }
        public string Well { get; set; }
        public string Task { get; set; }
        public string FieldChanged { get; set; }
        public string NewValue { get; set; }
        public DateTime PlanDate { get; set; }
        public string ChangedBy { get; set; }
        public DateTime ChangedAt { get; set; }
    }

    public class Approval
    {
        public int Id { get; set; }
        [GraphQLIgnore] public string Uwi { get; set; }
        [GraphQLIgnore] public double?[] Old { get; set; }
        public double? NewQn { get; set; }
        public double? NewQzh { get; set; }
        public double? NewWatercut { get; set; }
        public double? NewHd { get; set; }
        public double? NewPz { get; set; }
        /// <summary>pending, approved or rejected.</summary>
        public string Status { get; set; }
        public string Author { get; set; }
        public DateTime CreationDate { get; set; }
        public string TaskName { get; set; }
        public DateTime? TaskPlanDate { get; set; }
    }

    /// <summary>The editable part of a shortfall row, as the client sends it.</summary>
    public class ShortfallEditInput
    {
        public int Id { get; set; }
        public double ModeQzh { get; set; }
        public double ModeQn { get; set; }
        public double ModeWatercut { get; set; }
        public double? ModePpr { get; set; }
        public double? ModePzt { get; set; }
        public double? ModePl { get; set; }
        public double? ModeWorkTime { get; set; }
        public double? ModeF { get; set; }
        public double CurQzh { get; set; }
        public double CurQn { get; set; }
        public double CurWatercut { get; set; }
        public double? CurPpr { get; set; }
        public double? CurPzt { get; set; }
        public double? CurPl { get; set; }
        public double? CurWorkTime { get; set; }
        public double? CurF { get; set; }
        public string Reason { get; set; }
        public string LossCode { get; set; }
        public string Initiator { get; set; }
        public string PlannedAction { get; set; }
        public string Task { get; set; }
        public DateOnly? PlanDate { get; set; }
        public bool IsDone { get; set; }
        public DateOnly? FactDate { get; set; }
        public double? RestQzh { get; set; }
        public double? RestQn { get; set; }
        public double? RestWatercut { get; set; }
        public double? RestPpr { get; set; }
        public double? RestPzt { get; set; }
        public double? RestPl { get; set; }
        public double? RestF { get; set; }
    }

    /// <summary>A stored shortfall row; deviations are computed from the mode, current and rest values.</summary>
    public class Shortfall : ShortfallEditInput
    {
        public int OmId { get; set; }
        public string Uwi { get; set; }
        public string WellName { get; set; }
        public string Department { get; set; }
        public string Field { get; set; }
        public string Unp { get; set; }
        public string Pad { get; set; }
        public string GatheringObject { get; set; }
        public string ProductionMethod { get; set; }
        public DateOnly Date { get; set; }
        public bool IsActive { get; set; }
        public string OmStatus { get; set; }
        public double DevQzh => CurQzh - ModeQzh;
        public double DevQn => CurQn - ModeQn;
        public double DevWatercut => CurWatercut - ModeWatercut;
        public double? DevPpr => CurPpr - ModePpr;
        public double? DevPzt => CurPzt - ModePzt;
        public double? DevPl => CurPl - ModePl;
        public double? DevWorkTime => CurWorkTime - ModeWorkTime;
        public double? DevF => CurF - ModeF;
        public double? DevRestQzh => RestQzh - ModeQzh;
        public double? DevRestQn => RestQn - ModeQn;
        public double? DevRestWatercut => RestWatercut - ModeWatercut;
        public double? DevRestPpr => RestPpr - ModePpr;
        public double? DevRestPzt => RestPzt - ModePzt;
        public double? DevRestPl => RestPl - ModePl;
        public double? DevRestF => RestF - ModeF;
    }

    public class MutationResult
    {
        public bool Success { get; set; }
    }
}
