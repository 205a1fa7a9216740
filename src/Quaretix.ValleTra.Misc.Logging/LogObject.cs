using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Quaretix.ValleTra.Misc.Logging
{
	// Writes each request as one line to <folder>/<LogFileID>.log:
	// time, priority, request type, message and description separated by tabs.
	public class LogObject
	{
		private readonly string _Folder;
		// one writer at a time, for the sync and the async path alike
		private readonly SemaphoreSlim _Lock = new SemaphoreSlim(1, 1);

		public LogObject(string folder)
		{
			_Folder = folder;
			Directory.CreateDirectory(folder);
		}

		public void WriteMessage(MessageLogRequest request)
		{
			string line = FormatLine(request);
			_Lock.Wait();
			try
			{
				File.AppendAllText(FilePath(request), line, Encoding.UTF8);
			}
			finally
			{
				_Lock.Release();
			}
		}

		public async Task WriteMessageAsync(MessageLogRequest request)
		{
			string line = FormatLine(request);
			await _Lock.WaitAsync();
			try
			{
				await File.AppendAllTextAsync(FilePath(request), line, Encoding.UTF8);
			}
			finally
			{
				_Lock.Release();
			}
		}

		private string FilePath(MessageLogRequest request)
		{
			return Path.Combine(_Folder, request.LogFileID.ToString() + ".log");
		}

		private static string FormatLine(MessageLogRequest request)
		{
			return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)
				+ "\t" + request.Priority.ToString(CultureInfo.InvariantCulture)
				+ "\t" + request.RequestType.ToString()
				+ "\t" + OneLine(request.Message)
				+ "\t" + OneLine(request.Description)
				+ Environment.NewLine;
		}

		// Keeps a request on one line: line breaks and tabs inside a text become " | " and a space
		private static string OneLine(string text)
		{
			if (string.IsNullOrEmpty(text))
				return string.Empty;
			return text.Replace("\r\n", " | ").Replace("\n", " | ").Replace("\r", " | ").Replace("\t", " ");
		}
	}
}
