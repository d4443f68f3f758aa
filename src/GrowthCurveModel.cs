/*
 * Builds the data for a child's growth chart: reference curves computed from the tables WHODataDAL
 * returns, and the child's own measured points taken from visit cards. The setters for CurveType,
 * CurveMethod, CurvePoint and CurvePeriod raise two flags, one for the reference curve lists and
 * one for GrowthData. A load recomputes only what is flagged, resets those flags and sets State to
 * Valid. LoadDataSingleThread does all of this on the calling thread; LoadData queues
 * LoadDataCallback, which fetches on a pool thread and posts the curve building to the model's
 * Dispatcher. The two CalculateCentiles overloads turn rows of L, M and S values into point
 * segments through AddRawPoint, and CalculateGrowthData turns visit cards into single-point
 * segments.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Threading;
using System.Data;
using System.Windows.Threading;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 生长曲线模型
    /// </summary>
	public class GrowthCurveModel : DataModel
    {
		#region 元数据字段
        /// <summary>
        /// True when the twelve reference curve lists must be rebuilt on the next load. The
        /// CurveType and CurveMethod setters raise it, and a load clears it only after the curves
        /// are built.
        /// </summary>
        private bool _needLoadBaseData;
        /// <summary>
        /// True when GrowthData must be rebuilt on the next load. The CurveType, CurvePeriod and
        /// CurvePoint setters raise it, and a load clears it after CalculateGrowthData runs.
        /// </summary>
        private bool _needLoadGrowthData;
        /// <summary>
        /// Holds the token of the most recent LoadData call. Tokens are compared by reference, so
        /// only the work posted for that call may build curves.
        /// </summary>
        private object _lastLoadRequest;
		/// <summary>
		/// Sex selects the fetched reference data and BirthDate is subtracted from each card's
		/// MeasureDate, so this must be set before any load.
		/// </summary>
		private ChildModel _child;
		/// <summary>
		/// The card that counts as the current node. It is the only card plotted when CurvePoint is
		/// Single, and its point is the one marked IsCurrentNode.
		/// </summary>
		private VisitCardModel _visitCard;
		/// <summary>
		/// Cards plotted when CurvePoint is anything other than Single. Each enumerated item must
		/// be a VisitCardModel.
		/// </summary>
		private ICollectionView _visitCardsView;
        private GrowthCompareModel _compareResult;
        /// <summary>
        /// Each reference list holds one BaseCurveRawSegment per CalculateCentiles call that found
        /// rows in its range. So for one load HFA leaves two segments in a list, BMI three and the
        /// other types one.
        /// </summary>
        private List<BaseCurveRawSegment> _threeSD;
        private List<BaseCurveRawSegment> _twoSD;
        private List<BaseCurveRawSegment> _oneSD;
        private List<BaseCurveRawSegment> _median;
        private List<BaseCurveRawSegment> _oneSDneg;
        private List<BaseCurveRawSegment> _twoSDneg;
        private List<BaseCurveRawSegment> _threeSDneg;
        private List<BaseCurveRawSegment> _ninetyseventh;
        private List<BaseCurveRawSegment> _eightyfiveth;
        private List<BaseCurveRawSegment> _fiftyth;
        private List<BaseCurveRawSegment> _fifteenth;
        private List<BaseCurveRawSegment> _third;
        /// <summary>
        /// One segment per plotted card, each holding a single point.
        /// </summary>
        private List<GrowthCurveRawSegment> _growthData;
        private CalculateType _curveType;//计算类别
        private CalculateMethod _curveMethod;//计算方式
        private CalculatePoint _curvePoint;//计算节点
        /// <summary>
        /// Starts at f0to5; later assignments flag GrowthData for rebuild.
        /// </summary>
        private CurvePeriodType _curvePeriod = CurvePeriodType.f0to5;//曲线期间
        private bool _showMarkedline = true;//收否显示关联线（就诊卡）
		#endregion
        public GrowthCurveModel()
        {
            // Both flags start raised so that the first load fetches and builds everything.
            _needLoadBaseData = true;
            _needLoadGrowthData = true;
        }
		#region 元数据属性
		/// <summary>
		/// 孩子
		/// </summary>
		public ChildModel Child
		{
			get { return _child; }
			// Assigning a child raises no reload flag, so a load rebuilds only what a curve setter
			// has flagged since the last load.
			set { _child = value; }
		}
		/// <summary>
		/// 当前节点就诊卡
		/// </summary>
		public VisitCardModel VisitCard
		{
			get { return _visitCard; }
			// Assigning raises no reload flag; a new current card shows up only when GrowthData is
			// rebuilt.
			set { _visitCard = value; }
		}
        /// <summary>
        /// 所有节点就诊卡
        /// </summary>
        public ICollectionView VisitCardsView
        {
            get { return _visitCardsView; }
            // Like VisitCard, assigning raises no reload flag.
            set { _visitCardsView = value; }
        }

        /// <summary>
        /// 生长曲线对比结果
        /// </summary>
        public GrowthCompareModel CompareResult
        {
            get { return _compareResult; }
            set { _compareResult = value; }
        }



        /// <summary>
        /// 第3偏差段
        /// </summary>
        public List<BaseCurveRawSegment> ThreeSD
        {
            get
            {
                // Created on first access, so the getter never returns null. There is no setter,
                // so every caller reads and fills this same instance; the other list getters below
                // work the same way.
                if (_threeSD == null)
                {
                    _threeSD = new List<BaseCurveRawSegment>();
                }
                return _threeSD;
            }
        }
        /// <summary>
        /// 第2偏差段
        /// </summary>
        public List<BaseCurveRawSegment> TwoSD
        {
            get
            {
                if (_twoSD == null)
                {
                    _twoSD = new List<BaseCurveRawSegment>();
                }
                return _twoSD;
            }
        }
        /// <summary>
        /// 第1偏差段
        /// </summary>
        public List<BaseCurveRawSegment> OneSD
        {
            get
            {
                if (_oneSD == null)
                {
                    _oneSD = new List<BaseCurveRawSegment>();
                }
                return _oneSD;
            }
        }
        /// <summary>
        /// 中值偏差段
        /// </summary>
        public List<BaseCurveRawSegment> Median
        {
            get
            {
                if (_median == null)
                {
                    _median = new List<BaseCurveRawSegment>();
                }
                return _median;
            }
        }
        /// <summary>
        /// -1号偏差段
        /// </summary>
        public List<BaseCurveRawSegment> OneSDneg
        {

            get
            {
                if (_oneSDneg == null)
                {
                    _oneSDneg = new List<BaseCurveRawSegment>();
                }
                return _oneSDneg;
            }
        }
        /// <summary>
        /// -2号偏差段
        /// </summary>
        public List<BaseCurveRawSegment> TwoSDneg
        {

            get
            {
                if (_twoSDneg == null)
                {
                    _twoSDneg = new List<BaseCurveRawSegment>();
                }
                return _twoSDneg;
            }
        }
        /// <summary>
        /// -3号偏差段
        /// </summary>
        public List<BaseCurveRawSegment> ThreeSDneg
        {

            get
            {
                if (_threeSDneg == null)
                {
                    _threeSDneg = new List<BaseCurveRawSegment>();
                }
                return _threeSDneg;
            }
        }
        /// <summary>
        /// 97分位
        /// </summary>
        public List<BaseCurveRawSegment> Ninetyseventh
        {
            get
            {
                if (_ninetyseventh == null)
                {
                    _ninetyseventh = new List<BaseCurveRawSegment>();
                }
                return _ninetyseventh;
            }
        }
        /// <summary>
        /// 85分位
        /// </summary>
        public List<BaseCurveRawSegment> Eightyfiveth
        {
            get
            {
                if (_eightyfiveth == null)
                {
                    _eightyfiveth = new List<BaseCurveRawSegment>();
                }
                return _eightyfiveth;
            }
        }
        /// <summary>
        /// 50分位
        /// </summary>
        public List<BaseCurveRawSegment> Fiftyth
        {
            get
            {
                if (_fiftyth == null)
                {
                    _fiftyth = new List<BaseCurveRawSegment>();
                }
                return _fiftyth;
            }
        }
        /// <summary>
        /// 15分位
        /// </summary>
        public List<BaseCurveRawSegment> Fifteenth
        {
            get
            {
                if (_fifteenth == null)
                {
                    _fifteenth = new List<BaseCurveRawSegment>();
                }
                return _fifteenth;
            }
        }
        /// <summary>
        /// 3分位
        /// </summary>
        public List<BaseCurveRawSegment> Third
        {
            get
            {
                if (_third == null)
                {
                    _third = new List<BaseCurveRawSegment>();
                }
                return _third;
            }
        }
        /// <summary>
        /// 所有孩子的曲线偏差段
        /// </summary>
        public List<GrowthCurveRawSegment> GrowthData
        {
            get
            {
                if (_growthData == null)
                {
                    _growthData = new List<GrowthCurveRawSegment>();
                }
                return _growthData;
            }
        }
        /// <summary>
        /// 计算类别
        /// </summary>
        public CalculateType CurveType
        {
            get { return _curveType; }
            set
            {
                // The type changes both the fetched tables and how cards map to points, so both
                // flags are raised. They are raised on every assignment, before SetPropertyValue
                // runs, whether or not the value differs.
                _needLoadBaseData = true;
                _needLoadGrowthData = true;
                this.SetPropertyValue("CurveType", ref _curveType, value);
            }
        }
        /// <summary>
        /// 曲线期间
        /// </summary>
        public CurvePeriodType CurvePeriod
        {
            get { return _curvePeriod; }
            set
            {
                // Only GrowthData is flagged; the reference curves are kept.
                _needLoadGrowthData = true;
                this.SetPropertyValue("CurvePeriod", ref _curvePeriod, value);
            }
        }
        /// <summary>
        /// 计算方式
        /// </summary>
        public CalculateMethod CurveMethod
        {
            get { return _curveMethod; }
            set
            {
                // The method decides which reference lists CalculateCentiles fills, so only the
                // base flag is raised and the fetched data does not change.
                _needLoadBaseData = true;
                this.SetPropertyValue("CurveMethod", ref _curveMethod, value);
            }
        }
        /// <summary>
        /// 计算节点
        /// </summary>
        public CalculatePoint CurvePoint
        {
            get { return _curvePoint; }
            set
            {
                // Choosing between one card and all cards affects only GrowthData.
                _needLoadGrowthData = true;
                this.SetPropertyValue("CurvePoint", ref _curvePoint, value);
            }
        }
        /// <summary>
        /// 是否显示关联线
        /// </summary>
        public bool ShowMarkedline
        {
            get { return _showMarkedline; }
            // Raises no reload flag; only the property value changes.
            set { this.SetPropertyValue("ShowMarkedline", ref _showMarkedline, value); }
        }




        #endregion
        #region 数据加载
        /// <summary>
        /// Loads on the calling thread in three steps: fetch, build the reference curves, then
        /// build GrowthData. Each step runs only when its flag is raised.
        /// </summary>
        public void LoadDataSingleThread()
        {
            // When base data is not needed, ds stays empty and is never read.
            DataSet ds = new DataSet();
            // CalculateCentiles only appends, so the lists are emptied first. Without this,
            // segments from the previous type or method would be drawn again.
            if (_needLoadBaseData)
            {
                //初始化
                this.ThreeSD.Clear();
                this.TwoSD.Clear();
                this.OneSD.Clear();
                this.Median.Clear();
                this.OneSDneg.Clear();
                this.TwoSDneg.Clear();
                this.ThreeSDneg.Clear();
                this.Ninetyseventh.Clear();
                this.Eightyfiveth.Clear();
                this.Fiftyth.Clear();
                this.Fifteenth.Clear();
                this.Third.Clear();

                //获取基础曲线数据
                WHODataDAL whoDAL = new WHODataDAL();
                // Child must be set here. The fetch depends only on CurveType and sex; CurveMethod
                // does not change it.
                ds = whoDAL.GetWHOBaseCurveData(this.CurveType, this.Child.Sex);
            }
            if (_needLoadBaseData)
            {
                //计算基础曲线
                switch (this.CurveType)
                {
                    // WFA builds one segment from the rows with Day 0 through 1856, both bounds
                    // inclusive.
                    case CalculateType.WFA: this.CalculateCentiles(ds, "WHO_LMS_0_5_Weight", CurveSegmentType.PolyBezier, 0, 1856,true); break;
                    case CalculateType.HFA:
                        // HFA splits into two segments, so each list gets one segment ending at
                        // the row with Day 730 and one starting at Day 731.
                        this.CalculateCentiles(ds, "WHO_LMS_0_5_Height", CurveSegmentType.PolyBezier, 0, 730,true);
                        this.CalculateCentiles(ds, "WHO_LMS_0_5_Height", CurveSegmentType.PolyBezier, 731, 1856,true);
                        break;
                    // WFL and WFH use the overload keyed on a double column instead of Day, over
                    // 45 to 110 and 65 to 120. These are the same bounds CalculateSingleGrowthDate
                    // applies to card heights.
                    case CalculateType.WFL: this.CalculateCentiles(ds, "WHO_LMS_0_5_Wfl", "Length", CurveSegmentType.PolyBezier, 45, 110,true); break;
                    case CalculateType.WFH: this.CalculateCentiles(ds, "WHO_LMS_0_5_Wfh", "Height", CurveSegmentType.PolyBezier, 65, 120,true); break;
                    case CalculateType.BMI:
                        // BMI makes three segments: a PolyLine followed by two PolyBezier. Both
                        // bounds are inclusive, so the row with Day 28 lands in the first and
                        // second segments; the second is the only one built with hasStartPoint
                        // false.
                        this.CalculateCentiles(ds, "WHO_LMS_0_5_BMI", CurveSegmentType.PolyLine, 0, 28,true);
                        this.CalculateCentiles(ds, "WHO_LMS_0_5_BMI", CurveSegmentType.PolyBezier, 28, 730,false);
                        this.CalculateCentiles(ds, "WHO_LMS_0_5_BMI", CurveSegmentType.PolyBezier, 731, 1856,true);
                        break;
                    case CalculateType.HCA: this.CalculateCentiles(ds, "WHO_LMS_0_5_HC", CurveSegmentType.PolyBezier, 0, 1856,true); break;
                    // ACA, TSF and SSF start at day 91, matching the age over 90 days that
                    // CalculateSingleGrowthDate requires for these types.
                    case CalculateType.ACA: this.CalculateCentiles(ds, "WHO_LMS_0_5_AC", CurveSegmentType.PolyBezier, 91, 1856,true); break;
                    case CalculateType.TSF: this.CalculateCentiles(ds, "WHO_LMS_0_5_TSF", CurveSegmentType.PolyBezier, 91, 1856,true); break;
                    case CalculateType.SSF: this.CalculateCentiles(ds, "WHO_LMS_0_5_SSF", CurveSegmentType.PolyBezier, 91, 1856,true); break;
                }
                // Cleared only after building. A CurveType with no case leaves the lists empty and
                // still clears the flag.
                _needLoadBaseData = false;//重置标志
            }
            if (_needLoadGrowthData)
            {
                //计算生长曲线的偏差段
                this.CalculateGrowthData();
                _needLoadGrowthData = false;
            }
            // Set even when neither flag was raised and nothing was rebuilt.
            State = ModelState.Valid;
            return;
        }
        /// <summary>
        /// 非阻塞方式获取数据
        /// </summary>
        public void LoadData()
        {
            // A fresh object on each call, so every load gets a token no other load shares.
            object request = new object();
            _lastLoadRequest = request;
            // State becomes Fetching only when queuing returns true. If LoadData runs on the
            // dispatcher's thread, the posted work cannot run before this method returns, so Valid
            // follows Fetching rather than being overwritten by it.
            if (ThreadPool.QueueUserWorkItem(new WaitCallback(LoadDataCallback), request))
            {
                State = ModelState.Fetching;
            }
        }
        /// <summary>
        /// 加载数据回调
        /// </summary>
        /// <param name="state"></param>
        public void LoadDataCallback(object state)
        {
            DataSet ds = new DataSet();
            // Runs on the pool thread. When base data is needed, the lists are emptied and the
            // tables fetched here, and the posted work below refills the lists.
            if (_needLoadBaseData)
            {
                //初始化
                this.ThreeSD.Clear();
                this.TwoSD.Clear();
                this.OneSD.Clear();
                this.Median.Clear();
                this.OneSDneg.Clear();
                this.TwoSDneg.Clear();
                this.ThreeSDneg.Clear();
                this.Ninetyseventh.Clear();
                this.Eightyfiveth.Clear();
                this.Fiftyth.Clear();
                this.Fifteenth.Clear();
                this.Third.Clear();

                //获取基础曲线数据
                WHODataDAL whoDAL = new WHODataDAL();
                // Child must already be set when the worker reaches this call.
                ds = whoDAL.GetWHOBaseCurveData(this.CurveType, this.Child.Sex);
            }

            // Posted to the model's Dispatcher at ApplicationIdle priority. The curve building,
            // flag resets and State change run on that dispatcher's thread once higher-priority
            // work is done; ds reaches them through the closure.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(delegate
                {
                    // A load that a later LoadData has replaced builds nothing and keeps the
                    // reload flags for that later load.
                    if (state != _lastLoadRequest) return;
                    // Uses the same ranges and segment splits as LoadDataSingleThread, so the two
                    // switches must change together.
                    if (_needLoadBaseData)
                    {
                        //计算基础曲线
                        switch (this.CurveType)
                        {
                            case CalculateType.WFA: this.CalculateCentiles(ds, "WHO_LMS_0_5_Weight", CurveSegmentType.PolyBezier, 0, 1856,true); break;
                            case CalculateType.HFA:
                                this.CalculateCentiles(ds, "WHO_LMS_0_5_Height", CurveSegmentType.PolyBezier, 0, 730,true);
                                this.CalculateCentiles(ds, "WHO_LMS_0_5_Height", CurveSegmentType.PolyBezier, 731, 1856,true);
                                break;
                            case CalculateType.WFL: this.CalculateCentiles(ds, "WHO_LMS_0_5_Wfl", "Length", CurveSegmentType.PolyBezier, 45, 110,true); break;
                            case CalculateType.WFH: this.CalculateCentiles(ds, "WHO_LMS_0_5_Wfh", "Height", CurveSegmentType.PolyBezier, 65, 120,true); break;
                            case CalculateType.BMI:
                                this.CalculateCentiles(ds, "WHO_LMS_0_5_BMI", CurveSegmentType.PolyLine, 0, 28,true);
                                this.CalculateCentiles(ds, "WHO_LMS_0_5_BMI", CurveSegmentType.PolyBezier, 28, 730,false);
                                this.CalculateCentiles(ds, "WHO_LMS_0_5_BMI", CurveSegmentType.PolyBezier, 731, 1856,true);
                                break;
                            case CalculateType.HCA: this.CalculateCentiles(ds, "WHO_LMS_0_5_HC", CurveSegmentType.PolyBezier, 0, 1856,true); break;
                            case CalculateType.ACA: this.CalculateCentiles(ds, "WHO_LMS_0_5_AC", CurveSegmentType.PolyBezier, 91, 1856,true); break;
                            case CalculateType.TSF: this.CalculateCentiles(ds, "WHO_LMS_0_5_TSF", CurveSegmentType.PolyBezier, 91, 1856,true); break;
                            case CalculateType.SSF: this.CalculateCentiles(ds, "WHO_LMS_0_5_SSF", CurveSegmentType.PolyBezier, 91, 1856,true); break;
                        }
                        // Reset on the dispatcher thread after the curves are built.
                        _needLoadBaseData = false;//重置标志
                    }
                    if (_needLoadGrowthData)
                    {
                        //计算生长曲线的偏差段
                        this.CalculateGrowthData();
                        _needLoadGrowthData = false;
                    }
                    // Reached only by the latest load; a replaced load returns earlier and leaves
                    // State as it was.
                    State = ModelState.Valid;
                    return;
                }));

        }
        /// <summary>
        /// 计算曲线
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="tableName"></param>
        /// <param name="segmentType"></param>
        /// <param name="startDay"></param>
        /// <param name="endDay"></param>
        private void CalculateCentiles(DataSet ds, string tableName, CurveSegmentType segmentType, int startDay, int endDay,bool hasStartPoint)
        {
            // Rows are keyed by the Int16 Day column. A missing or empty table adds nothing to any
            // list.
            DataTable tbl = ds.Tables[tableName];
            DataRow row;
            double days;
            double l, m, s;
            // Becomes true once any row falls inside the range, so a range with no rows adds no
            // empty segments.
            bool hasData = false;//该节点是否有有效的偏差数据
            if (tbl != null && tbl.Rows.Count > 0)
            {
                BaseCurveRawSegment threeSD = new BaseCurveRawSegment();
                BaseCurveRawSegment twoSD = new BaseCurveRawSegment();
                BaseCurveRawSegment oneSD = new BaseCurveRawSegment();
                BaseCurveRawSegment median = new BaseCurveRawSegment();
                BaseCurveRawSegment oneSDneg = new BaseCurveRawSegment();
                BaseCurveRawSegment twoSDneg = new BaseCurveRawSegment();
                BaseCurveRawSegment threeSDneg = new BaseCurveRawSegment();
                BaseCurveRawSegment ninetyseventh = new BaseCurveRawSegment();
                BaseCurveRawSegment eightyfiveth = new BaseCurveRawSegment();
                BaseCurveRawSegment fiftyth = new BaseCurveRawSegment();
                BaseCurveRawSegment fifteenth = new BaseCurveRawSegment();
                BaseCurveRawSegment third = new BaseCurveRawSegment();
                //计算方法
                if (CurveMethod == CalculateMethod.zscore)
                {
                    // Only the segments of the chosen method get Type and HasStartPoint. The
                    // others keep their defaults and are never added.
                    threeSD.Type = segmentType;
                    threeSD.HasStartPoint = hasStartPoint;
                    twoSD.Type = segmentType;
                    twoSD.HasStartPoint = hasStartPoint;
                    oneSD.Type = segmentType;
                    oneSD.HasStartPoint = hasStartPoint;
                    median.Type = segmentType;
                    median.HasStartPoint = hasStartPoint;
                    oneSDneg.Type = segmentType;
                    oneSDneg.HasStartPoint = hasStartPoint;
                    twoSDneg.Type = segmentType;
                    twoSDneg.HasStartPoint = hasStartPoint;
                    threeSDneg.Type = segmentType;
                    threeSDneg.HasStartPoint = hasStartPoint;
                }
                else if (CurveMethod == CalculateMethod.Pencentile)
                {
                    ninetyseventh.Type = segmentType;
                    ninetyseventh.HasStartPoint = hasStartPoint;
                    eightyfiveth.Type = segmentType;
                    eightyfiveth.HasStartPoint = hasStartPoint;
                    fiftyth.Type = segmentType;
                    fiftyth.HasStartPoint = hasStartPoint;
                    fifteenth.Type = segmentType;
                    fifteenth.HasStartPoint = hasStartPoint;
                    third.Type = segmentType;
                    third.HasStartPoint = hasStartPoint;
                }

                // Rows must be in ascending Day order: rows before startDay are skipped and the
                // first row past endDay ends the loop. For example, with 731 to 1856, rows 0 to
                // 730 are skipped, 731 to 1856 are used and 1857 stops the loop.
                for (int i = 0; i < tbl.Rows.Count; i++)
                {
                    row = tbl.Rows[i];
                    // The unboxing cast needs the Day column to hold Int16 values; any other type
                    // throws InvalidCastException. The value is then widened to double for X.
                    days = (short)(row["Day"]);
                    if (days >= startDay)
                    {
                        if (days > endDay)
                        {
                            break;
                        }
                        // L, M and S must be double columns for these casts to succeed.
                        l = (double)row["L"];
                        m = (double)row["M"];
                        s = (double)row["S"];
                        if (CurveMethod == CalculateMethod.zscore)
                        {
                            // Each row adds one point to each of the seven segments, at sd values
                            // 3 down to -3, with 0 for the median.
                            this.AddRawPoint(days, 3, l, m, s, threeSD);
                            this.AddRawPoint(days, 2, l, m, s, twoSD);
                            this.AddRawPoint(days, 1, l, m, s, oneSD);
                            this.AddRawPoint(days, 0, l, m, s, median);
                            this.AddRawPoint(days, -1, l, m, s, oneSDneg);
                            this.AddRawPoint(days, -2, l, m, s, twoSDneg);
                            this.AddRawPoint(days, -3, l, m, s, threeSDneg);
                        }
                        else if (CurveMethod == CalculateMethod.Pencentile)
                        {
                            // The sd values come in pairs of opposite sign, so ninetyseventh and
                            // third, and eightyfiveth and fifteenth, lie symmetrically about
                            // fiftyth. Fiftyth uses sd 0, the same value as median.
                            this.AddRawPoint(days, 1.880793608, l, m, s, ninetyseventh);
                            this.AddRawPoint(days, 1.036433389, l, m, s, eightyfiveth);
                            this.AddRawPoint(days, 0, l, m, s, fiftyth);
                            this.AddRawPoint(days, -1.036433389, l, m, s, fifteenth);
                            this.AddRawPoint(days, -1.880793608, l, m, s, third);
                        }
                        // Set for any in-range row, whatever the method.
                        hasData = true;
                    }
                }
                //保存从该节点开始的偏差数据
                if (hasData)
                {
                    // Appends instead of replacing, so correct lists depend on the load methods
                    // clearing them first.
                    if (CurveMethod == CalculateMethod.zscore)
                    {
                        this.ThreeSD.Add(threeSD);
                        this.TwoSD.Add(twoSD);
                        this.OneSD.Add(oneSD);
                        this.Median.Add(median);
                        this.OneSDneg.Add(oneSDneg);
                        this.TwoSDneg.Add(twoSDneg);
                        this.ThreeSDneg.Add(threeSDneg);
                    }
                    else if (CurveMethod == CalculateMethod.Pencentile)
                    {
                        this.Ninetyseventh.Add(ninetyseventh);
                        this.Eightyfiveth.Add(eightyfiveth);
                        this.Fiftyth.Add(fiftyth);
                        this.Fifteenth.Add(fifteenth);
                        this.Third.Add(third);
                    }
                }
            }
        }
        /// <summary>
        /// 计算两岁后的身高
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="tableName"></param>
        /// <param name="segmentType"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        private void CalculateCentiles(DataSet ds, string tableName, string fieldName, CurveSegmentType segmentType, double start, double end,bool hasStartPoint)
        {
            // Reads X from the double column fieldName and compares it with double bounds. Unlike
            // the first overload, it builds all twelve segments whatever CurveMethod is.
            DataTable tbl = ds.Tables[tableName];
            DataRow row;
            double days;
            double l, m, s;
            bool hasData = false;//该节点是否有有效的偏差数据
            if (tbl != null && tbl.Rows.Count > 0)
            {
                BaseCurveRawSegment threeSD = new BaseCurveRawSegment();
                BaseCurveRawSegment twoSD = new BaseCurveRawSegment();
                BaseCurveRawSegment oneSD = new BaseCurveRawSegment();
                BaseCurveRawSegment median = new BaseCurveRawSegment();
                BaseCurveRawSegment oneSDneg = new BaseCurveRawSegment();
                BaseCurveRawSegment twoSDneg = new BaseCurveRawSegment();
                BaseCurveRawSegment threeSDneg = new BaseCurveRawSegment();
                BaseCurveRawSegment ninetyseventh = new BaseCurveRawSegment();
                BaseCurveRawSegment eightyfiveth = new BaseCurveRawSegment();
                BaseCurveRawSegment fiftyth = new BaseCurveRawSegment();
                BaseCurveRawSegment fifteenth = new BaseCurveRawSegment();
                BaseCurveRawSegment third = new BaseCurveRawSegment();

                // All twelve segments get the type and start-point setting because all of them are
                // filled and added.
                threeSD.Type = segmentType;
                threeSD.HasStartPoint = hasStartPoint;
                twoSD.Type = segmentType;
                twoSD.HasStartPoint = hasStartPoint;
                oneSD.Type = segmentType;
                oneSD.HasStartPoint = hasStartPoint;
                median.Type = segmentType;
                median.HasStartPoint = hasStartPoint;
                oneSDneg.Type = segmentType;
                oneSDneg.HasStartPoint = hasStartPoint;
                twoSDneg.Type = segmentType;
                twoSDneg.HasStartPoint = hasStartPoint;
                threeSDneg.Type = segmentType;
                threeSDneg.HasStartPoint = hasStartPoint;
                ninetyseventh.Type = segmentType;
                ninetyseventh.HasStartPoint = hasStartPoint;
                eightyfiveth.Type = segmentType;
                eightyfiveth.HasStartPoint = hasStartPoint;
                fiftyth.Type = segmentType;
                fiftyth.HasStartPoint = hasStartPoint;
                fifteenth.Type = segmentType;
                fifteenth.HasStartPoint = hasStartPoint;
                third.Type = segmentType;
                third.HasStartPoint = hasStartPoint;
                for (int i = 0; i < tbl.Rows.Count; i++)
                {
                    row = tbl.Rows[i];
                    // The column must hold double values or the unboxing cast throws
                    // InvalidCastException.
                    days = (double)row[fieldName];
                    // The same sorted-order rule applies. For WFL, rows with Length 45 to 110
                    // inclusive are used and the first row above 110 ends the loop.
                    if (days >= start)
                    {
                        if (days > end)
                        {
                            break;
                        }
                        l = (double)row["L"];
                        m = (double)row["M"];
                        s = (double)row["S"];
                        this.AddRawPoint(days, 3, l, m, s, threeSD);
                        this.AddRawPoint(days, 2, l, m, s, twoSD);
                        this.AddRawPoint(days, 1, l, m, s, oneSD);
                        this.AddRawPoint(days, 0, l, m, s, median);
                        this.AddRawPoint(days, -1, l, m, s, oneSDneg);
                        this.AddRawPoint(days, -2, l, m, s, twoSDneg);
                        this.AddRawPoint(days, -3, l, m, s, threeSDneg);
                        this.AddRawPoint(days, 1.880793608, l, m, s, ninetyseventh);
                        this.AddRawPoint(days, 1.036433389, l, m, s, eightyfiveth);
                        this.AddRawPoint(days, 0, l, m, s, fiftyth);
                        this.AddRawPoint(days, -1.036433389, l, m, s, fifteenth);
                        this.AddRawPoint(days, -1.880793608, l, m, s, third);
                        hasData = true;
                    }
                }
                //保存从该节点开始的偏差数据
                if (hasData)
                {
                    // All twelve are appended, so for WFL and WFH both the SD lists and the
                    // percentile lists are filled under either method.
                    this.ThreeSD.Add(threeSD);
                    this.TwoSD.Add(twoSD);
                    this.OneSD.Add(oneSD);
                    this.Median.Add(median);
                    this.OneSDneg.Add(oneSDneg);
                    this.TwoSDneg.Add(twoSDneg);
                    this.ThreeSDneg.Add(threeSDneg);
                    this.Ninetyseventh.Add(ninetyseventh);
                    this.Eightyfiveth.Add(eightyfiveth);
                    this.Fiftyth.Add(fiftyth);
                    this.Fifteenth.Add(fifteenth);
                    this.Third.Add(third);
                }
            }
        }
        /// <summary>
        /// 加入数据
        /// </summary>
        /// <param name="days"></param>
        /// <param name="sd"></param>
        /// <param name="l"></param>
        /// <param name="m"></param>
        /// <param name="s"></param>
        /// <param name="raw"></param>
        private void AddRawPoint(double days, double sd, double l, double m, double s, BaseCurveRawSegment raw)
        {
            // X is the row key: age in days, or length or height for WFL and WFH. Y is what
            // WhoHelper.CalculateCentiles returns for this sd and the row's L, M and S. One point
            // is appended per call.
            Point p = new Point();
            p.X = days;
            p.Y = WhoHelper.CalculateCentiles(sd, l, m, s).Value;
            raw.Points.Add(p);
        }
        /// <summary>
        /// 计算生长曲线的偏差段
        /// </summary>
        private void CalculateGrowthData()
        {
            // Rebuilt from scratch: one segment for each card that yields a point.
            this.GrowthData.Clear();
            // Single plots only VisitCard; any other CalculatePoint value plots every card in
            // VisitCardsView.
            if (this.CurvePoint == CalculatePoint.Single)
            {
                CalculateSingleGrowthDate(this.VisitCard);
            }
            else
            {
                // The foreach casts each item, so an item that is not a VisitCardModel throws
                // InvalidCastException.
                foreach (VisitCardModel card in this.VisitCardsView)
                {
                    CalculateSingleGrowthDate(card);
                }
            }
        }
        /// <summary>
        /// 单个数据
        /// </summary>
        /// <param name="visitCard"></param>
        private void CalculateSingleGrowthDate(VisitCardModel visitCard)
        {
            // Maps one card to at most one point. year carries X (age in days, or adjusted length
            // or height) and value carries Y; if either stays null, the card adds nothing.
            GrowthCurveRawSegment rawData;
            double? year = null;
            double? value = null;
            double height = 0;
            // TimeSpan.Days counts whole days and drops the remainder: a measurement 100 days and
            // 20 hours after birth gives 100.
            int ageInDays = (visitCard.MeasureDate - this.Child.BirthDate).Days;
            GrowthCurveSegmentPoint p;

            switch (this.CurveType)
            {
                //按孩子年龄计算
                case CalculateType.WFA:
                    year = ageInDays;
                    // When IsOedema is 1 the weight is not used, so the card yields no point for
                    // this type.
                    if (visitCard.IsOedema != 1)
                    {
                        value = visitCard.Weight;
                    }
                    break;
                case CalculateType.HFA:
                    year = ageInDays;
                    if (visitCard.Height != null)
                    {
                        // The height is corrected by WhoHelper from IsStanding and the age before
                        // it is plotted.
                        value = WhoHelper.GetCorrectLengthOrHeight((double)visitCard.Height, visitCard.IsStanding, ageInDays);
                    }
                    break;
                //按身高计算
                case CalculateType.WFL:
                    if (visitCard.Height != null)
                    {
                        // For WFL, X is the height plus 0.7 when IsStanding is 1: a standing 80.0
                        // becomes 80.7. A result outside 45 to 110 drops the point, for example
                        // 44.5 measured lying.
                        year = visitCard.Height;
                        if (visitCard.IsStanding == 1)
                        {
                            year = year + 0.7;
                        }
                        if ((year < 45) || (year > 110))
                        {
                            year = null;
                        }
                    }
                    if (visitCard.IsOedema != 1)
                    {
                        value = visitCard.Weight;
                    }
                    break;
                case CalculateType.WFH:
                    if (visitCard.Height != null)
                    {
                        // For WFH, X is the height minus 0.7 unless IsStanding is 1: a lying 70.0
                        // becomes 69.3, and a lying 65.3 becomes 64.6, which is below 65 and
                        // dropped.
                        year = visitCard.Height;
                        if (visitCard.IsStanding != 1)
                        {
                            year = year - 0.7;
                        }
                        if ((year < 65) || (year > 120))
                        {
                            year = null;
                        }
                    }
                    if (visitCard.IsOedema != 1)
                    {
                        value = visitCard.Weight;
                    }
                    break;
                //按头围计算
                case CalculateType.HCA:
                    year = ageInDays;
                    // Head circumference has no age check; every card with HC set gives a point.
                    value = visitCard.HC;
                    break;
                //按上臂围计算
                case CalculateType.ACA:
                    // A point is made only when the age is over 90 days, so a card at day 90
                    // yields nothing.
                    if (ageInDays > 90)
                    {
                        year = ageInDays;
                    }
                    value = visitCard.AC;
                    break;
                case CalculateType.TSF:
                    if (ageInDays > 90)
                    {
                        year = ageInDays;
                    }
                    value = visitCard.TSF;
                    break;
                case CalculateType.SSF:
                    if (ageInDays > 90)
                    {
                        year = ageInDays;
                    }
                    value = visitCard.SSF;
                    break;
                case CalculateType.BMI:
                    // The height is corrected before computing BMI. When Height is null, height
                    // stays 0, but the check below then leaves value null.
                    year = ageInDays;
                    if (visitCard.Height != null)
                    {

                        height = (double)visitCard.Height;
                        //身高需要修正
                        height = WhoHelper.GetCorrectLengthOrHeight(height, visitCard.IsStanding, ageInDays);
                    }
                    // BMI needs both height and weight and no oedema flag.
                    if (visitCard.Height != null && visitCard.Weight != null && visitCard.IsOedema != 1)
                    {
                        value = WhoHelper.CalculateBMI((double)visitCard.Weight , height);
                    }
                    break;
            }
            // A point exists only when both X and Y were found.
            if (year != null && value != null)
            {
                rawData = new GrowthCurveRawSegment();
                p = new GrowthCurveSegmentPoint();
                p.X = year.Value;
                p.Y = value.Value;
                // In Single mode this is the only card considered, so any point it yields is
                // marked as the current node.
                if (visitCard == this.VisitCard)//设置是否是当前就诊节点
                {
                    p.IsCurrentNode = true;
                }
                rawData.Points.Add(p);
                // Each point gets its own segment, so GrowthData holds one single-point segment
                // per plotted card.
                this.GrowthData.Add(rawData);
            }
        }
        #endregion
    }
}
