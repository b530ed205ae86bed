/*
 * Listens on a named pipe and answers each framed request with the result of OnRequest. Start
 * queues ServerLoop workers on the thread pool; each creates a pipe instance, waits for a client
 * and hands it to HandleConnection, which repeats read, handle, write until the client disconnects
 * or the server stops. Frames use the same 4-byte length prefix and DataContract payload as
 * DuplexNamedPipeClient. Workers share _isRunning, checked between connections and between
 * requests, and Dispose also cancels _disposed to close instances still waiting for a client.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Runtime.Serialization;
using System.Threading;
using log4net;

namespace PipeServers.PipeServer
{
    /// <summary>
    /// Single-direction-at-a-time, framed, serialized named-pipe server.
    /// Sequence is strictly: Read request -> Handle -> Write response (per connection).
    /// No full-duplex, no sender-initiates behavior.
    /// </summary>
    public sealed class DuplexNamedPipeServer<TRequest, TResponse> : IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger("DuplexNamedPipeServer");
        private readonly string _pipeName;
        /// <summary>
        /// Volatile so worker threads see the write made by Stop on another thread.
        /// </summary>
        private volatile bool _isRunning;
        /// <summary>
        /// Cancelled only by Dispose; each waiting instance registers its own Dispose on this
        /// token.
        /// </summary>
        private readonly CancellationTokenSource _disposed = new CancellationTokenSource();

        public delegate TResponse RequestHandler(TRequest request);

        /// <summary>
        /// With several subscribers, invoking the multicast delegate runs them all and returns only
        /// the last one's result.
        /// </summary>
        public event RequestHandler OnRequest;

        private readonly DataContractSerializer _reqSer =
            new DataContractSerializer(typeof(TRequest));

        private readonly DataContractSerializer _respSer =
            new DataContractSerializer(typeof(TResponse));

        public DuplexNamedPipeServer(string pipeName)
        {
            _pipeName = pipeName ?? throw new ArgumentNullException(nameof(pipeName));
        }

        /// <summary>
        /// Start N concurrent accept loops (each handles one client at a time).
        /// </summary>
        public void Start(int maxConcurrentClients = 1)
        {
            // A second Start while running queues no extra workers.
            if (_isRunning) return;

            _isRunning = true;

            // A value of 0 or less queues no workers, so no client is ever served.
            for (int i = 0; i < maxConcurrentClients; i++)
            {
                // Each worker serves one client at a time, so N workers allow at most N
                // simultaneous connections from this server.
                ThreadPool.QueueUserWorkItem(ServerLoop);
            }
        }

        public void Stop()
        {
            // Only clears the flag: a worker blocked in WaitForConnection or in a read keeps
            // waiting until that call returns, then exits at its next check.
            _isRunning = false;
        }

        private void ServerLoop(object state)
        {
            try
            {
                while (_isRunning)
                {
                    // MaxAllowedServerInstances lets every worker open its own instance under the
                    // same pipe name.
                    using (var server = new NamedPipeServerStream(
                        _pipeName,
                        PipeDirection.InOut,
                        NamedPipeServerStream.MaxAllowedServerInstances,
                        PipeTransmissionMode.Byte,
                        PipeOptions.Asynchronous))
                    {
                        try
                        {
                            // Dispose closes a waiting instance to end its wait. PipeOptions.Asynchronous
                            // lets the close take effect during the wait.
                            using (_disposed.Token.Register(server.Dispose))
                                server.WaitForConnection();

                            // HandleConnection disposes the stream itself; the outer using then
                            // disposes it again.
                            HandleConnection(server);
                        }
                        catch (IOException ioe)
                        {
                            // Logged and swallowed so the worker opens a fresh instance while
                            // _isRunning is still true.
                            _log.Error("Pipe error (accept): " + ioe.Message, ioe);
                        }
                        catch (Exception ex)
                        {
                            _log.Error("Unexpected error (accept): " + ex.Message, ex);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Reached only if something outside the per-instance handler throws, and it ends
                // this worker.
                _log.Error(e.Message, e);
            }
        }

        private void HandleConnection(NamedPipeServerStream server)
        {
            using (server)
            {
                // With no subscriber the response is default(TResponse), null for reference types,
                // and it is still passed to WriteMessage. A handler exception skips the write and
                // closes the connection, so the client gets no reply.
                try
                {
                    // Serve multiple sequential RPCs on the same connection if client keeps it open.
                    while (_isRunning && server.IsConnected)
                    {
                        // READ REQUEST
                        var request = ReadMessage<TRequest>(server, _reqSer);

                        // HANDLE (strictly one handler at a time due to single loop)
                        var response = OnRequest != null ? OnRequest(request) : default(TResponse);

                        // WRITE RESPONSE
                        WriteMessage(server, response, _respSer);
                    }
                }
                catch (EndOfStreamException)
                {
                    // Must precede the IOException catch, since EndOfStreamException derives from
                    // it and would otherwise be logged as a warning.
                    _log.Debug("Client disconnected");
                    // Client closed pipe; normal.
                }
                catch (IOException ioe)
                {
                    _log.Warn("Pipe IO error: " + ioe.Message, ioe);
                }
                catch (Exception ex)
                {
                    _log.Error("Unexpected error (handle): " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Same frame layout as DuplexNamedPipeClient.WriteMessage; the two must stay in step.
        /// </summary>
        private static void WriteMessage<T>(Stream stream, T msg, DataContractSerializer ser)
        {
            using (var ms = new MemoryStream())
            {
                ser.WriteObject(ms, msg);
                var payload = ms.ToArray();
                var lenBytes = BitConverter.GetBytes(payload.Length);

                stream.Write(lenBytes, 0, lenBytes.Length);
                stream.Write(payload, 0, payload.Length);
                stream.Flush();
            }
        }

        /// <summary>
        /// Same length check as the client: 0 to 134,217,728 bytes.
        /// </summary>
        private static T ReadMessage<T>(Stream stream, DataContractSerializer ser)
        {
            var lenBytes = ReadExact(stream, 4);
            var length = BitConverter.ToInt32(lenBytes, 0);

            if (length < 0 || length > 128 * 1024 * 1024)
            {
                throw new InvalidDataException("Invalid length: " + length);
            }

            var payload = ReadExact(stream, length);
            using (var ms = new MemoryStream(payload))
            {
                return (T)ser.ReadObject(ms);
            }
        }

        /// <summary>
        /// Loops because a pipe read can return a partial chunk; 0 bytes means the client closed.
        /// </summary>
        private static byte[] ReadExact(Stream stream, int count)
        {
            var buffer = new byte[count];
            var offset = 0;
            while (offset < count)
            {
                var read = stream.Read(buffer, offset, count - offset);
                if (read == 0)
                {
                    throw new EndOfStreamException();
                }
                offset += read;
            }

            return buffer;
        }

        /// <summary>
        /// Stop runs first so workers woken by the cancellation see _isRunning false and exit
        /// instead of opening a new instance. A repeated call is harmless, as Cancel on a cancelled
        /// source does nothing.
        /// </summary>
        public void Dispose()
        {
            // Also closes the instances that wait for a client, so their loops end.
            Stop();
            _disposed.Cancel();
        }
    }
}
