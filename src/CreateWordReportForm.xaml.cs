/*
 * Shows a dialog that holds the child, visit card, visit list view, growth comparison and
 * nutrition assessment it was built with, and hands them out through getters to a controller it
 * creates and wires to itself. Progress comes from the bound model's CreateStatus. Each change
 * reaches a PropertyChanged handler that toggles the OK and Cancel buttons and the progress bar.
 * On success it closes the dialog with a true result, and on failure it shows the error code and
 * description in a message box. Configuration is read from the owning main window, so Owner must
 * be set before it is requested.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// CreateWordReportForm.xaml 的交互逻辑
    /// </summary>
    public partial class CreateWordReportForm : Window
    {
        #region 私有变量
        /// <summary>
        /// 孩子
        /// </summary>
        private ChildModel _child;

        /// <summary>
        /// 访视卡
        /// </summary>
        private VisitCardModel _visitCard;

        /// <summary>
        /// 访视列表
        /// </summary>
        private ICollectionView _visitCardView;

        /// <summary>
        /// 成长对比信息
        /// </summary>
        private GrowthCompareModel _growthCompareResult;

        /// <summary>
        /// 营养评价
        /// </summary>
        private GrowthAssessmentModel _growthAssessment;

        /// <summary>
        /// Bound model created once per dialog; it is both the DataContext and the source of the
        /// CreateStatus, ErrorCode and ErrorDescription values that the status handler reads.
        /// </summary>
        private CreateWordReportModel _model;

        /// <summary>
        /// 界面控制器
        /// </summary>
        private CreateWordReportController _controller;

        #endregion 私有变量

        /// <param name="child"></param>
        /// <param name="growthCompareResult"></param>
        /// <param name="growthAssessment"></param>
        public CreateWordReportForm(ChildModel child,
            VisitCardModel visitCard, ICollectionView visitCardView,
            GrowthCompareModel growthCompareResult,
            GrowthAssessmentModel growthAssessment)
        {
            InitializeComponent();
            _child = child;
            _visitCard = visitCard;
            _visitCardView = visitCardView;
            _growthCompareResult = growthCompareResult;
            _growthAssessment = growthAssessment;

            // The model must exist before it becomes the DataContext and before the handler is
            // attached, because the handler reads _model on every change.
            _model = new CreateWordReportModel();
            this.DataContext = _model;
            _model.PropertyChanged += this.Model_PropertyChanged;

            // The controller gets this view before its command bindings are loaded, the same order
            // the main window's controller needs because it adds bindings to the view's
            // CommandBindings.
            _controller = new CreateWordReportController();
            _controller.SetView(this);
            _controller.LoadCommandBinding();
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only CreateStatus changes matter: status 0 is idle, 1 is generating, 2 is done and 3
            // is failed, and any other value returns and leaves the controls as they are.
            if (e.PropertyName == "CreateStatus")
            {
                string msg = "";
                switch (_model.CreateStatus)
                {
                    default:
                        return;
                    //未开始
                    case 0:
                        OkButton.IsEnabled = true;
                        CancelButton.IsEnabled = true;
                        CreateReportProgressBar.IsIndeterminate = false;
                        break;
                    //生成中
                    case 1:
                        OkButton.IsEnabled = false;
                        CancelButton.IsEnabled = false;
                        CreateReportProgressBar.IsIndeterminate = true;
                        break;
                    //生成成功
                    case 2:
                        OkButton.IsEnabled = false;
                        CancelButton.IsEnabled = true;
                        CreateReportProgressBar.IsIndeterminate = false;
                        // Setting DialogResult on a window opened with ShowDialog closes it and
                        // makes ShowDialog return true to the caller.
                        this.DialogResult = true;
                        break;
                    //生成失败
                    case 3:
                        OkButton.IsEnabled = true;
                        CancelButton.IsEnabled = true;
                        CreateReportProgressBar.IsIndeterminate = false;
                        // For example ErrorCode 5 with description "timeout" gives
                        // 生成报告失败！(5)timeout; both buttons are enabled again so the user can retry
                        // or leave.
                        msg = string.Format("生成报告失败！({0}){1}",
                            _model.ErrorCode, _model.ErrorDescription);
                        System.Windows.MessageBox.Show(msg, "信息提示",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                }
            }
        }

        #region 公共方法
        /// <summary>
        /// 获取界面绑定模型
        /// </summary>
        /// <returns></returns>
        public CreateWordReportModel GetModel()
        {
            return _model;
        }

        /// <summary>
        /// Child
        /// </summary>
        /// <returns></returns>
        public ChildModel GetChild()
        {
            return _child;
        }

        /// <summary>
        /// VisitCard
        /// </summary>
        /// <returns></returns>
        public VisitCardModel GetVisitCard()
        {
            return _visitCard;
        }

        public System.ComponentModel.ICollectionView GetVisitCardView()
        {
            return _visitCardView;
        }



        /// <summary>
        /// 获取成长对比信息
        /// </summary>
        /// <returns></returns>
        public GrowthCompareModel GetCompareResult()
        {
            return _growthCompareResult;
        }

        /// <summary>
        /// 获取营养评价数据
        /// </summary>
        /// <returns></returns>
        public GrowthAssessmentModel GetGrowthAssessment()
        {
            return _growthAssessment;
        }

        /// <summary>
        /// 获取配置
        /// </summary>
        /// <returns></returns>
        public ConfigModel GetConfig()
        {
            // Casts Owner to MainForm, so the dialog must be owned by the main window: another
            // owner type makes the cast throw, and with no owner the GetConfigModel call throws.
            MainForm owner = (MainForm)Owner;
            ConfigModel model = owner.GetConfigModel();
            return model;
        }
        #endregion 公共方法

        #region 私有方法

        /// <summary>
        /// Sex 1 shows 男孩 and every other value, including 0, shows 女孩, followed by the nickname;
        /// both dates use the current culture's short date format.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //基本信息
            ChildInfoTextBox.Text = (_child.Sex == 1) ? "男孩:" : "女孩:";
            ChildInfoTextBox.Text += _child.NickName;

            MeasureDateTextBox.Text = _visitCard.MeasureDate.ToShortDateString();
            CurrentDateTextBox.Text = DateTime.Now.ToShortDateString();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 在此事件中通过改变窗口的数据为null，目的是断掉
        /// 数据绑定，让数据还原为代码给初始化的数据，而不是
        /// 数据绑定赋的值.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            this.DataContext = null;
        }


        #endregion 私有方法
    }
}
