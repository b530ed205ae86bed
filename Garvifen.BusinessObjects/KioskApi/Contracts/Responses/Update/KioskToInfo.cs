using System;

namespace Garvifen.BusinessObjects.KioskApi.Contracts.Responses.Update
{
    /// <summary>
    /// The kiosk's last maintenance (TO). DateTime.MinValue when none is recorded.
    /// </summary>
    public class KioskToInfo
    {
        public DateTime LastTODate { get; set; }
    }
}
