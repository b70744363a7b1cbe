using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DalviTra.Database;
using Xunit;

namespace DalviTra.Tests
{
    /// <summary>
    /// NetPad's openAPI calls as HttpRquestHelper sends them (the tests' App.config points NetPad's
    /// address at a listener on this machine), the replies the program parses, its cache of the works
    /// list and a NetPad inserted as a shape. The dialogs' view-models and the shape's view-model hold
    /// WPF fields, and HttpHelper answers on the WPF dispatcher: those parts are followed in the note.
    /// </summary>
    public class Issue9NetPadTests : TempFolder
    {
        const string Code = "c0de";

        public Issue9NetPadTests()
        {
            FileManager.PersistentPath = Dir;
            GlobalConfig.NetPadCode = Code;
            GlobalConfig.RegisterServerAddresses();
        }

        class Exchange
        {
            public string Method, Path, Body, Data;
        }

        /// <summary>
        /// Starts one request, answers it with the reply and gives what was asked and what the caller got.
        /// </summary>
        static async Task<Exchange> Answer(Action<Action<HttpRquestHelper.HttpResponseData>> send, string reply)
        {
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:5093/netpad/");
                listener.Start();
                var done = new TaskCompletionSource<string>();
                send(response => done.TrySetResult(response.Data));
                var context = listener.GetContextAsync();
                Assert.Same(context, await Task.WhenAny(context, Task.Delay(10000)));
                var request = context.Result.Request;
                var exchange = new Exchange { Method = request.HttpMethod, Path = request.Url.PathAndQuery, Body = new StreamReader(request.InputStream).ReadToEnd() };
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Result.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Result.Response.Close();
                Assert.Same(done.Task, await Task.WhenAny(done.Task, Task.Delay(10000)));
                exchange.Data = done.Task.Result;
                return exchange;
            }
        }

        [Fact]
        public async Task CategoriesAreAskedWithTheCodeAndReadAsATree()
        {
            const string reply = "{\"response\":{\"valid\":\"true\",\"content\":[{\"id\":\"1\",\"name\":\"全部\",\"is_root\":true,\"create_at\":\"2024-01-01T00:00:00\"," +
                "\"childrens\":[{\"id\":\"11\",\"name\":\"小学\",\"parent_id\":\"1\",\"childrens\":[{\"id\":\"111\",\"name\":\"数与代数\",\"works_count\":12,\"childrens\":[]}]}]}]}}";

            var exchange = await Answer(finish => HttpRquestHelper.Get(HttpParam.GetNetPadResource(), finish), reply);

            Assert.Equal(new[] { "GET", "/netpad/openAPI/api/v2/assorts?code=" + Code }, new[] { exchange.Method, exchange.Path });
            var root = fastJSON.JSON.ToObject<RootNetPadCategory>(exchange.Data).response.content[0];
            Assert.True(root.is_root);
            Assert.Equal(new DateTime(2024, 1, 1), root.create_at);
            var leaf = root.childrens.Single().childrens.Single();
            Assert.Equal(new object[] { "数与代数", 12, true }, new object[] { leaf.name, leaf.works_count, leaf.childrens.Count == 0 });
        }

        [Fact]
        public void WorksPagesAreAskedByPageAndTheListIsCached()
        {
            Assert.Equal("https://www.netpad.net.cn/openAPI/api/v2/user/resources?code=" + Code + "&pageNo=2&pageSize=10", HttpParam.GetMyNetPadURL(10, 2));
            Assert.Equal("https://www.netpad.net.cn/openAPI/api/v2/assorts/111/resources?code=" + Code + "&pageNo=3&pageSize=10", HttpParam.GetNetPadCategoryURL("111", 10, 3));
            var reply = new ResponseModel
            {
                data = "{\"response\":{\"valid\":\"true\",\"content\":{\"current_page\":2,\"last_page\":3,\"per_page\":10,\"total\":22,\"data\":[" +
                    "{\"id\":5,\"heading\":\"认识图形\",\"summary\":\"s\",\"jurisdiction\":\"read-only\",\"thumbnail_url\":\"http://t/5.png\",\"browse\":9}]}}}"
            };

            var page = reply.GetData<RootNetPadData>().response.content;

            Assert.Equal(3, page.last_page);
            var works = new ObservableCollection<NetPadExtStyle>(page.data);
            ConfigCommand.Instance.Set<string>("MyNetPad-0", fastJSON.JSON.ToJSON(works));
            var cached = fastJSON.JSON.ToObject<List<NetPadExtStyle>>(ConfigCommand.Instance.Get("MyNetPad-0")).Single();
            Assert.Equal(new object[] { 5, "认识图形", "read-only", "http://t/5.png", 9 }, new object[] { cached.id, cached.heading, cached.jurisdiction, cached.thumbnail_url, cached.browse });
        }

        [Fact]
        public async Task DeleteSendsTheWorkAndTheCodeAndReadsTheAnswer()
        {
            var exchange = await Answer(finish => HttpRquestHelper.Delete(HttpParam.GetDeleteNetPadURL(5), finish, null, HttpParam.DeleteNetPadById("5")),
                "{\"response\":{\"valid\":\"true\",\"content\":\"成功\"}}");

            Assert.Equal(new[] { "DELETE", "/netpad/openAPI/api/v2/resources/5" }, new[] { exchange.Method, exchange.Path });
            var body = (Dictionary<string, object>)fastJSON.JSON.Parse(exchange.Body);
            Assert.Equal(new[] { "id=5", "code=" + Code }, body.Select(p => p.Key + "=" + p.Value));
            Assert.Equal("成功", fastJSON.JSON.ToObject<DeleteNetpadRoot>(exchange.Data).response.content);
        }

        [Fact]
        public async Task SaveCreatesANewWorkAndChangesAnExistingOne()
        {
            var style = new NetPadExtStyle { heading = "新建画板", summary = "新建画板", jurisdiction = "shared" };

            var created = await Answer(finish => HttpRquestHelper.Post(HttpParam.GetSaveNetPadURL(style.id), finish, null, HttpParam.SaveNetPad(style)), "{}");
            style.id = 8;
            style.heading = "函数";
            var changed = await Answer(finish => HttpRquestHelper.Put(HttpParam.GetSaveNetPadURL(style.id), finish, null, HttpParam.SaveNetPad(style)), "{}");

            Assert.Equal(new[] { "POST", "/netpad/openAPI/api/v2/resources" }, new[] { created.Method, created.Path });
            Assert.Equal(new[] { "PUT", "/netpad/openAPI/api/v2/resources/8" }, new[] { changed.Method, changed.Path });
            var body = (Dictionary<string, object>)fastJSON.JSON.Parse(changed.Body);
            Assert.Equal(new[] { "函数", "新建画板", "shared", Code }, new[] { "heading", "summary", "jurisdiction", "code" }.Select(k => body[k]));
        }

        [Fact]
        public void InsertedNetPadIsTheShapesOwnCopyAndItsThumbnailIsSavedWithTheCourseware()
        {
            var work = new NetPadExtStyle { id = 5, heading = "认识图形", thumbnail_url = "http://t/5.png", thumbnail_local_path = "5.png" };

            var shape = ShapeFactory.GetNetPadShape(work);
            var own = Assert.IsType<NetPadExtStyle>(shape.extensionStyle);
            own.heading = "changed in the shape";

            Assert.NotSame(work, own);
            Assert.Equal(new object[] { 5, "认识图形" }, new object[] { own.id, work.heading });
            Assert.Equal(new[] { "5.png" }, PresentationSaveManager.GetShapeResourceList(shape));
        }
    }
}
