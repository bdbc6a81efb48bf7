// Stand-in for the host platform's system bus: a small in-process bus that every node of the program shares.
using System;
using System.Collections.Generic;
using System.Linq;
using NovelBase;
using NovelBusInterface;

namespace NovelBusNodeCS
{
    public class NovelBusNode : INovelBusNode
    {
        static readonly Dictionary<string, NovelBusNode> registered = new Dictionary<string, NovelBusNode>();

        readonly Action<INovelBusNode, bool, string> onRegistResult;
        readonly Action<INovelBusNode, BusMessage> onReceiveMessage;
        readonly HashSet<string> subscribed = new HashSet<string>();

        public NovelBusNode(string busNodeName, Action<INovelBusNode, bool, string> onRegistResult, Action<INovelBusNode, BusMessage> onReceiveMessage)
        {
            BusNodeName = busNodeName;
            this.onRegistResult = onRegistResult;
            this.onReceiveMessage = onReceiveMessage;
        }

        public string BusNodeName { get; }

        /// <summary>
        /// Calls back the registration result; on success the nodes already there get OtherBusNodeRegist.
        /// </summary>
        public void RegistToSystemBus()
        {
            List<NovelBusNode> others = null;
            lock (registered)
            {
                if (!registered.ContainsKey(BusNodeName))
                {
                    others = registered.Values.ToList();
                    registered.Add(BusNodeName, this);
                }
            }
            if (others == null)
            {
                onRegistResult(this, false, "a bus node named " + BusNodeName + " is already registered");
                return;
            }
            onRegistResult(this, true, "");
            Deliver(others, "OtherBusNodeRegist", BusNodeName, new byte[0]);
        }

        /// <summary>
        /// The leaving node gets UnregistFromSystemBus and the others OtherBusNodeUnregist.
        /// </summary>
        public void UnregistFromSystemBus()
        {
            List<NovelBusNode> others;
            lock (registered)
            {
                if (!IsRegistered())
                    return;
                registered.Remove(BusNodeName);
                others = registered.Values.ToList();
            }
            Deliver(new[] { this }, "UnregistFromSystemBus", BusNodeName, new byte[0]);
            Deliver(others, "OtherBusNodeUnregist", BusNodeName, new byte[0]);
        }

        /// <summary>
        /// Returns how many message ids the node has subscribed to.
        /// </summary>
        public int SubscribeMessage(List<string> msgSubList)
        {
            lock (subscribed)
            {
                subscribed.UnionWith(msgSubList);
                return subscribed.Count;
            }
        }

        /// <summary>
        /// Hands the message to every other registered node that subscribed to its id, and returns how many got it.
        /// </summary>
        public int BroadcastMessage(string messageId, string senderName, byte[] data)
        {
            List<NovelBusNode> others;
            lock (registered)
            {
                if (!IsRegistered())
                    return 0;
                others = registered.Values.Where(node => node != this).ToList();
            }
            return Deliver(others, messageId, senderName, data);
        }

        bool IsRegistered()
        {
            NovelBusNode node;
            return registered.TryGetValue(BusNodeName, out node) && node == this;
        }

        static int Deliver(IEnumerable<NovelBusNode> nodes, string messageId, string senderName, byte[] data)
        {
            int count = 0;
            foreach (NovelBusNode node in nodes)
            {
                lock (node.subscribed)
                {
                    if (!node.subscribed.Contains(messageId))
                        continue;
                }
                node.onReceiveMessage(node, new BusMessage { sMessageID = messageId, pData = data, sSenderName = senderName });
                count++;
            }
            return count;
        }
    }
}
