using System;
using System.Text;

namespace Cyriza.WinApp.GrowthCurve
{
    public class DbConnectionStateModel : DataModel
    {
        /// <summary>
        /// Set only by the constructor; every call to StartGetConnectionState snapshots them again
        /// into a new StateObject.
        /// </summary>
        private string _dataSource;
        private string _dbServerName;
        private string _dbName;
        private string _userName;
        private string _userPassword;

        public DbConnectionStateModel(string dataSource, string dbServerName, string dbName,
                                      string userName, string userPassword)
        {
            _dataSource = dataSource;
            _dbServerName = dbServerName;
            _dbName = dbName;
            _userName = userName;
            _userPassword = userPassword;
        }

        private string _dataSourceText;
        public string DataSourceText
        {
            get { return _dataSourceText; }
            set
            {
                SetPropertyValue("DataSourceText", ref _dataSourceText, value);
            }
        }

        /// <summary>
        /// The callback sets 1, 2 or 3, or leaves the default 0 when no branch or version result
        /// matched.
        /// </summary>
        private int _connectionState;
        public int ConnectionState
        {
            get { return _connectionState; }
            set
            {
                SetPropertyValue("ConnectionState", ref _connectionState, value);
            }
        }

        private string _stateLightTooltip;
        public string StateLightTooltip
        {
            get { return _stateLightTooltip; }
            set
            {
                SetPropertyValue("StateLightTooltip", ref _stateLightTooltip, value);
            }
        }

        public void StartGetConnectionState()
        {
            // The worker thread reads only this per-call snapshot, never the model's own fields.
            StateObject so = new StateObject();
            so.dataSource = _dataSource;
            so.dbServerName = _dbServerName;
            so.dbName = _dbName;
            so.userName = _userName;
            so.userPassword = _userPassword;

            //远程数据库  初始化DataSourceText
            if (_dataSource != "1")
            {
                // Any source other than "1" gets the connecting text here, including values the
                // callback later leaves unmatched.
                DataSourceText = "正在连接 ...";
            } 
            
            //启动子线程，获取数据库连接状态
            if (System.Threading.ThreadPool.QueueUserWorkItem(StartGetConnectionStateCallback, so))
            {
                // Set only when the pool accepted the work item; if QueueUserWorkItem returns
                // false, no callback runs and the properties keep their old values.
                State = ModelState.Fetching;
            }
        }

        private void StartGetConnectionStateCallback(object state)
        {
            // These defaults are what reach the UI when dataSource is neither "1" nor "2": empty
            // text, state 0 and an empty tooltip.
            string dataSourceText = "";
            int connectionState = 0;
            string tooltip = "";

            StateObject so = state as StateObject;
            //本地数据库
            if (so.dataSource == "1")
            {
                dataSourceText = "本地数据库";
                
                //本地数据库 连接状态、提示
                connectionState = 1;
                tooltip = "状态：已连接";
            }
            //远程数据库
            else if (so.dataSource == "2")
            {
                dataSourceText = "远程数据库";

                //远程数据库
                string errorMessage = "";
                StringBuilder sbTooltip = new StringBuilder();
                SqlBaseDAL baseDAL = new SqlBaseDAL(so.dbServerName, so.dbName, 
                                                    so.userName, so.userPassword);
                // On failure, errorMessage from TestConnection is embedded in the tooltip built in
                // the else branch.
                if (baseDAL.TestConnection(out errorMessage))
                {
                    SqlUpgradeDAL upgradeDAL = new SqlUpgradeDAL(so.dbServerName, so.dbName,
                                                                 so.userName, so.userPassword);
                    string outVersion = "";
                    string requiredVersion = "2.0.0.0";
                    string[] versionParts = requiredVersion.Split('.');
                    int checkResult = GrowthCurveHelper.CheckDatabaseVersion(upgradeDAL,
                                                                             int.Parse(versionParts[0]),
                                                                             int.Parse(versionParts[1]),
                                                                             int.Parse(versionParts[2]),
                                                                             int.Parse(versionParts[3]),
                                                                             out outVersion);

                    // Results 2 and 3 both yield state 3 but give different advice, and 4 yields
                    // state 2. Any result outside 1–4 leaves state 0 and an empty tooltip even
                    // though the connection test passed.
                    switch (checkResult)
                    {
                        //满足基础版本要求的数据库
                        case 1:
                            sbTooltip.Append("连接状态：已连接");

                            //远程数据库 连接状态、提示
                            connectionState = 1;
                            break;
                        //满足基础版本要求的数据库，但是需要升级
                        case 2:
                            sbTooltip.Append("连接状态：已连接");
                            sbTooltip.Append(String.Format("\r\n\r\n远程服务器上的数据库是早期版本[版本号：{0}]，无法正常使用！", outVersion));
                            sbTooltip.Append(String.Format("\r\n\r\n解决建议：\r\n升级远程服务器上的数据库到新的版本[版本号：{0}]。", requiredVersion));
                            
                            //远程数据库 连接状态、提示
                            connectionState = 3;
                            break;
                        //不满足基础版本要求的数据库
                        case 3:
                            sbTooltip.Append("连接状态：已连接");
                            sbTooltip.Append(String.Format("\r\n\r\n远程服务器上的数据库版本太新[版本号：{0}]，无法正常使用！", outVersion));
                            sbTooltip.Append("\r\n\r\n解决建议：\r\n升级本软件到对应的版本方可使用远程数据库。");

                            //远程数据库 连接状态、提示
                            connectionState = 3;
                            break;
                        //非本系统的数据库
                        case 4:
                            sbTooltip.Append("连接状态：未连接，无法获取数据！");
                            sbTooltip.Append("\r\n\r\n远程服务器上的数据库本软件不支持，无法正常使用！");
                            sbTooltip.Append("\r\n\r\n解决建议：");
                            sbTooltip.Append("\r\n(1) 在“选项 -> 连接”中重新配置连接参数，并测试连接。");
                            sbTooltip.Append("\r\n(2) 请输入正确的数据库名称。");

                            //远程数据库 连接状态、提示
                            connectionState = 2;
                            break;
                    }
                }
                else
                {
                    sbTooltip.Append(String.Format("连接状态：未连接，无法获取数据！\r\n\r\n错误信息：{0}", errorMessage));
                    sbTooltip.Append("\r\n\r\n解决建议：");
                    sbTooltip.Append("\r\n(1) 确认您的计算机可以连接到远程服务器。");
                    sbTooltip.Append("\r\n(2) 确认远程服务器的名称或IP地址配置正确。");
                    sbTooltip.Append("\r\n(3) 确认远程服务器上是否有防火墙等软件阻挡了 SQL Server 的服务端口。");
                    sbTooltip.Append("\r\n(4) 在“选项 -> 连接”中重新配置连接参数，并测试连接。");

                    //远程数据库 连接状态、提示
                    connectionState = 2;
                }

                tooltip = sbTooltip.ToString();
            }

            //通知界面进行刷新
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                new System.Threading.ThreadStart(() =>
                {
                    DataSourceText = dataSourceText;
                    ConnectionState = connectionState;
                    StateLightTooltip = tooltip;
                }));
        }

        //状态管理类
        private class StateObject
        {
            /// <summary>
            /// Plain fields filled by StartGetConnectionState and read only by the callback.
            /// </summary>
            public string dataSource;
            public string dbServerName;
            public string dbName;
            public string userName;
            public string userPassword;
        }
    }
}
