/*
 * Defines the contract for data-access classes: a subclass supplies connection creation, queries,
 * scalar reads and non-query commands. The base class keeps the connection string and one lazily
 * built connection, which OpenConnection and CloseConnection act on. The connection string must be
 * set, by constructor or property, before Connection is first read, because the connection is
 * built from it only once.
 */
using System.Data;
using System.Data.Common;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 所有数据实体DAO的抽象基类
    /// </summary>
    public abstract class AbstractBaseDAL
    {
        private string _connectionString;
        /// <summary>
        /// Created on the first read of Connection and reused after that; it is never rebuilt, so a
        /// later change to ConnectionString does not reach it.
        /// </summary>
        private DbConnection _connection;

        public abstract bool TestConnection(out string errorDescription);

        /// <summary>
        /// 初始化一个数据库连接
        /// </summary>
        /// <param name="connection">初始化后的数据库连接</param>
        protected abstract void InitConnection(out DbConnection connection);
        /// <summary>
        /// The paging overloads take a start record index and a page size, and the DataSet
        /// overloads let a caller add the table to an existing set.
        /// </summary>
        protected abstract DataSet SelectTable(string selectSql, string tableName);
        protected abstract DataSet SelectTable(string selectSql, string tableName, DataSet ds);
        protected abstract DataSet SelectTable(string selectSql, string tableName, int firstIndexInPage, int pageSize);
        protected abstract DataSet SelectTable(string selectSql, string tableName, int firstIndexInPage, int pageSize, DataSet ds);
        protected abstract object SelectScalarValue(string selectSql);

        /// <summary>
        /// 执行非查询指令，返回受影响的行数
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <returns>受影响的行数</returns>
        protected abstract int ExecuteNonQuery(string sql);

        /// <summary>
        /// 构造方法
        /// </summary>
        public AbstractBaseDAL()
        {
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="connectionString">数据库连接字符串</param>
        public AbstractBaseDAL(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        public string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value; }
        }

        /// <summary>
        /// 创建数据库连接（非公开属性）
        /// </summary>
        protected DbConnection Connection
        {
            get
            {
                if (_connection == null)
                {
                    InitConnection(out _connection);
                }
                return _connection;
            }
        }

        /// <summary>
        /// 打开数据库
        /// </summary>
        public void OpenConnection()
        {
            // Any exception from Open or from building the connection is swallowed, so a caller
            // gets no sign that the connection failed to open; CloseConnection behaves the same
            // way.
            try
            {
                Connection.Open();
            }
            catch { }
        }

        /// <summary>
        /// 关闭数据库
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                Connection.Close();
            }
            catch { }
        }
    }
}
