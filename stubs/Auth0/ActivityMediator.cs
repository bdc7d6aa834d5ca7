// Stand-in for Auth0.OidcClient's ActivityMediator, the sign-in service's hand-over of callback
// links from the activity to the login flow; the sign-in service cannot be had here.
using System;

namespace Auth0.OidcClient
{
    public class ActivityMediator
    {
        public static ActivityMediator Instance { get; } = new ActivityMediator();

        public event Action<string> ActivityMessageReceived;

        public void Send(string response)
        {
            Console.WriteLine($"SIGN-IN CALLBACK {response}");
            ActivityMessageReceived?.Invoke(response);
        }
    }
}
