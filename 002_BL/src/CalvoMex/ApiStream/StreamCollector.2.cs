/*
 * Runs a background task that keeps a Twitter streaming connection open and hands every result to
 * a caller-supplied handler until it is cancelled. StartCollecting creates the cancellation source
 * and the task, and ConnectAndCollect loops, building a fresh TwitterAccess for each connection.
 * StopCollecting cancels the token, closes the stream and the result store, then waits for the
 * task to end. Any exception that escapes the loop ends collecting and is passed with the token to
 * the exception handler.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using LinqToTwitter;

namespace CalvoMex.ApiStream {
    [SuppressMessage ( "Microsoft.Naming" , "CA1720:IdentifiersShouldNotContainTypeNames" ) , SuppressMessage ( "Microsoft.Design" , "CA1033:InterfaceMethodsShouldBeCallableByChildTypes" ) , SuppressMessage ( "Microsoft.Performance" , "CA1812:AvoidUninstantiatedInternalClasses" ) , ComVisible ( false )]
    public class StreamCollector {
        private readonly string _consumerToken;
        private readonly string _consumerSecret;
        private readonly string _accessToken;
        private readonly string _accessTokenSecret;
        private readonly string _postParameters;
        private ExceptionHandler _onException;
        private Task _collectTask;
        private CancellationTokenSource _ctsCollectTask;
        private TwitterAccess _twitterAccess;
        private readonly IResultStore _resultStore;
        private Action<JSONObject, CancellationToken> _handleStreamResult;
        public delegate void ExceptionHandler ( Exception exception, CancellationToken token );

        public event ExceptionHandler OnException {
            add {
                ExceptionHandler previous;
                ExceptionHandler current = _onException;
                do {
                    previous = current;
                    ExceptionHandler exceptionHandler = (ExceptionHandler)Delegate.Combine ( previous, value );
                    // Lock-free add: if another thread changed the field between the read and the
                    // write, CompareExchange returns that newer value and the loop combines again
                    // from it.
                    current = System.Threading.Interlocked.CompareExchange(ref _onException, exceptionHandler, previous);
                } while ( current != previous );
            }
            remove {
                ExceptionHandler previous;
                ExceptionHandler current = _onException;
                do {
                    previous = current;
                    ExceptionHandler exceptionHandler = (ExceptionHandler)Delegate.Remove ( previous, value );
                    current = Interlocked.CompareExchange ( ref _onException, exceptionHandler, previous );
                } while ( current != previous );
            }
        }

        /// <summary>
        /// Number of skipped tweets
        /// </summary>
        public int SkippedTweetsCount {
            get {
                // _twitterAccess is only assigned once the collect task's loop has begun, so this
                // needs StartCollecting to have run.
                return _twitterAccess.SkippedTweetsCount;
            }
        }

        /// <summary>
        /// StreamCollector object to extract Twitter-Data using the Streaming-API
        /// </summary>
        public StreamCollector ( string consumerToken , string consumerSecret , string accessToken , string accessTokenSecret , string postParameters, IResultStore resultStore, ExceptionHandler onException ) {
            _consumerToken = consumerToken;
            _consumerSecret = consumerSecret;
            _accessToken = accessToken;
            _accessTokenSecret = accessTokenSecret;
            _postParameters = postParameters;
            _resultStore = resultStore;
            // This is the handler the collect task calls; event add and remove combine other
            // handlers with it.
            _onException = onException;
        }

        public void StartCollecting ( Action<JSONObject, CancellationToken> handleStreamResult ) {
            // Only one collect task at a time; StopCollecting clears this field only after the
            // task has ended or was cancelled.
            if ( _collectTask != null ) {
                throw new ApplicationException ( "Collect thread is already started" );
            }

            // The source from an earlier run is disposed before a new one replaces it.
            if ( _ctsCollectTask != null ) {
                _ctsCollectTask.Dispose ( );
            }

            _ctsCollectTask = new CancellationTokenSource ( );
            _handleStreamResult = handleStreamResult;
            // Passing the token to StartNew means a cancel before the task starts marks it
            // Canceled without running ConnectAndCollect.
            _collectTask = Task.Factory.StartNew ( ( ) => ConnectAndCollect ( _ctsCollectTask.Token ), _ctsCollectTask.Token );
        }

        public void StopCollecting ( ) {
            if ( _collectTask == null ) {
                return;
            }

            if ( _ctsCollectTask == null ) {
                return;
            }

            try {
                if ( !_ctsCollectTask.IsCancellationRequested ) {
                    _ctsCollectTask.Cancel ( );
                }
            }
            catch ( ObjectDisposedException ) {}

            // Closing the stream lets a blocked StartStream return, so the loop reaches the
            // cancellation check.
            if ( _twitterAccess != null ) {
                _twitterAccess.CloseStream ( );
            }


            if ( _resultStore != null ) {
                _resultStore.Close ( );
            }

            try {
                // The wait is 35000 ms. On timeout this throws and _collectTask stays set, so a
                // later StartCollecting also throws.
                if ( !_collectTask.Wait ( 35000 ) ) {
                    throw new TimeoutException ( "Twitter collect thread timed out while canceling" );
                }
                _collectTask = null;
            }
            catch ( ObjectDisposedException ) {}
            catch ( AggregateException ae ) {
                // Handle rethrows if any inner exception is not an OperationCanceledException, and
                // then _collectTask stays set.
                ae.Flatten ( ).Handle ( ex => ex is OperationCanceledException );
                _collectTask = null;
            }
        }

        [SuppressMessage ( "Microsoft.Design" , "CA1031:DoNotCatchGeneralExceptionTypes" )]
        private void ConnectAndCollect ( CancellationToken cancellationToken ) {
            try {
                // When a stream ends, the using block disposes that instance and the loop
                // reconnects with a new one; a failed Init retries at once.
                while ( true ) {
                    // After cancellation this throws OperationCanceledException, which the general
                    // catch passes to the handler.
                    cancellationToken.ThrowIfCancellationRequested ( );
                    using ( _twitterAccess = new TwitterAccess ( _consumerToken , _consumerSecret , _accessToken , _accessTokenSecret , _postParameters, _handleStreamResult ) ) {
                        _twitterAccess.Init ( );
                        if ( _twitterAccess.Initialised == false) {
                            continue;
                        }

                        _twitterAccess.StartStream ( cancellationToken );
                    }
                }
            }
            catch ( WebException we ) {
                // Both catches end the loop, so after any exception no further reconnect happens.
                _onException(we, cancellationToken);
            }
            catch ( Exception e ) {
                _onException(e, cancellationToken);
            }
        }

        /// <summary>
        /// Wait for the streaming API collecting to end.
        /// </summary>
        public bool Wait ( int msec, CancellationToken token ) {
            // Returns true when there is no task or it has already finished.
            if ( _collectTask == null || _collectTask.IsCompleted ) {
                return true;
            }

            try {
                // Returns false if msec runs out; throws if the token is cancelled.
                return _collectTask.Wait ( msec, token );
            }
            catch ( OperationCanceledException ) {}
            catch ( ObjectDisposedException ) {}
            catch ( AggregateException ae ) {
                ae.Flatten ( ).Handle ( e => e is OperationCanceledException || e is ObjectDisposedException );
            }
            // Reached only after cancellation or disposal, which count as not finished.
            return false;
        }
    }
}
