/*
 * Provides upgrade support for the SQL Server store. It reads the same GCSYS version row as the
 * Compact implementation, but it does not import upgrade files.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Cyriza.WinApp.GrowthCurve
{
    public class SqlUpgradeDAL : SqlBaseDAL, IUpgradeDAL
    {
        #region 构造函数
        public SqlUpgradeDAL()
            : base()
        {
        }
        public SqlUpgradeDAL(string connectionString)
            : base(connectionString)
        {
        }

        public SqlUpgradeDAL(string serverName, string databaseName, string userName, string userPassword)
            : base(serverName, databaseName, userName, userPassword)
        { }

        #endregion

        #region IUpgradeDAL 成员

        public DataSet GetDatabaseVersion()
        {
            string sqlString;

            sqlString = @"Select * From GCSYS Where GC_iId = 1000";

            return SelectTable(sqlString, "GCSYS");
        }

        public void ImportDataFromFile(string fileName)
        {
            // Callers must not route file imports to this implementation.
            throw new NotSupportedException();
        }

        #endregion

    }

}
