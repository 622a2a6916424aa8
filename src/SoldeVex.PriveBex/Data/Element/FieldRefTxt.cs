/*
 * Holds a field name, a language id and three texts for that field, all as strings.
 */
namespace SoldeVex.PriveBex.Data.Element
{
    public class FieldRefTxt
    {
        public string FieldName { get; set; }

        public string LangId { get; set; }

        public string ShortDescription { get; set; }

        public string HeaderTitle { get; set; }

        public string ScreenCaption { get; set; }
    }
}
