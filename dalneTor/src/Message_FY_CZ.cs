/*
 * Rental listing with the same layout rules as Message_FY_CS: fields set to "" are meant for
 * comparison with the empty string, and fields without an initialiser default to null. Unlike the
 * sale listing, it has no danjia or chanquan. It adds rental and source fields, all starting as
 * "". FazhengDate and PicList start unset.
 */
using System;
using System.Collections.Generic;

namespace dalneTor
{
    /// <summary>
    /// 出租房源
    /// 与空字符串比较的字段默认为空字符串，与 null 比较的字段可以不填
    /// </summary>
    public class Message_FY_CZ
    {
        /// <summary>
        /// Starts as "" like every field below it that has an initialiser.
        /// </summary>
        public string qu = "";
        public string shangquan = "";
        public string xiaoqu = "";
        public string fangzhi = "";
        /// <summary>
        /// This field and the other measurement fields through jiage hold numbers as text and stay
        /// null when not given.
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
        public string sheshi = "";
        public string chaoxiang = "";
        public string jiegou = "";
        public string zhongpianmen = "";
        public string zhuangxiu = "";
        public string jianyu = "";
        public string tengfangri = "";
        public string huxingtu = "";
        public string wuyeleixing = "";
        /// <summary>
        /// Null by default, like the field of the same name in Message_FY_CS.
        /// </summary>
        public string wuyefei;
        public string jiaotong = "";
        public string huanjing = "";
        public string beizhu = "";
        public string title = "";
        public string fukuantiaojian = "";
        public string jibie = "";
        public string laiyuan = "";
        public string type = "";
        public string laiyuanURL = "";
        public string Phone = "";
        public string Content = "";
        public string Caitime = "";
        public string Zhuji = "";
        public string IsLook = "";
        public string fangshi = "";
        public string zuiduanzuqi = "";
        public string yajin = "";
        public string xianzhi = "";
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
        public string FangZhu = "";
        public string sex = "";
        public string fushu = "";
        /// <summary>
        /// When not set it holds DateTime.MinValue, since DateTime cannot be null.
        /// </summary>
        public DateTime FazhengDate;
        /// <summary>
        /// Null until assigned; code that reads it must allow for null.
        /// </summary>
        public List<MessagePic> PicList;
        /// <summary>
        /// 服务器上的房源号，补传图片时使用
        /// </summary>
        public string FyhaoServer;
    }
}
