using System.Threading.Tasks;
using BrateVik.Mobile.Core;

namespace BrateVik.Mobile.DIP
{
    public interface IAuthService
    {
        Task<string> GetUserId();

        Task<string> GetAccessToken();
    }

    /// <summary>
    /// A host that signs its user in.
    /// </summary>
    public interface IAuthHost
    {
        IAuthService AuthService { get; }
    }

    public static class AuthService
    {
        /// <summary>
        /// The host's sign-in service, where the host has one.
        /// </summary>
        public static IAuthService Current => (App.Host as IAuthHost)?.AuthService;
    }

    public class BrateVikAuthConfig
    {
        public string ClientId { get; set; }

        public string Domain { get; set; }

        public string Audience { get; set; }
    }

    public interface IModuleInitializer
    {
        void Initialize(Autofac.ContainerBuilder container);
    }
}
