/*
 * Builds the main window's state in a fixed order. First a ConfigModel, then a controller that
 * binds commands and loads configuration. Next comes a connection-state model built from the
 * configured database settings, shown in the status panel and followed by a timer. Last is a
 * children view whose data access layer is chosen from the same configuration.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data.Common;

namespace Cyriza.WinApp.GrowthCurve
{
    public partial class MainForm : Window
    {
        private MainFormController _controller;
        private DbConnectionStateModel _dbConnectionStateModel;
        private ConfigModel _config;

        public MainForm()
        {
            InitializeComponent();

            _config = new ConfigModel();

            _controller = new MainFormController();
            _controller.SetView(this);
            _controller.LoadCommandBinding();
            _controller.LoadConfigData();

            // Built after LoadConfigData, from the values _config holds at that point.
            _dbConnectionStateModel = new DbConnectionStateModel(
                _config.DataSource, _config.DbServerName, _config.DbName, _config.DbUserName, _config.DbUserPassword);
            ConnectionStatePanel.DataContext = _dbConnectionStateModel;
            _controller.StartGetConnectionStateTimer();

            IChildrenDAL dal = DALHelper.GetChildrenDAL(_config);
            ChildrenUI.SetModelController(new ChildrenController(), new ChildrenModel(dal));
        }

        public ConfigModel GetConfigModel()
        {
            return _config;
        }

        public DbConnectionStateModel GetDbConnectionStateModel()
        {
            return _dbConnectionStateModel;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Changes made to _config while the window was open are written here on close.
            _config.Save();
        }
    }
}
