/*
 * Data access for visit-card rows in the Visitcard table of a SQL Server Compact database. Reads
 * build a query string and go through SelectTable from the base class. Writes open the base
 * Connection with ConnectionString and load the table schema, plus the existing row for updates,
 * into a DataTable. A SqlCeCommandBuilder then derives the INSERT or UPDATE, and
 * DataAdapter.Update pushes the change. Every write method catches all exceptions, writes them to
 * the console, closes the connection in finally and returns the affected row count, so 0 means
 * nothing was changed or the write failed.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;


namespace Cyriza.WinApp.GrowthCurve
{
    public class SqlCeVisitCardsDAL : SqlCeBaseDAL, IVisitCardsDAL
    {
        public SqlCeVisitCardsDAL() : base() { }
        public SqlCeVisitCardsDAL(string connectionString) : base(connectionString) { }

        #region IVisitCardsDAL 成员

        /// <summary>
        /// The Guid is inlined in quotes in its default hyphenated form. All of the child's cards
        /// come back in a DataSet table named Visitcard.
        /// </summary>
        public DataSet GetVisitCardsByChildId(Guid id)
        {
            string sql = "Select * From Visitcard Where chi_uId='" + id.ToString() + "'";
            return SelectTable(sql, "Visitcard");
        }

        public DataSet GetVisitCardById(Guid id)
        {
            string sql = "Select * From Visitcard Where vc_uId='" + id.ToString() + "'";
            return SelectTable(sql, "Visitcard");
        }

        public int AddVisitCard(
            Guid childId,
            DateTime measureDate,
            double? weight,
            double? height,
            double? hc,
            double? ac,
            double? tsf,
            double? ssf,
            byte isStanding,
            byte isOedema,
            string remark,
            out Guid id)
        {
            // count stays 0 unless Update completes, so the caller sees 0 both after a caught
            // exception and when nothing was written.
            int count = 0;
            id = Guid.Empty;
            SqlCeConnection connection = (SqlCeConnection)Connection;

            try
            {
                // The connection string is assigned before each Open, and the connection is closed
                // in finally on both the success and the exception path.
                connection.ConnectionString = ConnectionString;
                connection.Open();

                DataTable dataTable = new DataTable("Visitcard");
                SqlCeCommand selectCommand = connection.CreateCommand();
                // No rows are fetched with this unfiltered select. FillSchema reads only the
                // column definitions, which gives the empty DataTable the columns the row indexers
                // below need. The command builder derives its INSERT from this same select.
                selectCommand.CommandText = "Select * From Visitcard";
                SqlCeDataAdapter dataAdapter = new SqlCeDataAdapter(selectCommand);
                //根据数据库表构建DataTable
                dataAdapter.FillSchema(dataTable, SchemaType.Mapped);

                SqlCeCommandBuilder commandBuilder = new SqlCeCommandBuilder();
                commandBuilder.DataAdapter = dataAdapter;

                // The key is created client-side and written to id before the insert. If Update
                // then throws, id still holds this Guid while the method returns 0.
                id = Guid.NewGuid();
                DataRow row = dataTable.NewRow();
                row["vc_uId"] = id;
                row["chi_uId"] = childId;
                row["vc_dMeasureDate"] = measureDate;
                // A nullable without a value is stored as DBNull, otherwise its boxed double is
                // stored: a weight of 12.5 goes in as 12.5, a null weight as a database NULL.
                row["vc_nWeight"] = (weight.HasValue ? weight : Convert.DBNull);
                row["vc_nHeight"] = (height.HasValue ? height : Convert.DBNull);
                row["vc_nHC"] = (hc.HasValue ? hc : Convert.DBNull);
                row["vc_nAC"] = (ac.HasValue ? ac : Convert.DBNull);
                row["vc_nTSF"] = (tsf.HasValue ? tsf : Convert.DBNull);
                row["vc_nSSF"] = (ssf.HasValue ? ssf : Convert.DBNull);
                row["vc_iStanding"] = isStanding;
                row["vc_iOedema"] = isOedema;
                row["vc_sRemark"] = (remark != null ? remark : Convert.DBNull);
                dataTable.Rows.Add(row);

                // The table holds one Added row, so the generated INSERT runs once and a
                // successful call returns 1.
                count = dataAdapter.Update(dataTable);
            }
            catch (Exception ex)
            {
                string message = String.Format("Add Visitcard from database occurred error: {0}", ex.Message);
                Console.Write(message);
            }
            finally
            {
                connection.Close();
            }

            return count;
        }

        public int UpdateVisitCard(
            Guid childId,
            DateTime measureDate,
            double? weight,
            double? height,
            double? hc,
            double? ac,
            double? tsf,
            double? ssf,
            byte isStanding,
            byte isOedema,
            string remark,
            Guid id)
        {
            // Update-only form: it passes createIfNoExists as false, so an unknown id changes
            // nothing and returns 0.
            return UpdateVisitCard(
                childId, measureDate, weight, height, hc, ac, tsf, ssf, isStanding, isOedema,
                remark, id, false);
        }

        /// <summary>
        /// 更新当前访视卡
        /// </summary>
        /// <param name="childId">孩子唯一标识</param>
        /// <param name="measureDate">测量日期</param>
        /// <param name="weight">体重</param>
        /// <param name="height">身高</param>
        /// <param name="hc">头围</param>
        /// <param name="ac">围腰</param>
        /// <param name="tsf">三头肌皮褶厚度</param>
        /// <param name="ssf">肩胛下皮褶厚度</param>
        /// <param name="isStanding">是否反常站立</param>
        /// <param name="isOedema">是否水肿</param>
        /// <param name="remark">备注</param>
        /// <param name="id">访视卡唯一标识</param>
        /// <param name="createIfNoExists">如果不存在是否从新创建一个</param>
        public int UpdateVisitCard(
            Guid childId,
            DateTime measureDate,
            double? weight,
            double? height,
            double? hc,
            double? ac,
            double? tsf,
            double? ssf,
            byte isStanding,
            byte isOedema,
            string remark,
            Guid id,
            bool createIfNoExists)
        {
            int count = 0;
            SqlCeConnection connection = (SqlCeConnection)Connection;

            try
            {
                connection.ConnectionString = ConnectionString;
                connection.Open();

                DataTable dataTable = new DataTable("Visitcard");
                SqlCeCommand selectCommand = connection.CreateCommand();
                // The key is bound as a UniqueIdentifier parameter rather than inlined. Reading
                // the current row first lets the builder produce an UPDATE against it.
                selectCommand.CommandText = "Select * From Visitcard Where vc_uId = @original_vc_uId";
                selectCommand.Parameters.Add(
                    new SqlCeParameter("@original_vc_uId", SqlDbType.UniqueIdentifier, 0, ParameterDirection.Input, false,
                    ((byte)(0)), ((byte)(0)), "vc_uId", DataRowVersion.Current, null));
                selectCommand.Parameters[0].Value = id;
                SqlCeDataAdapter dataAdapter = new SqlCeDataAdapter(selectCommand);
                //根据数据库表构建DataTable
                dataAdapter.FillSchema(dataTable, SchemaType.Mapped);
                //先获取当前的记录
                dataAdapter.Fill(dataTable);

                // If no row is stored and createIfNoExists is false, the method returns 0 here;
                // the finally block still closes the connection.
                if (dataTable.Rows.Count == 0 && !createIfNoExists)
                {
                    return count;
                }

                // Created only after the early return. From the parameterised select it generates
                // an UPDATE for a modified existing row and an INSERT for a newly added one.
                SqlCeCommandBuilder commandBuilder = new SqlCeCommandBuilder();
                commandBuilder.DataAdapter = dataAdapter;

                DataRow row;//要修改的数据
                if (dataTable.Rows.Count > 0)
                {
                    row = dataTable.Rows[0];
                }
                else
                {
                    // NewRow leaves the row detached, so Rows.Count is still 0 at the later check,
                    // which adds the row and turns the save into an INSERT. Only this new row gets
                    // its key set; an existing row keeps its key.
                    row = dataTable.NewRow();
                    row["vc_uId"] = id;
                }
                row["chi_uId"] = childId;
                row["vc_dMeasureDate"] = measureDate;
                row["vc_nWeight"] = (weight.HasValue ? weight : Convert.DBNull);
                row["vc_nHeight"] = (height.HasValue ? height : Convert.DBNull);
                row["vc_nHC"] = (hc.HasValue ? hc : Convert.DBNull);
                row["vc_nAC"] = (ac.HasValue ? ac : Convert.DBNull);
                row["vc_nTSF"] = (tsf.HasValue ? tsf : Convert.DBNull);
                row["vc_nSSF"] = (ssf.HasValue ? ssf : Convert.DBNull);
                row["vc_iStanding"] = isStanding;
                row["vc_iOedema"] = isOedema;
                row["vc_sRemark"] = (remark != null ? remark : Convert.DBNull);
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
                string message = String.Format("Update Visitcard from database occurred error: {0}", ex.Message);
                Console.Write(message);
            }
            finally
            {
                connection.Close();
            }

            return count;
        }

        public int DeleteVisitCard(Guid id)
        {
            int count = 0;
            SqlCeConnection connection = (SqlCeConnection)Connection;

            try
            {
                connection.ConnectionString = ConnectionString;
                connection.Open();

                // The adapter only holds the DELETE command, which runs directly through
                // ExecuteNonQuery. The result is the number of deleted rows, 0 when no card has
                // this id.
                SqlCeDataAdapter dataAdapter = new SqlCeDataAdapter();
                dataAdapter.DeleteCommand = connection.CreateCommand();
                dataAdapter.DeleteCommand.CommandText = "Delete From Visitcard Where vc_uId = @original_vc_uId";
                dataAdapter.DeleteCommand.Parameters.Add(
                    new SqlCeParameter("@original_vc_uId", SqlDbType.UniqueIdentifier, 0, ParameterDirection.Input, false,
                    ((byte)(0)), ((byte)(0)), "vc_uId", DataRowVersion.Current, null));
                dataAdapter.DeleteCommand.Parameters[0].Value = id;

                count = dataAdapter.DeleteCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                string message = String.Format("Delete Visitcard from database occurred error: {0}", ex.Message);
                Console.Write(message);
            }
            finally
            {
                connection.Close();
            }

            return count;
        }

        #endregion
    }
}
