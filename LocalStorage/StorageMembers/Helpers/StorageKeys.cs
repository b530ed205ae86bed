namespace LocalStorage.StorageMembers.Helpers
{
	/// <summary>
	/// Keys for AfterStart Properties. Changing a string leaves values already saved under the old
	/// key unreachable.
	/// </summary>
	public static class StorageKeys
	{
		#region AfterStart properties names
		/// <summary>
		///  Key: код, котрим закінчив роботу попередній сеанс програми
		/// </summary>
		public const string LastExitCode = "LastExitCode";
		/// <summary>
		/// Key: Число з останньої резервної копії (щоб не резервувати кожен запуск)
		/// </summary>
		public const string LastBackupSettingsTime = "LastBackupSettingsTime";
		public const string SettingsBackup = "SettingsBackup";
        public const string OnNeedSearchPos = "OnNeedSearchPos";
		#endregion
	}
}
