/*
 * Connects the main window's menu commands to handlers and polls the database connection state on
 * a timer. After SetView, LoadCommandBinding registers each command on the view's CommandBindings,
 * so the view must be set first. Each CanExecute handler marks the event handled, and all but the
 * export one simply allow execution. Executed handlers open owned modal dialogs that share the
 * view's config model, and refresh the child list or the food views only when the dialog returns
 * true. The timer triggers a connection check once at start and then every ten minutes until
 * stopped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;


namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 主界面控制器
    /// </summary>
    public class MainFormController
    {
        /// <summary>
        /// View
        /// </summary>
        private MainForm _view;

        /// <summary>
        /// 定时检测服务连接状态
        /// </summary>
        private DispatcherTimer _dispatcherTimer;

        #region 构造方法
        public MainFormController()
        {
        }

        #endregion 构造方法

        #region 公共方法

        /// <summary>
        /// 设置界面
        /// </summary>
        /// <param name="view"></param>
        public void SetView(MainForm view)
        {
            _view = view;
        }

        /// <summary>
        /// 获取界面
        /// </summary>
        /// <returns></returns>
        public MainForm GetView()
        {
            return _view;
        }

        /// <summary>
        /// 增加命令绑定
        /// </summary>
        public void LoadCommandBinding()
        {
            #region 增加退出系统命令绑定
            {
                // Each binding pairs a routed command with its Executed and CanExecute handlers on
                // the main window, so the command is handled wherever it is raised inside that
                // window.
                _view.CommandBindings.Add(new CommandBinding(
                    GrowthCurveCommands.ExitSystem,
                    this.OnExitSystemExecuted,
                    this.OnExitSystemCanExecuted));
            }
            #endregion

            #region 增加导出孩子命令绑定
            {
                _view.CommandBindings.Add(new CommandBinding(
                    GrowthCurveCommands.ExportChildInfo,
                    this.OnExportChildInfoExecuted,
                    this.OnExportChildInfoCanExecuted));
            }
            #endregion

            // 增加导入孩子数据包绑定
            {
                _view.CommandBindings.Add(new CommandBinding(
                    GrowthCurveCommands.ImportChildInfo,
                    this.OnImportChildInfoExecuted,
                    this.OnImportChildInfoCanExecuted));
            }

            #region 增加显示关于产品命令绑定
            {
                _view.CommandBindings.Add(new CommandBinding(
                    GrowthCurveCommands.ShowAbout,
                    this.OnShowAboutExecuted,
                    this.OnShowAboutCanExecuted));
            }
            #endregion

            #region 增加显示配置命令绑定
            {
                _view.CommandBindings.Add(new CommandBinding(
                    GrowthCurveCommands.ShowConfig,
                    this.OnShowConfigExecuted,
                    this.OnShowConfigCanExecuted));
            }
            #endregion

            #region 增加显示帮助命令绑定
            {
                _view.CommandBindings.Add(new CommandBinding(
                    GrowthCurveCommands.ShowHelp,
                    this.OnShowHelpExecuted,
                    this.OnShowHelpCanExecuted));
            }
            #endregion

            #region 增加激活产品命令绑定
            {
                _view.CommandBindings.Add(new CommandBinding(
                    GrowthCurveCommands.ActivateProduct,
                    this.OnActivateProductExecuted,
                    this.OnActivateProductCanExecuted));
            }
            #endregion
        }

        /// <summary>
        /// 读取配置集内容初始化内容
        /// </summary>
        public void LoadConfigData()
        {
            // Delegates to the config model's own loader; this controller keeps nothing from it.
            _view.GetConfigModel().LoadInitData();
        }

        /// <summary>
        /// 开启定时检测数据库连接
        /// </summary>
        public void StartGetConnectionStateTimer()
        {
            // The first check runs immediately, because a DispatcherTimer's first Tick only comes
            // after one full interval.
            _view.GetDbConnectionStateModel().StartGetConnectionState();

            // The timer is created and its Tick handler attached only once, so calling Start again
            // after Stop reuses it without adding a second handler.
            if (_dispatcherTimer == null)
            {
                _dispatcherTimer = new DispatcherTimer();
                _dispatcherTimer.Tick += new EventHandler(this.DispatcherTimer_Tick);
                // TimeSpan(0, 10, 0) is ten minutes, so each later check follows the previous one
                // by ten minutes on the UI thread.
                _dispatcherTimer.Interval = new TimeSpan(0, 10, 0);
            }
            _dispatcherTimer.Start();
        }

        /// <summary>
        /// 停止定时检测数据库连接
        /// </summary>
        public void StopGetConnectionStateTimer()
        {
            // If the timer was never started there is nothing to stop, and the call does nothing.
            if (_dispatcherTimer != null)
            {
                _dispatcherTimer.Stop();
            }
        }

        #endregion 公共方法

        #region 私有方法

        void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            _view.GetDbConnectionStateModel().StartGetConnectionState();
        }


        private void OnExitSystemCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            // Marking the query handled stops it from routing further up the element tree.
            e.Handled = true;
        }

        private void OnExitSystemExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Closing the view goes through the window's normal close path, including its Closing
            // and Closed events.
            _view.Close();
        }


        /// <summary>
        /// The command parameter must carry the child; with no parameter the command is disabled.
        /// </summary>
        private void OnExportChildInfoCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            //命令参数是Child
            e.CanExecute = e.Parameter != null;
            e.Handled = true;
        }

        private void OnExportChildInfoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A parameter of another type yields null from the as cast, and the command then does
            // nothing.
            ChildModel child = e.Parameter as ChildModel;
            if (child != null)
            {
                ExportChildForm exportChildForm = new ExportChildForm(child, _view.GetConfigModel());
                exportChildForm.Owner = _view;
                exportChildForm.ShowDialog();
            }
        }


        private void OnImportChildInfoCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void OnImportChildInfoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ImportChildForm ImportChildForm = new ImportChildForm(_view.GetConfigModel());
            ImportChildForm.Owner = _view;
            var result = ImportChildForm.ShowDialog();

            // ShowDialog returns a nullable bool, so only an explicit true refreshes the list; a
            // dialog that is cancelled or closed leaves it as it is.
            if (result == true)
            {
                _view.ChildrenUI.RefreshChildList();
            }
        }

        private void OnShowAboutCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void OnShowAboutExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //显示关于
            AboutForm aboutForm = new AboutForm(_view.GetConfigModel());
            aboutForm.Owner = _view;
            aboutForm.ShowDialog();
        }

        private void OnShowConfigCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void OnShowConfigExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ConfigForm form = new ConfigForm(_view.GetConfigModel());
            form.Owner = _view;
            form.ShowDialog();
        }

        private void OnShowHelpCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void OnShowHelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Help is shown through a static helper, with no dialog owned by the view.
            GrowthCurveHelper.ShowHelp();
        }


        private void OnActivateProductCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // Once the config passes the key and activation checks and has a publish version, the
            // menu item is collapsed, but the command itself stays executable. This runs on every
            // CanExecute query, and nothing here makes the item visible again.
            ConfigModel config = _view.GetConfigModel();

            //如果配置通过，并且激活信息通过
            //并且发行版号不为空
            if (config != null &&
                config.KeyPass &&
                config.ActivationPass &&
                !string.IsNullOrEmpty(config.PublishVersion))
            {
                _view.ActivateProductMenuItem.Visibility = System.Windows.Visibility.Collapsed;
            }

            e.CanExecute = true;
            e.Handled = true;
        }

        private void OnActivateProductExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            InputProductKeyForm theForm = new InputProductKeyForm(_view.GetConfigModel());
            theForm.Owner = _view;
            var result = theForm.ShowDialog();

            if (result == true)
            {
                // After a true result, both food views under the child UI are refreshed in turn.
                _view.ChildrenUI.foodArrangementView.foodPyramidView.RefreshView();
                _view.ChildrenUI.foodArrangementView.foodNutritionView.RefreshView();
            }
        }

        #endregion
    }
}
