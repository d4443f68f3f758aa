/*
 * Data access for the Children table in a SQL Server Compact database, built on the connection,
 * connection string and select helpers of SqlCeBaseDAL. Reads pass SQL text to SelectTable or
 * SelectScalarValue, and searches append a WHERE clause built by GrowthCurveHelper. Add and update
 * load the table schema into a DataTable, fill a row from the arguments and let a command builder
 * generate the write. Delete runs a parameterized command directly. Each write opens the shared
 * connection, closes it in finally, writes any error to the console and returns the affected row
 * count, which stays 0 on failure.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlServerCe;

namespace Cyriza.WinApp.GrowthCurve
{
    public class SqlCeChildrenDAL : SqlCeBaseDAL, IChildrenDAL
    {
        public SqlCeChildrenDAL()
        { 
        }

        public SqlCeChildrenDAL(string connectionString) : base(connectionString)
        {
        }

        public DataSet GetChildren(string searchFieldName, SqlDbType searchFieldType, string searchValue, string preciseSearch)
        {
            string sql = "Select * From Children";
            string searchCondition = GrowthCurveHelper.GetSearchSqlWhereCondition(searchFieldName, searchFieldType, searchValue, preciseSearch);
            // An empty condition selects every child.
            if (searchCondition.Length > 0)
            {
                sql += " Where " + searchCondition;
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
            object result = SelectScalarValue(sql);
            // The scalar is cast straight to int, so a null result would make the cast throw.
            return (int)result;
        }

        public int AddChild(string number, string firstName, string lastName, string nickName, string address,
            DateTime birthDate, byte sex, byte? birthRank, string father, string mother, string firstFoods,
            string endBreastfeeding, string remark, out Guid id)
        {
            // Callers should check the returned count. The id is Guid.Empty if a failure comes
            // before a new id is made, but holds an unsaved id if the failure comes after.
            id = Guid.Empty;
            int rows = 0;
            SqlCeConnection conn = (SqlCeConnection)Connection;
            try
            {
                conn.ConnectionString = ConnectionString;
                conn.Open();
                DataTable table = new DataTable("Children");

                SqlCeCommand cmdSelect = conn.CreateCommand();
                cmdSelect.CommandText = "Select * From Children";
                SqlCeDataAdapter daChildren = new SqlCeDataAdapter(cmdSelect);
                // FillSchema loads only the column layout, so the table starts empty and Update
                // issues a single insert.
                daChildren.FillSchema(table, SchemaType.Mapped);

                // The builder generates the insert command from the adapter's select text when
                // Update runs.
                SqlCeCommandBuilder builder = new SqlCeCommandBuilder();
                builder.DataAdapter = daChildren;

                id = Guid.NewGuid();

                DataRow row = table.NewRow();
                row["chi_uId"] = id;
                // Null optional arguments are stored as DBNull, while lastName and nickName are
                // written as given. No image name is written here, because only UpdateChild sets
                // chi_sImageName.
                row["chi_sNumber"] = number != null ? number : (object)DBNull.Value;
                row["chi_sFirstName"] = firstName != null ? firstName : (object)DBNull.Value;
                row["chi_sLastName"] = lastName;
                // The full name joins the last and first name with no separator. For example, last
                // "Li" and first "Ming" give "LiMing", and a null first name gives "Li".
                row["chi_sName"] = lastName + (firstName != null ? firstName : "");
                row["chi_sNickName"] = nickName;
                row["chi_sAddress"] = address != null ? address : (object)DBNull.Value;
                row["chi_dBirthDate"] = birthDate;
                row["chi_iSex"] = sex;
                row["chi_iBirthRank"] = birthRank != null ? birthRank : (object)DBNull.Value;
                row["chi_sFather"] = father != null ? father : (object)DBNull.Value;
                row["chi_sMother"] = mother != null ? mother : (object)DBNull.Value;
                row["chi_sFirstFoods"] = firstFoods != null ? firstFoods : (object)DBNull.Value;
                row["chi_sEndBreastfeeding"] = endBreastfeeding != null ? endBreastfeeding : (object)DBNull.Value;
                row["chi_sRemark"] = remark != null ? remark : (object)DBNull.Value;

                table.Rows.Add(row);
                rows = daChildren.Update(table);
            }
            catch (Exception ex)
            {
                Console.Write("Add Children from database occurred error: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return rows;
        }

        public int UpdateChild(string number, string firstName, string lastName, string nickName, string address,
            DateTime birthDate, byte sex, byte? birthRank, string father, string mother, string firstFoods,
            string endBreastfeeding, string remark, string imageName, Guid id)
        {
            // This overload passes createIfNoExists as false, so it only changes a child that
            // already exists.
            return UpdateChild(number, firstName, lastName, nickName, address, birthDate, sex, birthRank, father, mother,
                firstFoods, endBreastfeeding, remark, imageName, id, false);
        }

        public int UpdateChild(string number, string firstName, string lastName, string nickName, string address,
            DateTime birthDate, byte sex, byte? birthRank, string father, string mother, string firstFoods,
            string endBreastfeeding, string remark, string imageName, Guid id, bool createIfNoExists)
        {
            int rows = 0;
            SqlCeConnection conn = (SqlCeConnection)Connection;
            try
            {
                conn.ConnectionString = ConnectionString;
                conn.Open();
                DataTable table = new DataTable("Children");

                SqlCeCommand cmdSelect = conn.CreateCommand();
                cmdSelect.CommandText = "Select * From Children Where chi_uId = @original_chi_uId";
                // The id is bound as a UniqueIdentifier parameter mapped to the chi_uId column.
                cmdSelect.Parameters.Add(new SqlCeParameter("@original_chi_uId", SqlDbType.UniqueIdentifier,
                    0, ParameterDirection.Input, false, 0, 0, "chi_uId", DataRowVersion.Current, null));
                cmdSelect.Parameters[0].Value = id;
                SqlCeDataAdapter daChildren = new SqlCeDataAdapter(cmdSelect);
                daChildren.FillSchema(table, SchemaType.Mapped);
                daChildren.Fill(table);
                // With no matching row and createIfNoExists false, this returns 0 before anything
                // is written, and the finally block still closes the connection.
                if (table.Rows.Count == 0 && !createIfNoExists)
                    return rows;

                SqlCeCommandBuilder builder = new SqlCeCommandBuilder();
                builder.DataAdapter = daChildren;

                DataRow row;
                // An existing row is changed in place, so Update issues an update. Otherwise a new
                // row with the given id is built, and Update inserts it.
                if (table.Rows.Count > 0)
                {
                    row = table.Rows[0];
                }
                else
                {
                    row = table.NewRow();
                    row["chi_uId"] = id;
                }
                row["chi_sNumber"] = number != null ? number : (object)DBNull.Value;
                row["chi_sFirstName"] = firstName != null ? firstName : (object)DBNull.Value;
                row["chi_sLastName"] = lastName;
                row["chi_sName"] = lastName + (firstName != null ? firstName : "");
                row["chi_sNickName"] = nickName;
                row["chi_sAddress"] = address != null ? address : (object)DBNull.Value;
                row["chi_dBirthDate"] = birthDate;
                row["chi_iSex"] = sex;
                row["chi_iBirthRank"] = birthRank != null ? birthRank : (object)DBNull.Value;
                row["chi_sFather"] = father != null ? father : (object)DBNull.Value;
                row["chi_sMother"] = mother != null ? mother : (object)DBNull.Value;
                row["chi_sFirstFoods"] = firstFoods != null ? firstFoods : (object)DBNull.Value;
                row["chi_sEndBreastfeeding"] = endBreastfeeding != null ? endBreastfeeding : (object)DBNull.Value;
                row["chi_sRemark"] = remark != null ? remark : (object)DBNull.Value;
                row["chi_sImageName"] = imageName != null ? imageName : (object)DBNull.Value;
                // Only a newly built row needs adding, because a filled row is already in the
                // table.
                if (table.Rows.Count == 0)
                    table.Rows.Add(row);

                rows = daChildren.Update(table);
            }
            catch (Exception ex)
            {
                Console.Write("Update Children from database occurred error: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
            }
            return rows;
        }

        public int DeleteChild(Guid id)
        {
            int rows = 0;
            SqlCeConnection conn = (SqlCeConnection)Connection;
            try
            {
                conn.ConnectionString = ConnectionString;
                conn.Open();
                SqlCeDataAdapter daChildren = new SqlCeDataAdapter();
                daChildren.DeleteCommand = conn.CreateCommand();
                daChildren.DeleteCommand.CommandText = "Delete From Children Where chi_uId = @original_chi_uId";
                daChildren.DeleteCommand.Parameters.Add(new SqlCeParameter("@original_chi_uId", SqlDbType.UniqueIdentifier,
                    0, ParameterDirection.Input, false, 0, 0, "chi_uId", DataRowVersion.Current, null));
                daChildren.DeleteCommand.Parameters[0].Value = id;
                // The delete runs directly rather than through Update and returns the number of
                // deleted rows, which is 0 when no child has this id.
                rows = daChildren.DeleteCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Console.Write("Delete Children from database occurred error: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
            }
            return rows;
        }

        public int ChildExists(Guid id)
        {
            string sql = "Select Count(*) From Children Where chi_uId='" + id.ToString() + "'";
            // Returns the count of rows with this id, so 0 means the child does not exist.
            return (int)SelectScalarValue(sql);
        }
    }
}
