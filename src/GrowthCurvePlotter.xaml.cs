/*
 * Draws growth curves for the GrowthCurveModel held in the DataContext, as a WPF user control.
 * When the DataContext changes, the control moves its PropertyChanged subscription to the new
 * model. It redraws when the model's State becomes Valid or when the control is resized. Each
 * redraw clears GrowthCurveCanvas and adds one canvas built by CreateCurveHelper. Configuration
 * comes from the hosting window only when that window is a GrowthCurveForm. On load, that
 * configuration decides whether LockImage is shown centred over a dimmed canvas.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// GrowthCurvePlotter.xaml 的交互逻辑
    /// </summary>
    public partial class GrowthCurvePlotter : UserControl
    {
        public GrowthCurvePlotter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unhooking the old model stops a replaced model from still triggering redraws on this
        /// control.
        /// </summary>
        private void GrowthCurvePlotterUI_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            GrowthCurveModel oldModel = e.OldValue as GrowthCurveModel;
            if (oldModel != null)
            {
                oldModel.PropertyChanged -= GrowthCurveModel_PropertyChanged;
            }
            GrowthCurveModel model = (GrowthCurveModel)this.DataContext;

            if (model != null)
            {
                model.PropertyChanged += GrowthCurveModel_PropertyChanged;
            }
        }

        private void GrowthCurvePlotterUI_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (LockImage.IsVisible)
            {
                // Centres the image through its top-left margin: a control 400 wide with an image
                // 100 wide gives a left margin of 150.
                LockImage.Margin = new Thickness((this.ActualWidth / 2) - (LockImage.ActualWidth / 2), (this.ActualHeight / 2) - (LockImage.ActualHeight / 2), 0, 0);
            }

            // Redraws so the curves use the new canvas size.
            CreateGrowthCurves();
        }

        void GrowthCurveModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "State")
            {
                GrowthCurveModel model = (GrowthCurveModel)this.DataContext;

                // Only a change to Valid draws; changes to other states leave the current curves
                // in place.
                if (model.State == ModelState.Valid)
                {
                    CreateGrowthCurves();
                }
            }
        }

        /// <summary>
        /// 创建生长曲线
        /// </summary>
        private void CreateGrowthCurves()
        { 
            // Clearing before the checks means a missing or invalid model leaves an empty canvas
            // rather than stale curves.
            GrowthCurveCanvas.Children.Clear();

            GrowthCurveModel model = this.DataContext as GrowthCurveModel;

            if (model == null || model.State != ModelState.Valid)
            {
                return;
            }
            
            // This may be null when the host window is not a GrowthCurveForm; it is passed on
            // unchanged.
            ConfigModel config = GetConfig();

            double height = GrowthCurveCanvas.ActualHeight;
            double width = GrowthCurveCanvas.ActualWidth;
            Canvas curves = this.CreateGrowthCurves(width, height, model, config, false);
            GrowthCurveCanvas.Children.Add(curves);
        }

        /// <summary>
        /// 创建生长曲线
        /// </summary>
        /// <param name="shouldMeasured">是否指定Canvas宽度和高度</param>
        public Canvas CreateGrowthCurves(double width, double height, GrowthCurveModel model, ConfigModel config, bool shouldMeasured)
        {
            // Public so callers can build a curve canvas at an arbitrary size. With shouldMeasured
            // true, the helper is told to set the canvas width and height.
            CreateCurveHelper helper = new CreateCurveHelper();

            return helper.CreateGrowthCurves(width, height, model, config, shouldMeasured);
        }

        private void GrowthCurvePlotterUI_Loaded(object sender, RoutedEventArgs e)
        {
            ConfigModel config = GetConfig();

            // Any single failed check shows LockImage and sets the canvas to 30% opacity. Curves
            // are still drawn beneath it.
            if (config == null || !config.KeyPass || !config.ActivationPass || string.IsNullOrEmpty(config.PublishVersion))
            {
                LockImage.Visibility = Visibility.Visible;
                GrowthCurveCanvas.Opacity = 0.3;
                LockImage.Margin = new Thickness((this.ActualWidth / 2) - (LockImage.ActualWidth / 2), (this.ActualHeight / 2) - (LockImage.ActualHeight / 2), 0, 0);
            }
            else
            {
                LockImage.Visibility = Visibility.Collapsed;
                GrowthCurveCanvas.Opacity = 1;
            }
        }

        /// <summary>
        /// 获取系统配置
        /// </summary>
        private ConfigModel GetConfig()
        {
            // GetWindow gives null before the control is placed in a window, so the config is then
            // null.
            Window parentWindow = Window.GetWindow(this);
            if (parentWindow is GrowthCurveForm)
            {
                return (parentWindow as GrowthCurveForm).GetConfig();
            }
            else
            {
                return null;
            }
        }
    }
}
