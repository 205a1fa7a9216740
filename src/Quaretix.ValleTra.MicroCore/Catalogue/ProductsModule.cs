/*
 * Groups the nine product submodules behind one object. Each property creates its submodule on
 * first read, passing _MicroCore, and caches it in a private field. Later reads return that same
 * instance. ReleaseSubModuls clears every cached field, so the next read of a property builds a
 * fresh submodule.
 */
using System;
using System.Data.SqlClient;
using Quaretix.ValleTra.DatabaseLayer;
using Quaretix.ValleTra.Misc.Logging;

namespace Quaretix.ValleTra.MicroCore.Catalogue {
  /// <summary>
  /// Wraper for all Products modules. Contains references to all other modules related with Products
  /// </summary>
  public class ProductsModule: BaseModule {
    #region attributes
    /// <summary>
    /// Cache fields for the submodules. Null means the submodule was never read or was cleared by
    /// ReleaseSubModuls, and only the matching property getter fills each field.
    /// </summary>
    Products.ProductModule _Product = null;
    Products.ProductBaseModule _ProductBase = null;
    Products.ProductAssignmentsModule _ProductAssignments = null;
    Products.ProductBasicOpsModule _ProductBasicOps = null;
    Products.ProductBasicRequestsModule _ProductBasicRequests = null;
    Products.ProductIDReadingModule _ProductIDReading = null;
    Products.ProductPropertyRefinementModule _ProductPropertyRefinement = null;
    Products.ProductAssemblyModule _ProductAssembly = null;
    Products.ComponentsModule _Components = null;
    #endregion // attributes
    #region properties

    /// <summary>
    /// Products.ProductModule associated with the module
    /// </summary>
    public Products.ProductModule Product {
      // On the first read the field is null, so a ProductModule is built with _MicroCore and
      // stored. Every later read skips construction and returns that stored object until
      // ReleaseSubModuls resets the field.
      get { 
        if (_Product == null)
          _Product = new Products.ProductModule(_MicroCore);
        return _Product; 
      } 
    }
		
    /// <summary>
    /// Products.ProductBaseModule associated with the module
    /// </summary>
    public Products.ProductBaseModule ProductBase {
      // Follows the same create-once-then-reuse rule as Product, for the base submodule.
      get { 
        if (_ProductBase == null)
          _ProductBase = new Products.ProductBaseModule(_MicroCore);
        return _ProductBase; 
      } 
    }
		
    /// <summary>
    /// Products.ProductAssignmentsModule associated with the module
    /// </summary>
    public Products.ProductAssignmentsModule ProductAssignments {
      // Builds the assignments submodule only when it is first requested, then keeps returning it.
      get { 
        if (_ProductAssignments == null)
          _ProductAssignments = new Products.ProductAssignmentsModule(_MicroCore);
        return _ProductAssignments; 
      } 
    }
		
    /// <summary>
    /// Products.ProductBasicOpsModule associated with the module
    /// </summary>
    public Products.ProductBasicOpsModule ProductBasicOps {
      get { 
        if (_ProductBasicOps == null)
          _ProductBasicOps = new Products.ProductBasicOpsModule(_MicroCore);
        return _ProductBasicOps; 
      } 
    }
		
    /// <summary>
    /// Products.ProductBasicRequestsModule associated with the module
    /// </summary>
    public Products.ProductBasicRequestsModule ProductBasicRequests {
      // Lazy creation again: the basic requests submodule costs nothing until this getter first
      // runs.
      get { 
        if (_ProductBasicRequests == null)
          _ProductBasicRequests = new Products.ProductBasicRequestsModule(_MicroCore);
        return _ProductBasicRequests; 
      } 
    }
		
    /// <summary>
    /// Products.ProductIDReadingModule associated with the module
    /// </summary>
    public Products.ProductIDReadingModule ProductIDReading {
      get { 
        if (_ProductIDReading == null)
          _ProductIDReading = new Products.ProductIDReadingModule(_MicroCore);
        return _ProductIDReading; 
      } 
    }
		
    /// <summary>
    /// Products.ProductPropertyRefinementModule associated with the module
    /// </summary>
    public Products.ProductPropertyRefinementModule ProductPropertyRefinement {
      // A second read returns the instance made by the first, so any state it holds carries across
      // calls.
      get { 
        if (_ProductPropertyRefinement == null)
          _ProductPropertyRefinement = new Products.ProductPropertyRefinementModule(_MicroCore);
        return _ProductPropertyRefinement; 
      } 
    }
		
    /// <summary>
    /// Products.ProductAssemblyModule associated with the module
    /// </summary>
    public Products.ProductAssemblyModule ProductAssembly {
      get { 
        if (_ProductAssembly == null)
          _ProductAssembly = new Products.ProductAssemblyModule(_MicroCore);
        return _ProductAssembly; 
      } 
    }
		
    /// <summary>
    /// Products.ComponentsModule associated with the module
    /// </summary>
    public Products.ComponentsModule Components {
      // The last of the nine cached getters, and the last field that ReleaseSubModuls clears.
      get { 
        if (_Components == null)
          _Components = new Products.ComponentsModule(_MicroCore);
        return _Components; 
      } 
    }
    #endregion // properties
    #region constructors

    /// <summary>
    /// Object constructor
    /// </summary>
    /// <param name="inMicroCoreModule">Instance of the parent object</param>
    public ProductsModule(MicroCoreModule inMicroCoreModule): base(inMicroCoreModule) {}
    #endregion // constructors
    #region realease submoduls

    /// <summary>
    /// Drops all nine cached references without disposing of or notifying the submodules. A caller
    /// that kept an instance from a getter goes on using that old object, while the property hands
    /// out a newly built one on its next read.
    /// </summary>
    public void ReleaseSubModuls() {
      if (_Product != null)
        _Product = null;
      if (_ProductBase != null)
        _ProductBase = null;
      if (_ProductAssignments != null)
        _ProductAssignments = null;
      if (_ProductBasicOps != null)
        _ProductBasicOps = null;
      if (_ProductBasicRequests != null)
        _ProductBasicRequests = null;
      if (_ProductIDReading != null)
        _ProductIDReading = null;
      if (_ProductPropertyRefinement != null)
        _ProductPropertyRefinement = null;
      if (_ProductAssembly != null)
        _ProductAssembly = null;
      // After this step every field is null, so each getter will build its submodule again.
      if (_Components != null)
        _Components = null;
    }
    #endregion // realease submoduls
  } // class ProductsModule
} // namespace Quaretix.ValleTra.MicroCore.Catalogue
