/*
 * Implements the data-access base operations against a SQL Server Compact database file. Every
 * query method builds its own SqlCeConnection from ConnectionString, opens it, runs one command
 * and closes it in a finally block, so no connection outlives a call. The SelectTable overloads
 * all funnel into the five-argument version. Errors are written to the console, and the method
 * returns what it has: false, null, 0 or a possibly empty DataSet.
 */
using System;
using System.Data.SqlServerCe;
using System.Data;
using System.Data.Common;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 针对Microsoft SQL Server Ce的IDAL接口基类实现。
    /// </summary>
    public class SqlCeBaseDAL : AbstractBaseDAL
    {
        /// <summary>
        /// 无参数的构造函数。
        /// </summary>
        public SqlCeBaseDAL()
        {
            // The constant is passed through GcUtils.DecryptDatabasePassword, and the result
            // becomes the Password part of the connection string.
            const string pwd = @"9hY7NLr6tEAi6kzMBMTY3hUXAlW8d313";

            // If building the string throws, the empty catch leaves ConnectionString as the base
            // constructor set it.
            try
            {
                // The database file is Data\GrowthCurve.sdf under the |DataDirectory| folder; Max
                // Database Size is in megabytes, and Persist Security Info=false keeps the
                // password out of the connection string read back from an open connection.
                ConnectionString = "Data Source=|DataDirectory|\\Data\\GrowthCurve.sdf;Password=" +
                   GcUtils.DecryptDatabasePassword(pwd) + ";Persist Security Info=false;Max Database Size=2048";
            }
            catch { }
        }

        /// <summary>
        /// 包含一个连接数据库参数的构造函数。
        /// </summary>
        /// <param name="connectionString">连接数据库的参数。</param>
        public SqlCeBaseDAL(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Supplies a new, unopened SqlCeConnection carrying the current ConnectionString.
        /// </summary>
        protected override void InitConnection(out System.Data.Common.DbConnection connection)
        {
            connection = new SqlCeConnection();
            connection.ConnectionString = ConnectionString;
        }

        /// <summary>
        /// 检测数据库连接是否良好。
        /// </summary>
        /// <param name="errorDescription">返回数据库连接错误描述</param>
        /// <returns>True则说明数据库连接正常，False则有错误，需要看错误提示</returns>
        public override bool TestConnection(out string errorDescription)
        {
            errorDescription = string.Empty;

            SqlCeConnection conn = new SqlCeConnection();
            // The finally block still runs after return true, so the probe connection is closed
            // either way; Close on a connection that never opened does nothing.
            try
            {
                conn.ConnectionString = this.ConnectionString;
                conn.Open();
                return true;
            }
            catch (Exception ex)
            {
                // errorDescription stays empty on success and carries the exception message on
                // failure.
                errorDescription = ex.Message;
                return false;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// 根据指定的Sql语句及表名获取指定的DataSet。
        /// </summary>
        /// <param name="selectSql">Sql语句</param>
        /// <param name="tableName">表名</param>
        /// <returns>返回指定的DataSet</returns>
        protected override DataSet SelectTable(string selectSql, string tableName)
        {
            return SelectTable(selectSql, tableName, 0, 0, null);
        }

        /// <summary>
        /// 根据指定的Sql语句、表名及DataSet获取指定的DataSet。
        /// </summary>
        /// <param name="selectSql">Sql语句</param>
        /// <param name="tableName">表名</param>
        /// <param name="ds">指定的DataSet</param>
        /// <returns>返回指定的DataSet</returns>
        protected override DataSet SelectTable(string selectSql, string tableName, DataSet ds)
        {
            return SelectTable(selectSql, tableName, 0, 0, ds);
        }

        /// <summary>
        /// 根据指定的Sql语句、表名，返回记录的第一条索引及记录个数获取指定的DataSet。
        /// </summary>
        /// <param name="selectSql">Sql语句</param>
        /// <param name="tableName">表名</param>
        /// <param name="firstIndexInPage">返回记录的第一条索引</param>
        /// <param name="pageSize">记录个数</param>
        /// <returns>返回指定的DataSet</returns>
        protected override DataSet SelectTable(string selectSql, string tableName, int firstIndexInPage, int pageSize)
        {
            return SelectTable(selectSql, tableName, firstIndexInPage, pageSize, null);
        }

        /// <summary>
        /// 根据指定的Sql语句、表名，返回记录的第一条索引、记录个数及DataSet获取指定的DataSet。
        /// </summary>
        /// <param name="selectSql">Sql语句</param>
        /// <param name="tableName">表名</param>
        /// <param name="firstIndexInPage">返回记录的第一条索引</param>
        /// <param name="pageSize">记录个数</param>
        /// <param name="ds">指定的DataSet</param>
        /// <returns>返回指定的DataSet</returns>
        protected override DataSet SelectTable(string selectSql, string tableName, int firstIndexInPage, int pageSize, DataSet ds)
        {
            // A caller's DataSet is filled in place and the same instance is returned, so the
            // results of several calls can be gathered into one DataSet.
            if (ds == null)
            {
                ds = new DataSet();
            }

            SqlCeConnection conn = new SqlCeConnection();

            try
            {
                conn.ConnectionString = this.ConnectionString;
                conn.Open();

                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = selectSql;

                SqlCeDataAdapter da = new SqlCeDataAdapter(cmd);
                // AddWithKey brings primary-key information along, so refilling a table that
                // already holds rows merges them by key instead of appending duplicates.
                da.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                // pageSize 0 means no paging, so all rows are read. Otherwise firstIndexInPage
                // rows are skipped and at most pageSize are added; example: 20 and 10 load the
                // 21st to 30th records.
                if (pageSize != 0)
                {
                    da.Fill(ds, firstIndexInPage, pageSize, tableName);
                }
                else
                {
                    da.Fill(ds, tableName);
                }
            }
            catch (Exception ex)
            {
                // On error the DataSet is still returned, empty or partly filled, so callers
                // cannot tell a failure from an empty result.
                Console.Write("Get data from database occurred error: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return ds;
        }

        /// <summary>
        /// 根据指定的Sql语句返回Scalar值。
        /// </summary>
        /// <param name="selectSql">Sql语句</param>
        /// <returns>返回Scalar值</returns>
        protected override object SelectScalarValue(string selectSql)
        {
            object obj = null;

            SqlCeConnection conn = new SqlCeConnection();
            try
            {
                conn.ConnectionString = this.ConnectionString;
                conn.Open();

                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = selectSql;
                // ExecuteScalar returns null when the query yields no rows and DBNull when the
                // first column is null; obj also stays null if an exception is caught.
                obj = cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                Console.Write("Get data from database occurred error: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
            }
            return obj;
        }

        /// <summary>
        /// 执行没有返回的操作，插入、修改或删除。
        /// </summary>
        /// <param name="sql">操作的Sql语句</param>
        /// <returns>影响的记录数</returns>
        protected override int ExecuteNonQuery(string sql)
        {
            int affectedCount = 0;

            SqlCeConnection conn = new SqlCeConnection();

            try
            {
                conn.ConnectionString = this.ConnectionString;
                conn.Open();

                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;

                // The count stays 0 when the command throws, the same as a statement that matched
                // no rows.
                affectedCount = cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Console.Write("Get data from database occurred error: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return affectedCount;
        }
    }
}
