/*
 * Declares a delegate type that takes a MemoryStream and returns a MemoryStream.
 */
using System.IO;

namespace PelneLia.Client.EncryptionSink
{
    public delegate MemoryStream InputOutputStreamProcessorDelegate(MemoryStream mem);
}
