/*
 * Dialog that edits one food's nutrient record or creates a new one. The constructor opens an edit
 * transaction on the model with BeginEdit and binds the model to the window. OK validates, saves
 * through the model that the controller's view returns, and ends the edit. Closing without a true
 * DialogResult cancels the edit. Picking a main category fills the sub-category list and keeps the
 * food's category inside it, and two buttons convert energy between kJ and kcal.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Cyriza.WinApp.GrowthCurve
{
    public partial class FoodForm : Window
    {
        private FoodModel _food;
        private FoodDictionaryModel _dictionary;
        private FoodSearchController _controller;
        /// <summary>
        /// True only when no food was passed in. It chooses add rather than update on OK and keeps
        /// the default title.
        /// </summary>
        private bool _addNew;

        public FoodForm(FoodDictionaryModel dictionary, FoodSearchController controller)
            : this(null, dictionary, controller)
        { }

        public FoodForm(FoodModel food, FoodDictionaryModel dictionary, FoodSearchController controller)
        {
            InitializeComponent();

            _dictionary = dictionary;
            _controller = controller;

            if (food == null)
            {
                // New foods start with FoodIsSystem 0 and category 1010; Window_Loaded derives
                // main category 10 from the first two digits of that value.
                food = new FoodModel();
                food.FoodIsSystem = 0;
                food.FoodCategoryId = 1010;
                _addNew = true;
            }

            food.BeginEdit();
            _food = food;

            MainCategoryComboBox.ItemsSource = _dictionary.GetMainCategoryView();
            DataContext = food;

            if (!_addNew)
            {
                this.Title = "修改食物 " + food.FoodName + " 的营养素";
            }
        }

        /// <summary>
        /// The main category is taken from the first two digits of the category ID. Example: 1010
        /// gives "10", so 10; 2305 gives 23; 7 pads to "07", so 7.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            int parentId = 10;

            // A one-digit category ID is padded to two digits first, so 0 gives 0 and falls back.
            if (int.TryParse(_food.FoodCategoryId.ToString().PadLeft(2, '0').Substring(0, 2), out parentId) && parentId == 0)
            {
                parentId = 10;
            }

            _food.FoodMainCategoryId = parentId;

            // 设置必须保留的字段
            _food.IsValid();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            DataContext = null;

            MainCategoryComboBox.ItemsSource = null;
            SubCategoryComboBox.ItemsSource = null;

            // A null or false DialogResult rolls back every edit since BeginEdit, so Cancel or the
            // close box leaves the model unchanged.
            if (_food != null && !(DialogResult.HasValue ? DialogResult.Value : false))
            {
                _food.CancelEdit();
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Pushes the focused TextBox text into the model first; TextBox.Text bindings update
            // on lost focus by default, so a value still being typed would otherwise miss
            // validation.
            UpdateFocusField();

            int result = 0;

            if (_food.IsValid() == false)
            {
                return;
            }

            if (_addNew)
            {
                result = _controller.GetView().GetModel().AddFood(_food);

                // The edit is committed after an add whether or not the insert succeeded.
                _food.EndEdit();

                // 选择并定位最新加入的食物
                if (result > 0)
                {
                    // The new food is selected and scrolled into view in the search list only when
                    // the add reports success.
                    _controller.GetView().FoodList.SelectedItem = _food;
                    _controller.GetView().FoodList.ScrollIntoView(_food);
                    
                }
            }
            else
            {
                result = _controller.GetView().GetModel().UpdateFood(_food);

                if (result > 0)
                {
                    _food.EndEdit();
                }
                else
                {
                    // A failed update restores the model's previous values. DialogResult is still
                    // set to true below, so Window_Closed does not cancel a second time.
                    _food.CancelEdit();
                }
            }

            DialogResult = true;
        }

        private void UpdateFocusField()
        {
            FrameworkElement element = Keyboard.FocusedElement as FrameworkElement;

            // The type check is exact, so controls derived from TextBox are not flushed.
            if (element != null && element.GetType() == typeof(TextBox))
            {
                BindingExpression exp = element.GetBindingExpression(TextBox.TextProperty);

                if (exp != null)
                {
                    exp.UpdateSource();
                }
            }
        }

        private void MainCategoryComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Does nothing until a main category is set. Otherwise it looks for the current
            // FoodCategoryId among the new sub-category rows, skipping rows whose ID is null or 0.
            if (_dictionary != null && _food.FoodMainCategoryId != 0)
            {
                DataView subCategoryView = _dictionary.GetSubCategoryView(_food.FoodMainCategoryId);
                SubCategoryComboBox.ItemsSource = subCategoryView;

                bool flag = false;
               
                foreach (DataRowView row in subCategoryView)
                {
                    int value = (row["FoodCategory_iId"] == DBNull.Value ? 0 : (int)row["FoodCategory_iId"]);

                    if (value != 0)
                    {
                        if (_food.FoodCategoryId == value)
                        {
                            flag = true;
                            break;
                        }
                    }
                }

                // If the current category is not under the chosen main category, it moves to the
                // first sub-category. Example: switching to main 10 while the category is 2305
                // picks the first row's ID.
                if (!flag && subCategoryView.Count > 0)
                {
                    _food.FoodCategoryId = (int)subCategoryView[0]["FoodCategory_iId"];
                }
            }
        }

        private void kJTokcalButton_Click(object sender, RoutedEventArgs e)
        {
            if (_food != null)
            {
                // Overwrites kcal with the value converted from kJ; the kcal-to-kJ button below
                // works the other way and overwrites kJ.
                _food.Energy = FoodHelper.EnergykJTokcal(_food.Energy_KJ);
            }
        }

        private void kcalTokJButton_Click(object sender, RoutedEventArgs e)
        {
            if (_food != null)
            {
                _food.Energy_KJ = FoodHelper.EnergykcalTokJ(_food.Energy);
            }
        }
    }
}
