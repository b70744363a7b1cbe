using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalviTra
{
    /// <summary>
    /// 书本资源对话框（BookResourceDialogView）的VM：教材分类、选用教材、书页，
    /// 把书页的习题、原图、点读和音视频插入当前页
    /// </summary>
    public class BookResourceDialogManagerVM : BaseVM
    {
        private static readonly string[] Grades = { "一", "二", "三", "四", "五", "六", "七", "八", "九" };

        public BookResourceDialogManagerVM()
        {
            Register(new List<ushort>() {
                (ushort)ExerciseQuestionEvents.SetSelectBookList,
                (ushort)ExerciseQuestionEvents.SetBookTypeList,
                (ushort)ExerciseQuestionEvents.AddBook,
                (ushort)ExerciseQuestionEvents.DelBook,
                (ushort)ExerciseQuestionEvents.ClearList,
                (ushort)ExerciseQuestionEvents.Select,
                (ushort)ExerciseQuestionEvents.ShowBook,
                (ushort)ExerciseQuestionEvents.HideBook,
            });
        }

        public override void ProcessEvent(MsgBase msg)
        {
            switch ((ExerciseQuestionEvents)msg.msgId)
            {
                case ExerciseQuestionEvents.ShowBook:
                    IsShow = true;
                    if (BookTypeList == null)
                    {
                        LoadBooks();
                    }
                    break;
                case ExerciseQuestionEvents.HideBook:
                    IsShow = false;
                    break;
                case ExerciseQuestionEvents.SetBookTypeList:
                    BookTypeList = msg.data as List<ExerciseBookTypeModel>;
                    foreach (var book in BookTypeList.SelectMany(p => p.books))
                    {
                        book.BookGrade = (book.grade_id > 0 && book.grade_id <= Grades.Length ? Grades[book.grade_id - 1] + "年级" : "") + (book.volume == 1 ? "上册" : book.volume == 2 ? "下册" : "");
                    }
                    MarkPicked();
                    //先显示选用了教材的分类
                    CurrentBookType = BookTypeList.FirstOrDefault(p => p.books.Any(b => b.IfPicked)) ?? BookTypeList.FirstOrDefault();
                    break;
                case ExerciseQuestionEvents.SetSelectBookList:
                    SelectBookList = msg.data as List<ExerciseBookModel>;
                    MarkPicked();
                    break;
                case ExerciseQuestionEvents.AddBook:
                case ExerciseQuestionEvents.DelBook:
                    var picked = msg.data as ExerciseBookModel;
                    bool ifAdd = msg.msgId == (ushort)ExerciseQuestionEvents.AddBook;
                    HttpHelper.Post(HttpParam.SubmitTeacherBookMapping(picked.id, ifAdd), (str, response) =>
                    {
                        picked.IfPicked = ifAdd;
                        SelectBookList.RemoveAll(p => p.id == picked.id);
                        if (ifAdd)
                        {
                            SelectBookList.Add(picked);
                        }
                    }, (str, response) =>
                    {
                        //选用失败：勾选框回到原来的状态
                        picked.IfPicked = !ifAdd;
                    }, true);
                    break;
                case ExerciseQuestionEvents.ClearList:
                    PageList = null;
                    currentPage = null;
                    RaisePropertyChanged("CurrentPage");
                    ImgQuestions = null;
                    ReadingPages = null;
                    break;
                case ExerciseQuestionEvents.Select:
                    if (msg.data is ExerciseBookModel)
                    {
                        SelectBook(msg.data as ExerciseBookModel);
                    }
                    else if (msg.data is ExerciseBookPageModel)
                    {
                        SelectPage(msg.data as ExerciseBookPageModel);
                    }
                    break;
            }
        }

        /// <summary>
        /// 请求教材分类和老师选用的教材
        /// </summary>
        private void LoadBooks()
        {
            HttpHelper.Post(HttpParam.GetBooksGroupByType(), (str, response) =>
            {
                Send((ushort)ExerciseQuestionEvents.SetBookTypeList, response.GetListData<ExerciseBookTypeModel>());
            });
            HttpHelper.Post(HttpParam.GetTeacherSelectedBooks(), (str, response) =>
            {
                Send((ushort)ExerciseQuestionEvents.SetSelectBookList, response.GetListData<ExerciseBookModel>());
            });
        }

        /// <summary>
        /// 标出老师选用的教材
        /// </summary>
        private void MarkPicked()
        {
            if (BookTypeList != null && SelectBookList != null)
            {
                foreach (var book in BookTypeList.SelectMany(p => p.books))
                {
                    book.IfPicked = SelectBookList.Any(p => p.id == book.id);
                }
            }
        }

        /// <summary>
        /// 选中教材：请求它的书页和点读页
        /// </summary>
        private void SelectBook(ExerciseBookModel book)
        {
            currentBook = book;
            RaisePropertyChanged("CurrentBook");
            Send((ushort)ExerciseQuestionEvents.ClearList);
            HttpHelper.Post(HttpParam.GetBookPages(book.id), (str, response) =>
            {
                if (book == currentBook)
                {
                    PageList = response.GetListData<ExerciseBookPageModel>();
                }
            });
            HttpHelper.Get(HttpParam.GetBookInfo(book.grade_id, book.volume, book.book_type), (str, response) =>
            {
                if (book == currentBook)
                {
                    ReadingPages = fastJSON.JSON.ToObject<List<PageModel>>(str);
                }
            });
        }

        /// <summary>
        /// 选中书页：请求它在原图上的习题
        /// </summary>
        private void SelectPage(ExerciseBookPageModel page)
        {
            currentPage = page;
            RaisePropertyChanged("CurrentPage");
            ImgQuestions = null;
            HttpHelper.Post(HttpParam.GetBookPageImgQuestions(page.id), (str, response) =>
            {
                if (page == currentPage)
                {
                    ImgQuestions = response.GetListData<ExerciseQuestionModel>();
                }
            });
        }

        /// <summary>
        /// 用ShapeFactory生成形状，下载完成后加入当前页，加载框显示下载进度
        /// </summary>
        private void Insert<T>(List<T> list, Action<T, Action<Shape>, Action<int, int>> build, string name)
        {
            if (list == null || list.Count == 0)
            {
                TipManager.Tips("本页没有" + name);
                return;
            }
            Send((ushort)ExerciseQuestionEvents.HideBook);
            LoadingManager.Show("正在下载" + name + "(0%)", false);
            int finished = 0;
            foreach (T item in list)
            {
                build(item, shape =>
                {
                    if (shape != null)
                    {
                        PrepareEditorVM.Instance.AddNewShape(shape);
                    }
                    if (++finished == list.Count)
                    {
                        LoadingManager.HideDelay(name + (shape != null ? "下载成功" : "下载失败"));
                    }
                }, (current, total) => LoadingManager.Change("正在下载" + name + "(" + current * 100 / total + "%)"));
            }
        }

        private bool isShow;
        /// <summary>
        /// 是否显示对话框
        /// </summary>
        public bool IsShow
        {
            get { return isShow; }
            set { isShow = value; RaisePropertyChanged("IsShow"); }
        }

        private List<ExerciseBookTypeModel> bookTypeList;
        /// <summary>
        /// 教材分类
        /// </summary>
        public List<ExerciseBookTypeModel> BookTypeList
        {
            get { return bookTypeList; }
            set { bookTypeList = value; RaisePropertyChanged("BookTypeList"); }
        }

        private ExerciseBookTypeModel currentBookType;
        public ExerciseBookTypeModel CurrentBookType
        {
            get { return currentBookType; }
            set { currentBookType = value; RaisePropertyChanged("CurrentBookType"); }
        }

        /// <summary>
        /// 老师选用的教材
        /// </summary>
        public List<ExerciseBookModel> SelectBookList { get; private set; } = new List<ExerciseBookModel>();

        private ExerciseBookModel currentBook;
        public ExerciseBookModel CurrentBook
        {
            get { return currentBook; }
            set
            {
                if (value != null && value != currentBook)
                {
                    Send((ushort)ExerciseQuestionEvents.Select, value);
                }
            }
        }

        private List<ExerciseBookPageModel> pageList;
        /// <summary>
        /// 选中教材的书页
        /// </summary>
        public List<ExerciseBookPageModel> PageList
        {
            get { return pageList; }
            set { pageList = value; RaisePropertyChanged("PageList"); }
        }

        private ExerciseBookPageModel currentPage;
        public ExerciseBookPageModel CurrentPage
        {
            get { return currentPage; }
            set
            {
                if (value != null && value != currentPage)
                {
                    Send((ushort)ExerciseQuestionEvents.Select, value);
                }
            }
        }

        private List<ExerciseQuestionModel> imgQuestions;
        /// <summary>
        /// 选中书页在原图上的习题
        /// </summary>
        public List<ExerciseQuestionModel> ImgQuestions
        {
            get { return imgQuestions; }
            set { imgQuestions = value; RaisePropertyChanged("ResourceList"); }
        }

        /// <summary>
        /// 选中教材的点读页，第n页为 natural_code 为n的书页
        /// </summary>
        public List<PageModel> ReadingPages { get; set; }

        public PageModel ReadingPage
        {
            get { return CurrentPage != null && CurrentPage.natural_code > 0 && ReadingPages?.Count >= CurrentPage.natural_code ? ReadingPages[CurrentPage.natural_code - 1] : null; }
        }

        private string resourceType = "音频";
        /// <summary>
        /// 资源列表显示的种类：音频、视频、标题
        /// </summary>
        public string ResourceType
        {
            get { return resourceType; }
            set { resourceType = value; RaisePropertyChanged("ResourceList"); }
        }

        /// <summary>
        /// 选中书页的音频、视频（书页内容和习题讲解中的），或习题的题干图
        /// </summary>
        public List<string> ResourceList
        {
            get
            {
                if (CurrentPage == null)
                {
                    return null;
                }
                if (ResourceType == "标题")
                {
                    return ImgQuestions?.Select(p => p.title_image_url).Where(p => !string.IsNullOrEmpty(p)).ToList();
                }
                var type = ResourceType == "视频" ? FileManager.LocalFileType.Video : FileManager.LocalFileType.Audio;
                return new[] { CurrentPage.content }.Concat((CurrentPage.questions ?? new List<ExerciseQModel>()).Select(p => p.audio_url))
                    .Where(p => FileManager.GetFileType(p) == type).Distinct().ToList();
            }
        }

        private RelayCommand<ExerciseBookModel> pickCommand;
        /// <summary>
        /// 选用或不再选用教材
        /// </summary>
        public RelayCommand<ExerciseBookModel> PickCommand
        {
            get { return pickCommand ?? (pickCommand = new RelayCommand<ExerciseBookModel>(book => Send((ushort)(book.IfPicked ? ExerciseQuestionEvents.DelBook : ExerciseQuestionEvents.AddBook), book))); }
        }

        private RelayCommand<string> resourceTypeCommand;
        public RelayCommand<string> ResourceTypeCommand
        {
            get { return resourceTypeCommand ?? (resourceTypeCommand = new RelayCommand<string>(type => ResourceType = type)); }
        }

        private RelayCommand insertImageCommand;
        /// <summary>
        /// 插入书页原图
        /// </summary>
        public RelayCommand InsertImageCommand
        {
            get
            {
                return insertImageCommand ?? (insertImageCommand = new RelayCommand(() =>
                {
                    if (ReadingPage == null)
                    {
                        TipManager.Tips("本页没有原图");
                        return;
                    }
                    Send((ushort)ExerciseQuestionEvents.HideBook);
                    ShapeFactory.ImageShapeWithUrl(ReadingPage.image_url);
                }));
            }
        }

        private RelayCommand insertReadingCommand;
        /// <summary>
        /// 插入点读
        /// </summary>
        public RelayCommand InsertReadingCommand
        {
            get { return insertReadingCommand ?? (insertReadingCommand = new RelayCommand(() => Insert(ReadingPage == null ? null : new List<PageModel> { ReadingPage }, ShapeFactory.ReadingShape, "点读"))); }
        }

        private RelayCommand insertExerciseCommand;
        /// <summary>
        /// 插入书页原图上的习题（作业习题原版）
        /// </summary>
        public RelayCommand InsertExerciseCommand
        {
            get { return insertExerciseCommand ?? (insertExerciseCommand = new RelayCommand(() => Insert(ImgQuestions, ShapeFactory.ExerciseShape, "原版习题"))); }
        }

        private RelayCommand insertExerciseQCommand;
        /// <summary>
        /// 插入书页的习题（习题Q化）
        /// </summary>
        public RelayCommand InsertExerciseQCommand
        {
            get { return insertExerciseQCommand ?? (insertExerciseQCommand = new RelayCommand(() => Insert(CurrentPage?.questions, ShapeFactory.ExerciseQShape, "习题"))); }
        }

        private RelayCommand<string> insertResourceCommand;
        /// <summary>
        /// 插入资源列表中的音频、视频或题干图
        /// </summary>
        public RelayCommand<string> InsertResourceCommand
        {
            get
            {
                return insertResourceCommand ?? (insertResourceCommand = new RelayCommand<string>(url =>
                {
                    Send((ushort)ExerciseQuestionEvents.HideBook);
                    if (ResourceType == "标题")
                    {
                        ShapeFactory.ImageShapeWithUrl(url);
                    }
                    else if (ResourceType == "视频")
                    {
                        ShapeFactory.VideoShapeWithUrl(url);
                    }
                    else
                    {
                        ShapeFactory.AudioShapeWithUrl(url);
                    }
                }));
            }
        }
    }
}
