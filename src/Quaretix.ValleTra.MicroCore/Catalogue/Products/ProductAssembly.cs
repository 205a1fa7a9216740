/*
 * Stores and reads a product's assembly, the record that links a product to its
 * component-of-product rows and component groups. Public Read methods delegate to private Get
 * methods. Each Get method runs one stored procedure through DBEngineMod and turns any exception
 * into a catalogue log entry plus SQL_QUERY_ERROR. AssignComponentToAssemblyReq is the request
 * path: it resolves the product's IS object ID and checks the session's rights. On approval it
 * finds or creates the product's assembly and stores the component in it. In every case it stores
 * a logged request. StoreProductAssemblyData converts the data wrapper into attributes before
 * StoreProductAssembly inserts the row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;

using Quaretix.ValleTra.MicroCore.Catalogue.Products.Components;
using Quaretix.ValleTra.MicroCore.Users;
using Quaretix.ValleTra.MicroCore.Users.Rights;
using Quaretix.ValleTra.MicroCore.Users.Logging;

using Quaretix.ValleTra.Misc.Logging;

namespace Quaretix.ValleTra.MicroCore.Catalogue.Products
{
    [Serializable]
    public class ProductAssemblyAttributes : BaseAttributes
    {
        public override int GetPrimaryKey()
        {
            return IDRow;
        } // GetPrimaryKey

        public override void SetPrimaryKey(int Value)
        {
            IDRow = Value;
        } // SetPrimaryKey

        /// <summary>
        /// IDRow is the assembly's key and IDProduct its owning product. StoreProductAssembly takes
        /// the product from its own argument rather than from this field.
        /// </summary>
        public int IDRow = int.MinValue;
        public int IDProduct = int.MinValue;
        /// <summary>
        /// CanChooseFromAllParts defaults to false and is the only attribute StoreProductAssembly
        /// sends besides the product ID.
        /// </summary>
        public bool CanChooseFromAllParts = false;
    } // ProductAssemblyAttributes
    

    public class ProductAssemblyModule : BaseModule
    {
        public ProductAssemblyModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
        {
        }

        #region AssemblyEvidenceIntern
        public int ReadAssemblyIDForProduct(int inpProductID, ref int outProductAssemblyID)
        {
            int lResult = 0;

            // Output and result codes are exactly those of GetAssemblyIDForProduct.
            lResult = GetAssemblyIDForProduct(inpProductID, ref outProductAssemblyID);

            return lResult;
        } // ReadAssemblyIDForProduct

        private int GetAssemblyIDForProduct(int inpProductID, ref int outProductAssemblyID)
        {
            int lResult = 0;

            SqlParameter[] lParameters = new SqlParameter[1];

            lParameters[0] = new SqlParameter("@ID_product", DbType.Int32);
            lParameters[0].Value = inpProductID;

            try
            {
                SqlDataReader lReader = _MicroCore.DBEngineMod.ExecuteReader("sp_read_ProductAssembly", lParameters);
                // Only the first row's 32-bit column 0 is taken. With no row, outProductAssemblyID
                // keeps its input. AssignComponentToAssembly relies on this by presetting 0 to
                // mean that the product has no assembly yet.
                if (lReader.Read())
                    outProductAssemblyID = lReader.GetInt32(0);
                lReader.Close();
                lResult = (int)RESULT_STATE.FINISHED;
            }
            catch (Exception ex)
            {
                var log = new MessageLogRequest();
                log.Description = ex.Source;
                log.Message = ex.Message;
                log.Priority = (int)TracePrior.TP_Normal;
                log.LogFileID = LogFileIdentifier.LFI_Catalogue;
                log.RequestType = LogRequestType.RT_Sys_Create;
                _MicroCore.LogObjectMod.WriteMessage(log);

                lResult = (int)RESULT_STATE.SQL_QUERY_ERROR;
            }

            return lResult;
        } // GetAssemblyIDForProduct

        public int ReadCompOfProductIDsForAssembly(int inpProductAssemblyID, ref ArrayList outCompOfProductIDList)
        {
            int lResult = 0;

            lResult = GetCompOfProductIDsForAssembly(inpProductAssemblyID, ref outCompOfProductIDList);

            return lResult;
        } // ReadCompOfProductIDsForAssembly

        private int GetCompOfProductIDsForAssembly(int inpProductAssemblyID, ref ArrayList outCompOfProductIDList)
        {
            int lResult = 0;

            SqlParameter[] lParameters = new SqlParameter[1];

            lParameters[0] = new SqlParameter("@ID_product_assembly", DbType.Int32);
            lParameters[0].Value = inpProductAssemblyID;

            try
            {
                SqlDataReader lReader = _MicroCore.DBEngineMod.ExecuteReader("sp_read_ComponentOfProduct", lParameters);
                // Every row's column 0 is appended to the caller's list, and entries already in it
                // stay, so a filled list gets the new IDs added after them. If rows come back and
                // the list is null, Add throws and the call reports SQL_QUERY_ERROR. If an
                // exception occurs partway through, rows already added remain in the list.
                while (lReader.Read())
                    outCompOfProductIDList.Add(lReader.GetInt32(0));
                lReader.Close();
                lResult = (int)RESULT_STATE.FINISHED;
            }
            catch (Exception ex)
            {
                var log = new MessageLogRequest();
                log.Description = ex.Source;
                log.Message = ex.Message;
                log.Priority = (int)TracePrior.TP_Normal;
                log.LogFileID = LogFileIdentifier.LFI_Catalogue;
                log.RequestType = LogRequestType.RT_Sys_Create;
                _MicroCore.LogObjectMod.WriteMessage(log);

                lResult = (int)RESULT_STATE.SQL_QUERY_ERROR;
            }

            return lResult;
        } // GetCompOfProductIDsForAssembly

        public int ReadComponentGroupIDsForAssembly(int inpProductAssemblyID, ref ArrayList outComponentGroupIDList)
        {
            int lResult = 0;

            lResult = GetComponentGroupIDsForAssembly(inpProductAssemblyID, ref outComponentGroupIDList);

            return lResult;
        } // ReadComponentGroupIDsForAssembly

        private int GetComponentGroupIDsForAssembly(int inpProductAssemblyID, ref ArrayList outComponentGroupIDList)
        {
            int lResult = 0;

            SqlParameter[] lParameters = new SqlParameter[1];

            lParameters[0] = new SqlParameter("@ID_product_assembly", DbType.Int32);
            lParameters[0].Value = inpProductAssemblyID;

            try
            {
                SqlDataReader lReader = _MicroCore.DBEngineMod.ExecuteReader("sp_read_ComponentGroupForProduct", lParameters);
                // Same accumulation pattern as the component read, running
                // sp_read_ComponentGroupForProduct with the assembly ID. Group IDs are appended to
                // the caller's list.
                while (lReader.Read())
                    outComponentGroupIDList.Add(lReader.GetInt32(0));
                lReader.Close();
                lResult = (int)RESULT_STATE.FINISHED;
            }
            catch (Exception ex)
            {
                var log = new MessageLogRequest();
                log.Description = ex.Source;
                log.Message = ex.Message;
                log.Priority = (int)TracePrior.TP_Normal;
                log.LogFileID = LogFileIdentifier.LFI_Catalogue;
                log.RequestType = LogRequestType.RT_Sys_Create;
                _MicroCore.LogObjectMod.WriteMessage(log);

                lResult = (int)RESULT_STATE.SQL_QUERY_ERROR;
            }

            return lResult;
        } // GetComponentGroupIDsForAssembly

        private int ReadDefaultComponentIDsForAssembly(int inpProductAssemblyID, ref ArrayList outProductComponentIDList)
        {
            ArrayList lCompGroupIDList = new ArrayList();
            int lResult = 0;

            int lCompGroupID = 0;

            // Group IDs go into a list created inside this method, so the loop below works on this
            // method's own list. The lookup's result code is not checked, so a failed read simply
            // leaves that list empty.
            ReadComponentGroupIDsForAssembly(inpProductAssemblyID, ref lCompGroupIDList);

            SupplyEmptyDefaultComponentIDList(ref outProductComponentIDList);
            // The loop runs while lCompGroupIDList still has entries, so it finishes only when
            // ListRead takes the entry it reads out of the list. Each pass reads one group ID and
            // asks the component-group submodule for that group's default product IDs.
            while (lCompGroupIDList.Count > 0)
            {
                _MicroCore.Bases.List.ListRead(lCompGroupIDList, ref lCompGroupID);
                _MicroCore.Catalogue.Products.Components.ComponentGroup.ReadDefaultProductIDsForCompGroup(lCompGroupID, ref outProductComponentIDList);
                _MicroCore.Bases.List.ListAddList(outProductComponentIDList, ref outProductComponentIDList);
            } // while

            // lResult is never reassigned, so the method returns 0 whatever the reads did.
            return lResult;
        } // ReadDefaultComponentIDsForAssembly

        private int SupplyEmptyDefaultComponentIDList(ref ArrayList outProductComponentIDList)
        {
            int lResult = 0;

            return lResult;
        } // SupplyEmptyDefaultComponentIDList

        private int SupplyProductAssemblyData(ref ProductAssemblyData outProductAssemblyData)
        {
            int lResult = 0;

            return lResult;
        } // SupplyProductAssemblyData

        public int StoreProductAssemblyData(ProductAssemblyData inpProductAssemblyData, int inpProductID, ref int outProductAssemblyID)
        {
            ProductAssemblyAttributes lProductAssembly = new ProductAssemblyAttributes();
            int lResult = 0;

            // SplitProductAssemblyData replaces lProductAssembly with the ProductAssembly object
            // held by inpProductAssemblyData. StoreProductAssembly therefore reads the caller's
            // own object, and the instance created above is discarded.
            SplitProductAssemblyData(inpProductAssemblyData, ref lProductAssembly);
            lResult = StoreProductAssembly(lProductAssembly, inpProductID, ref outProductAssemblyID);

            return lResult;
        } // StoreProductAssemblyData

        private int StoreProductAssembly(ProductAssemblyAttributes inpProductAssembly, int inpProductID, ref int outProductAssemblyID)
        {
            int lResult = 0;

            SqlParameter[] lParameters;
            lParameters = new SqlParameter[2];

            lParameters[0] = new SqlParameter("@can_choose_from_all_parts", DbType.Int16);
            lParameters[0].Value = inpProductAssembly.CanChooseFromAllParts;

            lParameters[1] = new SqlParameter("@ID_product", DbType.Int32);
            lParameters[1].Value = inpProductID;

            try
            {
                // The row is created from just the flag and the product ID. The procedure's scalar
                // result, unboxed to int, becomes outProductAssemblyID. A null or non-int result
                // throws and leaves that output unchanged.
                outProductAssemblyID = (int)_MicroCore.DBEngineMod.ExecuteScalar("sp_create_ProductAssembly", lParameters);
                lResult = (int)RESULT_STATE.FINISHED;
            }
            catch (Exception ex)
            {
                var log = new MessageLogRequest();
                log.Description = ex.Source;
                log.Message = ex.Message;
                log.Priority = (int)TracePrior.TP_Normal;
                log.LogFileID = LogFileIdentifier.LFI_Catalogue;
                log.RequestType = LogRequestType.RT_Sys_Create;
                _MicroCore.LogObjectMod.WriteMessage(log);

                lResult = (int)RESULT_STATE.SQL_QUERY_ERROR;
            }

            return lResult;
        } // StoreProductAssembly

        public int DeleteProductAssembly(int inpProductAssemblyID)
        {
            int lResult = 0;

            SqlParameter[] lParameters = new SqlParameter[1];

            lParameters[0] = new SqlParameter("@ID_product_assembly", DbType.Int32);
            lParameters[0].Value = inpProductAssemblyID;

            try
            {
                // Deletes by assembly ID alone. The outcome is FINISHED whenever the procedure
                // runs without an exception, whether or not a row matched.
                _MicroCore.DBEngineMod.ExecuteProcedureNonQuery("sp_delete_ProductAssembly", lParameters);
                lResult = (int)RESULT_STATE.FINISHED;
            }
            catch (Exception ex)
            {
                var log = new MessageLogRequest();
                log.Description = ex.Source;
                log.Message = ex.Message;
                log.Priority = (int)TracePrior.TP_Normal;
                log.LogFileID = LogFileIdentifier.LFI_Catalogue;
                log.RequestType = LogRequestType.RT_Sys_Create;
                _MicroCore.LogObjectMod.WriteMessage(log);

                lResult = (int)RESULT_STATE.SQL_QUERY_ERROR;
            }

            return lResult;
        } // DeleteProductAssembly

        private int AssignComponentGroupToAssemblyReq()
        {
            int lResult = 0;

            return lResult;
        } // AssignComponentGroupToAssemblyReq
        #endregion

        private int AssignComponentToAssemblyReq(Quaretix.ValleTra.MicroCore.Catalogue.Products.Components.CompOfProductData inpCompOfProductData, int inpProductComponentID, int inpProductID, int inpSessionID, ref int outCompOfProductID, ref string outRefusalReason)
        {
            LoggedRequest lLoggedRequest = new LoggedRequest();
            short lAllowed = 0;
            int lResult = 0;

            int lProductISObjectID = 0;
            int lFCID = 0;
            short lRT = 0;

            // Rights are checked against the product's IS object, so the product ID is resolved to
            // that ID first. If the lookup does not set it, 0 is passed to the rights check.
            _MicroCore.Catalogue.Products.ProductIDReading.ReadProductISObjectID(inpProductID, ref lProductISObjectID);
            // The function class and right type come from the two Supply helpers below, which
            // return without assigning them, so lFCID and lRT reach CheckRights as 0.
            AssignComponentToAssemblySupplyFCID(ref lFCID);
            AssignComponentToAssemblySupplyRT(ref lRT);
            _MicroCore.Users.Rights.RightsChecking.CheckRights(lFCID, lProductISObjectID, lRT, inpSessionID, ref outRefusalReason, ref lAllowed);
            // Only an exact 1 in lAllowed permits the change. Any other value skips it, but the
            // request is still logged below.
            if (lAllowed == 1)
            {
                AssignComponentToAssembly(inpCompOfProductData, inpProductComponentID, inpProductID, ref outCompOfProductID);
            } // if
            // The log entry is built and stored on both paths. When the change was refused,
            // outCompOfProductID still holds the caller's input and outRefusalReason holds
            // whatever CheckRights wrote.
            AssignComponentToAssemblyLogEntry(outCompOfProductID, inpProductComponentID, inpProductID, outRefusalReason, ref lLoggedRequest);
            _MicroCore.LoggedRequest.StoreLoggedRequestData(lLoggedRequest);

            // Returns 0 whether the request was allowed, refused or failed. Callers learn the
            // outcome only from outCompOfProductID and outRefusalReason.
            return lResult;
        } // AssignComponentToAssemblyReq

        private int AssignComponentToAssemblySupplyFCID(ref int outFunctionClassID)
        {
            int lResult = 0;

            return lResult;
        } // AssignComponentToAssemblySupplyFCID

        private int AssignComponentToAssemblySupplyRT(ref short outRightType)
        {
            int lResult = 0;

            return lResult;
        } // AssignComponentToAssemblySupplyRT

        private int AssignComponentToAssembly(Quaretix.ValleTra.MicroCore.Catalogue.Products.Components.CompOfProductData inpCompOfProductData, int inpProductComponentID, int inpProductID, ref int outCompOfProductID)
        {
            int lResult = 0;

            int lProductAssemblyID = 0;
            ProductAssemblyData lProductAssemblyData = new ProductAssemblyData();

            // lProductAssemblyID starts at 0, and the lookup leaves it at 0 both when no assembly
            // row exists and when the query fails. Either case takes the branch below that creates
            // a new assembly.
            ReadAssemblyIDForProduct(inpProductID, ref lProductAssemblyID);

            if (lProductAssemblyID == 0)
            {
                // SupplyProductAssemblyData returns without changing lProductAssemblyData, so the
                // new assembly is stored from the object as constructed above. The new key is
                // written back into lProductAssemblyID.
                SupplyProductAssemblyData(ref lProductAssemblyData);
                StoreProductAssemblyData(lProductAssemblyData, inpProductID, ref lProductAssemblyID);
            } // if

            // The component is stored under whichever assembly ID the steps above produced, found
            // or newly created. The new component row's key is returned through
            // outCompOfProductID.
            _MicroCore.Catalogue.Products.Components.ComponentOfProduct.StoreComponentOfProductData(inpCompOfProductData, lProductAssemblyID, inpProductComponentID, ref outCompOfProductID);

            return lResult;
        } // AssignComponentToAssembly

        /// <summary>
        /// Returns 0 without filling outLoggedRequest, so the request stored afterwards is the
        /// LoggedRequest exactly as constructed by the caller.
        /// </summary>
        private int AssignComponentToAssemblyLogEntry(int inpCompOfProductID, int inpProductComponentID, int inpProductID, string inpRefusalReason, ref LoggedRequest outLoggedRequest)
        {
            int lResult = 0;

            return lResult;
        } // AssignComponentToAssemblyLogEntry

        private int RemoveComponentFromAssemblyReq()
        {
            int lResult = 0;

            return lResult;
        } // RemoveComponentFromAssemblyReq

        private int SplitProductAssemblyData(ProductAssemblyData inpProductAssemblyData, ref ProductAssemblyAttributes outProductAssembly)
        {
            int lResult = 0;

            // Copies the reference, not the fields: outProductAssembly becomes the very object
            // held in inpProductAssemblyData.ProductAssembly. A null inpProductAssemblyData throws
            // here, and nothing in this method catches it.
            outProductAssembly = inpProductAssemblyData.ProductAssembly;

            return lResult;
        } // SplitProductAssemblyData
    } // ProductAssemblyModule
} // namespace Quaretix.ValleTra.MicroCore.Catalogue.Products
