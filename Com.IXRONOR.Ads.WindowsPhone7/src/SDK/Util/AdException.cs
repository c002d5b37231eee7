using System;

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.Util
{
    /// <summary>
    /// 广告自定义异常类
    /// </summary>
    class AdException : Exception
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AdException()
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message"></param>
        public AdException(String message)
            : base(message)
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message"></param>
        /// <param name="inner"></param>
        public AdException(String message, Exception inner)
            : base(message, inner)
        {

        }
    }
}
