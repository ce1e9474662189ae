/*
 * Sale listing: a plain bag of public fields with no behaviour. Text fields start as "" so they
 * can be compared with the empty string, while the measurement and price fields start as null and
 * may be left unset. FazhengDate and PicList get no initial value.
 */
using System;
using System.Collections.Generic;

namespace dalneTor
{
    /// <summary>
    /// 出售房源
    /// 与空字符串比较的字段默认为空字符串，与 null 比较的字段可以不填
    /// </summary>
    public class Message_FY_CS
    {
        /// <summary>
        /// Initialised to "", so it is never null unless a caller sets it to null.
        /// </summary>
        public string qu = "";
        public string shangquan = "";
        public string xiaoqu = "";
        public string fangzhi = "";
        /// <summary>
        /// This field and the other measurement and price fields through danjia hold numbers as
        /// text and default to null.
        /// </summary>
        public string shi;
        public string ting;
        public string wei;
        public string yangtai;
        public string louceng;
        public string zongceng;
        public string mianji;
        public string tingmj;
        public string jiage;
        public string danjia;
        public string sheshi = "";
        public string chanquan;
        public string chaoxiang = "";
        public string jiegou = "";
        public string zhongpianmen = "";
        public string zhuangxiu = "";
        public string jianyu = "";
        public string tengfangri = "";
        public string wuyeleixing = "";
        public string wuyefei;
        public string jiaotong = "";
        public string nowLive = "";
        public string lookTime = "";
        public string dong = "";
        public string dongL = "";
        public string danyuan = "";
        public string danyuanL = "";
        public string fanghao = "";
        public string fanghaoL = "";
        public string xt = "";
        public string xhu = "";
        public string beizhu = "";
        public string laiyuan = "";
        public string FangZhu = "";
        public string sex = "";
        public string Phone = "";
        public string fushu = "";
        public string huxingtu = "";
        /// <summary>
        /// A value type: when not set it is DateTime.MinValue, not null.
        /// </summary>
        public DateTime FazhengDate;
        /// <summary>
        /// No list is allocated; it stays null until a caller assigns one.
        /// </summary>
        public List<MessagePic> PicList;
        /// <summary>
        /// 服务器上的房源号，补传图片时使用
        /// </summary>
        public string FyhaoServer;
    }
}
