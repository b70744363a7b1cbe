namespace DalviTra
{
    /// <summary>
    /// 元素动画或页面动画（shapeId 为 -1）
    /// </summary>
    public class ZAnimation : BaseModel
    {
        public int shapeId { get; set; }

        /// <summary>
        /// 元素名称，用于动画列表显示
        /// </summary>
        public string shapeName { get; set; }

        /// <summary>
        /// 动画名称，用于动画列表显示
        /// </summary>
        public string typeName { get; set; }

        public AnimationType animationType { get; set; }

        public AnimationLocation animationLocation { get; set; }

        private AnimationDirection _animationDirection;
        public AnimationDirection animationDirection
        {
            get { return _animationDirection; }
            set
            {
                _animationDirection = value;
                RaisePropertyChanged("animationDirection");
            }
        }

        private AnimationCondition _animationCondition;
        /// <summary>
        /// 触发条件
        /// </summary>
        public AnimationCondition animationCondition
        {
            get { return _animationCondition; }
            set
            {
                _animationCondition = value;
                RaisePropertyChanged("animationCondition");
            }
        }

        private double _delay;
        /// <summary>
        /// 延迟，秒
        /// </summary>
        public double delay
        {
            get { return _delay; }
            set
            {
                _delay = value;
                RaisePropertyChanged("delay");
            }
        }

        private double _duration;
        /// <summary>
        /// 时长，秒
        /// </summary>
        public double duration
        {
            get { return _duration; }
            set
            {
                _duration = value;
                RaisePropertyChanged("duration");
            }
        }

        public string GetAnimationTypeName()
        {
            switch (animationType)
            {
                case AnimationType.MoveIn:
                    return "飞入";
                case AnimationType.MoveOut:
                    return "飞出";
                case AnimationType.Shake:
                    return "抖动";
                default:
                    return "无";
            }
        }
    }
}
