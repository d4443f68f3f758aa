using System;
using System.Windows.Media.Imaging;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Every member has an empty body, so constructing this class or calling its methods creates or
    /// changes no document.
    /// </summary>
    public class CreateWordDoc
    {
        #region 构造函数
        public CreateWordDoc(String dotFileName, Boolean visible) {
        }

        private void CreateDoc(String dotFileName, Boolean visible) {
        }
        #endregion

        public void SetDocVisible(Boolean visible) {
        }

        public void ReplaceBookmarkText(String bookmarkName, Object value)
        {
        }

        public void ReplaceBookmarkImage(String bookmarkName, BitmapSource value)
        {
        }

        public void Dispose()
        {
        }
    }
}
