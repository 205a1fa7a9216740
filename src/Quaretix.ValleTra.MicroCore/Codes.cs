namespace Quaretix.ValleTra.MicroCore
{
	/// <summary>
	/// Texts that stored procedures raise and the modules compare with SqlException.Message
	/// </summary>
	public static class BaseConst
	{
		public const string STOREPROC_DUPLICATEDSTREXTERNALID = "DUPLICATEDSTREXTERNALID";
	}
}

namespace Quaretix.ValleTra.MicroCore.Accounts
{
	/// <summary>
	/// Types of accounts a payment or delivery method is offered to
	/// </summary>
	public static class AccountTypes
	{
		public const short ANYBODY = 0;
	}
}

namespace Quaretix.ValleTra.MicroCore.Users.Rights
{
	/// <summary>
	/// Results of a rights check (RightsCheckingModule answers 1 when the right is granted)
	/// </summary>
	public static class RightsResult
	{
		public const short UserHasRights = 1;
	}
}

namespace Quaretix.ValleTra.MicroCore.Orders
{
	/// <summary>
	/// Result codes of the order modules, the same numbers as RESULT_STATE
	/// </summary>
	public static class MicroCoreErrors
	{
		public const int ferrDBRecord = (int)RESULT_STATE.INITIALIZED;
		public const int ferrDBException = (int)RESULT_STATE.SQL_QUERY_ERROR;
		public const int ferrOk = (int)RESULT_STATE.FINISHED;
	}

	public static class PaymentTypes
	{
		public const short CASH = 1;
	}

	public static class OrderStates
	{
		public const short INTERNAL_STATE_ORDER_CREATED = 1;
	}

	public static class OrderInnerStates
	{
		public const int TEMPORARY = 0;
	}
}
