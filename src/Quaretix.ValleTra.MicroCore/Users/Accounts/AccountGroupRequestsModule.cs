/*
 * Holds account group request methods for IS object rights and for assigning a price list; each
 * method shown returns the INITIALIZED code.
 */
namespace Quaretix.ValleTra.MicroCore.Users.Accounts
{
	using System.Data.SqlClient;

	using Quaretix.ValleTra.Misc;
	using Quaretix.ValleTra.Misc.Logging;
	using Quaretix.ValleTra.MicroCore;
	using Quaretix.ValleTra.MicroCore.Bases;
	using Quaretix.ValleTra.MicroCore.Catalogue.Prices;
	using Quaretix.ValleTra.MicroCore.Users.Rights;
	using Quaretix.ValleTra.MicroCore.Users.Logging;

	public class AccountGroupRequestsModule : BaseModule
	{
		/// <summary>
		/// Passes the MicroCore module to BaseModule, like the other modules do.
		/// </summary>
		public AccountGroupRequestsModule(MicroCoreModule inMicroCoreModule):base(inMicroCoreModule)
		{
		}

		// =================================================================
		private int AddRightsToISObjectToAccountGroupReq()
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================
		private int UpdateAccountGpRightsToISObjectReq()
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================
		// assigns price list to specified account group
		//
		private int AssignPriceListToAccountGroupReq()
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}
	}
}
