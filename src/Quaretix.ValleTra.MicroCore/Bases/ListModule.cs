using System.Collections;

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
		public int ListCountItems(ArrayList inpIDList, ref int outCount)
		{
			int result = 0;
			outCount = inpIDList.Count;
			result = (int)RESULT_STATE.FINISHED;
			return result;
		}

		public int ListFind()
		{
			int result = 0;
			return result;
		}

		/// <summary>
		/// Items must be boxed ints or the cast throws. A real id of 0 looks the same as an
		/// exhausted list.
		/// </summary>
		public int ListRead(ArrayList inpIDList, ref int outID)
		{
			int result = 0;
			// takes the next item off the list, 0 when the list is exhausted
			outID = 0;
			if (inpIDList.Count > 0)
			{
				outID = (int)inpIDList[0];
				inpIDList.RemoveAt(0);
			}
			result = (int)RESULT_STATE.FINISHED;
			return result;
		}
		#endregion

		#region Adding methods
		/// <summary>
		/// Contains compares with Equals, so duplicates inside inpIDList are dropped too, and a
		/// boxed long never matches a boxed int.
		/// </summary>
		public int ListAddList(ArrayList inpIDList, ref ArrayList outIDList)
		{
			int result = 0;
			// adds the ids the output list does not hold yet
			foreach (object id in inpIDList)
				if (!outIDList.Contains(id)) outIDList.Add(id);
			result = (int)RESULT_STATE.FINISHED;
			return result;
		}
		#endregion
	}
}
