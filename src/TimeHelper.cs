using System;

namespace DalviTra
{
    public static class TimeHelper
    {
        /// <summary>
        /// Unix 时间，seconds 为 false 时以毫秒计
        /// </summary>
        public static long GetTimeStamp(bool seconds = true)
        {
            return seconds ? DateTimeOffset.Now.ToUnixTimeSeconds() : DateTimeOffset.Now.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// 精确到毫秒的时间文本，withSeparator 为 false 时只有数字
        /// </summary>
        public static string GetTimeFormatString(bool withSeparator = true)
        {
            return DateTime.Now.ToString(withSeparator ? "yyyy-MM-dd HH:mm:ss.fff" : "yyyyMMddHHmmssfff");
        }
    }
}
