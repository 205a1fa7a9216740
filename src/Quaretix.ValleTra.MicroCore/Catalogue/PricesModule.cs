using System;
using System.Data.SqlClient;
using Quaretix.ValleTra.Misc.Logging;
using Quaretix.ValleTra.MicroCore.Bases;

namespace Quaretix.ValleTra.MicroCore.Catalogue {
	///<summary>
	///Wraper for all Prices modules. Contains references to all other modules related with Prices
	///</summary>
	public class PricesModule: BaseModule {
    #region attributes
    /// <summary>
    /// All seven fields start null and are filled lazily by the matching properties. The
    /// constructor builds none of them.
    /// </summary>
    Prices.PriceModule _Price = null;
    Prices.PriceListModule _PriceList = null;
    Prices.VATRateModule _VATRate = null;
    Prices.VATRateBasicRequestsModule _VATRateBasicRequests = null;
    Prices.CurrencyModule _Currency = null;
    Prices.DiscountModule _Discount = null;
    Prices.DiscountRequestsModule _DiscountRequests = null;
    #endregion // attributes
    #region properties

    ///<summary>
    ///Prices.PriceModule associated with the module
    ///</summary>
    public Prices.PriceModule Price {
      // The first read creates the submodule against _MicroCore, and the instance is cached until
      // ReleaseSubModuls.
      get { 
        if (_Price == null)
          _Price = new Prices.PriceModule(_MicroCore);
        return _Price; 
      } 
    }
		
    ///<summary>
    ///Prices.PriceListModule associated with the module
    ///</summary>
    public Prices.PriceListModule PriceList {
      get { 
        if (_PriceList == null)
          _PriceList = new Prices.PriceListModule(_MicroCore);
        return _PriceList; 
      } 
    }
		
    ///<summary>
    ///Prices.VATRateModule associated with the module
    ///</summary>
    public Prices.VATRateModule VATRate {
      get { 
        // VATRate and VATRateBasicRequests are separate instances, each with its own cache slot.
        // Reading one never creates the other.
        if (_VATRate == null)
          _VATRate = new Prices.VATRateModule(_MicroCore);
        return _VATRate; 
      } 
    }
		
    ///<summary>
    ///Prices.VATRateBasicRequestsModule associated with the module
    ///</summary>
    public Prices.VATRateBasicRequestsModule VATRateBasicRequests {
      get { 
        if (_VATRateBasicRequests == null)
          _VATRateBasicRequests = new Prices.VATRateBasicRequestsModule(_MicroCore);
        return _VATRateBasicRequests; 
      } 
    }
		
    ///<summary>
    ///Prices.CurrencyModule associated with the module
    ///</summary>
    public Prices.CurrencyModule Currency {
      get { 
        if (_Currency == null)
          _Currency = new Prices.CurrencyModule(_MicroCore);
        return _Currency; 
      } 
    }
		
    ///<summary>
    ///Prices.DiscountModule associated with the module
    ///</summary>
    public Prices.DiscountModule Discount {
      get { 
        if (_Discount == null)
          _Discount = new Prices.DiscountModule(_MicroCore);
        return _Discount; 
      } 
    }
		
    ///<summary>
    ///Prices.DiscountRequestsModule associated with the module
    ///</summary>
    public Prices.DiscountRequestsModule DiscountRequests {
      get { 
        if (_DiscountRequests == null)
          _DiscountRequests = new Prices.DiscountRequestsModule(_MicroCore);
        return _DiscountRequests; 
      } 
    }
    #endregion // properties
    #region constructors

    ///<summary>
    /// Object constructor
    ///</summary>
    ///<param name="inMicroCoreModule">Instance of the parent object</param>
    public PricesModule(MicroCoreModule inMicroCoreModule): base(inMicroCoreModule) {}
    #endregion // constructors
    #region realease submoduls

    /// <summary>
    /// Resets every slot to null so the next read constructs a new instance. Order does not matter
    /// because the slots do not depend on each other, and calling it twice changes nothing.
    /// </summary>
    public void ReleaseSubModuls() {
      if (_Price != null)
        _Price = null;
      if (_PriceList != null)
        _PriceList = null;
      if (_VATRate != null)
        _VATRate = null;
      if (_VATRateBasicRequests != null)
        _VATRateBasicRequests = null;
      if (_Currency != null)
        _Currency = null;
      if (_Discount != null)
        _Discount = null;
      if (_DiscountRequests != null)
        _DiscountRequests = null;
    }
    #endregion // realease submoduls
  } // class PricesModule
} // namespace Quaretix.ValleTra.MicroCore.Catalogue
