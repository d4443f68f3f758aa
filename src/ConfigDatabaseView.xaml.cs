/*
 * Code-behind for a WPF control that edits the ConfigModel held in DataContext and tests the
 * remote SQL Server connection that model describes. The password is copied by hand between the
 * model and the password box, on load and on lost focus. The test button disables itself, shows an
 * indeterminate progress bar and queues TestConnectionCallback on the thread pool. That callback
 * connects, checks the database version and builds a message, then hands it back through the
 * Dispatcher. There the progress bar is hidden, the message is shown and the button is enabled
 * again.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using System.Text;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// ConfigDatabaseView.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigDatabaseView : UserControl
    {
        Dispatcher _dispactcher = null;
        public ConfigDatabaseView()
        {
            InitializeComponent();
            _dispactcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be bound, so the stored
        /// password is pushed into the box here, once DataContext is available.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ConfigModel config = (ConfigModel)this.DataContext;
            if (config != null)
            {
                DbUserPasswordBox.Password = config.DbUserPassword;
            }
        }

        /// <summary>
        /// The model only receives the typed password when the box loses focus, so an edit made
        /// without leaving the box is not yet in config.
        /// </summary>
        private void DbUserPasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ConfigModel config = (ConfigModel)this.DataContext;
            if (config != null)
            {
                config.DbUserPassword = DbUserPasswordBox.Password;
            }
        }

        private void DataSourceRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SetRemoteDbPanelEnabled();
        }

        private void SetRemoteDbPanelEnabled()
        {
            // IsChecked is a nullable bool; its indeterminate null state counts as unchecked, so
            // the remote panel is enabled only for an explicit true.
            bool enabled = RemoteDataSourceRadioButton.IsChecked != null && (bool)RemoteDataSourceRadioButton.IsChecked;
            RemoteDbPanel.IsEnabled = enabled;
        }

        private void TestConnectionButton_Click(object sender, RoutedEventArgs e)
        {
            ConfigModel config = (ConfigModel)this.DataContext;
            if (config != null)
            {
                // The button stays disabled until the dispatched delegate at the end of the
                // callback enables it, so the button cannot start a second test while one is
                // running.
                this.TestConnectionButton.IsEnabled = false;
                this.TestProgressBar.Visibility = Visibility.Visible;
                this.TestProgressBar.IsIndeterminate = true;

                StateObject stateObj = new StateObject();
                stateObj.config = config;
                //Call the TestConnectionCallback method by new thread
                //pop up a message after is succcessed
                if (!ThreadPool.QueueUserWorkItem(new WaitCallback(TestConnectionCallback), stateObj))
                {
                    // A false result means no callback will run, so the UI state set above is
                    // undone here.
                    this.TestConnectionButton.IsEnabled = true;
                    this.TestProgressBar.Visibility = Visibility.Hidden;
                    this.TestProgressBar.IsIndeterminate = false;
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so it touches no control directly. It reads the connection
        /// settings from the same ConfigModel instance the UI edits.
        /// </summary>
        private void TestConnectionCallback(Object state)
        {
            StateObject stateObj = state as StateObject;
            string message = "";
            StringBuilder tipBuilder = new StringBuilder();
            SqlBaseDAL dal = new SqlBaseDAL(
                stateObj.config.DbServerName,
                stateObj.config.DbName,
                stateObj.config.DbUserName,
                stateObj.config.DbUserPassword);
            // On failure TestConnection fills message with the error text, which the failure
            // branch below includes.
            bool success = dal.TestConnection(out message);

            if (success)
            {
                tipBuilder.Append("成功连接到远程服务器。");
                //在成功连接的情况下进一步检测数据库的版本
                IUpgradeDAL upgradeDal = DALHelper.GetUpgradeDAL(stateObj.config);
                string dbVersion = "";
                string version = "2.0.0.0";
                string[] vers = version.Split('.');
                int result = GrowthCurveHelper.CheckDatabaseVersion(
                    upgradeDal, int.Parse(vers[0]), int.Parse(vers[1]), int.Parse(vers[2]), int.Parse(vers[3]),
                    out dbVersion);
                // Codes 2, 3 and 4 set success to false, which makes the message box use the error
                // icon. Any other code falls to default, keeping only the connected text and the
                // information icon.
                switch (result)
                {
                    //兼容
                    case 1:
                        {
                            tipBuilder.Append("，测试成功！");
                            break;
                        }
                    //不兼容 - 数据库版本太旧
                    case 2:
                        {
                            tipBuilder.Append(String.Format("\r\n\r\n远程服务器上的数据库是早期版本[版本号：{0}]，无法正常使用！",
                                dbVersion));

                            tipBuilder.Append(
                                String.Format(
                                "\r\n\r\n解决建议：\r\n"
                                + "升级远程服务器上的数据库到新的版本[版本号：{0}]。", "2.0.0.0"));

                            success = false;
                            break;
                        }
                    //不兼容 - 数据库版本太新
                    case 3:
                        {
                            tipBuilder.Append(String.Format("\r\n\r\n远程服务器上的数据库版本太新[版本号：{0}]，无法正常使用！",
                                dbVersion));

                            tipBuilder.Append("\r\n\r\n解决建议：\r\n"
                                    + "升级本软件到对应的版本方可使用远程数据库。");
                            success = false;
                            break;
                        }
                    //不兼容 - 数据错误
                    case 4:
                        {
                            tipBuilder.Append("\r\n\r\n远程服务器上的数据库本软件不支持，无法正常使用！");

                            tipBuilder.Append("\r\n\r\n解决建议：");
                            tipBuilder.Append("\r\n请输入正确的数据库名称。");

                            success = false;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
            else
            {
                tipBuilder.Append(String.Format("无法连接到远程服务器，测试失败！\r\n\r\n错误信息：{0}", message));

                tipBuilder.Append("\r\n\r\n解决建议：");
                tipBuilder.Append("\r\n(1) 确认您的计算机可以连接到远程服务器。");
                tipBuilder.Append("\r\n(2) 确认远程服务器的名称或IP地址配置正确。");
                tipBuilder.Append("\r\n(3) 确认远程服务器上是否有防火墙等软件阻挡了 SQL Server 的服务端口。");
            }

            //必须放在ui线程
            //显示测试成功或者失败的消息
            this.Dispatcher.BeginInvoke(
                DispatcherPriority.ApplicationIdle,
                new System.Threading.ThreadStart(
                                    delegate
                                    {
                                        // Runs on the UI thread at ApplicationIdle priority.
                                        // tipBuilder and success are captured from the worker,
                                        // which finished writing them before BeginInvoke was
                                        // called.
                                        TestProgressBar.Visibility = Visibility.Hidden;
                                        TestProgressBar.IsIndeterminate = false;
                                        MessageBox.Show(
                                            tipBuilder.ToString(),
                                            "远程数据库连接测试",
                                            MessageBoxButton.OK,
                                            success ? MessageBoxImage.Information : MessageBoxImage.Error);
                                        // MessageBox.Show blocks until the user closes it, so the
                                        // button becomes clickable again only after the result is
                                        // dismissed.
                                        TestConnectionButton.IsEnabled = true;
                                    }
                                    )
                );
        }

        /// <summary>
        /// WaitCallback takes a single object, so this class carries the ConfigModel to the pool
        /// thread.
        /// </summary>
        class StateObject
        {
            public ConfigModel config;
        }
    }
}
