namespace Quaretix.ValleTra.MicroCore
{
  using System;

  // ------------------------------------------------------
  // enum declarations
  // ------------------------------------------------------
  // == RightsHolder related

  // slouzi pro oddeleni prava xx od definice (tj. od *),
  // ke kterym je toto pravo pouzitelne
  public enum EnumRightType
  {
    /// <summary>
    /// Values start at 1, so the default value 0 matches no right.
    /// </summary>
    ACCESS = 1,
    WRITE = 2,
    CHANGE = 3,
    DELETE = 4,
    EXECUTE = 5
  }

  // rozdeli vychozi hodnotu "nema pravo" na nejvice
  // pravdepodobne varianty
  public enum EnumCheckResult
  {
    /// <summary>
    /// Failed is zero, so an unset result counts as a failure; the members after it take the values
    /// 1 to 4.
    /// </summary>
    Failed = 0,
    OK,
    HigherLevelCheckRequired,
    RightsNotConfirmed,
    Unknown
  }

  // enumeration of Rights Holder types
  public enum EnumRightHolderType
  {
    ACCOUNT = 1,
    GROUP = 2,
    ROLE = 3
  }

  // ------------------------------------------------------
  // struct declarations
  // ------------------------------------------------------
  // == Logging related

  public struct LoggedRequest
  {
    public int IDLoggedRequest;
    public short RequestType;
    public DateTime LoggedOn;
    public string Params;
    public int IDAccount;
  }
}
