using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using DalviTra.Main.Application.Play.View.TimerTools;
using Xunit;

namespace DalviTra.Tests
{
    /// <summary>
    /// Tables, exercises, point-reading, picture books, words and the timer tool (issue 8): the table's
    /// row and column arithmetic, the shapes' models through the courseware data, the countdown and stopwatch.
    /// </summary>
    public class Issue8ShapesTests
    {
        /// <summary>
        /// The table row by row ("/" between rows): each grid cell shows the text of the one item that covers it,
        /// "." for an empty item, "?" where none does and "!" where several do.
        /// </summary>
        private static string Layout(GridTableExtStyle table)
        {
            return string.Join("/", Enumerable.Range(0, table.Rows.Count).Select(r => string.Concat(Enumerable.Range(0, table.Columes.Count).Select(c =>
            {
                var covering = table.Items.Where(i => i.RowIndex <= r && r <= i.LastRowIndex && i.ColumeIndex <= c && c <= i.LastColumeIndex).ToList();
                return covering.Count == 0 ? "?" : covering.Count > 1 ? "!" : covering[0].TextRange.Text == "" ? "." : covering[0].TextRange.Text;
            }))));
        }

        private static GridTableExtStyle Table(int columes, string rows)
        {
            var table = (GridTableExtStyle)ShapeFactory.GridTableShape(columes, rows.Split('/').Length).extensionStyle;
            foreach (var item in table.Items)
            {
                item.TextRange.Text = rows.Split('/')[item.RowIndex][item.ColumeIndex].ToString();
            }
            return table;
        }

        private static string Grey(GridTableExtStyle table)
        {
            return string.Concat(table.Items.Where(i => i.Background == "#e6e6e6").OrderBy(i => i.ColumeIndex).Select(i => i.TextRange.Text == "" ? "." : i.TextRange.Text));
        }

        [Fact]
        public void NewTableHasAGreyHeaderRowAndGrowsAndShrinksAtItsEdges()
        {
            var table = Table(3, "abc/def");
            Assert.Equal("abc/def", Layout(table));
            Assert.Equal("abc", Grey(table));
            Assert.Equal(new[] { GridTableExtStyle.HeaderStar, 1 }, table.Rows.Select(r => r.Star));

            table.InsertNewRow(0);
            Assert.Equal(".../abc/def", Layout(table));
            Assert.Equal("...", Grey(table));
            table.InsertNewColume(table.Columes.Count);
            Assert.Equal("..../abc./def.", Layout(table));

            table.DeleteRow(0);
            Assert.Equal("abc./def.", Layout(table));
            Assert.Equal("abc.", Grey(table));
            table.DeleteColume(0);
            Assert.Equal("bc./ef.", Layout(table));

            var single = Table(1, "a");
            single.DeleteRow(0);
            single.DeleteColume(0);
            Assert.Equal("a", Layout(single));
        }

        [Fact]
        public void RowsAndColumnsInsertedOrDeletedThroughAMergedCellStretchOrShrinkIt()
        {
            // e merged over two rows and two columns, as the right menu's merge leaves it
            var table = Table(3, "abc/def/ghi");
            var e = table.Items.Single(i => i.TextRange.Text == "e");
            foreach (var covered in table.Items.Where(i => "fhi".Contains(i.TextRange.Text)).ToList())
            {
                table.Items.Remove(covered);
            }
            e.RowSpan = 2;
            e.ColumeSpan = 2;
            Assert.Equal("abc/dee/gee", Layout(table));

            table.InsertNewRow(2);
            Assert.Equal("abc/dee/.ee/gee", Layout(table));
            table.InsertNewRow(1);
            Assert.Equal("abc/.../dee/.ee/gee", Layout(table));
            table.InsertNewColume(2);
            Assert.Equal("ab.c/..../deee/.eee/geee", Layout(table));

            table.DeleteRow(2);
            Assert.Equal("ab.c/..../.eee/geee", Layout(table));
            table.DeleteColume(1);
            Assert.Equal("a.c/.../.ee/gee", Layout(table));
            table.DeleteRow(3);
            Assert.Equal("a.c/.../.ee", Layout(table));
            table.DeleteColume(2);
            Assert.Equal("a./../.e", Layout(table));
        }

        [Fact]
        public void SavedCoursewareReadsBackItsReadingExerciseWordAndTableShapesWithTheFilesTheyUse()
        {
            var reading = ShapeFactory.BlankShape(ShapeType.msoReading);
            var click = new PageClickModel { sort = 2, x = 10, y = 20, width = 30, height = 40, audio_local_path = "r1.mp3", chinese_text = "你好", IsChecked = true };
            reading.extensionStyle = new ReadingExtStyle { Times = 3, pageInfo = new PageModel { image_local_path = "page.jpg", width = 800, height = 600, click_data = new ObservableCollection<PageClickModel> { click } } };

            var exercise = ShapeFactory.BlankShape(ShapeType.msoExercise);
            exercise.extensionStyle = new ExerciseExtStyle
            {
                questionInfo = new ExerciseQuestionModel
                {
                    title_image_local_path = "title.png", content_image_local_path = "content.png",
                    titleImageRectWidth = 200, titleImageRectHeight = 50, contentImageRectWidth = 1900, contentImageRectHeight = 950,
                    area = new List<ExerciseClickAreaModel> { new ExerciseClickAreaModel { name = "1", audio_url = "e1.mp3", type = ExerciseAreaType.Line, left = 5, right = 50, answer = "2,3" } }
                }
            };

            var exerciseQ = ShapeFactory.BlankShape(ShapeType.msoExerciseQ);
            exerciseQ.extensionStyle = new ExerciseQExtStyle
            {
                questionInfo = new ExerciseQModel
                {
                    image_local_path = "q.png", audio_local_path = "q.mp3", width = 300, height = 500,
                    sub_questions = new List<ExerciseSubQModel> { new ExerciseSubQModel { name = "1", question_areas = new List<ExerciseQClickModel> { new ExerciseQClickModel { type = ExerciseAreaType.Input, answer = "cat", top = 7 } } } }
                }
            };

            var word = ShapeFactory.BlankShape(ShapeType.msoWord);
            word.extensionStyle = new WordExtStyle { wordData = new WordModel { english_text = "apple", audio_url = "w.mp3", image_local_path = "w.png", sentence_audio_url = new List<string> { "s.mp3", "http://remote/s2.mp3" } } };

            var book = ShapeFactory.BlankShape(ShapeType.msoBookReading);
            var readWord = new BookReadingReadPageWordModel { word = "Hi", cue_start_ms = 100, cue_end_ms = 900, IsReaded = true };
            book.extensionStyle = new BookReadingExtStyle
            {
                directory = "book7/",
                pages = new List<BookReadingReadPageModel> { new BookReadingReadPageModel { page_number = 1, sections = new List<BookReadingReadPageSectionModel> { new BookReadingReadPageSectionModel { translation = "嗨", words = new List<BookReadingReadPageWordModel> { readWord } } } } }
            };

            var tableShape = ShapeFactory.GridTableShape(2, 2);
            var table = (GridTableExtStyle)tableShape.extensionStyle;
            table.Items.Remove(table.Items.Single(i => i.RowIndex == 1 && i.ColumeIndex == 1));
            table.Items.Single(i => i.RowIndex == 1 && i.ColumeIndex == 0).ColumeSpan = 2;
            table.Items[0].SelectState = 2;

            var presentation = new Presentation
            {
                version = 1, width = 960, ratio = 16f / 9,
                slides = new ObservableCollection<Slide> { new Slide { id = 1, shapes = new ObservableCollection<Shape> { reading, exercise, exerciseQ, word, book, tableShape } } }
            };

            var read = fastJSON.JSON.ToObject<Presentation>(fastJSON.JSON.ToJSON(presentation));

            var shapes = read.slides.Single().shapes;
            var readClick = Assert.IsType<ReadingExtStyle>(shapes[0].extensionStyle).pageInfo.click_data.Single();
            Assert.Equal(new[] { 2, 10, 20, 30, 40 }, new[] { readClick.sort, readClick.x, readClick.y, readClick.width, readClick.height });
            Assert.Equal("你好", readClick.chinese_text);
            Assert.False(readClick.IsChecked);
            Assert.Equal(3, ((ReadingExtStyle)shapes[0].extensionStyle).Times);

            var question = Assert.IsType<ExerciseExtStyle>(shapes[1].extensionStyle).questionInfo;
            Assert.Equal(ExerciseAreaType.Line, question.area.Single().type);
            Assert.Equal("2,3", question.area.Single().answer);
            Assert.Equal(475 + 950, question.Height);
            var area = Assert.IsType<ExerciseQExtStyle>(shapes[2].extensionStyle).questionInfo.sub_questions.Single().question_areas.Single();
            Assert.Equal(new object[] { ExerciseAreaType.Input, "cat", 7 }, new object[] { area.type, area.answer, area.top });

            var pageWord = Assert.IsType<BookReadingExtStyle>(shapes[4].extensionStyle).pages.Single().sections.Single().words.Single();
            Assert.Equal(new object[] { "Hi", 100L, 900L, false }, new object[] { pageWord.word, pageWord.cue_start_ms, pageWord.cue_end_ms, pageWord.IsReaded });

            var readTable = Assert.IsType<GridTableExtStyle>(shapes[5].extensionStyle);
            Assert.Equal("../..", Layout(readTable));
            Assert.All(readTable.Items, i => Assert.Equal(0, i.SelectState));
            Assert.Equal(GridTableExtStyle.HeaderStar, readTable.Rows[0].Star);

            // saving keeps exactly these files in the courseware folder and deletes the others
            Assert.Equal(new[] { "page.jpg", "r1.mp3", "title.png", "content.png", "e1.mp3", "q.png", "q.mp3", "w.mp3", "s.mp3", "w.png", "book7/" },
                PresentationSaveManager.GetPresentationResourceList(read));
        }

        /// <summary>
        /// Runs the current thread's dispatcher (the one the timer tool's DispatcherTimer ticks on) for a while.
        /// </summary>
        private static void RunDispatcher(int milliseconds)
        {
            var frame = new DispatcherFrame();
            var stop = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            stop.Tick += (s, a) => { stop.Stop(); frame.Continue = false; };
            stop.Start();
            Dispatcher.PushFrame(frame);
        }

        [Fact]
        public void TimerToolCountsDownFromTheDigitsToZeroAndTheStopwatchCountsUp()
        {
            var timer = TimerToolsVM.Instance;
            try
            {
                timer.ShowCountdown.Execute(null);
                timer.MinuteHigh = "0"; timer.MinuteLow = "0"; timer.SecondHigh = "0"; timer.SecondLow = "x";
                timer.StartOrPause.Execute(null);
                Assert.False(timer.IsRunning);
                Assert.True(timer.SettingVisible);

                timer.MinuteHigh = "1"; timer.MinuteLow = "2"; timer.SecondHigh = "3"; timer.SecondLow = "4";
                timer.StartOrPause.Execute(null);
                Assert.Equal("12:34", timer.TimeText);
                Assert.True(timer.IsRunning);
                timer.StartOrPause.Execute(null);
                Assert.False(timer.IsRunning);
                timer.Reset.Execute(null);
                Assert.True(timer.SettingVisible);

                timer.MinuteHigh = "0"; timer.MinuteLow = "0"; timer.SecondHigh = "0"; timer.SecondLow = "1";
                timer.StartOrPause.Execute(null);
                Assert.Equal("00:01", timer.TimeText);
                RunDispatcher(1400);
                Assert.Equal("00:00", timer.TimeText);
                Assert.False(timer.IsRunning);
                Assert.True(timer.IsFull);

                timer.ShowStopwatch.Execute(null);
                Assert.False(timer.SettingVisible);
                timer.StartOrPause.Execute(null);
                RunDispatcher(1400);
                Assert.Equal("00:01", timer.TimeText);
                Assert.True(timer.IsRunning);
            }
            finally
            {
                timer.Close.Execute(null);
            }
        }
    }
}
