using System;
using System.IO;
using System.Reflection;

namespace DalviTra.Tests
{
    /// <summary>
    /// A fresh folder for each test, deleted afterwards.
    /// </summary>
    public abstract class TempFolder : IDisposable
    {
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "dalvitra-tests", Guid.NewGuid().ToString("N"));

        protected TempFolder()
        {
            Directory.CreateDirectory(Dir);
        }

        protected string Write(string relative, string text)
        {
            var path = Path.Combine(Dir, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Saves the courseware as the editor does, with it open in a PrepareVM (its PresentationDbModel
        /// setter goes on to the WPF slide list, so the field is set).
        /// </summary>
        protected static void SaveAsEditor(PresentationDbModel model, Presentation presentation)
        {
            var editor = new PrepareVM();
            typeof(PrepareVM).GetField("presentationDbModel", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(editor, model);
            try
            {
                PresentationSaveManager.SavePresentationToDbAndDist(model, presentation);
            }
            finally
            {
                MessengerHelper.UnRegister(editor);
                PrepareVM.Instance = null;
            }
        }

        public void Dispose()
        {
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
