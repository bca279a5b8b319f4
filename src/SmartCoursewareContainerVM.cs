/*
 * Singleton container view model that, when constructed, sets itself as the parent menu of the
 * book list and book detail view models.
 */
namespace DalviTra
{
    public class SmartCoursewareContainerVM : HomeMenuBaseVM
    {
        protected static SmartCoursewareContainerVM _instance;//实现单例
        public static SmartCoursewareContainerVM Instance => _instance ?? (_instance = new SmartCoursewareContainerVM());

        public SmartCoursewareContainerVM()
        {
            // Because the constructor assigns _instance, calling new directly also replaces the
            // singleton.
            _instance = this;
            SmartBookListVM.Instance.ParentMenu = this;//父界面，方便返回
            SmartBookDetailVM.Instance.ParentMenu = this;
        }
    }
}
