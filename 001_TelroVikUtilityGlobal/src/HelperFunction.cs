/*
 * Returns the given path name unchanged, whether or not it exceeds maxLen.
 */
namespace TelroVik.Utility.Global
{
    public static class HelperFunction
    {
        public static string FormatPathName(string pathName, int maxLen)
        {
            string retValue = pathName;

            // A null pathName throws here.
            if (retValue.Length <= maxLen)
            {
                return retValue;
            }

            return retValue;
        }
    }
}
