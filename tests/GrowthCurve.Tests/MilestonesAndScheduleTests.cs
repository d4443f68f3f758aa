/*
 * Exercises gross-motor milestone storage and the vaccination schedule in the local data file.
 * Milestones are written straight through IMilestonesDAL for two children, then read back to show
 * each child has one row holding only its own values. The walking-date rule is checked on
 * MilestonesModel inside an edit. The vaccination test adds an entry to the out-of-plan list,
 * changes its dose text, swaps its place with the previous last entry and back, and deletes it. It
 * reloads after each change, because loads post their rows through the dispatcher.
 */
using System;
using System.Data;
using System.Linq;
using Cyriza.WinApp.GrowthCurve;
using Xunit;

namespace GrowthCurve.Tests
{
    /// <summary>
    /// Gross-motor milestones and the vaccination schedule in the local data file. MilestonesModel
    /// saves through a method that names WPF's CommandManager, so its save is followed through the
    /// milestones DAL with the model's own argument order.
    /// </summary>
    public class MilestonesAndScheduleTests
    {
        /// <summary>
        /// One config shared by every test in the class, pointing each DAL at the local data file.
        /// </summary>
        private readonly ConfigModel _config = Fixtures.LocalConfig();

        [Fact]
        public void MilestonesAreSavedForOneChildWithoutTouchingAnother()
        {
            ChildrenModel children = new ChildrenModel(DALHelper.GetChildrenDAL(_config));
            ChildModel child = Fixtures.SavedChild(children);
            ChildModel other = Fixtures.SavedChild(children);
            try
            {
                IMilestonesDAL dal = DALHelper.GetMilestonesDAL(_config);
                DateTime sat = child.BirthDate.AddMonths(7);
                // The arguments come as six groups of three, followed by the child's ID. In each
                // group the second value is read back as the mm_i…Observed flag and the third as
                // the mm_d…Observed date, as the checks below confirm.
                Assert.Equal(1, dal.UpdateMilestones(1, 1, sat, 1, 2, null, 2, 2, null, 2, 2, null, 2, 2, null, 2, 2, null, child.ID));
                Assert.Equal(1, dal.UpdateMilestones(1, 2, null, 2, 2, null, 2, 2, null, 2, 2, null, 2, 2, null, 2, 2, null, other.ID));
                // A second save of the same child changes its row rather than adding one.
                Assert.Equal(1, dal.UpdateMilestones(1, 1, sat, 1, 1, sat.AddMonths(2), 2, 2, null, 2, 2, null, 2, 2, null, 2, 2, null, child.ID));

                // After three saves across two children, this child has exactly one row. The crawl
                // group's flag 1 and its date two months after sitting show that the third save
                // replaced the first.
                DataTable mine = dal.GetMilestonesByChildId(child.ID).Tables["GrossMotorMilestones"];
                Assert.Equal(1, mine.Rows.Count);
                Assert.Equal(sat, (DateTime)mine.Rows[0]["mm_dSitwsObserved"]);
                Assert.Equal(1, Convert.ToInt32(mine.Rows[0]["mm_iCrawlhkObserved"]));
                Assert.Equal(sat.AddMonths(2), (DateTime)mine.Rows[0]["mm_dCrawlhkObserved"]);

                // The other child's row still has flag 2 and a null date, so saving the first
                // child again did not touch it.
                DataTable theirs = dal.GetMilestonesByChildId(other.ID).Tables["GrossMotorMilestones"];
                Assert.Equal(1, theirs.Rows.Count);
                Assert.Equal(2, Convert.ToInt32(theirs.Rows[0]["mm_iSitwsObserved"]));
                Assert.Equal(DBNull.Value, theirs.Rows[0]["mm_dSitwsObserved"]);
            }
            finally
            {
                children.DeleteChild(child);
                children.DeleteChild(other);
            }
        }

        [Fact]
        public void ObservedDateMustFallInTheFirstTwentyFourMonths()
        {
            ChildModel child = new ChildModel();
            child.BirthDate = new DateTime(2012, 1, 1);
            MilestonesModel milestones = new MilestonesModel(DALHelper.GetMilestonesDAL(_config));
            milestones.Child = child;
            // Only BirthDate is set, since the rule measures from it. BeginEdit comes before the
            // property changes, and IsValid is asked by property name.
            milestones.BeginEdit();

            // Boundaries traced from the birth date: 732 days after fails, one day before fails,
            // and 731 days after passes. So the accepted span runs from birth through day 731.
            milestones.WalkingObservedDate = child.BirthDate.AddDays(732);
            Assert.False(milestones.IsValid("WalkingObservedDate"));
            milestones.WalkingObservedDate = child.BirthDate.AddDays(-1);
            Assert.False(milestones.IsValid("WalkingObservedDate"));
            milestones.WalkingObservedDate = child.BirthDate.AddDays(731);
            Assert.True(milestones.IsValid("WalkingObservedDate"));
        }

        [Fact]
        public void VaccineIsAddedChangedMovedAndDeleted()
        {
            IImmunityDAL dal = DALHelper.GetImmunityDAL(_config);
            ImmunityCollectionModel outOfPlan = new ImmunityCollectionModel(dal);
            // Guid.Empty with 2 loads the out-of-plan list. count is read after the pump, so it is
            // the number of stored entries, and the new entry is expected at Index count + 1, one
            // past the end.
            outOfPlan.LoadImmunity(Guid.Empty, 2);
            Pump.UntilLoaded(() => outOfPlan.State);
            int count = outOfPlan.Count;

            ImmunityModel added = new ImmunityModel();
            added.Planned = 2;
            added.Default = 1;
            added.PlanAge = "1岁";
            added.Name = "测试疫苗";
            added.Diseases = "测试病";
            Assert.Equal(1, outOfPlan.AddImmunity(added));
            try
            {
                Assert.Equal(count + 1, added.Index);
                added.Times = "第1剂";
                Assert.Equal(1, outOfPlan.UpdateImmunity(added));

                // last is the entry at Index count, the previous end of the list.
                // ChangeImmunityIndex swaps the two entries. After a reload, added sits at count
                // and last at count + 1, and the dose text set before the move is kept.
                ImmunityModel last = outOfPlan.Single(immunity => immunity.Index == count);
                Assert.Equal(1, outOfPlan.ChangeImmunityIndex(added, last));
                Reload(outOfPlan);
                Assert.Equal(new[] { added.ID, last.ID }, outOfPlan.Where(i => i.Index >= count).OrderBy(i => i.Index).Select(i => i.ID));
                Assert.Equal("第1剂", outOfPlan.Single(i => i.ID == added.ID).Times);

                // The entry is taken from the reloaded list rather than the earlier object.
                // Swapping a second time puts it back at count + 1.
                ImmunityModel moved = outOfPlan.Single(i => i.ID == added.ID);
                Assert.Equal(1, outOfPlan.ChangeImmunityIndex(moved, outOfPlan.Single(i => i.ID == last.ID)));
                Reload(outOfPlan);
                Assert.Equal(count + 1, outOfPlan.Single(i => i.ID == added.ID).Index);
            }
            finally
            {
                // Deleting in finally leaves the schedule as it was. The reload afterwards checks
                // that the count returned to its start.
                Assert.Equal(1, outOfPlan.DeleteImmunity(outOfPlan.Single(i => i.ID == added.ID)));
            }
            Reload(outOfPlan);
            Assert.Equal(count, outOfPlan.Count);
        }

        /// <summary>
        /// Loads the out-of-plan list again and waits until it leaves Fetching, so the checks read
        /// fresh rows.
        /// </summary>
        private static void Reload(ImmunityCollectionModel schedule)
        {
            schedule.LoadImmunity(Guid.Empty, 2);
            Pump.UntilLoaded(() => schedule.State);
        }
    }
}
