/*
 * Picks a courseware name not yet used in a group. It reads every name in the group from the local
 * database, then appends (1), (2) and so on until a name is free.
 */
using System.Collections.Generic;

namespace DalviTra
{
    public static class PresentationDbNameCheckCommand
    {
        /// <summary>
        /// 分组内没有课件叫 name 时返回 name，否则返回第一个未用的 "name(n)"
        /// </summary>
        public static string GetUnusedFileNameByGroupId(SmartCoursewareBaseVM vm, int groupId, string name)
        {
            var names = new HashSet<string>();
            using (var connection = PresentationDbCommand.Open())
            using (var command = PresentationDbCommand.Command(connection, "SELECT name FROM presentation WHERE group_id = $0", groupId))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // NULL names go into the set as null and never equal a real name.
                    names.Add(reader["name"] as string);
                }
            }

            string unused = name;
            // Example: if Lesson and Lesson(1) are taken, i = 1 gives Lesson(1), which is taken,
            // and i = 2 gives Lesson(2), which is returned. Matching is exact and case-sensitive,
            // because the set uses the default ordinal string comparison.
            for (int i = 1; names.Contains(unused); i++)
            {
                unused = string.Format("{0}({1})", name, i);
            }
            return unused;
        }
    }
}
