// Stand-in for the courseware server and its file store (not in this repository): a small working replacement
// on the framework's own web server. Requests are POST JSON to /<path>, replies {code, msg, data} with code 0 on
// success; files are PUT to and read back from /files/<key>.
using System.IO;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CoursewareServer
{
    public static class CoursewareServer
    {
        public static WebApplication Create(string[] args)
        {
            var app = WebApplication.CreateBuilder(args).Build();
            var store = new CoursewareStore();

            app.MapPost("/{**path}", async (string path, HttpRequest request) =>
            {
                var body = await JsonNode.ParseAsync(request.Body) as JsonObject ?? new JsonObject();
                return Results.Text(store.Handle(path, body).ToJsonString(), "application/json");
            });
            app.MapPut("/files/{**key}", async (string key, HttpRequest request) =>
            {
                var bytes = new MemoryStream();
                await request.Body.CopyToAsync(bytes);
                store.PutFile(key, bytes.ToArray());
                return Results.Ok();
            });
            app.MapGet("/files/{**key}", (string key) =>
            {
                byte[] bytes = store.GetFile(key);
                return bytes == null ? Results.NotFound() : Results.Bytes(bytes, "application/octet-stream");
            });
            return app;
        }
    }
}
