/*
 * Plain data holder for one record with public get/set properties and no behaviour. The count
 * values are int and the others, including every remark and extension field, are string. Its aenid
 * is an int, while FallProtocoll declares aenid as a string, so the same key takes a different
 * type in each class.
 */
namespace PeltaVex.Core.Models.Rest
{
    public class VitalValues
    {
        public int id { get; set; }
        public int patientnummer { get; set; }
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
        public int aenid { get; set; }
        public string codtr { get; set; }
    }
}
