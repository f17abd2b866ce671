/*
 * Token sync confirmation reply that carries only the inherited status fields.
 */
namespace PeltaVex.Infrastructure.Models.Api.Response
{
    public class ConfirmSyncViaTokenResponse : TallevioBaseResponse
    {
    }
}
