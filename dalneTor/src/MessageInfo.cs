/*
 * Data carried in the messages: MessageInfo holds a MessageType and whichever fields that type
 * needs, with lists of sale (CS) and rental (CZ) listings and of listings to send. The file also
 * holds picture state, a socket receive buffer holder and a start-result enum.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace dalneTor
{
    /// <summary>
    /// 与 FTB 之间传递的消息（gb2312 编码的 JSON）
    /// </summary>
    public class MessageInfo
    {
        public MessageType MessageType;
        public string Title;
        public string Content;
        public List<Message_FY_CS> CsList;
        public List<Message_FY_CZ> CzList;
        /// <summary>
        /// Starts as an empty list, while CsList and CzList stay null until assigned.
        /// </summary>
        public List<Message_FY_SendInfo> SendFylist = new List<Message_FY_SendInfo>();
        public string Uid;
        public string Ltcid;
        public string LtName;
        public string Mobile;
        public string TrueName;
        public string UName;
        public string UPass;
        public string Url;
    }

    /// <summary>
    /// Underlying values follow declaration order, from TestConnectionTo = 0 to ServerErr = 11, so
    /// inserting a member shifts every later value.
    /// </summary>
    public enum MessageType
    {
        TestConnectionTo,
        TestConnectionBack,
        GetFCUserInfo,
        SendFCUserInfo,
        FYSend,
        FYCSAdd,
        FYCSAddReturn,
        FYCSPicAdd,
        FYCZAdd,
        FYCZAddReturn,
        FYCZPicAdd,
        ServerErr
    }

    /// <summary>
    /// 发送给 FTB 的房源
    /// </summary>
    public class Message_FY_SendInfo
    {
        public string Yu;
        public string FyId;
        public string Site;

        /// <summary>
        /// Declaring the three-argument constructor removes the implicit parameterless one, so this
        /// keeps one available.
        /// </summary>
        public Message_FY_SendInfo()
        {
        }

        public Message_FY_SendInfo(string yu, string fyid, string site)
        {
            Yu = yu;
            FyId = fyid;
            Site = site;
        }
    }

    public class MessagePic
    {
        public enum CSPicState
        {
            Sucess,
            Fail
        }

        public int Id;
        public string Path;
        public CSPicState State;
    }

    public class StateObject
    {
        public Socket workSocket;
        /// <summary>
        /// 5 × 1024 × 1024 = 5,242,880 bytes, allocated for every new StateObject.
        /// </summary>
        public byte[] buffer = new byte[1024 * 1024 * 5];
    }

    public enum StartType
    {
        Sucess,
        Fail,
        NoFile,
        NoPath
    }
}
