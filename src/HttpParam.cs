/*
 * Builds the request objects for the courseware server. Each factory pairs a relative path with a
 * body object that HttpHelper.Post serializes with Newtonsoft.Json. Anonymous-object property
 * names become the JSON field names, and members written as file.sid or book.menus keep their own
 * names. Book requests list, fetch the catalog, add, edit, recycle and save menus. Courseware
 * requests list, add, rename, move, recycle and replace the resource list.
 */
using System.Collections.Generic;
using System.Linq;

namespace DalviTra
{
    /// <summary>
    /// 发往课件服务器的请求：相对服务器地址的路径和 JSON 内容
    /// </summary>
    public class HttpParam
    {
        /// <summary>
        /// Resolved against AppSettings.ServerUrl in HttpHelper.Post; a leading slash would make it
        /// replace the server address's path instead of extending it.
        /// </summary>
        public string url;
        public object data;

        public HttpParam(string url, object data)
        {
            this.url = url;
            this.data = data;
        }

        #region 书本

        /// <summary>
        /// 分组下的书本，连同目录
        /// </summary>
        public static HttpParam GetSmartCoursewareFolderList(int groupId)
        {
            return new HttpParam("book/list", new { group_id = groupId });
        }

        /// <summary>
        /// 书本的目录
        /// </summary>
        public static HttpParam GetBookCatalogInfo(SmartBookDbModel book)
        {
            // A null book still builds a request, with book_id serialized as JSON null.
            return new HttpParam("book/catalog", new { book_id = book?.id });
        }

        public static HttpParam AddBook(SmartBookDbModel book)
        {
            // The whole book model is the body, so every property it serializes, menus included,
            // is sent.
            return new HttpParam("book/add", book);
        }

        public static HttpParam EditBook(SmartBookDbModel book)
        {
            return new HttpParam("book/edit", book);
        }

        public static HttpParam RecycleBook(string bookId)
        {
            return new HttpParam("book/recycle", new { id = bookId });
        }

        public static HttpParam SaveBookMenus(SmartBookDbModel book)
        {
            // Unlike GetBookCatalogInfo, book must not be null here. book.menus and
            // book.delete_menus go out under their own names.
            return new HttpParam("book/menus", new { book_id = book.id, book.menus, book.delete_menus });
        }

        #endregion

        #region 课件

        /// <summary>
        /// 书本的课件
        /// </summary>
        public static HttpParam GetBookCoursewareList(string bookId)
        {
            return new HttpParam("courseware/list", new { book_id = bookId });
        }

        public static HttpParam AddCourseware(SmartPresentationDbModel file)
        {
            return new HttpParam("courseware/add", new
            {
                file.sid,
                file.name,
                file.group_id,
                file.book_id,
                file.menu_id,
                file.update_time,
                file.size,
                file.app_version,
                file.resource,
                file.resource_md5
            });
        }

        public static HttpParam RenameCourseware(SmartPresentationDbModel file)
        {
            return new HttpParam("courseware/rename", new { file.sid, file.name });
        }

        public static HttpParam MoveCourseware(IEnumerable<ICoursewareFile> files, string bookId, string menuId)
        {
            // Select is lazy, so the sids are read only when Post serializes the body on its
            // background task. The files collection should stay unchanged until then.
            return new HttpParam("courseware/move", new { sids = files.Select(f => f.sid), book_id = bookId, menu_id = menuId });
        }

        public static HttpParam RecycleCourseware(string sid)
        {
            return new HttpParam("courseware/recycle", new { sid });
        }

        /// <summary>
        /// 课件内容已上传到文件存储，提交新的资源列表
        /// </summary>
        public static HttpParam ChangeCourseware(SmartPresentationDbModel file, List<PresentationResource> resource, string resourceMd5)
        {
            // Only sid, size and update_time come from the file. The resource list and md5 come
            // from the arguments, so the file's own resource fields are not sent.
            return new HttpParam("courseware/change", new { file.sid, resource, resource_md5 = resourceMd5, file.size, file.update_time });
        }

        #endregion
    }
}
