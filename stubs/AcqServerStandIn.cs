// Stand-in for the acquisition server: a bus node that sends the messages that its arguments name and prints the commands it receives.
using System;
using System.Collections.Generic;
using Google.Protobuf;
using NovelBase;
using NovelBusInterface;
using NovelBusMessageDefine;
using NovelBusNodeCS;

namespace NovelAcqServerStandIn
{
    public class AcqServerStandIn
    {
        readonly NovelBusNode busNode;

        public AcqServerStandIn()
        {
            busNode = new NovelBusNode("ACQServer", OnRegistResult, OnReceiveMessage);
        }

        /// <summary>
        /// Registers on the bus, then sends in order one message for each argument: fail, reply:N, state:N, box or leave.
        /// </summary>
        public void Run(string[] args)
        {
            busNode.RegistToSystemBus();
            foreach (string arg in args)
            {
                string[] parts = arg.Split(':');
                switch (parts[0])
                {
                    case "fail":
                        Send("ACQServer_PPMRequestForCtl_ReplyMsg", new AcqServerHandshakingReplyMsg { NResult = ConnectResult.Failed });
                        break;
                    case "reply":
                        Send("ACQServer_PPMRequestForCtl_ReplyMsg", new AcqServerHandshakingReplyMsg
                        {
                            NResult = ConnectResult.Succeed,
                            SPPMShareInfo = new PPMShareInfo { NServerState = int.Parse(parts[1]) }
                        });
                        break;
                    case "state":
                        Send("ACQ_SERVER_MSG_STATE_CHANGE", new CommonStateChg { NCurrState = int.Parse(parts[1]) });
                        break;
                    case "box":
                        busNode.BroadcastMessage("ACQ_PPMManualControlBox_Command", busNode.BusNodeName, new byte[0]);
                        break;
                    case "leave":
                        busNode.UnregistFromSystemBus();
                        break;
                    default:
                        Console.Error.WriteLine("ACQ server: unknown argument {0}", arg);
                        break;
                }
            }
        }

        void Send(string messageId, IMessage message)
        {
            busNode.BroadcastMessage(messageId, busNode.BusNodeName, message.ToByteArray());
        }

        void OnRegistResult(INovelBusNode node, bool bSuccess, string strErrorInfo)
        {
            if (bSuccess)
                busNode.SubscribeMessage(new List<string> { "ACQ_PPMMoveControl_Command", "ACQ_PPMImageCollectControl_Command" });
            else
                Console.Error.WriteLine("ACQ server: registration failed: {0}", strErrorInfo);
        }

        void OnReceiveMessage(INovelBusNode node, BusMessage busMessage)
        {
            if (busMessage.sMessageID == "ACQ_PPMMoveControl_Command")
            {
                PPMTurntoPanelInfo info = PPMTurntoPanelInfo.Parser.ParseFrom(busMessage.pData);
                Console.WriteLine("ACQ server got {0} from {1}: NCurrState {2}, NCmdUID {3}, TurntoMsg {4}",
                    busMessage.sMessageID, busMessage.sSenderName, info.NCurrState, info.NCmdUID, info.TurntoMsg);
            }
            else
                Console.WriteLine("ACQ server got {0} from {1}", busMessage.sMessageID, busMessage.sSenderName);
        }
    }
}
