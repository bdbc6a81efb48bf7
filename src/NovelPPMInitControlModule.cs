/*
 * Shows a logo view and steers the PPM screen flow in response to acquisition-server bus messages.
 * After a successful bus registration it subscribes to a set of message IDs, and OnReceiveMessage
 * then branches on the ID. Server states 0 and 1, a failed handshake, or an unregistration message
 * add the logo view to the workspace on the UI thread. State 3 broadcasts an image-collect
 * command, and states 2, 4 and 7 (plus 10 on state changes) broadcast a move command. Two flags
 * control the order: state-change messages act only after a successful handshake reply, and only
 * until a manual control box command arrives.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using NovelBase;
using NovelBusInterface;
using NovelBusMessageDefine;
using NovelModuleBaseNS;
using System.Threading;
using NovelBusNodeCS;
using Google.Protobuf;
using System.Xml.Schema;
using System.Security.Cryptography;
using Microsoft.Win32;
using NovelLogManagement;
using NovelPPMInitControl.UI;


namespace NovelPPMInitControl
{
    public class NovelPPMInitControlModule : NovelModuleBase
    {
        public override string ModelName { get { return "NovelPPMInitControlModule"; } }
        public override string ModelDisplayText { get { return "PPMLogo"; } }
        public override string ModuleIconFile { get; }
        public override bool StartOnLoad { get { return true; } }
        public override UserControl CreateConfigurationPanel()
        {
            return null;
        }
        /// <summary>
        /// Single view instance created with the module; every CreateView call returns this same
        /// control.
        /// </summary>
        LogoContorl logoContorl = new LogoContorl();
        public override UserControl CreateView()
        {
           return logoContorl;
        }
        /// <summary>
        /// Always returns false, whatever workflow ID is passed.
        /// </summary>
        public override bool DestroyView(string workflowUID)
        {
            return false;
        }
        public NovelPPMInitControlModule()
        {
            // Gives the base class a non-null control panel in the form of a bare WPF Control.
            ModuleControlPanel = new System.Windows.Controls.Control();
        }

        /// <summary>
        /// Set once a successful handshake reply that includes share info arrives; until then
        /// ACQ_SERVER_MSG_STATE_CHANGE messages are ignored.
        /// </summary>
        bool _IsReplyMsg = false;
        /// <summary>
        /// Set by ACQ_PPMManualControlBox_Command; while it is true, state-change messages are
        /// ignored, and nothing in this class clears it.
        /// </summary>
        bool _InitBoxMsg = false;
        public override void OnRegistResult(INovelBusNode busNode, bool bSuccess, string strErrorInfo)
        {
            base.OnRegistResult(busNode, bSuccess, strErrorInfo);
            // Subscriptions are made only when registration succeeded; on failure the module
            // receives none of these messages.
            if (bSuccess)
            {
                List<string> msgSubList = new List<string>();
                //消息注册
                msgSubList.Add("ACQServer_PPMRequestForCtl_ReplyMsg");
                msgSubList.Add("ACQ_SERVER_MSG_STATE_CHANGE");
                msgSubList.Add("ACQ_PPMManualControlBox_Command");
                msgSubList.Add("AcqManager_StateChg_Event");
                msgSubList.Add("OtherBusNodeRegist");
                msgSubList.Add("OtherBusNodeUnregist");
                msgSubList.Add("UnregistFromSystemBus");

                ((NovelBusNode)BusNode).SubscribeMessage(msgSubList);
            }
        }
        /// <summary>
        /// Packs the local time into the decimal digits YYYYMMDDhhmmss by multiplying by 100 before
        /// each two-digit field is added, so month 3 followed by day 9 appends 03 and then 09.
        /// Calls made within the same second return the same value.
        /// </summary>
        protected ulong GenerateNCmdUID()
        {
            ulong uID = 0;
            uID += Convert.ToUInt64(DateTime.Now.Year);
            uID *= 100;
            uID += Convert.ToUInt64(DateTime.Now.Month);
            uID *= 100;
            uID += Convert.ToUInt64(DateTime.Now.Day);
            uID *= 100;
            uID += Convert.ToUInt64(DateTime.Now.Hour);
            uID *= 100;
            uID += Convert.ToUInt64(DateTime.Now.Minute);
            uID *= 100;
            uID += Convert.ToUInt64(DateTime.Now.Second);
            return uID;
        }
        public override void OnReceiveMessage(INovelBusNode busNode, BusMessage busMessage)
        {
            try
            {
                if (busMessage.sMessageID == "ACQServer_PPMRequestForCtl_ReplyMsg")
                {
                    // A malformed payload throws here and is caught by the handler at the end of
                    // the method.
                    AcqServerHandshakingReplyMsg msg = AcqServerHandshakingReplyMsg.Parser.ParseFrom(busMessage.pData);
                    if (msg.NResult == ConnectResult.Succeed)
                    {
                        // A succeeded reply without share info does nothing and leaves _IsReplyMsg
                        // false, so later state changes stay ignored.
                        if (msg.SPPMShareInfo != null)
                        {
                            if (msg.SPPMShareInfo.NServerState == 0 || msg.SPPMShareInfo.NServerState == 1)
                            {
                                //Create用户控件   肯定进入初始化界面
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    //显示loginpanel 并将logoContorl添加进去
                                    CreateView();
                                    // CreateView's return value is discarded, and AddView is given
                                    // the module itself; the dispatcher action makes sure the WPF
                                    // view is touched on the UI thread.
                                    workspace.AddView(this);
                                }));

                            }
                            //有样本 直接跳转检查界面
                            else if (msg.SPPMShareInfo.NServerState == 3)
                            {
                                //跳转到检测界面
                                Thread td3 = new Thread(() =>
                                {
                                    // The image-collect command carries an empty payload.
                                    byte[] pData = new byte[0];
                                    ((NovelBusNode)BusNode).BroadcastMessage("ACQ_PPMImageCollectControl_Command", ((NovelBusNode)BusNode).BusNodeName, pData);
                                });
                                td3.Start();
                            }
                            else if (msg.SPPMShareInfo.NServerState == 2 || msg.SPPMShareInfo.NServerState == 4 ||
                                msg.SPPMShareInfo.NServerState == 7 )
                            {
                                // The broadcast runs on a new thread, so OnReceiveMessage returns
                                // without waiting for the send.
                                Thread td2 = new Thread(() =>
                                {
                                    var commonStateMsg = new PPMTurntoPanelInfo();
                                    // The outer branch admits only 2, 4 or 7, so this chain copies
                                    // the server state unchanged into the outgoing message.
                                    if (msg.SPPMShareInfo.NServerState == 7)
                                        commonStateMsg.NCurrState = 7;
                                    else if(msg.SPPMShareInfo.NServerState == 4)
                                        commonStateMsg.NCurrState = 4;
                                    else if(msg.SPPMShareInfo.NServerState==2)
                                        commonStateMsg.NCurrState = 2;

                                    // The command UID is the packed timestamp, taken on the worker
                                    // thread when it runs.
                                    commonStateMsg.NCmdUID = GenerateNCmdUID();
                                    commonStateMsg.TurntoMsg = "成功";
                                    ((NovelBusNode)BusNode).BroadcastMessage("ACQ_PPMMoveControl_Command", ((NovelBusNode)BusNode).BusNodeName, commonStateMsg.ToByteArray());
                                });
                                td2.Start();
                            }
 
                            // This is reached for every succeeded reply that has share info,
                            // including states such as 5 that trigger no action.
                            _IsReplyMsg = true;//收到收告知了    
                        }

                    }
                    //取样机未初始化
                    else
                    {
                        //Create用户控件   肯定进入初始化界面
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            //显示loginpanel 并将logoContorl添加进去
                            CreateView();
                            workspace.AddView(this);
                        }));

                    }

                }
                else if (busMessage.sMessageID == "ACQ_PPMManualControlBox_Command")
                {
                    // Only the flag is set; the payload is not read.
                    _InitBoxMsg = true;
                }
                else if (busMessage.sMessageID == "ACQ_SERVER_MSG_STATE_CHANGE")
                {
                    if (!_InitBoxMsg)
                    {
                        if (_IsReplyMsg)
                        {
                            // State 10 is accepted here but not in the handshake reply; state 5
                            // and any unlisted values do nothing.
                            CommonStateChg commonStateChg = CommonStateChg.Parser.ParseFrom(busMessage.pData);

                            //样本加载不正常--初始化界面.
                            if (commonStateChg.NCurrState == 0 || commonStateChg.NCurrState == 1)  
                            {
                                //Create用户控件   肯定进入初始化界面
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    //显示loginpanel 并将logoContorl添加进去
                                    CreateView();
                                    workspace.AddView(this);
                                }));

                            }
                            //命令跳转界面
                            else if (commonStateChg.NCurrState == 2 || commonStateChg.NCurrState == 4 ||
                                commonStateChg.NCurrState == 7 || commonStateChg.NCurrState==10)
                            {
                                Thread td2 = new Thread(() =>
                                {
                                    var commonStateMsg = new PPMTurntoPanelInfo();
                                    // The outer branch admits only 2, 4, 7 or 10, so the outgoing
                                    // state always equals the incoming one.
                                    if (commonStateChg.NCurrState == 7)
                                        commonStateMsg.NCurrState = 7;
                                    else if (commonStateChg.NCurrState == 4)
                                        commonStateMsg.NCurrState = 4;
                                    else if (commonStateChg.NCurrState == 2)
                                        commonStateMsg.NCurrState = 2;
                                    else if (commonStateChg.NCurrState == 10)
                                        commonStateMsg.NCurrState = 10;

                                    commonStateMsg.NCmdUID = GenerateNCmdUID();
                                    commonStateMsg.TurntoMsg = "成功";
                                    ((NovelBusNode)BusNode).BroadcastMessage("ACQ_PPMMoveControl_Command", ((NovelBusNode)BusNode).BusNodeName, commonStateMsg.ToByteArray());
                                });
                                td2.Start();

                            }
                            //有样本 直接跳转检查界面
                            else if (commonStateChg.NCurrState == 3)
                            {
                                //跳转到检测界面
                                Thread td3 = new Thread(() =>
                                {
                                    byte[] pData = new byte[0];
                                    ((NovelBusNode)BusNode).BroadcastMessage("ACQ_PPMImageCollectControl_Command", ((NovelBusNode)BusNode).BusNodeName, pData);
                                });
                                td3.Start();
                            }
                            else if (commonStateChg.NCurrState == 5)
                            {
                                //清洗模块控制状态
                            }
                        }
                    }

                }
                else if (busMessage.sMessageID == "OtherBusNodeUnregist")
                {
                    // Any node's unregistration brings back the logo view, because the sending
                    // node is not checked.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        CreateView();
                        workspace.AddView(this);
                    }));
                }
                else if (busMessage.sMessageID == "UnregistFromSystemBus")
                {
                    // The same view is re-added when this node is unregistered from the system
                    // bus.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        CreateView();
                        workspace.AddView(this);
                    }));
                }
            }
            catch (Exception ex)
            {
                // This catches only errors raised synchronously in this method; failures inside
                // dispatcher actions or worker threads happen later and are not logged here.
                NovelLog.WriteLog(Log4NetLevel.ERROR, "NovelMedicalStation", GetType().Name, "PPM NovelPPMInitControlModule catch ex {0}.", ex.Message);
            }
            
        }
    }
}
