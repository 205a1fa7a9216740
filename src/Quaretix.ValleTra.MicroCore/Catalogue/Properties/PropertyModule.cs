using System;
using System.Data;
using System.Data.SqlClient;
using Quaretix.ValleTra.DatabaseLayer;
using Quaretix.ValleTra.Misc.Logging;
using Quaretix.ValleTra.MicroCore.Bases;

namespace Quaretix.ValleTra.MicroCore.Catalogue.Properties {
	#region PropertyAttributes

  ///<summary>
  ///Structure containing attributes of Property
  ///</summary>
  [Serializable]
  public class PropertyAttributes: ISObjectBaseAttributes {

    #region attributes
    /// <summary>
    /// Int32.MinValue marks an integer or number field as not set. This includes the double fields,
    /// which hold -2147483648.0 rather than double.MinValue, so any test for "unset" must compare
    /// against that exact value. Date fields use DBEngine.DATETIME_NULL_VALUE for the same purpose.
    /// </summary>
    public int IDProperty = Int32.MinValue;
    public string Unit = String.Empty;
    /// <summary>
    /// MustChoose is the only flag that starts as true; every other bool here defaults to false.
    /// </summary>
    public bool MustChoose = true;
    public bool AllowOwnTextValue = false;
    public bool WriteToOrder = false;
    public int IDLanguageDependant = Int32.MinValue;
    public DateTime DateFrom = DBEngine.DATETIME_NULL_VALUE;
    public DateTime DateTo = DBEngine.DATETIME_NULL_VALUE;
    /// <summary>
    /// DateStep is a double, not a TimeSpan. It shares the Int32.MinValue unset marker with the
    /// number range fields.
    /// </summary>
    public double DateStep = Int32.MinValue;
    public double NumberFrom = Int32.MinValue;
    public double NumberTo = Int32.MinValue;
    public double NumberStep = Int32.MinValue;
    public DateTime DefaultDate = DBEngine.DATETIME_NULL_VALUE;
    public double DefaultNumber = Int32.MinValue;
    public int IDDefaultPropertyTextValue = Int32.MinValue;
    public bool DefaultBool = false;
    /// <summary>
    /// Type, ParamSearchControlType, Kind and FulltextMode are Int16 codes that start at 0, so 0
    /// rather than a sentinel is their unset value.
    /// </summary>
    public Int16 Type = 0;
    public bool ParamSearchDisabled = false;
    public Int16 ParamSearchControlType = 0;
    public int Priority = Int32.MinValue;
    public Int16 Kind = 0;
    public bool FulltextSearch = false;
    public Int16 FulltextMode = 0;
    public string FulltextOptions = String.Empty;
    #endregion // attributes

    #region ISObject implementation

    /// <summary>
    /// Update method which is used by ISObject
    /// </summary>
    /// <returns>ID</returns>
    public override int GetPrimaryKey() {
    // A freshly built instance reports Int32.MinValue here until SetPrimaryKey assigns a real ID.
    return IDProperty;
    }

    /// <summary>
    /// Update method which is used by ISObject
    /// </summary>
    /// <param name="Value">Value to be set for IDs attribute (objects should have only one attribute which holds PrimaryKey!!!!)</param>
    public override void SetPrimaryKey(int Value) {
      // Only IDProperty is written; no other field is kept in step with the key.
      IDProperty = Value;
    }

    #endregion //ISObject implementation
  } // class PropertyAttributes
	#endregion // PropertyAttributes

  /// <summary>
  /// PropertyModule reads single columns from the row that sp_read_Property returns. Each public
  /// Read method forwards to a private Get method and passes its result code back unchanged.
  /// </summary>
  public class PropertyModule: BaseModule {
    #region constructors

    ///<summary>
    /// Object constructor
    ///</summary>
    ///<param name="inMicroCoreModule">Instance of the parent object</param>
    public PropertyModule(MicroCoreModule inMicroCoreModule): base(inMicroCoreModule){}
		
    #endregion // constructors
    #region request handlers



    /// <summary>
    /// Reads property lang dependant id.
    /// </summary>
    /// 
    ///	<param name="inpPropertyID">
    /// The id of table Property.
    ///	</param>
    ///	<param name="outLangDependantID">
    /// The lang dependant id.
    ///	</param>
    ///	
    /// <returns>
    /// - 0 - if operation has succeeded;
    /// - 1 - if operation has failed due to error causing by database operation which can not by fixed by correcting
    /// of the parameters values, e.g. number overflow, database engine error, etc.;
    ///       
    ///	
    /// <br>After processing all three methods (StorePropertyData, UpdatePropertyData, DeletePropertyData) their
    /// results are writing to the log on level other than BaseLevel by using LogObjectModule and
    /// its method for writing results (if LogFileID attribute is specified).
    ///	</br>
    ///	
    /// Return values given before are only values of cascades which have generated additional
    /// errors ONLY. Errors of the actual cascade have return values starting by two non zero digits (with respect of 
    /// direction in which the cascade is reducing. So in the begining of the cascade, the 2 non zero digits are the most
    /// significant ones, then going in direction to the bottom of cascade, you will find here one non zero digit (useally),
    /// then the others will be reduced by more significant digit and finnaly in the bottom of cascade, all of them will start
    /// by 0.
    /// 		   </returns>
    public int ReadPropertyLangDependantID(int inpPropertyID, ref int outLangDependantID)
    {
      int ret = 0;
      // Both the result code and the out value come straight from GetPropertyLangDependantID.
      ret = GetPropertyLangDependantID(inpPropertyID, ref outLangDependantID);
      return ret;
    }


    /// <summary>
    /// Gets property lang dependant id.
    /// </summary>
    /// 
    ///	<param name="inpPropertyID">
    /// The property id.
    ///	</param>
    ///	<param name="outLangDependantID">
    /// The lang dependant id.
    ///	</param>
    ///	
    /// <returns>
    /// - 0 - if operation has successfully completed
    /// - 1 - if operation has failed due to error causing by database operation which can not by fixed by correcting of 
    /// the parameters values, e.g. number overflow, database engine error, etc.;
    ///       
    ///	
    /// Return values given before are only values of cascades which have generated additional errors ONLY. Errors of the
    /// actual cascade have return values starting by two non zero digits (with respect of direction in which the cascade
    /// is reducing. So in the begining of the cascade, the 2 non zero digits are the most significant ones, then going in
    /// direction to the bottom of cascade, you will find here one non zero digit (useally), then the others will be
    /// reduced by more significant digit and finnaly in the bottom of cascade, all of them will start by 0.
    /// - 4 - operation has successfully completed.
    ///   </returns>
    private int GetPropertyLangDependantID(int inpPropertyID, ref int outLangDependantID) {
    	int ret = 0;
    	
    	// @ID_property is the only input, so sp_read_Property is keyed on the property ID alone.
    	SqlParameter[] sqlParams = new SqlParameter[1];
      sqlParams[0] = new SqlParameter("@ID_property", DbType.Int32);
      sqlParams[0].Value = inpPropertyID;

    	try {
        // All three Get methods call the same procedure and pick columns by position: ordinal 1
        // for the ISObject ID, 2 for the lang dependant ID and 5 for the property base ID.
        // Reordering the procedure's result columns changes what these methods return without
        // raising any error.
        SqlDataReader sqlDataReader = _MicroCore.DBEngineMod.ExecuteReader("sp_read_Property", sqlParams);
        // When no row matches, the out parameter keeps whatever the caller passed in and the
        // method still reports FINISHED. A caller that must detect a missing property has to
        // preset the value, for example to Int32.MinValue, and check it afterwards. A NULL in the
        // column makes GetInt32 throw, which the catch turns into SQL_QUERY_ERROR.
        if (sqlDataReader.Read())
          outLangDependantID = sqlDataReader.GetInt32(2);
        sqlDataReader.Close();
    		ret = (int)RESULT_STATE.FINISHED;
      } catch (Exception exc) {
        // Any exception from the procedure call, the read or the column conversion is logged to
        // the MicroCore log at normal priority. It becomes SQL_QUERY_ERROR instead of being
        // rethrown. The out parameter stays as it was unless the failure came after the
        // assignment.
        MessageLogRequest logMessageRequest = new MessageLogRequest();
        // Only the exception's Source and Message are recorded.
        logMessageRequest.Description = exc.Source;
        logMessageRequest.Message = exc.Message;
        logMessageRequest.Priority = (int)TracePrior.TP_Normal;
        logMessageRequest.LogFileID = LogFileIdentifier.MicroCoreLog;
        logMessageRequest.RequestType = LogRequestType.MessageLogRequest;
        _MicroCore.LogObjectMod.WriteMessage(logMessageRequest);
        ret = (int)RESULT_STATE.SQL_QUERY_ERROR;
      }; 

    	return ret;
    }


    /// <summary>
    /// Reads property isobject ID.
    /// </summary>
    /// 
    ///	<param name="inpPropertyID">
    /// The id of table Property.
    ///	</param>
    ///	<param name="outISObjectID">
    /// The isobject id.
    ///	</param>
    ///	
    /// <returns>
    /// - 0 - if operation has succeeded;
    /// - 1 - if operation has failed due to error causing by database operation which can not by fixed by correcting
    /// of the parameters values, e.g. number overflow, database engine error, etc.;
    ///       
    ///	
    /// <br>After processing all three methods (StorePropertyData, UpdatePropertyData, DeletePropertyData) their
    /// results are writing to the log on level other than BaseLevel by using LogObjectModule and
    /// its method for writing results (if LogFileID attribute is specified).
    ///	</br>
    ///	
    /// Return values given before are only values of cascades which have generated additional
    /// errors ONLY. Errors of the actual cascade have return values starting by two non zero digits (with respect of 
    /// direction in which the cascade is reducing. So in the begining of the cascade, the 2 non zero digits are the most
    /// significant ones, then going in direction to the bottom of cascade, you will find here one non zero digit (useally),
    /// then the others will be reduced by more significant digit and finnaly in the bottom of cascade, all of them will start
    /// by 0.
    /// 		   </returns>
    public int ReadPropertyISObjectID(int inpPropertyID, ref int outISObjectID)
    {
      int ret = 0;
      // The result code of GetPropertyISObjectID is passed through unchanged.
      ret = GetPropertyISObjectID(inpPropertyID, ref outISObjectID);
      return ret;
    }


    /// <summary>
    /// Gets property isobject ID.
    /// </summary>
    /// 
    ///	<param name="inpPropertyID">
    /// The property id.
    ///	</param>
    ///	<param name="outISObjectID">
    /// The isobject id.
    ///	</param>
    ///	
    /// <returns>
    /// - 0 - if operation has successfully completed
    /// - 1 - if operation has failed due to error causing by database operation which can not by fixed by correcting of 
    /// the parameters values, e.g. number overflow, database engine error, etc.;
    ///       
    ///	
    /// Return values given before are only values of cascades which have generated additional errors ONLY. Errors of the
    /// actual cascade have return values starting by two non zero digits (with respect of direction in which the cascade
    /// is reducing. So in the begining of the cascade, the 2 non zero digits are the most significant ones, then going in
    /// direction to the bottom of cascade, you will find here one non zero digit (useally), then the others will be
    /// reduced by more significant digit and finnaly in the bottom of cascade, all of them will start by 0.
    /// - 4 - operation has successfully completed.
    ///   </returns>
    private int GetPropertyISObjectID(int inpPropertyID, ref int outISObjectID) {
    	int ret = 0;
    	
    	SqlParameter[] sqlParams = new SqlParameter[1];
      sqlParams[0] = new SqlParameter("@ID_property", DbType.Int32);
      sqlParams[0].Value = inpPropertyID;

    	try {
        // Reads ordinal 1 of the sp_read_Property row; the column positions are shared with
        // GetPropertyLangDependantID.
        SqlDataReader sqlDataReader = _MicroCore.DBEngineMod.ExecuteReader("sp_read_Property", sqlParams);
        // No matching row leaves outISObjectID unchanged while still returning FINISHED. A NULL
        // column value throws and ends in SQL_QUERY_ERROR.
        if (sqlDataReader.Read())
          outISObjectID = sqlDataReader.GetInt32(1);
        sqlDataReader.Close();
    		ret = (int)RESULT_STATE.FINISHED;
      } catch (Exception exc) {
        // Failures are logged and mapped to SQL_QUERY_ERROR exactly as in
        // GetPropertyLangDependantID.
        MessageLogRequest logMessageRequest = new MessageLogRequest();
        logMessageRequest.Description = exc.Source;
        logMessageRequest.Message = exc.Message;
        logMessageRequest.Priority = (int)TracePrior.TP_Normal;
        logMessageRequest.LogFileID = LogFileIdentifier.MicroCoreLog;
        logMessageRequest.RequestType = LogRequestType.MessageLogRequest;
        _MicroCore.LogObjectMod.WriteMessage(logMessageRequest);
        ret = (int)RESULT_STATE.SQL_QUERY_ERROR;
      }; 

    	return ret;
    }

    /// <summary>
    /// Reads property property base ID.
    /// </summary>
    /// 
    ///	<param name="inpPropertyID">
    /// The id of table Property.
    ///	</param>
    ///	<param name="outPropertyBaseID">
    /// The property base id.
    ///	</param>
    ///	
    /// <returns>
    /// - 0 - if operation has succeeded;
    /// - 1 - if operation has failed due to error causing by database operation which can not by fixed by correcting
    /// of the parameters values, e.g. number overflow, database engine error, etc.;
    ///       
    ///	
    /// <br>After processing all three methods (StorePropertyData, UpdatePropertyData, DeletePropertyData) their
    /// results are writing to the log on level other than BaseLevel by using LogObjectModule and
    /// its method for writing results (if LogFileID attribute is specified).
    ///	</br>
    ///	
    /// Return values given before are only values of cascades which have generated additional
    /// errors ONLY. Errors of the actual cascade have return values starting by two non zero digits (with respect of 
    /// direction in which the cascade is reducing. So in the begining of the cascade, the 2 non zero digits are the most
    /// significant ones, then going in direction to the bottom of cascade, you will find here one non zero digit (useally),
    /// then the others will be reduced by more significant digit and finnaly in the bottom of cascade, all of them will start
    /// by 0.
    /// 		   </returns>
    public int ReadPropertyPropertyBaseID(int inpPropertyID, ref int outPropertyBaseID)
    {
      int ret = 0;
      // The result code of GetPropertyPropertyBaseID is passed through unchanged.
      ret = GetPropertyPropertyBaseID(inpPropertyID, ref outPropertyBaseID);
      return ret;
    }


    /// <summary>
    /// Gets property property base ID.
    /// </summary>
    /// 
    ///	<param name="inpPropertyID">
    /// The property id.
    ///	</param>
    ///	<param name="outPropertyBaseID">
    /// The property base id.
    ///	</param>
    ///	
    /// <returns>
    /// - 0 - if operation has successfully completed
    /// - 1 - if operation has failed due to error causing by database operation which can not by fixed by correcting of 
    /// the parameters values, e.g. number overflow, database engine error, etc.;
    ///       
    ///	
    /// Return values given before are only values of cascades which have generated additional errors ONLY. Errors of the
    /// actual cascade have return values starting by two non zero digits (with respect of direction in which the cascade
    /// is reducing. So in the begining of the cascade, the 2 non zero digits are the most significant ones, then going in
    /// direction to the bottom of cascade, you will find here one non zero digit (useally), then the others will be
    /// reduced by more significant digit and finnaly in the bottom of cascade, all of them will start by 0.
    /// - 4 - operation has successfully completed.
    ///   </returns>
    private int GetPropertyPropertyBaseID(int inpPropertyID, ref int outPropertyBaseID) {
    	int ret = 0;
    	
    	SqlParameter[] sqlParams = new SqlParameter[1];
      sqlParams[0] = new SqlParameter("@ID_property", DbType.Int32);
      sqlParams[0].Value = inpPropertyID;

    	try {
        // Reads ordinal 5 of the sp_read_Property row; the column positions are shared with
        // GetPropertyLangDependantID.
        SqlDataReader sqlDataReader = _MicroCore.DBEngineMod.ExecuteReader("sp_read_Property", sqlParams);
        // No matching row leaves outPropertyBaseID unchanged while still returning FINISHED. A
        // NULL column value throws and ends in SQL_QUERY_ERROR.
        if (sqlDataReader.Read())
          outPropertyBaseID = sqlDataReader.GetInt32(5);
        sqlDataReader.Close();
    		ret = (int)RESULT_STATE.FINISHED;
      } catch (Exception exc) {
        // Failures are logged and mapped to SQL_QUERY_ERROR exactly as in
        // GetPropertyLangDependantID.
        MessageLogRequest logMessageRequest = new MessageLogRequest();
        logMessageRequest.Description = exc.Source;
        logMessageRequest.Message = exc.Message;
        logMessageRequest.Priority = (int)TracePrior.TP_Normal;
        logMessageRequest.LogFileID = LogFileIdentifier.MicroCoreLog;
        logMessageRequest.RequestType = LogRequestType.MessageLogRequest;
        _MicroCore.LogObjectMod.WriteMessage(logMessageRequest);
        ret = (int)RESULT_STATE.SQL_QUERY_ERROR;
      }; 

    	return ret;
    }

    #endregion // request handlers
    #region not interface request handlers

    /// <summary>
    /// Helper method for method StorePropertyData
    /// </summary>
    /// 
    ///	<param name="inpPropertyData">
    /// The employed property data.
    ///	</param>
    ///	
    /// <returns>
    /// - 0 - if operation has succeeded;
    /// - 1 - if operation has failed due to error causing by database operation which can not by fixed by correcting
    /// of the parameters values, e.g. number overflow, database engine error, etc.;
    ///       
    ///	
    /// <br>After processing all three methods (StorePropertyData, UpdatePropertyData, DeletePropertyData) their
    /// results are writing to the log on level other than BaseLevel by using LogObjectModule and
    /// its method for writing results (if LogFileID attribute is specified).
    ///	</br>
    ///	
    /// Return values given before are only values of cascades which have generated additional
    /// errors ONLY. Errors of the actual cascade have return values starting by two non zero digits (with respect of 
    /// direction in which the cascade is reducing. So in the begining of the cascade, the 2 non zero digits are the most
    /// significant ones, then going in direction to the bottom of cascade, you will find here one non zero digit (useally),
    /// then the others will be reduced by more significant digit and finnaly in the bottom of cascade, all of them will start
    /// by 0.
    ///  		 </returns>
    private int CreateProperty(PropertyData inpPropertyData)
    {
      int ret = 0;
      return ret;
    }
		

    /// <summary>
    /// Hepler method for method StorePropertyData and UpdatePropertyData
    /// </summary>
    /// 
    ///	<param name="inpISObjectID">
    /// The ISObject id.
    ///	</param>
    ///	<param name="inpLangDependantID">
    /// The lang dependant id.
    ///	</param>
    ///	<param name="inpProperty">
    /// The property attributes with already established changes.
    ///	</param>
    ///	<param name="inpPropertyBaseID">
    /// The property base id.
    ///	</param>
    ///	
    /// <returns>
    /// - 0 - if operation has succeeded;
    /// - 1 - if operation has failed due to error causing by database operation which can not by fixed by correcting
    /// of the parameters values, e.g. number overflow, database engine error, etc.;
    ///       
    ///	
    /// <br>After processing all three methods (StorePropertyData, UpdatePropertyData, DeletePropertyData) their
    /// results are writing to the log on level other than BaseLevel by using LogObjectModule and
    /// its method for writing results (if LogFileID attribute is specified).
    ///	</br>
    ///	
    /// Return values given before are only values of cascades which have generated additional
    /// errors ONLY. Errors of the actual cascade have return values starting by two non zero digits (with respect of 
    /// direction in which the cascade is reducing. So in the begining of the cascade, the 2 non zero digits are the most
    /// significant ones, then going in direction to the bottom of cascade, you will find here one non zero digit (useally),
    /// then the others will be reduced by more significant digit and finnaly in the bottom of cascade, all of them will start
    /// by 0.
    ///  		 </returns>
    private int StoreProperty(int inpISObjectID, int inpLangDependantID, PropertyAttributes inpProperty, int inpPropertyBaseID)
    {
      int ret = 0;
      		
      return ret;
    }
		

    /// <summary>
    /// Helper method for method StorePropertyData + store tables NameData and DescriptionData
    /// </summary>
    /// 
    ///	<param name="inpPropertyData">
    /// The property data to be splited.
    ///	</param>
    ///	
    ///	<param name="outISObjectData">
    /// The splitted ISObjectData
    ///	</param>
    ///	
    ///	<param name="outLangDependantData">
    /// The splitted LangDependantData
    ///	</param>
    ///	
    ///	<param name="outProperty">
    /// The splitted property
    ///	</param>
    ///	
    ///	<param name="outPropertyBaseData">
    /// The splitted PropertyBaseData
    ///	</param>
    ///	
    /// <returns>
    /// - 0 - if operation has succeeded;
    /// - 1 - if operation has failed due to error causing by database operation which can not by fixed by correcting
    /// of the parameters values, e.g. number overflow, database engine error, etc.;
    ///       
    ///	
    /// <br>After processing all three methods (StorePropertyData, UpdatePropertyData, DeletePropertyData) their
    /// results are writing to the log on level other than BaseLevel by using LogObjectModule and
    /// its method for writing results (if LogFileID attribute is specified).
    ///	</br>
    ///	
    /// Return values given before are only values of cascades which have generated additional
    /// errors ONLY. Errors of the actual cascade have return values starting by two non zero digits (with respect of 
    /// direction in which the cascade is reducing. So in the begining of the cascade, the 2 non zero digits are the most
    /// significant ones, then going in direction to the bottom of cascade, you will find here one non zero digit (useally),
    /// then the others will be reduced by more significant digit and finnaly in the bottom of cascade, all of them will start
    /// by 0.
    ///  		 </returns>
    private int SplitPropertyData(PropertyData inpPropertyData, ref ISObjectData outISObjectData, ref LangDependantData outLangDependantData, ref PropertyAttributes outProperty, ref PropertyBaseData outPropertyBaseData)
    {
      int ret = 0;
      return ret;
    }
    #endregion // not interface request handlers
  } // class PropertyModule
} // namespace Quaretix.ValleTra.MicroCore.Catalogue.Properties
