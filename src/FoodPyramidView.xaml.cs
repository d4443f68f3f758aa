/*
 * Shows the food pyramid for a FoodArrangementModel received as DataContext: one group panel
 * chosen by PopulationID, a food list sorted by category and then index, and pyramid data loaded
 * through a FoodPyramidController. Every DataContext change goes through RefreshView, which first
 * hides all seven group panels. If the owning MainForm's config passes, it shows one panel and
 * binds the list. Otherwise it shows ChildPanel as an empty placeholder and unbinds everything,
 * and when the check failed it also shows LockImage over a panel dimmed to 0.3. SetModelController
 * must be called before the first refresh, because the controller is used without a null check.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Interaction logic for FoodPyramidView.xaml
    /// </summary>
    public partial class FoodPyramidView : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Last FoodArrangementModel taken from DataContext; it is null when the DataContext is of
        /// any other type.
        /// </summary>
        private FoodArrangementModel _foodArrangement;

        private FoodPyramidModel _model = null;
        private FoodPyramidController _controller = null;

        public FoodPyramidView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set Model-Controller
        /// </summary>
        /// <param name="model"></param>
        /// <param name="controller"></param>
        public void SetModelController(FoodPyramidModel model, FoodPyramidController controller)
        {
            _model = model;
            _controller = controller;
            // Unlike the nutrition view, no DataContext is set here; RefreshView assigns the model
            // to FoodPyramidPanel only after the check passes.
            _controller.SetView(this);
            _controller.LoadCommandBinding();
        }

        /// <summary>
        /// Get Model-Controller
        /// </summary>
        /// <returns></returns>
        public FoodPyramidModel GetModel()
        {
            return _model;
        }

        /// <summary>
        /// Get Controller
        /// </summary>
        /// <returns></returns>
        public FoodPyramidController GetController()
        {
            return _controller;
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

        private void FoodPyramidUI_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FoodArrangementModel index = this.DataContext as FoodArrangementModel;
            _foodArrangement = index;
            RefreshView();
        }

        public void RefreshView()
        {
            bool pass = false;
            ConfigModel config = GetConfig();
            if (config != null && config.KeyPass && config.ActivationPass && !string.IsNullOrEmpty(config.PublishVersion))
            {
                pass = true;
            }

            // Every panel is hidden first so that at most one is visible after the switch. A
            // PopulationID not listed below leaves them all hidden while the list still loads.
            NanniePanel.Visibility = Visibility.Hidden;
            PregnancyMEPanel.Visibility = Visibility.Hidden;
            PregnancyEarlyPanel.Visibility = Visibility.Hidden;
            ChildPanel.Visibility = Visibility.Hidden;
            InfantPanel.Visibility = Visibility.Hidden;
            BabyPanel.Visibility = Visibility.Hidden;
            NewbornPanel.Visibility = Visibility.Hidden;

            if (_foodArrangement != null)
            {
                if (pass)
                {
                    LockImage.Visibility = Visibility.Hidden;
                    RootPanel.Opacity = 1;

                    // 2020 and 2030 share PregnancyMEPanel; there is no default case.
                    switch (_foodArrangement.PopulationID)
                    {
                        case 1010:
                            NewbornPanel.Visibility = Visibility.Visible;
                            break;
                        case 1020:
                            BabyPanel.Visibility = Visibility.Visible;
                            break;
                        case 1030:
                            InfantPanel.Visibility = Visibility.Visible;
                            break;
                        case 1040:
                            ChildPanel.Visibility = Visibility.Visible;
                            break;
                        case 2010:
                            PregnancyEarlyPanel.Visibility = Visibility.Visible;
                            break;
                        case 2020:
                        case 2030:
                            PregnancyMEPanel.Visibility = Visibility.Visible;
                            break;
                        case 2040:
                            NanniePanel.Visibility = Visibility.Visible;
                            break;
                    }

                    // The default view is fetched for this same collection, so the sort below
                    // applies to the view the ListView displays.
                    FoodListView.ItemsSource = _foodArrangement.FoodList;
                    FoodPyramidPanel.DataContext = _model;

                    ICollectionView view = System.Windows.Data.CollectionViewSource.GetDefaultView(FoodListView.ItemsSource);
                    // The default view of a collection is shared, so clearing first keeps sort
                    // descriptions from piling up across refreshes. The resulting order is
                    // CategoryID ascending with ties broken by FoodIndex, e.g. (1,2), (1,5),
                    // (2,1).
                    view.SortDescriptions.Clear();
                    SortDescription catgory = new SortDescription("CategoryID", ListSortDirection.Ascending);
                    view.SortDescriptions.Add(catgory);
                    SortDescription food = new SortDescription("FoodIndex", ListSortDirection.Ascending);
                    view.SortDescriptions.Add(food);
                    view.Refresh();

                    // Data loads after the bindings are in place, and the return skips the
                    // fallback branch below.
                    _controller.LoadData(_foodArrangement);
                    return;
                }
            }

            // Fallback when there is no arrangement or the check fails: ChildPanel stays as the
            // visible placeholder.
            ChildPanel.Visibility = Visibility.Visible;

            FoodListView.ItemsSource = null;
            FoodPyramidPanel.DataContext = null;

            // With pass true but no arrangement, the lock image is collapsed and takes no layout
            // space; with pass false it is shown.
            LockImage.Visibility = (pass ? Visibility.Collapsed : Visibility.Visible);
            RootPanel.Opacity = (pass ? 1.0 : 0.3);
        }

        private void FoodPyramidUI_Loaded(object sender, RoutedEventArgs e)
        {
            ConfigModel config = GetConfig();
            // Mirrors the check in RefreshView but sets only the lock image and opacity.
            if (config == null || !config.KeyPass || !config.ActivationPass || string.IsNullOrEmpty(config.PublishVersion))
            {
                LockImage.Visibility = Visibility.Visible;
                RootPanel.Opacity = 0.3;
            }
            else
            {
                LockImage.Visibility = Visibility.Hidden;
                RootPanel.Opacity = 1;
            }
        }

        private void FoodPyramidUI_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Centers through the left and top margin, e.g. a 400x300 control with a 64x64 image
            // gives a margin of (168,118). The position is recomputed only while the image is
            // visible, so showing it later does not move it until the next size change.
            if (LockImage.IsVisible)
            {
                LockImage.Margin = new Thickness(ActualWidth / 2.0 - LockImage.ActualWidth / 2.0, ActualHeight / 2.0 - LockImage.ActualHeight / 2.0, 0, 0);
            }
        }

        private ConfigModel GetConfig()
        {
            // Returns null whenever the owner is missing or is not a MainForm, and both callers
            // treat that as a failed check.
            Window window = OwnerWindow;
            if (window is MainForm)
            {
                return ((MainForm)window).GetConfigModel();
            }
            return null;
        }
    }
}
