using System.Data.SqlClient;
// Pouziti systemu cachovani a tabulek.
using Quaretix.ValleTra.Misc.Cache;
// Pouziti funkcii pro praci s databazi.
using Quaretix.ValleTra.DatabaseLayer;

namespace Quaretix.ValleTra.MicroCore.Users.Accounts {
	/// <summary>
	/// Prace s uzivatelskimi ucty.
	/// </summary>
	/// <remarks>
	/// This object represents the properties and methods of a AccountTable.
	/// 
	/// <para>
	/// Prace s tabulkou uzivatelskych ucty. Muzou to byt jak ucty pracovniku,
	/// tak ucty zakazniku nebo jinych typu entit v tomto systemu.
	/// </para>
	/// </remarks>
	public partial class AccountModule {

    }
}
