/*
 * Reads and stores the components of product assemblies through stored procedures run on
 * _MicroCore.DBEngineMod. Each working method returns a RESULT_STATE code as an int: FINISHED on
 * success, or SQL_QUERY_ERROR when an exception is caught. Results come back through ref
 * parameters. ComponentGroupModule builds its own catalogue log message for errors, while
 * ComponentOfProductModule hands them to _MicroCore.WriteError.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Products.Components
{
	using System;
	using System.Collections;
	using System.Data.SqlClient;

	using Quaretix.ValleTra.Misc.Logging;

	/// <summary>
	/// Component groups of product assemblies
	/// </summary>
	public class ComponentGroupModule : BaseModule
	{
		public ComponentGroupModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}

		/// <summary>
		/// Adds the ids of the default products of a component group to the list.
		/// </summary>
		public int ReadDefaultProductIDsForCompGroup(int inpComponentGroupID, ref ArrayList outProductComponentIDList)
		{
			int aErrorCode = 0;

			SqlParameter[] aParams = new SqlParameter[1];
			aParams[0] = new SqlParameter("@ID_component_group", inpComponentGroupID);

			try
			{
				// The using block closes the reader before the method returns, so the next command
				// on the shared DBEngine does not have to close it.
				using (SqlDataReader aReader = _MicroCore.DBEngineMod.ExecuteReader("sp_read_DefaultProductsForComponentGroup", aParams))
				{
					while (aReader.Read())
						outProductComponentIDList.Add(aReader.GetInt32(0));
				}
				aErrorCode = (int)RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				LogError(e);
				aErrorCode = (int)RESULT_STATE.SQL_QUERY_ERROR;
			}

			return aErrorCode;
		}

		private void LogError(Exception e)
		{
			MessageLogRequest aMessageLogRequest = new MessageLogRequest();
			// The exception's Source becomes the description, and its Message becomes the text.
			aMessageLogRequest.Description = e.Source;
			aMessageLogRequest.Message = e.Message;
			aMessageLogRequest.Priority = (int)TracePrior.TP_Normal;
			aMessageLogRequest.LogFileID = LogFileIdentifier.LFI_Catalogue;
			aMessageLogRequest.RequestType = LogRequestType.RT_Sys_Create;
			_MicroCore.LogObjectMod.WriteMessage(aMessageLogRequest);
		}
	}

	public class ComponentGroupNameModule : BaseModule
	{
		public ComponentGroupNameModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
	}

	/// <summary>
	/// Components of product assemblies
	/// </summary>
	public class ComponentOfProductModule : BaseModule
	{
		public ComponentOfProductModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}

		/// <summary>
		/// Stores the component's product base, then the component of the assembly; its new id comes back.
		/// </summary>
		public int StoreComponentOfProductData(CompOfProductData inpCompOfProductData, int inpProductAssemblyID, int inpProductComponentID, ref int outCompOfProductID)
		{
			int aProductBaseID = 0;

			// This call runs outside the try, so anything it throws reaches the caller instead of
			// becoming SQL_QUERY_ERROR. aProductBaseID takes the new product-base id, which the
			// component row then refers to.
			_MicroCore.Catalogue.Products.ProductBase.StoreProductBaseData(inpCompOfProductData.ProductBaseData, ref aProductBaseID);

			SqlParameter[] aParams = new SqlParameter[3];
			aParams[0] = new SqlParameter("@ID_product_assembly", inpProductAssemblyID);
			aParams[1] = new SqlParameter("@ID_product", inpProductComponentID);
			aParams[2] = new SqlParameter("@ID_product_base", aProductBaseID);

			try
			{
				// Convert.ToInt32 turns a null scalar (no row returned) into 0, so the result is
				// still FINISHED, with id 0. A DBNull value throws and is caught.
				outCompOfProductID = Convert.ToInt32(_MicroCore.DBEngineMod.ExecuteScalar("sp_create_ComponentOfProduct", aParams));
				return (int)RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				_MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
				return (int)RESULT_STATE.SQL_QUERY_ERROR;
			}
		}

		/// <summary>
		/// Reads the id of the product the component stands for.
		/// </summary>
		public int ReadCompOfProductProductID(int inpCompOfProductID, ref int outProductID)
		{
			SqlParameter[] aParams = new SqlParameter[1];
			aParams[0] = new SqlParameter("@ID_component_of_product", inpCompOfProductID);

			try
			{
				// As with the store call, no row gives outProductID = 0 and FINISHED.
				outProductID = Convert.ToInt32(_MicroCore.DBEngineMod.ExecuteScalar("sp_read_ComponentOfProductProductID", aParams));
				return (int)RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				_MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
				return (int)RESULT_STATE.SQL_QUERY_ERROR;
			}
		}
	}

	public class ComponentGroupAttributes : ISObjectBaseAttributes
	{
	}

	/// <summary>
	/// Unlike the other attributes classes here, this one derives from BaseAttributes.
	/// </summary>
	public class ComponentOfProductAttributes : BaseAttributes
	{
	}
}
