/*
 * Computes the growth z-scores and percentiles for one visit. LoadData clears the chosen scores,
 * takes a snapshot of the inputs and queues LoadDataCallback on the thread pool. The callback
 * fetches reference rows for the age, sex and corrected height, then hands the scoring to the
 * model's Dispatcher. A nullable CalculateType limits the work to one measurement group, and
 * ClearData clears the same groups the callback recomputes. Only the state object from the latest
 * LoadData may write results, so overlapping loads do not mix their scores.
 */
using System;
using System.Data;
using System.Threading;
using System.Windows;
using System.Windows.Threading;


namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 生成曲线后的所有指标对比信息
    /// </summary>
    public class GrowthCompareModel : DataModel
    {
        /// <summary>
        /// Set by each LoadData call; the dispatched delegate checks against it by reference before
        /// it writes any score.
        /// </summary>
        private StateObject _lastLoadState;

        /// <summary>
        /// Each measurement has a z-score and a percentile derived from it. Both stay null when the
        /// input is missing, not applicable, or has no reference row.
        /// </summary>
        private Double? _wfa_p = null;
        public Double? wfa_p
        {
            get { return _wfa_p; }
            set { SetPropertyValue<Double?>("wfa_p", ref _wfa_p, value); }
        }

        private Double? _wfa_z = null;
        public Double? wfa_z
        {
            get { return _wfa_z; }
            set { SetPropertyValue<Double?>("wfa_z", ref _wfa_z, value); }
        }

        private Double? _lfa_p = null;
        public Double? lfa_p
        {
            get { return _lfa_p; }
            set { SetPropertyValue<Double?>("lfa_p", ref _lfa_p, value); }
        }

        private Double? _lfa_z = null;
        public Double? lfa_z
        {
            get { return _lfa_z; }
            set { SetPropertyValue<Double?>("lfa_z", ref _lfa_z, value); }
        }

        private Double? _wfl_p = null;
        public Double? wfl_p
        {
            get { return _wfl_p; }
            set { SetPropertyValue<Double?>("wfl_p", ref _wfl_p, value); }
        }

        private Double? _wfl_z;
        public Double? wfl_z
        {
            get { return _wfl_z; }
            set { SetPropertyValue<Double?>("wfl_z", ref _wfl_z, value); }
        }

        private Double? _bmi_p = null;
        public Double? bmi_p
        {
            get { return _bmi_p; }
            set { SetPropertyValue<Double?>("bmi_p", ref _bmi_p, value); }
        }

        private Double? _bmi_z = null;
        public Double? bmi_z
        {
            get { return _bmi_z; }
            set { SetPropertyValue<Double?>("bmi_z", ref _bmi_z, value); }
        }

        private Double? _hc_p = null;
        public Double? hc_p
        {
            get { return _hc_p; }
            set { SetPropertyValue<Double?>("hc_p", ref _hc_p, value); }
        }

        private Double? _hc_z = null;
        public Double? hc_z
        {
            get { return _hc_z; }
            set { SetPropertyValue<Double?>("hc_z", ref _hc_z, value); }
        }

        private Double? _ac_p = null;
        public Double? ac_p
        {
            get { return _ac_p; }
            set { SetPropertyValue<Double?>("ac_p", ref _ac_p, value); }
        }

        private Double? _ac_z = null;
        public Double? ac_z
        {
            get { return _ac_z; }
            set { SetPropertyValue<Double?>("ac_z", ref _ac_z, value); }
        }

        private Double? _tsf_p = null;
        public Double? tsf_p
        {
            get { return _tsf_p; }
            set { SetPropertyValue<Double?>("tsf_p", ref _tsf_p, value); }
        }

        private Double? _tsf_z = null;
        public Double? tsf_z
        {
            get { return _tsf_z; }
            set { SetPropertyValue<Double?>("tsf_z", ref _tsf_z, value); }
        }

        private Double? _ssf_p = null;
        public Double? ssf_p
        {
            get { return _ssf_p; }
            set { SetPropertyValue<Double?>("ssf_p", ref _ssf_p, value); }
        }

        private Double? _ssf_z = null;
        public Double? ssf_z
        {
            get { return _ssf_z; }
            set { SetPropertyValue<Double?>("ssf_z", ref _ssf_z, value); }
        }

        /// <summary>
        /// -1 means no loaded data. ClearData resets it to this value.
        /// </summary>
        private Int32 _days = -1;
        public Int32 Days
        {
            get { return _days; }
            set { SetPropertyValue<Int32>("Days", ref _days, value); }
        }

        /// <summary>
        /// Copied from the visit card in LoadData; a value of 1 suppresses the weight-based scores
        /// WFA, WFL and BMI.
        /// </summary>
        private Byte _isOedema = (Byte)2;
        public Byte IsOedema
        {
            get { return _isOedema; }
            set { SetPropertyValue<Byte>("IsOedema", ref _isOedema, value); }
        }

        public void LoadData(Int32 days, Byte sex, VisitCardModel visitCard)
        {
            // A null type recomputes every measurement group.
            this.LoadData(days, sex, visitCard, null);
        }

        /// <summary>
        /// 加载并计算所有的生长发育指标
        /// </summary>
        /// <param name="days"></param>
        /// <param name="sex"></param>
        /// <param name="visitCard"></param>
        public void LoadData(Int32 days, Byte sex, VisitCardModel visitCard, CalculateType? type)
        {
            // Clearing must come before Days is set, because the private ClearData resets Days to
            // -1.
            this.ClearData(type);

            this.Days = days;
            this.IsOedema = visitCard.IsOedema;
            // Captures the inputs in one object, so a later LoadData cannot change what this
            // background load works on.
            StateObject obj = new StateObject();
            obj.days = days;
            obj.sex = sex;
            obj.visitCard = visitCard;
            obj.type = type;
            _lastLoadState = obj;

            if (visitCard.Height != null)
                obj.height = WhoHelper.GetCorrectLengthOrHeight(visitCard.Height.Value, visitCard.IsStanding, days);

            // State becomes Fetching only if the work item was queued.
            if (ThreadPool.QueueUserWorkItem(new WaitCallback(LoadDataCallback), obj))
                State = ModelState.Fetching;
        }

        /// <summary>
        /// Runs on a thread-pool thread: only the data fetch happens here, and every property write
        /// goes through the Dispatcher.
        /// </summary>
        private void LoadDataCallback(Object state)
        {
            StateObject obj = (StateObject)state;
            VisitCardModel visitCard = obj.visitCard;

            WHODataDAL whoDataDAL = new WHODataDAL();
            // The height is passed along with age and sex so that the weight-for-length and
            // weight-for-height rows can be selected by height.
            DataSet ds = whoDataDAL.GetWHOData(obj.days, obj.sex, obj.height);

            // A DataSet with no tables means nothing was fetched, and the model becomes Invalid.
            if (ds.Tables.Count > 0)
            {
                // ApplicationIdle priority runs the score update after more urgent UI work on the
                // dispatcher thread.
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(delegate()
                {
                    // The scores of a load that a later LoadData has replaced are dropped.
                    if (obj != _lastLoadState) return;
                    if (visitCard.Weight != null && visitCard.IsOedema != 1)
                    {
                        if (obj.type == null || obj.type == CalculateType.WFA)  //水肿时不能计算WFA
                        {
                            wfa_z = this.CalculateWhoZscore(CalculateType.WFA, visitCard.Weight.Value, ds.Tables["WHO_LMS_0_5_Weight"]);
                            wfa_p = (wfa_z == null) ? (Double?)null : WhoHelper.ZscoreToPercentile(wfa_z.Value);
                        }
                    }

                    // A height of 0 marks a missing measurement, so height-for-age is skipped.
                    if (obj.height != 0)
                    {
                        if (obj.type == null || obj.type == CalculateType.HFA)
                        {
                            lfa_z = this.CalculateWhoZscore(CalculateType.HFA, obj.height, ds.Tables["WHO_LMS_0_5_Height"]);
                            lfa_p = (lfa_z == null) ? (Double?)null : WhoHelper.ZscoreToPercentile(lfa_z.Value);
                        }
                    }

                    if (visitCard.Weight != null && visitCard.IsOedema != 1)
                    {
                        // WFL and BMI depend on both weight and height, so a load of either WFA or
                        // HFA recomputes them; the private ClearData uses the same grouping.
                        if (obj.type == null || obj.type == CalculateType.WFA || obj.type == CalculateType.HFA)  //水肿时不能计算WFL
                        {
                            // Uses the length table up to 730 days and the height table from 731
                            // days, the same boundary that DaysToWflohTypeConverter uses.
                            if (obj.days < 731)
                            {
                                wfl_z = this.CalculateWhoZscore(CalculateType.WFL, visitCard.Weight.Value, ds.Tables["WHO_LMS_0_5_Wfl"]);
                            }
                            else
                            {
                                wfl_z = this.CalculateWhoZscore(CalculateType.WFL, visitCard.Weight.Value, ds.Tables["WHO_LMS_0_5_Wfh"]);
                            }
                            wfl_p = (wfl_z == null) ? (Double?)null : WhoHelper.ZscoreToPercentile(wfl_z.Value);
                        }
                    }

                    if ((visitCard.Weight != null) && (visitCard.IsOedema != 1) && (obj.height != 0))
                    {
                        if (obj.type == null || obj.type == CalculateType.WFA || obj.type == CalculateType.HFA)  //水肿时不能计算BMI
                        {
                            // BMI is computed from the weight and the corrected height, not the
                            // raw visit height.
                            Double bmi = WhoHelper.CalculateBMI(visitCard.Weight.Value, obj.height);
                            bmi_z = this.CalculateWhoZscore(CalculateType.BMI, bmi, ds.Tables["WHO_LMS_0_5_BMI"]);
                            bmi_p = (bmi_z == null) ? (Double?)null : WhoHelper.ZscoreToPercentile(bmi_z.Value);
                        }
                    }

                    {
                        if (visitCard.HC != null)
                        {
                            if (obj.type == null || obj.type == CalculateType.HCA)
                            {
                                hc_z = this.CalculateWhoZscore(CalculateType.HCA, visitCard.HC.Value, ds.Tables["WHO_LMS_0_5_HC"]);
                                hc_p = (hc_z == null) ? (Double?)null : WhoHelper.ZscoreToPercentile(hc_z.Value);
                            }
                        }
                        // Arm circumference and skinfold scores need an age over 90 days; for
                        // example 90 days skips them and 91 days computes them.
                        if (obj.days > 90)
                        {
                            if (visitCard.AC != null)
                            {
                                if (obj.type == null || obj.type == CalculateType.ACA)
                                {
                                    ac_z = this.CalculateWhoZscore(CalculateType.ACA, visitCard.AC.Value, ds.Tables["WHO_LMS_0_5_AC"]);
                                    ac_p = (ac_z == null) ? (Double?)null : WhoHelper.ZscoreToPercentile(ac_z.Value);
                                }
                            }
                            if (visitCard.TSF != null)
                            {
                                if (obj.type == null || obj.type == CalculateType.TSF)
                                {
                                    tsf_z = this.CalculateWhoZscore(CalculateType.TSF, visitCard.TSF.Value, ds.Tables["WHO_LMS_0_5_TSF"]);
                                    tsf_p = (tsf_z == null) ? (Double?)null : WhoHelper.ZscoreToPercentile(tsf_z.Value);
                                }
                            }
                            if (visitCard.SSF != null)
                            {
                                if (obj.type == null || obj.type == CalculateType.SSF)
                                {
                                    ssf_z = this.CalculateWhoZscore(CalculateType.SSF, visitCard.SSF.Value, ds.Tables["WHO_LMS_0_5_SSF"]);
                                    ssf_p = (ssf_z == null) ? (Double?)null : WhoHelper.ZscoreToPercentile(ssf_z.Value);
                                }
                            }
                        }
                    }

                    // Prompts WPF to re-evaluate the CanExecute of its commands now that the
                    // scores are in place.
                    State = ModelState.Valid;
                    System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                }));
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(delegate()
                    {
                        this.State = ModelState.Invalid;
                    })); //数据未取到
            }
        }

        /// <summary>
        /// 计算WHO的Zscore 
        /// </summary>
        /// <param name="type"></param>
        /// <param name="y"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        private Double? CalculateWhoZscore(CalculateType type, Double y, DataTable dt)
        {
            // Scores y against the L, M and S values of the first row only. Returns null when the
            // named table is missing from the DataSet (the indexer then gives null) or when it has
            // no rows.
            Double l = 0;
            Double m = 0;
            Double s = 0;

            Double? rtn = null;
            if (dt != null && dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                l = (Double)dr["L"];
                m = (Double)dr["M"];
                s = (Double)dr["S"];

                rtn = WhoHelper.CalculateZscore(y, l, m, s, type);
            }
            return rtn;
        }

        public void ClearData()
        {
            // Clears every group and marks the model Invalid, unlike the per-group clear that
            // LoadData uses.
            ClearData(null);
            State = ModelState.Invalid;
        }

        private void ClearData(CalculateType? type)
        {
            // Each block matches the type filter that LoadDataCallback uses for the same scores,
            // so a partial reload clears exactly what it will recompute.
            if (type == null || type == CalculateType.WFA)
            {
                wfa_z = null;
                wfa_p = null;
            }

            if (type == null || type == CalculateType.HFA)
            {
                lfa_z = null;
                lfa_p = null;
            }

            if (type == null || type == CalculateType.WFA || type == CalculateType.HFA)
            {
                wfl_z = null;
                wfl_p = null;
            }

            if (type == null || type == CalculateType.WFA || type == CalculateType.HFA)
            {
                bmi_z = null;
                bmi_p = null;
            }

            if (type == null || type == CalculateType.HCA)
            {
                hc_z = null;
                hc_p = null;
            }

            if (type == null || type == CalculateType.ACA)
            {
                ac_z = null;
                ac_p = null;
            }

            if (type == null || type == CalculateType.TSF)
            {
                tsf_z = null;
                tsf_p = null;
            }

            if (type == null || type == CalculateType.SSF)
            {
                ssf_z = null;
                ssf_p = null;
            }

            // Runs on every clear, including partial ones, which is why LoadData sets Days after
            // clearing.
            Days = -1;
        }

        /// <summary>
        /// A per-load snapshot whose reference identity lets the dispatched delegate tell its own
        /// load apart from a newer one.
        /// </summary>
        private class StateObject
        {
            public Int32 days;
            public Byte sex;
            public Double height;
            public VisitCardModel visitCard;
            public CalculateType? type;
        }
    }
}
