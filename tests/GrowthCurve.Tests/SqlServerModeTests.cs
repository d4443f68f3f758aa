/*
 * Runs the program's data jobs in SQL Server mode against a TdsServer started once for the test
 * class. StandInServer copies the shipped data file to a temporary path, starts the server with a
 * fixed login, and builds ConfigModels that point at it; Dispose stops the server and deletes the
 * copy. Through IClassFixture, xUnit shares one instance across SqlServerModeTests and disposes it
 * after the last test. Each test builds its DALs from that config through DALHelper, pumps the
 * dispatcher after each model load, and deletes the children it created in finally.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Cyriza.WinApp.GrowthCurve;
using SqlServerStandIn;
using Xunit;

namespace GrowthCurve.Tests
{
    /// <summary>
    /// The SQL Server stand-in, started on a loopback port for these tests with a copy of its
    /// data file, and stopped after them.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        public const string UserName = "growthcurve";
        public const string Password = "StandIn#2026";

        private readonly TdsServer _server;
        /// <summary>
        /// A fresh temporary file name that the constructor overwrites with the copy, so the tests
        /// never write to the shipped data file.
        /// </summary>
        private readonly string _dataFile = Path.GetTempFileName();

        public StandInServer()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "GrowthCurve.db"), _dataFile, true);
            // The port passed is 0. Config reads the port actually in use back from _server.Port.
            _server = new TdsServer(0, UserName, Password, _dataFile);
            _server.Start();
        }

        /// <summary>
        /// The program's own settings for SQL Server mode, pointed at the stand-in.
        /// </summary>
        public ConfigModel Config(string password = Password)
        {
            // The password defaults to the server's own. Passing another gives a config that
            // reaches the server but fails the login, which the refused-login checks use.
            ConfigModel config = new ConfigModel();
            config.DataSource = "2";
            // The loopback address and the port are joined with a comma, the host,port form
            // SqlClient reads.
            config.DbServerName = "127.0.0.1," + _server.Port;
            config.DbName = "GrowthCurve";
            config.DbUserName = UserName;
            config.DbUserPassword = password;
            return config;
        }

        public void Dispose()
        {
            // The server is stopped before its copied data file is deleted.
            _server.Stop();
            File.Delete(_dataFile);
        }
    }

    /// <summary>
    /// Each data job through DALHelper with DataSource "2", that is through the Sql* DALs and
    /// SqlClient, on the stand-in.
    /// </summary>
    public class SqlServerModeTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer _server;
        private readonly ConfigModel _config;

        /// <summary>
        /// xUnit passes in the shared fixture, and each test instance builds its own config with
        /// the correct password.
        /// </summary>
        public SqlServerModeTests(StandInServer server)
        {
            _server = server;
            _config = server.Config();
        }

        [Fact]
        public void ConnectionTestAndVersionCheckPassAndAWrongPasswordIsRefused()
        {
            string error;
            Assert.True(new SqlBaseDAL(_config.DbServerName, _config.DbName, _config.DbUserName, _config.DbUserPassword).TestConnection(out error));
            string version;
            Assert.Equal(1, GrowthCurveHelper.CheckDatabaseVersion(DALHelper.GetUpgradeDAL(_config), 2, 0, 0, 0, out version));
            Assert.Equal("2.0.0.0", version);

            // The monitor is started and the dispatcher pumped until ConnectionState leaves 0.
            // With the correct login, the state must then be 1.
            DbConnectionStateModel monitor = new DbConnectionStateModel("2", _config.DbServerName, _config.DbName, _config.DbUserName, _config.DbUserPassword);
            monitor.StartGetConnectionState();
            Pump.Until(() => monitor.ConnectionState != 0);
            Assert.Equal(1, monitor.ConnectionState);

            // With the wrong password, TestConnection fails with a message containing "Login
            // failed", and the version check gives 4 instead of 1.
            ConfigModel wrong = _server.Config("not-the-password");
            Assert.False(new SqlBaseDAL(wrong.DbServerName, wrong.DbName, wrong.DbUserName, wrong.DbUserPassword).TestConnection(out error));
            Assert.Contains("Login failed", error);
            Assert.Equal(4, GrowthCurveHelper.CheckDatabaseVersion(DALHelper.GetUpgradeDAL(wrong), 2, 0, 0, 0, out version));
        }

        [Fact]
        public void ChildIsFoundByASearchKeyAndGetsAVisit()
        {
            ChildrenModel children = new ChildrenModel(DALHelper.GetChildrenDAL(_config));
            ChildModel child = Fixtures.SavedChild(children);
            try
            {
                Assert.NotEqual(Guid.Empty, child.ID);
                // A partial ("2") NickName search for a fragment must match exactly the one child
                // that Fixtures.SavedChild stored.
                children.LoadChildren("NickName", "ongto", "2");
                Pump.UntilLoaded(() => children.State);
                Assert.Equal(child.ID, children.Single().ID);

                // The father's name is changed inside BeginEdit and EndEdit, and UpdateChild is
                // called before EndEdit. It must still write one row.
                child.BeginEdit();
                child.Father = "李明";
                Assert.Equal(1, children.UpdateChild(child));
                child.EndEdit();

                VisitCardCollectionModel cards = new VisitCardCollectionModel(DALHelper.GetVisitCardsDAL(_config));
                VisitCardModel card = Fixtures.VisitCard(child, DateTime.Today);
                // The card for today is added first, then the child's cards are loaded. The height
                // and today's date must come back from the server.
                Assert.Equal(1, cards.AddVisitCard(card));
                cards.LoadVisitCards(child.ID, child);
                Pump.UntilLoaded(() => cards.State);
                Assert.Equal(86.5, cards.Single().Height);
                Assert.Equal(DateTime.Today, cards.Single().MeasureDate);
            }
            finally
            {
                Assert.Equal(1, children.DeleteChild(child));
            }
        }

        [Fact]
        public void TwoChildrensMilestonesAreSavedAndAVaccinationMarkedDone()
        {
            ChildrenModel children = new ChildrenModel(DALHelper.GetChildrenDAL(_config));
            ChildModel child = Fixtures.SavedChild(children);
            ChildModel other = Fixtures.SavedChild(children);
            try
            {
                IMilestonesDAL milestones = DALHelper.GetMilestonesDAL(_config);
                DateTime sat = child.BirthDate.AddMonths(7);
                // Same argument layout as in local mode: six groups of three, then the child's ID.
                // Only the first child gets a sitting date.
                Assert.Equal(1, milestones.UpdateMilestones(1, 1, sat, 2, 2, null, 2, 2, null, 2, 2, null, 2, 2, null, 2, 2, null, child.ID));
                Assert.Equal(1, milestones.UpdateMilestones(1, 2, null, 2, 2, null, 2, 2, null, 2, 2, null, 2, 2, null, 2, 2, null, other.ID));
                Assert.Equal(sat, (DateTime)milestones.GetMilestonesByChildId(child.ID).Tables["GrossMotorMilestones"].Rows[0]["mm_dSitwsObserved"]);
                Assert.Equal(DBNull.Value, milestones.GetMilestonesByChildId(other.ID).Tables["GrossMotorMilestones"].Rows[0]["mm_dSitwsObserved"]);

                ImmunityCollectionModel inPlan = new ImmunityCollectionModel(DALHelper.GetImmunityDAL(_config));
                // The child's ID with 1 loads the in-plan schedule for that child. The entry at
                // Index 1 gets the child's ID, Done 1 and today's date, and UpdateImmunityRelation
                // saves it. After a reload, exactly one entry must show Done 1 with that date.
                inPlan.LoadImmunity(child.ID, 1);
                Pump.UntilLoaded(() => inPlan.State);
                ImmunityModel first = inPlan.Single(immunity => immunity.Index == 1);
                first.ChildID = child.ID;
                first.Done = 1;
                first.DoneDate = DateTime.Today;
                Assert.Equal(1, inPlan.UpdateImmunityRelation(first));
                inPlan.LoadImmunity(child.ID, 1);
                Pump.UntilLoaded(() => inPlan.State);
                Assert.Equal(DateTime.Today, inPlan.Single(immunity => immunity.Done == 1).DoneDate);
            }
            finally
            {
                children.DeleteChild(child);
                children.DeleteChild(other);
            }
        }

        [Fact]
        public void FoodIsAddedAndFoundAndAMealPlanKeepsItsFoods()
        {
            IFoodDAL dal = DALHelper.GetFoodDAL(_config);
            FoodCollectionModel foods = new FoodCollectionModel(dal);
            FoodModel food = new FoodModel();
            food.FoodName = "测试米糕";
            food.FoodCategoryId = 2010;
            food.FoodPart = 100;
            food.Energy = 350;
            // AddFood must write one row. The name search with energy sort then has to find this
            // food alone, with its energy of 350.
            Assert.Equal(1, foods.AddFood(food));
            foods.LoadData(NutrientsSearchMode.FoodName, NutrientsSortName.Energy, NutrientsSortDirection.Ascending, 0, "米糕");
            Pump.UntilLoaded(() => foods.State);
            Assert.Equal(350, foods.Single().Energy);

            ChildrenModel children = new ChildrenModel(DALHelper.GetChildrenDAL(_config));
            ChildModel child = Fixtures.SavedChild(children);
            try
            {
                FoodArrangementModel plan = new FoodArrangementModel();
                plan.ChildID = child.ID;
                plan.PopulationID = (int)ChildPopulationGroup.腹外1_6岁;
                plan.Age = 2;
                plan.Days = 1;
                plan.InputDate = DateTime.Today;
                // The item names its food only by FoodID and category. The FoodName checked after
                // loading therefore comes from the stored food record.
                FoodListItemModel item = new FoodListItemModel();
                item.ID = Guid.NewGuid();
                item.FoodID = food.ID;
                item.CategoryID = food.FoodCategoryId;
                item.FoodPart = 100;
                item.FoodGram = 80;
                plan.FoodList.Add(item);
                FoodArrangementCollectionModel plans = new FoodArrangementCollectionModel(dal);
                // The plan is saved together with its one-item food list, and a reload for the
                // child must return both.
                Assert.Equal(1, plans.AddFoodArrangement(plan));

                plans.LoadFoodArrangements(child.ID);
                Pump.UntilLoaded(() => plans.State);
                FoodListItemModel loaded = plans.Single().FoodList.Single();
                Assert.Equal("测试米糕", loaded.FoodName);
                Assert.Equal(80, loaded.FoodGram);

                // A server that refuses the login ends the pyramid's load, not the program.
                FoodPyramidModel pyramid = new FoodPyramidModel(DALHelper.GetFoodDAL(_server.Config("not-the-password")));
                // The pyramid's DAL uses the wrong password. Its load must still finish and leave
                // the model Valid.
                pyramid.LoadData(plan);
                Pump.UntilLoaded(() => pyramid.State);
                Assert.Equal(ModelState.Valid, pyramid.State);
            }
            finally
            {
                // The child is deleted first, then the food added at the start of the test.
                children.DeleteChild(child);
                foods.DeleteFood(food);
            }
        }
    }
}
