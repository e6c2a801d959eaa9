using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;

namespace PelneLia.Client.EncryptionSink
{
    /// <summary>
    /// Takes one message stream and returns the stream to pass on.
    /// </summary>
    public delegate MemoryStream InputOutputStreamProcessorDelegate(MemoryStream mem);
}
