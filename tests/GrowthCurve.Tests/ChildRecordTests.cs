/*
 * Drives the child-record models against the shared local data file the way the main window's tabs
 * do. The data-file cases save one or two children through ChildrenModel, work through a
 * collection model built over a DAL from DALHelper, and delete the children in finally. Loads post
 * their results later, so each is followed by a Pump wait before the collection is read. Where a
 * load for one child is replaced at once by another, an extra Pump.For gives any late posting from
 * the replaced load time to arrive before the checks. The chart and spline cases need no data
 * file.
 */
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
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own settings object
        /// pointing at the local file.
        /// </summary>
        private readonly ConfigModel _config = Fixtures.LocalConfig();

        [Fact]
        public void VisitCardIsAddedLoadedChangedAndDeleted()
        {
            ChildrenModel children = new ChildrenModel(DALHelper.GetChildrenDAL(_config));
            ChildModel child = Fixtures.SavedChild(children);
            try
            {
                VisitCardCollectionModel cards = new VisitCardCollectionModel(DALHelper.GetVisitCardsDAL(_config));
                VisitCardModel card = Fixtures.VisitCard(child, DateTime.Today);
                // Add, update and delete must each return 1 for the single card handled; any other
                // value fails the test.
                Assert.Equal(1, cards.AddVisitCard(card));

                card.Weight = 12.4;
                Assert.Equal(1, cards.UpdateVisitCard(card));
                // LoadVisitCards returns before its rows arrive, so the collection may only be
                // read once UntilLoaded sees State report the load finished.
                cards.LoadVisitCards(child.ID, child);
                Pump.UntilLoaded(() => cards.State);
                VisitCardModel loaded = cards.Single();
                Assert.Equal(12.4, loaded.Weight);
                // Fixtures.VisitCard never sets HC, so it must come back null rather than zero.
                Assert.Null(loaded.HC);
                Assert.Equal(DateTime.Today, loaded.MeasureDate);

                Assert.Equal(1, cards.DeleteVisitCard(loaded));
            }
            finally
            {
                // Runs even when an assertion above fails, so the shared file is not left holding
                // this child.
                children.DeleteChild(child);
            }
        }

        [Fact]
        public void VisitsAreLoadedForTheirChildOnlyAndAMeasurementOutOfRangeFails()
        {
            ChildrenModel children = new ChildrenModel(DALHelper.GetChildrenDAL(_config));
            ChildModel child = Fixtures.SavedChild(children);
            ChildModel other = Fixtures.SavedChild(children);
            try
            {
                VisitCardCollectionModel cards = new VisitCardCollectionModel(DALHelper.GetVisitCardsDAL(_config));
                // Dates are added out of order (10, 300, then 100 days ago); the check below sorts
                // the loaded dates, so it expects 300, 100, then 10 days ago.
                foreach (int daysAgo in new[] { 10, 300, 100 })
                {
                    Assert.Equal(1, cards.AddVisitCard(Fixtures.VisitCard(child, DateTime.Today.AddDays(-daysAgo))));
                }
                Assert.Equal(1, cards.AddVisitCard(Fixtures.VisitCard(other, DateTime.Today)));

                // The other child's load, replaced before it posts its rows, adds none.
                cards.LoadVisitCards(other.ID, other);
                cards.LoadVisitCards(child.ID, child);
                Pump.UntilLoaded(() => cards.State);
                // Once the current load has finished, half a second more lets any posting from the
                // replaced load arrive; the other child's card would then make four cards and fail
                // the Child check.
                Pump.For(500);
                Assert.Equal(new[] { 300, 100, 10 }.Select(d => DateTime.Today.AddDays(-d)),
                    cards.Select(c => c.MeasureDate).OrderBy(d => d));
                // Loaded cards must point at the very ChildModel passed to LoadVisitCards, not at
                // an equal copy.
                Assert.All(cards, c => Assert.Same(child, c.Child));

                VisitCardModel card = cards.First();
                card.BeginEdit();
                card.Weight = 41;
                // Weight 41 fails and 40 passes, so the upper weight bound lies between them; the
                // indexer returns the error text for the named property, non-empty when it fails.
                Assert.False(card.IsValid());
                Assert.NotEmpty(card["Weight"]);
                card.Weight = 40;
                // With the weight valid again, HC 61 alone makes the card invalid and 45 makes it
                // valid; CancelEdit below closes the edit without writing anything.
                card.HC = 61;
                Assert.False(card.IsValid());
                card.HC = 45;
                Assert.True(card.IsValid());
                card.CancelEdit();
            }
            finally
            {
                children.DeleteChild(child);
                children.DeleteChild(other);
            }
        }

        [Fact]
        public void ScheduleListsShowWhatWasDoneForTheChild()
        {
            ChildrenModel children = new ChildrenModel(DALHelper.GetChildrenDAL(_config));
            ChildModel child = Fixtures.SavedChild(children);
            ChildModel other = Fixtures.SavedChild(children);
            try
            {
                IImmunityDAL dal = DALHelper.GetImmunityDAL(_config);
                // Two collections over one DAL load the lists chosen by the second argument, 1 and
                // 2, which hold 21 and 5 entries for a fresh child.
                ImmunityCollectionModel inPlan = new ImmunityCollectionModel(dal);
                ImmunityCollectionModel outOfPlan = new ImmunityCollectionModel(dal);
                inPlan.LoadImmunity(child.ID, 1);
                outOfPlan.LoadImmunity(child.ID, 2);
                Pump.Until(() => inPlan.State == ModelState.Valid && outOfPlan.State == ModelState.Valid);
                Assert.Equal(21, inPlan.Count);
                Assert.Equal(5, outOfPlan.Count);
                // With nothing recorded for the new child, each listed entry reports Done 2.
                Assert.All(inPlan, immunity => Assert.Equal(2, immunity.Done));

                ImmunityModel first = inPlan.Single(immunity => immunity.Index == 1);
                first.ChildID = child.ID;
                first.Done = 1;
                first.DoneDate = DateTime.Today;
                first.Remark = "左上臂";
                Assert.Equal(1, inPlan.UpdateImmunityRelation(first));

                inPlan.LoadImmunity(child.ID, 1);
                Pump.UntilLoaded(() => inPlan.State);
                ImmunityModel reloaded = inPlan.Single(immunity => immunity.ID == first.ID);
                Assert.Equal(1, reloaded.Done);
                Assert.Equal(DateTime.Today, reloaded.DoneDate);
                Assert.Equal("左上臂", reloaded.Remark);
                Assert.Equal(1, inPlan.Count(immunity => immunity.Done == 1));

                // The child's load is replaced at once by the other child's, who has nothing
                // recorded: the list must be 21 entries all at Done 2, which a late posting from
                // the first load would break.
                inPlan.LoadImmunity(child.ID, 1);
                inPlan.LoadImmunity(other.ID, 1);
                Pump.UntilLoaded(() => inPlan.State);
                Pump.For(500);
                Assert.Equal(21, inPlan.Count);
                Assert.All(inPlan, immunity => Assert.Equal(2, immunity.Done));
            }
            finally
            {
                children.DeleteChild(child);
                children.DeleteChild(other);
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
                // Energy is summed per food as grams/100 × energy per 100 g × edible share: milk
                // 2.5 × 54 = 135, chicken 0.5 × 167 × 0.66 = 55.11, rice 1 × 343 = 343.
                Pump.Until(() => nutrition.State == ModelState.Valid && pyramid.State == ModelState.Valid);

                // 250 g milk (54 kcal), 50 g chicken of which 66 % edible (167 kcal), 100 g rice (343 kcal).
                Assert.Equal(135 + 55.11 + 343, nutrition.Nutrient.Energy.Value, 2);
                // These reference values follow the plan's PopulationID and Age set above.
                Assert.Equal(1350, nutrition.NutrientRNI.Energy);
                Assert.Equal(45, nutrition.NutrientRNI.Protein);
                Assert.Equal("建议: 30%~35%", nutrition.FatESPRecommanded);
                // Protein 21.569 g and fat 11.702 g of 534.5 kcal from protein, fat and carbohydrate.
                Assert.Equal(0.161, nutrition.ProteinESP);
                // Shares use 4 kcal per gram of protein and 9 per gram of fat, rounded to three
                // places: 21.569 × 4 / 534.5 = 0.1614 gives 0.161, and 11.702 × 9 / 534.5 = 0.1970
                // gives 0.197.
                Assert.Equal(0.197, nutrition.FatESP);

                // The pyramid takes grams as entered: chicken counts its full 50 g, not the 33 g
                // edible share.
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

        [Fact]
        public void ExportedChildIsImportedBackWithAllItsRecords()
        {
            ChildrenModel children = new ChildrenModel(DALHelper.GetChildrenDAL(_config));
            ChildModel child = Fixtures.SavedChild(children);
            // GetTempFileName creates an empty file; the export writes into it and the finally
            // deletes it.
            string file = System.IO.Path.GetTempFileName();
            try
            {
                IVisitCardsDAL cardsDal = DALHelper.GetVisitCardsDAL(_config);
                IMilestonesDAL milestonesDal = DALHelper.GetMilestonesDAL(_config);
                IImmunityDAL immunityDal = DALHelper.GetImmunityDAL(_config);
                Guid cardId, relationId;
                cardsDal.AddVisitCard(child.ID, DateTime.Today, 12.2, 86.5, null, null, null, null, 1, 2, "体检", out cardId);
                // The third argument is the date read back after import as mm_dSitwsObserved, one
                // year before today.
                milestonesDal.UpdateMilestones(1, 1, DateTime.Today.AddYears(-1), 2, 2, null, 2, 2, null, 2, 2, null, 2, 2, null, 2, 2, null, child.ID);
                Guid vaccine = (Guid)immunityDal.GetPlannedImmunityByChildID(child.ID, 1).Tables["Immunity"].Rows[0]["PI_uId"];
                // Sets that list-1 entry to Done 1, which the import must bring back as byte 1 in
                // RPC_iDone.
                immunityDal.UpdateImmunityRelation(vaccine, child.ID, 1, DateTime.Today, null, out relationId);

                ExportChildModel export = new ExportChildModel(DALHelper.GetChildrenDAL(_config), cardsDal, milestonesDal, immunityDal);
                export.LoadInitData(child.ID);
                export.DestinationFilePath = file;
                export.StartExport();
                Pump.UntilLoaded(() => export.State);
                Assert.Equal((int)EnumExportStatus.ExportSuccessed, export.ExportStatus);

                // Deleting the child empties his visit cards, as the next check confirms, so
                // whatever appears after import was restored from the file.
                children.DeleteChild(child);
                Assert.Empty(cardsDal.GetVisitCardsByChildId(child.ID).Tables["Visitcard"].Rows);

                ImportChildModel import = new ImportChildModel(DALHelper.GetChildrenDAL(_config), cardsDal, milestonesDal, immunityDal);
                import.SourceFilePath = file;
                import.StartImport();
                Pump.UntilLoaded(() => import.State);
                Assert.Equal((int)ModelImportStatus.Finished, import.ImportStatus);

                // The imported child is found under the exported ID, so the import keeps the
                // original key.
                Assert.True(import.ChildExists(child.ID));
                System.Data.DataRow card = cardsDal.GetVisitCardsByChildId(child.ID).Tables["Visitcard"].Rows.Cast<System.Data.DataRow>().Single();
                Assert.Equal(12.2, (double)card["vc_nWeight"]);
                Assert.Equal("体检", card["vc_sRemark"]);
                System.Data.DataRow milestones = milestonesDal.GetMilestonesByChildId(child.ID).Tables["GrossMotorMilestones"].Rows[0];
                Assert.Equal(DateTime.Today.AddYears(-1), (DateTime)milestones["mm_dSitwsObserved"]);
                System.Data.DataTable schedule = immunityDal.GetPlannedImmunityByChildID(child.ID, 1).Tables["Immunity"];
                Assert.Equal(21, schedule.Rows.Count);
                Assert.Equal((byte)1, schedule.Rows.Cast<System.Data.DataRow>().Single(row => (Guid)row["PI_uId"] == vaccine)["RPC_iDone"]);
            }
            finally
            {
                // A second delete covers an assertion failing before the one above, and otherwise
                // removes the imported child.
                children.DeleteChild(child);
                System.IO.File.Delete(file);
            }
        }

        [Fact]
        public void GrowthChartHasTheWhoBandsAndTheVisit()
        {
            ChildModel child = new ChildModel();
            child.BirthDate = new DateTime(2010, 1, 1);
            child.Sex = (byte)Sex.Male;
            VisitCardModel card = new VisitCardModel();
            card.Child = child;
            card.MeasureDate = child.BirthDate.AddDays(365);
            card.Weight = 11.0;
            card.IsOedema = 2;
            GrowthCurveModel chart = new GrowthCurveModel();
            chart.Child = child;
            chart.VisitCard = card;
            chart.CurveType = CalculateType.WFA;

            // Sampling runs on the calling thread, so the bands can be read without a Pump wait.
            chart.LoadDataSingleThread();

            // The 0 SD band runs through the WHO medians of the sample days: 9.646 kg at day 365.
            System.Windows.Point median = chart.Median.Single().Points.Single(point => point.X == 365);
            Assert.Equal(9.646, median.Y, 3);
            Assert.Equal(28, chart.Median.Single().Points.Count);
            // The visit is one point: X is the age in days (365 after the birth date), Y the
            // weight.
            GrowthCurveSegmentPoint visit = chart.GrowthData.Single().Points.Single();
            Assert.Equal(365, visit.X);
            Assert.Equal(11.0, visit.Y);
        }

        [Fact]
        public void BandIsDrawnAsTheNaturalSplineThroughItsPoints()
        {
            System.Windows.Point[] first, second;
            // first[i] and second[i] are segment i's two inner control points, at one and two
            // thirds of its X span; second[0] and first[1] share Y = 1, so the curve is flat at
            // the middle point.
            BesizerSplineHelper.GetCurveControlPoints(new[] { new System.Windows.Point(0, 0), new System.Windows.Point(1, 1), new System.Windows.Point(2, 0) }, out first, out second);
            // A symmetric peak: level at the middle point, ends without curvature.
            Assert.Equal(new[] { 1 / 3.0, 0.5, 4 / 3.0, 1 }.Select(v => Math.Round(v, 9)),
                new[] { first[0].X, first[0].Y, first[1].X, first[1].Y }.Select(v => Math.Round(v, 9)));
            Assert.Equal(new[] { 2 / 3.0, 1, 5 / 3.0, 0.5 }.Select(v => Math.Round(v, 9)),
                new[] { second[0].X, second[0].Y, second[1].X, second[1].Y }.Select(v => Math.Round(v, 9)));

            // Two points are joined by the straight line between them.
            BesizerSplineHelper.GetCurveControlPoints(new[] { new System.Windows.Point(10, 4), new System.Windows.Point(13, 10) }, out first, out second);
            Assert.Equal(new System.Windows.Point(11, 6), first.Single());
            Assert.Equal(new System.Windows.Point(12, 8), second.Single());
        }

        /// <summary>
        /// Unlike FoodTests.Plan, the item keeps the food's own edible share from food_nPart, which
        /// is what gives chicken its 66 %.
        /// </summary>
        private static FoodListItemModel Item(IFoodDAL dal, string foodName, double grams)
        {
            // The name search also returns foods whose names contain the text, so the row is
            // picked by exact name, and Single throws if none or several match.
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
