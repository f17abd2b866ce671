/*
 * Stores one added service entry on top of BaseItem: patient, staff, plan and reference ids, a day
 * plus start and end times, a count held as text, and a comment. The full constructor copies these
 * arguments and marks the entry with NewPlanning true and Done and HasChildren false. The
 * parameterless constructor leaves every property at its default, with the text fields null.
 * Logging and Ext fields are never set by either constructor.
 */
using System;
using PeltaVex.Infrastructure.Models.Base;

namespace PeltaVex.Core.Models.DataBase {
    public class AddedService : BaseItem {
        public int PlanId { get; set; }

        public int RefId { get; set; }

        public int PatientId { get; set; }

        public int StaffId { get; set; }

        public DateTime Date { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public string Count { get; set; }

        public string Comment { get; set; }

        public int KkPosNr { get; set; } = 0;

        public bool HasChildren { get; set; } = false;

        public bool Done { get; set; } = false;

        public bool NewPlanning { get; set; }

        public int ServiceType { get; set; }
        
        public bool IsNew { get; set; } = false;
        
        public string LoggingShownDuration { get; set; }
        
        public string LoggingCalculatedDuration { get; set; }

        public string Ext1 { get; set; }

        public string Ext2 { get; set; }

        public string Ext3 { get; set; }

        public string Ext4 { get; set; }

        public AddedService() {
        }

        public AddedService(int serviceId, int patientId, int kkPosNr, string count, string comment, DateTime date, 
            DateTime startTime, DateTime endTime,
            int id, int staffId, int serviceType) {
            // Id and RefId both receive serviceId, while the parameter named id goes to PlanId,
            // not to Id.
            Id = serviceId;
            RefId = serviceId;
            PlanId = id;
            PatientId = patientId;
            KkPosNr = kkPosNr;
            Count = count;
            Comment = comment;
            Date = date;
            StartTime = startTime;
            EndTime = endTime;
            HasChildren = false;
            StaffId = staffId;
            ServiceType = serviceType;
            NewPlanning = true;
            Done = false;
        }
    }
}
