namespace Garvifen.BusinessObjects.KioskApi.Contracts.Responses
{
    /// <summary>
    /// A reply of the kiosk API server: Data when Error is false, else ErrorInfo.
    /// </summary>
    public class KioskApiResponse<TData>
    {
        public bool Error { get; set; }
        public ErrorInfo ErrorInfo { get; set; }
        public TData Data { get; set; }
    }
}
