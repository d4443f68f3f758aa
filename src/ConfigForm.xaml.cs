/*
 * Edits a ConfigModel in a dialog. The constructor starts an edit transaction on the model and
 * binds it as the DataContext, and closing the window either commits or rolls back that
 * transaction depending on DialogResult. When a committed edit changed the data source, or changed
 * any database connection field while the data source is "2", the user is told and the application
 * is restarted.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Cyriza.WinApp.GrowthCurve
{
	public partial class ConfigForm : Window
	{
		private ConfigModel _config;

		public ConfigForm(ConfigModel config)
		{
			this.InitializeComponent();

			// BeginEdit runs before binding, so every change made through the bound controls can
			// later be rolled back by CancelEdit in Window_Closed.
			config.BeginEdit();
			_config = config;
			this.DataContext = config;
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			this.DataContext = null;
            bool a = false;
			
			if(this.DialogResult == true)
			{
				// The comparison against GetValueFromOldState runs before EndEdit ends the edit.
				if(_config.DataSource != (string)_config.GetValueFromOldState("DataSource") ||
				   (_config.DataSource == "2" && 
				    (_config.DbServerName != (string)_config.GetValueFromOldState("DbServerName") || _config.DbName != (string)_config.GetValueFromOldState("DbName") ||
					 _config.DbUserName != (string)_config.GetValueFromOldState("DbUserName") || _config.DbUserPassword != (string)_config.GetValueFromOldState("DbUserPassword"))))
				{
					a = true;
				}
				
				_config.EndEdit();
			}
			else
			{
				_config.CancelEdit();
			}

			if(a)
			{
                MessageBox.Show("为使更改的配置生效，软件将重新启动！", "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Information);
				GrowthCurveHelper.RestartApplication();
			}
		}

		private void ConfigListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if(ConfigTabControl == null)
			{
				return;
			}

			int index = ConfigListBox.SelectedIndex;
			index = index >= 0 ? index : 0;
			// This clamp only lowers an index above Items.Count; an index equal to Count is kept.
			index =  ConfigTabControl.Items.Count >= index ? index : ConfigTabControl.Items.Count;

			ConfigTabControl.SelectedIndex = index;
		}
	}
}
