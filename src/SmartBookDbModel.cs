/*
 * A book with a tree of menus, each CoursewareBookMenu holding child menus and a files list.
 * SetFiles, ClearFiles and DeleteFile walk that tree depth first through FindMenu and ForEachMenu
 * to attach, clear or drop local courseware. The plain auto-properties raise no change notices, so
 * RefreshShow raises them by name after an edit.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace DalviTra
{
    /// <summary>
    /// 课程书本，含目录；目录下挂着本地的课件
    /// </summary>
    public class SmartBookDbModel : BaseModel, ICoursewareBook
    {
        /// <summary>
        /// Starts empty rather than null, so the tree walks work before menus are assigned.
        /// </summary>
        private ObservableCollection<CoursewareBookMenu> _menus = new ObservableCollection<CoursewareBookMenu>();

        public string id { get; set; }

        public int group_id { get; set; }

        public string book_name { get; set; }

        public int update_time { get; set; }

        public int user_id { get; set; }

        public string author { get; set; }

        public string preface { get; set; }

        public int subject { get; set; }

        public int grade { get; set; }

        public string cover_url { get; set; }

        public ObservableCollection<CoursewareBookMenu> menus
        {
            get { return _menus; }
            set { Set(ref _menus, value); }
        }

        /// <summary>
        /// 编辑目录时删除的目录，随目录一起提交
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<CoursewareBookMenu> delete_menus { get; set; }

        [JsonIgnore]
        public string NameText
        {
            get { return book_name; }
        }

        /// <summary>
        /// 书本信息修改后刷新显示
        /// </summary>
        public void RefreshShow()
        {
            RaisePropertyChanged("NameText");
            RaisePropertyChanged("book_name");
            RaisePropertyChanged("preface");
            RaisePropertyChanged("grade");
            RaisePropertyChanged("subject");
            RaisePropertyChanged("cover_url");
        }

        /// <summary>
        /// 把课件挂到 menu_id 对应的目录下
        /// </summary>
        public void SetFiles(List<ICoursewareFile> files)
        {
            foreach (var file in files)
            {
                // A file whose menu_id matches no menu is skipped; if several menus share the id,
                // the first in depth-first order gets the file.
                FindMenu(menus, file.menu_id)?.files.Add(file);
            }
        }

        /// <summary>
        /// 清空所有目录下的课件
        /// </summary>
        public void ClearFiles()
        {
            ForEachMenu(menus, menu => menu.files.Clear());
        }

        public void DeleteFile(ICoursewareFile file)
        {
            // Remove runs on every menu, so the file leaves each menu that lists it.
            ForEachMenu(menus, menu => menu.files.Remove(file));
        }

        private static CoursewareBookMenu FindMenu(IEnumerable<CoursewareBookMenu> list, string menuId)
        {
            foreach (var menu in list)
            {
                if (menu.id == menuId)
                    return menu;
                // Preorder search: a menu is tested before its children, and a whole subtree
                // before the next sibling; for menus A (with child A1) and B, the order is A, A1,
                // B.
                var child = FindMenu(menu.menus, menuId);
                if (child != null)
                    return child;
            }
            return null;
        }

        private static void ForEachMenu(IEnumerable<CoursewareBookMenu> list, System.Action<CoursewareBookMenu> action)
        {
            foreach (var menu in list)
            {
                action(menu);
                ForEachMenu(menu.menus, action);
            }
        }
    }
}
