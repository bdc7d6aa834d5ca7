/*
 * Holds a constant with the same value as HEXModule.Scope, the module's scope name.
 */
namespace InstallerApp.HEX
{
    public class ModuleConstants
    {
        public const string SCOPE = "hex-finder";
    }
}
