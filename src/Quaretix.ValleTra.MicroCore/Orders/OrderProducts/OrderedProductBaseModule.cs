using System;
using System.Data;
using System.Data.SqlClient;
using Quaretix.ValleTra.Misc.Logging;

namespace Quaretix.ValleTra.MicroCore.Orders.OrderProducts {

  public class OrderedProductBaseModule: BaseModule {
    #region constructors

    ///<summary>
    /// Object constructor
    ///</summary>
    ///<param name="inMicroCoreModule">Instance of the parent object</param>
    public OrderedProductBaseModule(MicroCoreModule inMicroCoreModule): base(inMicroCoreModule) {}
    #endregion // constructors
    #region request handlers

    /// <summary>
    /// Stores the data of base of the ordered product.
    /// </summary>
    /// <param name="inpOrderedProductBaseData">Data of base of the ordered product.</param>
    /// <param name="outOrderedProductBaseID">The ID of base of the ordered product.</param>
    /// <returns>
    /// 0 - if operation has succeeded; 
    /// 1 - if operation has failed due to error causing by database operation which can not by fixed by correcting of the parameters values, e.g. number overflow, database engine error, etc.; 
    /// 9 - if operation with same values already exist;
    /// </returns>
    public int StoreOrderedProductBaseData(OrderedProductBaseData inpOrderedProductBaseData, ref int outOrderedProductBaseID) {
      int ret = MicroCoreErrors.ferrDBRecord;
      OrderedProductBaseAttributes orderedProductBase = new OrderedProductBaseAttributes();

      // The split replaces orderedProductBase with the attributes object held by
      // inpOrderedProductBaseData. The instance created above is dropped, and the caller's own
      // object is the one stored.
      SplitOrderedProductBaseData(inpOrderedProductBaseData, ref orderedProductBase);
      // The code returned is that of the insert alone.
      ret = StoreOrderedProductBase(orderedProductBase, ref outOrderedProductBaseID);

      return ret;
    }

    /// <summary>
    /// Creates the base of the order product.
    /// </summary>
    /// <param name="inpOrderedProductBase">
    /// Attributes of base of the order product.
    ///   </param>
    ///   
    /// <returns>
    /// - 0 - operation has successfully completed
    /// - 1 - if operation has failed due to error causing by database operation which can not by fixed by correcting of the parameters values, e.g. number overflow, database engine error, etc.;
    ///       
    ///	
    /// Return values given before are only values of cascades which have generated additional errors ONLY. Errors of the
    /// actual cascade have return values starting by two non zero digits (with respect of direction in which the cascade
    /// is reducing. So in the begining of the cascade, the 2 non zero digits are the most significant ones, then going in
    /// direction to the bottom of cascade, you will find here one non zero digit (useally), then the others will be
    /// reduced by more significant digit and finnaly in the bottom of cascade, all of them will start by 0.
    /// - 4 - operation has successfully completed.
    ///   </returns>
    private int StoreOrderedProductBase(OrderedProductBaseAttributes inpOrderedProductBase, ref int outOrderedProductBaseID) {

      // This method returns only ferrOk or ferrDBException.
      int ret = MicroCoreErrors.ferrDBRecord;

      // Only the ten price, VAT and reference fields below are passed. The text fields of the
      // attributes are not part of this insert.
      SqlParameter[] sqlParams = new SqlParameter[10];
      // The parameters are built outside the try block. A null attributes object therefore throws
      // here and reaches the caller instead of becoming ferrDBException.
      sqlParams[0] = new SqlParameter("@VAT_rate", DbType.Double); sqlParams[0].Value = inpOrderedProductBase.VATRate;
      sqlParams[1] = new SqlParameter("@catalogue_price", DbType.Double); sqlParams[1].Value = inpOrderedProductBase.CataloguePrice;
      sqlParams[2] = new SqlParameter("@catalogue_price_with_VAT", DbType.Double); sqlParams[2].Value = inpOrderedProductBase.CataloguePriceWithVAT;
      sqlParams[3] = new SqlParameter("@pieces", DbType.Double); sqlParams[3].Value = inpOrderedProductBase.Pieces;
      sqlParams[4] = new SqlParameter("@piece_price", DbType.Double); sqlParams[4].Value = inpOrderedProductBase.PiecePrice;
      sqlParams[5] = new SqlParameter("@piece_price_with_VAT", DbType.Double); sqlParams[5].Value = inpOrderedProductBase.PiecePriceWithVAT;
      sqlParams[6] = new SqlParameter("@all_pieces_price", DbType.Double); sqlParams[6].Value = inpOrderedProductBase.AllPiecesPrice;
      sqlParams[7] = new SqlParameter("@all_pieces_price_with_VAT", DbType.Double); sqlParams[7].Value = inpOrderedProductBase.AllPiecesPriceWithVAT;
      sqlParams[8] = new SqlParameter("@ID_VAT_rate", DbType.Int32); sqlParams[8].Value = inpOrderedProductBase.IDVATRate;
      sqlParams[9] = new SqlParameter("@ID_storeroom", DbType.Int32); sqlParams[9].Value = inpOrderedProductBase.IDStoreroom;
      try {
        // Convert.ToInt32 turns a null scalar into 0 and throws on DBNull. The throw ends as
        // ferrDBException.
        outOrderedProductBaseID = Convert.ToInt32(_MicroCore.DBEngineMod.ExecuteScalar("sp_create_OrderedProductBase", sqlParams));
        ret = MicroCoreErrors.ferrOk;
      } catch (Exception exc) {
        // Unlike the other modules here, failures go to MicroCoreLog with request type
        // MessageLogRequest, not to logApp as Error.
        MessageLogRequest logMessageRequest = new MessageLogRequest();
        logMessageRequest.Description = exc.Source; logMessageRequest.Message = exc.Message;
        logMessageRequest.Priority = 1; logMessageRequest.LogFileID = LogFileIdentifier.MicroCoreLog;
        logMessageRequest.RequestType = LogRequestType.MessageLogRequest;
        _MicroCore.LogObjectMod.WriteMessage(logMessageRequest);
        ret = MicroCoreErrors.ferrDBException;
      };

      return ret;
    }
    #endregion // request hendlers
    #region not interface request handlers

    /// <summary>
    /// Helper method for method StoreOrderedProductBaseData and UpdateOrderedProductBaseData
    /// </summary>
    /// <param name="inpOrderedProductBaseData">Data of base of the ordered product.</param>
    /// <param name="outOrderedProductBase">Attributes of base of the ordered product.</param>
    /// <returns>
    /// 0 - if operation has succeeded; 
    /// 1 - if operation has failed due to error causing by database operation which can not by fixed by correcting of the parameters values, e.g. number overflow, database engine error, etc.; 
    /// 9 - if operation with same values already exist;
    /// </returns>
    private int SplitOrderedProductBaseData(OrderedProductBaseData inpOrderedProductBaseData, ref OrderedProductBaseAttributes outOrderedProductBase) {
      // The attributes object is shared by reference, not copied, so later changes made through
      // either side show in both. The method always returns ferrDBRecord, although the assignment
      // itself cannot fail.
      int ret = MicroCoreErrors.ferrDBRecord;
      outOrderedProductBase = inpOrderedProductBaseData.OrderedProductBase;
      return ret;
    }
    #endregion // not interface request hendlers
  } // class OrderedProductBaseModule
} // namespace Quaretix.ValleTra.MicroCore.Orders.OrderProducts
