/*
 * Reads a payment method only after a rights check. It finds the method's IS object ID, gets a
 * function class ID and right type, asks RightsChecking whether the session has that right, and
 * reads the data only if it does.
 */
using Quaretix.ValleTra.MicroCore.Users.Rights;

namespace Quaretix.ValleTra.MicroCore.Orders
{
   public class PaymentMethodBasicRequestsModule: BaseModule
   {
      public PaymentMethodBasicRequestsModule(MicroCoreModule inMicroCoreModule):
         base(inMicroCoreModule)
      {
      }


      /// <summary>
      /// Returns ferrDBRecord when the right is refused, otherwise the code of
      /// ReadPaymentMethodData; outRefusalReason is filled by CheckRights. The codes of the ID
      /// lookup and of the two supply helpers are not checked, so isObjectID stays 0 if no payment
      /// method row is found.
      /// </summary>
      private int ReadPaymentMethodRequest(int inpExternalID,
         int inpNestID,
         int inpPaymentMethodID,
         int inpSessionID,
         ref PaymentMethodData outPaymentMethodData,
         ref string outRefusalReason)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;
         int functionClassID = 0;
         short rightType = 0;
         int isObjectID = 0;
         short userHasRights = 0;

         _MicroCore.Orders.PaymentMethod.ReadPaymentMethodISObjectID(
            inpPaymentMethodID,
            ref isObjectID);

         // Whatever these helpers leave in functionClassID and rightType, starting from 0, is what
         // CheckRights tests.
         ReadPaymentMethodSupplyFCID(ref functionClassID);
         ReadPaymentMethodSupplyRT(ref rightType);

         _MicroCore.Users.Rights.RightsChecking.CheckRights(
            functionClassID, isObjectID, rightType, inpSessionID,
            ref outRefusalReason,
            ref userHasRights);


         // Any result other than RightsResult.UserHasRights skips the read.
         if (userHasRights == RightsResult.UserHasRights)
         {
            ret_val = _MicroCore.Orders.PaymentMethod.ReadPaymentMethodData(
                     inpExternalID,
                     inpNestID,
                     inpPaymentMethodID,
                     ref outPaymentMethodData);
         }

         return ret_val;
      }


      private int ReadPaymentMethodSupplyFCID(ref int outFunctionClassID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         return ret_val;
      }


      private int ReadPaymentMethodSupplyRT(ref short outRightType)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         return ret_val;
      }


      private int UpdatePaymentMethodSupplyFCID(ref int outFunctionClassID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         return ret_val;
      }


      private int UpdatePaymentMethodSupplyRT(ref short outRightType)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         return ret_val;
      }


      private int UpdatePaymentMethodLogEntry(string inpAcceptInfo,
         int inpPaymentMethodID,
         string inpRefusalReason,
         ref LoggedRequest outLoggedRequest)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         return ret_val;
      }


      private int UpdatePaymentMethodSupplyAI(ref string outAcceptInfo)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         return ret_val;
      }
   }
}
