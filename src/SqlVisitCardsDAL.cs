/*
 * Reads and writes the Visitcard table on SQL Server for IVisitCardsDAL, on top of SqlBaseDAL's
 * Connection, ConnectionString and SelectTable. Reads return DataSets whose table is named
 * Visitcard. Add, update and delete each open the connection from this.Connection and close it in
 * finally. They return the number of affected rows, 0 on no match or on any error, printing errors
 * to the console instead of throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 基于 Sql Server 数据库的访问看图卡片表数据访问类。
    /// </summary>
    public class SqlVisitCardsDAL : SqlBaseDAL, IVisitCardsDAL
    {
        /// <summary>
        /// 初始化 <see cref="Cyriza.WinApp.GrowthCurve.SqlVisitCardsDAL"/> 类的新实例。
        /// </summary>
        public SqlVisitCardsDAL() : base() { }

        /// <summary>
        /// 使用指定的数据库连接字符串初始化 <see cref="Cyriza.WinApp.GrowthCurve.SqlVisitCardsDAL"/> 类的新实例。
        /// </summary>
        /// <param name="connectionString">数据库连接字符串。</param>
        public SqlVisitCardsDAL(string connectionString) : base(connectionString) { }

        /// <summary>
        /// 使用指定的数据库服务器信息初始化 <see cref="Cyriza.WinApp.GrowthCurve.SqlVisitCardsDAL"/> 类的新实例。
        /// </summary>
        /// <param name="serverName">数据库服务器名。</param>
        /// <param name="databaseName">数据库名。</param>
        /// <param name="userName">登陆用户名。</param>
        /// <param name="userPassword">登陆密码。</param>
        public SqlVisitCardsDAL(string serverName, string databaseName, string userName, string userPassword)
            : base(serverName, databaseName, userName, userPassword) { }

        /// <summary>
        /// 根据儿童标识获取看图卡片记录。
        /// </summary>
        /// <param name="id">儿童标识。</param>
        /// <returns>返回看图卡片结果集。</returns>
        public DataSet GetVisitCardsByChildId(Guid id)
        {
            // The id goes into the SQL text as its string form inside quotes, which SQL Server
            // converts to uniqueidentifier; the result table is named Visitcard, the name
            // ExportChildModel looks up.
            string selectCommandText = "Select * From Visitcard Where chi_uId='" + id.ToString() + "'";
            return this.SelectTable(selectCommandText, "Visitcard");
        }

        /// <summary>
        /// 根据记录标识获取看图卡片记录。
        /// </summary>
        /// <param name="id">记录标识。</param>
        /// <returns>返回看图卡片结果集。</returns>
        public DataSet GetVisitCardById(Guid id)
        {
            string selectCommandText = "Select * From Visitcard Where vc_uId='" + id.ToString() + "'";
            return this.SelectTable(selectCommandText, "Visitcard");
        }

        /// <summary>
        /// 添加看图卡片记录。
        /// </summary>
        /// <param name="childId">儿童标识。</param>
        /// <param name="measureDate">测量日期。</param>
        /// <param name="weight">体重。</param>
        /// <param name="height">身高。</param>
        /// <param name="hc">头围。</param>
        /// <param name="ac">上臂围。</param>
        /// <param name="tsf">三头肌皮厚。</param>
        /// <param name="ssf">肩胛下皮厚。</param>
        /// <param name="isStanding">直立标志。</param>
        /// <param name="isOedema">水肿标志。</param>
        /// <param name="remark">对该次看图的描述。</param>
        /// <param name="id">记录标识。</param>
        /// <returns>返回添加结果， 0 表示失败，非 0 成功。</returns>
        public int AddVisitCard(Guid childId, DateTime measureDate, double? weight,
            double? height, double? hc, double? ac, double? tsf, double? ssf,
            byte isStanding, byte isOedema, string remark, out Guid id)
        {
            int ret = 0;
            id = Guid.Empty;
            // Assigning ConnectionString throws if the connection is already open, so each method
            // depends on the previous call's finally having closed it.
            SqlConnection conn = (SqlConnection)this.Connection;
            try
            {
                conn.ConnectionString = ConnectionString;
                conn.Open();

                // The table name is only local; the insert target comes from the Select * command
                // text.
                DataTable tableVisitCards = new DataTable("Visitcard");
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "Select * From Visitcard";
                SqlDataAdapter adpt = new SqlDataAdapter(cmd);
                // FillSchema gives the empty table the column layout without fetching rows, and
                // SqlCommandBuilder derives the INSERT from the same Select * command when Update
                // runs.
                adpt.FillSchema(tableVisitCards, SchemaType.Mapped);
                SqlCommandBuilder builder = new SqlCommandBuilder();
                builder.DataAdapter = adpt;

                // id is assigned before the insert is tried, so on failure the out value can still
                // be this new Guid while the return is 0; only a non-zero return means the row was
                // stored.
                id = System.Guid.NewGuid();
                // 装载数据行
                DataRow row = tableVisitCards.NewRow();
                row["vc_uId"] = id;
                row["chi_uId"] = childId;
                row["vc_dMeasureDate"] = measureDate;
                // A missing value is stored as DBNull; a present value boxes to a plain double.
                row["vc_nWeight"] = weight.HasValue ? (object)weight : DBNull.Value;
                row["vc_nHeight"] = height.HasValue ? (object)height : DBNull.Value;
                row["vc_nHC"] = hc.HasValue ? (object)hc : DBNull.Value;
                row["vc_nAC"] = ac.HasValue ? (object)ac : DBNull.Value;
                row["vc_nTSF"] = tsf.HasValue ? (object)tsf : DBNull.Value;
                row["vc_nSSF"] = ssf.HasValue ? (object)ssf : DBNull.Value;
                row["vc_iStanding"] = isStanding;
                row["vc_iOedema"] = isOedema;
                row["vc_sRemark"] = remark != null ? (object)remark : DBNull.Value;
                tableVisitCards.Rows.Add(row);
                // Update runs the generated INSERT for the single added row and returns 1 when it
                // succeeds.
                ret = adpt.Update(tableVisitCards);
            }
            catch (Exception ex)
            {
                // Errors are written to standard output and swallowed, leaving ret at 0.
                Console.Write("Add Visitcard from database occurred error: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return ret;
        }

        /// <summary>
        /// 更新指定看图卡片记录。
        /// </summary>
        /// <param name="childId">儿童标识。</param>
        /// <param name="measureDate">测量日期。</param>
        /// <param name="weight">体重。</param>
        /// <param name="height">身高。</param>
        /// <param name="hc">头围。</param>
        /// <param name="ac">上臂围。</param>
        /// <param name="tsf">三头肌皮厚。</param>
        /// <param name="ssf">肩胛下皮厚。</param>
        /// <param name="isStanding">直立标志。</param>
        /// <param name="isOedema">水肿标志。</param>
        /// <param name="remark">对该次看图的描述。</param>
        /// <param name="id">看图卡片标识。</param>
        /// <returns>返回更新结果， 0 表示失败，非 0 成功。</returns>
        public int UpdateVisitCard(Guid childId, DateTime measureDate, double? weight,
            double? height, double? hc, double? ac, double? tsf, double? ssf,
            byte isStanding, byte isOedema, string remark, Guid id)
        {
            // Same as the full overload with createIfNoExists false, so a missing record is left
            // alone and 0 is returned.
            return UpdateVisitCard(childId, measureDate, weight, height, hc, ac,
                tsf, ssf, isStanding, isOedema, remark, id, false);
        }

        /// <summary>
        /// 更新指定看图卡片记录。
        /// </summary>
        /// <param name="childId">儿童标识。</param>
        /// <param name="measureDate">测量日期。</param>
        /// <param name="weight">体重。</param>
        /// <param name="height">身高。</param>
        /// <param name="hc">头围。</param>
        /// <param name="ac">上臂围。</param>
        /// <param name="tsf">三头肌皮厚。</param>
        /// <param name="ssf">肩胛下皮厚。</param>
        /// <param name="isStanding">直立标志。</param>
        /// <param name="isOedema">水肿标志。</param>
        /// <param name="remark">对该次看图的描述。</param>
        /// <param name="id">看图卡片标识。</param>
        /// <param name="createIfNoExists">是否在没有匹配记录情况下创建新记录。</param>
        /// <returns>返回更新结果， 0 表示失败，非 0 成功。</returns>
        public int UpdateVisitCard(Guid childId, DateTime measureDate, double? weight,
            double? height, double? hc, double? ac, double? tsf, double? ssf,
            byte isStanding, byte isOedema, string remark, Guid id, bool createIfNoExists)
        {
            int ret = 0;
            SqlConnection conn = (SqlConnection)this.Connection;
            try
            {
                conn.ConnectionString = ConnectionString;
                conn.Open();

                DataTable tableVisitCards = new DataTable("Visitcard");
                SqlCommand cmd = conn.CreateCommand();
                // The id is sent as a typed uniqueidentifier parameter bound to the vc_uId source
                // column.
                cmd.CommandText = "Select * From Visitcard Where vc_uId = @original_vc_uId";
                cmd.Parameters.Add(new SqlParameter("@original_vc_uId", SqlDbType.UniqueIdentifier, 0, ParameterDirection.Input,
                    false, ((byte)(0)), ((byte)(0)), "vc_uId", DataRowVersion.Current, null));
                cmd.Parameters[0].Value = id;
                SqlDataAdapter adpt = new SqlDataAdapter(cmd);
                adpt.FillSchema(tableVisitCards, SchemaType.Mapped);
                // FillSchema sets column types and the key on the table, then Fill loads the rows
                // matching the id; only the first of them is edited below.
                adpt.Fill(tableVisitCards);

                // 如果不需要创建新记录则不做更新直接返回0
                if (tableVisitCards.Rows.Count == 0 && !createIfNoExists)
                    return ret;

                SqlCommandBuilder builder = new SqlCommandBuilder();
                builder.DataAdapter = adpt;

                // 装载数据行
                DataRow row;
                // An existing row is edited in place, so Update issues an UPDATE; when there is no
                // row, the new one keeps the requested id, so a created record has the id the
                // caller passed rather than a fresh Guid.
                if (tableVisitCards.Rows.Count > 0)
                {
                    row = tableVisitCards.Rows[0];
                }
                else
                {
                    row = tableVisitCards.NewRow();
                    row["vc_uId"] = id;
                }
                row["chi_uId"] = childId;
                row["vc_dMeasureDate"] = measureDate;
                row["vc_nWeight"] = weight.HasValue ? (object)weight : DBNull.Value;
                row["vc_nHeight"] = height.HasValue ? (object)height : DBNull.Value;
                row["vc_nHC"] = hc.HasValue ? (object)hc : DBNull.Value;
                row["vc_nAC"] = ac.HasValue ? (object)ac : DBNull.Value;
                row["vc_nTSF"] = tsf.HasValue ? (object)tsf : DBNull.Value;
                row["vc_nSSF"] = ssf.HasValue ? (object)ssf : DBNull.Value;
                row["vc_iStanding"] = isStanding;
                row["vc_iOedema"] = isOedema;
                row["vc_sRemark"] = remark != null ? (object)remark : DBNull.Value;
                // 如果创建处理新行
                if (tableVisitCards.Rows.Count == 0)
                {
                    tableVisitCards.Rows.Add(row);
                }

                // Returns 1 for one updated or inserted row.
                ret = adpt.Update(tableVisitCards);
            }
            catch (Exception ex)
            {
                Console.Write("Update Visitcard from database occurred error: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return ret;
        }

        /// <summary>
        /// 根据标识删除看图卡片记录。
        /// </summary>
        /// <param name="id">看图卡片标识。</param>
        /// <returns>返回删除结果， 0 表示失败，非 0 成功。</returns>
        public int DeleteVisitCard(Guid id)
        {
            int ret = 0;
            SqlConnection conn = (SqlConnection)this.Connection;
            try
            {
                conn.ConnectionString = ConnectionString;
                conn.Open();

                // The adapter only holds the DELETE command, which is run directly; no DataTable
                // is involved.
                SqlDataAdapter adpt = new SqlDataAdapter();
                adpt.DeleteCommand = conn.CreateCommand();
                adpt.DeleteCommand.CommandText = "Delete From Visitcard Where vc_uId = @original_vc_uId";
                adpt.DeleteCommand.Parameters.Add(new SqlParameter("@original_vc_uId", SqlDbType.UniqueIdentifier, 0, ParameterDirection.Input,
                    false, ((byte)(0)), ((byte)(0)), "vc_uId", DataRowVersion.Current, null));
                adpt.DeleteCommand.Parameters[0].Value = id;
                // ExecuteNonQuery returns the rows deleted: 1 for an existing card, 0 if the id
                // matches nothing.
                ret = adpt.DeleteCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Console.Write("Delete Visitcard from database occurred error: {0}", ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return ret;
        }
    }
}
