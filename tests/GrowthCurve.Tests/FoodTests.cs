/*
 * Builds plans and foods in the shared local data file and reads them back through the collection
 * models. Children are saved through ChildrenModel and deleted in finally, and each asynchronous
 * load or search is followed by a Pump wait. Plan gives each named food 100 g at full edible
 * share, so its nutrient sums equal the per-100 g values. Search runs one query, waits for it and
 * returns the same collection, whose contents each query replaces.
 */
using System;
using System.Data;
using System.Linq;
using Cyriza.WinApp.GrowthCurve;
using Xunit;

namespace GrowthCurve.Tests
{
    /// <summary>
    /// Meal plans, the nutrient reference intakes they are set against, and the food editor's
    /// searches, through the models the food tab and the food search window use.
    /// </summary>
    public class FoodTests
    {
        private readonly ConfigModel _config = Fixtures.LocalConfig();

        [Fact]
        public void PlanFoodsAreChangedAndRemovedForThatChildOnly()
        {
            ChildrenModel children = new ChildrenModel(DALHelper.GetChildrenDAL(_config));
            ChildModel child = Fixtures.SavedChild(children);
            ChildModel other = Fixtures.SavedChild(children);
            try
            {
                IFoodDAL dal = DALHelper.GetFoodDAL(_config);
                FoodArrangementCollectionModel plans = new FoodArrangementCollectionModel(dal);
                FoodArrangementModel plan = Plan(child, "牛乳", "鸡");
                Assert.Equal(1, plans.AddFoodArrangement(plan));
                Assert.Equal(1, plans.AddFoodArrangement(Plan(other, "粳米(标一)")));

                // The other child's load, replaced before it posts its plans, adds none.
                plans.LoadFoodArrangements(other.ID);
                // After this load finishes, Pump.For gives a stray posting from the replaced load
                // time to add the other child's plan, which Single would then reject.
                plans.LoadFoodArrangements(child.ID);
                Pump.UntilLoaded(() => plans.State);
                Pump.For(500);
                FoodArrangementModel loaded = plans.Single();
                // The changes are saved with UpdateFoodArrangement while the edit is still open,
                // and only then closed with EndEdit; the reload shows both the new grams and the
                // removed item written.
                loaded.BeginEdit();
                loaded.FoodList.Single(f => f.FoodName == "牛乳").FoodGram = 300;
                loaded.FoodList.Remove(loaded.FoodList.Single(f => f.FoodName == "鸡"));
                Assert.Equal(1, plans.UpdateFoodArrangement(loaded));
                loaded.EndEdit();

                plans.LoadFoodArrangements(child.ID);
                Pump.UntilLoaded(() => plans.State);
                FoodListItemModel milk = plans.Single().FoodList.Single();
                Assert.Equal("牛乳", milk.FoodName);
                Assert.Equal(300, milk.FoodGram);
            }
            finally
            {
                children.DeleteChild(child);
                children.DeleteChild(other);
            }
        }

        /// <summary>
        /// Each row gives group, age, PAL (null where none is set), then the expected energy,
        /// protein and recommended fat share; for the infant row, 95 × 8.6 = 817 kcal and 1.5 × 8.6
        /// = 12.9 g.
        /// </summary>
        [Theory]
        // An infant's intake is per kilogram, here of the WHO median weight of an 8-month boy (8.6 kg).
        [InlineData((int)ChildPopulationGroup.腹内12月, 8, null, 95 * 8.6, 1.5 * 8.6, "35%~40%")]
        // From 12 months the reference rows are daily totals.
        [InlineData((int)ChildPopulationGroup.腹外1_6岁, 12, null, 1100.0, 35.0, "35%~40%")]
        [InlineData((int)MotherPopulationGroup.孕中期19_49岁, 28, (byte)2, 2500.0, 85.0, "20%~30%")]
        [InlineData((int)MotherPopulationGroup.哺乳期19_49岁, 28, (byte)1, 2600.0, 85.0, "20%~30%")]
        public void ReferenceIntakeFollowsThePlansGroup(int group, int age, byte? pal, double energy, double protein, string fat)
        {
            ChildrenModel children = new ChildrenModel(DALHelper.GetChildrenDAL(_config));
            ChildModel child = Fixtures.SavedChild(children);
            try
            {
                FoodArrangementModel plan = Plan(child, "牛乳");
                // These replace the group and age Plan set, and the reference intake must follow
                // them.
                plan.PopulationID = group;
                plan.Age = age;
                plan.PAL = pal;
                FoodNutritionModel nutrition = new FoodNutritionModel(DALHelper.GetFoodDAL(_config));
                nutrition.LoadData(child, plan);
                Pump.Until(() => nutrition.State == ModelState.Valid);

                // Six decimals absorb floating-point error from the per-kilogram products.
                Assert.Equal(energy, nutrition.NutrientRNI.Energy.Value, 6);
                Assert.Equal(protein, nutrition.NutrientRNI.Protein.Value, 6);
                Assert.Equal(fat, nutrition.FatESPRecommanded.Replace("建议: ", ""));
                Assert.NotNull(nutrition.NutrientRNI.Ca);
            }
            finally
            {
                children.DeleteChild(child);
            }
        }

        [Fact]
        public void FoodIsAddedFoundChangedAndDeletedEvenWhenAPlanHoldsIt()
        {
            IFoodDAL dal = DALHelper.GetFoodDAL(_config);
            FoodDictionaryModel dictionary = new FoodDictionaryModel(dal);
            dictionary.LoadData();
            Pump.UntilLoaded(() => dictionary.State);
            // The first row of the sub-category view supplies the category ID held in cereals,
            // used both for the new food and for the category search.
            int cereals = (int)dictionary.GetSubCategoryView((int)FoodCategory.谷类及制品)[0]["FoodCategory_iId"];

            FoodCollectionModel foods = new FoodCollectionModel(dal);
            FoodModel food = new FoodModel();
            food.FoodName = "测试米糕";
            food.FoodCategoryId = cereals;
            food.FoodPart = 100;
            // 950 must exceed every other food's energy per 100 g, since the nutrient search has
            // to put this food first when descending and last when ascending.
            food.Energy = 950;
            food.Protein = 7.5;
            Assert.Equal(1, foods.AddFood(food));

            ChildrenModel children = new ChildrenModel(DALHelper.GetChildrenDAL(_config));
            ChildModel child = Fixtures.SavedChild(children);
            try
            {
                // A search replaced before it posts its rows adds none.
                foods.LoadData(NutrientsSearchMode.FoodCategory, NutrientsSortName.Energy, NutrientsSortDirection.Ascending, cereals, "");
                // This name search replaces the category search started just above; Pump.For then
                // lets any late posting arrive, which would add other cereals and break Single.
                Search(foods, NutrientsSearchMode.FoodName, name: "米糕");
                Pump.For(500);
                Assert.Equal(food.ID, foods.Single().ID);
                Assert.Contains(food.ID, Search(foods, NutrientsSearchMode.FoodCategory, category: cereals).Select(f => f.ID));
                Assert.Equal(food.ID, Search(foods, NutrientsSearchMode.Nutrient, direction: NutrientsSortDirection.Descending).First().ID);
                Assert.Equal(food.ID, Search(foods, NutrientsSearchMode.Nutrient, direction: NutrientsSortDirection.Ascending).Last().ID);

                food.FoodName = "测试年糕";
                Assert.Equal(1, foods.UpdateFood(food));
                FoodModel found = Search(foods, NutrientsSearchMode.FoodName, name: "年糕").Single();
                // Renaming keeps the other values, so the protein set at creation comes back under
                // the new name.
                Assert.Equal(7.5, found.Protein);

                FoodArrangementCollectionModel plans = new FoodArrangementCollectionModel(dal);
                Assert.Equal(1, plans.AddFoodArrangement(Plan(child, "牛乳", "测试年糕")));
                // The delete must return 1 even though the plan just saved refers to the food.
                Assert.Equal(1, foods.DeleteFood(found));
                Assert.Empty(Search(foods, NutrientsSearchMode.FoodName, name: "年糕"));

                // The plan that held the deleted food still loads, without it.
                plans.LoadFoodArrangements(child.ID);
                Pump.UntilLoaded(() => plans.State);
                Assert.Equal("牛乳", plans.Single().FoodList.Single().FoodName);
            }
            finally
            {
                children.DeleteChild(child);
            }
        }

        [Fact]
        public void InfantReferenceIntakeIsFoundWhateverTheDecimalSeparator()
        {
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // German culture writes 8/12 as 0,6667, so the lookup has to find the row without
            // relying on the current decimal separator; the old culture is restored in finally.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // An 8-month infant falls in the 0.5-year rows.
                DataSet ds = new RNIDataDAL().GetFoodNutrientRNIAndUL(1, 8 / 12.0, 1, null, null);
                // 95 per kilogram is the figure the infant Theory row multiplies by 8.6.
                Assert.Equal(95.0, ds.Tables["EnergyRNI"].Rows.Cast<DataRow>().Single()["energy"]);
                Assert.Single(ds.Tables["ElementsRNI"].Rows.Cast<DataRow>());
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void FoodWithoutANameFailsValidation()
        {
            FoodModel food = new FoodModel();
            food.FoodCategoryId = 2010;
            food.FoodMainCategoryId = 20;
            food.FoodPart = 100;
            // FoodName is left unset, so the food is invalid and the indexer returns its error
            // text; setting a name alone makes it valid.
            food.BeginEdit();
            Assert.False(food.IsValid());
            Assert.NotEmpty(food["FoodName"]);
            food.FoodName = "小米";
            Assert.True(food.IsValid());
        }

        private FoodArrangementModel Plan(ChildModel child, params string[] foodNames)
        {
            IFoodDAL dal = DALHelper.GetFoodDAL(_config);
            FoodArrangementModel plan = new FoodArrangementModel();
            plan.ChildID = child.ID;
            plan.PopulationID = (int)ChildPopulationGroup.腹外1_6岁;
            plan.Age = 2;
            plan.Days = 1;
            plan.InputDate = DateTime.Today;
            foreach (string name in foodNames)
            {
                DataRow row = dal.GetFoodsByFoodName(name).Tables["FoodNutrition"].Rows.Cast<DataRow>()
                    .Single(r => (string)r["food_sName"] == name);
                FoodListItemModel item = new FoodListItemModel();
                item.ID = Guid.NewGuid();
                item.FoodID = (Guid)row["food_uId"];
                item.CategoryID = (int)row["FoodCategory_iId"];
                // Full edible share and 100 g for every item, unlike ChildRecordTests.Item, which
                // keeps the food's own share.
                item.FoodPart = 100;
                item.FoodGram = 100;
                plan.FoodList.Add(item);
            }
            return plan;
        }

        private static FoodCollectionModel Search(FoodCollectionModel foods, NutrientsSearchMode mode,
            NutrientsSortDirection direction = NutrientsSortDirection.Ascending, int category = 0, string name = "")
        {
            // Every search sorts by energy; only mode, direction, category and name vary between
            // calls.
            foods.LoadData(mode, NutrientsSortName.Energy, direction, category, name);
            Pump.UntilLoaded(() => foods.State);
            return foods;
        }
    }
}
