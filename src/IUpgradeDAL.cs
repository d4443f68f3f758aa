using System.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// The database version row and the install-time data upgrade (SqlCeUpgradeDAL, SqlUpgradeDAL).
    /// </summary>
    public interface IUpgradeDAL
    {
        /// <summary>
        /// Returns a DataSet with the table "GCSYS" holding the version row.
        /// </summary>
        DataSet GetDatabaseVersion();
        void ImportDataFromFile(string fileName);
    }
}
