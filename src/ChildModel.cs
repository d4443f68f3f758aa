/*
 * Holds one child's profile as bindable properties whose setters all go through the base class's
 * SetPropertyValue, and checks each field when the base calls ValidationProperty with its name.
 * Setting FirstName or LastName also rebuilds FullName, so FullName follows the latest pair in
 * whatever order the parts are set. Sex is stored as given but read back as 2 only when 2 was
 * stored, and as 1 in every other case. The internal constructor fills four core fields through
 * their setters and then marks the model Valid.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.ComponentModel;

namespace Cyriza.WinApp.GrowthCurve
{
    public class ChildModel : CompareDataModel
    {
        #region 属性

        /// <summary>
        /// Number is free text; its rule in ValidationProperty passes the bounds 1 and 20 with the
        /// flag set to true, the same as FirstName, Father and Mother.
        /// </summary>
        private string _number;
        [Bindable(true)]
        public string Number
        {
            get
            {
                return _number;
            }
            set
            {
                SetPropertyValue("Number", ref _number, value);
            }
        }

        private string _firstName;
        [Bindable(true)]
        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                SetPropertyValue("FirstName", ref _firstName, value);
                // FullName is rebuilt after the new first name is stored, so it reflects the
                // current pair: LastName "Li" followed by FirstName "Ming" gives FullName
                // "LiMing".
                SetFullName();
            }
        }

        private string _lastName;
        [Bindable(true)]
        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                SetPropertyValue("LastName", ref _lastName, value);
                // Same rebuild as in FirstName; setting only one part still works because string
                // concatenation treats a null part as empty, so LastName "Li" alone gives FullName
                // "Li".
                SetFullName();
            }
        }

        /// <summary>
        /// FullName has a public setter and can be assigned directly, but the next change to
        /// FirstName or LastName overwrites whatever was assigned.
        /// </summary>
        private string _fullName;
        [Bindable(true)]
        public string FullName
        {
            get
            {
                return _fullName;
            }
            set
            {
                SetPropertyValue("FullName", ref _fullName, value);
            }
        }

        private string _nickName;
        [Bindable(true)]
        public string NickName
        {
            get
            {
                return _nickName;
            }
            set
            {
                SetPropertyValue("NickName", ref _nickName, value);
            }
        }

        /// <summary>
        /// An unset DateTime defaults to DateTime.MinValue, and that value is what
        /// ValidationProperty reports as an invalid date.
        /// </summary>
        private DateTime _birthDate;
        [Bindable(true)]
        public DateTime BirthDate
        {
            get
            {
                return _birthDate;
            }
            set
            {
                SetPropertyValue("BirthDate", ref _birthDate, value);
            }
        }

        private Byte _sex;
        [Bindable(true)]
        public Byte Sex
        {
            get
            {
                // Only a stored 2 reads as 2; 0, 1 or any other byte reads as 1, so a new model
                // with the default 0 reports 1. SexToImageConverter splits the values the same
                // way, 2 versus everything else.
                if (_sex == 2)
                {
                    return _sex;
                }
                return 1;
            }
            set
            {
                // The raw byte is stored unchanged, so the field can hold a value that the getter
                // reports differently, such as 0 being read back as 1.
                SetPropertyValue("Sex", ref _sex, value);
            }
        }

        private string _imageName;
        [Bindable(true)]
        public string ImageName
        {
            get
            {
                return _imageName;
            }
            set
            {
                SetPropertyValue("ImageName", ref _imageName, value);
            }
        }

        /// <summary>
        /// Nullable so an unknown birth rank stays null instead of becoming 0; ValidationProperty
        /// applies no rule to it.
        /// </summary>
        private byte? _birthRank = null;
        [Bindable(true)]
        public byte? BirthRank
        {
            get
            {
                return _birthRank;
            }
            set
            {
                SetPropertyValue("BirthRank", ref _birthRank, value);
            }
        }

        private string _father;
        [Bindable(true)]
        public string Father
        {
            get
            {
                return _father;
            }
            set
            {
                SetPropertyValue("Father", ref _father, value);
            }
        }

        private string _mother;
        [Bindable(true)]
        public string Mother
        {
            get
            {
                return _mother;
            }
            set
            {
                SetPropertyValue("Mother", ref _mother, value);
            }
        }

        /// <summary>
        /// Address and Remark use the upper bound 255, and FirstFoods and EndBreastfeeding use 100;
        /// the other string fields use 20.
        /// </summary>
        private string _address;
        [Bindable(true)]
        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                SetPropertyValue("Address", ref _address, value);
            }
        }

        private string _firstFoods;
        [Bindable(true)]
        public string FirstFoods
        {
            get
            {
                return _firstFoods;
            }
            set
            {
                SetPropertyValue("FirstFoods", ref _firstFoods, value);
            }
        }

        private string _endBreastfeeding;
        [Bindable(true)]
        public string EndBreastfeeding
        {
            get
            {
                return _endBreastfeeding;
            }
            set
            {
                SetPropertyValue("EndBreastfeeding", ref _endBreastfeeding, value);
            }
        }

        private string _remark;
        [Bindable(true)]
        public string Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                SetPropertyValue("Remark", ref _remark, value);
            }
        }
        #endregion

        #region 构造方法
        public ChildModel()
            : base()
        {
        }

        /// <summary>
        /// Chaining to this() runs the public constructor and base() first. Every property not
        /// assigned here keeps its default, which is null for the strings and for BirthRank.
        /// </summary>
        internal ChildModel(Guid id, string nickName, DateTime birthDate, Byte sex) : this()
        {
            ID = id;
            NickName = nickName;
            BirthDate = birthDate;
            Sex = sex;
            // Assigned after the four setters, so the model ends as Valid whatever those setters
            // did to State.
            State = ModelState.Valid;
        }

        #endregion

        #region 非public

        /// <summary>
        /// The two parts are joined with no separator, family name first.
        /// </summary>
        private void SetFullName()
        {
            FullName = LastName + FirstName;
        }

        protected override void ValidationProperty(string propertyName)
        {
            // The base check runs first for every property name, then the field-specific rule
            // below; a name with no case here gets only the base check.
            base.ValidationProperty(propertyName); 
            ValidationErrArgs error; 
            string label; 
            // label is the display name passed into the error arguments for the message.
            switch (propertyName)
            {
                case "Number":
                    label = "编号";
                    if (!StringValidationHelper.StringLengthRule(propertyName, label, Number, 1, 20, true, out error))
                    {
                        AddValidationError(propertyName, error);
                    }
                    break;
                case "LastName":
                    label = "姓";
                    // LastName and NickName are the only string fields checked with the flag
                    // false; every other string rule passes true.
                    if (!StringValidationHelper.StringLengthRule(propertyName, label, LastName, 1, 20, false, out error))
                    {
                        AddValidationError(propertyName, error);
                    }
                    break;
                case "FirstName":
                    label = "名";
                    if (!StringValidationHelper.StringLengthRule(propertyName, label, FirstName, 1, 20, true, out error))
                    {
                        AddValidationError(propertyName, error);
                    }
                    break;
                case "NickName":
                    label = "昵称";
                    if (!StringValidationHelper.StringLengthRule(propertyName, label, NickName, 1, 20, false, out error))
                    {
                        AddValidationError(propertyName, error);
                    }
                    break;
                case "BirthDate":
                    label = "生日";
                    // MinValue is the default of an unset DateTime, so only that value is
                    // rejected; any other date passes, including one in the future.
                    if (BirthDate == DateTime.MinValue)
                    {
                        error = new ValidationErrArgs(propertyName, label, null, "日期格式不正确。参考格式：2008-10-10。");
                        AddValidationError(propertyName, error);
                    }
                    break;
                // Sex and BirthRank get a label but no rule, so the base check is all that applies
                // to them.
                case "Sex":
                    label = "性别";
                    break;
                case "BirthRank":
                    label = "出生排行";
                    break;
                case "Father":
                    label = "父亲";
                    if (!StringValidationHelper.StringLengthRule(propertyName, label, Father, 1, 20, true, out error))
                    {
                        AddValidationError(propertyName, error);
                    }
                    break;
                case "Mother":
                    label = "母亲";
                    if (!StringValidationHelper.StringLengthRule(propertyName, label, Mother, 1, 20, true, out error))
                    {
                        AddValidationError(propertyName, error);
                    }
                    break;
                case "Address":
                    label = "地址";
                    if (!StringValidationHelper.StringLengthRule(propertyName, label, Address, 1, 255, true, out error))
                    {
                        AddValidationError(propertyName, error);
                    }
                    break;
                case "FirstFoods":
                    label = "第一次食用的食品";
                    if (!StringValidationHelper.StringLengthRule(propertyName, label, FirstFoods, 1, 100, true, out error))
                    {
                        AddValidationError(propertyName, error);
                    }
                    break;
                case "EndBreastfeeding":
                    label = "终止母乳喂养的时间";
                    if (!StringValidationHelper.StringLengthRule(propertyName, label, EndBreastfeeding, 1, 100, true, out error))
                    {
                        AddValidationError(propertyName, error);
                    }
                    break;
                case "Remark":
                    label = "附注";
                    if (!StringValidationHelper.StringLengthRule(propertyName, label, Remark, 1, 255, true, out error))
                    {
                        AddValidationError(propertyName, error);
                    }
                    break;
            }
        }
        #endregion
    }
}
