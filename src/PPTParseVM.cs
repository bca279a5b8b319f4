/*
 * Singleton that runs the slide renderer on a thread-pool task and hands the result back through
 * DispatcherHelper.BeginInvoke.
 */
using System;
using System.Threading.Tasks;

namespace DalviTra
{
    /// <summary>
    /// 把 PPT 解析成课件。解析交给幻灯片渲染器，仓库中是它的替身 stubs/SlideRenderer
    /// </summary>
    public class PPTParseVM
    {
        protected static PPTParseVM instance;

        public static PPTParseVM Instance
        {
            get { return instance ?? (instance = new PPTParseVM()); }
        }

        /// <summary>
        /// 把 PPT 放进课件目录，回调是否成功（PPT 不在或读不了时为 false）
        /// </summary>
        public void ParsePPT(string pptPath, string unzipPath, Action<bool> finish)
        {
            Task.Run(() =>
            {
                // The render runs synchronously on the pool thread, so a slow render does not
                // block the caller of ParsePPT.
                bool result = SlideRenderer.SlideRenderer.Render(pptPath, unzipPath);
                DispatcherHelper.BeginInvoke(() => finish?.Invoke(result));
            });
        }
    }
}
