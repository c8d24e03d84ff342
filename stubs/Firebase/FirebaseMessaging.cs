// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): the push service can't be reached
// here, so this registration makes its own token and hands it to each new TokenReceived subscriber.
using System;

namespace Firebase.Messaging
{
    public class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public static class FirebaseMessaging
    {
        private static readonly string token = Guid.NewGuid().ToString("N");

        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                Console.WriteLine("[Firebase Messaging] registration token " + token);
                value(null, new TokenReceivedEventArgs(token));
            }
            remove
            {
            }
        }
    }
}
