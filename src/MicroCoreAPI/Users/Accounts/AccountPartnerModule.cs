using System.Data.SqlClient;
// Pouziti globalnich atributu
using Quaretix.Interfaces;
using LANRALIX.BusinessConfig;
// Pouziti cachovani
using Quaretix.ValleTra.Misc.Cache;
//Pouziti datovych vrstev
using Quaretix.ValleTra.DatabaseLayer;
// Pouziti DA modulu
using Quaretix.Interfaces.DataAccess.SQL;

namespace Quaretix.ValleTra.MicroCore.Users.Accounts
{
	/// <summary>
	/// Pripirazuje ukoly do teamu zorika ValleTra a jeho partneru podle dat zaslanych ze systemu LANRALIX
	/// </summary>
	public class AccountPartnerModule : BaseModule
	{
        public AccountPartnerModule(MicroCoreModule inMicroCoreModule) : base (inMicroCoreModule) {}
	}
}
