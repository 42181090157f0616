/*
 * Keeps one token in a static field for the whole process; clearing it sets null, which
 * TokenController treats as nothing cached.
 */
namespace CYROTO.Services
{
    public class CacheManagerController
    {
        private static string _token;

        public static string GetToken()
        {
            return _token;
        }

        public static void SetToken(string token)
        {
            _token = token;
        }

        public static bool DeleteAllCredential()
        {
            _token = null;
            return true;
        }
    }
}
