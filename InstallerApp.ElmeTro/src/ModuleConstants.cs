namespace InstallerApp.ElmeTro
{
    public class ModuleConstants
    {
        /// <summary>
        /// Holds the same text as ElmeTroModule.Scope; the two must stay equal.
        /// </summary>
        public const string SCOPE = "elmetro";
    }
}
