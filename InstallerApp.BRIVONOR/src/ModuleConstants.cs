namespace InstallerApp.BRIVONOR {
		public class ModuleConstants {
			/// <summary>
			/// Must equal BRIVONORModule.Scope and the handler attribute scope strings.
			/// </summary>
			public const string SCOPE = "brivonor";
		}
}
