/*
 * Runs database upgrades for the SQL Server Compact store. It reads the version row of table GCSYS
 * and imports an upgrade file. Each line of the file is decrypted and executed as one statement.
 * All of them run in one transaction that commits only after the whole file has been read. Any
 * error not on the tolerated list rolls everything back and is rethrown.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlServerCe;
using System.Data.Common;

namespace Cyriza.WinApp.GrowthCurve
{
    public class SqlCeUpgradeDAL : SqlCeBaseDAL, IUpgradeDAL
    {
        #region 构造函数
        public SqlCeUpgradeDAL()
        {
        }

        public SqlCeUpgradeDAL(string connectionString)
            : base(connectionString)
        {
        }

        #endregion

        #region IUpgradeDAL 成员

        public DataSet GetDatabaseVersion()
        {
            string sqlString;

            // The version row is the GCSYS record whose GC_iId is 1000.
            sqlString = @"Select * From GCSYS Where GC_iId = 1000";

            return SelectTable(sqlString, "GCSYS");
        }

        public void ImportDataFromFile(string fileName)
        {
            // A missing file fails before any connection is opened.
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("数据升级文件包没有找到!");
            }

            StreamReader reader = null;
            SqlCeConnection connection = new SqlCeConnection();
            SqlCeTransaction transaction = null;

            try
            {
                connection.ConnectionString = this.ConnectionString;
                connection.Open();
                // One transaction covers the whole file, so a partly applied upgrade is rolled
                // back as a unit.
                transaction = connection.BeginTransaction();
                SqlCeCommand command = connection.CreateCommand();
                command.Transaction = transaction;

                reader = new StreamReader(fileName);
                string line;

                while ((line = reader.ReadLine()) != null)
                {
                    line = GcUtils.DecryptDatabaseUpgradeSql(line);
                    if (!string.IsNullOrEmpty(line) && !line.StartsWith("/*"))
                    {
                        command.CommandText = line;
                        try
                        { command.ExecuteNonQuery(); }
                        catch (SqlCeException rdbex)
                        {
                            // Errors with these HResult values are ignored and import goes on with
                            // the next line; any other SqlCeException reaches the outer catch and
                            // triggers the rollback.
                            switch (rdbex.HResult)
                            {
                                case -2147467259:
                                case -2147217873:
                                case -2147217865:
                                case -2147217858:
                                case -2147217857:
                                case -2147217767:
                                    break;
                                default:
                                    throw rdbex;
                            }
                        }
                    }
                }

                transaction.Commit();
            }
            catch (Exception ex)
            {
                // The transaction is still null if opening the connection or beginning the
                // transaction failed, so there is nothing to roll back.
                if (transaction != null)
                {
                    transaction.Rollback();
                }
                throw ex;
            }
            finally
            {
                // The finally block closes the reader and the connection on both success and
                // failure.
                if (reader != null)
                {
                    reader.Close();
                }
                connection.Close();
            }
        }


        #endregion

    }

}
