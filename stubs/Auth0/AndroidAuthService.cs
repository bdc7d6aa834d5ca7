// Stand-in for the maker's Android sign-in service, which needs the sign-in server: the signed-in
// user, and its access token, are INSTALLER_APP_USER; unset, nobody is signed in.
using System;
using System.Threading.Tasks;

namespace BrateVik.Mobile.DIP.Droid
{
    public class AndroidAuthService : IAuthService
    {
        public AndroidAuthService(BrateVikAuthConfig config)
        {
        }

        public Task<string> GetUserId() => Task.FromResult(SignedInUser);

        public Task<string> GetAccessToken() => Task.FromResult(SignedInUser);

        private static string SignedInUser => Environment.GetEnvironmentVariable("INSTALLER_APP_USER") is { Length: > 0 } user ? user : null;
    }
}
