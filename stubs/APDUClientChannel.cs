// Stand-in for the card reader's APDU remoting channel (no reader or card here).
// For apdu:// URLs it gives a message sink that invokes the call on a card application
// (PelneLia.Server.Service) in this process and returns its result, or its exception.
using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using PelneLia.Server;

namespace SmartCard.Runtime.Remoting.Channels.APDU
{
    public class APDUClientChannel : IChannelSender
    {
        const string Scheme = "apdu://";

        /// <summary>Whether a card sits in the reader; a test may take it out. Without one every call fails.</summary>
        public static bool CardInReader = true;

        public string ChannelName
        {
            get { return "apdu"; }
        }

        public int ChannelPriority
        {
            get { return 1; }
        }

        public string Parse(string url, out string objectURI)
        {
            objectURI = null;
            if (!url.StartsWith(Scheme, StringComparison.OrdinalIgnoreCase))
                return null;
            int slash = url.IndexOf('/', Scheme.Length);
            if (slash < 0)
                return url;
            objectURI = url.Substring(slash + 1);
            return url.Substring(0, slash);
        }

        public IMessageSink CreateMessageSink(string url, object remoteChannelData, out string objectURI)
        {
            objectURI = null;
            if (url == null || Parse(url, out objectURI) == null)
                return null;
            return new CardSink();
        }

        class CardSink : IMessageSink
        {
            readonly Service card = new Service();

            public IMessageSink NextSink
            {
                get { return null; }
            }

            public IMessage SyncProcessMessage(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                if (!CardInReader)
                    return new ReturnMessage(new RemotingException("No card in the reader."), call);
                try
                {
                    object result = call.MethodBase.Invoke(card, call.Args);
                    return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException e)
                {
                    return new ReturnMessage(e.InnerException, call);
                }
            }

            public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
            {
                replySink.SyncProcessMessage(SyncProcessMessage(msg));
                return null;
            }
        }
    }
}
