/*
 * Adds a merchant attribute, a name and value pair, to a payment method after a rights check. It
 * finds the method's IS object ID, gets a function class ID and right type, and asks
 * RightsChecking whether the session holds that right. It stores the attribute only if it does,
 * then writes a log entry whichever way the check went.
 */
using System;
using System.Data.SqlClient;
using Quaretix.ValleTra.Misc.Logging;
using Quaretix.ValleTra.MicroCore.Users.Rights;

namespace Quaretix.ValleTra.MicroCore.Orders
{
   public class PaymentMethodRequestsModule: BaseModule
   {
      public PaymentMethodRequestsModule(MicroCoreModule inMicroCoreModule):
         base(inMicroCoreModule)
      {
      }


      private int AddPaymentAttrsToPaymentMethodReq()
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;


         return ret_val;
      }

      public int AssignCurrencyToPaymentMethodReq()
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;


         return ret_val;
      }


      public int RemoveCurrencyFromPaymentMethodReq()
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;


         return ret_val;
      }


      /// <summary>
      /// Returns ferrDBRecord when the right is refused, otherwise the insert's code;
      /// outRefusalReason comes from CheckRights. For example, a refused session gets ferrDBRecord
      /// plus the refusal text, and the log entry is still written with that text.
      /// </summary>
      public int AddMerchantAttrsToPaymentMethodReq(int inpPaymentMethodID,
         PaymentMethodMerchantAttrsAttributes inpPaymentMethodMerchantAttrs,
         int inpSessionID,
         ref string outRefusalReason)
      {  int ret_val = MicroCoreErrors.ferrDBRecord;
         int functionClassID = 0;
         short rightType = 0;
         short userHasRights = 0;
         int isObjectID = 0;
         LoggedRequest loggedRequest = default(LoggedRequest);

         // The lookup's code is not checked. If no payment method row is found, isObjectID stays
         // 0, and that is what CheckRights receives.
         _MicroCore.Orders.PaymentMethod.ReadPaymentMethodISObjectID(
            inpPaymentMethodID,
            ref isObjectID);

         // functionClassID and rightType start at 0 and hold whatever these helpers leave there.
         AddMerchantAttrsToPayMethodSupplyFCID(ref functionClassID);
         AddMerchantAttrsToPayMethodSupplyRT(ref rightType);

         _MicroCore.Users.Rights.RightsChecking.CheckRights(
            functionClassID, isObjectID, rightType, inpSessionID,
            ref outRefusalReason,
            ref userHasRights);

         // Only RightsResult.UserHasRights lets the insert run.
         if (userHasRights == RightsResult.UserHasRights)
         {
            ret_val = AddMerchantAttrsToPaymentMethod(inpPaymentMethodID,
               inpPaymentMethodMerchantAttrs);
         }

         // Runs on both branches; its code and the filled loggedRequest are not used afterwards.
         AddMerchantAttrsToPayMethodLogEntry(inpPaymentMethodID,
            outRefusalReason,
            ref loggedRequest);

         return ret_val;
      }


      private int AddMerchantAttrsToPayMethodSupplyFCID(ref int outFunctionClassID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         return ret_val;
      }


      private int AddMerchantAttrsToPayMethodSupplyRT(ref short outRightType)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         return ret_val;
      }


      /// <summary>
      /// Inserts one merchant attribute row through sp_create_PaymentMethodMerchantAttrs. Parameter
      /// types are taken from the values, and ferrOk depends only on the call not throwing.
      /// </summary>
      private int AddMerchantAttrsToPaymentMethod(int inpPaymentMethodID,
         PaymentMethodMerchantAttrsAttributes inpPaymentMethodMerchantAttrs)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;
         SqlParameter[] dbParams = {
            new SqlParameter("@ID_payment_method", inpPaymentMethodID),
            new SqlParameter("@name", inpPaymentMethodMerchantAttrs.Name),
            new SqlParameter("@value", inpPaymentMethodMerchantAttrs.Value) };

         try
         {
            _MicroCore.DBEngineMod.ExecuteProcedureNonQuery(
               "sp_create_PaymentMethodMerchantAttrs",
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


      private int AddMerchantAttrsToPayMethodLogEntry(int inpPaymentMethodID,
         string inpRefusalReason,
         ref LoggedRequest outLoggedRequest)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;


         return ret_val;
      }


      private int AssignDelivMethodToPaymentMethodReq()
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;


         return ret_val;
      }


      private int AddLangAttrsToPaymentMethodReq()
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;


         return ret_val;
      }

   }
}
