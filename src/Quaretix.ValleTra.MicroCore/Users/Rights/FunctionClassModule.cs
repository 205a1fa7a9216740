using System;
using System.Data.SqlClient;
using Quaretix.ValleTra.DatabaseLayer;
using Quaretix.ValleTra.Misc.Cache;

namespace Quaretix.ValleTra.MicroCore.Users.Rights
{
    /// <summary>
    /// Subsystem modul pro praci s tridami funkci
    /// </summary>
    public class FunctionClassModule: BaseModule
    {
        #region Konstruktory
        /// <summary>
        /// Defaultni konstuktor
        /// </summary>
        /// <param name="inMicroCoreModule"></param>
        public FunctionClassModule(MicroCoreModule inMicroCoreModule)
            : base(inMicroCoreModule)
        {
        }
        #endregion
        #region Chranene metody
        /// <summary>
        /// Vraci duvod, zda se jmeno tridy funkci kvuli unikatnimu indexu nepovedlo ulozit do DB.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        protected override RESULT_STATE ProcessStoreObjectError(Exception e)
        {
            // The base mapping is computed first and is kept for every error other than the
            // duplicate name.
            RESULT_STATE operationResult = base.ProcessStoreObjectError(e);

            // The stored procedure signals a duplicate function class name with the message text
            // DuplicatedFunction; it is compared case-insensitively and mapped to
            // DUPLICATEDOBJECT.
            if (e is SqlException && ((SqlException)e).Message.ToUpper() == "DuplicatedFunction".ToUpper())
                return RESULT_STATE.DUPLICATEDOBJECT;
            else
                return operationResult;
        }
        #endregion
    }
}
