/*
 * Binds one JSON record to two properties through Newtonsoft.Json attributes: "arztnummer" is read
 * as an int and "arztname" as a string.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Import;

public class Arzt : BaseServerDataItem {
   [JsonProperty("arztnummer")]
   public int Arztnummer {
      get;
      set;
   }
   
   [JsonProperty("arztname")]
   public string Arztname {
      get;
      set;
   }
}
