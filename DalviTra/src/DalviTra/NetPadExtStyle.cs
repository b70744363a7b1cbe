/*
 * Data models for net pad works and the replies that list, categorise and delete them.
 * NetPadExtStyle holds one work's fields. Its XmlElement names apply when a local list is written
 * through LocalNetPadDataModel. The reply classes nest as Root → Response (valid plus content) →
 * Content (paging numbers plus data) to mirror the reply layout. Category nodes form a tree with
 * selection and expansion state for display. Feedback models carry a description plus base64
 * images, and NePadLoadedResult reports whether a work finished loading.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace DalviTra
{
    public class NetPadExtStyle:ExtensionStyle
    {
        private string _thumbnail_url;
        private string _thumbnail_local_path;
        [XmlElement("id")]
        public int id { get; set; }

        [XmlElement("jurisdiction")]
        public String jurisdiction { get; set; }

        [XmlElement("sources")]
        public String sources { get; set; }

        /// <summary>
        /// The setter raises a change so a bound thumbnail refreshes when the URL or local path is
        /// filled in later.
        /// </summary>
        [XmlElement("thumbnail_url")]
        public string thumbnail_url {
            get { return _thumbnail_url; }
            set
            {
                _thumbnail_url = value;
                RaisePropertyChanged("thumbnail_url");
            }
        }
        [XmlElement("thumbnail_local_path")]
        public string thumbnail_local_path {
            get { return _thumbnail_local_path; }
            set
            {
                _thumbnail_local_path = value;
                RaisePropertyChanged("thumbnail_local_path");
            }
        }

        [XmlElement("author")]
        public string author { get; set; }

        [XmlElement("browse")]
        public int browse { get; set; }

        [XmlElement("create_at")]
        public String create_at { get; set; }

        [XmlElement("update_at")]
        public String update_at { get; set; }

        [XmlElement("summary")]
        public String summary { get; set; }

        /// <summary>
        /// The value is stored here but read and written through the public heading property below,
        /// which raises a change.
        /// </summary>
        [XmlElement("heading")]
        private string _heading { get; set; }
        public string heading
        {
            get { return _heading; }
            set
            {
                _heading = value;
                RaisePropertyChanged("heading");
            }
        }
    }

    /// <summary>
    /// XML layout of the local list: root element LocalNetPad, a NetPadList wrapper, and one
    /// NetPadModel element per work.
    /// </summary>
    [XmlRoot("LocalNetPad")]
    public class LocalNetPadDataModel
    {
        [XmlArray("NetPadList")]
        [XmlArrayItem("NetPadModel")]
        public List<NetPadExtStyle> NetPadList { get; set; }
    }


    /// <summary>
    /// One page of works together with its paging numbers; data holds the works on current_page.
    /// </summary>
    public class NetPadContent
    {
        public int next_page { get; set; }

        public int current_page { get; set; }

        public int last_page { get; set; }

        public int per_page { get; set; }

        public int total { get; set; }

        public List<NetPadExtStyle> data { get; set; }
    }

    /// <summary>
    /// valid is kept as a string, not a bool.
    /// </summary>
    public class NetPadResponse
    {
        public String valid { get; set; }

        public NetPadContent content { get; set; }
    }

    public class RootNetPadData
    {
        public NetPadResponse response { get; set; }
    }

    /// <summary>
    /// A node in the category tree; childrens holds sub-categories, and IsSelected and IsExpanded
    /// hold its display state.
    /// </summary>
    public class NetPadCategory : BaseModel
    {
        private String _name;
        private List<NetPadCategory> _childrens;
        private bool isSelected;

        private bool isExpanded;

        public String name {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("name");
            }
        }

        public bool is_root { get; set; }

        public int is_parent { get; set; }

        public int works_count { get; set; }

        public DateTime create_at { get; set; }

        public int orders { get; set; }

        public String parent_id { get; set; }

        public int state { get; set; }

        public String id { get; set; }

        public List<NetPadCategory> childrens {
            get { return _childrens; }
            set
            {
                _childrens = value;
                RaisePropertyChanged("childrens");
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");

            }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        public bool IsVisibleSelected
        {
            get
            {
                // True only for a selected leaf, meaning childrens is null or empty; a selected
                // parent returns false.
                return (childrens == null || childrens.Count == 0) && IsSelected;
            }
        }


    }


    /// <summary>
    /// Category reply: valid plus the top-level nodes, each carrying its own childrens.
    /// </summary>
    public class NetPadCategoryResponse
    {
        public String valid { get; set;}

        public List<NetPadCategory> content { get; set; }
    }


    public class RootNetPadCategory
    {
        public NetPadCategoryResponse response { get; set; }
    }


    /// <summary>
    /// Delete reply, where content is a plain string instead of a nested object.
    /// </summary>
    public class DeleteNetpadResponse
    {
        public string valid { get; set; }

        public string content { get; set; }
    }

    public class DeleteNetpadRoot
    {
        public DeleteNetpadResponse response { get; set; }
    }

    /// <summary>
    /// 反馈的图片Model
    /// </summary>
    public class FeedBackImageModel: BaseModel
    {
        private string name;
        private string imageData;

        /// <summary>
        /// 任意名称
        /// </summary>
        public string Name {
            get { return name; }
            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }
        /// <summary>
        /// image Base64
        /// </summary>
        public string ImageData
        {
            get { return imageData; }
            set {
                imageData = value;
                RaisePropertyChanged("ImageData");
            }
        }
    }

    /// <summary>
    /// 反馈信息Model
    /// </summary>
    public class FeedBackInfoModel : BaseModel
    {
        private string description;
        private ObservableCollection<FeedBackImageModel> imageDataList;

        /// <summary>
        /// The list starts empty rather than null, so images can be added right away; callers may
        /// still assign null afterwards.
        /// </summary>
        public FeedBackInfoModel()
        {
            ImageDataList = new ObservableCollection<FeedBackImageModel>();
        }
        /// <summary>
        /// 反馈描述
        /// </summary>
        public string Description {
            get { return description; }
            set
            {
                description = value;
                RaisePropertyChanged("Description");
            }
        }
        /// <summary>
        /// 反馈图片数据集合，允许null
        /// </summary>
        public ObservableCollection<FeedBackImageModel> ImageDataList {
            get { return imageDataList; }
            set
            {
                imageDataList = value;
                RaisePropertyChanged("ImageDataList");
            }
        }
    }

    /// <summary>
    /// 作品加载完成的结果
    /// </summary>
    public struct NePadLoadedResult
    {
        /// <summary>
        /// A struct, so a default value has IsSuccess false and id null.
        /// </summary>
        public bool IsSuccess { get; set; }

        public String id { get; set; }
    }
}
