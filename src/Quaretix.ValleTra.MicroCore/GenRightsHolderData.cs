/*
 * Extends GenISObjectData with one RightsHolderData field, which the constructor leaves null.
 */
using System.Data.SqlClient;

using Quaretix.ValleTra.MicroCore.Users.Rights;

namespace Quaretix.ValleTra.MicroCore
{
	public class GenRightsHolderData : GenISObjectData
	{
		public RightsHolderData RightsHolderData;

		public GenRightsHolderData()
		{
		}
	}
}
