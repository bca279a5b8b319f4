/*
 * Reads and writes books and courseware in a local SQLite file. Open makes a fresh connection for
 * every operation. The first time a database path is seen in the process, Open runs the embedded
 * schema script. Command binds positional values as $0, $1 and so on. Each book is one row with
 * its menus in a JSON column, and each courseware row keeps its resource list the same way, so
 * reads deserialize those columns back into the models.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;

namespace DalviTra
{
    /// <summary>
    /// 本地数据库：数据目录下的 presentation.db，第一次用时按 PresentationDb.sql 建表。
    /// 书本连同目录保存在 book 表，课件保存在 presentation 表
    /// </summary>
    public class PresentationDbCommand
    {
        /// <summary>
        /// The path whose schema script has already run in this process. It resets with each
        /// process, so the script also runs against an existing file at the first Open of every
        /// run, and again whenever the data folder changes.
        /// </summary>
        private static string createdPath;

        public PresentationDbCommand(SmartCoursewareBaseVM vm)
        {
        }

        internal static SqliteConnection Open()
        {
            // The folder has to exist before SQLite can create the file in it.
            Directory.CreateDirectory(AppSettings.DataFolder);
            string path = Path.Combine(AppSettings.DataFolder, "presentation.db");
            var connection = new SqliteConnection("Data Source=" + path);
            connection.Open();
            if (createdPath != path)
            {
                // The resource name is the namespace plus the file name. If no such resource is
                // embedded, stream is null and the StreamReader constructor throws.
                using (var stream = typeof(PresentationDbCommand).Assembly.GetManifestResourceStream("DalviTra.PresentationDb.sql"))
                using (var reader = new StreamReader(stream))
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = reader.ReadToEnd();
                    // Microsoft.Data.Sqlite runs every statement of the script in turn within this
                    // one call.
                    command.ExecuteNonQuery();
                }
                // Set only after the script succeeds, so a failed script is tried again at the
                // next Open.
                createdPath = path;
            }
            // The caller owns the open connection and must dispose it.
            return connection;
        }

        internal static SqliteCommand Command(SqliteConnection connection, string sql, params object[] values)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                // Names follow the index, so the SQL refers to values as $0, $1 and so on, and a
                // name may appear twice, as $1 does in the book filters. Null becomes DBNull
                // because a parameter left with a null value is rejected when the command runs.
                command.Parameters.AddWithValue("$" + i, values[i] ?? System.DBNull.Value);
            }
            return command;
        }

        private static void Execute(string sql, params object[] values)
        {
            using (var connection = Open())
            using (var command = Command(connection, sql, values))
            {
                command.ExecuteNonQuery();
            }
        }

        #region 书本

        /// <summary>
        /// 分组下的书本，subject、grade 为0时不限
        /// </summary>
        public List<ICoursewareBook> QueryBookByGroupId(int groupId, int subject, int grade)
        {
            // Example: subject 0 and grade 3 make the subject test true for every row, so the
            // result is every book of the group in grade 3.
            return QueryBooks("SELECT * FROM book WHERE group_id = $0 AND ($1 = 0 OR subject = $1) AND ($2 = 0 OR grade = $2)", groupId, subject, grade);
        }

        /// <summary>
        /// 名称含 text 的书本，grade 为0时不限
        /// </summary>
        public List<ICoursewareBook> QueryBookByName(string text, int grade)
        {
            // instr does plain substring matching, case-sensitive and without wildcards.
            return QueryBooks("SELECT * FROM book WHERE instr(book_name, $0) > 0 AND ($1 = 0 OR grade = $1)", text, grade);
        }

        /// <summary>
        /// 一本书，groupId 为0时不限分组；withMenus 为 false 时不读目录
        /// </summary>
        public SmartBookDbModel QueryBookById(string id, int groupId = 0, bool withMenus = true)
        {
            // If several rows match, the first one returned is used.
            var books = QueryBooks("SELECT * FROM book WHERE id = $0 AND ($1 = 0 OR group_id = $1)", id, groupId);
            if (books.Count == 0)
                return null;
            // The cast holds because QueryBooks creates only SmartBookDbModel objects.
            var book = (SmartBookDbModel)books[0];
            if (!withMenus)
                book.menus = new ObservableCollection<CoursewareBookMenu>();
            return book;
        }

        /// <summary>
        /// 保存书本连同目录
        /// </summary>
        public void SaveBook(SmartBookDbModel book)
        {
            // INSERT OR REPLACE replaces a row that clashes on a unique key, so saving an existing
            // book overwrites every column, menus included.
            Execute("INSERT OR REPLACE INTO book (id, group_id, book_name, update_time, user_id, author, preface, subject, grade, cover_url, menus) VALUES ($0, $1, $2, $3, $4, $5, $6, $7, $8, $9, $10)",
                book.id, book.group_id, book.book_name, book.update_time, book.user_id, book.author, book.preface, book.subject, book.grade, book.cover_url,
                JsonConvert.SerializeObject(book.menus));
        }

        public void SaveBookMenus(string bookId, IEnumerable<CoursewareBookMenu> menus)
        {
            // Parameters bind by name, so $1 appearing before $0 in the SQL is fine. An unknown id
            // updates no row and raises no error.
            Execute("UPDATE book SET menus = $1 WHERE id = $0", bookId, JsonConvert.SerializeObject(menus));
        }

        /// <summary>
        /// 删除书本及其课件
        /// </summary>
        public void DeleteBook(string id)
        {
            // Both statements run in order on one command: the book's courseware rows first, then
            // the book row.
            Execute("DELETE FROM presentation WHERE book_id = $0; DELETE FROM book WHERE id = $0", id);
        }

        private List<ICoursewareBook> QueryBooks(string sql, params object[] values)
        {
            var list = new List<ICoursewareBook>();
            using (var connection = Open())
            using (var command = Command(connection, sql, values))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Text columns are read with as string, so NULL becomes null, while GetInt32
                    // throws on a NULL integer. A NULL menus column parses as an empty collection.
                    list.Add(new SmartBookDbModel
                    {
                        id = reader.GetString(reader.GetOrdinal("id")),
                        group_id = reader.GetInt32(reader.GetOrdinal("group_id")),
                        book_name = reader["book_name"] as string,
                        update_time = reader.GetInt32(reader.GetOrdinal("update_time")),
                        user_id = reader.GetInt32(reader.GetOrdinal("user_id")),
                        author = reader["author"] as string,
                        preface = reader["preface"] as string,
                        subject = reader.GetInt32(reader.GetOrdinal("subject")),
                        grade = reader.GetInt32(reader.GetOrdinal("grade")),
                        cover_url = reader["cover_url"] as string,
                        menus = JsonConvert.DeserializeObject<ObservableCollection<CoursewareBookMenu>>(reader["menus"] as string ?? "[]")
                    });
                }
            }
            return list;
        }

        #endregion

        #region 课件

        /// <summary>
        /// There is no ORDER BY, so rows come back in whatever order SQLite yields them.
        /// </summary>
        public List<ICoursewareFile> QueryPresentationByBookId(string bookId)
        {
            var list = new List<ICoursewareFile>();
            using (var connection = Open())
            using (var command = Command(connection, "SELECT * FROM presentation WHERE book_id = $0", bookId))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // A NULL resource column parses from the JSON literal null and leaves resource
                    // null rather than empty, which matches how UpdatePresentaionToDb stores a
                    // null list.
                    list.Add(new SmartPresentationDbModel
                    {
                        sid = reader.GetString(reader.GetOrdinal("sid")),
                        name = reader["name"] as string,
                        group_id = reader.GetInt32(reader.GetOrdinal("group_id")),
                        book_id = reader["book_id"] as string,
                        menu_id = reader["menu_id"] as string,
                        update_time = reader.GetInt32(reader.GetOrdinal("update_time")),
                        unzip_path = reader["unzip_path"] as string,
                        size = reader.GetInt32(reader.GetOrdinal("size")),
                        app_version = reader["app_version"] as string,
                        is_synchro = reader.GetInt32(reader.GetOrdinal("is_synchro")),
                        resource = JsonConvert.DeserializeObject<List<PresentationResource>>(reader["resource"] as string ?? "null"),
                        resource_md5 = reader["resource_md5"] as string
                    });
                }
            }
            return list;
        }

        /// <summary>
        /// 新增或更新课件
        /// </summary>
        public void UpdatePresentaionToDb(SmartPresentationDbModel file)
        {
            // Each save rewrites the whole row. A null resource list is stored as SQL NULL, not as
            // the text null.
            Execute("INSERT OR REPLACE INTO presentation (sid, name, group_id, book_id, menu_id, update_time, unzip_path, size, app_version, is_synchro, resource, resource_md5) VALUES ($0, $1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11)",
                file.sid, file.name, file.group_id, file.book_id, file.menu_id, file.update_time, file.unzip_path, file.size, file.app_version, file.is_synchro,
                file.resource == null ? null : JsonConvert.SerializeObject(file.resource), file.resource_md5);
        }

        public void DeletePresentaionFromDb(string sid)
        {
            // Only the database row goes; files at unzip_path stay on disk.
            Execute("DELETE FROM presentation WHERE sid = $0", sid);
        }

        #endregion
    }
}
