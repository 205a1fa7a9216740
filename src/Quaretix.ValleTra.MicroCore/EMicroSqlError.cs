using System;
namespace Quaretix.ValleTra.MicroCore
{
	/// <summary>
	/// Vyjimka preposlane z SQL serveru 
	/// doplnena o meno procedury
	/// </summary>
	public class EMicroSqlError:Exception
	{
		/// <summary>
		/// The constructor leaves this null; whoever throws must assign it separately.
		/// </summary>
		public string ProcedureName;

		public EMicroSqlError(string Message, Exception innerException)
			: base(Message, innerException)
		{
		}

	}
}
