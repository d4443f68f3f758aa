/*
 * Links the milestones window to its model: the controller keeps the view and passes a child to
 * the view's model for loading.
 */
namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 点击“发育指标”按钮后所弹出的窗口的控制器
    /// </summary>
    public class MilestonesWindowController
    {
        private MilestonesWindowForm _view;

        public MilestonesWindowController() { }

        public void SetView(MilestonesWindowForm view)
       {
           _view = view;
       }

        /// <summary>
        /// 加载绑定操作
        /// </summary>
        public void LoadCommandBinding()
        {
            
        }
        /// <summary>
        /// 装载发育指标数据
        /// </summary>
        /// <param name="child"></param>
        public void LoadData(ChildModel child)
        {
            // SetView must be called first; otherwise _view is null and this line throws
            // NullReferenceException.
            _view.GetModel().LoadData(child);
        }
    }
}
