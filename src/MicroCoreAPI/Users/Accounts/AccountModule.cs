using System.Data.SqlClient;
// Pouziti systemu cachovani a tabulek.
using Quaretix.Interfaces;
using Quaretix.ValleTra.Misc.Cache;
// Pouziti funkcii pro praci s databazi.
using Quaretix.ValleTra.DatabaseLayer;
using LANRALIX.BusinessConfig;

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
	public class AccountModule:BaseModule {

		#region Konstruktory
		/// <summary>
		/// inicializace
		/// </summary>
		/// <param name="inMicroCoreModule"></param>
		public AccountModule(MicroCoreModule inMicroCoreModule):base(inMicroCoreModule) { }
		#endregion
    }
}
