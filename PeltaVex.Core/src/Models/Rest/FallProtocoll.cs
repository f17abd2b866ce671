/*
 * Plain data holder for one record: each property is a public get/set with no logic, and since
 * none carries a JSON attribute, Newtonsoft.Json matches each to a key of the same name, ignoring
 * case by default. The properties id, patientnummer, hausarzt, notfallarzt and spital are int, and
 * all the others are string. A missing int key therefore reads as 0, and a missing string key
 * reads as null.
 */
using Newtonsoft.Json;

namespace PeltaVex.Core.Models.Rest
{
    public class FallProtocoll
    {
        public int id { get; set; }
        public string codtr { get; set; }
        public int patientnummer { get; set; }
        public string sturzzeitpunkt { get; set; }
        public string sturzort_st { get; set; }
        public string sturzort_bem { get; set; }
        public string sturzart_st { get; set; }
        public string sturzart_bem { get; set; }
        public string sturzursache_st { get; set; }
        public string sturzursache_bem { get; set; }
        public string verletzart_st { get; set; }
        public string verletzart_bem { get; set; }
        public string arztbericht { get; set; }
        public string schuhwerk_st { get; set; }
        public string sturzbeschreibung { get; set; }
        public string extension1 { get; set; }
        public string extension2 { get; set; }
        public string extension3 { get; set; }
        public string bettgitter { get; set; }
        public string rollen { get; set; }
        public string aenid { get; set; }
        public string verletzungsort { get; set; }
        public string verletzungsort_bem { get; set; }
        public string arztinfo { get; set; }
        public string massnahmen { get; set; }
        public string schuhwerk_bem { get; set; }
        public string schutzmassnahmen { get; set; }
        public string schutzmassnahmen_bem { get; set; }
        public string hilfsmittel { get; set; }
        public string hilfsmittel_bem { get; set; }
        /// <summary>
        /// This and the next three int fields default to 0, so a record without these keys cannot
        /// be told apart from one sent with 0.
        /// </summary>
        public int hausarzt { get; set; }
        public int notfallarzt { get; set; }
        public string spitaleinweisung { get; set; }
        public int spital { get; set; }
        public string ang_informiert { get; set; }
        public string ang_informiert_bem { get; set; }
        public string zeugen { get; set; }
        public string zeugen_bem { get; set; }
    }
}
