using System;
using Garvifen.BusinessObjects.KioskApi.Contracts.Responses;
using Garvifen.BusinessObjects.KioskApi.Contracts.Responses.Update;

namespace Interfaces.ClientService
{
    /// <summary>
    /// The kiosk API server's update calls. Each use is disposed after its calls.
    /// </summary>
    public interface IUpdatesService : IDisposable
    {
        KioskToInfo GetKioskToInfoZip();
        ActualSoftVersionsListResponse GetActualSoftVersionsListResponseZip(int count);
        KioskApiResponse<PaymentMethods> GetPaymentMethods(string posSerial);
    }
}
