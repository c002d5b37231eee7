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
        [DataMember] public string ad { get; set; }
        /// <summary>广告类型 img/txt/video</summary>
        [DataMember] public string t { get; set; }
        /// <summary>图片地址（视频广告的海报）</summary>
        [DataMember] public string pi { get; set; }
        /// <summary>视频地址</summary>
        [DataMember] public string vi { get; set; }
        /// <summary>标题</summary>
        [DataMember] public string ti { get; set; }
        /// <summary>描述</summary>
        [DataMember] public string x { get; set; }
        /// <summary>图标地址</summary>
        [DataMember] public string co { get; set; }
        /// <summary>背景地址</summary>
        [DataMember] public string bg { get; set; }
        /// <summary>点击动作 browser/download/call</summary>
        [DataMember] public string mt { get; set; }
        /// <summary>点击上报地址</summary>
        [DataMember] public string ac { get; set; }
        /// <summary>落地地址</summary>
        [DataMember] public string u { get; set; }
    }
}
