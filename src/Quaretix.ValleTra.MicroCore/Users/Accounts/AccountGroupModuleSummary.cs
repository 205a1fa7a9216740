namespace Quaretix.ValleTra.MicroCore.Users.Accounts {
	/// <summary>
	/// Prace s uzivatelskimi ucty.
	/// </summary>
	/// <remarks>
	/// This object represents the properties and methods of a AccUsrGroupTable.
	/// 
	/// <para>
	/// Prace s tabulkou uzivatelskych skupin. 
	/// </para>
	/// </remarks>
	public partial class AccountGroupModule {
    }
}
