/*
 * Carries the state of one HTTP exchange: the request, its response and response stream, a
 * 1024-byte read buffer and an initially empty StringBuilder.
 */
using System.Text;
using System.IO;
using System.Net;

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.Model
{
    //请求连接类，用来管理网络请求
    class RequestState
    {
        private const int BUFFER_SIZE = 1024;
        public StringBuilder requestData;
        public byte[] BufferRead;
        //用于依次使用的HttpWebRequest类
        public HttpWebRequest request;
        //网络请求返回 的HttpWebResponse类
        public HttpWebResponse response;
        //HttpWebResponse类中的文本
        public Stream streamResponse;
        

        public RequestState()
        {

            BufferRead = new byte[BUFFER_SIZE];
            requestData = new StringBuilder("");
            request = null;

            streamResponse = null;
        }

    }
}
