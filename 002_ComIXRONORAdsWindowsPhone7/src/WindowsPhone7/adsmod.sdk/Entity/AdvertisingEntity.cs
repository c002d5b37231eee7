using System.Runtime.Serialization;

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.Entity
{
    /// <summary>
    /// 广告实体类，服务器返回的广告JSON
    /// </summary>
    [DataContract]
    internal class AdvertisingEntity
    {
        /// <summary>广告ID，"0"为无广告</summary>
        [DataMember] public string ad;
        /// <summary>广告类型 img/txt/video</summary>
        [DataMember] public string t;
        /// <summary>图片地址（视频广告的海报）</summary>
        [DataMember] public string pi;
        /// <summary>视频地址</summary>
        [DataMember] public string vi;
        /// <summary>标题</summary>
        [DataMember] public string ti;
        /// <summary>描述</summary>
        [DataMember] public string x;
        /// <summary>图标地址</summary>
        [DataMember] public string co;
        /// <summary>背景地址</summary>
        [DataMember] public string bg;
        /// <summary>点击动作 browser/download/call</summary>
        [DataMember] public string mt;
        /// <summary>点击上报地址</summary>
        [DataMember] public string ac;
        /// <summary>落地地址</summary>
        [DataMember] public string u;
    }
}
