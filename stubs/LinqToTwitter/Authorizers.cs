// Stand-in for the LinqToTwitter library, which is not served (see README.md beside this file).
// The authorizers and credential stores: SingleUserAuthorizer holds an account's four tokens;
// PinAuthorizer runs the OAuth 1.0a PIN flow (request token, authorization page, PIN, access token)
// against the Twitter API at the base URL that TwitterExecute reads.
using System;
using System.Collections.Generic;

namespace LinqToTwitter
{
    public class SingleUserInMemoryCredentialStore
    {
        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public string AccessToken { get; set; }
        public string AccessTokenSecret { get; set; }
    }

    public class SingleUserAuthorizer
    {
        public SingleUserInMemoryCredentialStore CredentialStore { get; set; }
    }

    /// <summary>
    /// Credentials of the PIN flow. After authorization OAuthToken holds the access token and
    /// AccessToken the access token's secret.
    /// </summary>
    public class InMemoryCredentials
    {
        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public string OAuthToken { get; set; }
        public string AccessToken { get; set; }
    }

    public class PinAuthorizer
    {
        public InMemoryCredentials Credentials { get; set; }
        public bool UseCompression { get; set; }
        /// <summary>Shows the user the authorization page at the given address.</summary>
        public Action<string> GoToTwitterAuthorization { get; set; }
        /// <summary>Answers the PIN the authorization page gave the user.</summary>
        public Func<string> GetPin { get; set; }

        public void Authorize()
        {
            if (Credentials == null)
                throw new InvalidOperationException("Credentials are not set.");
            if (GoToTwitterAuthorization == null || GetPin == null)
                throw new InvalidOperationException("GoToTwitterAuthorization and GetPin must be set.");

            var execute = new TwitterExecute(Credentials.ConsumerKey, Credentials.ConsumerSecret, UseCompression);
            Dictionary<string, string> requestToken = execute.PostOAuth("oauth/request_token",
                new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("oauth_callback", "oob") }, null, null);
            string token = requestToken["oauth_token"];

            GoToTwitterAuthorization(execute.BaseUrl + "oauth/authorize?oauth_token=" + TwitterExecute.Encode(token));
            string pin = GetPin();

            Dictionary<string, string> accessToken = execute.PostOAuth("oauth/access_token",
                new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("oauth_verifier", pin) }, token, requestToken["oauth_token_secret"]);
            Credentials.OAuthToken = accessToken["oauth_token"];
            Credentials.AccessToken = accessToken["oauth_token_secret"];
        }
    }
}
