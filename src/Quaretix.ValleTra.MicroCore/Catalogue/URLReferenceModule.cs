using System;
using System.Data;
using System.Data.SqlClient;
using Quaretix.ValleTra.Misc.Logging;

namespace Quaretix.ValleTra.MicroCore.Catalogue {

  /// <summary>
  /// URLReferenceModule creates URL references under a holder and adds per-language attribute rows,
  /// each with a description and URL address, to an existing reference.
  /// </summary>
  public class URLReferenceModule: BaseModule {
    #region constructors

    /// <summary>
    /// Object constructor
    /// </summary>
    /// <param name="inMicroCoreModule">Instance of the parent object</param>
    public URLReferenceModule(MicroCoreModule inMicroCoreModule): base(inMicroCoreModule) {}
    #endregion // constructors
    #region request handlers

    /// <summary>
    /// Stores an URL reference data.
    /// </summary>
    /// <param name="inpURLReference">
    /// Attributes of URL reference to be stored.
    /// 	</param>
    /// <param name="outURLReferenceID">
    /// The ID of the URL reference.
    /// 	</param>
    /// 
    /// <returns>
    /// - 0 - if operation has successfully completed
    /// - 1 - if operation has failed due to error causing by database operation which can not by fixed by correcting of the parameters values, e.g. number
    /// 	overflow, database engine error, etc.;
    ///       
    ///	
    /// Return values given before are only values of cascades which have generated additional errors ONLY. Errors of the
    /// actual cascade have return values starting by two non zero digits (with respect of direction in which the cascade
    /// is reducing. So in the begining of the cascade, the 2 non zero digits are the most significant ones, then going in
    /// direction to the bottom of cascade, you will find here one non zero digit (useally), then the others will be
    /// reduced by more significant digit and finnaly in the bottom of cascade, all of them will start by 0.
    /// - 2 - operation has succeeded; operation with some values given by user has succeeded by correcting them or by
    /// 	neglecting them (in this case, paramater number will be specified in next warning additionally)
    /// - 4 - operation has successfully completed.
    ///   </returns>
    public int StoreURLReference(URLReference inpURLReference, int inpURLReferenceHolderID, ref int outURLReferenceID) {
      int ret = 0;

      // The parameter names have to match those declared by sp_create_URLReference.
      SqlParameter[] sqlParams = new SqlParameter[4];
      // The parameters are built before the try block, so a null inpURLReference throws a
      // NullReferenceException to the caller instead of returning an error code.
      sqlParams[0] = new SqlParameter("@icon", DbType.AnsiStringFixedLength); sqlParams[0].Value = inpURLReference.Icon;
      sqlParams[1] = new SqlParameter("@reference_type", DbType.Int16); sqlParams[1].Value = inpURLReference.ReferenceType;
      sqlParams[2] = new SqlParameter("@display_text", DbType.Int16); sqlParams[2].Value = inpURLReference.DisplayText;
      sqlParams[3] = new SqlParameter("@ID_URL_reference_holder", DbType.Int32); sqlParams[3].Value = inpURLReferenceHolderID;
      // inpURLReferenceHolderID is passed through as given; whether it names an existing holder is
      // left to the procedure.
      try {
        // The cast accepts only a boxed int. A null or non-int scalar throws into the catch, and
        // outURLReferenceID keeps its previous value.
        outURLReferenceID = (int)_MicroCore.DBEngineMod.ExecuteScalar("sp_create_URLReference", sqlParams);
        ret = (int)RESULT_STATE.FINISHED;
      } catch (Exception exc) {
        // Failures are logged to the MicroCore log with the exception's Source and Message and
        // reported as SQL_QUERY_ERROR rather than rethrown.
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
    /// Stores language attributes for an URL reference.
    /// </summary>
    /// <param name="inpLanguageID">
    /// The ID of the language.
    /// 	</param>
    /// <param name="inpURLReferenceID">
    /// The ID of URL reference to store language attributes for.
    /// 	</param>
    /// <param name="inpURLReferenceLangAttrs">
    /// The language attributes of the URL reference.
    /// 	</param>
    /// <param name="outURLReferenceLangAttrsID">
    /// The ID of the language attributes.
    /// 	</param>
    /// 
    /// <returns>
    /// - 0 - if operation has successfully completed
    /// - 1 - if operation has failed due to error causing by database operation which can not by fixed by correcting of the parameters values, e.g. number
    /// 	overflow, database engine error, etc.;
    ///       
    ///	
    /// Return values given before are only values of cascades which have generated additional errors ONLY. Errors of the
    /// actual cascade have return values starting by two non zero digits (with respect of direction in which the cascade
    /// is reducing. So in the begining of the cascade, the 2 non zero digits are the most significant ones, then going in
    /// direction to the bottom of cascade, you will find here one non zero digit (useally), then the others will be
    /// reduced by more significant digit and finnaly in the bottom of cascade, all of them will start by 0.
    /// - 2 - operation has succeeded; operation with some values given by user has succeeded by correcting them or by
    /// 	neglecting them (in this case, paramater number will be specified in next warning additionally)
    /// - 4 - operation has successfully completed.
    ///   </returns>
    private int StoreURLReferenceLangAttrs(int inpLanguageID, int inpURLReferenceID, URLReferenceLangAttrs inpURLReferenceLangAttrs, ref int outURLReferenceLangAttrsID) {
      // Each call asks sp_create_URLReferenceLangAttrs for a new row and returns its ID. Calling
      // it twice for the same language and reference sends two create requests, and any duplicate
      // handling is left to the procedure.
      int ret = 0;

      // A null inpURLReferenceLangAttrs throws while these parameters are built, before the try,
      // so it surfaces as an exception.
      SqlParameter[] sqlParams = new SqlParameter[4];
      // If Description or URLAddress is null, Value is null and SqlClient sends no value for that
      // parameter. The procedure's default then applies, or the call fails; DBNull.Value is what
      // sends SQL NULL.
      sqlParams[0] = new SqlParameter("@description", DbType.AnsiStringFixedLength); sqlParams[0].Value = inpURLReferenceLangAttrs.Description;
      sqlParams[1] = new SqlParameter("@URL_address", DbType.AnsiStringFixedLength); sqlParams[1].Value = inpURLReferenceLangAttrs.URLAddress;
      sqlParams[2] = new SqlParameter("@ID_language", DbType.Int32); sqlParams[2].Value = inpLanguageID;
      sqlParams[3] = new SqlParameter("@ID_URL_reference", DbType.Int32); sqlParams[3].Value = inpURLReferenceID;
      try {
        // The same cast rule as in StoreURLReference applies: only a boxed int result is accepted,
        // otherwise the catch runs and the out ID is left unchanged.
        outURLReferenceLangAttrsID = (int)_MicroCore.DBEngineMod.ExecuteScalar("sp_create_URLReferenceLangAttrs", sqlParams);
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
    /// Adds an language attributes to an URL reference.
    /// </summary>
    /// <param name="inpLanguageID">
    /// The ID of the newly employed language.
    /// 	</param>
    /// <param name="inpURLReferenceID">
    /// The ID of the URL reference to add language attributes to.
    /// 	</param>
    /// <param name="inpURLReferenceLangAttrs">
    /// The language attributes to be added.
    /// 	</param>
    /// <param name="outURLReferenceLangAttrsID">
    /// The ID of the added language attributes.
    /// 	</param>
    /// 
    /// <returns>
    /// - 0 - if operation has successfully completed
    /// - 1 - if operation has failed due to error causing by database operation which can not by fixed by correcting of the parameters values, e.g. number
    /// 	overflow, database engine error, etc.;
    ///       
    ///	
    /// Return values given before are only values of cascades which have generated additional errors ONLY. Errors of the
    /// actual cascade have return values starting by two non zero digits (with respect of direction in which the cascade
    /// is reducing. So in the begining of the cascade, the 2 non zero digits are the most significant ones, then going in
    /// direction to the bottom of cascade, you will find here one non zero digit (useally), then the others will be
    /// reduced by more significant digit and finnaly in the bottom of cascade, all of them will start by 0.
    /// - 2 - operation has succeeded; operation with some values given by user has succeeded by correcting them or by
    /// 	neglecting them (in this case, paramater number will be specified in next warning additionally)
    /// - 4 - operation has successfully completed.
    ///   </returns>
    public int AddLangAttrsToURLReferenceRequest(int inpLanguageID, int inpURLReferenceID, URLReferenceLangAttrs inpURLReferenceLangAttrs, ref int outURLReferenceLangAttrsID) {
      // Public entry for StoreURLReferenceLangAttrs. Pass an inpURLReferenceID returned by
      // StoreURLReference; the result code is passed back unchanged.
      int ret = 0;

      ret = StoreURLReferenceLangAttrs(inpLanguageID, inpURLReferenceID, inpURLReferenceLangAttrs, ref outURLReferenceLangAttrsID);

      return ret;
    }
    #endregion // request hendlers
  } // class URLReferenceModule
} // namespace Quaretix.ValleTra.MicroCore.Catalogue
