/*
 * Turns a JSON string into a T by encoding it as UTF-8 into a memory stream and reading it with
 * DataContractJsonSerializer; malformed JSON makes ReadObject throw, and nothing here catches it.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.Util
{
    /// <summary>JSON解析</summary>
    internal static class JSONHelper
    {
        public static T Deserialize<T>(string json)
        {
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                return (T)serializer.ReadObject(ms);
            }
        }
    }
}
