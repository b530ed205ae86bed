/*
 * Details of a failed kiosk API reply: its HTTP status, message and raw response text.
 */
using System.Net;

namespace Garvifen.BusinessObjects.KioskApi.Contracts.Responses
{
    public class ErrorInfo
    {
        public HttpStatusCode StatusCode { get; set; }
        public string Message { get; set; }
        public string RawResponse { get; set; }
    }
}
