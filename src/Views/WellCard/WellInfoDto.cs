/*
 * Holds a well card's details: dates, actual and approved rates, equipment descriptions and mode
 * values. Every date and numeric property is nullable, so a missing value stays null instead of
 * becoming zero or a default date.
 */
using System;

namespace analytic.WPF.Views.WellCard
{
    public class WellInfoDto
    {
        public DateTime? DateStart {  get; set; }
        public double? Uptime { get; set; }
        public string Measure { get; set; }
        public string Reliability { get; set; }

        public DateTime? LastRepairDate {  get; set; }
        public string LastRepairType { get; set; }

        public DateTime? GtmDate {  get; set; }
        public string GtmType { get; set; }

        /// <summary>
        /// The fact and approved values are separate properties. Nothing here compares them or
        /// derives one from the other.
        /// </summary>
        public double? QzhFact {  get; set; }
        public double? WatercutFact { get; set; }
        public double? QnApproved {  get; set; }
        public double? QzhApproved { get; set; }
        public double? WatercutApproved { get; set; }
        public double? Qn { get; set; }

        public string EPO { get; set; }
        public double? NSP { get; set; }

        public string PED { get; set; }
        public string Packer { get; set; }
        public string TMS { get; set; }

        public string OF { get; set; }
        public string SU { get; set; }
        public string AGZU { get; set; }

        public double? MRP { get; set; }
        public double? SNO { get; set; }
        public string WorkMode { get; set; }
        public string State { get; set; }
        public double? Hd { get; set; }
        public double? Pz { get; set; }
    }
}
