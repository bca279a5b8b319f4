/*
 * Book card control with a static recycle pool. List pages hand cards back through SaveOne when
 * they scroll out of view, and take one through GetOne. GetOne reuses a pooled card if the garbage
 * collector has not yet reclaimed it. The pool holds only weak references, so it never keeps cards
 * alive by itself.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// 备课书籍卡片UI，占用虚拟化滚动主体资源
    /// </summary>
    public partial class SmartBookItemView : UserControl
    {
        /// <summary>
        /// This list is static and shared by every list page. It has no locking, so it is used from
        /// the UI thread.
        /// </summary>
        public static List<System.WeakReference> weakReferences = new List<System.WeakReference>();

        /// <summary>
        /// 只有show的才拿控件，回收的控件用完了才new
        /// </summary>
        /// <returns></returns>
        public static SmartBookItemView GetOne()
        {
            // Scans from the end so that RemoveAt leaves lower indices valid. Every entry checked
            // is removed, whether its card is live or dead.
            for (int i = weakReferences.Count - 1; i >= 0; i--)
            {
                SmartBookItemView view = weakReferences[i].Target as SmartBookItemView;
                if (view != null)
                {
                    weakReferences.RemoveAt(i);
                    return view;
                }
                weakReferences.RemoveAt(i);
            }
            // A new card is created only when the pool holds no live card.
            return new SmartBookItemView();
        }

        /// <summary>
        /// 回收控件
        /// </summary>
        /// <param name="view"></param>
        public static void SaveOne(SmartBookItemView view)
        {
            if (view != null)
                weakReferences.Add(new System.WeakReference(view));
        }

        public SmartBookItemView()
        {
            InitializeComponent();
        }
    }
}
