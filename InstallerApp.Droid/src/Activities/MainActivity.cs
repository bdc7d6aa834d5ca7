/*
 * Launcher activity that takes sign-in callbacks and deep links and turns accepted links into
 * in-app navigation. Both a cold start (OnCreate) and a link arriving while the activity already
 * runs (OnNewIntent) pass the link text through ProccesDeepLink. ProccesDeepLink checks the link's
 * format, authority and scheme before handing its path and query to GlobalNavigationHandler. The
 * raw link is also sent to ActivityMediator: on cold start only for the sign-in domain, on a new
 * intent always.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Content.Res;
using Android.Content.PM;
using Auth0.OidcClient;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Droid.WebActivity;

namespace InstallerApp.Droid.Activities

{
    /// <summary>
    /// SingleTask keeps one instance, so links opened while it exists arrive through OnNewIntent
    /// rather than OnCreate. The filters accept three kinds of link: sign-in callbacks (scheme,
    /// host and path prefix from resources), the app's own scheme, and auto-verified https links
    /// under the root or "/spa".
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme.Splash", MainLauncher = true, NoHistory = false,
        LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.ScreenLayout | ConfigChanges.FontScale)]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "@string/auth0_data_scheme",
        DataHost = "@string/auth0_domain",
        DataPathPrefix = "@string/auth0_data_path_prefix")]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "@string/deep_links_scheme")]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "https",
        DataHosts = new[] { "@string/http_deep_links_host", "@string/http_deep_links_host" },
        DataPathPrefixes = new[] { "", "/spa" },
        AutoVerify = true)]
    public class MainActivity : MainWebActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Phones, where the isTablet resource is false, may rotate freely; tablets keep the
            // portrait orientation set in the attribute.
            if (!Resources.GetBoolean(Resource.Boolean.isTablet))
            {
                RequestedOrientation = ScreenOrientation.FullSensor;
            }

            base.OnCreate(savedInstanceState);
            ProccesDeepLink(Intent?.DataString, false);

            // Only a sign-in callback on cold start is forwarded to the mediator, compared against
            // the configured sign-in domain.
            if (Intent?.Data?.Authority == GetString(Resource.String.auth0_domain))
            {
                ActivityMediator.Instance.Send(Intent.DataString);
            }
        }
        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
        }

        // Unlike OnCreate, every incoming link is sent to the mediator without checking its
        // domain.
        protected override void OnNewIntent(Intent? intent)
        {
            base.OnNewIntent(intent);
            ProccesDeepLink(intent.DataString, false);
            ActivityMediator.Instance.Send(intent.DataString);
        }

        // A link whose authority matches url_deep_link, with path "/projects/5" and query
        // "?tab=2", navigates to "/projects/5?tab=2". Empty text and, outside local notifications,
        // text that is not an absolute URI are ignored.
        private void ProccesDeepLink(string? dataString, bool isLocalNotification)
        {
            if (string.IsNullOrEmpty(dataString))
            {
                return;
            }

            if (!isLocalNotification && !Uri.IsWellFormedUriString(dataString, UriKind.Absolute))
            {
                return;
            }

            var uri = new Uri(dataString);
            // A link is rejected only when both tests fail: its authority is not url_deep_link and
            // its scheme is not the app-specific scheme. Local notifications skip this check.
            if (!isLocalNotification && uri.Authority != GetString(Resource.String.url_deep_link) &&
                uri.Scheme != GetString(Resource.String.app_specific_deep_link_scheme))
            {
                return;
            }

            GlobalNavigationHandler.NavigateToRoute(uri.PathAndQuery);
        }
    }
}
