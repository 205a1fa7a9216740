/*
 * Module tied to the parent MicroCoreModule through its base constructor, with three private
 * int-returning helpers that each return 0 and read or change no state.
 */
using System;
using System.Data.SqlClient;
using Quaretix.ValleTra.Misc.Logging;

namespace Quaretix.ValleTra.MicroCore.Catalogue {
  public class ManufacturerModule: BaseModule {
    #region constructors

    ///<summary>
    /// Object constructor
    ///</summary>
    ///<param name="inMicroCoreModule">Instance of the parent object</param>
    public ManufacturerModule(MicroCoreModule inMicroCoreModule): base(inMicroCoreModule) {}
    #endregion // constructors
    #region not interface request handlers

    /// <summary>
    /// Returns 0, the value that neighbouring modules document as success.
    /// </summary>
    private int CreateManufacturer() {
      int ret = 0;

      return ret;
    }
    private int StoreManufacturer() {
      int ret = 0;

      return ret;
    }

    private int SplitManufacturerData() {
      int ret = 0;

      return ret;
    }
    #endregion // not interface request hendlers
  } // class ManufacturerModule
} // namespace Quaretix.ValleTra.MicroCore.Catalogue
