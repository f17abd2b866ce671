/*
 * Stores one care-planning entry for a patient on top of BaseItem. It holds a case id, a point, a
 * date, core problems and goal, planning texts, a mission plan and evaluation, and extra text
 * fields. The full constructor also sets the inherited SyncDate and EntryHasBeenRead, while the
 * IsNew, IsChanged, IsStopped and IsDaily flags always start false. Properties marked Ignore are
 * display values and are not stored.
 */
using System;
using PeltaVex.Infrastructure.Models.Base;
using SQLite;

namespace PeltaVex.Core.Models.DataBase {
    public class CarePlanning : BaseItem {
        public int PatientId { get; set; }

        public string CaseId { get; set; }

        public string Point { get; set; }

        public DateTime Date { get; set; }

        public string CoreProblem1 { get; set; }

        public string CoreProblem2 { get; set; }

        public string CoreGoal { get; set; }

        public string ServicePlanning { get; set; }

        public string InterventionPlanning1 { get; set; }

        public string InterventionPlanning2 { get; set; }

        public string MissionPlan { get; set; }

        public string MissionBy { get; set; }

        public string ClosingEvaluation { get; set; }

        /// <summary>
        /// Kept as text, separately from the DateTime in Date.
        /// </summary>
        public string Idate { get; set; }

        public string Initials { get; set; }

        public string Ext1 { get; set; }

        public string Ext2 { get; set; }

        public string Ext3 { get; set; }

        public string Ext4 { get; set; }

        public string CoreProblemShort { get; set; }

        public string Achievement { get; set; }

        /// <summary>
        /// These four flags are not set by either constructor, so callers must set them after
        /// construction.
        /// </summary>
        public bool IsNew { get; set; } = false;
        
        public bool IsChanged { get; set; } = false;
        
        public bool IsStopped { get; set; } = false;
        
        public bool IsDaily { get; set; } = false;

        /// <summary>
        /// The designation of the planned service (the code in ServicePlanning), shown in the list;
        /// not stored.
        /// </summary>
        [Ignore]
        public string ServiceDescription { get; set; }
        
        /// <summary>
        /// The dots are literal characters, so day 5 of month 3 shows as 05.03 followed by the
        /// four-digit year; the time of day is dropped.
        /// </summary>
        [Ignore]
        public string DateOnly => Date.ToString("dd.MM.yyyy");
        

        public CarePlanning() {
        }

        /// <summary>
        /// lastSyncDate may be null, and markAsRead defaults to false, so an entry built without it
        /// counts as unread.
        /// </summary>
        public CarePlanning(int id, int patientId, string caseId, string point, DateTime date, string coreProblem1,
            string coreProblem2, string coreGoal, string servicePlanning, string interventionPlanning1,
            string interventionPlanning2, string missionPlan, string missionBy, string closingEvaluation,
            string idate, string initials, string ext1, string ext2, string ext3, string ext4,
            string coreProblemShort, string achievement, DateTime? lastSyncDate, bool markAsRead = false) {
            Id = id;
            PatientId = patientId;
            CaseId = caseId;
            Point = point;
            Date = date;
            CoreProblem1 = coreProblem1;
            CoreProblem2 = coreProblem2;
            CoreGoal = coreGoal;
            ServicePlanning = servicePlanning;
            InterventionPlanning1 = interventionPlanning1;
            InterventionPlanning2 = interventionPlanning2;
            MissionPlan = missionPlan;
            MissionBy = missionBy;
            ClosingEvaluation = closingEvaluation;
            Idate = idate;
            Initials = initials;
            Ext1 = ext1;
            Ext2 = ext2;
            Ext3 = ext3;
            Ext4 = ext4;
            CoreProblemShort = coreProblemShort;
            Achievement = achievement;
            SyncDate = lastSyncDate;
            EntryHasBeenRead = markAsRead;
        }
    }
}
