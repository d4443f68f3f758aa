/*
 * Holds one diet-arrangement record, keyed by ChildID: population group, age, input date, height,
 * weight, PAL, number of days, remark and a list of foods. Each setter passes its property's name
 * to the base class's SetPropertyValue. BeginEdit copies the current food list into a snapshot,
 * and CancelEdit puts the snapshot's items back. Until the next BeginEdit, GetDeletedFoodIds and
 * GetNewFoodIds compare the live list with the snapshot by item ID to report what was removed or
 * added. ValidationProperty runs the base checks and then adds range and selection rules for each
 * property.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cyriza.WinApp.GrowthCurve
{
	/// <summary>
	/// 建档Model类
	/// </summary>
	public class FoodArrangementModel : CompareDataModel
	{
		/// <summary>
		/// Snapshot taken by BeginEdit. It stays null until then, and also when the food list did
		/// not exist at that moment. GetDeletedFoodIds returns null while it is null.
		/// </summary>
		private FoodListModel _originalFoodList;

		private Guid _childId;
		/// <summary>
		/// -1 means "not chosen". ValidationProperty rejects any negative value, so a new model
		/// fails validation until this is set.
		/// </summary>
		private int _populationId = -1;
		private string _populationName;
		/// <summary>
		/// Same -1 convention as _populationId; validation rejects any negative age.
		/// </summary>
		private int _age = -1;
		private DateTime _inputDate;
		private double? _height;
		private double? _weight;
		/// <summary>
		/// Null until chosen. Validation accepts only 1, 2 or 3.
		/// </summary>
		private byte? _pal;
		/// <summary>
		/// Defaults to 0, which validation rejects.
		/// </summary>
		private byte _days;
		private string _remark;

		/// <summary>
		/// Created lazily by the FoodList getter. The methods below read the field directly and
		/// treat null as "no list".
		/// </summary>
		private FoodListModel _foodList;

		/// <summary>
		/// 构造函数
		/// </summary>
		public FoodArrangementModel()
		{
		}
		/// <summary>
		/// 唯一ID
		/// </summary>
		public Guid ChildID
		{
			get { return _childId; }
			set { SetPropertyValue<Guid>("ChildID", ref _childId, value); }
		}
		/// <summary>
		/// 人群ID
		/// </summary>
		[System.ComponentModel.Bindable(true)]
		public int PopulationID
		{
			get { return _populationId; }
			set { SetPropertyValue<int>("PopulationID", ref _populationId, value); }
		}
		/// <summary>
		/// 人群Name
		/// </summary>
		public string PopulationName
		{
			get { return _populationName; }
			set { SetPropertyValue("PopulationName", ref _populationName, value); }
		}
		/// <summary>
		/// 建档日年龄
		/// </summary>
		[System.ComponentModel.Bindable(true)]
		public int Age
		{
			get { return _age; }
			set { SetPropertyValue<int>("Age", ref _age, value); }
		}
		/// <summary>
		/// 录入日期
		/// </summary>
		[System.ComponentModel.Bindable(true)]
		public DateTime InputDate
		{
			get { return _inputDate; }
			set { SetPropertyValue<DateTime>("InputDate", ref _inputDate, value); }
		}
		/// <summary>
		/// 当前身高
		/// </summary>
		[System.ComponentModel.Bindable(true)]
		public double? Height
		{
			get { return _height; }
			set { SetPropertyValue<double?>("Height", ref _height, value); }
		}
		/// <summary>
		/// 当前体重
		/// </summary>
		[System.ComponentModel.Bindable(true)]
		public double? Weight
		{
			get { return _weight; }
			set { SetPropertyValue<double?>("Weight", ref _weight, value); }
		}
		/// <summary>
		/// PAL
		/// </summary>
		[System.ComponentModel.Bindable(true)]
		public byte? PAL
		{
			get { return _pal; }
			set { SetPropertyValue<byte?>("PAL", ref _pal, value); }
		}
		/// <summary>
		/// 安排指导的天数
		/// </summary>
		[System.ComponentModel.Bindable(true)]
		public byte Days
		{
			get { return _days; }
			set { SetPropertyValue<byte>("Days", ref _days, value); }
		}
		/// <summary>
		/// 附注
		/// </summary>
		[System.ComponentModel.Bindable(true)]
		public string Remark
		{
			get { return _remark; }
			set { SetPropertyValue("Remark", ref _remark, value); }
		}
		/// <summary>
		/// 热量营养素和微量营养素的List
		/// </summary>
		public FoodListModel FoodList
		{
			get
			{
				// Because of lazy creation, reading FoodList never returns null. It also sets the
				// field, so after any read BeginEdit will snapshot a list, even an empty one.
				if (_foodList == null) {
					_foodList = new FoodListModel();
				}
				return _foodList;
			}
		}
		/// <summary>
		/// 取得由于用户操作而被删除的食物的ID列表
		/// </summary>
		/// <returns></returns>
		public List<Guid> GetDeletedFoodIds()
		{
			// With no snapshot, null is returned rather than an empty list, so callers must tell
			// "no edit baseline" apart from "nothing deleted".
			if (_originalFoodList == null)
			{
				return null;
			}
			List<Guid> deletedIds = new List<Guid>();
			bool exist = false;
			Guid id = Guid.Empty;
			// Pairwise scan of snapshot against live list. Example: snapshot IDs {A, B, C} and
			// live {A, C, D} return {B}. Items whose ID is Guid.Empty are never reported.
			foreach (FoodListItemModel item in _originalFoodList)
			{
				id = item.ID;
				exist = false;
				if (id != Guid.Empty)
				{
					if (_foodList != null)
					{
						foreach (FoodListItemModel subItem in _foodList)
						{
							if (subItem.ID == id)
							{
								exist = true;
								break;
							}
						}
					}
					if (!exist)
					{
						deletedIds.Add(id);
					}
				}
			}
			return deletedIds;
		}
		/// <summary>
		/// 取得由于用户操作而新增加的食物的ID列表
		/// </summary>
		/// <returns></returns>
		public List<Guid> GetNewFoodIds()
		{
			// Mirror of GetDeletedFoodIds. Returns null only when the food list was never created.
			if (_foodList == null)
			{
				return null;
			}
			List<Guid> addedIds = new List<Guid>();
			bool exist = false;
			Guid id = Guid.Empty;
			// Example: snapshot {A, B, C} and live {A, C, D} return {D}. With no snapshot, every
			// live item with a non-empty ID counts as new.
			foreach (FoodListItemModel item in _foodList)
			{
				id = item.ID;
				exist = false;
				if (id != Guid.Empty)
				{
					if (_originalFoodList != null)
					{
						foreach (FoodListItemModel subItem in _originalFoodList)
						{
							if (subItem.ID == id)
							{
								exist = true;
								break;
							}
						}
					}
					if (!exist)
					{
						addedIds.Add(id);
					}
				}
			}
			return addedIds;
		}

		public override void BeginEdit()
		{
			// Cleared first so that a snapshot from an earlier edit never survives when the list
			// is absent now.
			_originalFoodList = null;
			if (_foodList != null)
			{
				_originalFoodList = new FoodListModel();
				foreach (FoodListItemModel item in _foodList)
				{
					// The snapshot stores each item's Clone() result, not the live item reference.
					_originalFoodList.Add(item.Clone());
				}
			}
			base.BeginEdit();
		}

		public override void CancelEdit()
		{
			// Restores only when a snapshot exists. The list's contents are replaced in place, so
			// anything holding the FoodList instance sees the restored items. The snapshot's own
			// items are added, not re-cloned, and the snapshot field is not cleared.
			if (_originalFoodList != null)
			{
				_foodList.Clear();
				foreach (FoodListItemModel item in _originalFoodList)
				{
					_foodList.Add(item);
				}
			}
			base.CancelEdit();
		}

		/// <summary>
		/// 属性校验
		/// </summary>
		/// <param name="propertyName">属性名</param>
		protected override void ValidationProperty(string propertyName)
		{
			// Base checks run first. The switch then adds this model's own errors through
			// AddValidationError, keyed by the property name.
			base.ValidationProperty(propertyName);
			double minValue = 0.0, maxValue = 0.0;
			ValidationErrArgs validationErr = null;
			string caption = null;
			switch (propertyName)
			{
				case "InputDate":
					caption = "录入日期";
					// DateTime.MinValue is the default for an unset DateTime, so this catches a
					// date left at its default.
					if (this.InputDate == DateTime.MinValue)
					{
						validationErr = new ValidationErrArgs(propertyName, caption, null, "日期格式不正确。参考格式：2008-10-10。");
						this.AddValidationError(propertyName, validationErr);
					}
					break;
				case "PopulationID":
					caption = "所属人群分组";
					if (this.PopulationID < 0)
					{
						validationErr = new ValidationErrArgs(propertyName, caption, null, "请选择所属人群分组。");
						this.AddValidationError(propertyName, validationErr);
					}
					break;
				case "Age":
					caption = "年(月)龄";
					if (this.Age < 0)
					{
						validationErr = new ValidationErrArgs(propertyName, caption, null, "请选择年(月)龄。");
						this.AddValidationError(propertyName, validationErr);
					}
					break;
				case "Height":
					caption = "身长/身高";
					// Height must fall in 38.0 to 320.0; weight below uses 0.9 to 320.0. The check
					// itself, including the null value and the true flag, is done by
					// DoubleScopeRule.
					minValue = 38.0;
					maxValue = 320.0;
					if (!DoubleValidationHelper.DoubleScopeRule(
						propertyName, caption, this.Height, minValue, maxValue, true, out validationErr))
					{
						this.AddValidationError(propertyName, validationErr);
					}
					break;
				case "Weight":
					caption = "体重";
					minValue = 0.9;
					maxValue = 320.0;
					if (!DoubleValidationHelper.DoubleScopeRule(
						propertyName, caption, this.Weight, minValue, maxValue, true, out validationErr))
					{
						this.AddValidationError(propertyName, validationErr);
					}
					break;
				case "PAL":
					caption = "劳动强度";
					// Null or any value other than 1, 2 or 3 (for example 0 or 4) is reported as
					// "not selected".
					if (this.PAL == null || (this.PAL != 1) && (this.PAL != 2) && (this.PAL != 3))
					{
						validationErr = new ValidationErrArgs(propertyName, caption, null, "请选择劳动强度。");
						this.AddValidationError(propertyName, validationErr);
					}
					break;
				case "Days":
					caption = "安排天数";
					// Days is a byte, so this test only matches 0.
					if (this.Days <= 0)
					{
						validationErr = new ValidationErrArgs(propertyName, caption, null, "请选择安排天数。");
						this.AddValidationError(propertyName, validationErr);
					}
					break;
				case "Remark":
					caption = "附注";
					// Remark length is bounded to 1 to 255 by StringLengthRule, which also decides
					// how the true flag and a null remark are treated.
					if (!StringValidationHelper.StringLengthRule(
						propertyName, caption, this.Remark, 1, 255, true, out validationErr))
					{
						this.AddValidationError(propertyName, validationErr);
					}
					break;
			}
		}
	}
}
