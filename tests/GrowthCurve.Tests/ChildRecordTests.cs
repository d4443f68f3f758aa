using System;
using System.Linq;
using Cyriza.WinApp.GrowthCurve;
using Xunit;

namespace GrowthCurve.Tests
{
    /// <summary>
    /// A child's visit cards, vaccinations and meal plans in the local data file, through the
    /// models the tabs of the main window use.
    /// </summary>
    public class ChildRecordTests
    {
        private readonly ConfigModel _config = Fixtures.LocalConfig();

        [Fact]
        public void VisitCardIsAddedLoadedChangedAndDeleted()
        {
            ChildrenModel children = new ChildrenModel(DALHelper.GetChildrenDAL(_config));
            ChildModel child = Fixtures.SavedChild(children);
            try
            {
                VisitCardCollectionModel cards = new VisitCardCollectionModel(DALHelper.GetVisitCardsDAL(_config));
                VisitCardModel card = new VisitCardModel();
                card.ChildID = child.ID;
                card.MeasureDate = DateTime.Today;
                card.Weight = 12.2;
                card.Height = 86.5;
                card.IsStanding = 1;
                card.IsOedema = 2;
                Assert.Equal(1, cards.AddVisitCard(card));

                card.Weight = 12.4;
                Assert.Equal(1, cards.UpdateVisitCard(card));
                cards.LoadVisitCards(child.ID, child);
                Pump.UntilLoaded(() => cards.State);
                VisitCardModel loaded = cards.Single();
                Assert.Equal(12.4, loaded.Weight);
                Assert.Null(loaded.HC);
                Assert.Equal(DateTime.Today, loaded.MeasureDate);

                Assert.Equal(1, cards.DeleteVisitCard(loaded));
            }
            finally
            {
                children.DeleteChild(child);
            }
        }

        [Fact]
        public void ScheduleListsShowWhatWasDoneForTheChild()
        {
            ChildrenModel children = new ChildrenModel(DALHelper.GetChildrenDAL(_config));
            ChildModel child = Fixtures.SavedChild(children);
            try
            {
                IImmunityDAL dal = DALHelper.GetImmunityDAL(_config);
                ImmunityCollectionModel inPlan = new ImmunityCollectionModel(dal);
                ImmunityCollectionModel outOfPlan = new ImmunityCollectionModel(dal);
                inPlan.LoadImmunity(child.ID, 1);
                outOfPlan.LoadImmunity(child.ID, 2);
                Pump.Until(() => inPlan.State == ModelState.Valid && outOfPlan.State == ModelState.Valid);
                Assert.Equal(21, inPlan.Count);
                Assert.Equal(5, outOfPlan.Count);
                Assert.All(inPlan, immunity => Assert.Equal(2, immunity.Done));

                ImmunityModel first = inPlan.Single(immunity => immunity.Index == 1);
                first.ChildID = child.ID;
                first.Done = 1;
                first.DoneDate = DateTime.Today;
                Assert.Equal(1, inPlan.UpdateImmunityRelation(first));

                inPlan.LoadImmunity(child.ID, 1);
                Pump.UntilLoaded(() => inPlan.State);
                ImmunityModel reloaded = inPlan.Single(immunity => immunity.ID == first.ID);
                Assert.Equal(1, reloaded.Done);
                Assert.Equal(DateTime.Today, reloaded.DoneDate);
                Assert.Equal(1, inPlan.Count(immunity => immunity.Done == 1));
            }
            finally
            {
                children.DeleteChild(child);
            }
        }

        [Fact]
        public void MealPlanGivesNutrientsAgainstReferenceIntakesAndPyramidAmounts()
        {
            ChildrenModel children = new ChildrenModel(DALHelper.GetChildrenDAL(_config));
            ChildModel child = Fixtures.SavedChild(children);
            try
            {
                IFoodDAL dal = DALHelper.GetFoodDAL(_config);
                FoodArrangementModel plan = new FoodArrangementModel();
                plan.ChildID = child.ID;
                plan.PopulationID = (int)ChildPopulationGroup.腹外13_18岁;
                plan.Age = 3;
                plan.Days = 1;
                plan.InputDate = DateTime.Today;
                plan.FoodList.Add(Item(dal, "牛乳", 250));
                plan.FoodList.Add(Item(dal, "鸡", 50));
                plan.FoodList.Add(Item(dal, "粳米(标一)", 100));
                FoodArrangementCollectionModel plans = new FoodArrangementCollectionModel(dal);
                Assert.Equal(1, plans.AddFoodArrangement(plan));

                FoodNutritionModel nutrition = new FoodNutritionModel(dal);
                FoodPyramidModel pyramid = new FoodPyramidModel(dal);
                nutrition.LoadData(child, plan);
                pyramid.LoadData(plan);
                Pump.Until(() => nutrition.State == ModelState.Valid && pyramid.State == ModelState.Valid);

                // 250 g milk (54 kcal), 50 g chicken of which 66 % edible (167 kcal), 100 g rice (343 kcal).
                Assert.Equal(135 + 55.11 + 343, nutrition.Nutrient.Energy.Value, 2);
                Assert.Equal(1350, nutrition.NutrientRNI.Energy);
                Assert.Equal(45, nutrition.NutrientRNI.Protein);
                Assert.Equal("建议: 30%~35%", nutrition.FatESPRecommanded);
                // Protein 21.569 g and fat 11.702 g of 534.5 kcal from protein, fat and carbohydrate.
                Assert.Equal(0.161, nutrition.ProteinESP);
                Assert.Equal(0.197, nutrition.FatESP);

                Assert.Equal(250, pyramid.ChildMilk, 6);
                Assert.Equal(50, pyramid.ChildLivestock, 6);
                Assert.Equal(100, pyramid.ChildCereal, 6);

                Assert.Equal(1, plans.DeleteFoodArrangement(plan));
            }
            finally
            {
                children.DeleteChild(child);
            }
        }

        private static FoodListItemModel Item(IFoodDAL dal, string foodName, double grams)
        {
            System.Data.DataRow food = dal.GetFoodsByFoodName(foodName).Tables["FoodNutrition"].Rows.Cast<System.Data.DataRow>()
                .Single(row => (string)row["food_sName"] == foodName);
            FoodListItemModel item = new FoodListItemModel();
            item.ID = Guid.NewGuid();
            item.FoodID = (Guid)food["food_uId"];
            item.CategoryID = (int)food["FoodCategory_iId"];
            item.FoodPart = (double)food["food_nPart"];
            item.FoodGram = grams;
            return item;
        }
    }
}
