namespace Quaretix.ValleTra.Misc.Logging
{
	// The log file a request is written to: <folder>/<member name>.log
	public enum LogFileIdentifier
	{
		MicroCoreLog,
		DATABASELAYER,
		DB_LOG,
		Debug,
		FileErrorLog,
		LFI_Catalogue,
		LOGFILE_ERROR,
		ZoneMicroCore,
		logApp
	}
}
