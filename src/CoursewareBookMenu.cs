/*
 * A bindable tree node for a book catalog: name, CurrentNode, UpdateType, menus and the view-state
 * flags raise change notifications through Set, while id, LocalId, sort and parent_id are plain
 * properties. menus holds the child nodes, and files holds courseware that Json.NET neither writes
 * nor reads.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace DalviTra
{
    /// <summary>
    /// 书本目录的一项，可有子目录；files 为该目录下的课件，只在本地显示，不保存也不上传
    /// </summary>
    public class CoursewareBookMenu : BaseModel
    {
        private string _name;
        private int _currentNode;
        private int _updateType;
        /// <summary>
        /// Initialized so that a newly created node always has a child list to add to.
        /// </summary>
        private ObservableCollection<CoursewareBookMenu> _menus = new ObservableCollection<CoursewareBookMenu>();
        private bool _isExpanded;
        private bool _isSelected;
        private bool _isCheckedAddItem;
        private bool _isEnableNameEdit;

        public string id { get; set; }

        public string LocalId { get; set; }

        public string name
        {
            get { return _name; }
            set { Set(ref _name, value); }
        }

        /// <summary>
        /// 目录层级，根目录为0
        /// </summary>
        public int CurrentNode
        {
            get { return _currentNode; }
            set { Set(ref _currentNode, value); }
        }

        /// <summary>
        /// 1 新增 2 修改 3 删除
        /// </summary>
        public int UpdateType
        {
            get { return _updateType; }
            set { Set(ref _updateType, value); }
        }

        /// <summary>
        /// sort and parent_id raise no notifications, so UI bound to them does not refresh when
        /// they change.
        /// </summary>
        public int sort { get; set; }

        public int parent_id { get; set; }

        /// <summary>
        /// Replacing the collection raises PropertyChanged; adding to or removing from it raises
        /// only the collection's own change events.
        /// </summary>
        public ObservableCollection<CoursewareBookMenu> menus
        {
            get { return _menus; }
            set { Set(ref _menus, value); }
        }

        /// <summary>
        /// Because files has no setter and is ignored by Json.NET, a deserialized node always
        /// starts with an empty files list.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<ICoursewareFile> files { get; } = new ObservableCollection<ICoursewareFile>();

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { Set(ref _isExpanded, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }

        public bool IsCheckedAddItem
        {
            get { return _isCheckedAddItem; }
            set { Set(ref _isCheckedAddItem, value); }
        }

        public bool IsEnableNameEdit
        {
            get { return _isEnableNameEdit; }
            set { Set(ref _isEnableNameEdit, value); }
        }
    }
}
