using System;
using System.Data;
using System.Data.SqlClient;
using Quaretix.ValleTra.Misc.Logging;

namespace Quaretix.ValleTra.MicroCore.Catalogue {
  /// <summary>
  /// URLReferenceHolderModule creates and deletes URL reference holder rows and attaches URL
  /// references to them through Catalogue.URLReference.
  /// </summary>
  public class URLReferenceHolderModule: BaseModule {
    #region constructors

    ///<summary>
    /// Object constructor
    ///</summary>
    ///<param name="inMicroCoreModule">Instance of the parent object</param>
    public URLReferenceHolderModule(MicroCoreModule inMicroCoreModule): base(inMicroCoreModule) {}
    #endregion // constructors
    #region request handlers

    /// <summary>
    /// Stores the data of an URL reference holder.
    /// </summary>
    /// <param name="inpURLReferenceHolderData">The URL reference holder data to be stored.</param>
    /// <param name="outURLReferenceHolderID">The ID of the URL reference holder.</param>
    ///<returns>
    ///0 - if operation has succeeded; 
    ///1 - if operation has failed due to error causing by database operation which can not by fixed by correcting of the parameters values, e.g. number overflow, database engine error, etc.; 
    ///</returns>
    public int StoreURLReferenceHolderData(URLReferenceHolderData inpURLReferenceHolderData, ref int outURLReferenceHolderID) {
      int ret = 0;
      URLReferenceHolder urlReferenceHolder = default(URLReferenceHolder);

      // A null inpURLReferenceHolderData throws here, outside any try block, so it reaches the
      // caller as an exception rather than as a result code.
      SplitURLReferenceHolderData(inpURLReferenceHolderData, ref urlReferenceHolder);
      // The method's result is the store result, since the split step always returns 0.
      ret = StoreURLReferenceHolder(urlReferenceHolder, ref outURLReferenceHolderID);

      return ret;
    }
    private int StoreURLReferenceHolder(URLReferenceHolder inpURLReferenceHolder, ref int outURLReferenceHolderID) {
      int ret = 0;

      // sp_create_URLReferenceHolder is called with an empty parameter list; the new holder's ID
      // comes back as its scalar result.
      SqlParameter[] sqlParams = new SqlParameter[0];

      try {
        // The unboxing cast accepts only a boxed int. A null result or another numeric type such
        // as decimal throws and lands in the catch, leaving outURLReferenceHolderID unchanged.
        outURLReferenceHolderID = (int)_MicroCore.DBEngineMod.ExecuteScalar("sp_create_URLReferenceHolder", sqlParams);
        ret = (int)RESULT_STATE.FINISHED;
      } catch (Exception exc) {
        MessageLogRequest logMessageRequest = new MessageLogRequest();
        logMessageRequest.Description = exc.Source; logMessageRequest.Message = exc.Message;
        logMessageRequest.Priority = (int)TracePrior.TP_Normal; logMessageRequest.LogFileID = LogFileIdentifier.MicroCoreLog;
        logMessageRequest.RequestType = LogRequestType.MessageLogRequest;
        _MicroCore.LogObjectMod.WriteMessage(logMessageRequest);
        ret = (int)RESULT_STATE.SQL_QUERY_ERROR;
      };

      return ret;
    }
    /// <summary>
    /// Updates the data of an URL reference holder.
    /// </summary>
    /// <param name="inpURLReferenceHolderData">The URL reference holder data to be updated.</param>
    ///<returns>
    ///0 - if operation has succeeded; 
    ///1 - if operation has failed due to error causing by database operation which can not by fixed by correcting of the parameters values, e.g. number overflow, database engine error, etc.; 
    ///</returns>
    public int UpdateURLReferenceHolderData(URLReferenceHolderData inpURLReferenceHolderData) {
      int ret = 0;
      URLReferenceHolder urlReferenceHolder = default(URLReferenceHolder);

      SplitURLReferenceHolderData(inpURLReferenceHolderData, ref urlReferenceHolder);
      UpdateURLReferenceHolder(urlReferenceHolder);

      return ret;
    }
    private int UpdateURLReferenceHolder(URLReferenceHolder inpURLReferenceHolder) {
      int ret = 0;

      return ret;
    }
    /// <summary>
    /// Deletes the data of an URL reference holder.
    /// </summary>
    /// <param name="inpURLReferenceHolderID">The ID of the URL reference holder to be deleted.</param>
    ///<returns>
    ///0 - if operation has succeeded; 
    ///1 - if operation has failed due to error causing by database operation which can not by fixed by correcting of the parameters values, e.g. number overflow, database engine error, etc.; 
    ///9 - if stored data does not exists;
    ///</returns>
    public int DeleteURLReferenceHolderData(int inpURLReferenceHolderID) {
      int ret = 0;

      ret = DeleteURLReferenceHolder(inpURLReferenceHolderID);

      return ret;
    }
    private int DeleteURLReferenceHolder(int inpURLReferenceHolderID) {
      int ret = 0;

      SqlParameter[] sqlParams = new SqlParameter[1];
      // @ID_URL_reference_holder is the only key sent to the delete procedure.
      sqlParams[0] = new SqlParameter("@ID_URL_reference_holder", DbType.Int32); sqlParams[0].Value = inpURLReferenceHolderID;

      try {
        // Any exception from the delete is logged and mapped to SQL_QUERY_ERROR; it is not
        // rethrown.
        _MicroCore.DBEngineMod.ExecuteProcedureNonQuery("sp_delete_URLReferenceHolder", sqlParams);
        ret = (int)RESULT_STATE.FINISHED;
      } catch (Exception exc) {
        MessageLogRequest logMessageRequest = new MessageLogRequest();
        logMessageRequest.Description = exc.Source; logMessageRequest.Message = exc.Message;
        logMessageRequest.Priority = (int)TracePrior.TP_Normal; logMessageRequest.LogFileID = LogFileIdentifier.MicroCoreLog;
        logMessageRequest.RequestType = LogRequestType.MessageLogRequest;
        _MicroCore.LogObjectMod.WriteMessage(logMessageRequest);
        ret = (int)RESULT_STATE.SQL_QUERY_ERROR;
      };

      return ret;
    }
    #endregion // request hendlers

    #region not interface request handlers

    public int AddURLReferToURLReferenceHolder(URLReference inpURLReference, int inpURLReferenceHolderID, ref int outURLReferenceID) {
      int ret = 0;

      ret = _MicroCore.Catalogue.URLReference.StoreURLReference(inpURLReference, inpURLReferenceHolderID, ref outURLReferenceID);

      return ret;
    }
    /// <summary>
    /// Helper method for method StoreURLReferenceHolderData and UpdateURLReferenceHolderData
    /// </summary>
    /// <param name="inpURLReferenceHolderData">The URL reference holder data to be splitted.</param>
    /// <param name="outURLReferenceHolder">The splitted URL reference holder.</param>
    ///<returns>
    ///0 - if operation has succeeded; 
    ///1 - if operation has failed due to error causing by database operation which can not by fixed by correcting of the parameters values, e.g. number overflow, database engine error, etc.; 
    ///9 - if operation with same values already exist;
    ///</returns>
    private int SplitURLReferenceHolderData(URLReferenceHolderData inpURLReferenceHolderData, ref URLReferenceHolder outURLReferenceHolder) {
      int ret = 0;
      // The URLReferenceHolder member is copied as is; no field is validated or transformed.
      outURLReferenceHolder = inpURLReferenceHolderData.URLReferenceHolder;
      return ret;
    }
    #endregion // not interface request hendlers
  } // class URLReferenceHolderModule
} // namespace Quaretix.ValleTra.MicroCore.Catalogue
