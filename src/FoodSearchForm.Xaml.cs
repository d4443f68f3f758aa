/*
 * Hosts a food search window whose constructor builds a food collection model and a food
 * dictionary model over one food DAL taken from the config, then hands the window to a search
 * controller that loads command bindings. The collection model is the list's ItemsSource, and its
 * StateChanged event drives the summary text and the progress bar. The dictionary loads when the
 * window loads; once it is valid it fills the main category combo, and each selection there fills
 * the subcategory combo. Clicking a column header sorts the list's default collection view on that
 * column's binding path and marks the header with an arrow.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    public partial class FoodSearchForm : Window
    {
        private FoodCollectionModel _model;
        private FoodSearchController _controller;
        private FoodDictionaryModel _dictionary;
        private ConfigModel _config;
        /// <summary>
        /// _lastHeaderClicked and _lastDirection remember the latest header sort, so a repeated
        /// click on the same header can flip direction and the previous header's arrow can be
        /// cleared.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked = null;
        private ListSortDirection _lastDirection = ListSortDirection.Ascending;

        public FoodSearchForm(ConfigModel config)
        {
            InitializeComponent();

            _config = config;

            // One DAL instance is shared by the collection model here and the dictionary model
            // built below.
            IFoodDAL foodDAL = DALHelper.GetFoodDAL(config);
            _model = new FoodCollectionModel(foodDAL);
            _model.StateChanged += new EventHandler(Model_StateChanged);

            _controller = new FoodSearchController();
            _controller.SetView(this);
            _controller.LoadCommandBinding();

            // Binding the model object directly means Sort works on the default collection view
            // WPF creates for this same object.
            FoodList.ItemsSource = _model;

            _dictionary = new FoodDictionaryModel(foodDAL);
            _dictionary.PropertyChanged += new PropertyChangedEventHandler(Dictionary_PropertyChanged);
        }

        #region Public
        public FoodCollectionModel GetModel()
        {
            return _model;
        }

        public FoodSearchController GetController()
        {
            return _controller;
        }

        public FoodDictionaryModel GetFoodDictionary()
        {
            return _dictionary;
        }
        #endregion

        #region Private
        void Dictionary_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only State changes are handled; every other property notification is ignored.
            if (e.PropertyName == "State")
            {
                if (_dictionary.State == ModelState.Valid)
                {
                    MainCategoryComboBox.ItemsSource = _dictionary.GetMainCategoryView();
                    // Selecting the first category raises SelectionChanged, which fills the
                    // subcategory combo through MainCategoryComboBox_SelectionChanged.
                    MainCategoryComboBox.SelectedIndex = 0;                    
                }
                // State changes do not come from user input, so CommandManager is asked to re-run
                // CanExecute on commands; this happens even when the dictionary did not become
                // Valid.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void Model_StateChanged(object sender, EventArgs e)
        {
            // Fetching shows a busy message with an indeterminate bar; every other state shows the
            // model's item count.
            if (_model.State == ModelState.Fetching)
            {
                SearchSummaryTextBlock.Text = "正在查找食物 ...";
                SearchProgressBar.IsIndeterminate = true;
            }
            else
            {
                SearchSummaryTextBlock.Text = string.Format("共查到 {0} 个食物。", _model.Count);
                SearchProgressBar.IsIndeterminate = false;
            }
            CommandManager.InvalidateRequerySuggested();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_dictionary != null)
            {
                _dictionary.LoadData();
            }
            // The default nutrient ordering is energy, highest first.
            NutrientsComboBox.SelectedValue = NutrientsSortName.Energy;
            NutrientsDirectionComboBox.SelectedValue = NutrientsSortDirection.Descending;
        }

        private void MainCategoryComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue can be null or DBNull while the combo is empty or being refilled, and
            // the cast below requires a boxed int.
            if (_dictionary != null && MainCategoryComboBox.SelectedValue != null && MainCategoryComboBox.SelectedValue != Convert.DBNull)
            {
                SubCategoryComboBox.ItemsSource = _dictionary.GetSubCategoryView((int)MainCategoryComboBox.SelectedValue);
                SubCategoryComboBox.SelectedIndex=0;
            }
        }

        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
            // The Padding header is the filler to the right of the last column and has no column
            // to sort.
            if (headerClicked != null &&
                headerClicked.Role != GridViewColumnHeaderRole.Padding)
            {
                ListSortDirection direction;
                // Direction toggles only on repeated clicks: header A gives ascending, A again
                // gives descending, A a third time gives ascending, and then header B starts at
                // ascending.
                if (headerClicked != _lastHeaderClicked)
                {
                    direction = ListSortDirection.Ascending;
                }
                else
                {
                    if (_lastDirection == ListSortDirection.Ascending)
                    {
                        direction = ListSortDirection.Descending;
                    }
                    else
                    {
                        direction = ListSortDirection.Ascending;
                    }
                }
                // A column whose DisplayMemberBinding is not a Binding leaves sortBy empty.
                string sortBy = "";
                if (headerClicked.Column.DisplayMemberBinding is Binding)
                {
                    sortBy = ((Binding)(headerClicked.Column.DisplayMemberBinding)).Path.Path;
                }
                Sort(sortBy, direction);

                if (direction == ListSortDirection.Ascending)
                {
                    headerClicked.Column.HeaderTemplate =            Resources["HeaderTemplateArrowUp"] as DataTemplate;
                }
                else
                {
                    headerClicked.Column.HeaderTemplate = Resources["HeaderTemplateArrowDown"] as DataTemplate;
                }
                // Remove arrow from previously sorted header 
                if (_lastHeaderClicked != null && _lastHeaderClicked != headerClicked)
                {
                    _lastHeaderClicked.Column.HeaderTemplate = null;
                }

                _lastHeaderClicked = headerClicked;
                _lastDirection = direction;
            }
        }

        private void Sort(string sortBy, ListSortDirection direction)
        {
            ICollectionView dataView = CollectionViewSource.GetDefaultView(FoodList.ItemsSource);
            // Clearing first keeps a single sort key, so each click replaces the previous column's
            // ordering instead of adding to it; Refresh then reapplies the view.
            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            DataContext = null;
        }
        #endregion
    }
}
