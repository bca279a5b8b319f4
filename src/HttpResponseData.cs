/*
 * Wraps the data field of a server reply. GetData converts it to T and gives default(T) when the
 * field is absent or is JSON null.
 */
using Newtonsoft.Json.Linq;

namespace DalviTra
{
    /// <summary>
    /// 服务器回复中的数据
    /// </summary>
    public class HttpResponseData
    {
        private readonly JToken data;

        public HttpResponseData(JToken data)
        {
            this.data = data;
        }

        public T GetData<T>()
        {
            return data == null || data.Type == JTokenType.Null ? default(T) : data.ToObject<T>();
        }
    }
}
