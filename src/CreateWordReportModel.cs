using System;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;
using DataTable = System.Data.DataTable;
using DataRow = System.Data.DataRow;
using DataSet = System.Data.DataSet;
using DataRowVersion = System.Data.DataRowVersion;
using System.ComponentModel;

namespace Cyriza.WinApp.GrowthCurve
{
    public class CreateWordReportModel : DataModel
    {
        /// <summary>
        /// Word报表模版所在目录
        /// </summary>
        const string TEMPLATEDIR = "Template";

        /// <summary>
        /// Reset to 0 at the start of every report run.
        /// </summary>
        private int _createStatus;
        private string _errorCode;
        private string _errorDescription;

        public CreateWordReportModel()
        {
        }

        public int CreateStatus
        {
            get { return _createStatus; }
            set { SetPropertyValue("CreateStatus", ref _createStatus, value); }
        }
        public string ErrorCode
        {
            get { return _errorCode; }
            set { SetPropertyValue("ErrorCode", ref _errorCode, value); }
        }
        public string ErrorDescription
        {
            get { return _errorDescription; }
            set { SetPropertyValue("ErrorDescription", ref _errorDescription, value); }
        }

        /// <summary>
        /// Bundles the inputs so they can pass to the pool thread as one object.
        /// </summary>
        class StateObject
        {
            public ChildModel child;
            public VisitCardModel visitCard;
            public ICollectionView visitCardView;
            public GrowthCompareModel compareResult;
            public GrowthAssessmentModel growthAssessment;
            public ConfigModel config;
        }

        public void CreateWordReport(ChildModel child, VisitCardModel visitCard, ICollectionView visitCardView, GrowthCompareModel compareResult, GrowthAssessmentModel growthAssessment, ConfigModel config)
        {
            StateObject stateObj = new StateObject();
            stateObj.child = child;
            stateObj.visitCard = visitCard;
            stateObj.visitCardView = visitCardView;
            stateObj.compareResult = compareResult;
            stateObj.growthAssessment = growthAssessment;
            stateObj.config = config;
            CreateStatus = 0;
            // State becomes Fetching only if the work item was queued.
            if (ThreadPool.QueueUserWorkItem(CreateWordReportCallback, stateObj))
            {
                State = ModelState.Fetching;
            }
        }

        private void CreateWordReportCallback(object state)
        {
        }

        /// <summary>
        /// Quietly skips the bookmark when the child's photo file does not exist.
        /// </summary>
        private void CreateChildImage(double width, double height, StateObject obj, CreateWordDoc doc, string bookmarkName)
        {
            string imageFileName = GrowthCurveHelper.GetApplicationPath() + "\\Images\\" + obj.child.ImageName;
            if (System.IO.File.Exists(imageFileName))
            {
                // BitmapImage is built on the UI thread; Invoke blocks the worker until the image
                // is inserted.
                Dispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(
                    delegate()
                    {
                        System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
                        image.BeginInit();
                        // Only the height is decoded, so the aspect ratio is kept and width is not
                        // used.
                        image.DecodePixelHeight = (int)height;
                        // OnLoad reads the whole file now, so the file is not held open
                        // afterwards.
                        image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        image.UriSource = new Uri(imageFileName, UriKind.Absolute);
                        image.EndInit();
                        doc.ReplaceBookmarkImage(bookmarkName, image);
                    }));
            }
        }

        private void CreateReportGrowthCurve(double width, double height, StateObject obj, CreateWordDoc doc, string bookmarkName, CalculateType curveType)
        {
            // The curve and bitmap are WPF objects, so they are built on the UI thread.
            Dispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(
                delegate()
                {
                    GrowthCurveModel curve = new GrowthCurveModel();
                    curve.Child = obj.child;
                    curve.VisitCard = obj.visitCard;
                    curve.VisitCardsView = obj.visitCardView;
                    curve.CompareResult = obj.compareResult;
                    // Report curves always use z-scores over ages 0 to 5 with multiple points;
                    // only the curve type changes between calls.
                    curve.CurveMethod = CalculateMethod.zscore;
                    curve.CurvePeriod = CurvePeriodType.f0to5;
                    curve.CurvePoint = CalculatePoint.Multiple;
                    curve.CurveType = curveType;
                    curve.ShowMarkedline = true;
                    curve.LoadDataSingleThread();
                    CreateCurveHelper helper = new CreateCurveHelper();

                    System.Windows.Controls.Canvas c = new System.Windows.Controls.Canvas();

                    var r = new System.Windows.Shapes.Rectangle();
                    r.Width = width;
                    r.Height = height;
                    r.Fill = System.Windows.Media.Brushes.White;
                    c.Children.Add(r);

                    var s = new System.Windows.Size(width, height);
                    // A canvas that is never shown must be measured and arranged, or it renders as
                    // empty.
                    c.Measure(s);
                    c.Arrange(new System.Windows.Rect(new System.Windows.Point(0, 0), s));
                    c.UpdateLayout();

                    // 96 dpi makes one pixel equal one device-independent unit, so a 400 by 300
                    // size gives a 400 by 300 pixel image.
                    var rtb = new System.Windows.Media.Imaging.RenderTargetBitmap(
                        (int)width, (int)height, 96, 96,
                        System.Windows.Media.PixelFormats.Pbgra32 // always 32-bit pixel size
                    );
                    rtb.Render(c);

                    //显示在报告中
                    doc.ReplaceBookmarkImage(bookmarkName, rtb);
                }));
        }
    }
}
