// Stand-in for the kiosk's database of payment methods: it keeps what it is given in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Garvifen.BusinessObjects;
using Interfaces.DB;
using Interfaces.Modules;

namespace Stubs
{
    public class PaymentMethodsDatabase : IDBPaymentMethodManager, IPaymentMethodTypeManager
    {
        public List<PaymentMethodType> PaymentMethodTypes { get; } = new List<PaymentMethodType>();

        public Guid? PosPaymentMethodId { get; private set; }

        /// <summary>
        /// Type name by type id, as of the last RefreshMappingData.
        /// </summary>
        public Dictionary<Guid, string> Mapping { get; private set; } = new Dictionary<Guid, string>();

        public int UpdatePaymentMethodTypes(List<PaymentMethodType> paymentMethodTypes)
        {
            var changed = 0;
            foreach (var type in paymentMethodTypes)
            {
                var stored = PaymentMethodTypes.Find(t => t.Id == type.Id);
                if (stored == null)
                    PaymentMethodTypes.Add(new PaymentMethodType { Id = type.Id, Name = type.Name });
                else if (stored.Name != type.Name)
                    stored.Name = type.Name;
                else
                    continue;
                changed++;
            }
            return changed;
        }

        public void UpdatePosPaymentMethodId(Guid posPaymentMethodId)
        {
            PosPaymentMethodId = posPaymentMethodId;
        }

        public void RefreshMappingData()
        {
            Mapping = PaymentMethodTypes.ToDictionary(t => t.Id, t => t.Name);
        }
    }
}
