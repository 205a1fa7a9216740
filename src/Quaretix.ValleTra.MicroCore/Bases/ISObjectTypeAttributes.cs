/*
 * Holds one object-type record. Its key is IDISObjectType, which GetPrimaryKey and SetPrimaryKey
 * use, and it carries seven permission flags plus description and config names. Every flag
 * defaults to true except EXECUTEEnabled, which defaults to false.
 */
using System;

namespace Quaretix.ValleTra.MicroCore.Bases
{
	#region Attributes ISObjectType
	public class ISObjectTypeAttributes : BaseAttributes
	{
		public override void SetPrimaryKey(int Value)
		{
			IDISObjectType = Value;
		}

		public override int GetPrimaryKey()
		{
			return IDISObjectType;
		}
		
		public int IDISObjectType = Quaretix.ValleTra.DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public bool EXECUTEEnabled = false;
		public bool ACCESSEnabled = true;
		public bool READEnabled = true;
		public bool CHANGEEnabled = true;
		public bool CHANGERIGHTSEnabled = true;
		public bool WRITEEnabled = true;
		public bool DELETEEnabled = true;
		public string Description = String.Empty;
		public string ConfigName = String.Empty;
		public string ConfigCollection = String.Empty;

		public ISObjectTypeAttributes()
		{
		}

	}
	#endregion
}
