using System;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;

namespace DalviTra.Tests
{
    /// <summary>
    /// The play page's receivers of the phone's picture, reward, voice evaluation and connection state (PlayRemoteVM): each
    /// command goes through CommunicationManager.HandleRequestMsg (what the dispatcher runs on the play page) and the state
    /// through its connection handler. PrepareEditorVM's constructor and Slide setter load WPF, so the test puts the playing
    /// slide in the field of an uninitialized PrepareEditorVM.
    /// </summary>
    public class Issue17PhoneShowTests : IDisposable
    {
        static void Call(string name, params object[] args)
        {
            typeof(CommunicationManager).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        static void Handle(string command, long time, string extra)
        {
            Call("HandleRequestMsg", "{\"base_info\":{\"command\":\"req." + command + "\",\"send_time_miles\":" + time + "}" + extra + "}");
        }

        [Fact]
        public void EachPhoneCommandReachesItsReceiverOnThePlayPage()
        {
            new MainWindowVM();
            var slide = SlideFactory.BlankSlide();
            var shape = ShapeFactory.BlankTextShape("Good morning");
            shape.TextRange.IfVoiceEvaluation = true;
            slide.shapes.Add(shape);
            var editor = (PrepareEditorVM)FormatterServices.GetUninitializedObject(typeof(PrepareEditorVM));
            typeof(PrepareEditorVM).GetField("slide", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, slide);
            PrepareEditorVM.Instance = editor;
            var vm = PlayRemoteVM.Instance;
            var result = new RequestVideoTextResultModel { yzsdata = "{\"score\":85.4,\"lines\":[{\"sample\":\"Good morning\",\"words\":[{\"text\":\"Good\",\"type\":1,\"score\":9},{\"text\":\"morning\",\"type\":2}]}]}" };
            var yzs = result.yzsdata.Replace("\"", "\\\"");

            Handle("media.syncimage", 1701, ",\"image_url\":\"http://127.0.0.1/a.png\"");
            Assert.Equal("http://127.0.0.1/a.png", vm.PictureUrl);
            vm.ClosePicture.Execute(null);
            Assert.Null(vm.PictureUrl);

            Handle("reward.rewardstudent", 1702, ",\"sname\":\"小明\",\"reward_type_name\":\"小红花\",\"reward_count\":2");
            Assert.Equal("小明 获得 小红花 ×2", vm.RewardText);
            Assert.True(vm.IfShowReward);

            Handle("oral.finishoraltest", 1703, ",\"yzsdata\":\"" + yzs + "\"");
            Assert.Null(vm.VoiceTextRange);
            Handle("oral.showdetailpage", 1704, ",\"id\":" + shape.id);
            Assert.Equal("Good morning", RtfHelper.RtfToString(vm.VoiceTextRange?.Rtf));
            Assert.Null(vm.VoiceScore);
            Handle("oral.finishoraltest", 1705, ",\"yzsdata\":\"" + yzs + "\"");
            Assert.Equal(result.yzs.GetRtf("Good morning"), vm.VoiceTextRange.Rtf);
            Assert.Contains("{\\cf3 morning}", vm.VoiceTextRange.Rtf);
            Assert.Equal(85.4, vm.VoiceScore);
            Handle("oral.closedetailpage", 1706, "");
            Assert.Null(vm.VoiceTextRange);

            Call("Instance_NotifyConnectionStateEvent", true);
            Assert.Equal("手机已连接", MainWindowVM.Instance.TipText);
            Call("Instance_NotifyConnectionStateEvent", false);
            Assert.Equal("手机已断开连接", MainWindowVM.Instance.TipText);
        }

        public void Dispose()
        {
            PrepareEditorVM.Instance = null;
            MainWindowVM.Instance.TipText = null;
        }
    }
}
