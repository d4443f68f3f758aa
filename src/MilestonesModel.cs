/*
 * Holds one child's gross-motor milestone record for data binding and tracks whether the user has
 * edited it since the last load or save. LoadData reads the record on a thread-pool thread, then
 * copies it into the properties on the dispatcher and marks the model Valid. Once the model is
 * Valid, a change to any property marked Bindable sets the change flag and asks WPF to re-check
 * command states; Update writes all eighteen values back through the data layer and clears the
 * flag when it reports success. ClearData resets every value and returns the model to Invalid.
 */
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Each milestone has three linked properties: an assessed byte, an observed byte and a
    /// nullable observed date. Setting the assessed value to 2 forces the observed value to 2 and
    /// the date to null, and setting the observed value to 2 nulls the date.
    /// </summary>
    public class MilestonesModel : CompareDataModel
    {
        #region Fields

        // 数据访问层
        private readonly IMilestonesDAL _milestonesDAL;
        /// <summary>
        /// The StateObject of the most recent LoadData call; the dispatcher callback compares by
        /// reference against it so that only the newest request fills the properties.
        /// </summary>
        private StateObject _lastLoadState;

        /// <summary>
        /// Set to true by OnPropertyChanged after a Bindable edit and to false after a load, a
        /// successful save or a clear; it only changes through SetIsChangedSinceLastSaveState,
        /// which ignores calls unless the model is Valid.
        /// </summary>
        private bool _isChangedSinceLastSave;

        private System.Guid _childId;

        private ChildModel _child = null;

        private bool _canEdit;

        private byte _sittingwsAssessed;

        private byte _sittingwsObserved;

        private System.DateTime? _sittingwsObservedDate;

        private byte _crawlinghkAssessed;

        private byte _crawlinghkObserved;

        private System.DateTime? _crawlinghkObservedDate;

        private byte _standingwaAssessed;

        private byte _standingwaObserved;

        private System.DateTime? _standingwaObservedDate;

        private byte _walkingwaAssessed;

        private byte _walkingwaObserved;

        private System.DateTime? _walkingwaObservedDate;

        private byte _standingAssessed;

        private byte _standingObserved;

        private System.DateTime? _standingObservedDate;

        private byte _walkingAssessed;

        private byte _walkingObserved;

        private System.DateTime? _walkingObservedDate;

        /// <summary>
        /// Property descriptors for this instance, read once on first use in OnPropertyChanged and
        /// reused to look up the Bindable attribute by property name.
        /// </summary>
        private PropertyDescriptorCollection _pds;

        #endregion Fields

        #region Constructors(1)

        /// <summary>
        /// The data-access object is kept for the life of the model and is used both on the worker
        /// thread in LoadDataCallback and synchronously in Update.
        /// </summary>
        public MilestonesModel(IMilestonesDAL milestonesDAL)
        {
            _milestonesDAL = milestonesDAL;
        }

        #endregion Constructors

        #region Properties(22)

        // 是否有过编辑修改
        public bool IsChangedSinceLastSave
        {
            get { return _isChangedSinceLastSave; }
            // This property has no Bindable attribute, so raising its own change notification does
            // not loop back into marking the model as changed.
            set { SetPropertyValue("IsChangedSinceLastSave", ref _isChangedSinceLastSave, value); }
        }

        // 来自父视图所加载数据的子基本信息的标识
        public System.Guid ChildId
        {
            get { return _childId; }
            set { SetPropertyValue("ChildId", ref _childId, value); }
        }

        // 来自父视图所加载的子基本信息
        public ChildModel Child
        {
            get { return _child; }
            set { SetPropertyValue("Child", ref _child, value); }
        }

        // 子发育里程碑值检测数据是否可编辑
        public bool CanEdit
        {
            // Set to true only when a load finishes with a non-null child, and reset to false by
            // ClearData.
            get { return _canEdit; }
            set { SetPropertyValue("CanEdit", ref _canEdit, value); }
        }

        // 是否评估 脚，坐_能坐着吗？
        [Bindable(true)]
        public byte SittingwsAssessed
        {
            get { return _sittingwsAssessed; }
            // The assessed value is stored first, so the cascade below runs after the new value is
            // in place; any value other than 2 leaves the observed value and date untouched.
            set { 
				SetPropertyValue("SittingwsAssessed", ref _sittingwsAssessed, value);
				if (_sittingwsAssessed == 2)
				{
				    SittingwsObserved = 2;
				    SittingwsObservedDate = null;
				}
            }
        }

        // 是否观察到 脚，坐_能坐着吗？
        [Bindable(true)]
        public byte SittingwsObserved
        {
            get { return _sittingwsObserved; }
            set { 
				SetPropertyValue("SittingwsObserved", ref _sittingwsObserved, value);
				// With observed at 2 the date is always cleared, so a date can only remain
				// alongside an observed value other than 2.
				if (SittingwsObserved == 2)
				{
				    SittingwsObservedDate = null;
				}
            }
        }

        // 观察到脚，坐_能坐着吗？日期
        [Bindable(true)]
        public System.DateTime? SittingwsObservedDate
        {
            get { return _sittingwsObservedDate; }
            set { SetPropertyValue("SittingwsObservedDate", ref _sittingwsObservedDate, value); }
        }

        // 是否评估 脚，能四肢撑地爬着穿过房间？
        [Bindable(true)]
        public byte CrawlinghkAssessed
        {
            get { return _crawlinghkAssessed; }
            // Same cascade as the sitting milestone: 2 here drives the observed value to 2 and
            // clears the date.
            set
            {
				SetPropertyValue("CrawlinghkAssessed", ref _crawlinghkAssessed, value);
				if (_crawlinghkAssessed == 2)
				{
				    CrawlinghkObserved = 2;
				    CrawlinghkObservedDate = null;
				}
            }
        }

        // 是否观察到 脚，能四肢撑地爬着穿过房间？
        [Bindable(true)]
        public byte CrawlinghkObserved
        {
            get { return _crawlinghkObserved; }
            set { 
				SetPropertyValue("CrawlinghkObserved", ref _crawlinghkObserved, value);
				if (_crawlinghkObserved == 2)
				{
				    CrawlinghkObservedDate = null;
				}
            }
        }

        // 观察到脚，能四肢撑地爬着穿过房间？日期
        [Bindable(true)]
        public System.DateTime? CrawlinghkObservedDate
        {
            get { return _crawlinghkObservedDate; }
            set { SetPropertyValue("CrawlinghkObservedDate", ref _crawlinghkObservedDate, value); }
        }

        // 是否评估 气质_能靠着某人或物站一会儿？
        [Bindable(true)]
        public byte StandingwaAssessed
        {
            get { return _standingwaAssessed; }
            set
            {
				// Same cascade: a value of 2 forces the observed value to 2 and clears the
				// observation date.
				SetPropertyValue("StandingwaAssessed", ref _standingwaAssessed, value);
				if (_standingwaAssessed == 2)
				{
				    StandingwaObserved = 2;
				    StandingwaObservedDate = null;
				}
            }
        }

        // 是否观察到 气质_能靠着某人或物站一会儿？
        [Bindable(true)]
        public byte StandingwaObserved
        {
            get { return _standingwaObserved; }
            set { 
				SetPropertyValue("StandingwaObserved", ref _standingwaObserved, value);
				if (_standingwaObserved == 2)
				{
				    StandingwaObservedDate = null;
				}
            }
        }

        // 观察到气质_能靠着某人或物站一会儿？日期
        [Bindable(true)]
        public System.DateTime? StandingwaObservedDate
        {
            get { return _standingwaObservedDate; }
            set { SetPropertyValue("StandingwaObservedDate", ref _standingwaObservedDate, value); }
        }

        // 是否评估 气质_能靠着某人或物走几步？
        [Bindable(true)]
        public byte WalkingwaAssessed
        {
            get { return _walkingwaAssessed; }
            set
            {
				// Same cascade: a value of 2 forces the observed value to 2 and clears the
				// observation date.
				SetPropertyValue("WalkingwaAssessed", ref _walkingwaAssessed, value);
				if (_walkingwaAssessed == 2)
				{
				    WalkingwaObserved = 2;
				    WalkingwaObservedDate = null;
				}
            }
        }

        // 是否观察到 气质_能靠着某人或物走几步？
        [Bindable(true)]
        public byte WalkingwaObserved
        {
            get { return _walkingwaObserved; }
            set { 
				SetPropertyValue("WalkingwaObserved", ref _walkingwaObserved, value);
				if (_walkingwaObserved == 2)
				{
				    WalkingwaObservedDate = null;
				}
            }
        }

        // 观察到气质_能靠着某人或物走几步？日期
        [Bindable(true)]
        public System.DateTime? WalkingwaObservedDate
        {
            get { return _walkingwaObservedDate; }
            set { SetPropertyValue("WalkingwaObservedDate", ref _walkingwaObservedDate, value); }
        }

        // 是否评估 气质_能自己站立一会儿吗？
        [Bindable(true)]
        public byte StandingAssessed
        {
            get { return _standingAssessed; }
            set
            {
				// Same cascade: a value of 2 forces the observed value to 2 and clears the
				// observation date.
				SetPropertyValue("StandingAssessed", ref _standingAssessed, value);
				if (_standingAssessed == 2)
				{
				    StandingObserved = 2;
				    StandingObservedDate = null;
				}
            }
        }

        // 是否观察到 气质_能自己站立一会儿吗？
        [Bindable(true)]
        public byte StandingObserved
        {
            get { return _standingObserved; }
            set { 
				SetPropertyValue("StandingObserved", ref _standingObserved, value);
				if (_standingObserved == 2)
				{
				    StandingObservedDate = null;
				}
            }
        }

        // 观察到气质_能自己站立一会儿吗？日期
        [Bindable(true)]
        public System.DateTime? StandingObservedDate
        {
            get { return _standingObservedDate; }
            set { SetPropertyValue("StandingObservedDate", ref _standingObservedDate, value); }
        }

        // 是否评估 气质_能自己走几步？
        [Bindable(true)]
        public byte WalkingAssessed
        {
            get { return _walkingAssessed; }
            set
            {
				// Same cascade: a value of 2 forces the observed value to 2 and clears the
				// observation date.
				SetPropertyValue("WalkingAssessed", ref _walkingAssessed, value);
				if (_walkingAssessed == 2)
				{
				    WalkingObserved = 2;
				    WalkingObservedDate = null;
				}
            }
        }

        // 是否观察到 气质_能自己走几步？
        [Bindable(true)]
        public byte WalkingObserved
        {
            get { return _walkingObserved; }
            set { 
				SetPropertyValue("WalkingObserved", ref _walkingObserved, value);
				if (_walkingObserved == 2)
				{
				    WalkingObservedDate = null;
				}
            }
        }

        // 观察到气质_能自己走几步？日期
        [Bindable(true)]
        public System.DateTime? WalkingObservedDate
        {
            get { return _walkingObservedDate; }
            set { SetPropertyValue("WalkingObservedDate", ref _walkingObservedDate, value); }
        }

        #endregion Properties

        #region Methods(7)

        /// <summary>
        /// Runs for each property change notification and, when the model is Valid, turns an edit
        /// of a Bindable property into a pending-change flag; ChildId, Child, CanEdit and
        /// IsChangedSinceLastSave carry no Bindable attribute, so setting them never marks the
        /// record as changed.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // While the model is Fetching or Invalid, as during a load or ClearData, edits are not
            // counted as user changes.
            if (State == ModelState.Valid)
            {
                if (_pds == null)
                {
                    _pds = TypeDescriptor.GetProperties(this);
                }
                // The lookup is case-sensitive; a name that matches no property returns null and
                // is ignored.
                var pd = _pds.Find(propertyName, false);
                if (null != pd && pd.Attributes.Contains(BindableAttribute.Yes))
                {
                    SetIsChangedSinceLastSaveState(true);
                }
            }
        }
        /// <summary>
        /// Adds a range error when an observation date falls outside the child's first 731 days;
        /// the date check runs only while editing and with a known child.
        /// </summary>
        protected override void ValidationProperty(string propertyName)
        {
            base.ValidationProperty(propertyName);
            // Without an edit in progress or a Child, the range check is skipped and both bounds
            // keep their MinValue defaults unused.
            var isBirthDateValid = IsEditing && Child != null;
            var minBirthDate = System.DateTime.MinValue;
            var maxBirthDate = System.DateTime.MinValue;
            var ageMsg = "";
            if (isBirthDateValid)
            {
                minBirthDate = Child.BirthDate;
                // The window runs from the birth date to 731 days later; for example, a date 800
                // days after birth is later than the upper bound and gets an error, while one 400
                // days after birth passes.
                maxBirthDate = minBirthDate.AddDays(731);
                ageMsg = "观察日期”的值必须在 " + minBirthDate.ToShortDateString() + " 至 " + maxBirthDate.ToShortDateString() + " 的范围内（0 - 24月）。";
            }
            switch (propertyName)
            {
                case "SittingwsObservedDate":
                    {
                        var label = "观察日期";
                        // A date equal to DateTime.MinValue is replaced with the current time
                        // before the range check, so the check below sees the substituted value.
                        if (SittingwsObservedDate != null && SittingwsObservedDate.Value == System.DateTime.MinValue)
                        {
                            SittingwsObservedDate = System.DateTime.Now;
                        }
                        // Comparisons with a null nullable date are false, so a missing date never
                        // produces an error.
                        if (isBirthDateValid && 
							((SittingwsObservedDate < minBirthDate) || (SittingwsObservedDate > maxBirthDate)))
                        {
                            var validationError = new ValidationErrArgs(propertyName, label, null, ageMsg);
                            AddValidationError(propertyName, validationError);
                        }
                    }
                    break;
                case "StandingwaObservedDate":
                    {
                        var label = "观察日期";
                        if (StandingwaObservedDate != null && StandingwaObservedDate.Value == System.DateTime.MinValue)
                        {
                            StandingwaObservedDate = System.DateTime.Now;
                        }
                        if (isBirthDateValid && 
							((StandingwaObservedDate < minBirthDate) || (StandingwaObservedDate > maxBirthDate)))
                        {
                            var validationError = new ValidationErrArgs(propertyName, label, null, ageMsg);
                            AddValidationError(propertyName, validationError);
                        }
                    }
                    break;
                case "CrawlinghkObservedDate":
                    {
                        var label = "观察日期";
                        if (CrawlinghkObservedDate != null && CrawlinghkObservedDate.Value == System.DateTime.MinValue)
                        {
                            CrawlinghkObservedDate = System.DateTime.Now;
                        }
                        if (isBirthDateValid && 
							((CrawlinghkObservedDate < minBirthDate) || (CrawlinghkObservedDate > maxBirthDate)))
                        {
                            var validationError = new ValidationErrArgs(propertyName, label, null, ageMsg);
                            AddValidationError(propertyName, validationError);
                        }
                    }
                    break;
                case "WalkingwaObservedDate":
                    {
                        var label = "观察日期";
                        if (WalkingwaObservedDate != null && WalkingwaObservedDate.Value == System.DateTime.MinValue)
                        {
                            WalkingwaObservedDate = System.DateTime.Now;
                        }
                        if (isBirthDateValid && 
							((WalkingwaObservedDate < minBirthDate) || (WalkingwaObservedDate > maxBirthDate)))
                        {
                            var validationError = new ValidationErrArgs(propertyName, label, null, ageMsg);
                            AddValidationError(propertyName, validationError);
                        }
                    }
                    break;
                case "StandingObservedDate":
                    {
                        var label = "观察日期";
                        if (StandingObservedDate != null && StandingObservedDate.Value == System.DateTime.MinValue)
                        {
                            StandingObservedDate = System.DateTime.Now;
                        }
                        if (isBirthDateValid && 
							((StandingObservedDate < minBirthDate) || (StandingObservedDate > maxBirthDate)))
                        {
                            var validationError = new ValidationErrArgs(propertyName, label, null, ageMsg);
                            AddValidationError(propertyName, validationError);
                        }
                    }
                    break;
                case "WalkingObservedDate":
                    {
                        var label = "观察日期";
                        if (WalkingObservedDate != null && WalkingObservedDate.Value == System.DateTime.MinValue)
                        {
                            WalkingObservedDate = System.DateTime.Now;
                        }
                        if (isBirthDateValid && 
							((WalkingObservedDate < minBirthDate) || (WalkingObservedDate > maxBirthDate)))
                        {
                            var validationError = new ValidationErrArgs(propertyName, label, null, ageMsg);
                            AddValidationError(propertyName, validationError);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Only acts when the model is Valid, which is why LoadDataCallback sets State to Valid
        /// before calling it and ClearData calls it before setting State to Invalid.
        /// </summary>
        private void SetIsChangedSinceLastSaveState(bool state)
        {
            if (State == ModelState.Valid)
            {
                IsChangedSinceLastSave = state;
                // Makes WPF re-query CanExecute on commands, so controls bound to commands can
                // refresh their enabled state when the change flag moves.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Starts an asynchronous load; a second call before the first finishes makes the first
        /// one's results be discarded when they reach the dispatcher, because _lastLoadState now
        /// points to the newer StateObject.
        /// </summary>
        public void LoadData(System.Guid childId, ChildModel child)
        {
            var stateObject = new StateObject
            {
                childId = childId,
                child = child
            };
            // Recorded before queueing, so the callback can never see an older token than the one
            // for its own request.
            _lastLoadState = stateObject;
            var loadingDataWorkItemSuccored = ThreadPool.QueueUserWorkItem(LoadDataCallback, stateObject);
            // State moves to Fetching only if the work item was queued; if queueing fails, State
            // is left as it was and no load happens.
            if (loadingDataWorkItemSuccored == true)
            {
                State = ModelState.Fetching;
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread: the data-layer query happens here, and all property writes
        /// are posted to the dispatcher so bindings are updated on the dispatcher's thread.
        /// </summary>
        private void LoadDataCallback(object state)
        {
            var obj = (StateObject)state;
            var resultSet = _milestonesDAL.GetMilestonesByChildId(obj.childId);
            // A result without the named table is treated as a failed load and leads to the
            // Invalid state below.
            var dt = resultSet.Tables["GrossMotorMilestones"];
            if (dt != null)
            {
                // ApplicationIdle priority delays the copy until the dispatcher has finished
                // higher-priority work such as input and rendering.
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(delegate()
                {
                    // The milestones of a load that a later LoadData has replaced are dropped.
                    if (obj != _lastLoadState) return;
                    // An empty table means no record exists yet for the child, so every milestone
                    // gets the values used by the else branch below.
                    if (dt.Rows.Count > 0)
                    {
                        // Only the first row is read. Each byte cast unboxes the column value and
                        // throws if the column is not stored as a byte or is DBNull. Assessed is
                        // set before observed and observed before the date, so the setter cascades
                        // on a value of 2 run before the loaded observed value and date are
                        // applied and do not overwrite them.
                        var row = dt.Rows[0];
                        // 脚，坐_能坐着吗？ 是否评估
                        this.SittingwsAssessed = (byte)(row["mm_iSitwsAssessed"]);
                        // 脚，坐_能坐着吗？ 是否观察到
                        this.SittingwsObserved = (byte)(row["mm_iSitwsObserved"]);
                        // 脚，坐_能坐着吗？ 观察到日期
                        this.SittingwsObservedDate = (row["mm_dSitwsObserved"] != System.Convert.DBNull) ? (System.DateTime?)row["mm_dSitwsObserved"] : null;
                        // 脚，能四肢撑地爬着穿过房间？ 是否评估
                        this.CrawlinghkAssessed = (byte)(row["mm_iCrawlhkAssessed"]);
                        // 脚，能四肢撑地爬着穿过房间？ 是否观察到
                        this.CrawlinghkObserved = (byte)(row["mm_iCrawlhkObserved"]);
                        // 脚，能四肢撑地爬着穿过房间？ 观察到日期
                        this.CrawlinghkObservedDate = (row["mm_dCrawlhkObserved"] != System.Convert.DBNull) ? (System.DateTime?)row["mm_dCrawlhkObserved"] : null;
                        // 气质_能靠着某人或物站一会儿？ 是否评估
                        this.StandingwaAssessed = (byte)(row["mm_iStandwaAssessed"]);
                        // 气质_能靠着某人或物站一会儿？ 是否观察到
                        this.StandingwaObserved = (byte)(row["mm_iStandwaObserved"]);
                        // 气质_能靠着某人或物站一会儿？ 观察到日期
                        this.StandingwaObservedDate = (row["mm_dStandwaObserved"] != System.Convert.DBNull) ? (System.DateTime?)row["mm_dStandwaObserved"] : null;
                        // 气质_能靠着某人或物走几步？ 是否评估
                        this.WalkingwaAssessed = (byte)(row["mm_iWalkwaAssessed"]);
                        // 气质_能靠着某人或物走几步？ 是否观察到
                        this.WalkingwaObserved = (byte)(row["mm_iWalkwaObserved"]);
                        // 气质_能靠着某人或物走几步？ 观察到日期
                        this.WalkingwaObservedDate = (row["mm_dWalkwaObserved"] != System.Convert.DBNull) ? (System.DateTime?)row["mm_dWalkwaObserved"] : null;
                        // 气质_能自己站立一会儿吗？ 是否评估
                        this.StandingAssessed = (byte)(row["mm_iStandAssessed"]);
                        // 气质_能自己站立一会儿吗？ 是否观察到
                        this.StandingObserved = (byte)(row["mm_iStandObserved"]);
                        // 气质_能自己站立一会儿吗？ 观察到日期
                        this.StandingObservedDate = (row["mm_dStandObserved"] != System.Convert.DBNull) ? (System.DateTime?)row["mm_dStandObserved"] : null;
                        // 气质_能自己走几步？ 是否评估
                        this.WalkingAssessed = (byte)(row["mm_iWalkAssessed"]);
                        // 气质_能自己走几步？ 是否观察到
                        this.WalkingObserved = (byte)(row["mm_iWalkObserved"]);
                        // 气质_能自己走几步？ 观察到日期
                        this.WalkingObservedDate = (row["mm_dWalkObserved"] != System.Convert.DBNull) ? (System.DateTime?)row["mm_dWalkObserved"] : null;

                    }
                    else
                    {
                        // 脚，坐_能坐着吗？ 是否评估
                        this.SittingwsAssessed = 2;
                        // 脚，坐_能坐着吗？ 是否观察到
                        this.SittingwsObserved = 2;
                        // 脚，坐_能坐着吗？ 观察到日期
                        this.SittingwsObservedDate = null;
                        // 脚，能四肢撑地爬着穿过房间？ 是否评估
                        this.CrawlinghkAssessed = 2;
                        // 脚，能四肢撑地爬着穿过房间？ 是否观察到
                        this.CrawlinghkObserved = 2;
                        // 脚，能四肢撑地爬着穿过房间？ 观察到日期
                        this.CrawlinghkObservedDate = null;
                        // 气质_能靠着某人或物站一会儿？ 是否评估
                        this.StandingwaAssessed = 2;
                        // 气质_能靠着某人或物站一会儿？ 是否观察到
                        this.StandingwaObserved = 2;
                        // 气质_能靠着某人或物站一会儿？ 观察到日期
                        this.StandingwaObservedDate = null;
                        // 气质_能靠着某人或物走几步？ 是否评估
                        this.WalkingwaAssessed = 2;
                        // 气质_能靠着某人或物走几步？ 是否观察到
                        this.WalkingwaObserved = 2;
                        // 气质_能靠着某人或物走几步？ 观察到日期
                        this.WalkingwaObservedDate = null;
                        // 气质_能自己站立一会儿吗？ 是否评估
                        this.StandingAssessed = 2;
                        // 气质_能自己站立一会儿吗？ 是否观察到
                        this.StandingObserved = 2;
                        // 气质_能自己站立一会儿吗？ 观察到日期
                        this.StandingObservedDate = null;
                        // 气质_能自己走几步？ 是否评估
                        this.WalkingAssessed = 2;
                        // 气质_能自己走几步？ 是否观察到
                        this.WalkingObserved = 2;
                        // 气质_能自己走几步？ 观察到日期
                        this.WalkingObservedDate = null;
                    }
                    // The child identity and details are applied after the milestones; Update
                    // sends this ChildId back to the data layer.
                    this.ChildId = obj.childId;
                    this.Child = obj.child;
                    // A load without child details leaves the record read-only.
                    this.CanEdit = (obj.child != null);
                    // State must become Valid before the flag reset below, because
                    // SetIsChangedSinceLastSaveState does nothing in any other state; the property
                    // writes above ran while Fetching and so did not mark the record as changed.
                    this.State = ModelState.Valid;
                    SetIsChangedSinceLastSaveState(false);
                }));
                return;
            }
            // Reached only when the milestone table was missing; the model is marked Invalid on
            // the dispatcher, which also stops OnPropertyChanged and Update from acting.
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(delegate()
            {
                this.State = ModelState.Invalid;
            }));
        }

        public int Update()
        {
            // The change flag is cleared only after the data layer saved the record. The method
            // returns 0 without saving when the model is not Valid.
            var result = 0;
            if (State != ModelState.Valid)
            {
                return result;
            }
            // Runs synchronously on the caller's thread. The arguments follow the milestone order
            // used everywhere else in this class: assessed, observed and date for each milestone,
            // then the child identifier last.
            result = _milestonesDAL.UpdateMilestones(
                // 脚，坐_能坐着吗？ 是否评估
                SittingwsAssessed,
                // 脚，坐_能坐着吗？ 是否观察到
                SittingwsObserved,
                // 脚，坐_能坐着吗？ 观察到日期
                SittingwsObservedDate,
                // 脚，能四肢撑地爬着穿过房间？ 是否评估
                CrawlinghkAssessed,
                // 脚，能四肢撑地爬着穿过房间？ 是否观察到
                CrawlinghkObserved,
                // 脚，能四肢撑地爬着穿过房间？ 观察到日期
                CrawlinghkObservedDate,
                // 气质_能靠着某人或物站一会儿？ 是否评估
                StandingwaAssessed,
                // 气质_能靠着某人或物站一会儿？ 是否观察到
                StandingwaObserved,
                // 气质_能靠着某人或物站一会儿？ 观察到日期
                StandingwaObservedDate,
                // 气质_能靠着某人或物走几步？ 是否评估
                WalkingwaAssessed,
                // 气质_能靠着某人或物走几步？ 是否观察到
                WalkingwaObserved,
                // 气质_能靠着某人或物走几步？ 观察到日期
                WalkingwaObservedDate,
                // 气质_能自己站立一会儿吗？ 是否评估
                StandingAssessed,
                // 气质_能自己站立一会儿吗？ 是否观察到
                StandingObserved,
                // 气质_能自己站立一会儿吗？ 观察到日期
                StandingObservedDate,
                // 气质_能自己走几步？ 是否评估
                WalkingAssessed,
                // 气质_能自己走几步？ 是否观察到
                WalkingObserved,
                // 气质_能自己走几步？ 观察到日期
                WalkingObservedDate,
                ChildId
            );
            // A result of 0 or less leaves the change flag set, so the record still shows as
            // unsaved.
            if (result > 0)
            {
                SetIsChangedSinceLastSaveState(false);
            }
            return result;
        }
        /// <summary>
        /// Resets the model to an empty, unloaded state; the value 0 does not trigger the setter
        /// cascades that a value of 2 does.
        /// </summary>
        public void ClearData()
        {
            // 脚，坐_能坐着吗？ 是否评估
            this.SittingwsAssessed = 0;
            // 脚，坐_能坐着吗？ 是否观察到
            this.SittingwsObserved = 0;
            // 脚，坐_能坐着吗？ 观察到日期
            this.SittingwsObservedDate = null;
            // 脚，能四肢撑地爬着穿过房间？ 是否评估
            this.CrawlinghkAssessed = 0;
            // 脚，能四肢撑地爬着穿过房间？ 是否观察到
            this.CrawlinghkObserved = 0;
            // 脚，能四肢撑地爬着穿过房间？ 观察到日期
            this.CrawlinghkObservedDate = null;
            // 气质_能靠着某人或物站一会儿？ 是否评估
            this.StandingwaAssessed = 0;
            // 气质_能靠着某人或物站一会儿？ 是否观察到
            this.StandingwaObserved = 0;
            // 气质_能靠着某人或物站一会儿？ 观察到日期
            this.StandingwaObservedDate = null;
            // 气质_能靠着某人或物走几步？ 是否评估
            this.WalkingwaAssessed = 0;
            // 气质_能靠着某人或物走几步？ 是否观察到
            this.WalkingwaObserved = 0;
            // 气质_能靠着某人或物走几步？ 观察到日期
            this.WalkingwaObservedDate = null;
            // 气质_能自己站立一会儿吗？ 是否评估
            this.StandingAssessed = 0;
            // 气质_能自己站立一会儿吗？ 是否观察到
            this.StandingObserved = 0;
            // 气质_能自己站立一会儿吗？ 观察到日期
            this.StandingObservedDate = null;
            // 气质_能自己走几步？ 是否评估
            this.WalkingAssessed = 0;
            // 气质_能自己走几步？ 是否观察到
            this.WalkingObserved = 0;
            // 气质_能自己走几步？ 观察到日期
            this.WalkingObservedDate = null;
            // Clearing the child also clears CanEdit below, so the record cannot be edited until
            // the next load.
            this.ChildId = System.Guid.Empty;
            this.Child = null;
            this.CanEdit = false;
            // If the model was Valid, the writes above marked it as changed; this call clears that
            // flag while State is still Valid, and only then is State set to Invalid, where the
            // flag can no longer change.
            SetIsChangedSinceLastSaveState(false);
            this.State = ModelState.Invalid;
        }

        #endregion Methods

        // 状态对象类，用于异步数据加载
        class StateObject
        {
            /// <summary>
            /// Copied from the LoadData arguments so the callback applies the identifier and child
            /// of its own request, even if the model's properties change before it runs.
            /// </summary>
            public System.Guid childId;
            public ChildModel child;
        }
    }
}
