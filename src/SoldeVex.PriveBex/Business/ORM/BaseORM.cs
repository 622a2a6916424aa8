/*
 * Client for the service tier's organisation-structure methods. Each public method packs its
 * arguments as name/value pairs for SOAHelper.InvokeService, which posts them to ORM.asmx under
 * the WebServiceApiUrl2 base address and returns a SolreraResult. Tree and menu queries then
 * convert the answer's data into typed lists through SOAHelper.DataAs, which gives an empty list
 * when no data comes back. The class keeps no state beyond the constant service name, so the
 * shared Instance can serve any request. Every call blocks on the HTTP post.
 */
using System.Collections.Generic;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application.Message;

namespace SoldeVex.PriveBex.Business.ORM
{
    /// <summary>
    /// The organisation structure, kept by the service tier's ORM.asmx.
    /// </summary>
    public class BaseORM
    {
        private const string Service = "ORM.asmx";

        public static readonly BaseORM Instance = new BaseORM();

        /// <summary>
        /// Runs synchronously despite its name: the answer is awaited inside the HTTP post, and its
        /// data becomes ObjectTree nodes.
        /// </summary>
        public List<ObjectTree> GetRelObjectTreeAsync(string objectId, string objectClass, string treeStructCode, string keyDate, string token)
        {
            return SOAHelper.DataAs<List<ObjectTree>>(SOAHelper.InvokeService(Service, "GetRelObjectTreeAsync", "ObjectID", objectId, "ObjectClass", objectClass, "TreeStructCode", treeStructCode, "KeyDate", keyDate, "Token", token));
        }

        /// <summary>
        /// Same request as GetRelObjectTreeAsync against the MPP method; the nodes also read
        /// HeadCount and Vacant, which stay 0 when the answer lacks them.
        /// </summary>
        public List<ObjectTreeMPP> GetRelObjectTreeAsyncMPP(string objectId, string objectClass, string treeStructCode, string keyDate, string token)
        {
            return SOAHelper.DataAs<List<ObjectTreeMPP>>(SOAHelper.InvokeService(Service, "GetRelObjectTreeAsyncMPP", "ObjectID", objectId, "ObjectClass", objectClass, "TreeStructCode", treeStructCode, "KeyDate", keyDate, "Token", token));
        }

        /// <summary>
        /// Sends KeyDateEnd as well as KeyDate, and reads plain ObjectTree nodes.
        /// </summary>
        public List<ObjectTree> GetRelObjectTreeAsyncPeriode(string objectId, string objectClass, string treeStructCode, string keyDate, string keyDateEnd, string token)
        {
            return SOAHelper.DataAs<List<ObjectTree>>(SOAHelper.InvokeService(Service, "GetRelObjectTreeAsyncPeriode", "ObjectID", objectId, "ObjectClass", objectClass, "TreeStructCode", treeStructCode, "KeyDate", keyDate, "KeyDateEnd", keyDateEnd, "Token", token));
        }

        /// <summary>
        /// outputMessage receives the service's message text whether the call succeeded or not,
        /// including the exception text of a failed post; the returned list is empty when the
        /// answer carries no data.
        /// </summary>
        public List<ObjectTree> GetObjectORM(string objectClass, string objectId, string treeStructCode, string startDate, string endDate, string token, out string outputMessage)
        {
            SolreraResult result = SOAHelper.InvokeService(Service, "GetObjectORM", "ObjectClass", objectClass, "ObjectID", objectId, "TreeStructCode", treeStructCode, "StartDate", startDate, "EndDate", endDate, "Token", token);
            outputMessage = result.message.text;
            return SOAHelper.DataAs<List<ObjectTree>>(result);
        }

        public List<ObjectTreeMPP> GetObjectORMMPP(string objectClass, string objectId, string treeStructCode, string startDate, string endDate, string token, out string outputMessage)
        {
            SolreraResult result = SOAHelper.InvokeService(Service, "GetObjectORMMPP", "ObjectClass", objectClass, "ObjectID", objectId, "TreeStructCode", treeStructCode, "StartDate", startDate, "EndDate", endDate, "Token", token);
            outputMessage = result.message.text;
            return SOAHelper.DataAs<List<ObjectTreeMPP>>(result);
        }

        public List<ObjectTree> GetObjectORMPeriode(string objectClass, string objectId, string treeStructCode, string startDate, string endDate, string token, out string outputMessage)
        {
            SolreraResult result = SOAHelper.InvokeService(Service, "GetObjectORMPeriode", "ObjectClass", objectClass, "ObjectID", objectId, "TreeStructCode", treeStructCode, "StartDate", startDate, "EndDate", endDate, "Token", token);
            outputMessage = result.message.text;
            return SOAHelper.DataAs<List<ObjectTree>>(result);
        }

        /// <summary>
        /// Only ObjectClass is sent, with no token.
        /// </summary>
        public List<ObjectContexMenu> GetContextMenuData(string objectClass, out string outputMessage)
        {
            SolreraResult result = SOAHelper.InvokeService(Service, "GetContextMenuData", "ObjectClass", objectClass);
            outputMessage = result.message.text;
            return SOAHelper.DataAs<List<ObjectContexMenu>>(result);
        }

        /// <summary>
        /// Returns the raw result, leaving the data for the caller to read; isOneLevel goes on the
        /// wire as True or False.
        /// </summary>
        public SolreraResult GetCostCenter(string objectId, string objectClass, string keyDate, bool isOneLevel, out string outputMessage)
        {
            SolreraResult result = SOAHelper.InvokeService(Service, "GetCostCenter", "ObjectID", objectId, "ObjectClass", objectClass, "KeyDate", keyDate, "IsOneLevel", isOneLevel);
            outputMessage = result.message.text;
            return result;
        }

        /// <summary>
        /// The old parent pair (parObjOld, parClassOld) travels with the new one; for example,
        /// isHead true adds IsHead=True to the form body.
        /// </summary>
        public SolreraResult AssignToObject(string obj, string objClass, string parObj, string parClass, string parObjOld, string parClassOld, string startDate, string endDate, string token, bool isHead)
        {
            return SOAHelper.InvokeService(Service, "AssignToObject", "Obj", obj, "Class", objClass, "ParObj", parObj, "ParClass", parClass, "ParObjOld", parObjOld, "ParClassOld", parClassOld,
                "StartDate", startDate, "EndDate", endDate, "Token", token, "IsHead", isHead);
        }

        /// <summary>
        /// Returns the service result unchanged; its success flag and message tell the outcome.
        /// </summary>
        public SolreraResult DelimitObject(string delimitDate, string obj, string objClass, string startDate, string endDate, string token)
        {
            return SOAHelper.InvokeService(Service, "DelimitObject", "DelimitDate", delimitDate, "Obj", obj, "Class", objClass, "StartDate", startDate, "EndDate", endDate, "Token", token);
        }
    }
}
