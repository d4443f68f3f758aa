/*
 * Shows the visit cards of the child given as DataContext, sorted by MeasureDate, and connects
 * them to the growth-compare and growth-assessment subviews. SetModelController must run first: it
 * binds the collection, adds the sort, registers this view with the controller and hands the
 * sorted view and one GrowthCompareModel to the subviews. When the DataContext changes to a
 * different child, the cards reload at once if the enclosing tab is selected. Otherwise a dirty
 * flag defers the reload until Loaded fires while the tab is shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Interaction logic for VisitCardsView.xaml
    /// </summary>
    public partial class VisitCardsView : UserControl
    {
        //main objects
        private VisitCardCollectionModel _visitCards = null;
        private VisitCardsController _visitCardsController = null;
        private ChildModel _child;
        /// <summary>
        /// was dirty when it was not shown
        /// </summary>
        private bool _isDirty;
        public VisitCardsView()
        {
            InitializeComponent();
        }
        public void SetModelController(VisitCardsController controller, VisitCardCollectionModel visitCards)
        {
            _visitCards = visitCards;
            _visitCardsController = controller;
            VisitCardList.ItemsSource = visitCards;

            // The default view is shared by bindings to the same collection, so this sort also
            // applies to the view passed to growthCompareView below.
            ICollectionView _visitCardsView = CollectionViewSource.GetDefaultView(VisitCardList.ItemsSource);
            _visitCardsView.SortDescriptions.Add(new SortDescription("MeasureDate", ListSortDirection.Ascending));

            _visitCardsController.SetView(this);
            _visitCardsController.LoadCommandBinding();


            growthCompareView.SetVisitCardsView(_visitCardsView);
            GrowthCompareModel growthCompareModel = new GrowthCompareModel();
            growthCompareView.SetModelController(growthCompareModel, new GrowthCompareController());

            // The assessment view receives the same growthCompareModel instance the compare view
            // was given.
            growthAssessmentView.SetModelController(new GrowthAssessmentModel(), 
                new GrowthAssessmentController(),
                growthCompareModel);
        }

        public ChildModel GetChild()
        {
            return _child;
        }

        public VisitCardCollectionModel GetVisitCards()
        {
            return _visitCards;
        }

        public VisitCardsController GetController()
        {
            return _visitCardsController;
        }

        public Window OwnerWindow
        {
            get { return Window.GetWindow(this); }
        }

        public bool IsTabShow
        {
            get
            {
                bool IsShow = false;
                DependencyObject parent = this;
                // Walks logical parents up to the first TabItem and reports its IsSelected; with
                // no TabItem ancestor it returns false, so the view only marks itself dirty.
                while ((parent = LogicalTreeHelper.GetParent(parent)) != null)
                {
                    if (parent.GetType() == typeof(TabItem))
                    {
                        IsShow = ((TabItem)parent).IsSelected;
                        break;
                    }
                }

                return IsShow;
            }
        }

        private void LoadVisitCards()
        {
            growthCompareView.SetChild(_child);

            // Before SetModelController has run nothing is loaded, yet the dirty flag below is
            // still cleared.
            if (_visitCards != null && _visitCardsController != null)
            {
                if (_child != null)
                {
                    _visitCardsController.LoadData(_child.ID, _child);
                }
                else
                {
                    _visitCardsController.ClearData();
                }
            }

            _isDirty = false;
        }

        private void VisitCardsUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsTabShow && _isDirty)
            {
                LoadVisitCards();
            }
        }

        private void VisitCardsUI_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            object childData = this.DataContext;
            // A DataContext that is not a ChildModel becomes null, which leads to ClearData
            // instead of LoadData.
            ChildModel child = childData as ChildModel;

            // Reference comparison, so setting the same child again triggers no reload.
            if (child != _child)
            {
                _child = child;

                if (IsTabShow)
                {
                    LoadVisitCards();
                }
                else
                {
                    _isDirty = true;
                }
            }
        }

        private void VisitCardList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            growthCompareView.DataContext = VisitCardList.SelectedItem;         
        }

    }
}
