/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// ConfigDefaultView.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigDefaultView : UserControl
    {
        public ConfigDefaultView()
        {
            InitializeComponent();
        }
    }
}
