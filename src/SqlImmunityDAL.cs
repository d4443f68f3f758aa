/*
 * Manages vaccination plans and each child's vaccination records in SQL Server. PlannedImmunity
 * rows hold the plans, grouped by the PI_iPlanned type and ordered by PI_iIndex within a type;
 * Relation_PI_CHI rows record, for one child, whether a plan is done, when, and a remark. Reads go
 * through the base SelectTable with a left join, so every plan of the requested scope is listed
 * whether or not the child has a record. Writes open the Connection object inherited from the base
 * class, load the schema or target row through a SqlDataAdapter, let a SqlCommandBuilder generate
 * the INSERT or UPDATE, and close the connection in finally.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 针对Microsoft SQL Server的IImmunityDAL接口实现类。
    /// </summary>
    public class SqlImmunityDAL : SqlBaseDAL, IImmunityDAL
    {
        #region Constructors
        /// <summary>
        /// 无参数的构造函数。
        /// 如果是Web应用程序使用此构造函数，数据库服务器名，数据库名，用户名及密码需写在Web.config中。
        /// 如果是Windows应用程序使用此构造函数，数据库服务器名，数据库名，用户名及密码需写在App.config中。
        /// </summary>
        public SqlImmunityDAL()
        {

        }

        /// <summary>
        /// 包含一个连接数据库参数的构造函数。
        /// </summary>
        /// <param name="connectionString">连接数据库的参数。</param>
        public SqlImmunityDAL(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// 包含数据库服务器名，数据库名，用户名及密码参数的构造函数。
        /// </summary>
        /// <param name="serverName">数据库服务器名</param>
        /// <param name="databaseName">数据库名</param>
        /// <param name="userName">用户名</param>
        /// <param name="userPassword">密码</param>
        public SqlImmunityDAL(string serverName, string databaseName, string userName, string userPassword)
            : base(serverName, databaseName, userName, userPassword)
        {
        }
        #endregion

        #region IImmunityDAL Members
        /// <summary>
        /// 获取指定儿童已计划免疫疫苗计划及免疫情况。
        /// </summary>
        /// <param name="childId">儿童Id</param>
        /// <returns>已计划免疫疫苗计划及免疫情况</returns>
        public DataSet GetPlannedImmunityByChildID(Guid childId)
        {
            // The child filter sits inside the joined subquery, so plans with no record for this
            // child still appear with their RE columns null; moving it to an outer WHERE would
            // drop them.
            string selectSql = "Select IM.*, RE.* From PlannedImmunity IM Left Outer Join (Select * From Relation_PI_CHI Where Chi_uId='" + childId.ToString() + "') RE On IM.PI_uId = RE.PI_uId";

            return SelectTable(selectSql, "Immunity");
        }

        /// <summary>
        /// 获取指定儿童指定计划类型的已计划免疫疫苗计划及免疫情况。
        /// </summary>
        /// <param name="childId">儿童Id</param>
        /// <param name="planned">计划类型：免疫规划=0，扩大免疫规划=1</param>
        /// <returns>指定计划类型的已计划免疫疫苗计划及免疫情况</returns>
        public DataSet GetPlannedImmunityByChildID(Guid childId, int planned)
        {
            // The plan-type filter applies to the plan side only; example: planned 1 returns every
            // type-1 plan, each with this child's record or nulls.
            string selectSql = "Select IM.*, RE.* From PlannedImmunity IM Left Outer Join (Select * From Relation_PI_CHI Where Chi_uId='" + childId.ToString() + "') RE On IM.PI_uId = RE.PI_uId Where IM.PI_iPlanned=" + planned.ToString();

            return SelectTable(selectSql, "Immunity");
        }

        /// <summary>
        /// 添加疫苗计划。
        /// </summary>
        /// <param name="planAge">计划月龄</param>
        /// <param name="name">疫苗名称</param>
        /// <param name="times">剂(次)数</param>
        /// <param name="diseases">预防疾病</param>
        /// <param name="prompt">提示</param>
        /// <param name="planned">计划类型：免疫规划=0，扩大免疫规划=1</param>
        /// <param name="isDefault">是否为默认</param>
        /// <param name="id">新记录的Id</param>
        /// <param name="index">新记录的显示顺序</param>
        /// <returns>影响记录数</returns>
        public int AddImmunity(string planAge, string name, string times, string diseases, string prompt, int planned, int isDefault, out Guid id, out int index)
        {
            int affectedCount = 0;

            id = Guid.Empty;
            // index starts at 1 and becomes the current maximum for the same plan type plus one;
            // example: a maximum of 7 gives 8, while no plans of that type (DBNull) or a failed
            // query (null) leave it at 1.
            index = 1;

            string selectSql = "Select Max(PI_iIndex) From PlannedImmunity Where PI_iPlanned=" + planned.ToString();
            object obj = SelectScalarValue(selectSql);
            if (obj != null && obj != DBNull.Value)
            {
                // int.Parse on the scalar's text converts whatever numeric type the MAX query
                // returns.
                index = (int.Parse(obj.ToString()) + 1);
            }

            // Connection comes from the base class and is cast to SqlConnection, so its concrete
            // type must be SqlConnection.
            SqlConnection conn = (SqlConnection)this.Connection;
            try
            {
                conn.ConnectionString = this.ConnectionString;
                conn.Open();

                DataTable table = new DataTable("PlannedImmunity");

                SqlCommand cmd = conn.CreateCommand();
                // The unfiltered SELECT only feeds FillSchema, giving the column layout and key
                // the command builder needs to produce the INSERT.
                cmd.CommandText = "Select * From PlannedImmunity";
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.FillSchema(table, SchemaType.Mapped);

                SqlCommandBuilder cb = new SqlCommandBuilder();
                cb.DataAdapter = da;

                // id is set before the row is saved, so when Update fails the caller still gets
                // the new Guid alongside a count of 0; check the count.
                id = Guid.NewGuid();
                DataRow row = table.NewRow();
                row["PI_uId"] = id;
                // A null plan age, dose count or prompt is stored as DBNull; name and diseases are
                // assigned as given.
                row["PI_sPlanAge"] = (planAge == null) ? (object)DBNull.Value : planAge;
                row["PI_iIndex"] = index;
                row["PI_sName"] = name;
                row["PI_sTimes"] = (times == null) ? (object)DBNull.Value : times;
                row["PI_sDiseases"] = diseases;
                row["PI_sPrompt"] = (prompt == null) ? (object)DBNull.Value : prompt;
                row["PI_iPlanned"] = planned;
                row["PI_iDefault"] = isDefault;
                table.Rows.Add(row);

                affectedCount = da.Update(table);
            }
            catch (Exception ex)
            {
                Console.Write("Add PlannedImmunity to database occurred error: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return affectedCount;
        }

        /// <summary>
        /// 修改疫苗计划。
        /// </summary>
        /// <param name="planAge">计划月龄</param>
        /// <param name="name">疫苗名称</param>
        /// <param name="times">剂(次)数</param>
        /// <param name="diseases">预防疾病</param>
        /// <param name="prompt">提示</param>
        /// <param name="planned">计划类型：免疫规划=0，扩大免疫规划=1</param>
        /// <param name="isDefault">是否为默认</param>
        /// <param name="id">记录Id</param>
        /// <returns>影响记录数</returns>
        public int UpdateImmunity(string planAge, string name, string times, string diseases, string prompt, byte planned, byte isDefault, Guid id)
        {
            // Delegates with createIfNoExists false, so an id with no row returns 0 and nothing is
            // written.
            return UpdateImmunity(planAge, name, times, diseases, prompt, planned, isDefault, id, false);
        }

        /// <summary>
        /// 修改疫苗计划。
        /// </summary>
        /// <param name="planAge">计划月龄</param>
        /// <param name="name">疫苗名称</param>
        /// <param name="times">剂(次)数</param>
        /// <param name="diseases">预防疾病</param>
        /// <param name="prompt">提示</param>
        /// <param name="planned">计划类型：免疫规划=0，扩大免疫规划=1</param>
        /// <param name="isDefault">是否为默认</param>
        /// <param name="id">记录Id</param>
        /// <param name="createIfNoExists">如果无记录，是否需要新创建一条</param>
        /// <returns>影响记录数</returns>
        public int UpdateImmunity(string planAge, string name, string times, string diseases, string prompt, byte planned, byte isDefault, Guid id, bool createIfNoExists)
        {
            int affectedCount = 0;
            // index is used only when a new row is created. It becomes the type's maximum plus
            // one, or stays 0 when that type has no plans, unlike AddImmunity, which starts at 1;
            // example: a maximum of 3 gives 4.
            int index = 0;
            if (createIfNoExists)
            {
                string selectSql = "Select Max(PI_iIndex) From PlannedImmunity Where PI_iPlanned=" + planned.ToString();
                object obj = SelectScalarValue(selectSql);
                if (obj != null && obj != DBNull.Value)
                {
                    index = (int.Parse(obj.ToString()) + 1);
                }
            }

            SqlConnection conn = (SqlConnection)this.Connection;
            try
            {
                conn.ConnectionString = this.ConnectionString;
                conn.Open();

                DataTable table = new DataTable("PlannedImmunity");

                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "Select * From PlannedImmunity Where PI_uId = @original_pi_uId";
                cmd.Parameters.Add(new SqlParameter("@original_pi_uId", SqlDbType.UniqueIdentifier, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "PI_uId", DataRowVersion.Current, null));
                cmd.Parameters[0].Value = id;

                SqlDataAdapter da = new SqlDataAdapter(cmd);
                // FillSchema then Fill loads the matching row with key information, which the
                // command builder needs for an UPDATE keyed on PI_uId.
                da.FillSchema(table, SchemaType.Mapped);
                da.Fill(table);

                if (table.Rows.Count == 0 && !createIfNoExists)
                {
                    // Returning here still runs finally, which closes the connection.
                    return affectedCount;
                }

                SqlCommandBuilder cb = new SqlCommandBuilder();
                cb.DataAdapter = da;

                DataRow row;
                // An existing row keeps its PI_uId and PI_iIndex, so editing a plan does not move
                // it in the list; only a new row gets the id passed in and the computed index.
                if (table.Rows.Count > 0)
                {
                    row = table.Rows[0];
                }
                else
                {
                    row = table.NewRow();
                    row["PI_uId"] = id;
                    row["PI_iIndex"] = index;
                }
                row["PI_sPlanAge"] = (planAge == null) ? (object)DBNull.Value : planAge;
                row["PI_sName"] = name;
                row["PI_sTimes"] = (times == null) ? (object)DBNull.Value : times;
                row["PI_sDiseases"] = diseases;
                row["PI_sPrompt"] = (prompt == null) ? (object)DBNull.Value : prompt;
                row["PI_iPlanned"] = planned;
                row["PI_iDefault"] = isDefault;
                // The new row is not yet in the table, so the count is still 0 here exactly when a
                // row was created; adding it makes Update send an INSERT, while a found row gets
                // an UPDATE.
                if (table.Rows.Count == 0)
                {
                    table.Rows.Add(row);
                }

                affectedCount = da.Update(table);
            }
            catch (Exception ex)
            {
                Console.Write("Update PlannedImmunity from database occurred error: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return affectedCount;
        }

        /// <summary>
        /// 删除疫苗计划。
        /// </summary>
        /// <param name="id">记录Id</param>
        /// <returns>影响记录数</returns>
        public int DeleteImmunity(Guid id)
        {
            int affectedCount = 0;
            SqlConnection conn = (SqlConnection)this.Connection;
            try
            {
                conn.ConnectionString = this.ConnectionString;
                conn.Open();

                // The adapter only holds the command, which is run directly; the count is 0 when
                // no plan has this id.
                SqlDataAdapter da = new SqlDataAdapter();
                da.DeleteCommand = conn.CreateCommand();
                da.DeleteCommand.CommandText = "Delete From PlannedImmunity Where PI_uId = @original_pi_uId";
                da.DeleteCommand.Parameters.Add(new SqlParameter("@original_pi_uId", SqlDbType.UniqueIdentifier, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "pi_uId", DataRowVersion.Current, null));
                da.DeleteCommand.Parameters[0].Value = id;
                affectedCount = da.DeleteCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Console.Write("Delete PlannedImmunity from database occurred error: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return affectedCount;
        }

        /// <summary>
        /// 更新疫苗免疫情况。
        /// </summary>
        /// <param name="piId">已计划免疫疫苗Id</param>
        /// <param name="chiId">儿童Id</param>
        /// <param name="done">是否已完成</param>
        /// <param name="doneDate">完成日期</param>
        /// <param name="remark">备注</param>
        /// <param name="id">关联记录Id</param>
        /// <returns>影响记录数</returns>
        public int UpdateImmunityRelation(Guid piId, Guid chiId, byte done, DateTime? doneDate, string remark, out Guid id)
        {
            // id stays Guid.Empty if an error occurs before the record is found or created.
            int affectedCount = 0;
            id = Guid.Empty;

            SqlConnection conn = (SqlConnection)this.Connection;
            try
            {
                conn.ConnectionString = this.ConnectionString;
                conn.Open();

                DataTable table = new DataTable("Relation_PI_CHI");

                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "Select * From Relation_PI_CHI Where PI_uId = @original_pi_uId And chi_uId=@original_chi_uId";
                cmd.Parameters.Add(new SqlParameter("@original_pi_uId", SqlDbType.UniqueIdentifier, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "PI_uId", DataRowVersion.Current, null));
                cmd.Parameters.Add(new SqlParameter("@original_chi_uId", SqlDbType.UniqueIdentifier, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "chi_uId", DataRowVersion.Current, null));
                cmd.Parameters[0].Value = piId;
                cmd.Parameters[1].Value = chiId;

                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.FillSchema(table, SchemaType.Mapped);
                da.Fill(table);

                SqlCommandBuilder cb = new SqlCommandBuilder();
                cb.DataAdapter = da;

                // Records are matched on the plan and child pair. With no match, a new RPC_uId is
                // generated and the row added; otherwise the existing RPC_uId is kept and returned
                // through id.
                DataRow row = null;
                if (table.Rows.Count == 0)
                {
                    id = Guid.NewGuid();
                    row = table.NewRow();
                    row["RPC_uId"] = id;
                    table.Rows.Add(row);
                }
                else
                {
                    row = table.Rows[0];
                    id = (Guid)row["RPC_uId"];
                }

                row["PI_uId"] = piId;
                row["chi_uId"] = chiId;
                row["RPC_iDone"] = done;
                // Both null and DateTime.MinValue mean no completion date and are stored as
                // DBNull.
                row["RPC_dDoneDate"] = ((doneDate == null || doneDate == DateTime.MinValue) ?
                    (object)DBNull.Value : doneDate.Value);
                row["RPC_sRemark"] = (remark == null) ? (object)DBNull.Value : remark;

                // Update sends an INSERT for the added row or an UPDATE for the found one,
                // returning 1 when a row is written.
                affectedCount = da.Update(table);
            }
            catch (Exception ex)
            {
                Console.Write("Update Relation_PI_CHI from database occurred error: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return affectedCount;
        }

        /// <summary>
        /// 调整免疫列表项的顺序。
        /// </summary>
        /// <param name="first">第一个免疫列表项Id</param>
        /// <param name="firstIndex">第一个免疫列表项的当前显示顺序</param>
        /// <param name="second">第二个免疫列表项Id</param>
        /// <param name="secondIndex">第二个免疫列表项的当前显示顺序</param>
        /// <returns>影响记录数</returns>
        public int ChangeImmunityIndex(Guid first, int firstIndex, Guid second, int secondIndex)
        {
            int affectedCount = 0;

            SqlConnection conn = (SqlConnection)this.Connection;
            try
            {
                conn.ConnectionString = this.ConnectionString;
                conn.Open();

                SqlCommand cmd = conn.CreateCommand();
                // The two rows swap positions: first takes secondIndex and second takes
                // firstIndex. Example: A at 2 and B at 3 end with A at 3 and B at 2.
                string updateSql = "Update PlannedImmunity Set PI_iIndex=" + secondIndex.ToString() + " Where PI_uId='" + first.ToString() + "'";
                cmd.CommandText = updateSql;
                affectedCount = cmd.ExecuteNonQuery();

                updateSql = "Update PlannedImmunity Set PI_iIndex=" + firstIndex.ToString() + " Where PI_uId='" + second.ToString() + "'";
                cmd.CommandText = updateSql;
                // affectedCount holds only the second statement's count. The updates run as
                // separate commands, so if the second throws, the first stays applied and the
                // method returns 0.
                affectedCount = cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                affectedCount = 0;
                Console.Write("Change immunity index from database occurred error: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
            }
            return affectedCount;
        }
        #endregion
    }
}
