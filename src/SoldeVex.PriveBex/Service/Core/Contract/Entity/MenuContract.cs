/*
 * One menu entry with all values as strings; ParentId and IsMenuGroup are text too, so any tree
 * building or flag test compares strings.
 */
namespace SoldeVex.PriveBex.Service.Core.Contract.Entity
{
    public class MenuContract
    {
        public string MenuId { get; set; }

        public string ParentId { get; set; }

        public string MenuText { get; set; }

        public string MenuType { get; set; }

        public string LangId { get; set; }

        public string Url { get; set; }

        public string IsMenuGroup { get; set; }
    }
}
