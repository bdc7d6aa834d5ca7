/*
 * Starts the Android app: when the process creates the application object, OnCreate reads
 * endpoint, Instabug and auth settings from string resources into one InstallerAppConfig. It
 * passes that config first to the host's static initializer, then to module setup along with two
 * module initializers. Module setup is typed on InstallerAndroidHost, whose auth service is built
 * on first use from the same config's AuthConfig.
 */
using System;
using Android.App;
using Android.Runtime;
using Autofac;
using InstallerApp.Droid.Modules.Projects.Legacy;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Droid;
using BrateVik.Mobile.DIP;
using BrateVik.Mobile.DIP.Droid;
using BrateVikMobileApp.MagneticTool.Droid;

namespace InstallerApp.Droid
{
    public class InstallerAndroidHost : AndroidHost, IAuthHost
    {
        private IAuthService _AuthenticationService;

        public static void Initialize(Application context, AppConfig appConfig)
        {
            AndroidHost.Initialize(context, appConfig);
        }
        /// <summary>
        /// Built on first read and cached in the field afterwards; the cast throws
        /// InvalidCastException unless the host was initialized with an InstallerAppConfig, as
        /// OnCreate does.
        /// </summary>
        public IAuthService AuthService => this._AuthenticationService
                                      ?? (this._AuthenticationService = new AndroidAuthService(((InstallerAppConfig)AppConfig).AuthConfig));
    }


    [Application(Debuggable = false, UsesCleartextTraffic = false, ResizeableActivity = false)]
    public class MainApp : Application
    {
        public static MainApp Current;
        /// <summary>
        /// The Android runtime calls this constructor to wrap the Java application object, so
        /// Current is set before OnCreate runs.
        /// </summary>
        protected MainApp(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Current = this;
        }

        public override void OnCreate()
        {
            base.OnCreate();

            var config = new InstallerAppConfig
            {
                BrateVikWebAppBaseUrl = GetString(Resource.String.BrateVikWebAppBaseUrl),
                BrateVikApiHost = GetString(Resource.String.BrateVikApiHost),
                BrateVikInstabugToken = GetString(Resource.String.BrateVikInstabugEnvKey),
                AuthConfig = new BrateVikAuthConfig()
                {
                    ClientId = GetString(Resource.String.BrateVikClient_Id),
                    Domain = GetString(Resource.String.BrateVikApi_Authority),
                    Audience = GetString(Resource.String.BrateVikApi_Audience)
                },
                DIPProfileSpaDomain = GetString(Resource.String.DIPProfileSpaDomain)
            };

            InstallerAndroidHost.Initialize(this, config);


            InstallerApp.Modules.Initialize<InstallerAndroidHost>(
                config,
                new Initializer(),
                new MagneticToolModuleInitializer()
            );
        }

        public class Initializer : IModuleInitializer
        {
            public void Initialize(ContainerBuilder container)
            {
                // One shared LegacyDataProvider instance is resolved for every interface it
                // implements.
                container.RegisterType<LegacyDataProvider>().AsImplementedInterfaces().SingleInstance();
            }
        }
    }
}
