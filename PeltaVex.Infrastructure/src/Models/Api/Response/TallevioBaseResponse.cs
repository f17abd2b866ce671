/*
 * Base of the API reply models: a success flag and error details. IsSuccess is virtual so
 * subclasses can derive it.
 */
using PeltaVex.Infrastructure.Enums;


namespace PeltaVex.Infrastructure.Models.Api.Response
{
    public class TallevioBaseResponse
    {
        public virtual bool IsSuccess { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public TallevioError ErrorType { get; set; }
    }
}
