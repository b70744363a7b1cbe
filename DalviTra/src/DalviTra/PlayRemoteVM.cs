using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// 上课页面上手机遥控发来的内容：图片、奖励、语音测评，以及手机连接状态的提示
    /// </summary>
    public class PlayRemoteVM : BaseVM
    {
        public static PlayRemoteVM Instance = new PlayRemoteVM();

        //正在语音测评的文字
        string voiceText;

        public PlayRemoteVM()
        {
            //注册消息接受
            Register(new List<ushort>
            {
                DalviTraMsgConst.OnGetRemoteOperationPicture,
                DalviTraMsgConst.OnGetRemoteRewardStudent,
                DalviTraMsgConst.OnConnectedStateChange,
                DalviTraMsgConst.OnSetVoicePageIndex,
                DalviTraMsgConst.OnGetCoursewareEvalResult,
                DalviTraMsgConst.OnShowOrHideVoiceEvaluationPage,
                MsgID.ChangePage
            });
        }

        string pictureUrl;
        /// <summary>
        /// 手机发来的图片地址，为空时不显示
        /// </summary>
        public string PictureUrl
        {
            get { return pictureUrl; }
            set { pictureUrl = value; RaisePropertyChanged("PictureUrl"); }
        }

        RelayCommand closePicture;
        /// <summary>
        /// 关闭手机发来的图片
        /// </summary>
        public RelayCommand ClosePicture
        {
            get { return closePicture ?? (closePicture = new RelayCommand(() => PictureUrl = null)); }
        }

        string rewardText;
        /// <summary>
        /// 奖励提示的文字
        /// </summary>
        public string RewardText
        {
            get { return rewardText; }
            set { rewardText = value; RaisePropertyChanged("RewardText"); }
        }

        bool ifShowReward;
        /// <summary>
        /// 是否显示奖励提示，提示框显示几秒后自己关闭
        /// </summary>
        public bool IfShowReward
        {
            get { return ifShowReward; }
            set { ifShowReward = value; RaisePropertyChanged("IfShowReward"); }
        }

        TextRange voiceTextRange;
        /// <summary>
        /// 语音测评的文字（评测后按结果着色），为空时不显示
        /// </summary>
        public TextRange VoiceTextRange
        {
            get { return voiceTextRange; }
            set { voiceTextRange = value; RaisePropertyChanged("VoiceTextRange"); }
        }

        double? voiceScore;
        /// <summary>
        /// 语音测评的得分（百分制），未评测时为空
        /// </summary>
        public double? VoiceScore
        {
            get { return voiceScore; }
            set { voiceScore = value; RaisePropertyChanged("VoiceScore"); }
        }

        //接受消息
        public override void ProcessEvent(MsgBase msg)
        {
            switch (msg.msgId)
            {
                //手机发来图片
                case DalviTraMsgConst.OnGetRemoteOperationPicture:
                    PictureUrl = (string)msg.data;
                    break;

                //奖励学生
                case DalviTraMsgConst.OnGetRemoteRewardStudent:
                    RequestRewardStudentModel reward = (RequestRewardStudentModel)msg.data;
                    RewardText = $"{reward.sname} 获得 {reward.reward_type_name} ×{reward.reward_count}";
                    IfShowReward = true;
                    break;

                //手机连接或断开
                case DalviTraMsgConst.OnConnectedStateChange:
                    TipManager.Tips((bool)msg.data ? "手机已连接" : "手机已断开连接");
                    break;

                //语音测评：显示本页的一个测评文本框的文字
                case DalviTraMsgConst.OnSetVoicePageIndex:
                    Slide slide = PrepareEditorVM.Instance == null ? null : PrepareEditorVM.Instance.Slide;
                    Shape shape = slide == null ? null : slide.GetVoiceEvaluationList().Find(s => s.id == (int)msg.data);
                    if (shape != null)
                    {
                        voiceText = (RtfHelper.RtfToString(shape.TextRange.Rtf) ?? "").Trim();
                        VoiceTextRange = new TextRange { Rtf = RtfHelper.GetMutiColorRtf(voiceText, 60, new List<string>(), new List<SubTextRange>(), "微软雅黑") };
                        VoiceScore = null;
                    }
                    break;

                //语音测评结果：文字按结果着色，显示得分
                case DalviTraMsgConst.OnGetCoursewareEvalResult:
                    YZSModel yzs = msg.data as YZSModel;
                    if (yzs != null && VoiceTextRange != null)
                    {
                        VoiceTextRange = new TextRange { Rtf = yzs.GetRtf(voiceText) };
                        VoiceScore = yzs.score;
                    }
                    break;

                //关闭语音测评
                case DalviTraMsgConst.OnShowOrHideVoiceEvaluationPage:
                    VoiceTextRange = null;
                    VoiceScore = null;
                    break;

                //离开上课页面时关闭图片和语音测评
                case MsgID.ChangePage:
                    if (((PageChangeMessage)msg.data).NewPage != PageType.PlayPage)
                    {
                        PictureUrl = null;
                        VoiceTextRange = null;
                    }
                    break;
            }
        }
    }
}
