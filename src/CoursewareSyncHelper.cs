/*
 * A thin front for CoursewareSyncManager that picks the sync direction from the record's
 * is_synchro flag and can force a fresh download.
 */
using System;
using System.IO;

namespace DalviTra
{
    /// <summary>
    /// 按课件的本地状态同步
    /// </summary>
    public class CoursewareSyncHelper
    {
        private readonly CoursewareSyncManager syncManager;

        public CoursewareSyncHelper(SmartCoursewareBaseVM vm)
        {
            syncManager = new CoursewareSyncManager(vm);
        }

        public void UpdateCourseware(SmartPresentationDbModel file, Action<bool> finish)
        {
            syncManager.UpdateCourseware(file, finish);
        }

        /// <summary>
        /// 本地有未上传的改动时上传，否则下载服务器上的版本
        /// </summary>
        public void Sync(SmartPresentationDbModel file, Action<bool> finish)
        {
            // is_synchro 0 marks local changes not yet uploaded, so those are uploaded; any other
            // value downloads, e.g. 1 goes to UpdateCourseware.
            if (file.is_synchro == 0)
                syncManager.SyncChange(file, finish);
            else
                syncManager.UpdateCourseware(file, finish);
        }

        /// <summary>
        /// 删除本地目录，重新下载
        /// </summary>
        public void ResetFile(SmartPresentationDbModel file)
        {
            // The whole unzipped folder is deleted recursively, including any local edits.
            if (Directory.Exists(file.unzip_path))
                Directory.Delete(file.unzip_path, true);
            // Clearing the stored md5 makes UpdateCourseware's comparison fail, so it downloads
            // again; if the record has no resource list it only recreates the empty folder.
            file.resource_md5 = null;
            // The success flag is ignored, and the display is refreshed in either case.
            syncManager.UpdateCourseware(file, success => file.RefreshShow());
        }
    }
}
