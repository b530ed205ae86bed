/*
 * The kiosk API server's list of actual software versions, as version strings.
 */
using System.Collections.Generic;

namespace Garvifen.BusinessObjects.KioskApi.Contracts.Responses.Update
{
    public class ActualSoftVersionsListResponse
    {
        public List<string> SoftVersions { get; set; }
    }
}
