/*
 * Drives the WPF panel that lists children and hands the selected child to four detail panels.
 * SetModelController subscribes to the children model, binds it to the list, wires the controller
 * and gives each detail panel its own controller and a model built on a data-access object chosen
 * from the configuration. When the panel loads, it applies the configured item template and sort,
 * then listens to the config for changes to them. Search menus sync their checkmarks from config
 * when opened and write them back when closed. Searches pass a key, a value and a match mode to
 * the controller's LoadData.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Globalization;
using System.Windows.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Children View
    /// </summary>
    public partial class ChildrenView : UserControl
    {
        #region Members

        /// <summary>
        /// Children collection shown in ChildrenList; this view listens to its StateChanged and
        /// CollectionChanged events.
        /// </summary>
        private ChildrenModel _children;
        private ChildrenController _childrenController;
        /// <summary>
        /// Kept so that Unloaded can detach the same handler that Loaded attached to the config's
        /// PropertyChanged.
        /// </summary>
        private PropertyChangedEventHandler _configPropertyChangedEventHandler;
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ChildrenView class.
        /// </summary>
        public ChildrenView()
        {
            InitializeComponent();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Must run before the view is useful: GetChildren, GetController, RefreshChildList and the
        /// search handlers all use the fields set here. The data-access objects come from the
        /// config, so the owning window should already be known. Outside a MainForm, GetConfig
        /// returns a default ConfigModel.
        /// </summary>
        public void SetModelController(ChildrenController controller, ChildrenModel children)
        {
            _children = children;
            _children.StateChanged += new EventHandler(Children_StateChanged);
            _children.CollectionChanged += new NotifyCollectionChangedEventHandler(Children_CollectionChanged);

            this.ChildrenList.ItemsSource = children;

            _childrenController = controller;
            _childrenController.SetView(this);
            _childrenController.LoadCommandBinding();
            // OwnerWindow as MainForm yields null when the control is not hosted in a MainForm.
            _childrenController.LoadParentCommandBinding(this.OwnerWindow as MainForm);

            ConfigModel config = this.GetConfig();
            IVisitCardsDAL visitCardsDAL = DALHelper.GetVisitCardsDAL(config);
            IMilestonesDAL  milestonesDAL = DALHelper.GetMilestonesDAL(config);
            IFoodDAL foodDAL = DALHelper.GetFoodDAL(config);
            IImmunityDAL immunityDAL = DALHelper.GetImmunityDAL(config);
            this.visitCardsView.SetModelController(new VisitCardsController(), new VisitCardCollectionModel(visitCardsDAL));
            this.milestonesView.SetModelController(new MilestonesController(), new MilestonesModel(milestonesDAL));
            this.foodArrangementView.SetModelController(new FoodArrangementController(), new FoodArrangementCollectionModel(foodDAL));
            // The immunity panel takes its arguments in a different order from the other three:
            // two separate ImmunityCollectionModel instances built over the same DAL, followed by
            // the controller.
            this.immunityView.SetModelController(new ImmunityCollectionModel(immunityDAL),new ImmunityCollectionModel(immunityDAL), new ImmunityController());
        }


        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Rewrites the summary text with the current count after any add, remove or reset. For
            // example, three children show the count 3.
            this.ChildrenListSummary.Text = "找到 " + this._children.Count.ToString() + " 名儿童";
        }

        private void Children_StateChanged(object sender, EventArgs e)
        {
            // The progress bar spins only while the model reports Fetching. Every other state
            // stops it.
            if (this._children.State == ModelState.Fetching)
            {
                this.ChildrenListProgressBar.IsIndeterminate = true;
            }
            else
            {
                this.ChildrenListProgressBar.IsIndeterminate = false;
            }
        }

        

        /// <summary>
        /// 获取儿童集合
        /// </summary>
        public ChildrenModel GetChildren()
        {
            return _children;
        }

        public ChildrenController GetController()
        {
            return _childrenController;
        }

        /// <summary>
        /// 获取配置
        /// </summary>
        public ConfigModel GetConfig()
        {
            if (this.OwnerWindow is MainForm)
            {
                return (this.OwnerWindow as MainForm).GetConfigModel();
            }
            else
            {
                return new ConfigModel();
            }
        }

        public Window OwnerWindow
        {
            get
            {
                return Window.GetWindow(this);
            }
        }
        /// <summary>
        /// CLR wrapper over the attached SelectedChildProperty on this control. Because the
        /// property is registered with Inherits, elements inside this view read the same child
        /// unless they set their own value.
        /// </summary>
        public ChildModel SelectedChild
        {

            get { return GetSelectedChild(this); }
            set { SetSelectedChild(this, value); }

        }

        // Using a DependencyProperty as the backing store for SelectedChild.  This enables animation, styling, binding, etc...
        internal static readonly DependencyProperty SelectedChildProperty =
            DependencyProperty.RegisterAttached("SelectedChild", typeof(ChildModel), typeof(ChildrenView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));


        public static ChildModel GetSelectedChild(UIElement element)
        {
            return (ChildModel)element.GetValue(SelectedChildProperty);
        }
        public static void SetSelectedChild(UIElement element, ChildModel value)
        {
            element.SetValue(SelectedChildProperty, value);
        }


        /// <summary>
        /// Reloads the full list through the controller without search arguments. It needs
        /// SetModelController to have run first.
        /// </summary>
        public void RefreshChildList()
        {
            _childrenController.LoadData();
        }


        #endregion
        #region Event Handlers

        /// <summary>
        /// Template and sort are applied only when the config is already Valid; otherwise the State
        /// branch of ChildrenView_PropertyChanged applies them later. LoadData is skipped when no
        /// controller has been set yet.
        /// </summary>
        private void ChildrenUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.GetConfig().State == ModelState.Valid)
            {
                ChangeChildrenListView();
                SortChildrenListView();
            }
            _configPropertyChangedEventHandler = new PropertyChangedEventHandler(ChildrenView_PropertyChanged);
            this.GetConfig().PropertyChanged += _configPropertyChangedEventHandler;

            this.CancelSerachChildButton.IsEnabled = false;
            if (_childrenController != null)
            {
                _childrenController.LoadData();
            }
        }


        private void ChildrenUI_Unloaded(object sender, RoutedEventArgs e)
        {
            this.GetConfig().PropertyChanged -= _configPropertyChangedEventHandler;
        }

        /// <summary>
        /// A change to State reapplies both the template and the sort, then returns. Other property
        /// changes take effect only while the config is Valid, and each touches just the part it
        /// affects.
        /// </summary>
        private void ChildrenView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "State")
            {
                if (this.GetConfig().State == ModelState.Valid)
                {
                    ChangeChildrenListView();
                    SortChildrenListView();
                }
                return;
            }


            if (this.GetConfig().State == ModelState.Valid)
            {

                if (e.PropertyName == "ChildImageList" || e.PropertyName == "ChildListItem")
                {
                    ChangeChildrenListView();
                }
                if (e.PropertyName == "SortKey" || e.PropertyName == "SortDirection")
                {
                    SortChildrenListView();
                }
            }

        }

        private void ChangeChildrenListView()
        {

            string newImageList = this.GetConfig().ChildImageList;
            // Normalizes the setting: any value other than "SmallImage", including null, becomes
            // "BigImage". Likewise, in the next step anything other than "Name" becomes
            // "NickName".
            newImageList = (newImageList == "SmallImage" ? "SmallImage" : "BigImage");

            string newListItem = this.GetConfig().ChildListItem;
            newListItem = (newListItem == "Name" ? "Name" : "NickName");

            MenuItem currentImageListMenuItem = null;
            // Finds the image-list menu item whose Tag matches the normalized value so that its
            // icon can be shown on the style button. If no item matches, the variable holds the
            // cast of the last item in the menu.
            foreach (object obj in this.ImageListContextMenu.Items)
            {
                currentImageListMenuItem = obj as MenuItem;
                if (currentImageListMenuItem != null)
                {
                    if (currentImageListMenuItem.Tag.ToString() == newImageList)
                    {
                        break;
                    }
                }
            }

            if (currentImageListMenuItem != null)
            {
                ChildrenListStyleImage.Source = ((Image)currentImageListMenuItem.Icon).Source;
            }


            // Chooses one of four templates from size × label. For example, "SmallImage" with
            // "Name" selects ChildrenListNameSmallItemTemplate.
            if (newImageList == "BigImage")
            {

                if (newListItem == "NickName")
                {
                    this.ChildrenList.ItemTemplate = this.FindResource("ChildrenListBigItemTemplate") as DataTemplate;
                }
                else
                {
                    this.ChildrenList.ItemTemplate = this.FindResource("ChildrenListNameBigItemTemplate") as DataTemplate;
                }
            }
            else
            {
                //"SmallImage"
                if (newListItem == "NickName")
                {
                    this.ChildrenList.ItemTemplate = this.FindResource("ChildrenListSmallItemTemplate") as DataTemplate;
                }
                else
                {
                    this.ChildrenList.ItemTemplate = this.FindResource("ChildrenListNameSmallItemTemplate") as DataTemplate;
                }
            }
        }

        private void SortChildrenListView()
        {
            // Maps the config's sort key to a ChildModel property name; unknown or empty keys sort
            // by BirthDate.
            string newSortKey = GrowthCurveHelper.GetPropertyNameFromSortKey(this.GetConfig().SortKey);
            //升序asc
            ListSortDirection newSortDirection = (ListSortDirection)(this.GetConfig().SortDirection == "ASC" ? 0 : 1);

            // Sorting is applied to the default view of the items source, so the same sort is seen
            // by any control bound to that collection's default view. Clearing first keeps only
            // one sort description.
            ICollectionView defaultView = CollectionViewSource.GetDefaultView(this.ChildrenList.ItemsSource);
            defaultView.Culture = CultureInfo.CurrentCulture;

            defaultView.SortDescriptions.Clear();
            defaultView.SortDescriptions.Add(new SortDescription(newSortKey, newSortDirection));
            defaultView.Refresh();
        }


        /// <summary>
        /// Passes the selected child, or null when nothing is selected, to all four detail panels
        /// and to the inherited SelectedChild property.
        /// </summary>
        private void ChildrenList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            ChildModel child = ChildrenList.SelectedItem as ChildModel;
            this.visitCardsView.DataContext = child;
            this.milestonesView.DataContext = child;
            this.foodArrangementView.DataContext = child;
            this.immunityView.DataContext = child;
            this.SelectedChild = child;
        }


        private void ImageListMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem imageListMenuItem = sender as MenuItem;
            if (imageListMenuItem != null)
            {
                // Only updates the config. The resulting ChildImageList change reaches
                // ChangeChildrenListView through ChildrenView_PropertyChanged.
                this.GetConfig().ChildImageList = imageListMenuItem.Tag.ToString();
            }
        }
        /// <summary>
        /// Makes each group act like radio buttons: the clicked item is checked, and other items in
        /// the same group are unchecked. Items that belong to neither group are left alone.
        /// </summary>
        private void SearchKeyMenuItem_Click(object sender, RoutedEventArgs e)
        {

            MenuItem searchKeyMenuItem = sender as MenuItem;
            if (searchKeyMenuItem != null)
            {
                searchKeyMenuItem.IsChecked = true;
                ContextMenu contextMenu = searchKeyMenuItem.Parent as ContextMenu;
                if (contextMenu != null)
                {
                    foreach (object obj in contextMenu.Items)
                    {
                        MenuItem otherMenuItem = obj as MenuItem;
                        if (otherMenuItem != null)
                        {
                            if (otherMenuItem != searchKeyMenuItem
                                && this.IsSameGroupMenuItem(otherMenuItem, searchKeyMenuItem))
                            {
                                otherMenuItem.IsChecked = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The group is decided by Name prefix. Two items match only if both start with "SearchKey"
        /// or both start with "PreciseSearch".
        /// </summary>
        private bool IsSameGroupMenuItem(MenuItem first, MenuItem second)
        {
            bool isSameGroup = false;
            if (this.IsSearchKeyGroupMenuItem(first))
            {
                if (this.IsSearchKeyGroupMenuItem(second))
                {
                    isSameGroup = true;
                }
            }
            else if (this.IsPreciseSearchGroupMenuItem(first)
                && this.IsPreciseSearchGroupMenuItem(second))
            {
                isSameGroup = true;
            }
            return isSameGroup;
        }

        private bool IsSearchKeyGroupMenuItem(MenuItem mi)
        {
            if (mi.Name != "" && mi.Name.StartsWith("SearchKey"))
            {
                return true;
            }
            return false;
        }

        private bool IsPreciseSearchGroupMenuItem(MenuItem mi)
        {
            if (mi.Name != "" && mi.Name.StartsWith("PreciseSearch"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Syncs the checkmarks with the config each time the menu opens, using "NickName" and "2"
        /// when a setting is empty. An item is checked if its Tag equals either value, whichever
        /// group it belongs to.
        /// </summary>
        private void SearchKeyContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            String searchKey = "NickName";
            string preciseSearch = "2";

            String configSearchKey = this.GetConfig().SearchKey;
            if (!String.IsNullOrEmpty(configSearchKey))
            {
                searchKey = configSearchKey;
            }

            string configPreciseSearch = this.GetConfig().PreciseSearch;
            if (!String.IsNullOrEmpty(configPreciseSearch))
            {
                preciseSearch = configPreciseSearch;
            }

            foreach (object obj in this.SearchKeyContextMenu.Items)
            {

                MenuItem mi = obj as MenuItem;
                if (mi != null)
                {
                    if (mi.Tag.ToString() == searchKey || mi.Tag.ToString() == preciseSearch)
                    {
                        mi.IsChecked = true;
                    }
                    else
                    {
                        mi.IsChecked = false;
                    }
                }
            }

        }

        /// <summary>
        /// Reads the checkmarks back into the config. If a group has several checked items, the
        /// last one wins. If a group has none checked, its default ("NickName" or "2") is saved.
        /// </summary>
        private void SearchKeyContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            String searchKey = "NickName";
            string preciseSearch = "2";
            foreach (object obj in this.SearchKeyContextMenu.Items)
            {

                MenuItem mi = obj as MenuItem;
                if (mi != null
                    && mi.IsChecked)
                {
                    if (IsSearchKeyGroupMenuItem(mi))
                    {
                        searchKey = mi.Tag.ToString();
                    }
                    else if (IsPreciseSearchGroupMenuItem(mi))
                    {
                        preciseSearch = mi.Tag.ToString();
                    }
                }
            }
            this.GetConfig().SearchKey = searchKey;
            this.GetConfig().PreciseSearch = preciseSearch;

        }


        private void SearchChildButton_Click(object sender, RoutedEventArgs e)
        {
            //开始搜索
            SearchChildren();
        }
        private void SearchChildren()
        {

            // Trims the text and doubles each single quote, the form a single-quoted SQL literal
            // uses. For example, O'Neil becomes O''Neil.
            string value = SearchChildTextBox.Text.Trim().Replace("'", "''");

            string searchKey = "NickName";
            string preciseSearch = "2";


            String configSearchKey = this.GetConfig().SearchKey;
            if (!String.IsNullOrEmpty(configSearchKey))
            {
                // Single quotes are removed from the key rather than doubled.
                searchKey = configSearchKey.Replace("'", "");
            }


            string configPreciseSearch = this.GetConfig().PreciseSearch;
            if (!String.IsNullOrEmpty(configPreciseSearch))
            {
                preciseSearch = configPreciseSearch;
            }


            // Empty search text turns all three arguments into null. The call then matches the one
            // made by the cancel button and loads the unfiltered list, although the cancel button
            // is still enabled.
            if (String.IsNullOrEmpty(value))
            {
                searchKey = null;
                value = null;
                preciseSearch = null;
            }


            _childrenController.LoadData(searchKey, value, preciseSearch);
            this.CancelSerachChildButton.IsEnabled = true;
        }


        private void SearchChildTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Enter in the text box runs the same search as the search button.
            if (e.Key == Key.Return)
            {
                SearchChildren();
            }
        }


        /// <summary>
        /// Loads the unfiltered list and disables the button until the next search.
        /// </summary>
        private void CancelSerachChildButton_Click(object sender, RoutedEventArgs e)
        {
            _childrenController.LoadData(null, null, null);
            this.CancelSerachChildButton.IsEnabled = false;
        }

       

        #endregion
    }
}
