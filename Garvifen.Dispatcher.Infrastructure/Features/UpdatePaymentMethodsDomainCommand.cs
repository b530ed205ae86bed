/*
 * Pulls the payment method list for a terminal serial from the remote updates service, stores it
 * in the local database and then reloads the in-memory payment-type mapping. Execute reports
 * success with the count returned by the database update, or failure with the service or exception
 * message and a count of zero. The three collaborators come from DependencyManager in the
 * constructor, so they must be registered before an instance is created.
 */
using Interfaces.ClientService;
using Interfaces.DB;
using Interfaces.Modules;
using log4net;
using Garvifen.BusinessObjects;
using Garvifen.Dispatcher.Domain.Features;
using System;
using Utilities;
using Utilities.ExtensionHelpers;

namespace Garvifen.Dispatcher.Infrastructure.Features
{
    /// <summary>
    /// Действие по обновлению методов оплаты терминала
    /// </summary>
    public class UpdatePaymentMethodsDomainCommand : IUpdatePaymentMethodsDomainCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger("UpdatePaymentMethodsDomainCommand");

        private readonly IDBPaymentMethodManager _dbManager;
        private readonly IConnectionManager _client;
        private readonly IPaymentMethodTypeManager _paymentMethodTypeManager;

        public UpdatePaymentMethodsDomainCommand()
        {
            // Resolved once per instance at construction; every Execute call reuses the same three
            // objects.
            _client = DependencyManager.Resolve<IConnectionManager>();
            _dbManager = DependencyManager.Resolve<IDBPaymentMethodManager>();
            _paymentMethodTypeManager = DependencyManager.Resolve<IPaymentMethodTypeManager>();
        }

        public DomainCommandResult<int> Execute(string newPosSerial)
        {
            try
            {
                Logger.Info("GetPaymentMethods... Pos Serial = " + newPosSerial);
                var result = _client.UpdatesService.GetPaymentMethods(newPosSerial);

                // A service-level error returns before any database write, so the local data stays
                // as it was.
                if (result.Error)
                {   //Обработка ошибок
                    Logger.Error($"{result.ErrorInfo.StatusCode} {result.ErrorInfo.RawResponse}");
                    return new DomainCommandResult<int>(false, 0, result.ErrorInfo.Message);
                }
        
                Logger.Info($"GetPaymentMethods completed. Получено {result.Data.PaymentMethodTypes.Count} методов, " + $"PosPaymentMethodId = {result.Data.PosPayMethodId}");

                // Stays zero when the service sends no types: the call still succeeds, reports
                // zero and leaves the stored types untouched.
                var states = 0;
                if (!result.Data.PaymentMethodTypes.IsEmpty())
                {
                    states = _dbManager.UpdatePaymentMethodTypes(result.Data.PaymentMethodTypes);
                }
                if (result.Data.PosPayMethodId != null)
                {
                    _dbManager.UpdatePosPaymentMethodId((Guid)result.Data.PosPayMethodId);
                }
                // Runs after both writes so the mapping is rebuilt from the data just saved; it
                // also runs when nothing was written.
                _paymentMethodTypeManager.RefreshMappingData();
                return new DomainCommandResult<int>(true, states, null);
            }
            catch (Exception exc)
            {
                // Any failure, including one in the database writes or the mapping refresh, is
                // logged and turned into a failed result instead of propagating to the caller.
                Logger.Error(exc.Message);
                return new DomainCommandResult<int>(false, 0, exc.Message);
            }
        }
    }
}
