/*
 * Detects a double click from a timestamp that the caller keeps and passes by reference.
 */
namespace DalviTra
{
    public static class ClickHelper
    {
        /// <summary>
        /// 距上次点击不到500毫秒即为双击；否则记下这次点击的时间
        /// </summary>
        public static bool IsDoubleClick(ref long lastClickTime)
        {
            long now = TimeHelper.GetTimeStamp(false);
            bool isDouble = now - lastClickTime < 500;
            // After a double click the stored time resets to 0, so a third quick click starts a
            // new pair: clicks at 1000 and 1300 give a double, and a click at 1500 compares
            // against 0 and counts as single.
            lastClickTime = isDouble ? 0 : now;
            return isDouble;
        }
    }
}
