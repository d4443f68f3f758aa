/*
 * Shows a child's milestones in a window whose DataContext is the given window model. Before that,
 * the window model receives the milestones model, and the supplied controller attaches itself,
 * binds commands and loads the child's data. Printing asks the user for a printer, then builds an
 * off-screen canvas with a plotter sized to the printable area and bound to the same model and
 * config. It prints that canvas as a single visual titled with the child's nickname.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// MilestonesWindowForm.xaml 的交互逻辑
    /// </summary>
    public partial class MilestonesWindowForm : Window
    {
        private MilestonesModel _milestonesModel;
        private MilestonesWindowModel _windowModel;

        private MilestonesWindowController _controller;
        private ConfigModel _config;

        /// <summary>
        /// 孩子
        /// </summary>
        private ChildModel _child;

        public MilestonesWindowForm(MilestonesWindowModel windowModel, MilestonesWindowController controller, MilestonesModel milestonesModel, ChildModel child, ConfigModel config)
        {
            InitializeComponent();

            _milestonesModel = milestonesModel;
            // The window model gets its milestones model before the controller loads data, and the
            // DataContext is set only after loading.
            windowModel.MilestonesModel = milestonesModel;

            _windowModel = windowModel;
            _child = child;
            _config = config;
            _controller = controller;

            _controller.SetView(this);
            _controller.LoadCommandBinding();
            _controller.LoadData(child);

            this.DataContext = windowModel;
        }

        public MilestonesWindowModel GetModel()
        {
            return _windowModel;
        }

        public ConfigModel GetConfig()
        {
            return _config;
        }


        #region 私有方法

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            PrintDialog pd = new PrintDialog();
            pd.PageRangeSelection = PageRangeSelection.AllPages;
            pd.UserPageRangeEnabled = false;
            Nullable<bool> showResult;
            showResult = pd.ShowDialog();
            if (showResult == true)
            {
                Visual printableWindow;
                printableWindow = CreatePrintableWindow(
                     pd.PrintableAreaWidth, pd.PrintableAreaHeight,
                     GetModel());

                pd.PrintVisual(printableWindow, "打印“" + _child.NickName + "”的成长里程碑");
            }
        }

        private Visual CreatePrintableWindow(double width, double height, MilestonesWindowModel model)
        {
            Canvas root = new Canvas();

            double margin = 20;

            double viewWidth = width;
            double viewHeight = height;

            // On a portrait page the plot is made landscape-shaped: for an 800 by 1100 area the
            // height becomes 600, then 20-unit margins on each side leave 760 by 560.
            if (viewWidth < viewHeight)
            {
                viewHeight = viewWidth * 0.75;
            }

            viewWidth = viewWidth - margin * 2;
            viewHeight = viewHeight - margin * 2;


            MilestonesWindowPlotter plotter = new MilestonesWindowPlotter();

            plotter.FontFamily = new FontFamily("Microsoft YaHei");
            plotter.Width = viewWidth;
            plotter.Height = viewHeight;
            plotter.DataContext = model;
            plotter.Config = _config;

            // The plot is centred: with the figures above, the top offset is (1100 - 560) / 2 =
            // 270 and the left offset is (800 - 760) / 2 = 20.
            var offset = (height - viewHeight) / 2;
            var offset2 = (width - viewWidth) / 2;
            plotter.Margin = new Thickness(offset2, offset, 0, 0);


            // The canvas is never shown on screen, so it is measured and arranged by hand; the
            // second pass, after the plotter is added, sizes it to the full printable area before
            // PrintVisual renders it.
            var size = new Size(viewWidth, viewHeight);
            root.Measure(size);
            root.Arrange(new Rect(new Point(), size));
            root.UpdateLayout();

            root.Children.Add(plotter);

            size = new Size(width, height);
            root.Measure(size);
            root.Arrange(new Rect(new Point(), size));
            root.UpdateLayout();

            return root;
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
