/*
 * Extends TallevioBaseResponse with a list of PushMessage items. The list has no initializer, so
 * it stays null until something assigns it.
 */
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Models.Api.Response;

namespace PeltaVex.Core.Models.Api.Response;

public class GetPushResponse : TallevioBaseResponse {
   public List<PushMessage> Messages { get; set; }
}
