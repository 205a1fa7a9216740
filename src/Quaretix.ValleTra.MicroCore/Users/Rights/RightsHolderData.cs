/*
 * Wraps one RightsHolderAttributes; only the AsEmpty constructor creates it, otherwise
 * RightsHolder stays null.
 */
namespace Quaretix.ValleTra.MicroCore.Users.Rights
{
	/// <summary>
	/// Summary description for RightsHolderData.
	/// </summary>
	public class RightsHolderData: BaseData
	{
		public RightsHolderAttributes RightsHolder;
		public RightsHolderData()
		{
		}
		public RightsHolderData(bool AsEmpty)
		{
			if (AsEmpty)
			{
				RightsHolder = new RightsHolderAttributes();
			}
		}
	}
}
