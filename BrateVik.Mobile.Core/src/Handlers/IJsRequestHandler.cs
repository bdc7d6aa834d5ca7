namespace BrateVik.Mobile.Core.Handlers
{
    /// <summary>
    /// Sends messages to the page.
    /// </summary>
    public interface IJsRequestHandler
    {
        void DispatchJsMessage(string name, object data);
    }
}
