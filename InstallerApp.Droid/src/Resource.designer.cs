#pragma warning disable 1591

namespace InstallerApp.Droid {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource {
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public partial class Boolean {
			
			// aapt resource value: 0x7F050000
			public const int isTablet = 2131034112;
			
			static Boolean() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Boolean() {
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7F0F0000
			public const int app_name = 2131689472;
			
			// aapt resource value: 0x7F0F0001
			public const int app_specific_deep_link_scheme = 2131689473;
			
			// aapt resource value: 0x7F0F0002
			public const int auth0_data_path_prefix = 2131689474;
			
			// aapt resource value: 0x7F0F0003
			public const int auth0_data_scheme = 2131689475;
			
			// aapt resource value: 0x7F0F0004
			public const int auth0_domain = 2131689476;
			
			// aapt resource value: 0x7F0F0005
			public const int BrateVikApi_Audience = 2131689477;
			
			// aapt resource value: 0x7F0F0006
			public const int BrateVikApi_Authority = 2131689478;
			
			// aapt resource value: 0x7F0F0007
			public const int BrateVikApiHost = 2131689479;
			
			// aapt resource value: 0x7F0F0008
			public const int BrateVikClient_Id = 2131689480;
			
			// aapt resource value: 0x7F0F0009
			public const int BrateVikInstabugEnvKey = 2131689481;
			
			// aapt resource value: 0x7F0F000A
			public const int BrateVikWebAppBaseUrl = 2131689482;
			
			// aapt resource value: 0x7F0F000B
			public const int deep_links_scheme = 2131689483;
			
			// aapt resource value: 0x7F0F000C
			public const int DIPProfileSpaDomain = 2131689484;
			
			// aapt resource value: 0x7F0F000D
			public const int http_deep_links_host = 2131689485;
			
			// aapt resource value: 0x7F0F000E
			public const int url_deep_link = 2131689486;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public partial class Style {
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
