using fastJSON;
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace DalviTra
{
    /// <summary>
    /// 打开课件：读取课件目录中的内容，打开外部的 .qj 课件或 PPT（不进本地课件库，没有课件Id）
    /// </summary>
    public class OpenPresentationManager
    {
        public static OpenPresentationManager Instance = new OpenPresentationManager();

        /// <summary>
        /// 读取课件目录下的 data；新建的课件还没有 data，得到只有一页空白页的课件
        /// </summary>
        public Presentation GetPresentationFromPath(string path)
        {
            Presentation presentation = null;
            string dataPath = Path.Combine(path ?? string.Empty, "data");
            if (FileManager.IsFileExist(dataPath))
            {
                try
                {
                    presentation = JSON.ToObject<Presentation>(FileManager.ReadFile(dataPath));
                }
                catch (Exception e)
                {
                    LogHelper.Log("课件内容读取失败：" + dataPath);
                    LogHelper.Log(e);
                }
            }
            if (presentation == null)
            {
                presentation = new Presentation() { version = 1, width = 960, ratio = 16f / 9 };
                presentation.slides = new ObservableCollection<Slide>() { SlideFactory.BlankSlide() };
                presentation.contentMd5 = presentation.GetNewContentMd5();
            }
            if (presentation.slides == null)
            {
                presentation.slides = new ObservableCollection<Slide>();
            }
            if (presentation.slides.Count == 0)
            {
                presentation.slides.Add(SlideFactory.BlankSlide());
            }
            return presentation;
        }

        /// <summary>
        /// 打开外部的 .qj 课件：解压到缓存目录后打开，保存时写回这个 .qj（zip_path）
        /// </summary>
        /// <param name="path">.qj 文件</param>
        /// <param name="ifEdit">在编辑界面打开，否则上课</param>
        /// <param name="ifShowLoading">解压时是否显示加载框</param>
        public void OpenQj(string path, bool ifEdit, bool ifShowLoading = true)
        {
            if (ifShowLoading)
            {
                LoadingManager.Show("课件导入中...", false);
            }
            string unzipPath = FileManager.GetQjCachePath(TimeHelper.GetTimeStamp(false).ToString());
            bool ifSuccess = false;
            AsynHelper.AsynDo(() =>
            {
                try
                {
                    ZipUtil.Unzip(path, unzipPath);
                    ifSuccess = true;
                }
                catch (Exception e)
                {
                    LogHelper.Log("打开外部课件失败：" + path);
                    LogHelper.Log(e);
                }
            }, () =>
            {
                if (!ifSuccess)
                {
                    LoadingManager.HideDelay("课件已经损坏！");
                    return;
                }
                if (ifShowLoading)
                {
                    LoadingManager.Hide();
                }
                Open(new PresentationDbModel() { name = Path.GetFileNameWithoutExtension(path), unzip_path = unzipPath, zip_path = path }, ifEdit ? PageType.PreparePage : PageType.PlayPage);
            });
        }

        /// <summary>
        /// 打开外部的 PPT：转换到缓存目录后编辑，保存时询问是否保存成 .qj 课件（zip_path 为空）
        /// </summary>
        public void OpenPPT(string path)
        {
            string unzipPath = FileManager.GetQjCachePath(TimeHelper.GetTimeStamp(false).ToString());
            PPTParseVM.Instance.ParsePPT(path, unzipPath, ifSuccess =>
            {
                if (ifSuccess)
                {
                    Open(new PresentationDbModel() { name = Path.GetFileNameWithoutExtension(path), unzip_path = unzipPath }, PageType.PreparePage);
                }
            });
        }

        static void Open(PresentationDbModel model, PageType page)
        {
            PrepareVM.Instance.PresentationDbModel = model;
            if (MainWindowVM.Instance.CurrentPage != page)
            {
                MainWindowVM.Instance.CurrentPage = page;
            }
        }
    }
}
