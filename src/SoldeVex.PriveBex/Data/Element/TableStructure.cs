/*
 * Every member is a string, including sizes such as Length, Prec and Scale and flags such as
 * AllowNull and IsPrimaryKey, so code reading them must parse the text itself.
 */
namespace SoldeVex.PriveBex.Data.Element
{
    /// <summary>
    /// A field of a table as the table designer keeps it, with its texts in one language.
    /// </summary>
    public class TableStructure
    {
        public string FieldName { get; set; }

        public string FieldDataType { get; set; }

        public string DataRef { get; set; }

        /// <summary>
        /// A string, not a number; empty or non-numeric text is possible and must be handled by
        /// whoever parses it.
        /// </summary>
        public string Length { get; set; }

        public string Prec { get; set; }

        public string Scale { get; set; }

        public string TableRef { get; set; }

        public string SearchFunction { get; set; }

        public string SearchType { get; set; }

        public string FormatRef { get; set; }

        public string DefaultValue { get; set; }

        public string AllowNull { get; set; }

        /// <summary>
        /// A flag held as text; its spelling depends on the data that fills it.
        /// </summary>
        public string IsPrimaryKey { get; set; }

        public string IsIndexKey { get; set; }

        public string IsDescendingIndexKey { get; set; }

        public string IsIdentity { get; set; }

        public string IsRequired { get; set; }

        public string ColumnNo { get; set; }

        public string GridView { get; set; }

        public string ReadOnly { get; set; }

        /// <summary>
        /// Language of the ShortDescription, HeaderTitle and ScreenCaption texts that follow.
        /// </summary>
        public string LangId { get; set; }

        public string ShortDescription { get; set; }

        public string HeaderTitle { get; set; }

        public string ScreenCaption { get; set; }

        public string DisplayValue { get; set; }

        public string ValueField { get; set; }

        public string SelectFunction { get; set; }

        public string IsHidden { get; set; }

        public string Sequence { get; set; }

        public string LookupFilter { get; set; }

        public string LookupGrid { get; set; }
    }
}
