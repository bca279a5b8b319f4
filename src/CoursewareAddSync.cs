/*
 * Posts an AddCourseware request for a courseware copy. Only on success does it set is_synchro to
 * 1, write the record to the local database and report true with the server message; on failure it
 * reports false and leaves the local record untouched.
 */
using System;

namespace DalviTra
{
    /// <summary>
    /// 新增一个沿用已上传资源的课件（复制课件）
    /// </summary>
    public class CoursewareAddSync
    {
        private readonly PresentationDbCommand dbCommand;

        public CoursewareAddSync(SmartCoursewareBaseVM vm)
        {
            dbCommand = new PresentationDbCommand(vm);
        }

        public void SubmitAdd(SmartPresentationDbModel file, Action<bool, string> finish)
        {
            HttpHelper.Post(HttpParam.AddCourseware(file), (msg, data) =>
            {
                // Marking the record as synced means CoursewareSyncHelper.Sync will download it
                // later instead of uploading it again.
                file.is_synchro = 1;
                dbCommand.UpdatePresentaionToDb(file);
                finish?.Invoke(true, msg);
            }, msg => finish?.Invoke(false, msg));
        }
    }
}
