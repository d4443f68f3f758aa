/*
 * Shows a dialog for adding or editing one food arrangement for either a child or a mother, and
 * writes the result back through the controller's list view. The constructor prepares or adopts
 * the arrangement model, opens an edit transaction on it and disables the buttons. Window_Loaded
 * asks the food dictionary to load, and only when its State turns Valid does
 * Dictionary_PropertyChanged bind every combo box and enable the buttons. Nine numbered rows of
 * controls share a digit suffix that the handlers use to find sibling controls, and each row
 * appends items to the arrangement's FoodList. OK saves the arrangement with EndEdit, and closing
 * without OK rolls it back with CancelEdit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// FoodArrangementForm.xaml 的交互逻辑
    /// </summary>
    public partial class FoodArrangementForm : Window
    {
        /// <summary>
        /// The arrangement being edited. It stays inside the BeginEdit transaction from the
        /// constructor until OkButton_Click commits it or Window_Closed cancels it, and it becomes
        /// the DataContext once the dictionary is loaded.
        /// </summary>
        private FoodArrangementModel _foodArrangement;
        /// <summary>
        /// Used only in OkButton_Click to reach the view whose list stores and displays
        /// arrangements.
        /// </summary>
        private FoodArrangementController _controller;
        /// <summary>
        /// Supplies the ID for new arrangements and the nickname, birth date or mother name shown
        /// in the title and info text.
        /// </summary>
        private ChildModel _child;
        private ConfigModel _config;
        /// <summary>
        /// Source of every lookup view in the form; the change of its State to Valid is what
        /// triggers all binding.
        /// </summary>
        private FoodDictionaryModel _dictionary;
        /// <summary>
        /// True only when the constructor received no arrangement; OkButton_Click uses it to choose
        /// between adding and updating.
        /// </summary>
        private bool _addNew;
        /// <summary>
        /// Derived from the arrangement's PopulationID in the constructor, not copied from the
        /// forPregnancy argument.
        /// </summary>
        private bool _forPregnancy;

        #region 构造函数

        /// <summary>
        /// Opens the form for a new child arrangement.
        /// </summary>
        public FoodArrangementForm(ConfigModel config, FoodArrangementController controller, ChildModel child)
            : this(config, null, controller, child, false)
        {   
        }
        /// <summary>
        /// Opens the form for a new arrangement; forPregnancy picks mother defaults instead of
        /// child defaults.
        /// </summary>
        public FoodArrangementForm(ConfigModel config, FoodArrangementController controller, ChildModel child, bool forPregnancy)
            : this(config, null, controller, child, forPregnancy)
        {   
        }
        /// <summary>
        /// Opens the form for an existing arrangement; the false passed on is irrelevant because
        /// the mode is re-derived from the arrangement's PopulationID.
        /// </summary>
        public FoodArrangementForm(ConfigModel config, FoodArrangementModel foodArrangement, FoodArrangementController controller, ChildModel child)
            : this(config, foodArrangement, controller, child, false)
        {
        }
        private FoodArrangementForm(ConfigModel config, FoodArrangementModel foodArrangement, FoodArrangementController controller, ChildModel child, bool forPregnancy)
        {
            this.InitializeComponent();
            // The add buttons and OK stay disabled until Dictionary_PropertyChanged has bound the
            // combo boxes they read from.
            this.FoodButton1.IsEnabled = false;
            this.FoodButton2.IsEnabled = false;
            this.FoodButton3.IsEnabled = false;
            this.FoodButton4.IsEnabled = false;
            this.FoodButton5.IsEnabled = false;
            this.FoodButton6.IsEnabled = false;
            this.FoodButton7.IsEnabled = false;
            this.FoodButton8.IsEnabled = false;
            this.FoodButton9.IsEnabled = false;
            this.OkButton.IsEnabled = false;
            _config = config;
            // The handler is attached before Window_Loaded calls LoadData, so the State change
            // that enables the form cannot be missed.
            IFoodDAL _foodDAL = DALHelper.GetFoodDAL(config);
            _dictionary = new FoodDictionaryModel(_foodDAL);
            _dictionary.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.Dictionary_PropertyChanged);
            _foodArrangement = foodArrangement;
            _controller = controller;
            _child = child;

            // New arrangements get defaults. Age 6 is the first entry of the 腹外1_6岁 age list. For
            // the mother group, 6 is outside 18..49, so PopulationGroupComboBox_SelectionChanged
            // replaces it with 18 when it runs with the combo visible.
            if (foodArrangement == null)
            {
                foodArrangement = new FoodArrangementModel();
                foodArrangement.ChildID = child.ID;
                foodArrangement.InputDate = DateTime.Now;
                if (!forPregnancy)
                {
                    foodArrangement.PopulationID = (int)ChildPopulationGroup.腹外1_6岁;
                    foodArrangement.Age = 6;
                }
                else
                {
                    foodArrangement.PopulationID = (int)MotherPopulationGroup.孕早期19_49岁;
                    foodArrangement.Age = 6;
                    foodArrangement.PAL = 1;
                }
                // Days 1 is the only value GetDaysList offers.
                foodArrangement.Days = 1;
                _addNew = true;
            }

			// An ID matching no case leaves _forPregnancy at its default, false, so the form
			// behaves as the child form.
			switch (foodArrangement.PopulationID)
            {
                case (int)ChildPopulationGroup.腹内12月:
                case (int)ChildPopulationGroup.腹外1_6岁:
                case (int)ChildPopulationGroup.腹外7_12岁:
                case (int)ChildPopulationGroup.腹外13_18岁:
                    _forPregnancy = false;
                    break;
                case (int)MotherPopulationGroup.孕早期19_49岁:
                case (int)MotherPopulationGroup.孕中期19_49岁:
                case (int)MotherPopulationGroup.孕晚期19_49岁:
                case (int)MotherPopulationGroup.哺乳期19_49岁:
                    _forPregnancy = true;
                    break;
            }

            // Starts the edit transaction that OkButton_Click ends with EndEdit and Window_Closed
            // can undo with CancelEdit when the dialog is not confirmed.
            foodArrangement.BeginEdit();
            if (_addNew)
            {
                // In mother mode, an empty Mother falls back to a fixed word, so the title never
                // shows a blank name.
                this.Title = "添加 " + (!_forPregnancy ? child.NickName : string.IsNullOrEmpty(child.Mother) ? "妈妈" : child.Mother) + " 的食物安排";
            }
            else
            {
                this.Title = "修改 " + (!_forPregnancy ? child.NickName : string.IsNullOrEmpty(child.Mother) ? "妈妈" : child.Mother) + " 的食物安排";
            }
            this.ChildLabelTextBlock.Text = !_forPregnancy ? "儿童(出生日期)" : "妈妈";
            // Hidden rather than Collapsed, so the PAL label and combo keep their layout space in
            // child mode.
            this.PalLableTextBlock.Visibility = !_forPregnancy ? Visibility.Hidden : Visibility.Visible;
            this.PALComboBox.Visibility = !_forPregnancy ? Visibility.Hidden : Visibility.Visible;

            // The local variable may now hold a freshly created model, so the field must be
            // reassigned for every later handler to see it.
            _foodArrangement = foodArrangement;
        }

        #endregion

        /// <summary>
        /// 处理字典类的属性改变事件，当FoodDictionaryModel的属性State发生改变，则说明类是可用的
        /// </summary>
        private void Dictionary_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property notifications from the dictionary are ignored.
            if (e.PropertyName == "State")
            {
                // If State becomes anything other than Valid, nothing is bound and the buttons
                // stay disabled.
                if (_dictionary.State == ModelState.Valid)
                {
                    //把窗体的各个下拉框绑定指定的数据源

                    if (!_forPregnancy)
                    {
                        PopulationGroupComboBox.ItemsSource = _dictionary.GetChildPopulationGroupView();
                    }
                    else
                    {
                        PopulationGroupComboBox.ItemsSource = _dictionary.GetMotherPopulationGroupView();
                    }

                    // Each numbered row is tied to one fixed food category. Its sub-category,
                    // food, part and gram controls share the row's digit suffix.
                    SubCategoryComboBox1.ItemsSource = _dictionary.GetSubCategoryView((int)FoodCategory.谷类及制品);
                    SubCategoryComboBox2.ItemsSource = _dictionary.GetSubCategoryView((int)FoodCategory.蔬菜类及制品);
                    SubCategoryComboBox3.ItemsSource = _dictionary.GetSubCategoryView((int)FoodCategory.菌藻类);
                    SubCategoryComboBox4.ItemsSource = _dictionary.GetSubCategoryView((int)FoodCategory.水果类及制品);
                    SubCategoryComboBox5.ItemsSource = _dictionary.GetSubCategoryView((int)FoodCategory.坚果种子类);
                    SubCategoryComboBox6.ItemsSource = _dictionary.GetSubCategoryView((int)FoodCategory.畜禽肉类及制品);
                    SubCategoryComboBox7.ItemsSource = _dictionary.GetSubCategoryView((int)FoodCategory.水产品类及制品);
                    SubCategoryComboBox8.ItemsSource = _dictionary.GetSubCategoryView((int)FoodCategory.蛋类及制品);
                    SubCategoryComboBox9.ItemsSource = _dictionary.GetSubCategoryView((int)FoodCategory.乳类及制品);
                    // Selecting index 0 raises the selection change that
                    // SubCategoryComboBox_SelectionChanged uses to fill the matching FoodComboBox,
                    // and that in turn fills the edible part.
                    SubCategoryComboBox1.SelectedIndex = 0;
                    SubCategoryComboBox2.SelectedIndex = 0;
                    SubCategoryComboBox3.SelectedIndex = 0;
                    SubCategoryComboBox4.SelectedIndex = 0;
                    SubCategoryComboBox5.SelectedIndex = 0;
                    SubCategoryComboBox6.SelectedIndex = 0;
                    SubCategoryComboBox7.SelectedIndex = 0;
                    SubCategoryComboBox8.SelectedIndex = 0;
                    SubCategoryComboBox9.SelectedIndex = 0;
                    // Resetting to "0.0" means the user must type a positive amount, because
                    // FoodButton_Click rejects values of 0 or less.
                    this.FoodGramTextBox1.Text = "0.0";
                    this.FoodGramTextBox2.Text = "0.0";
                    this.FoodGramTextBox3.Text = "0.0";
                    this.FoodGramTextBox4.Text = "0.0";
                    this.FoodGramTextBox5.Text = "0.0";
                    this.FoodGramTextBox6.Text = "0.0";
                    this.FoodGramTextBox7.Text = "0.0";
                    this.FoodGramTextBox8.Text = "0.0";
                    this.FoodGramTextBox9.Text = "0.0";
                    DaysComboBox.ItemsSource = GetDaysList();

                    // DataContext is set only after the group and days combos have items, so their
                    // bound selections can resolve.
                    this.DataContext = _foodArrangement;
                    this.FoodList.ItemsSource = _foodArrangement.FoodList;

                    if (!_forPregnancy)
                    {
                        this.ChildInfoTextBlock.Text = string.Format("{0}({1})", this._child.NickName, this._child.BirthDate.ToShortDateString());
                        // The result is ignored here. The same field list is checked again in
                        // OkButton_Click, and only the mother list includes PAL.
                        this._foodArrangement.IsValid("InputDate", "PopulationID", "Age", "Height", "Weight", "Days", "Remark");
                    }
                    else
                    {
                        this.ChildInfoTextBlock.Text = string.Format("{0}", this._child.Mother);
                        this._foodArrangement.IsValid("InputDate", "PopulationID", "Age", "Height", "Weight", "PAL", "Days", "Remark");
                    }

                    //对食物列表按食物分类ID，食物索引进行排序
                    ICollectionView view = CollectionViewSource.GetDefaultView(this.FoodList.ItemsSource);
                    // Clearing first prevents duplicate sort descriptions if State becomes Valid
                    // more than once.
                    view.SortDescriptions.Clear();
                    SortDescription sortDescription = new SortDescription("CategoryID", ListSortDirection.Ascending);
                    view.SortDescriptions.Add(sortDescription);
                    sortDescription = new SortDescription("FoodIndex", ListSortDirection.Ascending);
                    view.SortDescriptions.Add(sortDescription);
                    view.Refresh();

                    // Enabled last, after every source and the DataContext are in place.
                    this.FoodButton1.IsEnabled = true;
                    this.FoodButton2.IsEnabled = true;
                    this.FoodButton3.IsEnabled = true;
                    this.FoodButton4.IsEnabled = true;
                    this.FoodButton5.IsEnabled = true;
                    this.FoodButton6.IsEnabled = true;
                    this.FoodButton7.IsEnabled = true;
                    this.FoodButton8.IsEnabled = true;
                    this.FoodButton9.IsEnabled = true;
                    this.OkButton.IsEnabled = true;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Binding does not happen here; it follows from the State change that loading raises.
            _dictionary.LoadData();
        }
        /// <summary>
        /// The checks run in order: field validation, then a non-empty food list, then group and
        /// age selections. Any failure returns with the edit still open and the dialog still
        /// showing.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Pushes a value still being typed in a bound TextBox into the model, so validation
            // sees it.
            UpdateFocusField();
            int i = 0;

            if (!_forPregnancy)
            {
                if (!_foodArrangement.IsValid("InputDate", "PopulationID", "Age", "Height", "Weight", "Days", "Remark"))
                {
                    return;
                }
            }
            else
            {
                if (!_foodArrangement.IsValid("InputDate", "PopulationID", "Age", "Height", "Weight", "PAL", "Days", "Remark"))
                {
                    return;
                }
            }

            // An arrangement without at least one food item cannot be saved.
            if (_foodArrangement.FoodList.Count <= 0)
            {
                MessageBox.Show("请添加食物和克数！", "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            if (PopulationGroupComboBox.SelectedItem == null || AgeComboBox.SelectedItem == null)
            {
                MessageBox.Show("请选择“所属人群分组”和“年(月)龄”！", "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            //获取记录的人群类型
            object value = ((DataRowView)PopulationGroupComboBox.SelectedItem)["popg_sName"];
            // Builds the name as the main group from FoodHelper, a slash, then the row's
            // popg_sName. A DBNull name yields the main group followed by "/" alone.
            _foodArrangement.PopulationName = FoodHelper.GetPopulationMainGroup(_foodArrangement.PopulationID) + "/" + ((value != DBNull.Value) ? (string)value : string.Empty);

            if (_addNew)
            {
                // In the add path, EndEdit runs whatever i is. Only selecting the new row and
                // scrolling it into view depend on i being positive.
                i = _controller.GetView().GetFoodArrangements().AddFoodArrangement(_foodArrangement);
                _foodArrangement.EndEdit();
                if (i > 0)
                {
                    this._controller.GetView().FoodArrangementList.SelectedItem = _foodArrangement;
                    this._controller.GetView().FoodArrangementList.ScrollIntoView(_foodArrangement);
                }
            }
            else
            {
                // In the update path, a positive count commits the changes. Otherwise CancelEdit
                // restores the values held at BeginEdit.
                i = _controller.GetView().GetFoodArrangements().UpdateFoodArrangement(_foodArrangement);
                if (i > 0)
                {
                    _foodArrangement.EndEdit();
                }
                else
                {
                    _foodArrangement.CancelEdit();
                }
            }

            // The dialog is confirmed on both paths, even when i is 0, so Window_Closed will not
            // call CancelEdit.
            this.DialogResult = true;
        }


        private void UpdateFocusField()
        {
            // Only an element whose exact type is TextBox qualifies; subclasses of TextBox are
            // skipped.
            FrameworkElement obj = Keyboard.FocusedElement as FrameworkElement;
            if (((obj != null) && (obj.GetType() == typeof(TextBox))) && (obj.GetBindingExpression(TextBox.TextProperty) != null))
            {
                obj.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The DataContext is cleared before any rollback, which detaches the bindings from the
            // model.
            DataContext = null;
            // A null DialogResult, which is the case when the window is closed without OK, counts
            // as not confirmed and triggers CancelEdit.
            bool result = DialogResult.HasValue ? DialogResult.Value : false;
            if (_foodArrangement != null && !result)
            {
                _foodArrangement.CancelEdit();
            }
        }

        private void PopulationGroupComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns while the combo is not visible, such as before the window is shown, so the
            // age list is not rebuilt then.
            if (!PopulationGroupComboBox.IsVisible)
            {
                return;
            }
            
            List<int> ageList = null;

            if (_foodArrangement != null)
            {
                // The group is read from the model rather than from the combo box.
                int populationId = _foodArrangement.PopulationID;
                //根据人群分组得到相应的年月龄
                ageList = GetAgeListByPopulationGroup(populationId);
            }

            AgeComboBox.ItemsSource = ageList;

            // Age is kept if the new group allows it; otherwise it becomes the first allowed age.
            // For example, switching to 腹外13_18岁 keeps Age 6 but turns Age 8 into 3. An empty list
            // leaves Age unchanged.
            if (_foodArrangement != null && ageList != null && ageList.Count > 0 && !ageList.Contains(_foodArrangement.Age))
            {
                _foodArrangement.Age = ageList[0];
            }
        }

        private List<int> GetAgeListByPopulationGroup(int populationId)
        {
            List<int> ageList = new List<int>();

            // Each child group has a fixed, short list. A PopulationID with no case returns an
            // empty list.
            switch (populationId)
            {
                case (int)ChildPopulationGroup.腹内12月:
                    ageList.Add(0);
                    ageList.Add(1);
                    ageList.Add(2);
                    ageList.Add(3);
                    ageList.Add(4);
                    ageList.Add(5);
                    break;
                case (int)ChildPopulationGroup.腹外1_6岁:
                    ageList.Add(6);
                    ageList.Add(7);
                    ageList.Add(8);
                    ageList.Add(9);
                    ageList.Add(10);
                    ageList.Add(11);
                    ageList.Add(12);
                    break;
                case (int)ChildPopulationGroup.腹外7_12岁:
                    ageList.Add(1);
                    ageList.Add(2);
                    break;
                case (int)ChildPopulationGroup.腹外13_18岁:
                    ageList.Add(3);
                    ageList.Add(4);
                    ageList.Add(5);
                    ageList.Add(6);
                    break;
                case (int)MotherPopulationGroup.孕早期19_49岁:
                case (int)MotherPopulationGroup.孕中期19_49岁:
                case (int)MotherPopulationGroup.孕晚期19_49岁:
                case (int)MotherPopulationGroup.哺乳期19_49岁:
                    // Adds 18 through 49 inclusive, 32 values in total.
                    for (int i = 18; i < 50; i++)
                    {
                        ageList.Add(i);
                    }
                    break;
            }

            return ageList;
        }

        private List<byte> GetDaysList()
        {
            // Days is limited to a single option, 1.
            List<byte> daysList = new List<byte>();
            daysList.Add(1);
            return daysList;
        }

        private void SubCategoryComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Uses OriginalSource so one handler serves all nine sub-category combos. Null and
            // DBNull selections are ignored.
            ComboBox comboBox = e.OriginalSource as ComboBox;
            if (comboBox != null
                && comboBox.SelectedValue != null
                && comboBox.SelectedValue != DBNull.Value)
            {
                // Removes every non-digit character to get the row number; for example,
                // SubCategoryComboBox7 gives "7" and targets FoodComboBox7.
                string numbString = Regex.Replace(comboBox.Name, @"\D", "");
                string foodName = "FoodComboBox" + numbString;
                ComboBox foodComboBox = this.FoodPanelGrid.FindName(foodName) as ComboBox;
                if (foodComboBox != null)
                {
                    // Assumes the selected value is an int category ID. Setting index 0 selects
                    // the first food, which triggers FoodComboBox_SelectionChanged.
                    foodComboBox.ItemsSource = _dictionary.GetFoodView((int)comboBox.SelectedValue);
                    foodComboBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// 添加食物按钮的单击事件
        /// </summary>
        private void FoodButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's digit suffix locates the four controls of its row. If any of them is
            // missing, the click does nothing.
            Button button = e.OriginalSource as Button;
            if (button != null)
            {
                string numbString = Regex.Replace(button.Name, @"\D", "");
                string subCategoryName = "SubCategoryComboBox" + numbString;
                string foodName = "FoodComboBox" + numbString;
                string foodPartName = "FoodPartTextBox" + numbString;
                string foodGramName = "FoodGramTextBox" + numbString;
                ComboBox subCategoryComboBox = this.FoodPanelGrid.FindName(subCategoryName) as ComboBox;
                ComboBox foodComboBox = this.FoodPanelGrid.FindName(foodName) as ComboBox;
                TextBox foodPartTextBox = this.FoodPanelGrid.FindName(foodPartName) as TextBox;
                TextBox foodGramTextBox = this.FoodPanelGrid.FindName(foodGramName) as TextBox;
                if (subCategoryComboBox != null && foodComboBox != null && foodPartTextBox != null && foodGramTextBox != null)
                {
                    // Each failed check shows a message, focuses the offending control and returns
                    // without touching FoodList.
                    if (subCategoryComboBox.SelectedValue == null)
                    {
                        MessageBox.Show("请选择食物分类！", "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Warning);
                        subCategoryComboBox.Focus();
                        return;
                    }
                    if (foodComboBox.SelectedValue == null)
                    {
                        MessageBox.Show("请选择食物！", "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Warning);
                        foodComboBox.Focus();
                        return;
                    }
                    if (string.IsNullOrEmpty(foodPartTextBox.Text))
                    {
                        MessageBox.Show("请输入食物的可食部！", "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Warning);
                        foodPartTextBox.Focus();
                        return;
                    }

                    double foodPart;
                    // TryParse uses the current culture, the same culture that ToString uses in
                    // FoodComboBox_SelectionChanged when it fills this box.
                    if (!double.TryParse(foodPartTextBox.Text, out foodPart))
                    {
                        MessageBox.Show("输入数据格式不正确，可食部只允许输入数字！", "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Error);
                        foodPartTextBox.Focus();
                        return;
                    }
                    // The edible part must lie in (0, 100]: 100 is accepted, while 0 and 100.5 are
                    // rejected.
                    if (foodPart <= 0 || foodPart > 100)
                    {
                        MessageBox.Show("输入数据不正确，可食部只允许输入大于 0 并且小于等于 100 的数字！", "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Error);
                        foodPartTextBox.Focus();
                        return;
                    }

                    if (string.IsNullOrEmpty(foodGramTextBox.Text))
                    {
                        MessageBox.Show("请输入食物的克数！", "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Warning);
                        foodGramTextBox.Focus();
                        return;
                    }

                    double foodGram;
                    if (!double.TryParse(foodGramTextBox.Text, out foodGram))
                    {
                        MessageBox.Show("输入数据格式不正确，食物克数只允许输入数字！", "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Error);
                        foodGramTextBox.Focus();
                        return;
                    }
                    // Zero is rejected, so the "0.0" left by a reset or an earlier add must be
                    // replaced before adding again.
                    if (foodGram <= 0)
                    {
                        MessageBox.Show("输入数据不正确，食物克数只允许输入大于 0 的数字！", "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Error);
                        foodGramTextBox.Focus();
                        return;
                    }

                    object value;
                    // Each item gets a new Guid, so adding the same food twice produces two
                    // separate entries.
                    FoodListItemModel food = new FoodListItemModel();
                    food.ID = Guid.NewGuid();
                    food.CategoryID = (int)subCategoryComboBox.SelectedValue;
                    food.CategoryPath = this._dictionary.GetCategoryPath(food.CategoryID);
                    food.FoodID = (Guid)foodComboBox.SelectedValue;
                    value = ((DataRowView)foodComboBox.SelectedItem)["food_iIndex"];
                    // DBNull index or name values become 0 or an empty string instead of throwing
                    // on the cast.
                    food.FoodIndex = (value != DBNull.Value) ? (int)value : 0;
                    value = ((DataRowView)foodComboBox.SelectedItem)["food_sName"];
                    food.FoodName = (value != DBNull.Value) ? (string)value : "";
                    food.FoodPart = foodPart;
                    food.FoodGram = foodGram;
                    // Only the gram box is reset afterwards. The category, food and part remain,
                    // so the same food can be added again with a new amount.
                    _foodArrangement.FoodList.Add(food);
                    foodGramTextBox.Text = "0.0";
                }
            }
        }

        private void ModifyFoodMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The form edits the same instance that sits in FoodList, not a separate one.
            FoodListItemModel food = this.FoodList.SelectedItem as FoodListItemModel;

            if (food != null)
            {
                FoodListItemForm view = new FoodListItemForm(food);
                // The item dialog is owned by this form's owner, not by this form.
                view.Owner = this.Owner;
                view.ShowDialog();
            }
        }
        private void DeleteFoodMenuItem_Click(object sender, RoutedEventArgs e)
        {
            FoodListItemModel food = this.FoodList.SelectedItem as FoodListItemModel;

            if (food != null)
            {
                // Removes the item from the model's list; the displayed list follows it through
                // the bound view.
                _foodArrangement.FoodList.Remove(food);
            }
        }
        private void FoodComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handles the food combos of all rows; the selected value is cast to a Guid food ID.
            if (e.OriginalSource is ComboBox)
            {
                ComboBox foodComboBox = (ComboBox)e.OriginalSource;
                if (foodComboBox != null
                    && foodComboBox.SelectedValue != null
                    && foodComboBox.SelectedValue != DBNull.Value)
                {
                    // The row digit maps, for example, FoodComboBox3 to FoodPartTextBox3.
                    string numbString = Regex.Replace(foodComboBox.Name, @"\D", "");
                    string foodPartName = "FoodPartTextBox" + numbString;
                    TextBox foodPartTextBox = this.FoodPanelGrid.FindName(foodPartName) as TextBox;
                    if (foodPartTextBox != null)
                    {
                        double? foodPart = _dictionary.GetFoodPartByFoodId((Guid)foodComboBox.SelectedValue);
                        // Falls back to "100" when the dictionary has no edible part for the food.
                        foodPartTextBox.Text = (foodPart.HasValue) ? foodPart.Value.ToString() : "100";
                    }
                }
            }
        }

    }
}
