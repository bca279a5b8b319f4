/*
 * A courseware record read from and written to JSON. Its stored fields are plain auto-properties
 * that raise no change notices, so RefreshShow raises them by name after an update, while
 * IsSelect, CoursewareType and NameText are view state kept out of JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalviTra
{
    /// <summary>
    /// 智能课件：unzip_path 为本地课件目录；is_synchro 为1时本地内容已上传；
    /// resource_md5 为本地目录所对应的资源列表的md5
    /// </summary>
    public class SmartPresentationDbModel : BaseModel, ICoursewareFile
    {
        private bool _isSelect;

        public string sid { get; set; }

        public string name { get; set; }

        public int group_id { get; set; }

        public string book_id { get; set; }

        public string menu_id { get; set; }

        public int update_time { get; set; }

        public string unzip_path { get; set; }

        public int size { get; set; }

        public string app_version { get; set; }

        public int is_synchro { get; set; }

        public List<PresentationResource> resource { get; set; }

        public string resource_md5 { get; set; }

        [JsonIgnore]
        public int CoursewareType { get; set; }

        [JsonIgnore]
        public bool IsSelect
        {
            get { return _isSelect; }
            set { Set(ref _isSelect, value); }
        }

        /// <summary>
        /// 显示的名称
        /// </summary>
        [JsonIgnore]
        public string NameText
        {
            get { return name; }
            set
            {
                // Writes the name field itself, so a rename through NameText changes the stored
                // name, but only NameText is announced.
                name = value;
                RaisePropertyChanged("NameText");
            }
        }

        public void RefreshShow()
        {
            RaisePropertyChanged("NameText");
            // These strings must match the property names the view binds to.
            RaisePropertyChanged("size");
            RaisePropertyChanged("is_synchro");
            RaisePropertyChanged("update_time");
        }
    }
}
