/*
 * The JSON key book_list fills books; the ignored book_list property returns that same list typed
 * as ICoursewareBook.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalviTra
{
    /// <summary>
    /// 服务器返回的书本列表
    /// </summary>
    public class WebSmartPresentationListModel
    {
        [JsonProperty("book_list")]
        public List<SmartBookDbModel> books { get; set; }

        [JsonIgnore]
        public IEnumerable<ICoursewareBook> book_list
        {
            get { return books; }
        }
    }
}
