/*
 * Builds a growth-report document from a template on a thread-pool thread and reports progress
 * through bindable status fields. CreateWordReport packs its arguments into a StateObject, resets
 * CreateStatus and queues CreateWordReportCallback. The callback fills text bookmarks from the
 * child, visit, comparison and assessment models, then adds images. Pictures and curves are built
 * on the dispatcher thread through blocking Dispatcher.Invoke calls, because they create WPF
 * objects. The final status, error fields and State are posted back to the dispatcher once the
 * document has been shown and disposed.
 */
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
        /// Holds 0 after CreateWordReport resets it, 1 while the worker runs, and 2 or 3 once it
        /// has finished.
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
        /// Bundles every input so they can travel through the single object argument that
        /// ThreadPool hands to the callback.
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
            // Reset on the calling thread before queuing, so a status of 2 or 3 from an earlier
            // run is not mistaken for this run's result.
            CreateStatus = 0;
            // State becomes Fetching only when queuing reports success. If it does not,
            // CreateStatus stays 0 and no callback runs.
            if (ThreadPool.QueueUserWorkItem(CreateWordReportCallback, stateObj))
            {
                State = ModelState.Fetching;
            }
        }

        /// <summary>
        /// Fills a new document from the report template at its bookmarks, shows it and releases
        /// it; CreateStatus goes 1 (running), then 2 (done) or 3 (failed, with the error).
        /// </summary>
        private void CreateWordReportCallback(object state)
        {
            StateObject obj = (StateObject)state;
            // Starts as success and changes to 3 only in the catch block below.
            int status = 2;
            string errorCode = "";
            string errorDescription = "";
            // Posted without waiting, so the worker goes on building the document while the UI
            // thread applies status 1.
            Dispatcher.BeginInvoke(DispatcherPriority.Send, new ThreadStart(delegate() { CreateStatus = 1; }));

            CreateWordDoc doc = null;
            try
            {
                ChildModel child = obj.child;
                VisitCardModel visit = obj.visitCard;
                GrowthCompareModel compare = obj.compareResult;
                GrowthAssessmentModel assessment = obj.growthAssessment;

                // The second constructor argument is passed through as false. The document object
                // is created here so that the finally block can dispose it whatever happens later.
                doc = new CreateWordDoc(System.IO.Path.Combine(GrowthCurveHelper.GetApplicationPath(), TEMPLATEDIR, obj.config.ReportTemplate), false);
                doc.ReplaceBookmarkText("ChildName", child.FullName);
                doc.ReplaceBookmarkText("NickName", child.NickName);
                // A Sex value of 2 prints the female word, and any other value, including 0,
                // prints the male word.
                doc.ReplaceBookmarkText("Sex", child.Sex == 2 ? "女" : "男");
                doc.ReplaceBookmarkText("Number", child.Number);
                doc.ReplaceBookmarkText("BirthDate", child.BirthDate.ToShortDateString());
                doc.ReplaceBookmarkText("MeasureDate", visit.MeasureDate.ToShortDateString());
                doc.ReplaceBookmarkText("Age", WhoHelper.CalculateAge(visit.MeasureDate, child.BirthDate));
                doc.ReplaceBookmarkText("ReportDate", DateTime.Now.ToShortDateString());
                doc.ReplaceBookmarkText("Weight", visit.Weight);
                doc.ReplaceBookmarkText("Height", visit.Height);
                doc.ReplaceBookmarkText("HC", visit.HC);
                doc.ReplaceBookmarkText("AC", visit.AC);
                doc.ReplaceBookmarkText("TSF", visit.TSF);
                doc.ReplaceBookmarkText("SSF", visit.SSF);
                // The bookmark names are the indicator plus a suffix, for example "WFAZscore" and
                // "WFAPercentile". The LHFA and WFLH bookmarks take the lfa and wfl fields.
                SetScore(doc, "WFA", compare.wfa_z, compare.wfa_p);
                SetScore(doc, "LHFA", compare.lfa_z, compare.lfa_p);
                SetScore(doc, "WFLH", compare.wfl_z, compare.wfl_p);
                SetScore(doc, "BMI", compare.bmi_z, compare.bmi_p);
                // HC, AC, TSF and SSF reuse the raw-measurement bookmark names from above as
                // prefixes only. "HC" holds the measurement, while "HCZscore" and "HCPercentile"
                // hold the scores.
                SetScore(doc, "HC", compare.hc_z, compare.hc_p);
                SetScore(doc, "AC", compare.ac_z, compare.ac_p);
                SetScore(doc, "TSF", compare.tsf_z, compare.tsf_p);
                SetScore(doc, "SSF", compare.ssf_z, compare.ssf_p);
                doc.ReplaceBookmarkText("WFAAssessment", assessment.WFAAssessment);
                doc.ReplaceBookmarkText("LHFAAssessment", assessment.LHFAAssessment);
                doc.ReplaceBookmarkText("WFLHAssessment", assessment.WFLHAssessment);
                doc.ReplaceBookmarkText("BMIAssessment", assessment.BMIAssessment);
                doc.ReplaceBookmarkText("SummaryAssessment", assessment.SummaryAssessment);

                CreateChildImage(120, 160, obj, doc, "ChildImage");
                CreateReportGrowthCurve(560, 420, obj, doc, "WFACurve", CalculateType.WFA);
                CreateReportGrowthCurve(560, 420, obj, doc, "LHFACurve", CalculateType.HFA);
                // More than 730 days between birth and measurement selects weight-for-height,
                // otherwise weight-for-length. For example, 731 days gives WFH and exactly 730
                // gives WFL.
                CreateReportGrowthCurve(560, 420, obj, doc, "WFLHCurve",
                    (visit.MeasureDate - child.BirthDate).Days > 730 ? CalculateType.WFH : CalculateType.WFL);
                CreateReportGrowthCurve(560, 420, obj, doc, "BMICurve", CalculateType.BMI);
                CreateReportGrowthCurve(560, 420, obj, doc, "HCACurve", CalculateType.HCA);
                // The document is made visible before the finally block disposes this wrapper.
                doc.SetDocVisible(true);
            }
            catch (Exception ex)
            {
                // Any exception from any bookmark or image step skips the remaining steps. The run
                // then reports code "-121" with the exception message.
                status = 3;
                errorCode = "-121";
                errorDescription = ex.Message;
            }
            finally
            {
                if (doc != null)
                {
                    doc.Dispose();
                }
            }

            // Queued at ApplicationIdle, below the Send priority of the status-1 update, so on the
            // same dispatcher it runs after it. State returns to Valid even when the run failed.
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(delegate()
            {
                ErrorCode = errorCode;
                ErrorDescription = errorDescription;
                CreateStatus = status;
                State = ModelState.Valid;
            }));
        }

        /// <summary>
        /// Puts an indicator's z-score and percentile at its two bookmarks; a missing score shows NA.
        /// </summary>
        private static void SetScore(CreateWordDoc doc, string indicator, double? zscore, double? percentile)
        {
            // The z-score is rounded to two decimals, for example -1.236 becomes "-1.24". The
            // percentile is rounded to one decimal, for example 84.13 becomes "84.1".
            doc.ReplaceBookmarkText(indicator + "Zscore", zscore.HasValue ? zscore.Value.ToString("0.00") : "NA");
            doc.ReplaceBookmarkText(indicator + "Percentile", percentile.HasValue ? percentile.Value.ToString("0.0") : "NA");
        }

        private void CreateChildImage(double width, double height, StateObject obj, CreateWordDoc doc, string bookmarkName)
        {
            // The path is built by plain string concatenation under the application's Images
            // folder. When no file exists there, the ChildImage bookmark is left unchanged.
            string imageFileName = GrowthCurveHelper.GetApplicationPath() + "\\Images\\" + obj.child.ImageName;
            if (System.IO.File.Exists(imageFileName))
            {
                // Invoke blocks the worker until the UI thread has decoded the picture and
                // inserted it.
                Dispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(
                    delegate()
                    {
                        System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
                        image.BeginInit();
                        // The picture is decoded scaled to the requested height, 160 pixels for
                        // the report, and WPF keeps the aspect ratio.
                        image.DecodePixelHeight = (int)height;
                        // OnLoad reads the whole image during EndInit, so the file is not read
                        // again when the bitmap is used later.
                        image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        image.UriSource = new Uri(imageFileName, UriKind.Absolute);
                        image.EndInit();
                        doc.ReplaceBookmarkImage(bookmarkName, image);
                    }));
            }
        }

        private void CreateReportGrowthCurve(double width, double height, StateObject obj, CreateWordDoc doc, string bookmarkName, CalculateType curveType)
        {
            // The curve model and visuals are created on the UI thread, and the worker waits here
            // until the bitmap is in the document.
            Dispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(
                delegate()
                {
                    GrowthCurveModel curve = new GrowthCurveModel();
                    curve.Child = obj.child;
                    curve.VisitCard = obj.visitCard;
                    curve.VisitCardsView = obj.visitCardView;
                    curve.CompareResult = obj.compareResult;
                    curve.CurveMethod = CalculateMethod.zscore;
                    curve.CurvePeriod = CurvePeriodType.f0to5;
                    curve.CurvePoint = CalculatePoint.Multiple;
                    curve.CurveType = curveType;
                    curve.ShowMarkedline = true;
                    // The data is loaded synchronously so the curve is drawn from filled data
                    // within this same dispatcher call.
                    curve.LoadDataSingleThread();
                    CreateCurveHelper helper = new CreateCurveHelper();

                    System.Windows.Controls.Canvas c = new System.Windows.Controls.Canvas();

                    // A white rectangle of the full size sits behind the curves. Without it,
                    // uncovered pixels would stay transparent in the Pbgra32 bitmap.
                    var r = new System.Windows.Shapes.Rectangle();
                    r.Width = width;
                    r.Height = height;
                    r.Fill = System.Windows.Media.Brushes.White;
                    c.Children.Add(r);
                    c.Children.Add(helper.CreateGrowthCurves(width, height, curve, obj.config, true));

                    var s = new System.Windows.Size(width, height);
                    // The canvas is never placed in a window, so layout must be forced here.
                    // Without it nothing would be measured or arranged, and Render would draw at
                    // zero size.
                    c.Measure(s);
                    c.Arrange(new System.Windows.Rect(new System.Windows.Point(0, 0), s));
                    c.UpdateLayout();

                    // At 96 DPI one unit equals one pixel, so a 560 by 420 request yields a 560 by
                    // 420 pixel image.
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
