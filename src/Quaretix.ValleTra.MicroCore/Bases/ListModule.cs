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
			outCount = inpLevelIDList.Count;
			result = (int)RESULT_STATE.FINISHED;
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
			// takes the next item off the list, 0 when the list is exhausted
			outCompOfProductID = 0;
			if (inpCompOfProductIDList.Count > 0)
			{
				outCompOfProductID = (int)inpCompOfProductIDList[0];
				inpCompOfProductIDList.RemoveAt(0);
			}
			result = (int)RESULT_STATE.FINISHED;
			return result;
		}
		#endregion

		#region Adding methods
		public int ListAddList(ArrayList inpProductComponentIDList, ref ArrayList outProductComponentIDList)
		{
			int result = 0;
			// adds the ids the output list does not hold yet
			foreach (object id in inpProductComponentIDList)
				if (!outProductComponentIDList.Contains(id)) outProductComponentIDList.Add(id);
			result = (int)RESULT_STATE.FINISHED;
			return result;
		}
		#endregion
	}
}
