/*
 * Describes a property value chosen for an ordered product base, and inserts and deletes such
 * records through stored procedures. Each public Dat method hands its arguments to a private
 * method that runs a non-query procedure through _MicroCore.DBEngineMod. That method returns
 * ferrOk when no exception occurs; otherwise it logs the exception to the application log and
 * returns ferrDBException. No new ID is passed back after an insert.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Quaretix.ValleTra.DatabaseLayer;
using Quaretix.ValleTra.Misc.Logging;

namespace Quaretix.ValleTra.MicroCore.Orders.OrderProducts
{
   /// <summary>
   /// Serializable field values of one decided property. Numeric fields, the doubles included,
   /// start at Int32.MinValue, ChosenDateValue starts at DBEngine.DATETIME_NULL_VALUE, and the
   /// primary key is IDDecidedProductProperty.
   /// </summary>
   [Serializable]
   public class DecidedProductPropertyAttributes: ISObjectBaseAttributes
   {
      public int  IDDecidedProductProperty =  Int32.MinValue;
      public DateTime ChosenDateValue = DBEngine.DATETIME_NULL_VALUE;
      /// <summary>
      /// Assigning Int32.MinValue to a double gives -2147483648.0.
      /// </summary>
      public double   ChosenFloatValue = Int32.MinValue;
      public bool     ChosenBoolValue = false;
      public double   Charge = Int32.MinValue;
      public double   ChargeWithVat = Int32.MinValue;
      public int      IDOrderedProductBase = Int32.MinValue;
      public int      IDProperty = Int32.MinValue;
      public Int16   Type = 0;
      public string   ChosenStringValueForMerch = String.Empty;
      public string   ChosenStringValueForCust = String.Empty;
      public string   PropertyNameForMerch = String.Empty;
      public string   PropertyNameForCust = String.Empty;
      public int      IDChosenTextValue = Int32.MinValue;

      public override int GetPrimaryKey()
      {
         return IDDecidedProductProperty;
      }

      public override void SetPrimaryKey(int Value)
      {
         IDDecidedProductProperty = Value;
      }
   }
}

namespace Quaretix.ValleTra.MicroCore.Orders.OrderProducts
{
   public class DecidedProductPropertyModule: BaseModule
   {
      public DecidedProductPropertyModule(MicroCoreModule inMicroCoreModule):
         base(inMicroCoreModule)
      {
      }


      /// <summary>
      /// Returns exactly the code of StoreDecidedProductProperty.
      /// </summary>
      public int StoreDecidedProductPropertyDat(
         DecidedProductPropertyAttributes inpDecidedProductProperty,
         int inpOrderedProductBaseID,
         int inpPropertyID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         ret_val = StoreDecidedProductProperty(inpDecidedProductProperty,
            inpOrderedProductBaseID,
            inpPropertyID);

         return ret_val;
      }


      /// <summary>
      /// Only the chosen date, float and bool values and Charge are sent from the attributes. The
      /// ordered product base and property IDs come from the arguments, not from the matching
      /// fields. ChargeWithVat, the string values, the names and IDChosenTextValue are not sent.
      /// </summary>
      private int StoreDecidedProductProperty(
         DecidedProductPropertyAttributes inpDecidedProductProperty,
         int inpOrderedProductBaseID,
         int inpPropertyID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;
         SqlParameter[] dbParams = new SqlParameter[6];
         // The date parameter receives ChosenDateValue as is, including its DATETIME_NULL_VALUE
         // default.
         dbParams[0] = new SqlParameter("@chosen_date_value", DbType.DateTime);
         dbParams[0].Value = inpDecidedProductProperty.ChosenDateValue;
         dbParams[1] = new SqlParameter("@chosen_float_value", DbType.Double);
         dbParams[1].Value = inpDecidedProductProperty.ChosenFloatValue;
         // The bool value is placed in a parameter declared as Int16.
         dbParams[2] = new SqlParameter("@chosen_bool_value", DbType.Int16);
         dbParams[2].Value = inpDecidedProductProperty.ChosenBoolValue;
         dbParams[3] = new SqlParameter("@charge", DbType.Double);
         dbParams[3].Value = inpDecidedProductProperty.Charge;
         dbParams[4] = new SqlParameter("@ID_ordered_product_base", DbType.Int32);
         dbParams[4].Value = inpOrderedProductBaseID;
         dbParams[5] = new SqlParameter("@ID_property", DbType.Int32);
         dbParams[5].Value = inpPropertyID;

         try
         {
            // The non-query result is not examined, so ferrOk depends only on the call not
            // throwing.
            _MicroCore.DBEngineMod.ExecuteProcedureNonQuery(
               "sp_create_DecidedProductProperty",
               dbParams);

            ret_val = MicroCoreErrors.ferrOk;
         }
         catch (Exception ex)
         {
            MessageLogRequest messageLogRequest = new MessageLogRequest();
            messageLogRequest.Description = ex.Source;
            messageLogRequest.Message = ex.Message;
            messageLogRequest.Priority = 1;
            messageLogRequest.LogFileID = LogFileIdentifier.logApp;
            messageLogRequest.RequestType = LogRequestType.Error;
            _MicroCore.LogObjectMod.WriteMessage(messageLogRequest);

            ret_val = MicroCoreErrors.ferrDBException;
         }

         return ret_val;
      }


      /// <summary>
      /// Public wrapper returning exactly the code of DeleteDecidedProductProperty.
      /// </summary>
      public int DeleteDecidedProductPropertyDat(int inpDecidedProductPropertyID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         ret_val = DeleteDecidedProductProperty(inpDecidedProductPropertyID);

         return ret_val;
      }


      private int DeleteDecidedProductProperty(int inpDecidedProductPropertyID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;
         SqlParameter[] dbParams = { new SqlParameter("@ID_decided_product_property", inpDecidedProductPropertyID) };

         try
         {
            // As with the insert, ferrOk is returned whenever the call does not throw, whether or
            // not a row with that ID existed.
            _MicroCore.DBEngineMod.ExecuteProcedureNonQuery("sp_delete_DecidedProductProperty",
               dbParams);

            ret_val = MicroCoreErrors.ferrOk;
         }
         catch (Exception ex)
         {
            MessageLogRequest messageLogRequest = new MessageLogRequest();
            messageLogRequest.Description = ex.Source;
            messageLogRequest.Message = ex.Message;
            messageLogRequest.Priority = 1;
            messageLogRequest.LogFileID = LogFileIdentifier.logApp;
            messageLogRequest.RequestType = LogRequestType.Error;
            _MicroCore.LogObjectMod.WriteMessage(messageLogRequest);

            ret_val = MicroCoreErrors.ferrDBException;
         }

         return ret_val;
      }


      private int AddLangAttrsToDecidedProdPropertyReq(
         DecidedProductPropertyLangAttrs inpDecidedProductPropertyLangAttrs)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         return ret_val;
      }
   }
}
