/*
 * Builds the client-side encryption sink for a remoting channel chain. Settings come from the
 * configuration dictionary once, at construction. Each CreateSink call first gets the next
 * provider's sink, then wraps it so this sink runs in front of it.
 */
using System;
using System.Security.Permissions;
using System.Collections;
using System.Runtime.Remoting.Channels;

namespace PelneLia.Client.EncryptionSink
{
  public class EncryptionClientSinkProvider : IClientChannelSinkProvider
  {

    IClientChannelSinkProvider _nextProvider;
    byte[] _encryptionKey;
    string _encryptionAlgorithm;
    InputOutputStreamProcessorDelegate _outputStreamDelegate;
    InputOutputStreamProcessorDelegate _inputStreamDelegate;

    /// <summary>
    /// Reads the algorithm name, key and two stream delegates from the dictionary. Only a missing
    /// key is rejected, so the algorithm and the delegates may stay null.
    /// </summary>
    public EncryptionClientSinkProvider(IDictionary properties)
    {
      _encryptionAlgorithm = (string)properties["algorithm"];
      _encryptionKey = (byte[])properties["key"];

      _inputStreamDelegate = (InputOutputStreamProcessorDelegate)properties["_inStreamDelegate"];
      _outputStreamDelegate = (InputOutputStreamProcessorDelegate)properties["_outStreamDelegate"];

      if (_encryptionKey == null)
        throw new ArgumentException();
    }


    public IClientChannelSinkProvider Next
    {
      [SecurityPermission(SecurityAction.LinkDemand, Infrastructure=true)]
      get {return _nextProvider;}
      [SecurityPermission(SecurityAction.LinkDemand, Infrastructure=true)]
      set {_nextProvider = value;}
    }

    [SecurityPermission(SecurityAction.LinkDemand, Infrastructure=true)]
    public IClientChannelSink CreateSink(IChannelSender channel, string url,
      object remoteChannelData)
    {
      // Next must be set before this call. The chain is built from its end, so the inner sink
      // exists before it is wrapped.
      IClientChannelSink nextSink = _nextProvider.CreateSink(channel, url, remoteChannelData);
      return new EncryptionClientSink(nextSink, _encryptionKey, 
        _encryptionAlgorithm, _inputStreamDelegate, _outputStreamDelegate);
    }
  }
}
