using System;
using System.Data.SqlClient;
using Quaretix.ValleTra.Misc.Logging;
using Quaretix.ValleTra.MicroCore.Bases;

namespace Quaretix.ValleTra.MicroCore.Catalogue {
  ///<summary>
  ///Wraper for all Levels modules. Contains references to all other modules related with Levels
  ///</summary>
  public class LevelsModule: BaseModule {
    #region attributes
    /// <summary>
    /// Each submodule field stays null until its property is first read, so constructing this
    /// wrapper builds none of them.
    /// </summary>
    Levels.LevelModule _Level = null;
    Levels.LevelBasicRequestsModule _LevelBasicRequests = null;
    Levels.LevelPropertyRefinementModule _LevelPropertyRefinement = null;
    Levels.LevelRequestsModule _LevelRequests = null;
    #endregion // attributes
    #region properties

    ///<summary>
    ///LevelModule associated with the module
    ///</summary>
    public Levels.LevelModule Level {
      // The first read builds the submodule with the shared _MicroCore parent rather than this
      // wrapper. Later reads return the same instance until ReleaseSubModuls clears it.
      get { 
        if (_Level == null)
          _Level = new Levels.LevelModule(_MicroCore);
        return _Level; 
      } 
    }
		
    ///<summary>
    ///Levels.LevelBasicRequestsModule associated with the module
    ///</summary>
    public Levels.LevelBasicRequestsModule LevelBasicRequests {
      get { 
        if (_LevelBasicRequests == null)
          _LevelBasicRequests = new Levels.LevelBasicRequestsModule(_MicroCore);
        return _LevelBasicRequests; 
      } 
    }
		
    ///<summary>
    ///Levels.LevelPropertyRefinementModule associated with the module
    ///</summary>
    public Levels.LevelPropertyRefinementModule LevelPropertyRefinement {
      get { 
        if (_LevelPropertyRefinement == null)
          _LevelPropertyRefinement = new Levels.LevelPropertyRefinementModule(_MicroCore);
        return _LevelPropertyRefinement; 
      } 
    }
		
    ///<summary>
    ///Levels.LevelRequestsModule associated with the module
    ///</summary>
    public Levels.LevelRequestsModule LevelRequests {
      get { 
        if (_LevelRequests == null)
          _LevelRequests = new Levels.LevelRequestsModule(_MicroCore);
        return _LevelRequests; 
      } 
    }
    #endregion // properties
    #region constructors

    ///<summary>
    /// Object constructor
    ///</summary>
    ///<param name="inMicroCoreModule">Instance of the parent object</param>
    public LevelsModule(MicroCoreModule inMicroCoreModule): base(inMicroCoreModule) {}
    #endregion // constructors
    #region realease submoduls

    /// <summary>
    /// This only drops the cached references and disposes nothing. A caller that kept an earlier
    /// instance is not affected by this call, while the next property read builds a new one.
    /// </summary>
    public void ReleaseSubModuls() {
      if (_Level != null)
        _Level = null;
      if (_LevelBasicRequests != null)
        _LevelBasicRequests = null;
      if (_LevelPropertyRefinement != null)
        _LevelPropertyRefinement = null;
      if (_LevelRequests != null)
        _LevelRequests = null;
    }
    #endregion // realease submoduls
  } // class LevelsModule
} // namespace Quaretix.ValleTra.MicroCore.Catalogue
