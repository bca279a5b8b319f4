/*
 * Sends a courseware server request on a thread-pool task and reports the outcome through
 * callbacks. The HttpParam body is serialized to JSON and posted to its url, resolved against the
 * configured server address. The reply's code chooses between ok and fail, and msg is passed to
 * either one. Network, parse and other exceptions all end in fail, carrying the exception message.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalviTra
{
    /// <summary>
    /// 课件服务器的请求：POST JSON，回复为 {code, msg, data}，code 为0时成功
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// One client is shared by every request instead of being created per call.
        /// </summary>
        internal static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// 成功时回调 ok(msg, data)，失败（连不上或服务器报错）时回调 fail(msg)；
        /// showErrorTip 时失败提示 msg；mainThread 时回调在界面线程
        /// </summary>
        public static void Post(HttpParam param, Action<string, HttpResponseData> ok, Action<string> fail, bool showErrorTip = false, bool mainThread = true)
        {
            Task.Run(async () =>
            {
                string msg;
                JToken data = null;
                bool success = false;
                try
                {
                    var content = new StringContent(JsonConvert.SerializeObject(param.data), Encoding.UTF8, "application/json");
                    using (var response = await Client.PostAsync(new Uri(new Uri(AppSettings.ServerUrl), param.url), content))
                    {
                        var reply = JObject.Parse(await response.Content.ReadAsStringAsync());
                        msg = (string)reply["msg"];
                        data = reply["data"];
                        // A missing code reads as null and counts as failure. The HTTP status
                        // itself is not checked, so a reply body that is not JSON ends in the
                        // catch.
                        success = (int?)reply["code"] == 0;
                    }
                }
                catch (Exception e)
                {
                    msg = e.Message;
                }

                if (showErrorTip && !success)
                    DispatcherHelper.BeginInvoke(() => TipManager.Tips(msg));

                Action callback = success ? (Action)(() => ok?.Invoke(msg, new HttpResponseData(data))) : () => fail?.Invoke(msg);
                if (mainThread)
                    DispatcherHelper.BeginInvoke(callback);
                else
                    callback();
            });
        }
    }
}
