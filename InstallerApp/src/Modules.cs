/*
 * Builds one Autofac container by scanning the concrete types of a fixed list of module assemblies
 * for handlers. It then lets the given initializers add their own registrations and starts App
 * with a new host that carries the config.
 */
using System.Linq;
using System.Reflection;
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.DIP;
using InstallerApp.BRIVONOR;
using InstallerApp.DRAVOLIX;
using InstallerApp.ElmeTro;
using InstallerApp.FHH;
using InstallerApp.HEX;
using InstallerApp.HHW;
using InstallerApp.Projects;
using InstallerApp.RENVIVEX;
using InstallerApp.TORMENEX;

namespace InstallerApp
{
    public static class Modules
    {
        /// <summary>
        /// Order matters when two handlers share a scheme and scope: Autofac resolves a key to its
        /// last registration, so the handler from the later assembly wins.
        /// </summary>
        private static readonly Assembly[] ModuleAssemblies =
        {
            AppModule.Assembly,
            TORMENEXModule.Assembly,
            BRIVONORModule.Assembly,
            ElmeTroModule.Assembly,
            RENVIVEXModule.Assembly,
            FHHModule.Assembly,
            DRAVOLIXModule.Assembly,
            HEXModule.Assembly,
            HHWModule.Assembly,
            ProjectsModule.Assembly
        };

        /// <summary>
        /// Registers every [Handler] class of the module assemblies once under scheme://scope, runs
        /// the initializers and starts the app on a new THost.
        /// </summary>
        public static void Initialize<THost>(AppConfig config, params IModuleInitializer[] initializers) where THost : AppHost, new()
        {
            var builder = new ContainerBuilder();
            foreach (var type in ModuleAssemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract))
            {
                var descriptor = type.GetCustomAttribute<HandlerAttribute>();
                if (descriptor == null) continue;
                // One registration serves both the concrete type and the keyed HandlerBase, so
                // SingleInstance gives both kinds of lookup the same object.
                builder.RegisterType(type).AsSelf().Keyed<HandlerBase>(App.GetHandlerKey(descriptor.ServerScheme, descriptor.Scope)).SingleInstance();
            }
            // Initializers register after the scan, so when they register a service or key that a
            // scanned handler also uses, their registration is the one resolved.
            foreach (var initializer in initializers) initializer.Initialize(builder);
            App.Initialize(new THost { AppConfig = config }, builder);
        }
    }
}
