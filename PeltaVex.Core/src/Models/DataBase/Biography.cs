/*
 * Stores a patient's biography on top of BaseItem. It holds the parents and up to three siblings
 * and three children, each with an optional death date, along with free-text life-history
 * sections, diets, allergies, an anticoagulation flag and an optional mobility factor. The full
 * constructor copies each argument onto its property and converts the transfer code from text to
 * an int. IsNew and IsChanged are not touched by either constructor, so they start false.
 */
using System;
using PeltaVex.Infrastructure.Models.Base;
using SQLite;

namespace PeltaVex.Core.Models.DataBase {
    public class Biography : BaseItem {
        public int PatientId { get; set; }

        public string Father { get; set; }

        /// <summary>
        /// Nullable because a death date may be absent; the same holds for every other DateTime?
        /// field here.
        /// </summary>
        public DateTime? FatherDeathDate { get; set; }

        public string FatherProfession { get; set; }

        public string Mother { get; set; }

        public DateTime? MotherDeathDate { get; set; }

        public string MotherProfession { get; set; }

        public string Visa { get; set; }

        /// <summary>
        /// Not nullable, unlike the death dates, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime Date { get; set; }

        public string Sibling1 { get; set; }

        public string Sibling2 { get; set; }

        public string Sibling3 { get; set; }

        public DateTime? Sibling1DeathDate { get; set; }

        public DateTime? Sibling2DeathDate { get; set; }

        public DateTime? Sibling3DeathDate { get; set; }

        public string Child1 { get; set; }

        public string Child2 { get; set; }

        public string Child3 { get; set; }

        public DateTime? Child1DeathDate { get; set; }

        public DateTime? Child2DeathDate { get; set; }

        public DateTime? Child3DeathDate { get; set; }

        public string Childhood { get; set; }

        public string SchoolEducation { get; set; }

        public string FormativeContemporaryEvents { get; set; }

        public string Marriage { get; set; }

        public string HouseMovings { get; set; }

        public string SpecialEvents { get; set; }

        public string LivingConditions { get; set; }

        public string RelatedPeople { get; set; }

        public string Hobby { get; set; }

        public string Diets { get; set; }

        public string Miscellaneous { get; set; }

        public string Notes { get; set; }

        public bool Anticoagulate { get; set; }

        public string Allergies { get; set; }
        
        /// <summary>
        /// Nullable, so a missing factor is kept distinct from zero.
        /// </summary>
        public int? MobilityFactor { get; set; }
        

        public int StaffId { get; set; }

        /// <summary>
        /// Stored as an int even though the constructor receives it as a string.
        /// </summary>
        public int CodeTrans { get; set; }

        public bool IsNew { get; set; }

        public bool IsChanged { get; set; }
        

        
        public Biography() {
        }

        /// <summary>
        /// Many parameters in a row share the type string or DateTime?, so swapping two arguments
        /// still compiles and silently fills the wrong fields. Note the order: the three sibling
        /// names come before the three sibling death dates, and likewise for the children. The
        /// transfer code comes before staffId.
        /// </summary>
        public Biography(int id, int patientId, string father, DateTime? fatherDeathDate,
            string fatherProfession, string mother, DateTime? motherDeathDate, string motherProfession,
            string visa, DateTime date, string sibling1, string sibling2, string sibling3,
            DateTime? sibling1DeathDate, DateTime? sibling2DeathDate, DateTime? sibling3DeathDate,
            string child1, string child2, string child3,
            DateTime? child1DeathDate, DateTime? child2DeathDate, DateTime? child3DeathDate,
            string childhood, string schoolEducation, string formativeContemporaryEvents,
            string marriage, string houseMovings, string specialEvents, string livingConditions,
            string relatedPeople, string hobby, string diets, string miscellaneous, string notes,
            bool anticoagulate, string allergies, int? mobilityFactor, string codtr, int staffId) {
            Id = id;
            PatientId = patientId;
            Father = father;
            FatherDeathDate = fatherDeathDate;
            FatherProfession = fatherProfession;
            Mother = mother;
            MotherDeathDate = motherDeathDate;
            MotherProfession = motherProfession;
            Visa = visa;
            Date = date;
            Sibling1 = sibling1;
            Sibling2 = sibling2;
            Sibling3 = sibling3;
            Sibling1DeathDate = sibling1DeathDate;
            Sibling2DeathDate = sibling2DeathDate;
            Sibling3DeathDate = sibling3DeathDate;
            Child1 = child1;
            Child2 = child2;
            Child3 = child3;
            Child1DeathDate = child1DeathDate;
            Child2DeathDate = child2DeathDate;
            Child3DeathDate = child3DeathDate;
            Childhood = childhood;
            SchoolEducation = schoolEducation;
            FormativeContemporaryEvents = formativeContemporaryEvents;
            Marriage = marriage;
            HouseMovings = houseMovings;
            SpecialEvents = specialEvents;
            LivingConditions = livingConditions;
            RelatedPeople = relatedPeople;
            Hobby = hobby;
            Diets = diets;
            Miscellaneous = miscellaneous;
            Notes = notes;
            Anticoagulate = anticoagulate;
            Allergies = allergies;
            MobilityFactor = mobilityFactor;
            // int.Parse is not guarded here, so a null, empty or non-numeric codtr throws and no
            // Biography is created. For example, "3" becomes 3, but "" throws a FormatException.
            CodeTrans = int.Parse(codtr);
            StaffId = staffId;
        }
    }
}
