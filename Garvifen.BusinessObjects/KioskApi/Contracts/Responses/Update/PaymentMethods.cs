using System;
using System.Collections.Generic;

namespace Garvifen.BusinessObjects.KioskApi.Contracts.Responses.Update
{
    /// <summary>
    /// The payment method types of a POS terminal and its own payment method id, which may be null.
    /// </summary>
    public class PaymentMethods
    {
        public List<PaymentMethodType> PaymentMethodTypes { get; set; }
        public Guid? PosPayMethodId { get; set; }
    }
}
