/*
 * Carries one log entry's priority, message, description, target file and request type, which
 * LogObject joins into a tab-separated line.
 */
namespace Quaretix.ValleTra.Misc.Logging
{
	// One message for LogObject
	public class MessageLogRequest
	{
		public int Priority { get; set; }
		public string Message { get; set; }
		public string Description { get; set; }
		public LogFileIdentifier LogFileID { get; set; }
		public LogRequestType RequestType { get; set; }

		public MessageLogRequest()
		{
		}

		/// <summary>
		/// LogFileID and RequestType keep their first enum members, MicroCoreLog and Message.
		/// </summary>
		public MessageLogRequest(int priority, string message, string description)
		{
			Priority = priority;
			Message = message;
			Description = description;
		}
	}
}
