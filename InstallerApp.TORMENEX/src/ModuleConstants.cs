namespace InstallerApp.TORMENEX
{
	public class ModuleConstants
	{

		/// <summary>
		/// Alias of TORMENEXModule.Scope; a const, so it is baked into callers at compile time.
		/// </summary>
		public const string SCOPE = TORMENEXModule.Scope;

	}

}
