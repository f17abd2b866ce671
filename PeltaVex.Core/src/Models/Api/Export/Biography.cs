/*
 * Carries one biography record for export as flat settable properties on top of
 * BaseServerDataIdItem, and RootObjectExport gathers these records into its biografie array. Most
 * fields are strings, so datum and similar values pass through as whatever text they hold, with no
 * parsing.
 */
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Export;

public class Biography : BaseServerDataIdItem
{ 
 /// <summary>
 /// patientnummer is a non-nullable int, so a record that never sets it holds 0 rather than null.
 /// </summary>
 public int patientnummer { get; set; } 
 public string vater { get; set; } 
 public string verst_v { get; set; } 
 public string beruf_vater { get; set; } 
 public string mutter { get; set; } 
 public string verst_m { get; set; } 
 public string beruf_mutter { get; set; } 
 public string visum { get; set; } 
 public string datum { get; set; } 
 /// <summary>
 /// Siblings and children come in fixed numbered triples, so there is no slot for a fourth of
 /// either.
 /// </summary>
 public string geschwister_1 { get; set; } 
 public string geschwister_2 { get; set; } 
 public string geschwister_3 { get; set; } 
 public string verst_g1 { get; set; } 
 public string verst_g2  { get; set; } 
 public string verst_g3  { get; set; } 
 public string kind_1  { get; set; } 
 public string kind_2  { get; set; } 
 public string kind_3  { get; set; } 
 public string kind_1_bemerkung  { get; set; } 
 public string kind_2_bemerkung  { get; set; } 
 public string kind_3_bemerkung  { get; set; } 
 public string verst_k1  { get; set; } 
 public string verst_k2  { get; set; } 
 public string verst_k3  { get; set; } 
 public string kindheit  { get; set; } 
 public string bildung  { get; set; } 
 public string zeitgeschehen  { get; set; } 
 public string ehe  { get; set; } 
 public string umzuege  { get; set; } 
 public string ereignisse  { get; set; } 
 public string wohnverhaeltnis  { get; set; } 
 public string bezugspersonen  { get; set; } 
 public string hobby  { get; set; } 
 public string essgewohnheiten  { get; set; } 
 public string sonstiges  { get; set; } 
 public string notiz  { get; set; } 
 /// <summary>
 /// blut is a plain int and cannot be null, while mobilitaetsfaktor is int? and can stay unset as
 /// null.
 /// </summary>
 public int blut { get; set; } 
 public string allergien  { get; set; } 
 public int? mobilitaetsfaktor { get; set; } 
 public string fluessigkeit  { get; set; } 
 public string extension5  { get; set; } 
 public string extension6  { get; set; } 
     public int aenid { get; set; }
 }
