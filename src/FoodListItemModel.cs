/*
 * Holds one food entry with its category, position, name, edible-part percentage, gram amount and
 * remark. Every setter goes through SetPropertyValue, the validation override adds range errors
 * for the two numeric amounts, and Clone copies all values, including the inherited ID, into a new
 * instance.
 */
using System;
using System.ComponentModel;

namespace Cyriza.WinApp.GrowthCurve
{
    public class FoodListItemModel : CompareDataModel
    {
        #region Fields

        private Guid _foodID;
        private int _categoryId;
        private string _categoryPath;
        private int _foodIndex;
        private string _foodName;
        /// <summary>
        /// Nullable so that an empty input can be held; ValidationProperty reports null as an error
        /// instead of the setter refusing it.
        /// </summary>
        private double? _foodPart;
        private double? _foodGram;
        private string _remark;

        #endregion Fields

        #region Constructor

        public FoodListItemModel() { }

        #endregion Constructor

        #region Properties

        public Guid FoodID
        {
            get { return _foodID; }
            set { SetPropertyValue("FoodID", ref _foodID, value); }
        }

        public int CategoryID
        {
            get { return _categoryId; }
            set { SetPropertyValue("CategoryID", ref _categoryId, value); }
        }

        public string CategoryPath
        {
            get { return _categoryPath; }
            set { SetPropertyValue("CategoryPath", ref _categoryPath, value); }
        }

        public int FoodIndex
        {
            get { return _foodIndex; }
            set { SetPropertyValue("FoodIndex", ref _foodIndex, value); }
        }

        public string FoodName
        {
            get { return _foodName; }
            set { SetPropertyValue("FoodName", ref _foodName, value); }
        }

        public double? FoodPart
        {
            get { return _foodPart; }
            set { SetPropertyValue("FoodPart", ref _foodPart, value); }
        }

        [Bindable(true)]
        public double? FoodGram
        {
            get { return _foodGram; }
            set { SetPropertyValue("FoodGram", ref _foodGram, value); }
        }

        public string Remark
        {
            get { return _remark; }
            set { SetPropertyValue("Remark", ref _remark, value); }
        }

        #endregion Properties

        #region Private Methods

        protected override void ValidationProperty(string propertyName)
        {
            // The base checks run first, and then errors for this class are added. Properties
            // without a case below get only the base checks.
            base.ValidationProperty(propertyName);

            ValidationErrArgs errorArgs;

            // The case labels are the same strings the setters pass to SetPropertyValue, so
            // renaming a property means changing both.
            switch (propertyName)
            {
                case "FoodPart":
                    string part = "可食部";
                    // Valid range is (0, 100]. For example, 100 passes, while 0 and 100.5 fail.
                    // Null also fails: HasValue is tested first, so .Value is never read on null.
                    if (!FoodPart.HasValue || FoodPart.Value <= 0 || FoodPart.Value > 100)
                    {
                        errorArgs = new ValidationErrArgs(propertyName, part, null, "输入数字错误，请输入大于 0 并且小于等于 100 的数字！");

                        AddValidationError(propertyName, errorArgs);
                    }
                    break;
                case "FoodGram":
                    string gram = "克数";
                    // Only a lower bound applies here. For example, 0.1 passes, while 0, negatives
                    // and null fail, and there is no upper limit.
                    if (!FoodGram.HasValue || FoodGram.Value <= 0)
                    {
                        errorArgs = new ValidationErrArgs(propertyName, gram, null, "输入数字错误，请输入大于 0 的数字！");

                        AddValidationError(propertyName, errorArgs);
                    }
                    break;
            }
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Each value is assigned through its setter on a fresh instance, so the copy can be edited
        /// without changing this one.
        /// </summary>
        public virtual FoodListItemModel Clone()
        {
            return new FoodListItemModel
            {
                ID = this.ID,
                FoodID = this.FoodID,
                CategoryID = this.CategoryID,
                CategoryPath = this.CategoryPath,
                FoodIndex = this.FoodIndex,
                FoodName = this.FoodName,
                FoodPart = this.FoodPart,
                FoodGram = this.FoodGram,
                Remark = this.Remark
            };
        }
        #endregion Public Methods
    }
}
