/*
 * View model that holds an assessment text and an integer state for each of four measures, WFA,
 * LHFA, WFLH and BMI, plus a summary text. LoadAssessmentData hands a GrowthCompareModel to a
 * thread-pool callback. The callback posts the WhoHelper results for the model's z-scores back to
 * the dispatcher and then marks this model Valid. ClearData and SetFetchingText write placeholder
 * texts instead. Every setter goes through SetPropertyValue with the property's own name, so each
 * change raises a notification.
 */
using System;
using System.Threading;
using System.Windows.Input;

namespace Cyriza.WinApp.GrowthCurve
{
    public class GrowthAssessmentModel:DataModel
    {
        /// <summary>
        /// The state fields start at 0, which is the same value ClearData writes.
        /// </summary>
        private String _wfaAssessment;
        private Int32 _wfaState;
        private String _lhfaAssessment;
        private Int32 _lhfaState;
        private String _wflhAssessment;
        private Int32 _wflhState;
        private String _bmiAssessment;
        private Int32 _bmiState;
        private String _summaryAssessment;

        public GrowthAssessmentModel()
        {
        }

        public String WFAAssessment {
            get { return _wfaAssessment; }
            set { this.SetPropertyValue("WFAAssessment", ref _wfaAssessment, value); }
        }

        public Int32 WFAState {
            get { return _wfaState; }
            set { this.SetPropertyValue("WFAState", ref _wfaState, value); }
        }

        public String LHFAAssessment {
            get { return _lhfaAssessment; }
            set { this.SetPropertyValue("LHFAAssessment", ref _lhfaAssessment, value); }
        }

        public Int32 LHFAState {
            get { return _lhfaState; }
            set { this.SetPropertyValue("LHFAState", ref _lhfaState, value); }
        }

        public String WFLHAssessment {
            get { return _wflhAssessment; }
            set { this.SetPropertyValue("WFLHAssessment", ref _wflhAssessment, value); }
        }

        public Int32 WFLHState {
            get { return _wflhState; }
            set { this.SetPropertyValue("WFLHState", ref _wflhState, value); }
        }

        public String BMIAssessment {
            get { return _bmiAssessment; }
            set { this.SetPropertyValue("BMIAssessment", ref _bmiAssessment, value); }
        }

        public Int32 BMIState {
            get { return _bmiState; }
            set { this.SetPropertyValue("BMIState", ref _bmiState, value); }
        }

        public String SummaryAssessment {
            get { return _summaryAssessment; }
            set { this.SetPropertyValue("SummaryAssessment", ref _summaryAssessment, value); }
        }

        /// <summary>
        /// Queues the work and returns at once; the results arrive later through the dispatcher.
        /// </summary>
        public void LoadAssessmentData(GrowthCompareModel compareModel)
        {
            StateObject stateObject = new StateObject();
            stateObject.compareMode = compareModel;
            Boolean isSucess = ThreadPool.QueueUserWorkItem(new WaitCallback(LoadAssessmentDataCallback), 
                stateObject);
            // State becomes Fetching only if the thread pool accepted the work item; otherwise
            // State keeps its previous value.
            if (isSucess == true)
            {
                this.State = ModelState.Fetching;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; the properties are set only inside dispatcher delegates,
        /// so their change notifications come from the dispatcher's thread.
        /// </summary>
        public void LoadAssessmentDataCallback(Object state)
        {
            StateObject obj = state as StateObject;
            // The compare model's State is read here on the pool thread, while its z-scores are
            // read later inside the posted delegate.
            if (obj.compareMode.State == ModelState.Valid) {
                // ApplicationIdle priority defers the update until higher-priority dispatcher
                // work, such as input and rendering, has run.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new ThreadStart(() =>
                {
                    WFAState = WhoHelper.GetWFAStateByZscore(obj.compareMode.wfa_z);
                    WFAAssessment = WhoHelper.GetWFAAssessmentByZscore(obj.compareMode.wfa_z);
                    LHFAState = WhoHelper.GetLHFAStateByZscore(obj.compareMode.lfa_z);
                    LHFAAssessment = WhoHelper.GetLHFAAssessmentByZscore(obj.compareMode.lfa_z);
                    WFLHState = WhoHelper.GetWFLHStateByZscore(obj.compareMode.wfl_z);
                    WFLHAssessment = WhoHelper.GetWFLHAssessmentByZscore(obj.compareMode.wfl_z);
                    BMIState = WhoHelper.GetBMIStateByZscore(obj.compareMode.bmi_z);
                    BMIAssessment = WhoHelper.GetBMIAssessmentByZscore(obj.compareMode.bmi_z);
                    SummaryAssessment = WhoHelper.GetSummaryAssessmentByZScore(obj.compareMode.wfa_z, obj.compareMode.lfa_z, obj.compareMode.bmi_z, obj.compareMode.IsOedema);
                    // State turns Valid only after every assessment is written;
                    // InvalidateRequerySuggested then makes commands re-query CanExecute against
                    // the new values.
                    State = ModelState.Valid;
                    CommandManager.InvalidateRequerySuggested();
                }));
            }
            else
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new ThreadStart(() =>
                {
                    // An invalid compare model leaves the earlier assessment texts in place and
                    // only marks this model Invalid.
                    State = ModelState.Invalid;
                }));
            }
        }

        /// <summary>
        /// Wraps the compare model as the single object argument that a WaitCallback accepts.
        /// </summary>
        private class StateObject
        {
            public GrowthCompareModel compareMode;
        }

        /// <summary>
        /// Resets every measure and the summary, then marks the model Invalid.
        /// </summary>
        public void ClearData()
        {
            this.ClearData(null);
            this.State = ModelState.Invalid;
        }

        /// <summary>
        /// A null type resets everything. WFA or HFA resets its own measure plus WFLH and BMI; for
        /// example, CalculateType.WFA resets WFA, WFLH, BMI and the summary but leaves LHFA
        /// untouched. Any other type resets only the summary.
        /// </summary>
        private void ClearData(CalculateType? type) {
            if (type == null || type == CalculateType.WFA)
            {
                WFAState = 0;
                WFAAssessment = "<空>";
            }

            if (type == null || type == CalculateType.HFA)
            {
                LHFAState = 0;
                LHFAAssessment = "<空>";
            }
            if (type == null || type == CalculateType.WFA || type == CalculateType.HFA)
            {
                WFLHState = 0;
                WFLHAssessment = "<空>";
            }
            if (type == null || type == CalculateType.WFA || type == CalculateType.HFA)
            {
                BMIState = 0;
                BMIAssessment = "<空>";
            }
            SummaryAssessment = "<空>";
        }

        /// <summary>
        /// Sets the waiting text on all five assessments but leaves the four state values and the
        /// model's State unchanged.
        /// </summary>
        public void SetFetchingText() {
            WFAAssessment = "正在生成评价 ...";
            LHFAAssessment = "正在生成评价 ...";
            WFLHAssessment = "正在生成评价 ...";
            BMIAssessment = "正在生成评价 ...";
            SummaryAssessment = "正在生成评价 ...";
        }
    }
}
