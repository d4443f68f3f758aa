/*
 * Hosts the growth comparison UI. It recomputes the child's age at measurement and asks the
 * controller to reload comparison data whenever its inputs change. SetModelController wires the
 * model and controller, and SetChild supplies the child. The control's DataContext supplies the
 * current VisitCardModel. Changes to the child's BirthDate or Sex, or a new DataContext, trigger a
 * full reload. Changes to a single measurement on the visit card trigger a reload tagged with the
 * matching CalculateType.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Cyriza.WinApp.GrowthCurve
{
    public partial class GrowthCompareView : UserControl
    {
        private GrowthCompareModel _compareResult;
        private GrowthCompareController _controller;
        private ChildModel _child;

        /// <summary>
        /// Only stored and returned here.
        /// </summary>
        private ICollectionView _visitCardsView;
        private VisitCardModel _visitCard;

        #region 构造函数

        public GrowthCompareView()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Must run before any refresh path fires, because RefreshCompareUI and
        /// VisitCard_PropertyChanged call _controller without a null check.
        /// </summary>
        public void SetModelController(GrowthCompareModel compareResult, GrowthCompareController controller)
        {
            _compareResult = compareResult;
            _controller = controller;

            WHOWrapPanel.DataContext = compareResult;

            //设置View
            _controller.SetView(this);

            _controller.LoadCommandBinding();
        }

        #region 对数据源的操作

        public GrowthCompareModel GetCompareResult()
        {
            return _compareResult;
        }

        public void SetChild(ChildModel child)
        {
            // Detaching from the previous child stops it from triggering refreshes. Assigning a
            // child does not refresh by itself; the next DataContext change or BirthDate/Sex
            // change does.
            if (_child != null)
            {
                _child.PropertyChanged -= new PropertyChangedEventHandler(Child_PropertyChanged);
            }
            _child = child;
            if (_child != null)
            {
                _child.PropertyChanged += new PropertyChangedEventHandler(Child_PropertyChanged);
            }
        }
        public ChildModel GetChild()
        {
            return _child;
        }

        public void SetVisitCardsView(ICollectionView visitCardsView)
        {
            _visitCardsView = visitCardsView;
        }
        public ICollectionView GetVisitCardsView()
        {
            return _visitCardsView;
        }

        public VisitCardModel GetVisitCard()
        {
            return _visitCard;
        }

        #endregion

        public Window OwnerWindow
        {
            get { return Window.GetWindow(this); }
        }

        #region 本类事件

        private void GrowthCompareUI_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_visitCard != null)
            {
                // Detaches from the outgoing card; RefreshCompareUI reattaches the handler to the
                // new one.
                _visitCard.PropertyChanged -= new PropertyChangedEventHandler(VisitCard_PropertyChanged);
            }
            // Becomes null when the DataContext is not a VisitCardModel, so the refresh below
            // clears the comparison data.
            _visitCard = this.DataContext as VisitCardModel;

            //刷新数据
            RefreshCompareUI();
        }

        #endregion

        #region 内部方法

        private void Child_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // These are the only child properties the age and sex passed to LoadData depend on.
            if (e.PropertyName == "BirthDate" || e.PropertyName == "Sex")
            {
                RefreshCompareUI();
            }
        }

        /// <summary>
        /// 刷新生长评估UI界面
        /// </summary>
        private void RefreshCompareUI()
        {
            //如果当前有选择，并且有待鉴定的对象，则加载数据
            if (_visitCard != null && _child != null)
            {
                // TimeSpan.Days counts whole days, so a measurement 30 days and 5 hours after
                // birth gives 30. A measure date before the birth date gives a negative age.
                int ageInDays = (_visitCard.MeasureDate - _child.BirthDate).Days;

                //加载所有比较的数据
                _controller.LoadData(ageInDays,
                                     _child.Sex,
                                     _visitCard);

                // Removing before adding keeps exactly one subscription, however many times the
                // refresh runs for the same card.
                _visitCard.PropertyChanged -= new PropertyChangedEventHandler(VisitCard_PropertyChanged);
                _visitCard.PropertyChanged += new PropertyChangedEventHandler(VisitCard_PropertyChanged);
            }
            //否则清空评估结果
            else
            {
                _controller.ClearCompareData();
            }
        }

        //单个指标发生更改
        private void VisitCard_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_visitCard != null && _child != null)
            {
                // Stays null for property names not listed, and LoadData is still called with that
                // null type.
                CalculateType? singleChangeType = null;
                switch (e.PropertyName)
                {
                    case "Weight": singleChangeType = CalculateType.WFA; break;
                    case "IsOedema": singleChangeType = CalculateType.WFA; break;
                    case "Height": singleChangeType = CalculateType.HFA; break;
                    case "IsStanding": singleChangeType = CalculateType.HFA; break;
                    case "HC": singleChangeType = CalculateType.HCA; break;
                    case "AC": singleChangeType = CalculateType.ACA; break;
                    case "TSF": singleChangeType = CalculateType.TSF; break;
                    case "SSF": singleChangeType = CalculateType.SSF; break;
                }

                int ageInDays = (_visitCard.MeasureDate - _child.BirthDate).Days;
                _controller.LoadData(ageInDays,
                                     _child.Sex,
                                     _visitCard,
                                     singleChangeType);
            }
        }
        #endregion
    }
}
