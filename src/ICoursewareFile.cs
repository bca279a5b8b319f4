/*
 * Courseware members shared by list display and server requests. MoveCourseware reads sid through
 * this interface, and the local database returns SmartPresentationDbModel instances as this type.
 */
using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// 课件
    /// </summary>
    public interface ICoursewareFile
    {
        /// <summary>
        /// IsSelect is the only member this interface lets callers write.
        /// </summary>
        bool IsSelect { get; set; }

        string sid { get; }

        string name { get; }

        string NameText { get; }

        string menu_id { get; }

        string unzip_path { get; }

        int CoursewareType { get; }

        int group_id { get; }

        int size { get; }

        string app_version { get; }

        int is_synchro { get; }

        List<PresentationResource> resource { get; }

        int update_time { get; }

        void RefreshShow();
    }
}
