using System;

namespace Garvifen.BusinessObjects
{
    /// <summary>
    /// A payment method type that the kiosk API server sends for a POS terminal.
    /// </summary>
    public class PaymentMethodType
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
