namespace SoldeVex.PriveBex.Web.Util
{
    /// <summary>
    /// Set once at start from the service tier's licence check.
    /// </summary>
    public static class WebState
    {
        public static bool Licensed { get; set; }

        public static string LicenseInfo { get; set; }
    }
}
