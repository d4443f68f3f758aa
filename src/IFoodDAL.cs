using System;
using System.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Data access for meal plans, foods and their dictionaries (SqlCeFoodDAL, SqlFoodDAL).
    /// OpenConnection and CloseConnection (AbstractBaseDAL) hold one connection over several writes.
    /// </summary>
    public interface IFoodDAL
    {
        void OpenConnection();
        void CloseConnection();

        DataSet GetPopulationGroupDictionary();
        DataSet GetPopulationGroupDictionary(DataSet ds);
        DataSet GetFoodCategoryDictionary();
        DataSet GetFoodCategoryDictionary(DataSet ds);
        DataSet GetFoodDictionary();
        DataSet GetFoodDictionary(DataSet ds);

        DataSet GetFoodArrangementByChildId(Guid childId);
        int AddFoodArrangement(DateTime inputDate, int populationId, int age, Guid childId, double? height, double? weight, byte? pal, byte days, string remark, out Guid id);
        int UpdateFoodArrangement(DateTime inputDate, int populationId, int age, Guid childId, double? height, double? weight, byte? pal, byte days, string remark, Guid id);
        int DeleteFoodArrangement(Guid id);
        int AddFoodListItem(Guid foodArrangementId, Guid foodId, Guid childId, double? foodPart, double? foodGram, out Guid id);
        int UpdateFoodListItem(Guid foodArrangementId, Guid foodId, Guid childId, double? foodPart, double? foodGram, Guid id);
        int DeleteFoodListItem(Guid id);

        DataSet GetFoodNutrientsByFoodArrangementId(Guid foodArrangementId);
        DataSet GetFoodConvertReferenceByFoodCode(string codeGroupString);
        DataSet GetFoodsByNutrient(string fieldName, string sortDirection, int count);
        DataSet GetFoodsByFoodCategoryId(int foodCategoryId);
        DataSet GetFoodsByFoodName(string foodName);

        int AddFood(string foodName, int foodCategoryId, byte foodIsSystem, double? foodPart, double? water, double? energy,
            double? energy_kj, double? protein, double? fat, double? carbohydra, double? fiber, double? cholesterol, double? ash,
            double? vita, double? carotene, double? thiamin, double? riboflavin, double? niacin, double? vitc, double? vite,
            double? ca, double? p, double? k, double? na, double? mg, double? fe, double? zn, double? se, double? cu, double? mn,
            string remark, out Guid id, out int index);
        int UpdateFood(string foodName, int foodCategoryId, byte foodIsSystem, double? foodPart, double? water, double? energy,
            double? energy_kj, double? protein, double? fat, double? carbohydra, double? fiber, double? cholesterol, double? ash,
            double? vita, double? carotene, double? thiamin, double? riboflavin, double? niacin, double? vitc, double? vite,
            double? ca, double? p, double? k, double? na, double? mg, double? fe, double? zn, double? se, double? cu, double? mn,
            string remark, Guid id, out int index);
        int DeleteFood(Guid id);
    }
}
