/*
 * Imports an outside file into the open presentation by dispatching on the file type that
 * FileManager detects. Open asks the user to pick a file, and DropOpen takes a dropped path. Both
 * send pictures, GIFs, video and audio to the matching AddOutside method. DropOpen also handles
 * Dalvitra and PPT files: it saves the current presentation and opens the new one from the save
 * callback. Each AddOutside method shows a loading indicator, brings the file into the
 * presentation, builds a shape through ShapeFactory, adds it to the editor and hides the indicator
 * with a success or failure message; exceptions are logged and reported as failure rather than
 * thrown.
 */
using Microsoft.Win32;
using System;

namespace DalviTra
{
    public class AddOutsideResourceManager
    {
        public static void Open()
        { 
            string fromPath = FileManager.ImportFileByType(FileManager.LocalFileType.Resource);
            // A null or empty path ends the call quietly, with no tip shown.
            if (fromPath == null || fromPath.Equals(""))
                return;
            // Dalvitra and PPT files are not handled here and fall to the default unsupported-type
            // tip; only DropOpen opens presentations.
            switch(FileManager.GetFileType(fromPath))
            {
                case FileManager.LocalFileType.Picture:
                    AddOutsideImage(fromPath);
                    break;
                case FileManager.LocalFileType.GifPicture:
                    AddOutsideGif(fromPath);
                    break;
                case FileManager.LocalFileType.Video:
                    AddOutsideVideo(fromPath);
                    break;
                case FileManager.LocalFileType.Audio:
                    AddOutsideAudio(fromPath);
                    break;
                default:
                    TipManager.Tips("暂不支持此类型文件");
                    break;
            }
        }

        public static void DropOpen(string fromPath)
        {
            if (fromPath == null || fromPath.Equals(""))
                return;
            // Same media routing as Open, plus two presentation types that replace the open
            // presentation instead of adding a shape.
            switch (FileManager.GetFileType(fromPath))
            {
                case FileManager.LocalFileType.Picture:
                    AddOutsideImage(fromPath);
                    break;
                case FileManager.LocalFileType.GifPicture:
                    AddOutsideGif(fromPath);
                    break;
                case FileManager.LocalFileType.Video:
                    AddOutsideVideo(fromPath);
                    break;
                case FileManager.LocalFileType.Audio:
                    AddOutsideAudio(fromPath);
                    break;
                case FileManager.LocalFileType.Dalvitra:
                    // The current presentation is saved before switching, and the open runs inside
                    // the callback so it follows the save; the success flag is not checked, so the
                    // open runs either way.
                    PrepareVM.Instance.PresentationSave(false, (success)=> {
                        OpenPresentationManager.Instance.OpenQj(fromPath, true, false);
                    });
                    break;
                case FileManager.LocalFileType.PPT:
                    PrepareVM.Instance.PresentationSave(false, (success) => {
                        OpenPresentationManager.Instance.OpenPPT(fromPath);
                    });
                    break;
                default:
                    TipManager.Tips("暂不支持此类型文件");
                    break;
            }
        }
        
        /// <summary>
        /// Pictures go through ImageCompressHelper instead of a plain copy. An empty returned path
        /// counts as failure, and every exit hides the loading indicator with a message.
        /// </summary>
        public static void AddOutsideImage(string fromPath)
        {
            LoadingManager.Show("图片导入中...");
            try
            {
                var newFile = ImageCompressHelper.CompressImageFileToPresentation(fromPath);
                if (newFile.Length > 0)
                {
                    PrepareEditorVM.Instance.AddNewShape(ShapeFactory.ImageShapeFromPresentation(newFile));
                    LoadingManager.HideDelay("图片导入成功");
                }
                else
                {
                    LoadingManager.HideDelay("图片导入失败");
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("图片导入失败"+e.ToString());
                LoadingManager.HideDelay("图片导入失败");
            }
        }
        public static void AddOutsideGif(string fromPath)
        {
            LoadingManager.Show("动图导入中...");
            try
            {
                // Only a non-null, non-empty path from the copy leads to a shape; anything else
                // reports failure.
                var newFile = FileManager.CopyFileToPresentation(fromPath);
                if (newFile != null && newFile.Length > 0)
                {
                    // The GIF shape is sized to 80% of the presentation's width and height; for
                    // example, a width of 1280 gives w = 1024.
                    var w = PrepareVM.Instance.Presentation.width * 0.8f;
                    var h = PrepareVM.Instance.Presentation.GetHeight() * 0.8f;
                    PrepareEditorVM.Instance.AddNewShape(ShapeFactory.GifShapeFromPresentation(newFile,w,h));
                    LoadingManager.HideDelay("动图导入成功");
                }
                else
                {
                    LoadingManager.HideDelay("动图导入失败");
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("动图导入失败" + e.ToString());
                LoadingManager.HideDelay("动图导入失败");
            }
        }
        public static void AddOutsideVideo(string fromPath)
        {
            LoadingManager.Show("视频导入中...");
            try
            {
                // Video uses String.IsNullOrEmpty for the same null-or-empty test that the GIF
                // path spells out.
                var newFile = FileManager.CopyFileToPresentation(fromPath);
                if (!String.IsNullOrEmpty(newFile))
                {
                    PrepareEditorVM.Instance.AddNewShape(ShapeFactory.VideoShapeFromPresentation(newFile));
                    LoadingManager.HideDelay("视频导入成功");
                }
                else
                {
                    LoadingManager.HideDelay("视频导入失败");
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("视频导入失败" + e.ToString());
                LoadingManager.HideDelay("视频导入失败");
            }
        }
        public static void AddOutsideAudio(string fromPath)
        {
            LoadingManager.Show("音频导入中...");
            try
            {
                // Audio copies the file unchanged, like GIF and video; only the picture path
                // compresses.
                var newFile = FileManager.CopyFileToPresentation(fromPath);
                if (newFile.Length > 0)
                {
                    PrepareEditorVM.Instance.AddNewShape(ShapeFactory.AudioShapeFromPresentation(newFile));
                    LoadingManager.HideDelay("音频导入成功");
                }
                else
                {
                    LoadingManager.HideDelay("音频导入失败");
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("音频导入失败" + e.ToString());
                LoadingManager.HideDelay("音频导入失败");
            }
        }
    }
}
