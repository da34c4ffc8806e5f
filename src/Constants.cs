/*
 * Shared codes and log paths: the CSV conversions return ACTIONSUCCESS, ACTIONFAILED or
 * FILENOTFOUND, and debugLevel arguments are compared with the DBG_* values, DBG_NOBUG (0) up to
 * DBG_CRITICAL (3).
 */
namespace VelmeDor
{
    public class Constants
    {
        public const short ACTIONFAILED = -1;
        public const short ACTIONSUCCESS = 1;
        public const short ACTIONCANCEL = 2;
        public const short FILENOTFOUND = 3;

        public const short ERROR_ICON = 1;
        public const short WARNING_ICON = 2;
        public const short INFO_ICON = 3;        
        public const short QUESTION_ICON = 4;
        public const short EXCLAMATION_ICON = 5;

        public const short DBG_NOBUG = 0;
        public const short DBG_EXCEPTIONS = 1;
        public const short DBG_MAJOR = 2;
        public const short DBG_CRITICAL = 3;

        public const short PROD_CODE = 691;
        public const string EXP_MSG = "VelmeDor 6919001: ";

        /// <summary>
        /// Static, not const: the startup folder is known only at run time, and both logs sit
        /// beside the executable.
        /// </summary>
        public static string IdeaListLogFile  = System.Windows.Forms.Application.StartupPath + @"\IdeaList.Log";
        public static string fileIFLog = System.Windows.Forms.Application.StartupPath + @"\VelmeDor.Log";

    }
}
