/*
 * Holds one growth measurement for a child: the date, body measures, posture and oedema flags, and
 * a remark. Every setter goes through SetPropertyValue, so each change validates and notifies.
 * While editing, the MeasureDate, AC, TSF and SSF setters adjust the value against Child.BirthDate
 * after assigning it. ValidationProperty adds per-property range errors on top of the base
 * behaviour.
 */
using System;
using System.ComponentModel;

namespace Cyriza.WinApp.GrowthCurve
{
    public class VisitCardModel : CompareDataModel
    {
        #region Attribute
        private Guid _childId;
        private DateTime _measureDate;
        private double? _weight;
        private double? _height;
        private double? _hc;
        private double? _ac;
        private double? _tsf;
        private double? _ssf;
        private byte _isStanding;
        private byte _isOedema;
        private string _remark;
        private ChildModel _child;
        #endregion
        #region Constructor
        /// <summary>
        /// Leaves every field at its default. IsStanding and IsOedema still read as 1, and
        /// MeasureDate is DateTime.MinValue, which fails its validation.
        /// </summary>
        public VisitCardModel()
		{
		}

        /// <summary>
        /// 初始化属性
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="childId">孩子ID</param>
        /// <param name="measureDate">测量日期</param>
        /// <param name="isStanding">站立： 1 或卧位：2</param>
        /// <param name="isOcedema">浮肿：1 或 非浮肿：2</param>
        internal VisitCardModel(Guid id, Guid childId, DateTime measureDate, byte isStanding, byte isOcedema)
            : this()
        {
            // The model is not editing here, so the MeasureDate setter skips its Child check and
            // Child may still be null.
            this.ID = id;
            this.ChildID = childId;
            this.MeasureDate = measureDate;
            this.IsStanding = isStanding;
            this.IsOedema = isOcedema;
        }
        #endregion
        #region Properties

        [Bindable(true)]
        public Guid ChildID
        {
            get { return _childId; }
            set { SetPropertyValue("ChildID", ref _childId, value); }
        }

        [Bindable(true)]
        public DateTime MeasureDate
        {
            get { return _measureDate; }
            set 
            {
                SetPropertyValue("MeasureDate", ref _measureDate, value);

                // Requires Child to be set while editing. A date earlier than the birth date is
                // replaced by the birth date; for example, a date three days before birth becomes
                // the birth date, with a second validation and notification.
                if (this.IsEditing && _measureDate < this.Child.BirthDate)
                {
                    SetPropertyValue("MeasureDate", ref _measureDate, this.Child.BirthDate);
                }
            }
        }

        [Bindable(true)]
        public double? Weight
        {
            get { return _weight; }
            set { SetPropertyValue("Weight", ref _weight, value); }
        }

        [Bindable(true)]
        public double? Height
        {
            get { return _height; }
            set { SetPropertyValue("Height", ref _height, value); }
        }

        [Bindable(true)]
        public double? HC
        {
            get { return _hc; }
            set { SetPropertyValue("HC", ref _hc, value); }
        }

        [Bindable(true)]
        public double? AC
        {
            get { return _ac; }
            set
            {
                SetPropertyValue("AC", ref _ac, value);
                if (this.IsEditing)
                {
                    // TimeSpan.Days drops the fractional day, so 90 days and 23 hours counts as 90
                    // and clears the value, while 91 whole days keeps it. A date before birth
                    // gives a negative count and also clears it.
                    if ((this.MeasureDate - this.Child.BirthDate).Days < 91)
                    {
                        // The value is first stored and announced and then reset to null, so
                        // listeners see two changes.
                        SetPropertyValue("AC", ref _ac, null);
                    }
                }
            }
        }

        [Bindable(true)]
        public double? TSF
        {
            get { return _tsf; }
            set
            {
                SetPropertyValue("TSF", ref _tsf, value);
                if (this.IsEditing)
                {
                    // Applies the same under-91-days rule as AC.
                    if ((this.MeasureDate - this.Child.BirthDate).Days < 91)
                    {
                        SetPropertyValue("TSF", ref _tsf, null);
                    }
                }
            }
        }

        [Bindable(true)]
        public double? SSF
        {
            get { return _ssf; }
            set
            {
                SetPropertyValue("SSF", ref _ssf, value);
                if (this.IsEditing)
                {
                    // Applies the same under-91-days rule as AC.
                    if ((this.MeasureDate - this.Child.BirthDate).Days < 91)
                    {
                        SetPropertyValue("SSF", ref _ssf, null);
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets the is standing.
        /// 站立： 1 或卧位：2
        /// </summary>
        /// <value>The is standing.</value>
        [Bindable(true)]
        public byte IsStanding
        {
            get 
            { 
                // Any stored value other than 2, including the default 0, reads as 1. The setter
                // compares against the raw field, so setting 1 over a stored 0 still assigns and
                // notifies.
                if(_isStanding == 2)
                    return _isStanding;
                return 1; 
            }
            set { SetPropertyValue("IsStanding", ref _isStanding, value); }
        }

        /// <summary>
        /// Gets or sets the is oedema.
        /// 非浮肿：1 或 浮肿：2
        /// </summary>
        /// <value>The is oedema.</value>
        [Bindable(true)]
        public byte IsOedema
        {
            get 
            { 
                // Uses the same mapping as IsStanding: only a stored 2 reads back as 2.
                if(_isOedema == 2)
                    return _isOedema; 
                return 1;
            }
            set { SetPropertyValue("IsOedema", ref _isOedema, value); }
        }

        [Bindable(true)]
        public string Remark
        {
            get { return _remark; }
            set { SetPropertyValue("Remark", ref _remark, value); }
        }

        /// <summary>
        /// Has no [Bindable(true)], so Child is neither snapshotted by BeginEdit nor validated by
        /// ValidationAllProperty.
        /// </summary>
        public ChildModel Child
        {
            get { return _child; }
            set { SetPropertyValue("Child", ref _child, value); }
        }
        #endregion

        #region Validation
        protected override void ValidationProperty(string propertyName)
        {
            // The base call clears this property's earlier errors during an edit; the checks below
            // run whether or not editing is active.
            base.ValidationProperty(propertyName);

            ValidationErrArgs err;
            switch (propertyName)
            {
                case "MeasureDate":

                    const string measureDatePropName = "测量日期";
                    // DateTime.MinValue is also the field's default, so a visit whose date was
                    // never set fails here.
                    if (MeasureDate == DateTime.MinValue)
                    {
                        err = new ValidationErrArgs(propertyName, measureDatePropName, null, "日期格式不正确。参考格式：2008-10-10。");
                        AddValidationError(propertyName, err);
                    }
                    break;
                case "Weight":
                    const string weightPropName = "体重";
                    //1：≥0.9 且≤40
                    if (!DoubleValidationHelper.DoubleScopeRule(
                        propertyName, weightPropName, Weight, 0.9, 40, true, out err))
                        AddValidationError(propertyName, err);
                    break;
                case "Height":
                    const string heightPropName = "身长/身高";
                    //1：≥38 且≤139
                    if (!DoubleValidationHelper.DoubleScopeRule(
                        propertyName, heightPropName, Height, 38, 139, true, out err))
                        AddValidationError(propertyName, err);
                    break;
                case "HC":
                    const string hcPropName = "头围";
                    //1：≥26 且≤60
                    if (!DoubleValidationHelper.DoubleScopeRule(
                        propertyName, hcPropName, HC, 26, 60, true, out err))
                        AddValidationError(propertyName, err);
                    break;
                case "AC":
                    const string acPropName = "上臂围";
                    //1：≥7 且≤29
                    if (!DoubleValidationHelper.DoubleScopeRule(
                        propertyName, acPropName, AC, 7, 29, true, out err))
                        AddValidationError(propertyName, err);
                    break;
                case "TSF":
                    const string tsfPropName = "三头肌皮褶厚度";
                    //1：≥2 且≤32
                    if (!DoubleValidationHelper.DoubleScopeRule(
                        propertyName, tsfPropName, TSF, 2, 32, true, out err))
                        AddValidationError(propertyName, err);
                    break;
                case "SSF":
                    const string ssfPropName = "肩胛下皮褶厚度";
                    //1：≥2 且≤34
                    if (!DoubleValidationHelper.DoubleScopeRule(
                        propertyName, ssfPropName, SSF, 2, 34, true, out err))
                        AddValidationError(propertyName, err);
                    break;
                case "Remark":
                    const string remarkPropName = "附注";
                    // The limits passed are a length from 1 to 255, with the same final flag that
                    // the numeric rules use.
                    if (!StringValidationHelper.StringLengthRule(
                        propertyName, remarkPropName, Remark, 1, 255, true, out err))
                        AddValidationError(propertyName, err);
                    break;
                default:
                    // Names without a rule, such as ID, ChildID, IsStanding and IsOedema, get only
                    // the base handling.
                    return;
            }
        }
        #endregion
    }
}
