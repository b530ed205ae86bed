/*
 * Round-trip tests of StorageManager's XML file. The first saves typed values and checks that a
 * new manager reads them back with their types, and that removed keys stay gone. The second lowers
 * the stored version and then writes text that is not XML. It checks that the next Initialize
 * migrates the first file, keeping its settings, and replaces the second with fresh storage at the
 * current version.
 */
using System;
using System.IO;
using System.Xml.Linq;
using LocalStorage;
using Xunit;

namespace Tests
{
    public class StorageTests
    {
        private static StorageManager Initialized()
        {
            var manager = new StorageManager();
            manager.Initialize();
            return manager;
        }

        /// <summary>
        /// Reads the Version element straight from the file, so the check covers what was written
        /// and not the in-memory object.
        /// </summary>
        private static int VersionInFile(StorageManager manager)
        {
            return (int)XElement.Load(manager.FullStoragePath).Element("Version");
        }

        [Fact]
        public void SavedValues_AreReadBackWithTheirTypes()
        {
            // A new manager serves only to get the path, and deleting the file makes the test
            // start without stored data.
            File.Delete(new StorageManager().FullStoragePath);
            var date = new DateTime(2026, 11, 30, 8, 15, 0);
            var manager = Initialized();
            manager.Storage.AdditionalInfo.SetValue("LastToDate", date);
            manager.Storage.AfterStart.SetValue("LastExitCode", "0");
            manager.Storage.AfterStart.SetValue("Removed", "x");
            manager.Storage.AfterStart.RemoveValue("Removed");
            manager.Save();

            var storage = Initialized().Storage;
            Assert.Equal(date, storage.AdditionalInfo.Value<DateTime>("LastToDate"));
            Assert.Equal("0", storage.AfterStart.GetValue<string>("LastExitCode"));
            Assert.Null(storage.AfterStart.GetValue<string>("Removed"));
            // The stored value is a string, so asking for a DateTime yields null rather than a
            // conversion.
            Assert.Null(storage.AfterStart.Value<DateTime>("LastExitCode"));
            Assert.Equal(Storage.CurrentVersion, storage.Version);
        }

        [Fact]
        public void OldOrBrokenFiles_AreBroughtToTheCurrentVersion()
        {
            var old = Initialized();
            // Saved with a version one below the current one, so the next Initialize treats the
            // file as old.
            old.Storage.Version = Storage.CurrentVersion - 1;
            old.Storage.Settings.SetValue("Kept", "yes");
            old.Save();

            var migrated = Initialized();
            Assert.Equal("yes", migrated.Storage.Settings.GetValue<string>("Kept"));
            Assert.Equal(Storage.CurrentVersion, VersionInFile(migrated));

            // Text that is not XML, so the next Initialize can't load the file and starts from
            // empty storage.
            File.WriteAllText(migrated.FullStoragePath, "not xml");
            var replaced = Initialized();
            Assert.Null(replaced.Storage.Settings.GetValue<string>("Kept"));
            Assert.Equal(Storage.CurrentVersion, VersionInFile(replaced));
        }
    }
}
