/*
 * Pairs a client that asks another process for its SoftVersion with an optional server that
 * answers such requests through a supplied function. The client always targets requestPipeName. A
 * server on handlerPipeName is created and started only when a handler is given. HandleRequest and
 * GetSoftVersion both log failures and return null instead of throwing, so callers must check for
 * null.
 */
using System;
using log4net;
using PipeServers.Objects.Requests;
using PipeServers.Objects.Responses;
using PipeServers.PipeServer;

namespace PipeServers.Pipes
{
    /// <summary>
    /// Wraps a soft version pipe interface
    /// </summary>
    public class SoftVersionPipe : IDisposable
    {
        private readonly string _requestPipeName;
        private readonly string _handlerPipeName;
        private DuplexNamedPipeServer<GetSoftVersion, SoftVersion> _server;
        private DuplexNamedPipeClient<GetSoftVersion, SoftVersion> _client;
        private readonly ILog _log = LogManager.GetLogger("SoftVersionPipe");
        private Func<GetSoftVersion, SoftVersion> _handler;
        /// <summary>
        /// Kept so Dispose removes exactly the delegate instance that was subscribed.
        /// </summary>
        private DuplexNamedPipeServer<GetSoftVersion, SoftVersion>.RequestHandler _requestHandlerDelegate;

        public SoftVersionPipe(string requestPipeName,
            Func<GetSoftVersion, SoftVersion> handler = null,
            string handlerPipeName = null)
        {
            _handler = handler;
            _requestPipeName = requestPipeName;
            // May be null; with a handler supplied, the server constructor then throws
            // ArgumentNullException.
            _handlerPipeName = handlerPipeName;

            // Built even when only serving; it holds no open pipe between calls.
            _client = new DuplexNamedPipeClient<GetSoftVersion, SoftVersion>(_requestPipeName);

            if (_handler != null)
            {
                _server = new DuplexNamedPipeServer<GetSoftVersion, SoftVersion>(_handlerPipeName);
                _requestHandlerDelegate = HandleRequest;
                _server.OnRequest += _requestHandlerDelegate;
                // Default Start runs one worker, so requests from several clients are served one
                // connection at a time.
                _server.Start();
            }
        }

        private SoftVersion HandleRequest(GetSoftVersion req)
        {
            try
            {
                _log.Info($"Received version request for: {req}");
                return _handler(req);
            }
            catch (Exception e)
            {
                _log.Error(e.Message);
                // The null goes back over the pipe as the response, so the asking side also
                // receives null.
                return null;
            }
        }


        public SoftVersion GetSoftVersion(GetSoftVersion request)
        {
            try
            {
                // Opens a fresh connection per call, waiting up to the client's default 5000 ms to
                // connect.
                return _client.Send(request);
            }
            catch (Exception e)
            {
                _log.Error(e.Message);
                // Covers timeouts, IO errors and malformed replies alike; callers cannot tell them
                // apart.
                return null;
            }
        }

        public void Dispose()
        {
            if (_server != null)
            {
                // Unsubscribing first means no further requests reach _handler while the server
                // shuts down.
                _server.OnRequest -= _requestHandlerDelegate;
                _server.Stop();
                _server.Dispose();
                // Cleared so a second Dispose skips this block.
                _server = null;
            }
            _requestHandlerDelegate = null;
            _handler = null;
        }
    }
}
