/*
 * Holds one column header's settings for a list view: a sort direction enum, plus a header model
 * whose width, sortable flag and sort direction raise change notifications through
 * RaisePropertyChanged when set.
 */
namespace DalviTra{
	
	
	/// <summary>
	/// Sort direction of a column; ASC is also the default value of an OrderMode that was never
	/// set.
	/// </summary>
	public enum SortEnum
	{
		ASC,
        DESC
    }
	
	
	public class ColumnHeaderData : BaseModel{
		
		private string name;
		
		/// <summary>
		/// head名
		/// </summary>
		public string Name
		{
			set { name = value; }
			get { return name; }
		}
		
		private double width;
		
		/// <summary>
		/// 宽度
		/// </summary>
		public double Width
		{
			set { width = value; RaisePropertyChanged("Width"); }
			get { return width; }
		}

        private bool isSort;

        /// <summary>
        /// 是否可排序
        /// </summary>
        public bool IsSort {
            set { isSort = value; RaisePropertyChanged("IsSort"); }
            get { return isSort; }
        }

        private SortEnum orderMode;

        /// <summary>
        /// 排序模式
        /// </summary>
        public SortEnum OrderMode {
            set { orderMode = value;RaisePropertyChanged("OrderMode"); }
            get { return orderMode; }
        }
    }
	
}
