using LocalStorage.StorageMembers.BaseMember;

namespace LocalStorage.StorageMembers
{
	/// <summary>
	/// Has no members of its own; values live in inherited Properties.
	/// </summary>
	public class AdditionalInfo: BaseStorageMember
	{

		#region .ctor

		public AdditionalInfo() // це для збереження валідності xml сховища
		{
		}

		#endregion
	}
}
