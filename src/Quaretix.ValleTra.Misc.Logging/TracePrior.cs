namespace Quaretix.ValleTra.Misc.Logging
{
	// Priorities of log requests (MessageLogRequest.Priority takes them as int)
	public enum TracePrior
	{
		TP_Normal = 1
	}
}
