/*
 * Exposes this module's assembly and a single static embedded-resource provider built over that
 * assembly and shared by all callers.
 */
using System.Reflection;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp
{
    public class AppModule
    {
        public static Assembly Assembly => typeof(AppModule).Assembly;

        public static EmbeddedResourceProvider Providers { get; } = new EmbeddedResourceProvider(Assembly);
    }
}
