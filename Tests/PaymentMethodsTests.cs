/*
 * Tests of UpdatePaymentMethodsDomainCommand against a KioskApiServer and a PaymentMethodsDatabase
 * that each test registers anew. The server knows POS-1 with two types and a POS payment method
 * id. One test checks that a known serial writes both types and the id. The other checks that an
 * unknown serial fails without writing anything. It also checks that an empty type list still
 * succeeds with 0 and keeps what an earlier update stored.
 */
using System;
using System.Collections.Generic;
using Garvifen.BusinessObjects;
using Garvifen.BusinessObjects.KioskApi.Contracts.Responses.Update;
using Garvifen.Dispatcher.Infrastructure.Features;
using Interfaces.DB;
using Interfaces.Modules;
using Stubs;
using Utilities;
using Xunit;

namespace Tests
{
    public class PaymentMethodsTests
    {
        private readonly KioskApiServer _server = new KioskApiServer();
        private readonly PaymentMethodsDatabase _database = new PaymentMethodsDatabase();
        private readonly PaymentMethods _posMethods = new PaymentMethods
        {
            PaymentMethodTypes = new List<PaymentMethodType>
            {
                new PaymentMethodType { Id = Guid.NewGuid(), Name = "Card" },
                new PaymentMethodType { Id = Guid.NewGuid(), Name = "Cash" }
            },
            PosPayMethodId = Guid.NewGuid()
        };

        /// <summary>
        /// xUnit builds a new instance for each test, and each later Register replaces the earlier
        /// one, so every test starts with an empty database.
        /// </summary>
        public PaymentMethodsTests()
        {
            _server.PaymentMethods["POS-1"] = _posMethods;
            DependencyManager.Register<IConnectionManager>(_server);
            DependencyManager.Register<IDBPaymentMethodManager>(_database);
            DependencyManager.Register<IPaymentMethodTypeManager>(_database);
        }

        [Fact]
        public void Execute_WritesThePosTerminalsPaymentMethods()
        {
            var result = new UpdatePaymentMethodsDomainCommand().Execute("POS-1");

            Assert.True(result.IsSuccess);
            // Value is the count of added or changed types, 2 here for Card and Cash.
            Assert.Equal(2, result.Value);
            Assert.Equal(_posMethods.PosPayMethodId, _database.PosPaymentMethodId);
            Assert.Equal(new[] { "Card", "Cash" }, _database.Mapping.Values);
        }

        [Fact]
        public void ServerErrorsAndEmptyLists_LeaveTheDatabaseAsItWas()
        {
            var unknown = new UpdatePaymentMethodsDomainCommand().Execute("POS-2");
            Assert.False(unknown.IsSuccess);
            Assert.Equal("POS terminal POS-2 is not registered", unknown.Message);
            Assert.Empty(_database.PaymentMethodTypes);
            Assert.Null(_database.PosPaymentMethodId);

            // A successful run first, so the empty update below has stored data that it must not
            // clear.
            new UpdatePaymentMethodsDomainCommand().Execute("POS-1");
            // The new entry has an empty type list and a null PosPayMethodId.
            _server.PaymentMethods["POS-1"] = new PaymentMethods { PaymentMethodTypes = new List<PaymentMethodType>() };
            var empty = new UpdatePaymentMethodsDomainCommand().Execute("POS-1");
            Assert.True(empty.IsSuccess);
            Assert.Equal(0, empty.Value);
            // The two types from the earlier run stay, and so does the id, since the new reply's
            // id was null.
            Assert.Equal(2, _database.PaymentMethodTypes.Count);
            Assert.Equal(_posMethods.PosPayMethodId, _database.PosPaymentMethodId);
        }
    }
}
