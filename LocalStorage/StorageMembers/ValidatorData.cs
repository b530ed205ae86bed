using LocalStorage.StorageMembers.BaseMember;

namespace LocalStorage.StorageMembers
{
	/// <summary>
	/// Has no members of its own; values live in inherited Properties.
	/// </summary>
	public class ValidatorData:BaseStorageMember
	{ 	
		#region .ctor

		public ValidatorData() // це для збереження валідності xml сховища
		{
		}

		#endregion
	}
}
