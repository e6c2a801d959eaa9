/*
 * Encrypts every outgoing request and decrypts every response around the next client sink, on both
 * the synchronous and the asynchronous path. EncryptRequest and DecryptResponse each copy the
 * incoming stream into a rewound MemoryStream and pass it to EncryptionHelper with the algorithm
 * name and key fixed at construction. The optional delegates always work on plain bytes: the
 * outbound one runs before encryption, the inbound one after decryption. On the asynchronous path
 * the sink pushes itself onto the stack, so the reply comes back through AsyncProcessResponse.
 */
using System.Collections;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;

namespace PelneLia.Client.EncryptionSink
{
    /// <summary>
    /// Client channel sink that encrypts each request stream before the next sink and decrypts
    /// its response. The delegates, where given, see the plain request and the plain response.
    /// </summary>
    public class EncryptionClientSink : IClientChannelSink
    {
        /// <summary>
        /// Every call ends by forwarding to this sink, so it must not be null.
        /// </summary>
        IClientChannelSink _nextSink;
        byte[] _encryptionKey;
        string _encryptionAlgorithm;
        /// <summary>
        /// _inputStreamDelegate handles responses after decryption and _outputStreamDelegate
        /// handles requests before encryption; either may be null and is then skipped.
        /// </summary>
        InputOutputStreamProcessorDelegate _inputStreamDelegate;
        InputOutputStreamProcessorDelegate _outputStreamDelegate;

        public EncryptionClientSink(IClientChannelSink nextSink, byte[] encryptionKey,
            string encryptionAlgorithm, InputOutputStreamProcessorDelegate inputStreamDelegate,
            InputOutputStreamProcessorDelegate outputStreamDelegate)
        {
            _nextSink = nextSink;
            _encryptionKey = encryptionKey;
            _encryptionAlgorithm = encryptionAlgorithm;
            _inputStreamDelegate = inputStreamDelegate;
            _outputStreamDelegate = outputStreamDelegate;
        }

        public IClientChannelSink NextChannelSink
        {
            get { return _nextSink; }
        }

        public IDictionary Properties
        {
            get { return null; }
        }

        public void ProcessMessage(IMessage msg, ITransportHeaders requestHeaders, Stream requestStream,
            out ITransportHeaders responseHeaders, out Stream responseStream)
        {
            // The parameter is replaced before forwarding, so the next sink and the transport see
            // only ciphertext. The out response is decrypted only after the next sink returns.
            requestStream = EncryptRequest(requestStream);
            _nextSink.ProcessMessage(msg, requestHeaders, requestStream, out responseHeaders, out responseStream);
            responseStream = DecryptResponse(responseStream);
        }

        public void AsyncProcessRequest(IClientChannelSinkStack sinkStack, IMessage msg,
            ITransportHeaders headers, Stream stream)
        {
            // Pushing this sink is what routes the reply back to AsyncProcessResponse; the null
            // state is never read there.
            sinkStack.Push(this, null);
            _nextSink.AsyncProcessRequest(sinkStack, msg, headers, EncryptRequest(stream));
        }

        public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack, object state,
            ITransportHeaders headers, Stream stream)
        {
            // Decrypts first, then hands the plain stream on up the stack towards the formatter.
            sinkStack.AsyncProcessResponse(headers, DecryptResponse(stream));
        }

        public Stream GetRequestStream(IMessage msg, ITransportHeaders headers)
        {
            // The request is encrypted as a whole, so it cannot be written to the next sink's stream.
            return null;
        }

        Stream EncryptRequest(Stream requestStream)
        {
            MemoryStream plain = ToMemoryStream(requestStream);
            if (_outputStreamDelegate != null)
                plain = _outputStreamDelegate(plain);
            return EncryptionHelper.ProcessOutboundStream(plain, _encryptionAlgorithm, _encryptionKey);
        }

        Stream DecryptResponse(Stream responseStream)
        {
            // The helper's result must be a MemoryStream, or this cast throws
            // InvalidCastException.
            MemoryStream plain = (MemoryStream)EncryptionHelper.ProcessInboundStream(
                ToMemoryStream(responseStream), _encryptionAlgorithm, _encryptionKey);
            if (_inputStreamDelegate != null)
                plain = _inputStreamDelegate(plain);
            return plain;
        }

        // The helper rewrites the stream in place, so it needs a seekable copy from the start.
        static MemoryStream ToMemoryStream(Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            // CopyTo reads from the source's current position to its end and leaves the source at
            // its end.
            stream.CopyTo(copy);
            // Rewinding lets the helper and the delegates read from the first byte.
            copy.Position = 0;
            return copy;
        }
    }
}
