/*
 * Holds one food record for data binding: category ids and path, ordering index, system flag,
 * code, name, edible portion and remark, on top of the nutrient values it inherits from
 * FoodNutrientModel. Each setter passes its own property name to SetPropertyValue, and
 * ValidationProperty switches on that same name. A property's string name, its setter and its
 * validation case therefore have to stay spelled identically. Validation first lets the base class
 * check the name, then uses AddValidationError to add errors for the name, both category ids, the
 * edible portion, each inherited nutrient and the remark whenever a rule fails.
 */
using System;
using System.ComponentModel;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Derives from FoodNutrientModel, which supplies the nutrient properties checked below and the
    /// ValidationProperty method this class overrides.
    /// </summary>
    public class FoodModel : FoodNutrientModel
    {
        #region 构造
        /// <summary>
        /// The empty constructor leaves every id at 0, so both category checks report an error
        /// until a category is picked.
        /// </summary>
        public FoodModel()
        { }

        #endregion 构造

        #region 基本属性

        /// <summary>
        /// Sub-category id; 0 means none chosen and fails validation.
        /// </summary>
        private int _foodCategoryId;
        /// <summary>
        /// Gets or sets the FoodCategoryId
        /// </summary>
        [Bindable(true)]
        public int FoodCategoryId
        {
            get { return _foodCategoryId; }
            // The name passed here is the one the FoodCategoryId validation case matches on.
            set { SetPropertyValue("FoodCategoryId", ref _foodCategoryId, value); }
        }


        /// <summary>
        /// Top-level category id, checked separately from the sub-category so either can be
        /// reported as missing on its own.
        /// </summary>
        private int _foodMainCategoryId;
        /// <summary>
        /// Gets or sets the FoodMainCategoryId
        /// </summary>
        [Bindable(true)]
        public int FoodMainCategoryId
        {
            get { return _foodMainCategoryId; }
            set { SetPropertyValue("FoodMainCategoryId", ref _foodMainCategoryId, value); }
        }

        /// <summary>
        /// Category path text; it has no validation case, so any value, including null, adds no
        /// error here.
        /// </summary>
        private string _foodCategoryPath;
        /// <summary>
        /// Gets or sets the FoodCategoryPath
        /// </summary>
        public string FoodCategoryPath
        {
            get { return _foodCategoryPath; }
            set { SetPropertyValue("FoodCategoryPath", ref _foodCategoryPath, value); }
        }
 

        /// <summary>
        /// Ordering index with no validation case in this class.
        /// </summary>
        private int _foodIndex;
        /// <summary>
        /// Gets or sets the FoodIndex
        /// </summary>
        public int FoodIndex
        {
            get { return _foodIndex; }
            set { SetPropertyValue("FoodIndex", ref _foodIndex, value); }
        }


        private byte _foodIsSystem;
        /// <summary>
        /// 是否系统自带的，0:非系统自带，1:系统自带
        /// </summary>
        public byte FoodIsSystem
        {
            get { return _foodIsSystem; }
            set { SetPropertyValue("FoodIsSystem", ref _foodIsSystem, value); }
        }

        /// <summary>
        /// Food code; no rule in this class checks its length or content.
        /// </summary>
        private string _foodCode;
        /// <summary>
        /// Gets or sets the FoodCode
        /// </summary>
        public string FoodCode
        {
            get { return _foodCode; }
            set { SetPropertyValue("FoodCode", ref _foodCode, value); }
        }


        /// <summary>
        /// Display name, checked for length by its validation case.
        /// </summary>
        private string _foodName;
        /// <summary>
        /// Gets or sets the FoodName
        /// </summary>
        [Bindable(true)]
        public string FoodName
        {
            get { return _foodName; }
            set { SetPropertyValue("FoodName", ref _foodName, value); }
        }

        /// <summary>
        /// Nullable so an unknown edible portion can stay empty; a set value is checked against the
        /// bounds 0 and 100.
        /// </summary>
        private Nullable<double> _foodPart;
        /// <summary>
        /// 可食部（0-100）
        /// </summary>
        [Bindable(true)]
        public Nullable<double> FoodPart
        {
            get { return _foodPart; }
            set { SetPropertyValue("FoodPart", ref _foodPart, value); }
        }

        /// <summary>
        /// Free-text remark whose length is limited by its validation case.
        /// </summary>
        private string _remark;
        /// <summary>
        /// Gets or sets the Remark
        /// </summary>
        public string Remark
        {
            get { return _remark; }
            set { SetPropertyValue("Remark", ref _remark, value); }
        }

        #endregion 基本属性

        #region 公共方法

        #region IDataErrorInfo成员
        /// <summary>
        /// Runs for one property name at a time: the base check goes first, then the case for that
        /// name builds a ValidationErrArgs, through a helper or directly, and adds it. Names with
        /// no case, such as FoodCode or FoodIndex, get nothing more here.
        /// </summary>
        protected override void ValidationProperty(string propertyName)
        {
            // Calling the base first keeps whatever checks it runs for this name; dropping the
            // call would skip them.
            base.ValidationProperty(propertyName);
            // error is an out value filled by each helper; the two category cases build it
            // themselves instead.
            ValidationErrArgs error;
            // label carries the Chinese display name that goes into each error, so messages name
            // the field as the user sees it.
            var label = string.Empty;
            switch (propertyName)
            {
                #region 基本属性
                case "FoodName":
                    {
                        // Passing false here while Remark passes true is what separates the
                        // required name from the optional remark.
                        label = "食物名称";
                        //食物名称不能为空
                        //食物名称长度在1~50
                        if (!StringValidationHelper.StringLengthRule(
                            propertyName, label,
                            this.FoodName, 1, 50, false, out error))
                        {
                            // The error built by the helper is added only when the rule returns
                            // false, so a valid name leaves no entry for this property.
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                case "FoodMainCategoryId":
                    {
                        label = "分类";
                        // 0 is the default value of the int field, so a new food fails here until
                        // a main category is set; any nonzero id, even a negative one, passes.
                        if (this.FoodMainCategoryId == 0)
                        {
                            error = new ValidationErrArgs(
                            propertyName, label,
                            null, "请选择分类。");
                            this.AddValidationError(propertyName, error);
                        }
                       
                    }
                    break;

                case "FoodCategoryId":
                    {
                        // Same label and message as the main category check, so both errors read
                        // alike and are told apart only by property name.
                        label = "分类";
                        if (this.FoodCategoryId == 0)
                        {
                            error = new ValidationErrArgs(
                            propertyName, label,
                            null, "请选择分类。");
                            this.AddValidationError(propertyName, error);
                        }

                    }
                    break;

                case "FoodPart":
                    {
                        // The edible portion goes to the helper as a nullable double together with
                        // the bounds 0 and 100.
                        label = "可食部";
                        //可食部是一个可空double
                        double valueMin = 0;
                        double valueMax = 100;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.FoodPart,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //水份
                case "Water":
                    {
                        // From here on each case checks one nutrient property inherited from the
                        // base class, passing its value, its label with unit, and a lower bound of
                        // 0.
                        label = "水分(g)";

                        double valueMin = 0;
                        // The gram fields (water, protein, fat, carbohydrate, fiber and ash) share
                        // an upper bound of 100, so 120 g of water lies outside the range handed
                        // to the rule.
                        double valueMax = 100;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Water,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Energy
                case "Energy":
                    {
                        label = "能量(kcal)";

                        double valueMin = 0;
                        // Energy, and the fields whose labels use mg or ug, take 100000 as the
                        // upper bound instead of 100.
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Energy,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Energy_KJ
                case "Energy_KJ":
                    {
                        // Energy in kJ is checked only against its own 0 to 100000 range; nothing
                        // here compares it with the kcal value, so the two can disagree without an
                        // error.
                        label = "能量(kJ)";

                        double valueMin = 0;
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Energy_KJ,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //蛋白质
                case "Protein":
                    {
                        label = "蛋白质(g)";

                        // Protein uses the same 0 to 100 bounds as water, so a value of 150 lies
                        // outside them.
                        double valueMin = 0;
                        double valueMax = 100;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Protein,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Fat
                case "Fat":
                    {
                        label = "脂肪(g)";

                        // The unit in the label is only text for the message; it does not scale
                        // the bound.
                        double valueMin = 0;
                        double valueMax = 100;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Fat,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Carbohydra
                case "Carbohydra":
                    {
                        label = "碳水化合物(g)";

                        // The case name Carbohydra must match the inherited property's name
                        // exactly for this rule to run.
                        double valueMin = 0;
                        double valueMax = 100;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Carbohydra,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Fiber
                case "Fiber":
                    {
                        label = "膳食纤维(g)";

                        // Dietary fiber uses the gram bounds 0 and 100.
                        double valueMin = 0;
                        double valueMax = 100;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Fiber,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Cholesterol
                case "Cholesterol":
                    {
                        label = "胆固醇(mg)";

                        // Cholesterol is labelled in mg, so it takes the wide 100000 bound rather
                        // than the gram bound.
                        double valueMin = 0;
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Cholesterol,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Ash
                case "Ash":
                    {
                        label = "灰分(g)";

                        // Ash is the last field with the 0 to 100 range.
                        double valueMin = 0;
                        double valueMax = 100;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Ash,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Vita
                case "Vita":
                    {
                        label = "维生素A(ug)";

                        // The vitamin cases use mg or ug units according to their labels, and all
                        // of them share the 0 to 100000 range.
                        double valueMin = 0;
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Vita,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Carotene
                case "Carotene":
                    {
                        label = "胡萝卜素(ug)";

                        // Carotene is labelled in ug like vitamin A; its bound is the same number
                        // despite the different unit.
                        double valueMin = 0;
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Carotene,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Thiamin
                case "Thiamin":
                    {
                        label = "维生素B1(mg)";

                        // Thiamin is labelled as vitamin B1, so errors show that name rather than
                        // the property name.
                        double valueMin = 0;
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Thiamin,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Riboflavin
                case "Riboflavin":
                    {
                        label = "维生素B2(mg)";

                        // Riboflavin is shown to users as vitamin B2 with an mg unit.
                        double valueMin = 0;
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Riboflavin,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Niacin
                case "Niacin":
                    {
                        label = "烟酸(mg)";

                        // Niacin keeps the same mg range; only the label differs from the
                        // neighbouring cases.
                        double valueMin = 0;
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Niacin,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Vitc
                case "Vitc":
                    {
                        label = "维生素C(mg)";

                        // Vitc maps to the vitamin C label; a negative value lies below the lower
                        // bound of 0.
                        double valueMin = 0;
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Vitc,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Vite
                case "Vite":
                    {
                        label = "维生素E(mg)";

                        // Vite maps to the vitamin E label with the same range.
                        double valueMin = 0;
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Vite,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Ca
                case "Ca":
                    {
                        label = "钙(mg)";

                        // The short-named cases from Ca to Mn each pass 0 and 100000 together with
                        // the label text shown beside them.
                        double valueMin = 0;
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Ca,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //P
                case "P":
                    {
                        label = "磷(mg)";

                        double valueMin = 0;
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.P,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //K
                case "K":
                    {
                        label = "钾(mg)";

                        double valueMin = 0;
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.K,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Na
                case "Na":
                    {
                        label = "钠(mg)";

                        double valueMin = 0;
                        double valueMax = 100000;
                        // Like the other wide-range cases, a value such as 250000 lies above the
                        // 100000 upper bound passed in.
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Na,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Mg
                case "Mg":
                    {
                        label = "镁(mg)";

                        double valueMin = 0;
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Mg,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Fe
                case "Fe":
                    {
                        label = "铁(mg)";

                        double valueMin = 0;
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Fe,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Zn
                case "Zn":
                    {
                        label = "锌(mg)";

                        double valueMin = 0;
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Zn,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Se
                case "Se":
                    {
                        label = "硒(ug)";

                        double valueMin = 0;
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Se,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Cu
                case "Cu":
                    {
                        label = "铜(mg)";

                        double valueMin = 0;
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Cu,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                //Mn
                case "Mn":
                    {
                        label = "锰(mg)";

                        double valueMin = 0;
                        double valueMax = 100000;
                        if (!DoubleValidationHelper.DoubleScopeRule(
                            propertyName, label,
                            this.Mn,
                            valueMin, valueMax, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;


                //附注
                case "Remark":
                    {
                        // Remark is the last case; any property name that no case matches adds no
                        // error in this method.
                        label = "附注";
                        //附注长度在1~255，可为空
                        if (!StringValidationHelper.StringLengthRule(
                            propertyName, label,
                            this.Remark, 1, 255, true, out error))
                        {
                            this.AddValidationError(propertyName, error);
                        }
                    }
                    break;

                #endregion 基本属性
            }
        }
        #endregion
        #endregion
    }
}
