namespace SoldeVex.PriveBex.Business.ORM
{
    /// <summary>
    /// A node of the organisation tree: id is the object class followed by the 8-digit object id.
    /// </summary>
    public class ObjectTree
    {
        public string id { get; set; }

        public string text { get; set; }

        public string ObjectClass { get; set; }

        public string ObjectID { get; set; }

        public string Abbreviation { get; set; }

        public string ParentClass { get; set; }

        public string ParentID { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public bool leaf { get; set; }
    }

    /// <summary>
    /// A node of the manpower-planning tree.
    /// </summary>
    public class ObjectTreeMPP : ObjectTree
    {
        public int HeadCount { get; set; }

        public int Vacant { get; set; }
    }

    public class ObjectContexMenu
    {
        public string ObjectClass { get; set; }

        public string MenuId { get; set; }

        public string MenuText { get; set; }

        public string Action { get; set; }
    }
}
