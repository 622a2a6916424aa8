/*
 * One language id in a static property, so every request in the process shares it.
 */
namespace SoldeVex.PriveBex.Business.Util
{
    public static class LangData
    {
        public static string LangId { get; set; }
    }
}
