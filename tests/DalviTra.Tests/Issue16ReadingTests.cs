using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Xunit;

namespace DalviTra.Tests
{
    /// <summary>
    /// Point-reading areas reordered in the editor (issue 16). ReadingEditorVM.RaiseProperty takes the selected
    /// shape's click_data from PrepareEditorVM (which loads WPF types), so the test hands the list in as it does;
    /// the shape's read-all (ReadingShapeVM, which holds Visibility) plays that list in its order, so the list's
    /// order is what it would play.
    /// </summary>
    public class Issue16ReadingTests
    {
        [Fact]
        public void AreaMovedUpInTheEditorMovesInTheShapesOwnListThatReadAllPlaysAndTheCoursewareSaves()
        {
            var clicks = new ObservableCollection<PageClickModel>(Enumerable.Range(1, 4).Select(i => new PageClickModel { sort = i, audio_local_path = "r" + i + ".mp3" }));
            var editor = new ReadingEditorVM();
            typeof(ReadingEditorVM).GetField("totalClickData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, clicks);
            typeof(ReadingEditorVM).GetMethod("RefreshSort", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, null);

            editor.UpButton.Execute(3);

            var shown = new[] { "r1.mp3", "r3.mp3", "r2.mp3", "r4.mp3" };
            Assert.Equal(shown, editor.Click_data.Select(c => c.audio_local_path));
            Assert.Equal(shown, clicks.Select(c => c.audio_local_path));
            Assert.Equal(new[] { 1, 2, 3, 4 }, clicks.Select(c => c.sort));
        }
    }
}
