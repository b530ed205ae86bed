/*
 * Main sets up the program's modules, runs each job once and prints what each returns. A
 * StorageManager is initialized and registered first. A KioskApiServer is then filled with a
 * maintenance date, four Watchdog versions and the payment methods of one POS serial. Next comes a
 * PaymentMethodsDatabase, registered under both payment interfaces. A second SoftVersionPipe uses
 * PipeServerManager's two pipe names in swapped order, so the two pipes answer each other's
 * version requests. The TO date, Watchdog version and payment method jobs then run in turn, and
 * the using block disposes both pipes at the end.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Garvifen.BusinessObjects;
using Garvifen.BusinessObjects.KioskApi.Contracts.Responses.Update;
using Garvifen.Dispatcher.Infrastructure.Features;
using Garvifen.Dispatcher.Infrastructure.Providers;
using Garvifen.Dispatcher.Infrastructure.Providers.Implementations;
using Interfaces.DB;
using Interfaces.Modules;
using LocalStorage;
using PipeServers.Objects.Requests;
using PipeServers.Objects.Responses;
using PipeServers.Pipes;
using PipesServerManager;
using Stubs;
using Utilities;

namespace Example
{
    /// <summary>
    /// Does the kiosk program's part: creates the real classes, joins them with the stand-ins from
    /// stubs/, and runs every job once.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            // The manager is initialized before it is registered, so anything that resolves it
            // finds its storage already loaded.
            var storageManager = new StorageManager();
            storageManager.Initialize();
            DependencyManager.Register(storageManager);

            var server = new KioskApiServer { LastTODate = new DateTime(2026, 11, 20, 10, 30, 0) };
            server.WatchdogVersions.AddRange(new[] { "1.0.0", "1.1.0", "1.2.0", "1.3.0" });
            // Only POS-0001 is known to the server, so the loop below gets one success and one
            // failure for POS-0404.
            server.PaymentMethods["POS-0001"] = new PaymentMethods
            {
                PaymentMethodTypes = new List<PaymentMethodType>
                {
                    new PaymentMethodType { Id = Guid.NewGuid(), Name = "Card" },
                    new PaymentMethodType { Id = Guid.NewGuid(), Name = "Cash" }
                },
                PosPayMethodId = Guid.NewGuid()
            };
            // The database object is registered under both interfaces, so the command's type
            // writes and its mapping refresh reach the same instance.
            DependencyManager.Register<IConnectionManager>(server);
            var database = new PaymentMethodsDatabase();
            DependencyManager.Register<IDBPaymentMethodManager>(database);
            DependencyManager.Register<IPaymentMethodTypeManager>(database);

            using (var pipeServerManager = new PipeServerManager())
            using (var watchdog = new SoftVersionPipe(PipeNames.SoftVersionDispatcher,
                request => new SoftVersion { Version = "1.0.5" }, PipeNames.SoftVersionWatchdog))
            {
                // Registered before the providers are created, so any resolve of
                // IPipeServerManager made by them finds this manager.
                DependencyManager.Register<IPipeServerManager>(pipeServerManager);

                var toDataProvider = new TODataProvider();
                toDataProvider.Initialize();
                // Asks the server even when an earlier run stored a date within the last hour.
                toDataProvider.ForceUpdate();
                // The first callback gets the date stored before the server is asked, and the
                // second gets the loaded date.
                toDataProvider.LoadLastToDate(date => Console.WriteLine("Last TO date, stored before asking the server: " + date),
                    date => Console.WriteLine("Last TO date: " + date));

                var softVersionProvider = new SoftVersionProvider();
                softVersionProvider.Initialize();
                // The actual versions load on a background thread 2 s after Initialize.
                Thread.Sleep(TimeSpan.FromSeconds(4));
                // isActual reports whether the shown version is counted as actual once the
                // server's list is loaded.
                var shown = softVersionProvider.GetWatchdogVersionToShow(out var isActual);
                Console.WriteLine("Watchdog version: " + shown + ", actual: " + isActual);

                var command = new UpdatePaymentMethodsDomainCommand();
                foreach (var posSerial in new[] { "POS-0001", "POS-0404" })
                {
                    // For POS-0404 the result is a failure whose Message names the unregistered
                    // serial, and the database is left untouched.
                    var result = command.Execute(posSerial);
                    Console.WriteLine("Payment methods of " + posSerial + ": " + (result.IsSuccess
                        ? "updated " + result.Value + " types, database holds " + string.Join(", ", database.Mapping.Values)
                          + ", POS payment method id " + database.PosPaymentMethodId
                        : "failed: " + result.Message));
                }

                // The request goes to PipeServerManager's pipe, which answers with the entry
                // assembly's version; ?. prints nothing when no answer came.
                Console.WriteLine("This program's version over the pipe: " + watchdog.GetSoftVersion(new GetSoftVersion())?.Version);
                Console.WriteLine("Storage file: " + storageManager.FullStoragePath);
            }
        }
    }
}
