/*
 * Code-behind for the growth assessment view. SetModelController binds the view to its model,
 * attaches the controller to this view and clears its data, then subscribes to the compare model.
 * On each State change of the compare model, the handler routes to the controller: Valid loads
 * assessment data from the compare model, Fetching shows a fetching text, and any other state
 * clears the display. Help hyperlinks are passed to GrowthCurveHelper with the link target.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Win32;
using System.ComponentModel;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// GrowthAssessmentView.xaml 的交互逻辑
    /// </summary>
    public partial class GrowthAssessmentView : UserControl
    {
        private GrowthAssessmentModel _model;
        private GrowthAssessmentController _controller;
        private GrowthCompareModel _compareModel;

        public GrowthAssessmentView()
        {
            InitializeComponent();
        }

        public void SetModelController(GrowthAssessmentModel model, GrowthAssessmentController controller,
            GrowthCompareModel compareModel)
        {
            _model = model;
            this.DataContext = model;
            _controller = controller;
            _controller.SetView(this);
            _controller.ClearData();
            
            _compareModel = compareModel;
            // The handler is added on every call, so calling this twice with the same compare
            // model handles each State change twice.
            _compareModel.PropertyChanged += new PropertyChangedEventHandler(CompareModel_PropertyChanged);

        }

        private void CompareModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only State changes matter, and other property notifications from the compare model
            // are ignored.
            if(e.PropertyName == "State")
            {
                if (_compareModel.State == ModelState.Valid)
                {
                    _controller.LoadAssessmentData(_compareModel);
                }
                else if (_compareModel.State == ModelState.Fetching)
                {
                    _controller.SetFetchingText();
                }
                else
                {
                    _controller.ClearData();
                }
            }
        }

        #region 公共方法
        public GrowthAssessmentModel GetModel()
        {
            return _model;
        }

        public GrowthAssessmentController GetController()
        {
            return _controller;
        }

        public GrowthCompareModel GetCompareModel()
        {
            return _compareModel;
        }

        #endregion

        #region 事件处理

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            GrowthCurveHelper.ShowHelp(e.Uri.ToString());
        }

        #endregion

    }
}
