/*
 * Hosts a nutrition panel whose content a FoodNutritionController loads only when both a child and
 * a FoodArrangementModel are present and the owning MainForm's config passes its check.
 * SetModelController must run before any refresh, because RefreshView calls the controller without
 * a null check. SetChild only stores the child and does not refresh, so the next DataContext
 * change or an explicit RefreshView call picks it up. When the check fails, the controller's data
 * is cleared and the panel is dimmed to 0.3 opacity.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Interaction logic for FoodNutritionView.xaml
    /// </summary>
    public partial class FoodNutritionView : System.Windows.Controls.UserControl
    {
        private FoodNutritionModel _model = null;
        private FoodNutritionController _controller = null;
        /// <summary>
        /// Set only through SetChild; RefreshView treats null as nothing to load.
        /// </summary>
        private ChildModel _child;
        private FoodArrangementModel _foodArrangement;

        public FoodNutritionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set Model-Controller
        /// </summary>
        /// <param name="model"></param>
        /// <param name="controller"></param>
        public void SetModelController(FoodNutritionModel model, FoodNutritionController controller)
        {
            _model = model;
            _controller = controller;
            // RootPanel binds to the model, not to the FoodArrangementModel that arrives as this
            // control's own DataContext.
            _controller.SetView(this);
            _controller.LoadCommandBinding();
            RootPanel.DataContext = _model;
        }

        /// <summary>
        /// Get Model-Controller
        /// </summary>
        /// <returns></returns>
        public FoodNutritionModel GetModel()
        {
            return _model;
        }

        /// <summary>
        /// Get Controller
        /// </summary>
        /// <returns></returns>
        public FoodNutritionController GetController()
        {
            return _controller;
        }

        /// <summary>
        /// Set Child
        /// </summary>
        /// <param name="child"></param>
        public void SetChild(ChildModel child)
        {
            _child = child;
        }

        /// <summary>
        /// Get Child
        /// </summary>
        /// <returns></returns>
        public ChildModel GetChild()
        {
            return _child;
        }

        /// <summary>
        /// WindowAncestor
        /// </summary>
        public Window OwnerWindow
        {
            get
            {
                return System.Windows.Window.GetWindow(this);
            }
        }

        private void FoodNutritionUI_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The as-cast yields null for any other DataContext type, which makes RefreshView
            // clear the data instead of loading it.
            FoodArrangementModel index = this.DataContext as FoodArrangementModel;
            _foodArrangement = index;
            RefreshView();
        }

        public void RefreshView()
        {
            bool pass = false;
            ConfigModel config = GetConfig();
            // All four conditions must hold: a config exists (the owner is a MainForm), both flags
            // are true, and PublishVersion is non-empty.
            if (config != null && config.KeyPass && config.ActivationPass && !string.IsNullOrEmpty(config.PublishVersion))
            {
                pass = true;
            }

            if (_foodArrangement != null && _child != null)
            {
                if (pass)
                {
                    RootPanel.Opacity = 1;
                    _controller.LoadData(_child, _foodArrangement);
                    return;
                }
            }

            // Reached when data is missing or the check fails; for example, pass true with no
            // child gives cleared data at full opacity, while pass false always gives 0.3.
            _controller.ClearData();
            RootPanel.Opacity = (pass ? 1.0 : 0.3);
        }

        private void FoodNutritionUI_Loaded(object sender, RoutedEventArgs e)
        {
            ConfigModel config = GetConfig();
            // Same check as RefreshView, inverted; it sets only the opacity and loads nothing.
            if (config == null || !config.KeyPass || !config.ActivationPass || string.IsNullOrEmpty(config.PublishVersion))
            {
                RootPanel.Opacity = 0.3;
            }
            else
            {
                RootPanel.Opacity = 1;
            }
        }

        private ConfigModel GetConfig()
        {
            // Window.GetWindow returns null while the control is not inside a window, so the
            // config is null until the control is attached.
            Window window = OwnerWindow;
            if (window is MainForm)
            {
                return ((MainForm)window).GetConfigModel();
            }
            return null;
        }

    }
}
