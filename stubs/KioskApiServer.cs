// Stand-in for the kiosk API server, which can't be had here: it answers from the data that its
// caller gives it.
using System;
using System.Collections.Generic;
using Garvifen.BusinessObjects.KioskApi.Contracts.Responses.Update;
using Interfaces.ClientService;
using Interfaces.Modules;

namespace Stubs
{
    public class KioskApiServer : IConnectionManager
    {
        /// <summary>
        /// DateTime.MinValue while no maintenance is recorded.
        /// </summary>
        public DateTime LastTODate { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Every released version of the Watchdog.
        /// </summary>
        public List<string> WatchdogVersions { get; } = new List<string>();

        /// <summary>
        /// The payment methods of each known POS serial.
        /// </summary>
        public Dictionary<string, PaymentMethods> PaymentMethods { get; } = new Dictionary<string, PaymentMethods>();

        public IUpdatesService UpdatesService
        {
            get { return new KioskApiUpdatesService(this); }
        }
    }
}
