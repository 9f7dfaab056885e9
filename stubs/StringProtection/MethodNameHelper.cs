// Stand-in for the obfuscator's string runtime of the original build (StringProtection.MethodNameHelper).
// The strings it returned (server addresses, file names, keys, window names) are hidden by the owner's
// rule and are not decoded here: every number gives null, so each caller fails the way its own code
// handles that failure.
namespace StringProtection
{
    public static class MethodNameHelper
    {
        public static string MethodName(int n)
        {
            return null;
        }
    }
}
