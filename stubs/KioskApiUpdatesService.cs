// Stand-in for the kiosk API server's update calls: it answers from its KioskApiServer's data.
using System;
using System.Linq;
using System.Net;
using Garvifen.BusinessObjects.KioskApi.Contracts.Responses;
using Garvifen.BusinessObjects.KioskApi.Contracts.Responses.Update;
using Interfaces.ClientService;

namespace Stubs
{
    public class KioskApiUpdatesService : IUpdatesService
    {
        private readonly KioskApiServer _server;

        public KioskApiUpdatesService(KioskApiServer server)
        {
            _server = server;
        }

        public KioskToInfo GetKioskToInfoZip()
        {
            return new KioskToInfo { LastTODate = _server.LastTODate };
        }

        /// <summary>
        /// count is read as how many of the newest released versions are still actual.
        /// </summary>
        public ActualSoftVersionsListResponse GetActualSoftVersionsListResponseZip(int count)
        {
            return new ActualSoftVersionsListResponse
            {
                SoftVersions = _server.WatchdogVersions.OrderByDescending(Version.Parse).Take(count).ToList()
            };
        }

        public KioskApiResponse<PaymentMethods> GetPaymentMethods(string posSerial)
        {
            if (_server.PaymentMethods.TryGetValue(posSerial, out var data))
                return new KioskApiResponse<PaymentMethods> { Data = data };

            var message = "POS terminal " + posSerial + " is not registered";
            return new KioskApiResponse<PaymentMethods>
            {
                Error = true,
                ErrorInfo = new ErrorInfo
                {
                    StatusCode = HttpStatusCode.NotFound,
                    Message = message,
                    RawResponse = "{\"message\":\"" + message + "\"}"
                }
            };
        }

        public void Dispose()
        {
        }
    }
}
