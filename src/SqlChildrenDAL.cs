/*
 * Data access for child records in a SQL Server table named Children, written like
 * SqlCeVisitCardsDAL. Reads compose SQL text and go through SelectTable or SelectScalarValue from
 * SqlBaseDAL. Writes build a DataTable from the schema, let SqlCommandBuilder generate the INSERT
 * or UPDATE, and save with SqlDataAdapter.Update. Write methods open the base Connection with
 * ConnectionString and close it in finally; they write caught exceptions to the console and return
 * the row count. The aliases above make DbType mean SqlDbType in this file, not
 * System.Data.DbType.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Db = System.Data.SqlClient;
using DbDal = Cyriza.WinApp.GrowthCurve.SqlBaseDAL;
using DbType = System.Data.SqlDbType;

namespace Cyriza.WinApp.GrowthCurve
{
    public class SqlChildrenDAL : SqlBaseDAL, IChildrenDAL
    {
        public SqlChildrenDAL() : base() { }
        public SqlChildrenDAL(string connectionString) : base(connectionString) { }
        /// <summary>
        /// Passes the four connection settings to the matching SqlBaseDAL constructor.
        /// </summary>
        public SqlChildrenDAL(string serverName, string databaseName, string userName, string userPassword)
            : base(serverName, databaseName, userName, userPassword)
        { }

        #region IChildrenDAL 成员

        public DataSet GetChildren(string searchFieldName, DbType searchFieldType, string searchValue, string preciseSearch)
        {
            string sql = "Select * From Children";
            // The helper returns the condition without the Where keyword. An empty result means no
            // filter, so every child row is returned.
            string whereSql = GrowthCurveHelper.GetSearchSqlWhereCondition(searchFieldName, searchFieldType, searchValue, preciseSearch);
            if (whereSql.Length > 0)
            {
                sql += " Where " + whereSql;
            }
            return SelectTable(sql, "Children");
        }

        public DataSet GetChildById(Guid id)
        {
            string sql = "Select * From Children Where chi_uId='" + id.ToString() + "'";
            return SelectTable(sql, "Children");
        }

        public int GetChildrenCount()
        {
            string sql = "Select Count(*) From Children";
            object count = SelectScalarValue(sql);
            // The unboxing cast needs the scalar to be a boxed int, which is the type Count(*)
            // returns in SQL Server.
            return (int)count;
        }

        public int AddChild(
            string number,
            string firstName,
            string lastName,
            string nickName,
            string address,
            DateTime birthDate,
            byte sex,
            byte? birthRank,
            string father,
            string mother,
            string firstFoods,
            string endBreastfeeding,
            string remark,
            out Guid id
            )
        {
            int count = 0;
            id = Guid.Empty;
            SqlConnection connection = (SqlConnection)Connection;

            try
            {
                connection.ConnectionString = ConnectionString;
                connection.Open();

                DataTable dataTable = new DataTable("Children");
                SqlCommand selectCommand = connection.CreateCommand();
                // FillSchema on this select loads only column definitions, giving the empty table
                // the named columns the assignments below need. The builder derives its INSERT
                // from the same select.
                selectCommand.CommandText = "Select * From Children";
                SqlDataAdapter dataAdapter = new SqlDataAdapter(selectCommand);
                //根据数据库表构建DataTable
                dataAdapter.FillSchema(dataTable, SchemaType.Mapped);

                SqlCommandBuilder commandBuilder = new Db.SqlCommandBuilder();
                commandBuilder.DataAdapter = dataAdapter;

                // The key is generated here and returned through id before the insert runs. If
                // Update throws, the caller gets this Guid with a count of 0.
                id = Guid.NewGuid();
                DataRow row = dataTable.NewRow();
                row["chi_uId"] = id;
                // Optional strings that are null are stored as DBNull. lastName and nickName are
                // assigned as given, without that mapping.
                row["chi_sNumber"] = number != null ? number : Convert.DBNull;
                row["chi_sFirstName"] = firstName != null ? firstName : Convert.DBNull;
                row["chi_sLastName"] = lastName;
                // The full name is the last name followed directly by the first name, with no
                // separator: "Li" and "Ming" give "LiMing". A null first name leaves just the last
                // name, and a null last name adds nothing because string concatenation treats null
                // as empty.
                row["chi_sName"] = lastName + (firstName != null ? firstName : "");
                row["chi_sNickName"] = nickName;
                row["chi_sAddress"] = (address != null ? address : Convert.DBNull);
                row["chi_dBirthDate"] = birthDate;
                row["chi_iSex"] = sex;
                // The nullable byte is stored as its boxed byte value when present, else as
                // DBNull.
                row["chi_iBirthRank"] = (birthRank != null ? birthRank : Convert.DBNull);
                row["chi_sFather"] = (father != null ? father : Convert.DBNull);
                row["chi_sMother"] = (mother != null ? mother : Convert.DBNull);
                row["chi_sFirstFoods"] = (firstFoods != null ? firstFoods : Convert.DBNull);
                row["chi_sEndBreastfeeding"] = (endBreastfeeding != null ? endBreastfeeding : Convert.DBNull);
                row["chi_sRemark"] = (remark != null ? remark : Convert.DBNull);
                dataTable.Rows.Add(row);

                // Only the one Added row is saved, so a successful call returns 1.
                count = dataAdapter.Update(dataTable);
            }
            catch (Exception ex)
            {
                string message = String.Format("Add Children from database occurred error: {0}", ex.Message);
                Console.Write(message);
            }
            finally
            {
                connection.Close();
            }

            return count;
        }

        public int UpdateChild(
            string number,
            string firstName,
            string lastName,
            string nickName,
            string address,
            DateTime birthDate,
            byte sex,
            byte? birthRank,
            string father,
            string mother,
            string firstFoods,
            string endBreastfeeding,
            string remark,
            string imageName,
            Guid id)
        {
            // Update-only form: createIfNoExists false makes a missing id a no-op that returns 0.
            return UpdateChild(
                number, firstName, lastName, nickName, address, birthDate, sex, birthRank,
                father, mother, firstFoods, endBreastfeeding, remark, imageName, id, false);
        }

        public int UpdateChild(
            string number,
            string firstName,
            string lastName,
            string nickName,
            string address,
            DateTime birthDate,
            byte sex,
            byte? birthRank,
            string father,
            string mother,
            string firstFoods,
            string endBreastfeeding,
            string remark,
            string imageName,
            Guid id,
            bool createIfNoExists)
        {
            int count = 0;
            SqlConnection connection = (SqlConnection)Connection;

            try
            {
                connection.ConnectionString = ConnectionString;
                connection.Open();

                DataTable dataTable = new DataTable("Children");
                SqlCommand selectCommand = connection.CreateCommand();
                // The key is bound as a UniqueIdentifier parameter rather than inlined. Loading
                // the current row first lets the builder generate an UPDATE for it.
                selectCommand.CommandText = "Select * From Children Where chi_uId = @original_chi_uId";
                selectCommand.Parameters.Add(
                    new SqlParameter("@original_chi_uId", SqlDbType.UniqueIdentifier, 0, ParameterDirection.Input, false,
                    ((byte)(0)), ((byte)(0)), "chi_uId", DataRowVersion.Current, null));
                selectCommand.Parameters[0].Value = id;
                SqlDataAdapter dataAdapter = new SqlDataAdapter(selectCommand);
                //根据数据库表构建DataTable
                dataAdapter.FillSchema(dataTable, SchemaType.Mapped);
                //先获取当前的记录
                dataAdapter.Fill(dataTable);

                // If no row is stored and createIfNoExists is false, the method returns 0 here;
                // finally still closes the connection.
                if (dataTable.Rows.Count == 0 && !createIfNoExists)
                {
                    return count;
                }

                SqlCommandBuilder commandBuilder = new Db.SqlCommandBuilder();
                commandBuilder.DataAdapter = dataAdapter;

                DataRow row;//要修改的数据
                if (dataTable.Rows.Count > 0)
                {
                    row = dataTable.Rows[0];
                }
                else
                {
                    // NewRow leaves the row detached, so Rows.Count is still 0 at the check below,
                    // which adds the row and makes Update issue an INSERT. Only this new row gets
                    // its key set.
                    row = dataTable.NewRow();
                    row["chi_uId"] = id;
                }
                row["chi_sNumber"] = number != null ? number : Convert.DBNull;
                row["chi_sFirstName"] = firstName != null ? firstName : Convert.DBNull;
                row["chi_sLastName"] = lastName;
                row["chi_sName"] = lastName + (firstName != null ? firstName : "");
                row["chi_sNickName"] = nickName;
                row["chi_sAddress"] = (address != null ? address : Convert.DBNull);
                row["chi_dBirthDate"] = birthDate;
                row["chi_iSex"] = sex;
                row["chi_iBirthRank"] = (birthRank != null ? birthRank : Convert.DBNull);
                row["chi_sFather"] = (father != null ? father : Convert.DBNull);
                row["chi_sMother"] = (mother != null ? mother : Convert.DBNull);
                row["chi_sFirstFoods"] = (firstFoods != null ? firstFoods : Convert.DBNull);
                row["chi_sEndBreastfeeding"] = (endBreastfeeding != null ? endBreastfeeding : Convert.DBNull);
                row["chi_sRemark"] = (remark != null ? remark : Convert.DBNull);
                // Unlike AddChild, the update also writes chi_sImageName, so a null imageName sets
                // any stored image name to DBNull.
                row["chi_sImageName"] = (imageName != null ? imageName : Convert.DBNull);
                //如果是创建行改行，需要添加到DataTable中
                if (dataTable.Rows.Count == 0)
                {
                    dataTable.Rows.Add(row);
                }

                //修改完后更新
                count = dataAdapter.Update(dataTable);
            }
            catch (Exception ex)
            {
                string message = String.Format("Update Children from database occurred error: {0}", ex.Message);
                Console.Write(message);
            }
            finally
            {
                connection.Close();
            }

            return count;
        }

        public int DeleteChild(Guid id)
        {
            int count = 0;
            SqlConnection connection = (SqlConnection)Connection;

            try
            {
                connection.ConnectionString = ConnectionString;
                connection.Open();

                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.DeleteCommand = connection.CreateCommand();
                dataAdapter.DeleteCommand.CommandText = "Delete From Children Where chi_uId = @original_chi_uId";
                dataAdapter.DeleteCommand.Parameters.Add(
                    new SqlParameter("@original_chi_uId", SqlDbType.UniqueIdentifier, 0, ParameterDirection.Input, false,
                    ((byte)(0)), ((byte)(0)), "chi_uId", DataRowVersion.Current, null));
                dataAdapter.DeleteCommand.Parameters[0].Value = id;

                // The adapter only holds the DELETE command, which runs directly. The result is
                // the number of deleted rows, 0 when no child matches or an error was caught.
                count = dataAdapter.DeleteCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                string message = String.Format("Delete Children from database occurred error: {0}", ex.Message);
                Console.Write(message);
            }
            finally
            {
                connection.Close();
            }

            return count;
        }

        public int ChildExists(Guid id)
        {
            // Returns the count of rows with this key rather than a bool, so any value above 0
            // means the child exists.
            string sql = "Select Count(*) From Children Where chi_uId='" + id.ToString() + "'";
            return (int)SelectScalarValue(sql);
        }

        #endregion
    }
}
