/*
 * Sends one request to a named pipe on the local machine and waits for one reply. Each Send opens
 * a new connection, writes a length-prefixed DataContract payload, reads a length-prefixed reply
 * and closes the pipe. The frame layout matches DuplexNamedPipeServer: a 4-byte int length from
 * BitConverter, then the serialized bytes. Connect timeouts and IO errors are logged and rethrown.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Runtime.Serialization;
using log4net;

namespace PipeServers.PipeServer
{
    public sealed class DuplexNamedPipeClient<TRequest, TResponse>
    {
        private static readonly ILog _log = LogManager.GetLogger("DuplexNamedPipeClient");
        private readonly string _pipeName;
        private readonly int _connectTimeoutMs;

        /// <summary>
        /// Built once per client and reused by every Send.
        /// </summary>
        private readonly DataContractSerializer _reqSer = new DataContractSerializer(typeof(TRequest));
        private readonly DataContractSerializer _respSer = new DataContractSerializer(typeof(TResponse));

        public DuplexNamedPipeClient(string pipeName, int connectTimeoutMs = 5000)
        {
            _pipeName = pipeName ?? throw new ArgumentNullException(nameof(pipeName));
            _connectTimeoutMs = connectTimeoutMs;
        }

        /// <summary>
        /// One-shot RPC: open pipe, write request, read response, close.
        /// </summary>
        public TResponse Send(TRequest request)
        {
            try
            {
                using (var client = new NamedPipeClientStream(
                    ".",
                    _pipeName,
                    PipeDirection.InOut))
                {
                    // Throws TimeoutException if no server instance accepts within
                    // _connectTimeoutMs.
                    client.Connect(_connectTimeoutMs);
                    WriteMessage(client, request, _reqSer);
                    // Leaving the using block closes the pipe, which the server reads as end of
                    // stream and treats as a normal disconnect.
                    return ReadMessage<TResponse>(client, _respSer);
                }
            }
            catch (TimeoutException te)
            {
                _log.Error("Pipe connect timeout: " + _pipeName, te);
                // Only TimeoutException and IOException are logged here; InvalidDataException and
                // serializer errors reach the caller unlogged.
                throw;
            }
            catch (IOException ioe)
            {
                // Also catches EndOfStreamException from ReadExact, which derives from
                // IOException, as when the server closes without replying.
                _log.Error("Pipe IO error", ioe);
                throw;
            }
        }

        private static void WriteMessage<T>(Stream stream, T msg, DataContractSerializer ser)
        {
            using (var ms = new MemoryStream())
            {
                ser.WriteObject(ms, msg);
                var payload = ms.ToArray();
                // For a 300-byte payload this gives a 4-byte prefix holding 300, so 304 bytes go
                // on the wire.
                var lenBytes = BitConverter.GetBytes(payload.Length);
                stream.Write(lenBytes, 0, lenBytes.Length);
                stream.Write(payload, 0, payload.Length);
                stream.Flush();
            }
        }

        private static T ReadMessage<T>(Stream stream, DataContractSerializer ser)
        {
            var lenBytes = ReadExact(stream, 4);
            var length = BitConverter.ToInt32(lenBytes, 0);
            // Rejects negative lengths and anything above 134,217,728 bytes (128 MiB) before the
            // payload buffer is allocated.
            if (length < 0 || length > 128 * 1024 * 1024) throw new InvalidDataException("Invalid length: " + length);

            var payload = ReadExact(stream, length);
            using (var ms = new MemoryStream(payload))
            {
                return (T)ser.ReadObject(ms);
            }
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked, so this loops until count bytes arrive; a
        /// read of 0 means the peer closed. A count of 0 returns an empty array without reading.
        /// </summary>
        private static byte[] ReadExact(Stream stream, int count)
        {
            var buffer = new byte[count];
            var offset = 0;
            while (offset < count)
            {
                var read = stream.Read(buffer, offset, count - offset);
                if (read == 0) throw new EndOfStreamException();
                offset += read;
            }

            return buffer;
        }
    }
}
