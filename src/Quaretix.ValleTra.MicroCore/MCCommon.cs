/*
 * Declares shared enumerations: the result codes that module methods return as int, function
 * identifiers, a usage value, and the stored procedure kinds for each model action. Methods start
 * from RESULT_STATE.INITIALIZED and report success as FINISHED.
 */
namespace Quaretix.ValleTra.MicroCore
{
  using System;

  // ------------------------------------------------------
  // enum declarations
  // ------------------------------------------------------
  // == MicroCore related

  public enum RESULT_STATE
  {
    INITIALIZED = 0,
    SQL_QUERY_ERROR = 0x1,
    ACCOUNTNOTFOUND = 0x2,
    INVALIDPASSWORD = 3,
    /// <summary>
    /// The modules treat FINISHED as success; callers compare against it before going on to the
    /// next step.
    /// </summary>
    FINISHED = 0x4,
    DISABLEDACCOUNT = 5,
    NOTRIGHTS = 6,
    ACCOUNTALREADYEXIST = 7,
    IGNORED = 8,
    DBITEMNOTEXISTS = 9,
    NOTIMPLEMENT = 10,
    PRIMARYKEYUNASSIGNED = 11,
    SQL_MISSINGATTRIBUTE = 12,
    CONFIG_PROCEDURENOTEXIST = 13,
    DUPLICATEDOBJECT = 14,
    OLDVERSION = 15,
    PAGEIDENTNOTFOUND = 16,
    IMAGEIDENTNOTFOUND = 17,
    USERTEXTIDENTNOTFOUND = 18,
    DUPLICATEDEXTERNALID = 19,
    TAGNOTFOUND = 20,
    TEMPLATEUSAGETYPENOTFOUND = 21,
    PROFILENOTFOUND = 22,
    PRODUCTNOTFOUND = 23
  }

  /// <summary>
  /// UNASSIGNED (0) is the starting function class in the request methods; no member has the value
  /// 12.
  /// </summary>
  public enum FunctionEnum 
  { READ_ACCOUNT = 1,
    CREATE_ACCOUNT = 2,
    CREATE_NEST = 3,
    READ_OWNACCOUNT = 4,
    UPDATE_OWNACCOUNT = 5,
    UPDATE_ACCOUNT = 6,
    DELETE_ACCOUNT = 7,
    CREATE_SUBACCCOUNT = 8,
    READ_SUBACCOUNT = 9,
    CREATE_SUBJECT = 10,
    CREATE_FUNCTION = 11,
    CREATE_LANGUAGE = 13,
    CREATE_FIRM = 14,
    READ_FIRM = 15,
    READ_SUBJECT = 16,
    UPDATE_FIRM = 17,
    UPDATE_SUBJECT = 18,
    CHANGEACCOUNTROLE = 19,
    UNASSIGNED = 0,
  }

  public enum USES
  {
    BuyingPriceForCalc = 1
  }

  // == Database related

  // Enumeration of possible types of procedures defined for each Model Action
  public enum EnumProcedureTypes
  {
    READBYPRIMARYKEY = 0,
    READBYEXTERNALID = 1,
    INSERT = 2,
    UPDATE = 3,
    DELETE = 4,
    READBYPRIMARYKEY_LANGTEXTS = 5,
    READBYFOREIGNKEYS = 6,
    READEXTERNALIDS = 7,
    READIDS = 8,
    READBYGUID = 9,
    READBLOBDATA = 10,
    WRITEBLOBDATA = 11
  }
}
