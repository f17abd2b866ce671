/*
 * Binds a JSON record with an int "code" and a nullable string "bezeichnung" to two properties
 * through Newtonsoft.Json attributes.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Import;

public class Hilfsmittel : BaseServerDataItem {
   [JsonProperty("code")]
   public int Code {
      get;
      set;
   }
   
   [JsonProperty("bezeichnung")]
   public string? Bezeichnung {
      get;
      set;
   }
}
