using LocalStorage.StorageMembers.BaseMember;

namespace LocalStorage.StorageMembers
{
	/// <summary>
	/// Has no members of its own; values live in inherited Properties.
	/// </summary>
	public class Settings: BaseStorageMember
	{
		
		#region .ctor

		public Settings() // це для збереження валідності xml сховища
		{
		}

		#endregion //.ctor
	}
}
