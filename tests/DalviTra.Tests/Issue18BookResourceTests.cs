using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace DalviTra.Tests
{
    /// <summary>
    /// The book resource dialog's view-model (issue 18) without HttpHelper and the ShapeFactory downloads
    /// (they answer on the WPF dispatcher): the replies as HttpHelper hands them to the callbacks, sent
    /// through the ExerciseQuestionEvents messages, the editor's 教材 button, and a page's resources by kind.
    /// </summary>
    public class Issue18BookResourceTests : IDisposable
    {
        private readonly BookResourceDialogManagerVM vm = new BookResourceDialogManagerVM();

        public void Dispose()
        {
            MessengerHelper.UnRegister(vm);
        }

        private static List<T> Reply<T>(string data)
        {
            return fastJSON.JSON.ToObject<ResponseModel>("{\"code\":0,\"msg\":\"\",\"validate\":\"\",\"data\":" + data + "}").GetListData<T>();
        }

        [Fact]
        public void BookTypesAndTheTeachersBooksAreListedInEitherReplyOrderAndTheEditorButtonShowsThem()
        {
            MessengerHelper.Send((ushort)ExerciseQuestionEvents.SetSelectBookList, Reply<ExerciseBookModel>("[{\"id\":2,\"name\":\"英语同步练习\"}]"));
            MessengerHelper.Send((ushort)ExerciseQuestionEvents.SetBookTypeList, Reply<ExerciseBookTypeModel>(
                "[{\"type\":1,\"type_name\":\"课本\",\"books\":[{\"id\":1,\"name\":\"英语\",\"grade_id\":3,\"volume\":1,\"book_type\":1}]}," +
                "{\"type\":2,\"type_name\":\"练习册\",\"books\":[{\"id\":2,\"name\":\"英语同步练习\",\"grade_id\":4,\"volume\":2,\"book_type\":2}]}]"));

            Assert.Equal(new[] { "课本", "练习册" }, vm.BookTypeList.Select(p => p.type_name));
            Assert.Equal("练习册", vm.CurrentBookType.type_name);
            var books = vm.BookTypeList.SelectMany(p => p.books).ToList();
            Assert.Equal(new[] { "三年级上册", "四年级下册" }, books.Select(p => p.BookGrade));
            Assert.Equal(new[] { false, true }, books.Select(p => p.IfPicked));

            MessengerHelper.Send((ushort)ExerciseQuestionEvents.SetSelectBookList, Reply<ExerciseBookModel>("[{\"id\":1}]"));
            Assert.Equal(new[] { true, false }, books.Select(p => p.IfPicked));

            Assert.False(vm.IsShow);
            TopToolBarVM.Instance.AddBookClick.Execute(null);
            Assert.True(vm.IsShow);
        }

        [Fact]
        public void PageResourcesAreItsAudioItsVideoOrTheTitlePicturesOfItsExercises()
        {
            var page = Reply<ExerciseBookPageModel>("[{\"id\":102,\"natural_code\":2,\"manual_code\":\"2\",\"content\":\"https://f/2/video.mp4\"," +
                "\"questions\":[{\"image_url\":\"https://f/2/q.png\",\"audio_url\":\"https://f/2/explain.mp3\"},{\"image_url\":\"https://f/2/q2.png\"}]}]").Single();
            typeof(BookResourceDialogManagerVM).GetField("currentPage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(vm, page);
            vm.ImgQuestions = Reply<ExerciseQuestionModel>("[{\"title_image_url\":\"https://f/2/title.png\",\"content_image_url\":\"https://f/2/page.png\"},{\"content_image_url\":\"https://f/2/page.png\"}]");
            vm.ReadingPages = Reply<PageModel>("[{\"image_url\":\"https://f/1/page.png\"},{\"image_url\":\"https://f/2/page.png\",\"width\":600,\"height\":800}]");

            var lists = new[] { "音频", "视频", "标题" }.Select(kind =>
            {
                vm.ResourceTypeCommand.Execute(kind);
                return string.Join(" ", vm.ResourceList);
            });

            Assert.Equal(new[] { "https://f/2/explain.mp3", "https://f/2/video.mp4", "https://f/2/title.png" }, lists);
            Assert.Equal("https://f/2/page.png", vm.ReadingPage.image_url);
        }
    }
}
