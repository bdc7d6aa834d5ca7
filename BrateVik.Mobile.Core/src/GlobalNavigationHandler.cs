using BrateVik.Mobile.Core.Handlers;

namespace BrateVik.Mobile.Core
{
    /// <summary>
    /// Tells the page to navigate, through the web view's request handler.
    /// </summary>
    public static class GlobalNavigationHandler
    {
        public static IJsRequestHandler JsRequestHandler { get; set; }

        public static void NavigateToRoute(string route)
        {
            JsRequestHandler?.DispatchJsMessage("native.host.navigate", new { route });
        }
    }
}
