/*
 * Creates new courseware records that are not yet uploaded (is_synchro 0), each with a fresh sid;
 * the book variant reuses CreateDefaultFile and adds the book and menu ids.
 */
using System;
using System.IO;

namespace DalviTra
{
    /// <summary>
    /// 智能课件界面基类：新建课件数据
    /// </summary>
    public class SmartCoursewareBaseVM : HomeMenuBaseVM
    {
        /// <summary>
        /// 新建一个未同步的课件，课件目录在数据目录下
        /// </summary>
        public ICoursewareFile CreateDefaultFile(int groupId, bool ifCreateFolder, string name)
        {
            // Format N gives 32 hex digits without hyphens; the same text serves as the sid and is
            // passed to AppSettings.CoursewareFolder for the folder.
            string sid = Guid.NewGuid().ToString("N");
            var file = new SmartPresentationDbModel
            {
                sid = sid,
                name = name,
                group_id = groupId,
                unzip_path = AppSettings.CoursewareFolder(sid),
                update_time = Convert.ToInt32(TimeHelper.GetTimeStamp()),
                is_synchro = 0
            };
            if (ifCreateFolder)
                Directory.CreateDirectory(file.unzip_path);
            return file;
        }

        /// <summary>
        /// 新建属于某本书某个目录的课件
        /// </summary>
        public SmartPresentationDbModel CreateDefaultFileWithBook(string bookId, string menuId, string name, bool ifCreateFolder)
        {
            // The cast holds because CreateDefaultFile always returns SmartPresentationDbModel;
            // group_id is -1 here.
            var file = (SmartPresentationDbModel)CreateDefaultFile(-1, ifCreateFolder, name);
            file.book_id = bookId;
            file.menu_id = menuId;
            return file;
        }
    }
}
