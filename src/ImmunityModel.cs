/*
 * Bindable model for one immunization entry of a child: the planned age, vaccine name, dose count,
 * preventable diseases, prompt, status bytes, child id, completion date and remark. Every setter
 * passes its own property name as a string to the base SetPropertyValue. ValidationProperty takes
 * a property name, runs the base checks, and then adds length errors for the text fields through
 * StringValidationHelper. The name strings in the switch must match the property names exactly, or
 * that field goes unchecked.
 */
using System;
using System.ComponentModel;


namespace Cyriza.WinApp.GrowthCurve
{
    public class ImmunityModel : CompareDataModel
    {
        private string _planAge;
        private int _index;
        private string _name;
        private string _times;
        private string _diseases;
        private string _prompt;
        /// <summary>
        /// Planned starts at 1, while Default and Done start at 2 until they are set.
        /// </summary>
        private byte _planned = 1;
        private byte _default = 2;
        private Guid _childId;
        private byte _done = 2;
        private Nullable<DateTime> _doneDate;
        private string _remark;

        public ImmunityModel()
        {
        }

        [Bindable(true)]
        public string PlanAge
        {
            get { return _planAge; }
            set
            {
                SetPropertyValue("PlanAge", ref _planAge, value);
            }
        }

        /// <summary>
        /// Index is the only property here without the Bindable attribute.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                SetPropertyValue<int>("Index", ref _index, value);
            }
        }

        [Bindable(true)]
        public string Name
        {
            get { return _name; }
            set
            {
                SetPropertyValue("Name", ref _name, value);
            }
        }

        [Bindable(true)]
        public string Times
        {
            get { return _times; }
            set
            {
                SetPropertyValue("Times", ref _times, value);
            }
        }

        [Bindable(true)]
        public string Diseases
        {
            get { return _diseases; }
            set
            {
                SetPropertyValue("Diseases", ref _diseases, value);
            }
        }

        [Bindable(true)]
        public string Prompt
        {
            get { return _prompt; }
            set
            {
                SetPropertyValue("Prompt", ref _prompt, value);
            }
        }

        [Bindable(true)]
        public byte Planned
        {
            get { return _planned; }
            set
            {
                SetPropertyValue<byte>("Planned", ref _planned, value);
            }
        }

        [Bindable(true)]
        public byte Default
        {
            get { return _default; }
            set
            {
                SetPropertyValue<byte>("Default", ref _default, value);
            }
        }

        [Bindable(true)]
        public Guid ChildID
        {
            get { return _childId; }
            set
            {
                SetPropertyValue<Guid>("ChildID", ref _childId, value);
            }
        }

        [Bindable(true)]
        public byte Done
        {
            get { return _done; }
            set
            {
                SetPropertyValue<byte>("Done", ref _done, value);
            }
        }
        
        [Bindable(true)]
        public Nullable<DateTime> DoneDate
        {
            get { return _doneDate; }
            set
            {
                SetPropertyValue<Nullable<DateTime>>("DoneDate", ref _doneDate, value);
            }
        }

        [Bindable(true)]
        public string Remark
        {
            get { return _remark; }
            set
            {
                SetPropertyValue("Remark", ref _remark, value);
            }
        }

        protected override void ValidationProperty(string propertyName)
        {
            // The base checks run first, so errors found here are added after any errors from the
            // base class.
            base.ValidationProperty(propertyName);

            ValidationErrArgs errArgs;
            string memberName;
            switch (propertyName)
            {
                // PlanAge allows 0 to 50 characters. The trailing flag is true on every field
                // whose minimum is 0 and false on every field whose minimum is 1.
                case "PlanAge":
                    memberName = "接种日期";
                    // When StringLengthRule returns false, the errArgs it fills are recorded under
                    // the property name.
                    if (!StringValidationHelper.StringLengthRule(propertyName, memberName,
                        _planAge, 0, 50, true, out errArgs))
                        AddValidationError(propertyName, errArgs);
                    break;
                // Name and Diseases are the only fields given a minimum length of 1. Name allows
                // up to 50 characters and Diseases up to 512.
                case "Name":
                    memberName = "接种疫苗";
                    if (!StringValidationHelper.StringLengthRule(propertyName, memberName,
                        _name, 1, 50, false, out errArgs))
                        AddValidationError(propertyName, errArgs);
                    break;
                // Times has the tightest limit, 20 characters. Prompt allows up to 512 and Remark
                // up to 255.
                case "Times":
                    memberName = "次数";
                    if (!StringValidationHelper.StringLengthRule(propertyName, memberName,
                        _times, 0, 20, true, out errArgs))
                        AddValidationError(propertyName, errArgs);
                    break;
                case "Diseases":
                    memberName = "可预防的传染病";
                    if (!StringValidationHelper.StringLengthRule(propertyName, memberName,
                        _diseases, 1, 512, false, out errArgs))
                        AddValidationError(propertyName, errArgs);
                    break;
                case "Prompt":
                    memberName = "接种提示";
                    if (!StringValidationHelper.StringLengthRule(propertyName, memberName,
                        _prompt, 0, 512, true, out errArgs))
                        AddValidationError(propertyName, errArgs);
                    break;
                // DoneDate has a label but no rule, so this override adds no error for any date or
                // null.
                case "DoneDate":
                    memberName = "已接种时间";
                    break;
                case "Remark":
                    memberName = "备注";
                    if (!StringValidationHelper.StringLengthRule(propertyName, memberName,
                        _remark, 0, 255, true, out errArgs))
                        AddValidationError(propertyName, errArgs);
                    break;
                // Planned, Default, ChildID, Done and Index get only the base checks.
                default:
                    break;
            }
        }
    }
}
