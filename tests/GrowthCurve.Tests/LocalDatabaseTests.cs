/*
 * Runs the program's child and version operations against the local data file, reaching it through
 * the same DALHelper factories the program uses. The child test adds one record, finds it by each
 * search key in exact ("1") and partial ("2") mode, updates it, and deletes it. After the delete
 * the child count is back where it started. Loads post their rows through the dispatcher, so every
 * search is followed by a pump before the model is read.
 */
using System;
using System.Linq;
using Cyriza.WinApp.GrowthCurve;
using Xunit;

namespace GrowthCurve.Tests
{
    /// <summary>
    /// The local data file built beside the tests, reached the way the program reaches it.
    /// </summary>
    public class LocalDatabaseTests
    {
        [Fact]
        public void StartupVersionCheckAcceptsTheDataFile()
        {
            IUpgradeDAL upgradeDal = DALHelper.GetSqlCeUpgradeDAL();
            string version;

            Assert.Equal(1, GrowthCurveHelper.CheckDatabaseVersion(upgradeDal, 2, 0, 0, 0, out version));
            Assert.Equal("2.0.0.0", version);
            Assert.Equal(2, GrowthCurveHelper.CheckDatabaseVersion(upgradeDal, 2, 1, 0, 0, out version));
            Assert.Equal(3, GrowthCurveHelper.CheckDatabaseVersion(upgradeDal, 1, 9, 0, 0, out version));
        }

        [Fact]
        public void ChildIsAddedFoundChangedAndDeleted()
        {
            ChildrenModel children = new ChildrenModel(DALHelper.GetChildrenDAL(Fixtures.LocalConfig()));
            ChildModel child = new ChildModel();
            child.Number = "T-0917";
            child.LastName = "王";
            child.FirstName = "小明";
            child.NickName = "Mingming";
            child.BirthDate = new DateTime(2010, 3, 5);
            child.Sex = (byte)Sex.Male;
            int before = children.GetChildrenCount();

            // AddChild returns 1 for the one row written and fills child.ID, which the searches
            // and the delete rely on. The try starts only after a successful add, so the finally
            // never deletes a child that was never stored.
            Assert.Equal(1, children.AddChild(child));
            try
            {
                Assert.NotEqual(Guid.Empty, child.ID);
                Assert.Equal(before + 1, children.GetChildrenCount());

                // Exact mode "1" matches a whole value even in another letter case. Partial mode
                // "2" matches a fragment, such as the inner letters of the nickname or the digits
                // of the number.
                Assert.Equal(child.ID, FindOne(children, "NickName", "mingming", "1"));
                Assert.Equal(child.ID, FindOne(children, "NickName", "ingm", "2"));
                Assert.Equal(child.ID, FindOne(children, "Name", "王小明", "1"));
                Assert.Equal(child.ID, FindOne(children, "Number", "0917", "2"));
                // The birth date is searched here with slashes and, after the update, with dashes,
                // so both spellings must reach the row.
                Assert.Equal(child.ID, FindOne(children, "BirthDate", "2010/3/5", "1"));
                // A search replaced before it posts its rows adds none.
                children.LoadChildren("Name", "", "1");
                // This search replaces the empty Name search at once. The pump that follows gives
                // any queued rows from that search time to arrive, and Single then shows none were
                // added.
                Assert.Equal(child.ID, FindOne(children, "NickName", "mingming", "1"));
                Pump.For(500);
                Assert.Equal(child.ID, children.Single().ID);

                child.NickName = "Xiaoming";
                child.BirthDate = new DateTime(2010, 3, 6);
                // The reload by the new date returns the updated row. The checks show the nickname
                // changed, while FullName (last name then first name) and Sex came back as first
                // stored.
                Assert.Equal(1, children.UpdateChild(child));
                Assert.Equal(child.ID, FindOne(children, "BirthDate", "2010-03-06", "1"));
                ChildModel loaded = children.Single();
                Assert.Equal("Xiaoming", loaded.NickName);
                Assert.Equal("王小明", loaded.FullName);
                Assert.Equal((byte)Sex.Male, loaded.Sex);
            }
            finally
            {
                // Deleting in finally keeps the shared data file at its starting count even if an
                // assertion fails. The count check after it only runs when everything passed.
                Assert.Equal(1, children.DeleteChild(child));
            }
            Assert.Equal(before, children.GetChildrenCount());
        }

        /// <summary>
        /// Starts a search, pumps until State leaves Fetching, and expects Valid with exactly one
        /// child. Single throws on zero or several matches, so each searched value must be unique
        /// in the data file.
        /// </summary>
        private static Guid FindOne(ChildrenModel children, string searchKey, string value, string preciseSearch)
        {
            children.LoadChildren(searchKey, value, preciseSearch);
            Pump.UntilLoaded(() => children.State);
            Assert.Equal(ModelState.Valid, children.State);
            return children.Single().ID;
        }

        [Fact]
        public void ChildAddedWithAPhotoKeepsItWhenLoadedBack()
        {
            ChildrenModel children = new ChildrenModel(DALHelper.GetChildrenDAL(Fixtures.LocalConfig()));
            ChildModel child = new ChildModel();
            child.LastName = "赵";
            child.NickName = "Photo";
            child.BirthDate = new DateTime(2011, 6, 1);
            child.Sex = (byte)Sex.Female;
            // A fresh Guid file name means a match can only come from this run's add. Number and
            // FirstName are left unset, and the add still succeeds.
            child.ImageName = Guid.NewGuid() + ".png";

            Assert.Equal(1, children.AddChild(child));
            try
            {
                Assert.Equal(child.ID, FindOne(children, "NickName", "Photo", "1"));
                Assert.Equal(child.ImageName, children.Single().ImageName);
            }
            finally
            {
                children.DeleteChild(child);
            }
        }
    }
}
