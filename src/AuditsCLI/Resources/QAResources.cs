/*
 * Serves localized strings from the embedded resource set named AuditsCLI.qacli, looked up in the
 * culture that LocaleUtil.MyCultureInfo gives.
 */
using System.Resources;
using System.Reflection;

namespace Branetec.Modeling.AuditsCLI.Resources
{
    class QAResources
    {
        static QAResources()
        {
            rm = new ResourceManager("AuditsCLI.qacli", Assembly.GetExecutingAssembly());
        }
        
        #region Methods
        internal static string GetString(string key)
        {
            return rm.GetString(key, LocaleUtil.MyCultureInfo);
        }

        /// <summary>
        /// The formatting overloads fill {0} and {1} with the arguments. A key with no resource
        /// yields a null format, and string.Format then throws ArgumentNullException.
        /// </summary>
        internal static string GetString(string key, string p1)
        {
            return string.Format(GetString(key), p1);
        }

        internal static string GetString(string key, string p1, string p2)
        {
            return string.Format(GetString(key), p1, p2);
        }
        #endregion

        #region Attributes
        private static ResourceManager rm;
        #endregion
    }
}
