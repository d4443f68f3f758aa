/*
 * Shows one child's food arrangements, newest InputDate first, and feeds the selected arrangement
 * to the food-pyramid and nutrition sub-views. SetModelController wires the collection, controller
 * and sub-views, and it must run before any load can reach the controller. A DataContext change
 * picks up the ChildModel and loads it at once if the control is visible. Otherwise it sets a
 * dirty flag that the Loaded handler acts on. Configuration comes from the owning window only when
 * that window is a MainForm.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;


namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Interaction logic for FoodArrangementView.xaml
    /// </summary>
    public partial class FoodArrangementView : UserControl
    {
        private FoodArrangementCollectionModel _foodArrangements;
        private FoodArrangementController _controller;
        private ChildModel _child;
        /// <summary>
        /// Set when the child changes while the control is hidden, and cleared by
        /// LoadFoodArrangements.
        /// </summary>
        private bool _isDirty;

        public FoodArrangementView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 设置关联的model和controller
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="foodArrangements"></param>
        public void SetModelController(FoodArrangementController controller, FoodArrangementCollectionModel foodArrangements)
        {
            _foodArrangements = foodArrangements;
            _controller = controller;
            FoodArrangementList.ItemsSource = _foodArrangements;
            // The sort is added to the collection's shared default view, so any other control
            // bound to the same collection sees the same ordering.
            ICollectionView cv = CollectionViewSource.GetDefaultView(FoodArrangementList.ItemsSource);
            cv.SortDescriptions.Add(new SortDescription("InputDate", ListSortDirection.Descending));
            _controller.SetView(this);
            _controller.LoadCommandBinding();
            // The owner window is looked up now, so config is null if the control is not yet
            // inside a MainForm when this runs.
            ConfigModel config = GetConfig();
            IFoodDAL foodDAL = DALHelper.GetFoodDAL(config);
            // Both sub-views get their own model but share the one food data-access object.
            foodPyramidView.SetModelController(new FoodPyramidModel(foodDAL), new FoodPyramidController());
            foodNutritionView.SetModelController(new FoodNutritionModel(foodDAL), new FoodNutritionController());
        }

        public ChildModel GetChild()
        {
            return _child;
        }

        public FoodArrangementCollectionModel GetFoodArrangements()
        {
            return _foodArrangements;
        }

        public FoodArrangementController GetController()
        {
            return _controller;
        }

        public Window OwnerWindow
        {
            get
            {
                return Window.GetWindow(this);
            }
        }

        public ConfigModel GetConfig()
        {
            Window win = OwnerWindow;
            if(win is MainForm) {
                return ((MainForm)win).GetConfigModel();
            }else{
                return null;
            }
        }

        private void LoadFoodArrangements()
        {
            // The nutrition view is told about the child even when no controller is set, and null
            // is passed on as well.
            foodNutritionView.SetChild(_child);
            if (_foodArrangements != null && _controller != null)
            {
                if (_child != null)
                {
                    _controller.LoadData(_child.ID);
                }
                else
                {
                    _controller.ClearData();
                }
            }
            // Cleared even when the controller or collection is missing and nothing was loaded.
            _isDirty = false;
        }

        private void FoodArrangementUI_Loaded(object sender, RoutedEventArgs e)
        {
            // A pending child change is applied only when the control is visible on Loaded.
            if (IsVisible && _isDirty)
            {
                LoadFoodArrangements();
            }
        }

        private void FoodArrangementUI_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChildModel childModel = DataContext as ChildModel;
            // The comparison is by reference, so assigning the same child again does nothing. A
            // DataContext that is not a ChildModel becomes null, which clears the data on the next
            // load.
            if (childModel != _child)
            {
                _child = childModel;
                if (IsVisible)
                {
                    LoadFoodArrangements();
                }
                else
                {
                    _isDirty = true;
                }
            }
        }

        private void FoodArrangementList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection clears both sub-views' DataContext.
            foodPyramidView.DataContext = FoodArrangementList.SelectedItem;
            foodNutritionView.DataContext = FoodArrangementList.SelectedItem;
        }
    }
}
