using System.Collections;
using Quaretix.ValleTra.MicroCore.Bases;

namespace Quaretix.ValleTra.MicroCore.Bases
{
	/// <summary>
	/// Základní modul seznamu objektů
	/// </summary>
	public class ListModule : BaseModule
	{
		#region Constructors
		public ListModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}

		#endregion

		#region Finding
		public int ListCountItems(ArrayList inpLevelIDList, ref int outCount)
		{
			int result = 0;
			return result;
		}

		public int ListFind()
		{
			int result = 0;
			return result;
		}

		public int ListRead(ArrayList inpCompOfProductIDList, ref int outCompOfProductID)
		{
			int result = 0;
			return result;
		}
		#endregion

		#region Adding methods
		public int ListAddList(ArrayList inpProductComponentIDList, ref ArrayList outProductComponentIDList)
		{
			int result = 0;
			return result;
		}
		#endregion
	}
}
