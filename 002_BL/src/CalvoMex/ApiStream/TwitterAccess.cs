using System;
using System.Threading;

namespace CalvoMex.ApiStream
{
    /// <summary>
    /// One connection to the Twitter Streaming API with the raw OAuth tokens and post
    /// parameters; every JSON object read is handed to the action. The connection itself is not
    /// written yet: Init throws NotImplementedException, which StreamCollector reports through
    /// its OnException handler.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TwitterAccess : IDisposable
    {
        private readonly string _consumerToken;
        private readonly string _consumerSecret;
        private readonly string _accessToken;
        private readonly string _accessTokenSecret;
        private readonly string _postParameters;
        private readonly Action<JSONObject, CancellationToken> _handleResult;

        public TwitterAccess(string consumerToken, string consumerSecret, string accessToken, string accessTokenSecret, string postParameters, Action<JSONObject, CancellationToken> handleResult)
        {
            _consumerToken = consumerToken;
            _consumerSecret = consumerSecret;
            _accessToken = accessToken;
            _accessTokenSecret = accessTokenSecret;
            _postParameters = postParameters;
            _handleResult = handleResult;
        }

        public bool Initialised { get; private set; }

        public int SkippedTweetsCount { get; private set; }

        public void Init()
        {
            throw new NotImplementedException("The Twitter Streaming API connection is not written yet.");
        }

        public void StartStream(CancellationToken token)
        {
            throw new NotImplementedException("The Twitter Streaming API connection is not written yet.");
        }

        public void CloseStream()
        {
        }

        public void Dispose()
        {
            CloseStream();
        }
    }
}
