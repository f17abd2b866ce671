/*
 * Holds one ein_ausfuhr entry for RootObjectExport, pairing float einfuhr and ausfuhr amounts with
 * their kind and remark strings.
 */
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Export;

public class ImportExportDataExport : BaseServerDataIdItem
{ 
 public int nr { get; set; } 
 public int patientnummer { get; set; } 
 public string datum { get; set; } 
 public float einfuhr { get; set; } 
 public float ausfuhr { get; set; } 
 public string einfuhrart { get; set; } 
 public string ausfuhrart { get; set; } 
 public string einfuhr_bem { get; set; } 
 public string ausfuhr_bem { get; set; } 
 /// <summary>
 /// aenid is a string here, whereas Biography and VitalValuesExport declare it as int.
 /// </summary>
 public string aenid { get; set; } 
     public float aktueller_bedarf { get; set; } 
 }
