/*
 * Declares the application's routed UI commands as read-only static properties, each backed by one
 * RoutedUICommand created when the class is first used. Handlers are attached elsewhere through
 * CommandBindings, as ChildrenController does for AddChild, ModifyChild and DeleteChild. Because
 * the bound command and the raised command must be the same instance, every caller goes through
 * these getters. Each constructor takes the display text, the command name and this class as owner
 * type.
 */
using System.Windows.Input;

namespace Cyriza.WinApp.GrowthCurve
{
    public static class GrowthCurveCommands
    {
        /// <summary>
        /// A static field initializer, so AddChild returns this same object for the life of the
        /// application; ChildrenController binds it on both its view and the main window.
        /// </summary>
        private static RoutedUICommand _addChild = new RoutedUICommand("Add Child",
         "AddChild", typeof(GrowthCurveCommands));

        /// <summary>
        /// Getter only, so the instance that bindings were made against cannot be swapped out.
        /// </summary>
        public static RoutedUICommand AddChild
        {
            get { return _addChild; }
        }

        /// <summary>
        /// ChildrenController enables this and DeleteChild only when the command parameter is a
        /// ChildModel.
        /// </summary>
        private static RoutedUICommand _modifyChild = new RoutedUICommand("Modify Child",
         "ModifyChild", typeof(GrowthCurveCommands));

        public static RoutedUICommand ModifyChild
        {
            get { return _modifyChild; }
        }

        private static RoutedUICommand _deleteChild = new RoutedUICommand("Delete Child",
         "DeleteChild", typeof(GrowthCurveCommands));

        public static RoutedUICommand DeleteChild
        {
            get { return _deleteChild; }
        }

        /// <summary>
        /// The growth data, curve and report commands below follow the same pattern; nothing in
        /// this class links one command to another, so each needs its own binding.
        /// </summary>
        private static RoutedUICommand _addGrowthData = new RoutedUICommand("Add Growth Data",
         "AddGrowthData", typeof(GrowthCurveCommands));

        public static RoutedUICommand AddGrowthData
        {
            get { return _addGrowthData; }
        }

        private static RoutedUICommand _modifyGrowthData = new RoutedUICommand("Modify Growth Data",
         "ModifyGrowthData", typeof(GrowthCurveCommands));

        public static RoutedUICommand ModifyGrowthData
        {
            get { return _modifyGrowthData; }
        }

        private static RoutedUICommand _deleteGrowthData = new RoutedUICommand("Delete Growth Data",
         "DeleteGrowthData", typeof(GrowthCurveCommands));

        public static RoutedUICommand DeleteGrowthData
        {
            get { return _deleteGrowthData; }
        }

        private static RoutedUICommand _viewGrowthCurve = new RoutedUICommand("View Growth Curve",
         "ViewGrowthCurve", typeof(GrowthCurveCommands));

        public static RoutedUICommand ViewGrowthCurve
        {
            get { return _viewGrowthCurve; }
        }

        /// <summary>
        /// CreateWordReport and StartCreateWordReport are separate instances; binding one does not
        /// make the other executable.
        /// </summary>
        private static RoutedUICommand _createWordReport = new RoutedUICommand("Create Growth Word Report",
         "CreateWordReport", typeof(GrowthCurveCommands));

        public static RoutedUICommand CreateWordReport
        {
            get { return _createWordReport; }
        }

        private static RoutedUICommand _startCreateWordReport = new RoutedUICommand("Start create growth word report",
         "StartCreateWordReport", typeof(GrowthCurveCommands));

        public static RoutedUICommand StartCreateWordReport
        {
            get { return _startCreateWordReport; }
        }

        /// <summary>
        /// SaveMilestones and ResetMilestones are distinct commands; a handler attached to one is
        /// never reached by raising the other.
        /// </summary>
        private static RoutedUICommand _saveMilestones = new RoutedUICommand("Save Milestones",
         "SaveMilestones", typeof(GrowthCurveCommands));

        public static RoutedUICommand SaveMilestones
        {
            get { return _saveMilestones; }
        }

        private static RoutedUICommand _resetMilestones = new RoutedUICommand("Reset Milestones",
         "ResetMilestones", typeof(GrowthCurveCommands));

        public static RoutedUICommand ResetMilestones
        {
            get { return _resetMilestones; }
        }

        private static RoutedUICommand _viewMilestonesWindow = new RoutedUICommand("View Milestones Window",
         "ViewMilestonesWindow", typeof(GrowthCurveCommands));

        public static RoutedUICommand ViewMilestonesWindow
        {
            get { return _viewMilestonesWindow; }
        }

        /// <summary>
        /// The immunity commands, including SetImmunityDone, UpImmunity and DownImmunity, are each
        /// independent instances with their own name.
        /// </summary>
        private static RoutedUICommand _addImmunity = new RoutedUICommand("Add Immunity",
         "AddImmunity", typeof(GrowthCurveCommands));

        public static RoutedUICommand AddImmunity
        {
            get { return _addImmunity; }
        }

        private static RoutedUICommand _modifyImmunity = new RoutedUICommand("Modify Immunity",
         "ModifyImmunity", typeof(GrowthCurveCommands));

        public static RoutedUICommand ModifyImmunity
        {
            get { return _modifyImmunity; }
        }

        private static RoutedUICommand _deleteImmunity = new RoutedUICommand("Delete Immunity",
         "DeleteImmunity", typeof(GrowthCurveCommands));

        public static RoutedUICommand DeleteImmunity
        {
            get { return _deleteImmunity; }
        }

        private static RoutedUICommand _setImmunityDone = new RoutedUICommand("Set Immunity Done",
         "SetImmunityDone", typeof(GrowthCurveCommands));

        public static RoutedUICommand SetImmunityDone
        {
            get { return _setImmunityDone; }
        }

        /// <summary>
        /// UpImmunity and DownImmunity are separate commands, so each needs its own CommandBinding.
        /// </summary>
        private static RoutedUICommand _upImmunity = new RoutedUICommand("Up Immunity",
         "UpImmunity", typeof(GrowthCurveCommands));

        public static RoutedUICommand UpImmunity
        {
            get { return _upImmunity; }
        }

        private static RoutedUICommand _downImmunity = new RoutedUICommand("Down Immunity",
         "DownImmunity", typeof(GrowthCurveCommands));

        public static RoutedUICommand DownImmunity
        {
            get { return _downImmunity; }
        }

        /// <summary>
        /// AddFoodArrangement and AddMotherFoodArrangement are different instances even though
        /// their names share a stem.
        /// </summary>
        private static RoutedUICommand _addFoodArrangement = new RoutedUICommand("Add Food Arrangement",
         "AddFoodArrangement", typeof(GrowthCurveCommands));

        public static RoutedUICommand AddFoodArrangement
        {
            get { return _addFoodArrangement; }
        }

        private static RoutedUICommand _addMotherFoodArrangement = new RoutedUICommand("Add Mother Food Arrangement",
         "AddMotherFoodArrangement", typeof(GrowthCurveCommands));

        public static RoutedUICommand AddMotherFoodArrangement
        {
            get { return _addMotherFoodArrangement; }
        }

        private static RoutedUICommand _modifyFoodArrangement = new RoutedUICommand("Modify Food Arrangement",
         "ModifyFoodArrangement", typeof(GrowthCurveCommands));

        public static RoutedUICommand ModifyFoodArrangement
        {
            get { return _modifyFoodArrangement; }
        }

        private static RoutedUICommand _deleteFoodArrangement = new RoutedUICommand("Delete Food Arrangement",
         "DeleteFoodArrangement", typeof(GrowthCurveCommands));

        public static RoutedUICommand DeleteFoodArrangement
        {
            get { return _deleteFoodArrangement; }
        }

        /// <summary>
        /// The food commands below follow the same single-instance pattern, as do the export,
        /// import and application-level commands after them.
        /// </summary>
        private static RoutedUICommand _addFood = new RoutedUICommand("Add Food",
         "AddFood", typeof(GrowthCurveCommands));

        public static RoutedUICommand AddFood
        {
            get { return _addFood; }
        }

        private static RoutedUICommand _modifyFood = new RoutedUICommand("Modify Food",
         "ModifyFood", typeof(GrowthCurveCommands));

        public static RoutedUICommand ModifyFood
        {
            get { return _modifyFood; }
        }

        private static RoutedUICommand _deleteFood = new RoutedUICommand("Delete Food",
         "DeleteFood", typeof(GrowthCurveCommands));

        public static RoutedUICommand DeleteFood
        {
            get { return _deleteFood; }
        }

        private static RoutedUICommand _searchFood = new RoutedUICommand("Search Food",
         "SearchFood", typeof(GrowthCurveCommands));

        public static RoutedUICommand SearchFood
        {
            get { return _searchFood; }
        }

        private static RoutedUICommand _showFoodNutrients = new RoutedUICommand("Show Food Nutrients",
         "ShowFoodNutrients", typeof(GrowthCurveCommands));

        public static RoutedUICommand ShowFoodNutrients
        {
            get { return _showFoodNutrients; }
        }

        private static RoutedUICommand _viewDietaryGuidelines = new RoutedUICommand("View Dietary Guidelines",
         "ViewDietaryGuidelines", typeof(GrowthCurveCommands));

        public static RoutedUICommand ViewDietaryGuidelines
        {
            get { return _viewDietaryGuidelines; }
        }

        private static RoutedUICommand _exportChildInfo = new RoutedUICommand("Export child information",
         "ExportChildInfo", typeof(GrowthCurveCommands));

        public static RoutedUICommand ExportChildInfo
        {
            get { return _exportChildInfo; }
        }

        private static RoutedUICommand _importChildInfo = new RoutedUICommand("Import child information",
         "ImportChildInfo", typeof(GrowthCurveCommands));

        public static RoutedUICommand ImportChildInfo
        {
            get { return _importChildInfo; }
        }

        /// <summary>
        /// Declared like the rest; the indentation of the second constructor line has no effect.
        /// </summary>
        private static RoutedUICommand _exitSystem = new RoutedUICommand("Exit System",
       "ExitSystem", typeof(GrowthCurveCommands));

        public static RoutedUICommand ExitSystem
        {
            get { return _exitSystem; }
        }

        private static RoutedUICommand _showAbout = new RoutedUICommand("Show About form",
       "ShowAbout", typeof(GrowthCurveCommands));

        public static RoutedUICommand ShowAbout
        {
            get { return _showAbout; }
        }

        private static RoutedUICommand _showConfig = new RoutedUICommand("Show Config form",
         "ShowConfig", typeof(GrowthCurveCommands));

        public static RoutedUICommand ShowConfig
        {
            get { return _showConfig; }
        }

        private static RoutedUICommand _showHelp = new RoutedUICommand("Show help file",
         "ShowHelp", typeof(GrowthCurveCommands));

        public static RoutedUICommand ShowHelp
        {
            get { return _showHelp; }
        }

        /// <summary>
        /// The first argument is only the display text, and the second is the Name the command
        /// reports.
        /// </summary>
        private static RoutedUICommand _activateProduct = new RoutedUICommand("Activate Prodcut",
            "ActivateProduct", typeof(GrowthCurveCommands));

        public static RoutedUICommand ActivateProduct
        {
            get { return _activateProduct; }
        }
    }
}
