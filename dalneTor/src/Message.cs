/*
 * Runs a loopback TCP link between this process and a second local program, turns the listing data
 * it receives into XML with embedded Base64 images, and posts that XML to the configured web
 * service. StartReceive picks a free port, publishes it in the registry and starts an accept loop.
 * Accept and Receive then decode each received chunk as a gb2312 JSON MessageInfo and dispatch on
 * its MessageType. Upload requests go through GetXMLByCS or GetXMLByCZ and then PostFyList, and
 * the server's text answer is sent back to the peer through SendMessage on a fresh connection to
 * PORT_FTB. The connection field is the one piece of state shared between the receive callbacks
 * and the polling in CheckConnection, and further helpers start the peer program from a registry
 * path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using LitJson;
using System.Diagnostics;
using System.Threading;
using mshtml;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.IO;
using System.Drawing;
using System.Security;


namespace dalneTor
{
    /// <summary>
    /// Holds both ends of the loopback link. The two static ports are shared by every instance, but
    /// the connection field belongs to the instance whose StartReceive accept loop filled it, so
    /// CheckConnection only sees handshake replies on the same instance that is listening.
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Port this process listens on. StartReceive replaces the 14545 default with the first
        /// free port from GetFirstAvailablePort and writes it to the registry value PORT_ERP, where
        /// the peer can read it.
        /// </summary>
        public static int PORT_ERP = 14545;
        /// <summary>
        /// Port of the peer program, the target of every outgoing message. It keeps 14546 unless
        /// the registry value PORT_FTB exists; both StartReceive and the GetFCUserInfo branch of
        /// Receive re-read it.
        /// </summary>
        public static int PORT_FTB = 14546;
        public bool StartReceive()
        {

            // If no port in 10000 to 14999 is free, this is -1, which is still written to the
            // registry and is then refused by the IPEndPoint constructor with an exception.
            PORT_ERP = GetFirstAvailablePort();
            //写入注册表端口
            Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\PELVONOR", "PORT_ERP", PORT_ERP.ToString(), Microsoft.Win32.RegistryValueKind.ExpandString);
            // Only overwrite PORT_FTB when the value exists. GetValue returns null here both when
            // the key and when the value are missing, so the 14546 default survives in either
            // case.
            if (Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\PELVONOR", "PORT_FTB", null) != null)
                PORT_FTB = Convert.ToInt32(Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\PELVONOR", "PORT_FTB", 0));

            // Bound to loopback only, so only processes on this machine can connect.
            IPEndPoint myipe = new IPEndPoint(IPAddress.Loopback, PORT_ERP);
            Socket server = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            server.Bind(myipe);
            // Up to 100 pending connections can queue before Accept takes them.
            server.Listen(100);
            // Starts the accept loop. Accept re-arms itself, so this single call keeps the
            // listener serving. The return value is always true once Bind and Listen succeed;
            // failures surface as exceptions instead.
            server.BeginAccept(new AsyncCallback(Accept), server);
            return true;
        }
        /// <summary>
        /// Last TestConnectionBack message seen by Receive. CheckConnection polls it from another
        /// thread without locking and compares its Title with the token it sent.
        /// </summary>
        MessageInfo connection = new MessageInfo();
        /// <summary>
        /// Completion callback for BeginAccept, running on a thread-pool thread.
        /// </summary>
        private void Accept(IAsyncResult ia)
        {
            Socket server = ia.AsyncState as Socket;
            Socket client = server.EndAccept(ia);

            // Re-arms the accept before handling this client, so the next connection can be taken
            // while this one is read. Without this step only one connection would ever be
            // accepted.
            server.BeginAccept(new AsyncCallback(Accept), server);
            // Each client gets its own StateObject, so connections never share a buffer.
            StateObject tempstate = new StateObject();
            tempstate.workSocket = client;
            try
            {
                // Asks for up to 5 MB into tempstate.buffer. Any exception while starting the read
                // is swallowed, and that client is then left unread.
                client.BeginReceive(tempstate.buffer, 0, 1024 * 1024 * 5, SocketFlags.None, new AsyncCallback(Receive), tempstate);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sends one message per connection: connect to the loopback port, write the JSON as gb2312
        /// bytes, then close. No length prefix is written; Receive on this side treats each
        /// received chunk as one complete JSON document.
        /// </summary>
        public string SendMessage(int port, MessageInfo m)
        {
            // Must match the gb2312 decoding in Receive, or Chinese text arrives garbled.
            Encoding e = Encoding.GetEncoding("gb2312");
            Socket clientsocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                // Connect failures, such as nothing listening on the port, raise SocketException
                // and yield the failure string. Other exceptions, such as JSON mapping errors,
                // propagate to the caller.
                clientsocket.Connect(IPAddress.Loopback, port);
                string tt = JsonMapper.ToJson(m);
                byte[] buff = e.GetBytes(tt);
                // The success string only means the bytes were handed to the socket; nothing
                // confirms that the peer processed them.
                clientsocket.Send(buff, buff.Length, SocketFlags.None);
                return "发送成功";
            }
            catch (SocketException)
            {
                return "发送失败";
            }
            finally
            {
                // Runs on success and on failure, so no call leaves a socket open.
                clientsocket.Close();
            }
        }
        /// <summary>
        /// Builds one FYSend message with a Message_FY_SendInfo per id, each carrying yu, the id as
        /// text and an empty third argument, and sends it to PORT_FTB. An empty ids list still
        /// sends a message with an empty SendFylist. The send result is discarded, and the method
        /// always returns an empty string.
        /// </summary>
        public string SendFY_CZ(List<int> ids, string yu, List<string> sites)
        {
            MessageInfo m = new MessageInfo();
            m.MessageType = MessageType.FYSend;
            foreach (var item in ids)
            {
                Message_FY_SendInfo ms = new Message_FY_SendInfo(yu, item.ToString(), "");
                m.SendFylist.Add(ms);
            }
            SendMessage(PORT_FTB, m);
            return "";
        }
        /// <summary>
        /// Reports whether the peer program is up. If a Winform or Winform.vshost process already
        /// exists, it returns true at once without a handshake. Otherwise it polls once a second
        /// for up to 10 seconds, waits 5 more seconds and returns what CheckConnection says, so the
        /// process poll only decides how long the wait before the handshake is. In the worst case
        /// the caller is blocked about 18 seconds (10 + 5 + 3).
        /// </summary>
        public bool CheckSoftStart()
        {
            try
            {
                // The peer is recognized by process name only.
                System.Diagnostics.Process[] ps = Process.GetProcessesByName("Winform");
                System.Diagnostics.Process[] ps1 = Process.GetProcessesByName("Winform.vshost");
                if (ps.Length != 0 || ps1.Length != 0)
                {
                    return true;
                }
                else
                {
                    bool iscreate = false;
                    for (int i = 0; i < 10; i++)
                    {
                        Thread.Sleep(1000);
                        ps = Process.GetProcessesByName("Winform");
                        ps1 = Process.GetProcessesByName("Winform.vshost");
                        if (ps.Length != 0 || ps1.Length != 0)
                        {
                            iscreate = true;
                            break;
                        }
                    }
                    // Gives a newly seen process time to open its listener before the handshake.
                    Thread.Sleep(5000);
                    iscreate = CheckConnection();

                    return iscreate;
                }
            }
            catch
            {
                // Any exception, from process enumeration or from the handshake send, becomes
                // false.
                return false;
            }
        }
        /// <summary>
        /// Round-trip handshake: sends TestConnectionTo with a fresh GUID as Title. Receive answers
        /// such a message with TestConnectionBack, and a TestConnectionBack arriving here is stored
        /// in connection on the callback thread.
        /// </summary>
        public bool CheckConnection()
        {
            MessageInfo m = new MessageInfo();
            m.MessageType = MessageType.TestConnectionTo;
            // The GUID makes each check unique, so a reply stored by an earlier check can never
            // match this one.
            m.Title = Guid.NewGuid().ToString();
            SendMessage(PORT_FTB, m);
            bool bt = false;
            // Always waits the full 30 × 100 ms = 3 s. A match at any poll sets bt, and later
            // polls never clear it.
            for (int i = 0; i < 30; i++)
            {
                Thread.Sleep(100);
                if (connection.MessageType == MessageType.TestConnectionBack && connection.Title == m.Title)
                {
                    bt = true;
                }
            }
            return bt;
        }

        /// <summary>
        /// Completion callback for BeginReceive. Each chunk is decoded and parsed as one whole
        /// MessageInfo, then handled by independent if blocks keyed on MessageType. A type that
        /// matches none of them is ignored.
        /// </summary>
        private void Receive(IAsyncResult ia)
        {

            StateObject tempstate = ia.AsyncState as StateObject;
            // Guards against a callback whose state is not a StateObject.
            if (tempstate == null)
            {
                return;
            }
            Socket client = tempstate.workSocket;
            if (client == null)
            {
                return;
            }
            try
            {
                // EndReceive returns 0 when the peer closes its side; the else branch below
                // handles that case.
                int length = client.EndReceive(ia);
                if (length > 0)
                {
                    try
                    {
                        // Decode before re-arming the receive, because the next read writes into
                        // the same buffer.
                        var strrevc = Encoding.GetEncoding("gb2312").GetString(tempstate.buffer, 0, length);
                        // Re-arms reading on this connection before the message is handled, so a
                        // following chunk can arrive while the upload below runs. The handling
                        // itself continues on this thread.
                        client.BeginReceive(tempstate.buffer, 0, 1024 * 1024 * 5, SocketFlags.None, new AsyncCallback(Receive), tempstate);
                        // A chunk that is not valid JSON throws here, and the catch below reports
                        // it to the peer as ServerErr.
                        var mess = JsonMapper.ToObject<MessageInfo>(strrevc);
                        string strPost = "";

                        #region CS新增发布
                        // Sale listing upload. All CsList entries go into one XML document with
                        // fyid "0", and the server's text answer is returned as FYCSAddReturn
                        // together with the original list.
                        if (mess.MessageType == MessageType.FYCSAdd)
                        {
                            strPost = GetXMLByCS(mess.CsList, "0", MessageType.FYCSAdd);
                            // Network or HTTP errors from PostFyList escape to the catch below and
                            // become a ServerErr message.
                            string result = PostFyList(strPost, Program.config.Url + "/Service/qlan.ashx");
                            MessageInfo m = new MessageInfo();
                            m.Title = "上传房源结果返回";
                            m.Content = result;
                            m.MessageType = MessageType.FYCSAddReturn;
                            m.CsList = mess.CsList;
                            SendMessage(PORT_FTB, m);
                        }
                        #endregion

                        #region CS新增----图片上传
                        // Picture retry for an already published sale listing. Only the first
                        // CsList entry's FyhaoServer and its failed pictures are used. An empty or
                        // null CsList throws, and the failure is reported as ServerErr.
                        if (mess.MessageType == MessageType.FYCSPicAdd)
                        {
                            strPost = GetXMLByCS(mess.CsList, mess.CsList[0].FyhaoServer, MessageType.FYCSPicAdd);
                            string result = PostFyList(strPost, Program.config.Url + "/Service/qlan.ashx");
                            MessageInfo m = new MessageInfo();
                            m.Title = "上传房源结果返回";
                            m.Content = result;
                            // The reply reuses FYCSAddReturn, so the peer gets the same type for a
                            // first upload and for a picture retry.
                            m.MessageType = MessageType.FYCSAddReturn;
                            m.CsList = mess.CsList;
                            SendMessage(PORT_FTB, m);
                        }
                        #endregion

                        #region CZ图片上传
                        // Rent counterpart of the sale picture retry: it reads
                        // mess.CzList[0].FyhaoServer and replies with FYCZAddReturn.
                        if (mess.MessageType == MessageType.FYCZPicAdd)
                        {
                            strPost = GetXMLByCZ(mess.CzList, mess.CzList[0].FyhaoServer, MessageType.FYCZPicAdd);
                            string result = PostFyList(strPost, Program.config.Url + "/Service/qlan.ashx");
                            MessageInfo m = new MessageInfo();
                            m.Title = "上传房源结果返回";
                            m.Content = result;
                            m.MessageType = MessageType.FYCZAddReturn;
                            m.CzList = mess.CzList;
                            SendMessage(PORT_FTB, m);
                        }
                        #endregion

                        #region CZ新增
                        // Rent listing upload. It follows the same flow as the sale upload, but
                        // the XML is built by GetXMLByCZ and the answer is sent as FYCZAddReturn.
                        if (mess.MessageType == MessageType.FYCZAdd)
                        {
                            strPost = GetXMLByCZ(mess.CzList, "0", MessageType.FYCZAdd);

                            string result = PostFyList(strPost, Program.config.Url + "/Service/qlan.ashx");
                            MessageInfo m = new MessageInfo();
                            m.Title = "上传房源结果返回";
                            m.Content = result;
                            m.MessageType = MessageType.FYCZAddReturn;
                            m.CzList = mess.CzList;
                            SendMessage(PORT_FTB, m);
                        }
                        #endregion


                        // Answers a handshake by echoing the Title token back as
                        // TestConnectionBack, which is the reply CheckConnection waits for.
                        if (mess.MessageType == MessageType.TestConnectionTo)
                        {
                            MessageInfo m = new MessageInfo();
                            m.MessageType = MessageType.TestConnectionBack;
                            m.Title = mess.Title;
                            SendMessage(PORT_FTB, m);
                        }
                        if (mess.MessageType == MessageType.TestConnectionBack)
                        {
                            // Stores the reply for CheckConnection to compare. This assignment is
                            // the only handoff between the two threads.
                            connection = mess;
                        }

                        if (mess.MessageType == MessageType.GetFCUserInfo)
                        {
                            // Re-reads PORT_FTB from the registry, so the reply goes to the port
                            // currently stored there rather than the one read in StartReceive.
                            if (Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\PELVONOR", "PORT_FTB", null) != null)
                                PORT_FTB = Convert.ToInt32(Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\PELVONOR", "PORT_FTB", 0));
                            //发送用户信息
                            MessageInfo m = new MessageInfo();
                            // Copies the session fields from Program into a SendFCUserInfo message
                            // for the peer, including the user name and password.
                            m.MessageType = MessageType.SendFCUserInfo;
                            m.Uid = Program.uid;
                            m.Ltcid = Program.ltcid;
                            m.LtName = Program.ltname;
                            m.Mobile = Program.mobile;
                            m.TrueName = Program.truename;
                            m.UName = Program.uname;
                            m.UPass = Program.upass;
                            m.Url = Program.config.Url;
                            SendMessage(PORT_FTB, m);
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any failure while parsing or handling is sent to the peer as ServerErr
                        // with the exception text. If that send itself throws, the outer catch
                        // closes the client.
                        MessageInfo m = new MessageInfo();
                        m.MessageType = MessageType.ServerErr;
                        m.Content = ex.Message;
                        SendMessage(PORT_FTB, m);
                    }
                }
                else
                {
                    // Zero bytes means the peer has closed, so the socket is released and no new
                    // receive is started.
                    client.Close();
                }
            }
            catch (Exception)
            {
                // EndReceive failures, such as a reset connection, close the client and end its
                // read loop.
                client.Close();
            }
        }
        /// <summary>
        /// Serializes obj with an XmlSerializer for the type argument t into memory, then returns
        /// the bytes read back as UTF-8 text.
        /// </summary>
        public static string xmlserialize<t>(t obj)
        {
            string ret = string.Empty;
            XmlSerializer serializer = new XmlSerializer(typeof(t));
            using (MemoryStream ms = new MemoryStream())
            {
                serializer.Serialize(ms, obj);
                ret = Encoding.UTF8.GetString(ms.ToArray());
            }
            return ret;
        }
        //发布出租
        public static string GetXMLByCZ(List<Message_FY_CZ> list, string fyid, MessageType mt)
        {
            //创建xml信息
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
            //发布成功图片
            if (mt == MessageType.FYCZPicAdd)
            {
                // Rent XML is built by string concatenation. For FYCZPicAdd a single house element
                // carries fyid as its fyhao attribute, the kind Rent, the user ids from Program
                // and only the pictures of list[0] whose State is Fail.
                xml += "<house fyhao='" + fyid + "' >";
                xml += "<kind>Rent</kind>";
                xml += "<UID>" + Program.uid + "</UID>";
                xml += "<LTCID>" + Program.ltcid + "</LTCID>";
                xml += "<pic>";
                // Only the first entry is used; an empty list throws ArgumentOutOfRangeException
                // here.
                Message_FY_CZ m = list[0];
                foreach (MessagePic item in m.PicList) //户型
                {
                    // Pictures that already succeeded are skipped, so a retry resends only the
                    // failures.
                    if (item.State == MessagePic.CSPicState.Fail)
                    {
                        // Id 0 marks the floor-plan picture, whose file comes from m.huxingtu
                        // rather than item.Path. It is tagged lx='HX' with tuid='0'; the others
                        // get lx='SJ' with their own Id as tuid.
                        if (item.Id == 0)
                        {
                            // kz is the text after the last dot, upper-cased: "room.jpg" gives
                            // "JPG". For a path with no dot, LastIndexOf returns -1, so
                            // Substring(0) yields the whole path upper-cased.
                            xml += "<tu sm='户型图' kz='" + m.huxingtu.Substring(m.huxingtu.LastIndexOf(".") + 1).ToUpper() + "' lx='HX' tuid='0'>" + Img2Str(m.huxingtu) + "</tu>";
                        }
                        else
                        {
                            xml += "<tu sm='实景图' kz='" + item.Path.Substring(item.Path.LastIndexOf(".") + 1).ToUpper() + "' lx='SJ' tuid='" + item.Id + "'>" + Img2Str(item.Path) + "</tu>";
                        }
                    }
                }
                xml += "</pic>";
                xml += "</house>";
            }
            ///发布成功
            if (mt == MessageType.FYCZAdd)
            {

                // For FYCZAdd every entry's fields follow one another inside this single house
                // element, so two entries produce repeated kind, UID and other children under one
                // parent.
                xml += "<house>";
                // Text fields below pass through SecurityElement.Escape, so &, <, >, quotes and
                // apostrophes become entities. Fields tested against "" write a self-closing
                // element when empty; those tested against null do so only when null.
                foreach (Message_FY_CZ item in list)
                {
                    xml += "<kind>Rent</kind>";
                    xml += "<UID>" + Program.uid + "</UID>";
                    xml += "<LTCID>" + Program.ltcid + "</LTCID>";
                    //区域
                    if (item.qu != "") xml += "<qu>" + SecurityElement.Escape(item.qu) + "</qu>"; else xml += "<qu />";
                    //商圈
                    if (item.shangquan != "") xml += "<shangquan>" + SecurityElement.Escape(item.shangquan) + "</shangquan>"; else xml += "<shangquan />";
                    //小区
                    if (item.xiaoqu != "") xml += "<xiaoqu>" + SecurityElement.Escape(item.xiaoqu) + "</xiaoqu>"; else xml += "<xiaoqu />";
                    //房型
                    if (item.fangzhi != "") xml += "<fangzhi>" + SecurityElement.Escape(item.fangzhi) + "</fangzhi>"; else xml += "<fangzhi />";
                    //shi
                    if (item.shi != null) xml += "<shi>" + SecurityElement.Escape(item.shi) + "</shi>"; else xml += "<shi />";
                    //ting
                    if (item.ting != null) xml += "<ting>" + SecurityElement.Escape(item.ting) + "</ting>"; else xml += "<ting />";
                    //wei
                    if (item.wei != null) xml += "<wei>" + SecurityElement.Escape(item.wei) + "</wei>"; else xml += "<wei />";
                    //yang
                    if (item.yangtai != null) xml += "<yangtai>" + SecurityElement.Escape(item.yangtai) + "</yangtai>"; else xml += "<yangtai />";
                    //louceng
                    if (item.louceng != null) xml += "<louceng>" + SecurityElement.Escape(item.louceng) + "</louceng>"; else xml += "<louceng />";
                    //zongceng
                    if (item.zongceng != null) xml += "<zongceng>" + SecurityElement.Escape(item.zongceng) + "</zongceng>"; else xml += "<zongceng />";

                    //建筑面积
                    if (item.mianji != null) xml += "<mianji>" + SecurityElement.Escape(item.mianji) + "</mianji>"; else xml += "<mianji />";

                    //套内面积
                    if (item.mianji != null) xml += "<mianjisy>" + SecurityElement.Escape(item.mianji) + "</mianjisy>"; else xml += "<mianjisy />";
                    //厅面积
                    if (item.tingmj != null) xml += "<tingmj>" + SecurityElement.Escape(item.tingmj) + "</tingmj>"; else xml += "<tingmj />";
                    //价格
                    if (item.jiage != null) xml += "<jiage>" + SecurityElement.Escape(item.jiage) + "</jiage>"; else xml += "<jiage />";
                    //付款方式
                    if (item.sheshi != "") xml += "<sheshi>" + SecurityElement.Escape(item.sheshi) + "</sheshi>"; else xml += "<sheshi />";
                    //朝向
                    if (item.chaoxiang != "") xml += "<chaoxiang>" + SecurityElement.Escape(item.chaoxiang) + "</chaoxiang>"; else xml += "<chaoxiang />";
                    //结构
                    if (item.jiegou != "") xml += "<jiegou>" + SecurityElement.Escape(item.jiegou) + "</jiegou>"; else xml += "<jiegou />";
                    if (item.zhongpianmen != "") xml += "<zhongpianmen>" + SecurityElement.Escape(item.zhongpianmen) + "</zhongpianmen>"; else xml += "<zhongpianmen />";
                    //装修
                    if (item.zhuangxiu != "") xml += "<zhuangxiu>" + SecurityElement.Escape(item.zhuangxiu) + "</zhuangxiu>"; else xml += "<zhuangxiu />";
                    // Unlike the sale builder, jianyu is written as given here, without reducing
                    // it to a year.
                    if (item.jianyu != "") xml += "<jianyu>" + SecurityElement.Escape(item.jianyu) + "</jianyu>"; else xml += "<jianyu />";
                    //租期
                    if (item.tengfangri != "") xml += "<tengfangri>" + SecurityElement.Escape(item.tengfangri) + "</tengfangri>"; else xml += "<tengfangri />";
                    //户型图
                    if (item.huxingtu != "") xml += "<huxingtu>" + SecurityElement.Escape(item.huxingtu) + "</huxingtu>"; else xml += "<huxingtu />";
                    //物业类型
                    if (item.wuyeleixing != "") xml += "<wuyeleixing>" + SecurityElement.Escape(item.wuyeleixing) + "</wuyeleixing>"; else xml += "<wuyeleixing />";
                    //物业费
                    if (item.wuyefei != null) xml += "<wuyefei>" + SecurityElement.Escape(item.wuyefei) + "</wuyefei>"; else xml += "<wuyefei />";
                    //交通
                    if (item.jiaotong != "") xml += "<jiaotong>" + SecurityElement.Escape(item.jiaotong) + "</jiaotong>"; else xml += "<jiaotong />";
                    //环境
                    if (item.huanjing != "") xml += "<huanjing>" + SecurityElement.Escape(item.huanjing) + "</huanjing>"; else xml += "<huanjing />";
                    //备注
                    if (item.beizhu != "") xml += "<beizhu>" + SecurityElement.Escape(item.beizhu) + "</beizhu>"; else xml += "<beizhu />";
                    //标题
                    if (item.title != "") xml += "<title>" + SecurityElement.Escape(item.title) + "</title>"; else xml += "<title />";
                    //付款条件
                    if (item.fukuantiaojian != "") xml += "<fukuantiaojian>" + SecurityElement.Escape(item.fukuantiaojian) + "</fukuantiaojian>"; else xml += "<fukuantiaojian />";
                    //级别
                    if (item.jibie != "") xml += "<jibie>" + SecurityElement.Escape(item.jibie) + "</jibie>"; else xml += "<jibie />";
                    //来源
                    if (item.laiyuan != "") xml += "<laiyuan>" + SecurityElement.Escape(item.laiyuan) + "</laiyuan>"; else xml += "<laiyuan />";
                    //类型
                    if (item.type != "") xml += "<type>" + SecurityElement.Escape(item.type) + "</type>"; else xml += "<type />";
                    //来源网站
                    if (item.laiyuanURL != "") xml += "<laiyuanURL>" + SecurityElement.Escape(item.laiyuanURL) + "</laiyuanURL>"; else xml += "<laiyuanURL />";
                    //电话
                    if (item.Phone != "") xml += "<Phone>" + SecurityElement.Escape(item.Phone) + "</Phone>"; else xml += "<Phone />";
                    //内容
                    if (item.Content != "") xml += "<Content>" + SecurityElement.Escape(item.Content) + "</Content>"; else xml += "<Content />";
                    //采集时间
                    if (item.Caitime != "") xml += "<caitime>" + SecurityElement.Escape(item.Caitime) + "</caitime>"; else xml += "<caitime />";
                    //主推
                    if (item.Zhuji != "") xml += "<Zhuji>" + SecurityElement.Escape(item.Zhuji) + "</Zhuji>"; else xml += "<Zhuji />";
                    //实地看房
                    if (item.IsLook != "") xml += "<IsLook>" + SecurityElement.Escape(item.IsLook) + "</IsLook>"; else xml += "<IsLook />";
                    //房出方式
                    if (item.fangshi != "") xml += "<fangshi>" + SecurityElement.Escape(item.fangshi) + "</fangshi>"; else xml += "<fangshi />";
                    //最短租期
                    if (item.zuiduanzuqi != "") xml += "<zuiduanzuqi>" + SecurityElement.Escape(item.zuiduanzuqi) + "</zuiduanzuqi>"; else xml += "<zuiduanzuqi />";
                    //押金数
                    if (item.yajin != "") xml += "<yajin>" + SecurityElement.Escape(item.yajin) + "</yajin>"; else xml += "<yajin />";
                    //限制条件
                    if (item.xianzhi != "") xml += "<xianzhi>" + SecurityElement.Escape(item.xianzhi) + "</xianzhi>"; else xml += "<xianzhi />";
                    //现状
                    if (item.nowLive != "") xml += "<nowLive>" + SecurityElement.Escape(item.nowLive) + "</nowLive>"; else xml += "<nowLive />";
                    //看房时间
                    if (item.lookTime != "") xml += "<lookTime>" + SecurityElement.Escape(item.lookTime) + "</lookTime>"; else xml += "<lookTime />";
                    //栋
                    if (item.dong != "") xml += "<dong>" + SecurityElement.Escape(item.dong) + "</dong>"; else xml += "<dong>0</dong>";
                    // For the address parts an empty value is replaced by a default instead of an
                    // empty element: 0 for the numbers, and fixed unit words for dongL, danyuanL
                    // and fanghaoL.
                    if (item.dongL != "") xml += "<dongL>" + SecurityElement.Escape(item.dongL) + "</dongL>"; else xml += "<dongL>栋</dongL>";
                    //单元
                    if (item.danyuan != "") xml += "<danyuan>" + SecurityElement.Escape(item.danyuan) + "</danyuan>"; else xml += "<danyuan>0</danyuan>";
                    if (item.danyuanL != "") xml += "<danyuanL>" + SecurityElement.Escape(item.danyuanL) + "</danyuanL>"; else xml += "<danyuanL>单元</danyuanL>";
                    //房号
                    if (item.fanghao != "") xml += "<fanghao>" + SecurityElement.Escape(item.fanghao) + "</fanghao>"; else xml += "<fanghao>0</fanghao>";
                    if (item.fanghaoL != "") xml += "<fanghaoL>" + SecurityElement.Escape(item.fanghaoL) + "</fanghaoL>"; else xml += "<fanghaoL>室</fanghaoL>";
                    // xt and xhu follow the same rule, with 0 as the default.
                    if (item.xt != "") xml += "<xt>" + SecurityElement.Escape(item.xt) + "</xt>"; else xml += "<xt>0</xt>";
                    if (item.xhu != "") xml += "<xhu>" + SecurityElement.Escape(item.xhu) + "</xhu>"; else xml += "<xhu>0</xhu>";
                    //基本项
                    if (item.FangZhu != "") xml += "<FangZhu>" + SecurityElement.Escape(item.FangZhu) + "</FangZhu>"; else xml += "<FangZhu />";
                    if (item.sex != "") xml += "<sex>" + SecurityElement.Escape(item.sex) + "</sex>"; else xml += "<sex />";
                    //经纪人简称
                    xml += "<eJing></eJing>";
                    //职务
                    xml += "<nWei></nWei>";
                    //附属设施
                    if (item.fushu != "") xml += "<fushu>" + SecurityElement.Escape(item.fushu) + "</fushu>"; else xml += "<fushu/>";
                    //发证时间
                    if (item.FazhengDate != default(DateTime)) xml += "<fazhengDate>" + item.FazhengDate + "</fazhengDate>"; else xml += "<fazhengDate/>";
                    // The certificate date above uses DateTime's default ToString, so its format
                    // follows the current culture; default(DateTime) means unset and writes an
                    // empty element. The pic element then lists the floor plan first and the scene
                    // photos after it.
                    xml += "<pic>";
                    // Counter for the scene-photo labels: the first photo becomes 实景图1, the second
                    // 实景图2. No tuid is written in this builder.
                    int i = 1;
                    if (item.huxingtu != "")
                    {
                        xml += "<tu sm='户型图' kz='" + item.huxingtu.Substring(item.huxingtu.LastIndexOf(".") + 1).ToUpper() + "' lx='HX'>" + Img2Str(item.huxingtu) + "</tu>";
                    }
                    // PicList may be null or empty; either way the pic element just has no scene
                    // photos.
                    if (item.PicList != null && item.PicList.Count > 0)
                    {
                        foreach (var it in item.PicList)//实景图
                        {
                            string h = it.Path;
                            // Img2Str returns an empty string for a missing file, so the tu
                            // element is still written, with no content.
                            xml += "<tu sm='实景图" + i + "' kz='" + h.Substring(h.LastIndexOf(".") + 1).ToUpper() + "' lx='SJ'>" + Img2Str(h) + "</tu>";
                            i++;
                        }
                    }
                    xml += "</pic>";
                }
                // One closing tag for all entries written in the loop.
                xml += "</house>";
            }


            // For an mt other than FYCZPicAdd or FYCZAdd, only the XML declaration is returned.
            return xml;

        }
        //发布出售
        public static string GetXMLByCS(List<Message_FY_CS> list, string fyid, MessageType mt)
        {
            //创建xml信息
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
            //发布成功图片
            if (mt == MessageType.FYCSPicAdd)
            {
                // Sale version of the picture retry. It has the same structure as in GetXMLByCZ,
                // but kind is Sale, and it resends only the failed pictures of list[0] under the
                // fyhao attribute.
                xml += "<house fyhao='" + fyid + "' >";
                xml += "<kind>Sale</kind>";
                xml += "<UID>" + Program.uid + "</UID>";
                xml += "<LTCID>" + Program.ltcid + "</LTCID>";
                xml += "<pic>";
                // An empty list throws here; Receive turns that into a ServerErr message.
                Message_FY_CS m = list[0];
                foreach (MessagePic item in m.PicList) //户型
                {
                    if (item.State == MessagePic.CSPicState.Fail)
                    {
                        // Id 0 again selects the floor-plan file m.huxingtu.
                        if (item.Id == 0)
                        {
                            xml += "<tu sm='户型图' kz='" + m.huxingtu.Substring(m.huxingtu.LastIndexOf(".") + 1).ToUpper() + "' lx='HX' tuid='0'>" + Img2Str(m.huxingtu) + "</tu>";
                        }
                        else
                        {
                            xml += "<tu sm='实景图' kz='" + item.Path.Substring(item.Path.LastIndexOf(".") + 1).ToUpper() + "' lx='SJ' tuid='" + item.Id + "'>" + Img2Str(item.Path) + "</tu>";
                        }
                    }
                }
                xml += "</pic>";
                xml += "</house>";
            }

            ///发布成功
            if (mt == MessageType.FYCSAdd)
            {

                // All entries share one house element, as in the rent builder.
                xml += "<house>";
                foreach (Message_FY_CS item in list)
                {
                    // The sale fields differ from the rent fields in several ways. jiage is
                    // divided by 10000 and rounded to two places ("1250000" gives 125, "1234567"
                    // gives 123.46), and a non-numeric jiage throws FormatException, which fails
                    // the whole upload. danjia and chanquan are added, chanquan is written even
                    // when empty, and jianyu is normalized below.
                    xml += "<kind>Sale</kind>";
                    xml += "<UID>" + Program.uid + "</UID>";
                    xml += "<LTCID>" + Program.ltcid + "</LTCID>";
                    //区域
                    if (item.qu != "") xml += "<qu>" + SecurityElement.Escape(item.qu) + "</qu>"; else xml += "<qu />";
                    //商圈
                    if (item.shangquan != "") xml += "<shangquan>" + SecurityElement.Escape(item.shangquan) + "</shangquan>"; else xml += "<shangquan />";
                    //小区
                    if (item.xiaoqu != "") xml += "<xiaoqu>" + SecurityElement.Escape(item.xiaoqu) + "</xiaoqu>"; else xml += "<xiaoqu />";
                    //房型
                    if (item.fangzhi != "") xml += "<fangzhi>" + SecurityElement.Escape(item.fangzhi) + "</fangzhi>"; else xml += "<fangzhi />";
                    //shi
                    if (item.shi != null) xml += "<shi>" + SecurityElement.Escape(item.shi) + "</shi>"; else xml += "<shi />";
                    //ting
                    if (item.ting != null) xml += "<ting>" + SecurityElement.Escape(item.ting) + "</ting>"; else xml += "<ting />";
                    //wei
                    if (item.wei != null) xml += "<wei>" + SecurityElement.Escape(item.wei) + "</wei>"; else xml += "<wei />";
                    //yang
                    if (item.yangtai != null) xml += "<yangtai>" + SecurityElement.Escape(item.yangtai) + "</yangtai>"; else xml += "<yangtai />";
                    //louceng
                    if (item.louceng != null) xml += "<louceng>" + SecurityElement.Escape(item.louceng) + "</louceng>"; else xml += "<louceng />";
                    //zongceng
                    if (item.zongceng != null) xml += "<zongceng>" + SecurityElement.Escape(item.zongceng) + "</zongceng>"; else xml += "<zongceng />";

                    //建筑面积
                    if (item.mianji != null) xml += "<mianji>" + SecurityElement.Escape(item.mianji) + "</mianji>"; else xml += "<mianji />";

                    //套内面积
                    if (item.mianji != null) xml += "<mianjisy>" + SecurityElement.Escape(item.mianji) + "</mianjisy>"; else xml += "<mianjisy />";
                    //厅面积
                    if (item.tingmj != null) xml += "<tingmj>" + SecurityElement.Escape(item.tingmj) + "</tingmj>"; else xml += "<tingmj />";
                    //价格
                    if (item.jiage != null) xml += "<jiage>" + Math.Round(Convert.ToDouble(item.jiage) / 10000, 2) + "</jiage>"; else xml += "<jiage />";
                    //单价
                    if (item.danjia != null) xml += "<danjia>" + SecurityElement.Escape(item.danjia) + "</danjia>"; else xml += "<danjia />";
                    //付款方式
                    if (item.sheshi != "") xml += "<sheshi>" + SecurityElement.Escape(item.sheshi) + "</sheshi>"; else xml += "<sheshi />";
                    //产权
                    xml += "<chanquan>" + SecurityElement.Escape(item.chanquan) + "</chanquan>";
                    //朝向
                    if (item.chaoxiang != "") xml += "<chaoxiang>" + SecurityElement.Escape(item.chaoxiang) + "</chaoxiang>"; else xml += "<chaoxiang />";
                    //结构
                    if (item.jiegou != "") xml += "<jiegou>" + SecurityElement.Escape(item.jiegou) + "</jiegou>"; else xml += "<jiegou />";
                    if (item.zhongpianmen != "") xml += "<zhongpianmen>" + SecurityElement.Escape(item.zhongpianmen) + "</zhongpianmen>"; else xml += "<zhongpianmen />";
                    //装修
                    if (item.zhuangxiu != "") xml += "<zhuangxiu>" + SecurityElement.Escape(item.zhuangxiu) + "</zhuangxiu>"; else xml += "<zhuangxiu />";
                    //数字
                    try
                    {
                        // A build year such as "2008年" is cut to its first four characters and
                        // parsed, giving "2008". Text without 年 is kept unchanged.
                        if (item.jianyu.IndexOf("年") >= 0)
                        {
                            // This writes back into the caller's item, so the changed value is
                            // also in mess.CsList when Receive sends the list back to the peer.
                            item.jianyu = Convert.ToInt32(item.jianyu.Substring(0, 4)).ToString();
                        }
                    }
                    catch
                    {
                        // Parse failures clear the field, so an empty jianyu element is written.
                        // Examples are "08年", which is shorter than four characters, "98年建", whose
                        // first four characters are not a number, and a null jianyu.
                        item.jianyu = "";
                    }
                    xml += "<jianyu>" + SecurityElement.Escape(item.jianyu) + "</jianyu>";

                    //租期
                    if (item.tengfangri != "") xml += "<tengfangri>" + SecurityElement.Escape(item.tengfangri) + "</tengfangri>"; else xml += "<tengfangri />";
                    //发证
                    if (item.FazhengDate != default(DateTime)) xml += "<fazhengDate>" + item.FazhengDate + "</fazhengDate>"; else xml += "<fazhengDate/>";

                    //物业类型
                    if (item.wuyeleixing != "") xml += "<wuyeleixing>" + SecurityElement.Escape(item.wuyeleixing) + "</wuyeleixing>"; else xml += "<wuyeleixing />";
                    //物业费
                    if (item.wuyefei != null) xml += "<wuyefei>" + SecurityElement.Escape(item.wuyefei) + "</wuyefei>"; else xml += "<wuyefei />";
                    //交通
                    if (item.jiaotong != "") xml += "<jiaotong>" + SecurityElement.Escape(item.jiaotong) + "</jiaotong>"; else xml += "<jiaotong />";
                    //现状
                    if (item.nowLive != "") xml += "<nowLive>" + SecurityElement.Escape(item.nowLive) + "</nowLive>"; else xml += "<nowLive />";
                    //看房时间
                    if (item.lookTime != "") xml += "<lookTime>" + SecurityElement.Escape(item.lookTime) + "</lookTime>"; else xml += "<lookTime />";
                    //栋
                    if (item.dong != "") xml += "<dong>" + SecurityElement.Escape(item.dong) + "</dong>"; else xml += "<dong>0</dong>";
                    // Address parts use the same defaults as in the rent builder.
                    if (item.dongL != "") xml += "<dongL>" + SecurityElement.Escape(item.dongL) + "</dongL>"; else xml += "<dongL>栋</dongL>";
                    //单元
                    if (item.danyuan != "") xml += "<danyuan>" + SecurityElement.Escape(item.danyuan) + "</danyuan>"; else xml += "<danyuan>0</danyuan>";
                    if (item.danyuanL != "") xml += "<danyuanL>" + SecurityElement.Escape(item.danyuanL) + "</danyuanL>"; else xml += "<danyuanL>单元</danyuanL>";
                    //房号
                    if (item.fanghao != "") xml += "<fanghao>" + SecurityElement.Escape(item.fanghao) + "</fanghao>"; else xml += "<fanghao>0</fanghao>";
                    if (item.fanghaoL != "") xml += "<fanghaoL>" + SecurityElement.Escape(item.fanghaoL) + "</fanghaoL>"; else xml += "<fanghaoL>室</fanghaoL>";
                    if (item.xt != "") xml += "<xt>" + SecurityElement.Escape(item.xt) + "</xt>"; else xml += "<xt>0</xt>";
                    if (item.xhu != "") xml += "<xhu>" + SecurityElement.Escape(item.xhu) + "</xhu>"; else xml += "<xhu>0</xhu>";
                    //备注
                    if (item.beizhu != "") xml += "<beizhu>" + SecurityElement.Escape(item.beizhu) + "</beizhu>"; else xml += "<beizhu />";
                    //来源
                    if (item.laiyuan != "") xml += "<laiyuan>" + SecurityElement.Escape(item.laiyuan) + "</laiyuan>"; else xml += "<laiyuan />";
                    if (item.FangZhu != "") xml += "<FangZhu>" + SecurityElement.Escape(item.FangZhu) + "</FangZhu>"; else xml += "<FangZhu />";
                    if (item.sex != "") xml += "<sex>" + SecurityElement.Escape(item.sex) + "</sex>"; else xml += "<sex />";
                    //电话
                    if (item.Phone != "") xml += "<Phone>" + SecurityElement.Escape(item.Phone) + "</Phone>"; else xml += "<Phone />";

                    //经纪人简称
                    xml += "<eJing></eJing>";
                    //职务
                    xml += "<nWei></nWei>";
                    //附属设施
                    if (item.fushu != "") xml += "<fushu>" + SecurityElement.Escape(item.fushu) + "</fushu>"; else xml += "<fushu/>";

                    // Unlike the rent builder, each picture carries a tuid: 0 for the floor plan
                    // and the PicList entry's Id for scene photos. The sm label has no counter.
                    xml += "<pic>";
                    if (item.huxingtu != "")
                    {
                        xml += "<tu sm='户型图' kz='" + item.huxingtu.Substring(item.huxingtu.LastIndexOf(".") + 1).ToUpper() + "' lx='HX' tuid='0' >" + Img2Str(item.huxingtu) + "</tu>";
                    }
                    if (item.PicList != null && item.PicList.Count > 0)
                    {

                        foreach (var it in item.PicList)//实景图
                        {
                            string h = it.Path;
                            // Each file is read and Base64-encoded inline, so the request grows
                            // with every photo.
                            xml += "<tu sm='实景图' kz='" + h.Substring(h.LastIndexOf(".") + 1).ToUpper() + "' lx='SJ' tuid='" + it.Id + "' >" + Img2Str(h) + "</tu>";
                        }
                    }
                    xml += "</pic>";
                }
                xml += "</house>";
            }


            // Any other mt yields only the XML declaration.
            return xml;

        }
        /// <summary>
        /// Posts the XML as the raw UTF-8 request body and returns the response body read as UTF-8.
        /// Nothing is caught here: a WebException for a failed request or an error status reaches
        /// the caller, and Receive reports it as ServerErr.
        /// </summary>
        public string PostFyList(string postdata, string url)
        {

            byte[] btData = System.Text.Encoding.UTF8.GetBytes(postdata);

            // Browser-style headers with a form content type; the body sent is the XML text
            // itself, not URL-encoded pairs.
            HttpWebRequest request = HttpWebRequest.Create(url) as HttpWebRequest;
            request.Accept = "text/plain, */*; q=0.01";
            request.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
            request.UserAgent = @"Mozilla/5.0 (Windows NT 6.1; WOW64; Trident/7.0;rv:11.0) like Gecko";
            request.KeepAlive = true;
            request.Headers[HttpRequestHeader.CacheControl] = "no-cache";
            request.Method = "POST";
            Stream stream = request.GetRequestStream();

            stream.Write(btData, 0, btData.Length);

            // The request stream must be closed before GetResponse.
            stream.Close();

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.GetEncoding("UTF-8"));
            string content = sr.ReadToEnd();
            // Closing the response also releases the stream that sr reads.
            response.Close();
            return content;
        }
        /// <summary>
        /// Returns the image file as Base64 text, or an empty string when the file does not exist.
        /// The picture is re-encoded through System.Drawing in the format chosen from its
        /// extension, so the bytes sent can differ from the file's own bytes.
        /// </summary>
        public static string Img2Str(string ImgPath)
        {
            if (File.Exists(ImgPath))
            {
                // Image.FromFile throws OutOfMemoryException for a file it cannot read as an
                // image; nothing catches it here.
                System.Drawing.Image bmp = System.Drawing.Image.FromFile(ImgPath);
                MemoryStream ms = new MemoryStream();
                System.Drawing.Imaging.ImageFormat format = GetImgageType(Path.GetExtension(ImgPath));
                bmp.Save(ms, format);
                // Disposing right after saving releases the file lock that FromFile holds.
                bmp.Dispose();
                byte[] arr = ms.ToArray();
                string strbaser64 = Convert.ToBase64String(arr);
                ms.Close();
                return strbaser64;
            }
            else return "";
        }
        /// <summary>
        /// Maps a file extension to a save format, ignoring case: ".JPG" and ".jpeg" give Jpeg, and
        /// ".png" gives Png. Anything not listed, such as ".bmp" or ".webp", falls to Bmp.
        /// Path.GetExtension includes the dot, which the cases expect.
        /// </summary>
        private static System.Drawing.Imaging.ImageFormat GetImgageType(string FileExt)
        {
            switch (FileExt.ToLower())
            {
                case ".jpg":
                    return System.Drawing.Imaging.ImageFormat.Jpeg;
                case ".jpeg":
                    return System.Drawing.Imaging.ImageFormat.Jpeg;
                case ".gif":
                    return System.Drawing.Imaging.ImageFormat.Gif;
                case ".tiff":
                    return System.Drawing.Imaging.ImageFormat.Tiff;
                case ".icon":
                    return System.Drawing.Imaging.ImageFormat.Icon;
                case ".png":
                    return System.Drawing.Imaging.ImageFormat.Png;
                default:
                    return System.Drawing.Imaging.ImageFormat.Bmp;
            }
        }
        /// <summary>
        /// Starts the peer program from the path stored in the registry value ZDFTB and reports the
        /// outcome. It returns NoPath when the value is missing or empty, NoFile when the file is
        /// gone, and otherwise Sucess or Fail from StartProcess. It does not wait for the program
        /// to come up; CheckSoftStart does that.
        /// </summary>
        public StartType StartFTB()
        {
            //注册表启动FytoBd
            string fytobd = Convert.ToString(Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\PELVONOR", "ZDFTB", ""));
            // Convert.ToString turns a null GetValue result into an empty string, so a missing key
            // and a missing value both end as NoPath.
            if (fytobd != "")
            {
                if (File.Exists(fytobd))
                {
                    //试一试启动
                    string[] args = new string[0];

                    // The program is started with no arguments.
                    if (StartProcess(fytobd, args))
                    {
                        return StartType.Sucess;
                    }
                    else
                    {
                        return StartType.Fail;
                    }
                }
                else
                {
                    //无启动文件
                    return StartType.NoFile;
                }
            }
            else
            {
                //无启动路径
                return StartType.NoPath;
            }
        }
        /// <summary>
        /// Launches filename with args joined by single spaces, without quoting, and returns true
        /// once Start succeeds without waiting for the process. Any exception, such as a missing or
        /// non-executable file, returns false.
        /// </summary>
        public bool StartProcess(string filename, string[] args)
        {
            try
            {


                string paramstring = "";
                foreach (string param in args)
                {
                    paramstring += param + " ";
                }

                // Trim drops the trailing space after the last argument; no args gives an empty
                // string.
                paramstring = paramstring.Trim();


                Process myP = new Process();
                ProcessStartInfo myPInfo = new ProcessStartInfo(filename, paramstring);
                myP.StartInfo = myPInfo;
                // With UseShellExecute false the file is started directly, so filename must be an
                // executable rather than a document opened by association.
                myP.StartInfo.UseShellExecute = false;
                myP.Start();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Scans ports 10000 to 14999 in order and returns the first one not in PortIsUsed, or -1
        /// when all are taken. Each step rebuilds the whole used-port list, so that query runs once
        /// per port tried.
        /// </summary>
        public static int GetFirstAvailablePort()
        {
            int MAX_PORT = 15000;
            int BEGIN_PORT = 10000; //从此端口开始检测
            for (int i = BEGIN_PORT; i < MAX_PORT; i++)
            {
                if (PortIsAvailable(i)) return i;
            }
            return -1;
        }


        #region 判断端口是否可用
        /// <summary>
        /// Collects the local port numbers in use: TCP listeners, UDP listeners and the local side
        /// of active TCP connections. The ports are boxed ints in an ArrayList, and a port can
        /// appear more than once. Addresses are ignored, so a port in use on any interface counts
        /// as used.
        /// </summary>
        public static IList PortIsUsed()
        {
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();

            IPEndPoint[] ipsTCP = ipGlobalProperties.GetActiveTcpListeners();

            IPEndPoint[] ipsUDP = ipGlobalProperties.GetActiveUdpListeners();

            System.Net.NetworkInformation.TcpConnectionInformation[] tcpConnInfoArray = ipGlobalProperties.GetActiveTcpConnections();

            IList allPorts = new ArrayList();


            foreach (IPEndPoint ep in ipsTCP) allPorts.Add(ep.Port);

            foreach (IPEndPoint ep in ipsUDP) allPorts.Add(ep.Port);

            foreach (System.Net.NetworkInformation.TcpConnectionInformation conn in tcpConnInfoArray) allPorts.Add(conn.LocalEndPoint.Port);



            return allPorts;

        }



        /// <summary>
        /// Linear search of the used-port list; returns true when no entry equals port.
        /// </summary>
        public static bool PortIsAvailable(int port)
        {
            bool isAvailable = true;

            IList usedPorts = PortIsUsed();

            // The foreach over int unboxes each entry, which works because PortIsUsed stores only
            // ints.
            foreach (int aPort in usedPorts)
            {
                if (aPort == port)
                {

                    isAvailable = false;

                    break;

                }
            }

            return isAvailable;
        }
        #endregion
    }
}
