using DalviTra.PPTParse;
using System;

namespace DalviTra
{
    /// <summary>
    /// PPT导入：后台解析PPT到课件目录，主窗口显示进度，结束后回调是否成功
    /// </summary>
    public class PPTParseVM
    {
        public static readonly PPTParseVM Instance = new PPTParseVM();

        /// <summary>
        /// 解析PPT，课件数据和资源写到unzipPath
        /// </summary>
        /// <param name="pptPath">PPT路径</param>
        /// <param name="unzipPath">课件目录</param>
        /// <param name="finish">是否成功</param>
        public void ParsePPT(string pptPath, string unzipPath, Action<bool> finish)
        {
            PPTParseManager.AsynParsePPT(pptPath, unzipPath, (presentation) =>
            {
                //另一个PPT还在导入时，不关闭它的进度
                if (PPTParseManager.Status == PPTParseStatus.NotBegin)
                {
                    MainWindowVM.Instance.ShowProgress(100);
                }
                if (presentation == null)
                {
                    TipManager.Tips("PPT导入失败");
                }
                finish?.Invoke(presentation != null);
            });
        }
    }
}
