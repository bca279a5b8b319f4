// Stand-in for the courseware server (not in this repository): keeps books with their menus, courseware and
// uploaded files in memory, assigns ids to new books and menus, and answers from what it was sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace CoursewareServer
{
    public class CoursewareStore
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, JsonObject> books = new Dictionary<string, JsonObject>();
        private readonly Dictionary<string, JsonObject> courseware = new Dictionary<string, JsonObject>();
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        private int lastBookId;
        private int lastMenuId;

        public JsonObject Handle(string path, JsonObject body)
        {
            lock (sync)
            {
                try
                {
                    return new JsonObject { ["code"] = 0, ["msg"] = "", ["data"] = Dispatch(path, body) };
                }
                catch (KeyNotFoundException e)
                {
                    return new JsonObject { ["code"] = 1, ["msg"] = e.Message };
                }
            }
        }

        public void PutFile(string key, byte[] bytes)
        {
            lock (sync)
            {
                files[key] = bytes;
            }
        }

        public byte[] GetFile(string key)
        {
            lock (sync)
            {
                return files.TryGetValue(key, out byte[] bytes) ? bytes : null;
            }
        }

        private JsonNode Dispatch(string path, JsonObject body)
        {
            switch (path)
            {
                case "book/list":
                    return new JsonObject
                    {
                        ["book_list"] = new JsonArray(books.Values.Where(b => (int)b["group_id"] == (int)body["group_id"]).Select(b => b.DeepClone()).ToArray())
                    };
                case "book/add":
                    body["id"] = (++lastBookId).ToString();
                    NumberMenus(Menus(body), 0);
                    books[(string)body["id"]] = body;
                    return body.DeepClone();
                case "book/edit":
                    Book(body["id"]);
                    body["menus"] = books[(string)body["id"]]["menus"].DeepClone();
                    books[(string)body["id"]] = body;
                    return body.DeepClone();
                case "book/recycle":
                    Book(body["id"]);
                    books.Remove((string)body["id"]);
                    RemoveCourseware(c => (string)c["book_id"] == (string)body["id"]);
                    return null;
                case "book/catalog":
                    return Book(body["book_id"])["menus"].DeepClone();
                case "book/menus":
                    var book = Book(body["book_id"]);
                    var menus = Menus(body);
                    NumberMenus(menus, 0);
                    book["menus"] = menus.DeepClone();
                    var deleted = new HashSet<string>();
                    MenuIds(body["delete_menus"] as JsonArray, deleted);
                    RemoveCourseware(c => (string)c["book_id"] == (string)body["book_id"] && deleted.Contains((string)c["menu_id"]));
                    return menus.DeepClone();
                case "courseware/list":
                    return new JsonArray(courseware.Values.Where(c => (string)c["book_id"] == (string)body["book_id"]).Select(c => c.DeepClone()).ToArray());
                case "courseware/add":
                    Book(body["book_id"]);
                    courseware[(string)body["sid"]] = body;
                    return body.DeepClone();
                case "courseware/rename":
                    Courseware(body["sid"])["name"] = body["name"]?.DeepClone();
                    return null;
                case "courseware/move":
                    Book(body["book_id"]);
                    var moved = ((JsonArray)body["sids"]).Select(Courseware).ToList();
                    foreach (var file in moved)
                    {
                        file["book_id"] = body["book_id"].DeepClone();
                        file["menu_id"] = body["menu_id"]?.DeepClone();
                    }
                    return null;
                case "courseware/recycle":
                    Courseware(body["sid"]);
                    courseware.Remove((string)body["sid"]);
                    return null;
                case "courseware/change":
                    var changed = Courseware(body["sid"]);
                    foreach (string field in new[] { "resource", "resource_md5", "size", "update_time" })
                    {
                        changed[field] = body[field]?.DeepClone();
                    }
                    return null;
                default:
                    throw new KeyNotFoundException("未知的请求: " + path);
            }
        }

        private JsonObject Book(JsonNode id)
        {
            if (id == null || !books.TryGetValue((string)id, out JsonObject book))
                throw new KeyNotFoundException("书本不存在");
            return book;
        }

        private JsonObject Courseware(JsonNode sid)
        {
            if (sid == null || !courseware.TryGetValue((string)sid, out JsonObject file))
                throw new KeyNotFoundException("课件不存在");
            return file;
        }

        private static JsonArray Menus(JsonObject owner)
        {
            if (!(owner["menus"] is JsonArray menus))
                owner["menus"] = menus = new JsonArray();
            return menus;
        }

        /// <summary>
        /// New menus (id empty or "0") get the next id; every menu gets its parent's id and is no longer marked as changed.
        /// </summary>
        private void NumberMenus(JsonArray menus, int parentId)
        {
            foreach (JsonObject menu in menus)
            {
                string id = (string)menu["id"];
                if (string.IsNullOrEmpty(id) || id == "0")
                    menu["id"] = id = (++lastMenuId).ToString();
                menu["parent_id"] = parentId;
                menu["UpdateType"] = 0;
                NumberMenus(Menus(menu), int.Parse(id));
            }
        }

        private static void MenuIds(JsonArray menus, HashSet<string> ids)
        {
            foreach (JsonObject menu in menus ?? new JsonArray())
            {
                ids.Add((string)menu["id"]);
                MenuIds(menu["menus"] as JsonArray, ids);
            }
        }

        private void RemoveCourseware(Func<JsonObject, bool> match)
        {
            foreach (string sid in courseware.Where(c => match(c.Value)).Select(c => c.Key).ToList())
            {
                courseware.Remove(sid);
            }
        }
    }
}
