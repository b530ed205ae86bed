namespace Interfaces.Modules
{
    public interface IPaymentMethodTypeManager
    {
        /// <summary>
        /// Rebuilds the mapping from the payment method types in the database.
        /// </summary>
        void RefreshMappingData();
    }
}
