namespace PatchProgram
{
    /// <summary>
    /// The components that the others look up: the global settings, the DbArchive and DbLogin
    /// servers and the web query module, and whether clients are installed again when present.
    /// </summary>
    public static class CoreComponents
    {
        public static GlobalValues global_server = new GlobalValues();
        public static DbServerComponent dbarch_server = new DbServerComponent("DbArchive");
        public static DbServerComponent dblogin_server = new DbServerComponent("DbLogin");
        public static WebQueryComponent web_query = new WebQueryComponent();
        public static bool forceclientinstall = false;
    }
}
