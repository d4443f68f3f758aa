/*
 * Implements the data-access contract for SQL Server. Each query or command method builds and
 * opens its own SqlConnection from ConnectionString, runs one SQL text and closes the connection
 * in a finally block, so none of them uses the shared Connection of the base class. Failures are
 * caught and written to the console. The caller then gets a default result: the DataSet as filled
 * so far, null or zero.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    public class SqlBaseDAL : AbstractBaseDAL
    {
        public SqlBaseDAL()
        { }

        public SqlBaseDAL(string connectionString)
            : base(connectionString)
        { }

        /// <summary>
        /// The builder quotes values where needed, so a password containing a semicolon still gives
        /// a valid string; the credentials are stored as user ID and password.
        /// </summary>
        public SqlBaseDAL(string serverName, string databaseName, string userName, string userPassword)
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder();
            sb.DataSource = serverName;
            sb.InitialCatalog = databaseName;
            sb.UserID = userName;
            sb.Password = userPassword;
            this.ConnectionString = sb.ToString();
        }

        /// <summary>
        /// Called once, from the base Connection property; the connection is only configured here,
        /// not opened.
        /// </summary>
        protected override void InitConnection(out DbConnection connection)
        {
            connection = new SqlConnection();
            connection.ConnectionString = this.ConnectionString;
        }

        /// <summary>
        /// Returns true only when Open succeeds; otherwise the exception message is passed back in
        /// errorDescription and the result stays false.
        /// </summary>
        public override bool TestConnection(out string errorDescription)
        {
            bool result = false;
            errorDescription = "";
            //定义 SQL Server 数据库连接
            SqlConnection objConn = new SqlConnection();
            try
            {
                //设置连接字符串
                objConn.ConnectionString = this.ConnectionString;
                //跟SQL Server数据库建立连接
                objConn.Open();
                result = true;
            }
            catch (InvalidOperationException ioex)
            {
                errorDescription = ioex.Message;
            }
            catch (SqlException sex)
            {
                errorDescription = sex.Message;
            }
            catch (Exception ex)
            {
                errorDescription = ex.Message;
            }
            finally
            {
                // Runs on both paths; Close on a connection that never opened does not throw.
                objConn.Close();
            }
            return result;
        }

        /// <summary>
        /// The three shorter overloads forward to the five-argument one, using a page size of zero
        /// for no paging and a null DataSet for a new one.
        /// </summary>
        protected override DataSet SelectTable(string selectSql, string tableName)
        {
            return SelectTable(selectSql, tableName, 0, 0, null);
        }

        protected override DataSet SelectTable(string selectSql, string tableName, DataSet ds)
        {
            return SelectTable(selectSql, tableName, 0, 0, ds);
        }

        protected override DataSet SelectTable(string selectSql, string tableName, int firstIndexInPage, int pageSize)
        {
            return SelectTable(selectSql, tableName, firstIndexInPage, pageSize, null);
        }

        protected override DataSet SelectTable(string selectSql, string tableName, int firstIndexInPage, int pageSize, DataSet ds)
        {
            // A DataSet supplied by the caller is filled in place and returned, so rows can be
            // added to a table already held under tableName.
            if (ds == null)
            {
                ds = new DataSet();
            }
            //定义 SQL Server 数据库连接
            SqlConnection objConn = new SqlConnection();
            try
            {
                //设置连接字符串
                objConn.ConnectionString = this.ConnectionString;
                //跟SQL Server数据库建立连接
                objConn.Open();
                //定义一个Command类对象，用来执行命令
                SqlCommand objSQLCmd = objConn.CreateCommand();
                // The adapter below uses AddWithKey, which copies primary-key information into the
                // table schema, so a repeated fill into the same table updates rows with matching
                // keys rather than adding duplicates.
                objSQLCmd.CommandText = selectSql;
                //定义一个数据适配器(DataAdapter)类对象
                SqlDataAdapter objAdapter = new SqlDataAdapter(objSQLCmd);
                //加载DataSet对象架构（含主键）
                objAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                // Example: firstIndexInPage 20 and pageSize 10 load records 20 to 29 of the
                // result, counted from zero; a pageSize of zero loads every row.
                if (pageSize != 0)
                {
                    //当前页数据加载到 DataSet 对象中
                    objAdapter.Fill(ds, firstIndexInPage, pageSize, tableName);
                }
                else
                {
                    //全部数据加载到 DataSet 对象中
                    objAdapter.Fill(ds, tableName);
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so an empty or partly filled DataSet comes back
                // looking like a normal result.
                Console.Write("Get data from database occurred error: {0}", ex.Message);
            }
            finally
            {
                objConn.Close();
            }
            //返回DataSet
            return ds;
        }

        protected override object SelectScalarValue(string selectSql)
        {
            object obj = null;
            //定义 SQL Server 数据库连接
            SqlConnection objConn = new SqlConnection();
            try
            {
                //设置连接字符串
                objConn.ConnectionString = this.ConnectionString;
                //跟SQL Server数据库建立连接
                objConn.Open();
                SqlCommand cmd = objConn.CreateCommand();
                cmd.CommandText = selectSql;
                // Null is returned both on failure and when the query yields no rows; a database
                // NULL comes back as DBNull.Value.
                obj = cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                Console.Write("Get data from database occurred error: {0}", ex.Message);
            }
            finally
            {
                objConn.Close();
            }
            return obj;
        }

        protected override int ExecuteNonQuery(string sql)
        {
            int result = 0;
            //定义 SQL Server 数据库连接
            SqlConnection objConn = new SqlConnection();
            try
            {
                //设置连接字符串
                objConn.ConnectionString = this.ConnectionString;
                //跟SQL Server数据库建立连接
                objConn.Open();
                SqlCommand cmd = objConn.CreateCommand();
                cmd.CommandText = sql;
                // Zero is returned on failure as well as when no row is affected, so the two cases
                // look the same to the caller.
                result = cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Console.Write("Get data from database occurred error: {0}", ex.Message);
            }
            finally
            {
                objConn.Close();
            }
            return result;
        }
    }
}
