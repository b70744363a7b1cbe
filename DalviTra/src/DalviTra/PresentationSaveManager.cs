/*
 * Saves presentations to their unpacked folder and exports them as .qj zip archives.
 * SavePresentationToDbAndDist writes the presentation JSON to a "data" file under unzip_path and
 * copies referenced resources in. It then deletes files and folders that no shape references,
 * rewrites the "resource" index JSON, and, for models that are not outside files, updates size,
 * sync state and version in the database. ExportPresentation asks for a target path and calls
 * ExportQjFileToZip, which writes the model itself as "ModelInfo" and then zips unzip_path, either
 * into an existing archive or as a new one. The Get...ResourceList methods walk slides and shapes
 * to collect every resource path, and that list decides what survives the cleanup.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DalviTra
{
    /// <summary>
    /// 课件保存处理类
    /// </summary>
    public class PresentationSaveManager
    {
        /// <summary>
        /// 导出课件
        /// </summary>
        /// <param name="presentationDbModel"></param>
        public static string ExportPresentation(PresentationDbModel presentationDbModel)
        {
            // Returns the final .qj path on success and null on cancel or failure; the loading
            // indicator shown here is hidden on each of the three exits.
            LogHelper.Log("导出课件" + presentationDbModel.unzip_path);
            LoadingManager.Show("正在导出课件...", true);
            //文件名
            string fileName = Path.GetFileNameWithoutExtension(presentationDbModel.name);
            // The extension is stripped from the model's name before suggesting a file name, so
            // "Lesson.pptx" is offered as "Lesson.qj".
            string toPath = FileManager.ExportFileByType(FileManager.LocalFileType.Dalvitra,fileName + ".qj");
            //如果不为空就导出
            if (!string.IsNullOrEmpty(toPath))
            {
                // The extension is forced onto the chosen path, so "out/lesson" becomes
                // "out/lesson.qj".
                if (!toPath.EndsWith(".qj"))
                    toPath = toPath + ".qj";
                bool exported = false;
                // ExportQjFileToZip calls finish before it returns, so exported is already set
                // when it is checked below; the message argument is ignored here.
                ExportQjFileToZip(presentationDbModel, toPath, (result, message) => exported = result);
                if (exported)
                {
                    LoadingManager.HideDelay("导出课件成功！");
                    return toPath;
                }
                LoadingManager.HideDelay("导出课件失败");
                return null;
            }
            // Cancelling the save dialog hides the indicator without any success or failure text.
            LoadingManager.Hide();
            return null;
        }



        /// <summary>
        /// 课件压缩成zip文件
        /// </summary>
        public static void ExportQjFileToZip(PresentationDbModel presentationDbModel,string toPath, Action<bool,string> finish = null)
        {
            try
            {
                // The app version is stamped on the model before it is serialised, so the
                // ModelInfo inside the archive carries it.
                presentationDbModel.app_version = GlobalConfig.VersionId;
                // ModelInfo is written into unzip_path itself, so it is zipped together with the
                // presentation files.
                FileManager.CreatFile(DataHelper.StringToBytes(fastJSON.JSON.ToJSON(presentationDbModel)), Path.Combine(presentationDbModel.unzip_path, "ModelInfo"));

                // zipped starts true and changes only on the new-archive branch; the result of
                // ZipUtil.ZipIncremental is not read, so an existing target always reports success
                // unless it throws.
                bool zipped = true;
                if (File.Exists(toPath))
                    ZipUtil.ZipIncremental(toPath, presentationDbModel.unzip_path);
                else
                    zipped = ZipUtils.ZipDirectory(presentationDbModel.unzip_path,toPath);
                //成功（压缩失败时报告失败）
                if (finish != null)
                    finish(zipped, zipped ? null : "课件压缩失败");
            }
            catch (Exception e)
            {
                // Any exception, including from writing ModelInfo, reaches the caller only through
                // finish with the exception message; without a callback it is swallowed.
                if (finish != null)
                    finish(false, e.Message);
            }
        }

        /// <summary>
        /// Does nothing for a null model. The files are always written first, and the database row
        /// is touched only when IsOutFile() is false.
        /// </summary>
        public static void SavePresentationToDbAndDist(PresentationDbModel presentationDbModel, Presentation presentation)
        {
            if (presentationDbModel == null)
                return;
            PresentationSaveManager.SavePresentationToDist(presentation, presentationDbModel);

            if (!presentationDbModel.IsOutFile())
            {
                
                // Size is in units of 1000 bytes, truncated: 2,500 bytes gives 2, and 800 bytes
                // gives 0, which the next check raises to 1 so the stored size is never zero.
                presentationDbModel.size = (int)(FileManager.GetDirectoryLength(presentationDbModel.unzip_path) / 1000);
                if(presentationDbModel.size == 0)
                {
                    presentationDbModel.size = 1;
                }
                // Every save marks the row as not synchronised, since the folder contents may have
                // changed.
                presentationDbModel.is_synchro = (int)PresentationSynchroEnum.NoSync;
                // Version is clamped to at least 1: 0 or a negative value becomes 1, and higher
                // values are kept.
                if(presentationDbModel.version <= 1)
                {
                    presentationDbModel.version = 1;
                }

                // The model is updated in the database only after its size, sync flag and version
                // are set.
                PresentationDbCommand.UpdatePresentaionToDb(presentationDbModel,false,true);
            }
        }

        /// <summary>
        /// 保存课件信息到本地
        /// </summary>
        public static void SavePresentationToDist(Presentation presentation,PresentationDbModel presentationDbModel)
        {
            // Without an unzip_path there is nowhere to write, so nothing is saved.
            if (string.IsNullOrEmpty(presentationDbModel.unzip_path))
                return;
            if (presentation != null)
            {
                // The content hash is refreshed before serialising, so the stored "data" file
                // carries the hash of what it contains.
                presentation.contentMd5 = presentation.GetNewContentMd5();
            }
            FileManager.CreatFile(DataHelper.StringToBytes(fastJSON.JSON.ToJSON(presentation)), Path.Combine(presentationDbModel.unzip_path, "data"));
            // A null presentation still leads to a "data" file being written, but the resource
            // copy, cleanup and index steps are skipped.
            if (presentation != null)
                SavePresentationResourses(presentation, presentationDbModel);

        }

        /// <summary>
        /// 保存资源
        /// </summary>
        /// <param name="presentation"></param>
        /// <param name="presentationDbModel"></param>
        public static void SavePresentationResourses(Presentation presentation, PresentationDbModel presentationDbModel)
        {
            // Paths can repeat here when several shapes use the same file; duplicates are harmless
            // because the list is only copied from and searched.
            List<string> resourceList = GetPresentationResourceList(presentation); //课件里面所有元素包含资源
            //把外部资源拷贝到指定目录
            foreach (var resource in resourceList)
            {
                if (string.IsNullOrEmpty(resource))
                    continue;
                // Entries ending in "/" are not copied as files, but they still count as
                // referenced when folders are pruned below.
                if (resource.EndsWith("/"))
                    continue;
                FileManager.CopyFileFromTempToPresentation(resource, false);
            }

            //课件包里面的文件
            List<string> localFilesNameList = FileManager.GetFileListFromDirectory(presentationDbModel.unzip_path);
            //课件包里面的目录
            List<string> localdirectoryNameList = FileManager.GetDirectoryListFromDirectory(presentationDbModel.unzip_path);

            //删除本地多余的文件文件夹
            for (int i = localFilesNameList.Count - 1; i >= 0; i--)
            {
                // The loop runs backwards so RemoveAt(i) does not shift entries not yet visited.
                // "data", "resource" and referenced files are kept; a file whose delete throws
                // also stays in the list, so the list ends as the files still on disk.
                var fileName = localFilesNameList[i];
                try
                {
                    if (fileName == "data")
                        continue;
                    if (fileName == "resource")
                        continue;
                    if (resourceList.Contains(fileName))
                        continue;

                    FileManager.DeleteFile(FileManager.GetPresentationPath(fileName));
                    localFilesNameList.RemoveAt(i);
                }
                catch
                {

                }
            }

            //删除本地无用文件夹
            for (int i = localdirectoryNameList.Count - 1; i >= 0; i--)
            {
                var directorName = localdirectoryNameList[i];
                try
                {
                    // A folder survives only if resourceList holds its name in exactly the form
                    // listed here; a delete that throws leaves it in the list.
                    if (resourceList.Contains(directorName))
                        continue;
                    Directory.Delete(FileManager.GetPresentationPath(directorName), true);
                    localdirectoryNameList.RemoveAt(i);
                }
                catch
                {
                }
            }
            presentationDbModel.ResetResourceInfo();
            // The list is copied so entries can be added and removed while walking it, but the
            // PresentationResource objects are shared, so the name trim below also changes the
            // model's entries.
            List<PresentationResource> oldResourceFileModelList = new List<PresentationResource>(presentationDbModel.resource);

            //剩余需要添加的资源
            List<PresentationResource> resourceModelList = new List<PresentationResource>();
            //去除文件
            foreach (var item in oldResourceFileModelList)
            {
                // Each index entry that matches a remaining local file or folder consumes that
                // match; unmatched entries are collected for removal. Example: index {data,
                // resource, a.png, old.mp3} and local files {data, resource, a.png, b.png} drop
                // old.mp3 and leave b.png to be added.
                item.name = item.name.Trim('/');
                if (localFilesNameList.Contains(item.name))//去除存在文件
                {
                    localFilesNameList.Remove(item.name);
                    continue;
                }
                // Folders are matched with a trailing "/" appended to the index name, while index
                // names themselves are stored with slashes trimmed.
                if (localdirectoryNameList.Contains(item.name + '/'))//去除存在文件夹
                {
                    localdirectoryNameList.Remove(item.name + '/');
                    continue;
                }
                resourceModelList.Add(item);
            }
            // Set when any entry is dropped or added; it decides below whether the "resource"
            // entry's url is cleared.
            bool hasChangeResourceInfo = false;
            //删除无用的资源文件
            if (resourceModelList.Count > 0)
            {
                hasChangeResourceInfo = true;
                foreach (var item in resourceModelList)
                {
                    oldResourceFileModelList.Remove(item);
                }
            }
            //添加额外文件
            foreach (var item in localFilesNameList)
            {
                hasChangeResourceInfo = true;
                oldResourceFileModelList.Add(new PresentationResource()
                {
                    name = item.Trim('/'),
                    type = ""
                });
            }
            //添加额外文件夹
            foreach (var item in localdirectoryNameList)
            {
                hasChangeResourceInfo = true;
                oldResourceFileModelList.Add(new PresentationResource()
                {
                    name = item.Trim('/'),
                    type = "directory"
                });
            }

            //重新给url里面赋值
            bool hasResouse = false;
            // The "data" entry's url is always cleared, while the "resource" entry's url is
            // cleared only when the index actually changed.
            foreach (var item in oldResourceFileModelList)
            {
                if (item.name == "data")
                {
                    item.url = "";
                }
                else if (item.name == "resource")
                {
                    hasResouse = true;
                    if (hasChangeResourceInfo)
                        item.url = "";
                }
            }
            // The index always lists the "resource" file itself, even if the old index did not.
            if (!hasResouse)
            {
                oldResourceFileModelList.Add(new PresentationResource()
                {
                    name = "resource",
                    type = ""
                });
            }
            //保存resource文件
            string path = Path.Combine(presentationDbModel.unzip_path, "resource");
            // The whole index is rewritten as JSON into the "resource" file, replacing the
            // previous content.
            FileManager.CreatFile(DataHelper.StringToBytes(fastJSON.JSON.ToJSON(oldResourceFileModelList)), path);
        }
        /// <summary>
        /// 获取课件资源
        /// </summary>
        public static List<string> GetPresentationResourceList(Presentation presentation)
        {
            // Flattens every slide's resources in slide order; a presentation with null slides
            // yields an empty list.
            List<string> returnList = new List<string>();
            if (presentation.slides != null)
            {
                foreach (var item in presentation.slides)
                {
                    returnList.AddRange(GetSlideResourceList(item));
                }
            }
            return returnList;
        }
        /// <summary>
        /// 获取页面资源
        /// </summary>
        public static List<string> GetSlideResourceList(Slide slide)
        {
            // Shape resources come first and the background image last; a null shapes list still
            // allows the background to be added.
            List<string> returnList = new List<string>();
            if (slide.shapes != null)
            {
                foreach (var item in slide.shapes)
                {
                    returnList.AddRange(GetShapeResourceList(item));
                }
            }
            if (!string.IsNullOrEmpty(slide.BackgroundImage))
                returnList.Add(slide.BackgroundImage);
            return returnList;
        }
        /// <summary>
        /// 获取页面上形状资源
        /// </summary>
        public static List<string> GetShapeResourceList(Shape shape)
        {
            // Each shape type contributes the paths its extension style holds; types not listed
            // add nothing.
            List<string> returnList = new List<string>();

            switch (shape.shapeType)
            {
                case ShapeType.msoAudio:
                    //都是本地音频
                    if (shape.media != null && shape.media.Length > 0)
                        returnList.Add(shape.media);
                    break;
                case ShapeType.msoVideo:
                    //都是本地视频
                    if (shape.media != null && shape.media.Length > 0)
                    {
                        returnList.Add(shape.media);
                        // The video snapshot is collected only when the video itself has media.
                        VideoExtStyle videoExtStyle = shape.extensionStyle as VideoExtStyle;
                        if (videoExtStyle != null && !string.IsNullOrEmpty(videoExtStyle.Snapshot)) //缩略图
                            returnList.Add(videoExtStyle.Snapshot);
                    }
                    break;
                case ShapeType.msoWord:
                    if (shape.extensionStyle != null)
                    {
                        var wordData = ((WordExtStyle)shape.extensionStyle).wordData;
                        if (wordData != null)
                        {
                            if (wordData.audio_url != null && wordData.audio_url.Length > 0)
                                returnList.Add(wordData.audio_url);
                            // Only the first sentence audio is collected, and only when it is
                            // non-empty.
                            if (wordData.sentence_audio_url != null && wordData.sentence_audio_url.Count > 0)
                            {
                                if (wordData.sentence_audio_url[0] != null && wordData.sentence_audio_url[0].Length > 0)
                                    returnList.Add(wordData.sentence_audio_url[0]);
                            }
                            if (wordData.image_local_path != null && wordData.image_local_path.Length > 0)
                                returnList.Add(wordData.image_local_path);
                        }
                    }
                    break;
                case ShapeType.msoBookReading:
                    // The book-reading, NetPad and Chinese-character branches cast extensionStyle
                    // without a null test. Book reading and NetPad add their value even when it is
                    // null or empty, and SavePresentationResourses skips such entries when
                    // copying.
                    BookReadingExtStyle bookReadingExtStyle = (BookReadingExtStyle)shape.extensionStyle;
                    returnList.Add(bookReadingExtStyle.directory);
                    break;
                case ShapeType.msoNetPad:
                    NetPadExtStyle netPadExtStyle = (NetPadExtStyle)shape.extensionStyle;
                    //视频不打包
                    returnList.Add(netPadExtStyle.thumbnail_local_path);
                    break;
                case ShapeType.msoChineseCharacter:
                    ChineseCharacterExtStyle chineseCharacterExtStyle = (ChineseCharacterExtStyle)shape.extensionStyle;
                    if (chineseCharacterExtStyle.Characters != null)
                    {
                        // Every character adds its animation file and each pinyin entry's audio,
                        // so one shape can add many paths.
                        foreach (var item in chineseCharacterExtStyle.Characters)
                        {
                            if (!string.IsNullOrEmpty(item.animation_local_path))
                                returnList.Add(item.animation_local_path);
                            if (item.pinyin != null)
                            {
                                foreach (var pinYin in item.pinyin)
                                {
                                    if (!string.IsNullOrEmpty(pinYin.audio_local_path))
                                        returnList.Add(pinYin.audio_local_path);
                                }
                            }
                        }
                    }
                    break;
                case ShapeType.msoPicture:
                    if (shape.media != null && shape.media.Length > 0)
                        returnList.Add(shape.media);
                    break;
                case ShapeType.msoGif:
                    if (shape.media != null && shape.media.Length > 0)
                        returnList.Add(shape.media);
                    break;
                case ShapeType.msoReading:
                    if (shape.extensionStyle != null)
                    {
                        // A reading page adds its page image plus each click area's audio.
                        var pageInfo = ((ReadingExtStyle)shape.extensionStyle).pageInfo;
                        if (pageInfo != null)
                        {
                            if (pageInfo.image_local_path != null && pageInfo.image_local_path.Length > 0)
                                returnList.Add(pageInfo.image_local_path);
                            if (pageInfo.click_data != null && pageInfo.click_data.Count > 0)
                            {
                                foreach (var item in pageInfo.click_data)
                                {
                                    if (item.audio_local_path != null && item.audio_local_path.Length > 0)
                                        returnList.Add(item.audio_local_path);
                                }
                            }
                        }
                    }
                    break;
                case ShapeType.msoExercise:
                    if (shape.extensionStyle != null)
                    {
                        // An exercise adds its title and content images plus each click area's
                        // audio_url.
                        var questionInfo = ((ExerciseExtStyle)shape.extensionStyle).questionInfo;
                        if (questionInfo != null)
                        {
                            if (questionInfo.title_image_local_path != null && questionInfo.title_image_local_path.Length > 0)
                                returnList.Add(questionInfo.title_image_local_path);
                            if (questionInfo.content_image_local_path != null && questionInfo.content_image_local_path.Length > 0)
                                returnList.Add(questionInfo.content_image_local_path);
                            List<ExerciseClickAreaModel> areaModel = questionInfo.area;
                            if (areaModel != null && areaModel.Count > 0)
                            {
                                foreach (var item in areaModel)
                                {
                                    if (item.audio_url != null && item.audio_url.Length > 0)
                                    {
                                        returnList.Add(item.audio_url);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case ShapeType.msoExerciseQ:
                    if (shape.extensionStyle != null)
                    {
                        // This question type adds at most one image and one audio path.
                        var questionInfo = ((ExerciseQExtStyle)shape.extensionStyle).questionInfo;
                        if (questionInfo != null)
                        {
                            if (!string.IsNullOrEmpty(questionInfo.image_local_path))
                                returnList.Add(questionInfo.image_local_path);
                            if (!string.IsNullOrEmpty(questionInfo.audio_local_path))
                                returnList.Add(questionInfo.audio_local_path);
                        }
                    }
                    break;
                case ShapeType.msoQuestionArrow:
                    if (shape.extensionStyle != null)
                    {
                        // Arrow and target shapes store their model directly as extensionStyle, so
                        // the cast is to the model type rather than an ExtStyle class.
                        QArrowModel qArrowModel = (QArrowModel)shape.extensionStyle;
                        if (!string.IsNullOrEmpty(qArrowModel.img_url))
                            returnList.Add(qArrowModel.img_url);
                    }
                    break;
                case ShapeType.msoQuestionTarget:
                    if (shape.extensionStyle != null)
                    {
                        QTargetModel qTargetModel = (QTargetModel)shape.extensionStyle;
                        if (!string.IsNullOrEmpty(qTargetModel.img_url))
                            returnList.Add(qTargetModel.img_url);
                    }
                    break;
                default:
                    break;
            }

            return returnList;
        }
    }
}
