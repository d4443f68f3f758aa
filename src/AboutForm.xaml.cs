/*
 * Shows the About window: the program version, fixed local and remote database version labels, and
 * a button that reopens product-key input. The button stays visible only when the passed
 * configuration has passed both checks and has a publish version.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Interaction logic for AboutForm.xaml
    /// </summary>
    public partial class AboutForm : Window
    {
        #region Private fields
        private ConfigModel _config;
        #endregion
        
        #region Constructors
        public AboutForm(ConfigModel config)
        {
            InitializeComponent();
            this._config = config;
            this.DataContext = config;
        }
        #endregion

        #region Event Handlers
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.VersionTextBlock.Text = GrowthCurveHelper.GetAssemblyVersion();

            #region 显示数据库版本
            this.LocalDbVersionTextBlock.Text = "2.0.0.0";
            this.RemoteDbVersionTextBlock.Text = "2.0.0.0";
            #endregion

            // A null config also hides the button, so the click handler only runs with a non-null
            // config.
            if (this._config == null || !this._config.KeyPass || !this._config.ActivationPass || string.IsNullOrEmpty(this._config.PublishVersion))
            {
                this.ReActivateProductButton.Visibility = Visibility.Collapsed;
            }
        }

        private void ReActivateProductButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the key form modally, owned by this window, and hands it the same
            // configuration object.
            new InputProductKeyForm(this._config) { Owner = this }.ShowDialog();

        }
        /// <summary>
        /// 关闭后，清空DataContext，防止内存泄露
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            this.DataContext = null;
        }
        #endregion
    }
}
