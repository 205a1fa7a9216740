using Quaretix.ValleTra.DatabaseLayer;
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


      public int AddMerchantAttrsToPaymentMethodReq(int inpPaymentMethodID,
         PaymentMethodMerchantAttrsAttributes inpPaymentMethodMerchantAttrs,
         int inpSessionID,
         ref string outRefusalReason)
      {  int ret_val = MicroCoreErrors.ferrDBRecord;
         int functionClassID = 0;
         short rightType = 0;
         short userHasRights = 0;
         LoggedRequest loggedRequest = default(LoggedRequest);

         AddMerchantAttrsToPayMethodSupplyFCID(ref functionClassID);
         AddMerchantAttrsToPayMethodSupplyRT(ref rightType);

         if (userHasRights == RightsResult.UserHasRights)
         {
            AddMerchantAttrsToPaymentMethod(inpPaymentMethodID,
               inpPaymentMethodMerchantAttrs);
         }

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


      private int AddMerchantAttrsToPaymentMethod(int inpPaymentMethodID,
         PaymentMethodMerchantAttrsAttributes inpPaymentMethodMerchantAttrs)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;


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
