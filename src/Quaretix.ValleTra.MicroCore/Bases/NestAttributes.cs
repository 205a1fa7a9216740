/*
 * Holds one nest record keyed by IDNest through GetPrimaryKey and SetPrimaryKey. The key starts at
 * INT_NULL_VALUE, the strings start empty, and UseBuyingPriceListInPriceCalculations starts at
 * zero.
 */
using System;
using System.Data.SqlClient;

namespace Quaretix.ValleTra.MicroCore.Bases
{
	public class NestAttributes : BaseAttributes
	{
		public override int GetPrimaryKey()
		{
			return IDNest;
		}

		public override void SetPrimaryKey(int Value)
		{
			IDNest = Value;
		}

		public int IDNest = Quaretix.ValleTra.DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public string TextID = String.Empty;
		public string DataProcessingConditions = String.Empty;
		public short UseBuyingPriceListInPriceCalculations = 0;
	}
}
