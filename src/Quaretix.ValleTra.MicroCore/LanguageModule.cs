using System.Data.SqlClient;

using Quaretix.ValleTra.MicroCore.Bases;

namespace Quaretix.ValleTra.MicroCore 
{
	/// <summary>
	/// Means for reading and creating Languages
	/// </summary>
	public class LanguageModule : BaseModule 
	{
		/// <summary>
		/// Hands the owning MicroCoreModule to BaseModule, so anything this module reaches beyond
		/// its own code goes through the base class.
		/// </summary>
		public LanguageModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule) {;}


		/// <summary>
		/// Creates new Language object
		/// </summary>
		/// <returns></returns>
		private int CreateLanguage()
		{
			int result = 0;

			
			return result;
		}


		/// <summary>
		/// Stores Language 
		/// </summary>
		/// <returns></returns>
		private int StoreLanguage()
		{
			int result = 0;
			return result;
		}

	
		/// <summary>
		/// Splits Language data into separate lists
		/// </summary>
		/// <returns></returns>
		private int SplitLanguageData()
		{
			int result = 0;
			
			return result;
		}
	}
}
