using System;
using System.Collections.Generic;
using Garvifen.BusinessObjects;

namespace Interfaces.DB
{
    public interface IDBPaymentMethodManager
    {
        /// <summary>
        /// Returns how many types were added or changed.
        /// </summary>
        int UpdatePaymentMethodTypes(List<PaymentMethodType> paymentMethodTypes);
        void UpdatePosPaymentMethodId(Guid posPaymentMethodId);
    }
}
