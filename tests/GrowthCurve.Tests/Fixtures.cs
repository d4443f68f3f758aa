using System;
using Cyriza.WinApp.GrowthCurve;
using Xunit;

// The tests share one data file and count its rows, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GrowthCurve.Tests
{
    /// <summary>
    /// Settings and a saved child for the tests that use the local data file.
    /// </summary>
    internal static class Fixtures
    {
        public static ConfigModel LocalConfig()
        {
            ConfigModel config = new ConfigModel();
            config.DataSource = "1";
            return config;
        }

        /// <summary>
        /// Saves a two-year-old boy; deleting him deletes everything recorded for him.
        /// </summary>
        public static ChildModel SavedChild(ChildrenModel children)
        {
            ChildModel child = new ChildModel();
            child.LastName = "李";
            child.NickName = "Tongtong";
            child.BirthDate = DateTime.Today.AddYears(-2);
            child.Sex = (byte)Sex.Male;
            children.AddChild(child);
            return child;
        }

        /// <summary>
        /// A visit of the child on the given day, measured standing, without oedema.
        /// </summary>
        public static VisitCardModel VisitCard(ChildModel child, DateTime date)
        {
            VisitCardModel card = new VisitCardModel();
            card.ChildID = child.ID;
            card.MeasureDate = date;
            card.Weight = 12.2;
            card.Height = 86.5;
            card.IsStanding = 1;
            card.IsOedema = 2;
            return card;
        }
    }
}
