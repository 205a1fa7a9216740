namespace Quaretix.ValleTra.Misc.Logging
{
	// Kind of a logged request; written into the line as its name
	public enum LogRequestType
	{
		Message,
		MessageLogRequest,
		BeginFunction,
		REQUEST_AND_SYSTEM,
		RT_Sys_Create,
		LogToFile,
		ERROR,
		Error,
		ERROR_LOG
	}
}
