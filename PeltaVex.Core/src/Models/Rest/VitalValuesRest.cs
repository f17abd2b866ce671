/*
 * Flat transfer record for one set of vital values for a patient, with no logic beyond an empty
 * constructor.
 */
using PeltaVex.Core.Database;

namespace PeltaVex.Core.Models.Rest
{
    public class VitalValuesRest
    {
        public int id { get; set; }
        public int patientnummer { get; set; }
        /// <summary>
        /// Only id, patientnummer, puls, blutdruck_sys, blutdruck_dia, stuhlgang and aenid are
        /// ints. zeitpunkt and the other values, such as temperatur and gewicht, are strings, so
        /// nothing is parsed or range-checked here.
        /// </summary>
        public string zeitpunkt { get; set; }
        public int puls { get; set; }
        public string puls_bem { get; set; }
        public string temperatur { get; set; }
        public string temperatur_bem { get; set; }
        public int blutdruck_sys { get; set; }
        public int blutdruck_dia { get; set; }
        public string blutdruck_bem { get; set; }
        public string blutzucker { get; set; }
        public string blutzucker_bem { get; set; }
        public string gewicht { get; set; }
        public string gewicht_bem { get; set; }
        public string groesse { get; set; }
        public int stuhlgang { get; set; }
        public string reserveart1 { get; set; }
        public string reserveart2 { get; set; }
        public string reserveart3 { get; set; }
        public string reserve_bem { get; set; }
        public string extension1 { get; set; }
        public string extension2 { get; set; }
        public string extension3 { get; set; }
        /// <summary>
        /// An int here, whereas WoundDoku declares aenid as a string.
        /// </summary>
        public int aenid { get; set; }
        public string codtr { get; set; }

        public VitalValuesRest()
        {
        }
    }
}
