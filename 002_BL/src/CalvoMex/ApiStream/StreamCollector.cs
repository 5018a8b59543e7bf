/*
 * Runs a background task that repeatedly opens a stream connection through TwitterAccess and hands
 * each result to a caller-supplied callback, reconnecting whenever a stream pass ends.
 * StartCollecting creates the cancellation source and the task. StopCollecting cancels the task,
 * closes the live stream and the result store, then waits for the task to finish. The constructor
 * and StartCollecting set the fields the task reads, so StopCollecting and Wait do nothing until
 * StartCollecting has run.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CalvoMex.ApiStream
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class StreamCollector
    {
        /// <summary>
        /// Receives the exception that ended collection, together with the token of the collect
        /// task that raised it.
        /// </summary>
        public delegate void ExceptionHandler(Exception e, CancellationToken cancellationToken);

        public event ExceptionHandler OnException;
        
        public int SkippedTweetsCount
        {
            // Each reconnect replaces _twitterAccess, so this count reflects only the latest
            // connection.
            get { return _twitterAccess.SkippedTweetsCount; }
        }

        public StreamCollector(string consumerToken, string consumerSecret, string accessToken, string accessTokenSecret, string postParameters, 
            IResultStore resultStore, ExceptionHandler onException)
        {
            _consumerToken = consumerToken;
            _consumerSecret = consumerSecret;
            _accessToken = accessToken;
            _accessTokenSecret = accessTokenSecret;
            _postParameters = postParameters;
            _resultStore = resultStore;
            // The handler is assigned rather than added, which replaces any earlier subscribers;
            // ConnectAndCollect invokes it directly.
            OnException = onException;
        }

        public void StartCollecting(Action<JSONObject, CancellationToken> handleStreamResult)
        {
            // Only one collect task may exist at a time; _collectTask is cleared only when
            // StopCollecting completes without a timeout.
            if (null != _collectTask)
            {
                throw new ApplicationException("Collect thread is already started");
            }

            // A source left over from an earlier run is disposed and replaced, because a cancelled
            // source cannot be reset.
            if (_ctsCollectTask != null)
            {
                _ctsCollectTask.Dispose();
            }

            _ctsCollectTask = new CancellationTokenSource();
            _handleStreamResult = handleStreamResult;
            // Passing the token to StartNew means the task never starts if cancellation comes
            // first.
            _collectTask = Task.Factory.StartNew(() => ConnectAndCollect(_ctsCollectTask.Token), _ctsCollectTask.Token);
        }

        // stop
        public void StopCollecting()
        {
            // Calling this before StartCollecting, or a second time after a completed stop,
            // returns at once.
            if (_collectTask == null)
            {
                return;
            }

            if (_ctsCollectTask == null)
            {
                return;
            }

            try
            {
                if (!_ctsCollectTask.IsCancellationRequested)
                {
                    _ctsCollectTask.Cancel();
                }

            }
            catch (ObjectDisposedException)
            {
            }

            // The live connection is closed as well as cancelled, because the task may be inside
            // StartStream rather than at the loop's cancellation check.
            if (_twitterAccess != null)
            {
                _twitterAccess.CloseStream();
            }

            if (_resultStore != null)
            {
                _resultStore.Close();
            }

            try
            {
                // Waits up to 35000 ms (35 s). On a timeout the TimeoutException escapes and
                // _collectTask stays set, so StartCollecting will still refuse to start.
                if (!_collectTask.Wait(35000))
                {
                    throw new TimeoutException("Twitter collect thread timed out while canceling");
                }
                _collectTask = null;
            }
            catch (ObjectDisposedException)
            {
            }
            catch (AggregateException ae)
            {
                // Handle swallows cancellation exceptions and rethrows any others in a new
                // AggregateException, in which case _collectTask stays set.
                ae.Flatten().Handle(e => e is OperationCanceledException);
                _collectTask = null;
            }
        }

        private void ConnectAndCollect(CancellationToken cancellationToken)
        {
            try
            {
                // Each pass builds a new TwitterAccess, connects and streams. When a pass ends the
                // loop reconnects, so the loop is left only through an exception.
                while (true)
                {
                    // Cancellation surfaces here as OperationCanceledException, which the general
                    // catch below also passes to OnException.
                    cancellationToken.ThrowIfCancellationRequested();
                    // The instance is stored in the field so StopCollecting and SkippedTweetsCount
                    // can reach the current connection; it is disposed at the end of each pass.
                    using (_twitterAccess = new TwitterAccess(_consumerToken, _consumerSecret, _accessToken, _accessTokenSecret, _postParameters, _handleStreamResult))
                    {
                        // connect stream
                        _twitterAccess.Init();
                        // If Init does not connect, the pass ends and the loop retries straight
                        // away.
                        if (_twitterAccess.Initialised)
                        {
                            // collect stream
                            _twitterAccess.StartStream(cancellationToken);
                        }
                    }
                }
            }
            catch (System.Net.WebException webEx)
            {
                // A WebException ends collection and is passed to OnException.
                var status = webEx.Status;
                OnException(webEx, cancellationToken);
            }
            catch (Exception ex)
            {
                OnException(ex, cancellationToken);
            }
        }

        /// <summary>
        /// Returns true when there is no task or it finishes within msec, and false on a timeout,
        /// on cancellation of token, or when the task was disposed.
        /// </summary>
        public bool Wait(int msec, CancellationToken token)
        {
            if(_collectTask == null || _collectTask.IsCompleted)
            {
                return true;
            }
            try
            {
                return _collectTask.Wait(msec, token);
            }
            catch (OperationCanceledException)
            {
                // not really an error..means we want it to exit now
            }
            catch (ObjectDisposedException)
            {

            }
            catch (AggregateException ae)
            {
                ae.Flatten().Handle(e => e is OperationCanceledException || e is ObjectDisposedException);
            }
            return false;
        }
    }
}
