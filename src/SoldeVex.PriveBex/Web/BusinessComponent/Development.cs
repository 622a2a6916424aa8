/*
 * Forwards menu, table-structure, field-text and master-data-upload requests to the service tier's
 * Development.asmx through SOAHelper, one web method per public method. Each call passes its
 * arguments as alternating parameter-name and value pairs. Every method except the upload unwraps
 * the returned SolreraResult into a typed list with SOAHelper.DataAs, while the upload returns the
 * SolreraResult itself. The class holds no per-call state, so the shared Instance can serve calls
 * in any order.
 */
using System.Collections.Generic;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Data.Element;
using SoldeVex.PriveBex.Service.Core.Contract.Entity;

namespace SoldeVex.PriveBex.Web.BusinessComponent
{
    /// <summary>
    /// Menus, table structure and field texts, kept by the service tier's Development.asmx.
    /// </summary>
    public class Development
    {
        /// <summary>
        /// Every call below goes to this one endpoint, so changing it moves all six methods
        /// together.
        /// </summary>
        private const string Service = "Development.asmx";

        /// <summary>
        /// One shared object is enough because the class keeps nothing between calls.
        /// </summary>
        public static readonly Development Instance = new Development();

        public List<MenuContract> GetAllMenu(string menuId, string menuText, string langId, string isMenuGroup)
        {
            return SOAHelper.DataAs<List<MenuContract>>(SOAHelper.InvokeService(Service, "GetAllMenu", "MenuId", menuId, "MenuText", menuText, "LangId", langId, "IsMenuGroup", isMenuGroup));
        }

        public List<MenuContract> GenerateHomeMenu(string menuId, string userName, string langId, string menuType)
        {
            return SOAHelper.DataAs<List<MenuContract>>(SOAHelper.InvokeService(Service, "GenerateHomeMenu", "MenuId", menuId, "UserName", userName, "LangId", langId, "MenuType", menuType));
        }

        public List<MenuContract> GenerateMenu(string parentId, string menuType, string langId, string userName)
        {
            return SOAHelper.DataAs<List<MenuContract>>(SOAHelper.InvokeService(Service, "GenerateMenu", "ParentId", parentId, "MenuType", menuType, "LangId", langId, "UserName", userName));
        }

        /// <summary>
        /// The return type is declared as IEnumerable, but the data is read as a
        /// List&lt;TableStructure&gt;, so a list sits behind the interface.
        /// </summary>
        public IEnumerable<TableStructure> GetTableStructure(string tableName)
        {
            return SOAHelper.DataAs<List<TableStructure>>(SOAHelper.InvokeService(Service, "GetTableStructure", "TableName", tableName));
        }

        public List<FieldRefTxt> GetFieldRefTxt(string fieldName, string langId)
        {
            return SOAHelper.DataAs<List<FieldRefTxt>>(SOAHelper.InvokeService(Service, "GetFieldRefTxt", "FieldName", fieldName, "LangId", langId));
        }

        /// <summary>
        /// Unlike the other calls, most of these parameter names are lower case, and two of the
        /// values are bools rather than strings; the SolreraResult comes back without being read as
        /// a list.
        /// </summary>
        public SolreraResult UploadMasterDataNew(string tableName, string tmpFilePath, string token, bool forceAction, bool simulate)
        {
            return SOAHelper.InvokeService(Service, "UploadMasterDataNew", "tableName", tableName, "tmpFilePath", tmpFilePath, "Token", token, "forceAction", forceAction, "simulate", simulate);
        }
    }
}
