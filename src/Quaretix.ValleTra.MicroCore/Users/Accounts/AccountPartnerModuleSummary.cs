using System.Data.SqlClient;
// Pouziti globalnich atributu
// Pouziti cachovani
using Quaretix.ValleTra.Misc.Cache;
//Pouziti datovych vrstev
using Quaretix.ValleTra.DatabaseLayer;
// Pouziti DA modulu

namespace Quaretix.ValleTra.MicroCore.Users.Accounts
{
	/// <summary>
	/// Pripirazuje ukoly do teamu zorika ValleTra a jeho partneru podle dat zaslanych ze systemu LANRALIX
	/// </summary>
	public partial class AccountPartnerModule
	{
	}
}
