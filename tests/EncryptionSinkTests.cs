/*
 * Makes a real remoting call over loopback TCP. EncryptionClientSink sits in the client chain,
 * created by EncryptionClientSinkProvider from a Hashtable. FarSide sits in the server chain and
 * reverses the transformation with SymmetricAlgorithm. The client's delegates record the plain
 * request and the plain response. FarSide records the bytes that arrive, their decryption and the
 * plain answer. The assertions can therefore hold only if the client encrypts with the same
 * algorithm, key and IV. The test runs once for Rijndael with a 16-byte key and once for TripleDES
 * with a 24-byte key.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using PelneLia.Client.EncryptionSink;
using Xunit;

public class EncryptionSinkTests
{
    /// <summary>
    /// Deriving from MarshalByRefObject makes calls on the proxy travel over the channel instead of
    /// running locally.
    /// </summary>
    public class Echo : MarshalByRefObject
    {
        public string Twice(string s) { return s + s; }
    }

    /// <summary>
    /// The far side of a TCP channel: keeps what arrives, decrypts it for the server's formatter
    /// and encrypts the answer, with the same algorithm and key and a zero IV.
    /// </summary>
    class FarSide : IServerChannelSinkProvider, IServerChannelSink
    {
        public string Algorithm;
        public byte[] Key, Arrived, Request, Answer;
        IServerChannelSink next;

        public IServerChannelSinkProvider Next { get; set; }
        public void GetChannelData(IChannelDataStore channelData) { }
        /// <summary>
        /// Builds the rest of the server chain, here the binary formatter, behind itself and
        /// returns itself as the first sink. Arriving bytes therefore reach FarSide before the
        /// formatter.
        /// </summary>
        public IServerChannelSink CreateSink(IChannelReceiver channel)
        {
            next = Next.CreateSink(channel);
            return this;
        }
        public IServerChannelSink NextChannelSink { get { return next; } }
        public IDictionary Properties { get { return null; } }

        byte[] Transform(byte[] data, bool encrypt)
        {
            SymmetricAlgorithm alg = SymmetricAlgorithm.Create(Algorithm);
            // The IV has as many bytes as the block size: 16 for Rijndael's default 128-bit block
            // and 8 for TripleDES. Every byte is zero.
            byte[] iv = new byte[alg.BlockSize / 8];
            ICryptoTransform t = encrypt ? alg.CreateEncryptor(Key, iv) : alg.CreateDecryptor(Key, iv);
            // TransformFinalBlock handles the whole message in one call, padding included.
            return t.TransformFinalBlock(data, 0, data.Length);
        }

        public ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack, IMessage requestMsg,
            ITransportHeaders requestHeaders, Stream requestStream, out IMessage responseMsg,
            out ITransportHeaders responseHeaders, out Stream responseStream)
        {
            MemoryStream arrived = new MemoryStream();
            requestStream.CopyTo(arrived);
            Arrived = arrived.ToArray();
            // The formatter gets a fresh stream over the decrypted bytes; the ciphertext is kept
            // in Arrived.
            Request = Transform(Arrived, false);
            ServerProcessing processing = next.ProcessMessage(sinkStack, requestMsg, requestHeaders,
                new MemoryStream(Request), out responseMsg, out responseHeaders, out responseStream);
            MemoryStream answer = new MemoryStream();
            responseStream.CopyTo(answer);
            Answer = answer.ToArray();
            // The answer from the formatter is plain; only the encrypted copy goes back over the
            // wire.
            byte[] encrypted = Transform(Answer, true);
            // The TCP transport sends a MemoryStream from its buffer, which must be visible.
            responseStream = new MemoryStream(encrypted, 0, encrypted.Length, false, true);
            return processing;
        }
        public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, object state,
            IMessage msg, ITransportHeaders headers, Stream stream) { }
        public Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, object state,
            IMessage msg, ITransportHeaders headers) { return null; }
    }

    [Theory]
    [InlineData("Rijndael", 16)]
    [InlineData("TripleDES", 24)]
    public void CallIsEncryptedOnTheWayOutAndItsAnswerDecrypted(string algorithm, int keyLength)
    {
        // The key bytes are 7, 14, 21 and so on; the longest key, 24 bytes, ends at 168, so the
        // byte cast never wraps.
        byte[] key = Enumerable.Range(1, keyLength).Select(i => (byte)(i * 7)).ToArray();
        FarSide far = new FarSide { Algorithm = algorithm, Key = key, Next = new BinaryServerFormatterSinkProvider() };
        TcpServerChannel server = new TcpServerChannel(
            new Hashtable { { "name", "far" }, { "port", 0 }, { "bindTo", "127.0.0.1" } }, far);
        byte[] sent = null, received = null;
        IClientChannelSinkProvider chain = new BinaryClientFormatterSinkProvider();
        // The encryption provider follows the binary formatter, so it sees the serialized message.
        // Both delegates copy the bytes with ToArray, which ignores the position, and return the
        // stream unchanged.
        chain.Next = new EncryptionClientSinkProvider(new Hashtable {
            { "algorithm", algorithm }, { "key", key },
            { "_outStreamDelegate", (InputOutputStreamProcessorDelegate)(s => { sent = s.ToArray(); return s; }) },
            { "_inStreamDelegate", (InputOutputStreamProcessorDelegate)(s => { received = s.ToArray(); return s; }) } });
        TcpClientChannel client = new TcpClientChannel(new Hashtable { { "name", "near" } }, chain);
        Echo served = new Echo();
        ChannelServices.RegisterChannel(server, false);
        ChannelServices.RegisterChannel(client, false);
        try
        {
            RemotingServices.Marshal(served, "echo");
            // Activator.GetObject gives a proxy for the URL, so Twice runs on the served object at
            // the far end.
            Echo echo = (Echo)Activator.GetObject(typeof(Echo), server.GetUrlsForUri("echo")[0]);

            Assert.Equal("abcabc", echo.Twice("abc"));
            // The plain request seen on the client side must equal what FarSide decrypted.
            Assert.Equal(sent, far.Request);
            // The ciphertext is longer because of padding, so only its first sent.Length bytes are
            // compared; they must differ from the plain bytes.
            Assert.NotEqual(sent, far.Arrived.Take(sent.Length));
            // FarSide's plain answer must equal what the client saw after decryption.
            Assert.Equal(far.Answer, received);
        }
        finally
        {
            // The cleanup runs in finally so that a failed assertion still unregisters the "far"
            // and "near" channels. Registering a channel under a name already in use throws.
            RemotingServices.Disconnect(served);
            ChannelServices.UnregisterChannel(client);
            ChannelServices.UnregisterChannel(server);
        }
    }
}
