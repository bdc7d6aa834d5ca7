// Stand-in for the module initializer of the maker's magnetic tool module, which is not part of
// this program: it registers nothing.
using Autofac;
using BrateVik.Mobile.DIP;

namespace BrateVikMobileApp.MagneticTool.Droid
{
    public class MagneticToolModuleInitializer : IModuleInitializer
    {
        public void Initialize(ContainerBuilder container)
        {
        }
    }
}
