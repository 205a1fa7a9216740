/*
 * Reads and updates payment method records through stored procedures. Two lookups each pull a
 * single column, the IS object ID or the language-dependant ID, from sp_read_PaymentMethod.
 * ReadPaymentMethodData fills a new PaymentMethodAttributes by reflection from
 * sp_read_PaymentMethodByExternalID, and UpdatePaymentMethod sends seven fields to
 * sp_update_PaymentMethod. Every method returns a MicroCoreErrors code, and database exceptions
 * are logged to the application log and returned as ferrDBException.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Quaretix.ValleTra.Misc.Logging;

namespace Quaretix.ValleTra.MicroCore.Orders
{
   public class PaymentMethodModule: BaseModule
   {
      public PaymentMethodModule(MicroCoreModule inMicroCoreModule):
         base(inMicroCoreModule)
      {
      }


      /// <summary>
      /// Used by both payment method request modules before their rights checks. Returns exactly
      /// the code of GetPaymentMethodISObjectID.
      /// </summary>
      public int ReadPaymentMethodISObjectID(int inpPaymentMethodID,
         ref int outISObjectID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         ret_val = GetPaymentMethodISObjectID(inpPaymentMethodID, ref outISObjectID);

         return ret_val;
      }


      /// <summary>
      /// Unlike the ordered product lookups, this returns ferrOk even when no row is found, leaving
      /// outISObjectID at the caller's value. The request modules pass 0, so a missing payment
      /// method yields 0.
      /// </summary>
      private int GetPaymentMethodISObjectID(int inpPaymentMethodID,
         ref int outISObjectID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;
         SqlParameter[] dbParams = { new SqlParameter("@ID_payment_method", inpPaymentMethodID) };

         try
         {
            SqlDataReader reader = _MicroCore.DBEngineMod.ExecuteReader(
               "sp_read_PaymentMethod",
               dbParams);
            // A DBNull IDISObject makes the cast throw, which ends in ferrDBException.
            if (reader.Read())
               outISObjectID = (int)reader["IDISObject"];
            reader.Close();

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
      /// Public entry returning exactly the code of GetPaymentMethodLangDependantID.
      /// </summary>
      public int ReadPaymentMethodLangDependantID(int inpPaymentMethodID,
         ref int outLangDependantID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         ret_val = GetPaymentMethodLangDependantID(inpPaymentMethodID, ref outLangDependantID);

         return ret_val;
      }


      /// <summary>
      /// Reads the same procedure as the IS object lookup but takes IDLanguageDependant. With no
      /// row it still returns ferrOk and leaves outLangDependantID unchanged.
      /// </summary>
      private int GetPaymentMethodLangDependantID(int inpPaymentMethodID,
         ref int outLangDependantID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;
         SqlParameter[] dbParams = { new SqlParameter("@ID_payment_method", inpPaymentMethodID) };

         try
         {
            SqlDataReader reader = _MicroCore.DBEngineMod.ExecuteReader(
               "sp_read_PaymentMethod",
               dbParams);
            if (reader.Read())
               outLangDependantID = (int)reader["IDLanguageDependant"];
            reader.Close();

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


      public int CreatePaymentMethod()
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         return ret_val;
      }


      private int StorePaymentMethod()
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;


         return ret_val;
      }


      /// <summary>
      /// All three IDs are passed as filters to sp_read_PaymentMethodByExternalID, and only the
      /// first returned row is used. With a row, outPaymentMethodData.PaymentMethod is replaced by
      /// a new object and the code is ferrOk. With no row, the field is left as it was and the code
      /// stays ferrDBRecord.
      /// </summary>
      public int ReadPaymentMethodData(int inpExternalID,
         int inpNestID,
         int inpPaymentMethodID,
         ref PaymentMethodData outPaymentMethodData)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;
         SqlParameter[] dbParams = {
            new SqlParameter("@external_ID", inpExternalID),
            new SqlParameter("@ID_nest", inpNestID),
            new SqlParameter("@ID_payment_method", inpPaymentMethodID) };

         try
         {
            SqlDataReader reader = _MicroCore.DBEngineMod.ExecuteReader(
               "sp_read_PaymentMethodByExternalID",
               dbParams);
            if (reader.Read())
            {
               // columns are named as the attribute fields; NULL leaves the field unset
               outPaymentMethodData.PaymentMethod = new PaymentMethodAttributes();
               // Every public field of PaymentMethodAttributes must have a column of the same
               // name, since the reader's name indexer throws for a missing one. Each value must
               // also suit the field's type, or SetValue throws. Either failure ends in
               // ferrDBException, possibly after some fields are already set.
               foreach (System.Reflection.FieldInfo field in typeof(PaymentMethodAttributes).GetFields())
                  if (reader[field.Name] != DBNull.Value)
                     field.SetValue(outPaymentMethodData.PaymentMethod, reader[field.Name]);
               ret_val = MicroCoreErrors.ferrOk;
            }
            reader.Close();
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
      /// Sends the usage flag, payment price and discount, and the IS object, language-dependant,
      /// currency and VAT rate IDs. The usage flag is placed in a parameter declared as Int16.
      /// </summary>
      private int UpdatePaymentMethod(PaymentMethodAttributes inpPaymentMethod)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         SqlParameter[] dbParams = new SqlParameter[7];
         dbParams[0] = new SqlParameter("@usage_enabled", DbType.Int16);
         dbParams[0].Value = inpPaymentMethod.UsageEnabled;
         dbParams[1] = new SqlParameter("@payment_price", DbType.Double);
         dbParams[1].Value = inpPaymentMethod.PaymentPrice;
         dbParams[2] = new SqlParameter("@payment_discount", DbType.Double);
         dbParams[2].Value = inpPaymentMethod.PaymentDiscount;
         dbParams[3] = new SqlParameter("@ID_IS_object", DbType.Int32);
         dbParams[3].Value = inpPaymentMethod.IDISObject;
         dbParams[4] = new SqlParameter("@ID_language_dependant", DbType.Int32);
         dbParams[4].Value = inpPaymentMethod.IDLanguageDependant;
         dbParams[5] = new SqlParameter("@ID_currency", DbType.Int32);
         dbParams[5].Value = inpPaymentMethod.IDCurrency;
         dbParams[6] = new SqlParameter("@ID_VAT_rate", DbType.Int32);
         dbParams[6].Value = inpPaymentMethod.IDVATRate;
         try
         {
            // The non-query result is not examined, so ferrOk depends only on the call not
            // throwing.
            _MicroCore.DBEngineMod.ExecuteProcedureNonQuery("sp_update_PaymentMethod", dbParams);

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


      private int StorePayMethodMerchantAttrs(int inpPaymentMethodID,
         PaymentMethodMerchantAttrsAttributes inpPaymentMethodMerchantAttrs)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         return ret_val;
      }


      private int SplitPaymentMethodData(PaymentMethodData inpPaymentMethodData,
         ref Quaretix.ValleTra.MicroCore.Bases.ISObjectData outISObjectData,
         ref LangDependantData outLangDependantData,
         ref PaymentMethodAttributes outPaymentMethod)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;


         return ret_val;
      }
   }
}
