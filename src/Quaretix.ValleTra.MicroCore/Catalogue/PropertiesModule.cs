using System;
using System.Data.SqlClient;
using Quaretix.ValleTra.Misc.Logging;
using Quaretix.ValleTra.MicroCore.Bases;

namespace Quaretix.ValleTra.MicroCore.Catalogue {
	///<summary>
	///Wraper for all Properties modules. Contains references to all other modules related with Properties
	///</summary>
	public class PropertiesModule: BaseModule {
    #region attributes
    /// <summary>
    /// Five slots are filled on demand by the properties below. The constructor leaves them all
    /// null.
    /// </summary>
    Properties.PropertyModule _Property = null;
    Properties.PropertyBaseModule _PropertyBase = null;
    Properties.PropertyBasicRequestsModule _PropertyBasicRequests = null;
    Properties.PropertyGroupModule _PropertyGroup = null;
    Properties.PropertyTextValueModule _PropertyTextValue = null;
    #endregion // attributes
    #region properties

    ///<summary>
    ///Properties.PropertyModule associated with the module
    ///</summary>
    public Properties.PropertyModule Property {
      // Created on first read with _MicroCore as parent and reused afterwards. A fresh instance
      // appears only after ReleaseSubModuls.
      get { 
        if (_Property == null)
          _Property = new Properties.PropertyModule(_MicroCore);
        return _Property; 
      } 
    }
		
    ///<summary>
    ///Properties.PropertyBaseModule associated with the module
    ///</summary>
    public Properties.PropertyBaseModule PropertyBase {
      get { 
        if (_PropertyBase == null)
          _PropertyBase = new Properties.PropertyBaseModule(_MicroCore);
        return _PropertyBase; 
      } 
    }
		
    ///<summary>
    ///Properties.PropertyBasicRequestsModule associated with the module
    ///</summary>
    public Properties.PropertyBasicRequestsModule PropertyBasicRequests {
      get { 
        if (_PropertyBasicRequests == null)
          _PropertyBasicRequests = new Properties.PropertyBasicRequestsModule(_MicroCore);
        return _PropertyBasicRequests; 
      } 
    }
		
    ///<summary>
    ///Properties.PropertyGroupModule associated with the module
    ///</summary>
    public Properties.PropertyGroupModule PropertyGroup {
      get { 
        if (_PropertyGroup == null)
          _PropertyGroup = new Properties.PropertyGroupModule(_MicroCore);
        return _PropertyGroup; 
      } 
    }
		
    ///<summary>
    ///Properties.PropertyTextValueModule associated with the module
    ///</summary>
    public Properties.PropertyTextValueModule PropertyTextValue {
      get { 
        if (_PropertyTextValue == null)
          _PropertyTextValue = new Properties.PropertyTextValueModule(_MicroCore);
        return _PropertyTextValue; 
      } 
    }
    #endregion // properties
    #region constructors

    ///<summary>
    /// Object constructor
    ///</summary>
    ///<param name="inMicroCoreModule">Instance of the parent object</param>
    public PropertiesModule(MicroCoreModule inMicroCoreModule): base(inMicroCoreModule) {}
    #endregion // constructors
    #region realease submoduls

    /// <summary>
    /// Sets each slot back to null without disposing anything. References handed out earlier are
    /// not touched, and a second call has no effect.
    /// </summary>
    public void ReleaseSubModuls() {
      if (_Property != null)
        _Property = null;
      if (_PropertyBase != null)
        _PropertyBase = null;
      if (_PropertyBasicRequests != null)
        _PropertyBasicRequests = null;
      if (_PropertyGroup != null)
        _PropertyGroup = null;
      if (_PropertyTextValue != null)
        _PropertyTextValue = null;
    }
    #endregion // realease submoduls
  } // class PropertiesModule
} // namespace Quaretix.ValleTra.MicroCore.Catalogue
