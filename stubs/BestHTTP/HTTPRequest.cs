// Stand-in for the Best HTTP plug-in: a small replacement written from the launcher's calls, not the real library.
// A request runs on a worker task through HTTPManager's one HttpClient. Its callback runs where the plug-in runs it,
// on the engine's main thread: Send captures that thread's SynchronizationContext and every callback is posted to it.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);

    // The plug-in's order: the callers compare states with <.
    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    public class HTTPRequest
    {
        private readonly CancellationTokenSource _abort = new CancellationTokenSource();
        private SynchronizationContext _mainThread;
        private long _rangeFrom = -1;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            CurrentUri = uri;
            Callback = callback;
            StreamFragmentSize = 4 * 1024;
        }

        public OnRequestFinishedDelegate Callback { get; set; }

        // The callers only clear it; nothing here reports progress.
        public OnDownloadProgressDelegate OnProgress;

        public Uri Uri { get; private set; }

        // The address that answered, after redirects.
        public Uri CurrentUri { get; private set; }

        public HTTPRequestStates State { get; private set; }

        public Exception Exception { get; private set; }

        // With streaming, a successful body is handed over in fragments of StreamFragmentSize bytes: the callback is
        // called with State Processing while they arrive, and once more with State Finished for the rest.
        public bool UseStreaming { get; set; }

        public int StreamFragmentSize { get; set; }

        // Nothing is cached here (see HTTPCacheService), so there is nothing to turn off.
        public bool DisableCache { get; set; }

        public void SetRangeHeader(int firstBytePos)
        {
            _rangeFrom = firstBytePos;
        }

        public HTTPRequest Send()
        {
            _mainThread = SynchronizationContext.Current ?? new SynchronizationContext();
            // There is no connection queue here, so the request is processed at once.
            State = HTTPRequestStates.Processing;
            Task.Run(Run);
            return this;
        }

        // As in the plug-in, the callback still hears of the abort, with State Aborted; callers that do not want it
        // clear Callback first.
        public void Abort()
        {
            if (State != HTTPRequestStates.Processing)
            {
                return;
            }
            State = HTTPRequestStates.Aborted;
            _abort.Cancel();
            _mainThread.Post(delegate { CallCallback(null); }, null);
        }

        private async Task Run()
        {
            try
            {
                using (HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Get, Uri))
                {
                    if (_rangeFrom >= 0)
                    {
                        message.Headers.Range = new RangeHeaderValue(_rangeFrom, null);
                    }
                    using (HttpResponseMessage reply = await HTTPManager.Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, _abort.Token))
                    {
                        CurrentUri = reply.RequestMessage.RequestUri;
                        HTTPResponse response = new HTTPResponse(this, reply);
                        if (UseStreaming && response.IsSuccess)
                        {
                            using (Stream body = await reply.Content.ReadAsStreamAsync(_abort.Token))
                            {
                                await ReadFragments(body, response);
                            }
                        }
                        else
                        {
                            response.Data = await reply.Content.ReadAsByteArrayAsync(_abort.Token);
                        }
                        Complete(HTTPRequestStates.Finished, response, null);
                    }
                }
            }
            catch (Exception) when (_abort.IsCancellationRequested)
            {
                // Abort has already reported it.
            }
            catch (OperationCanceledException e)
            {
                Complete(HTTPRequestStates.TimedOut, null, e);
            }
            catch (Exception e)
            {
                Complete(HTTPRequestStates.Error, null, e);
            }
        }

        private async Task ReadFragments(Stream body, HTTPResponse response)
        {
            byte[] fragment = new byte[StreamFragmentSize];
            int filled = 0;
            int read;
            while ((read = await body.ReadAsync(fragment, filled, fragment.Length - filled, _abort.Token)) > 0)
            {
                filled += read;
                if (filled == fragment.Length)
                {
                    response.AddStreamedFragment(fragment);
                    _mainThread.Post(DeliverFragments, response);
                    fragment = new byte[StreamFragmentSize];
                    filled = 0;
                }
            }
            if (filled > 0)
            {
                Array.Resize(ref fragment, filled);
                response.AddStreamedFragment(fragment);
            }
            response.IsStreamingFinished = true;
        }

        // Runs on the main thread. One call hands over every fragment that has arrived, so later posts may find none.
        private void DeliverFragments(object response)
        {
            HTTPResponse streamed = (HTTPResponse)response;
            if (State == HTTPRequestStates.Processing && streamed.HasStreamedFragments())
            {
                CallCallback(streamed);
            }
        }

        private void Complete(HTTPRequestStates state, HTTPResponse response, Exception exception)
        {
            _mainThread.Post(delegate
            {
                // An abort in the meantime has already been reported.
                if (State != HTTPRequestStates.Processing)
                {
                    return;
                }
                State = state;
                Exception = exception;
                CallCallback(response);
            }, null);
        }

        private void CallCallback(HTTPResponse response)
        {
            if (Callback != null)
            {
                Callback(this, response);
            }
        }
    }
}
