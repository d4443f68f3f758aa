/*
 * Reads and writes planned immunity records (table PlannedImmunity) and their per-child status
 * (Relation_PI_CHI) in a SQL Server Compact database, using the connection and helpers of
 * SqlCeBaseDAL. Reads join each planned row to that child's relation rows, so records without a
 * relation come back with null relation columns. Writes follow one pattern: set the connection
 * string on the shared base Connection, open it, build a DataTable from the table schema, let
 * SqlCeCommandBuilder generate the insert or update, call adapter.Update, and close the connection
 * in finally. Errors inside the try are caught, written to the console and reported as a returned
 * count of 0 instead of being thrown. PI_iIndex orders records within one PI_iPlanned group: new
 * rows take max+1, and ChangeImmunityIndex swaps two of them.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Data Accessing Layer for SQL Server Compact(Mobile) for Immunity
    /// </summary>
    public class SqlCeImmunityDAL : SqlCeBaseDAL, IImmunityDAL
    {
        public SqlCeImmunityDAL()
            : base()
        {
        }

        public SqlCeImmunityDAL(string connectionString)
            : base(connectionString)
        {
        }

        public DataSet GetPlannedImmunityByChildID(Guid childId)
        {
            // LEFT OUTER JOIN keeps every PlannedImmunity row, and RE.* columns are DBNull for
            // records this child has no relation row for. The child id is placed into the filter
            // as text, and the result table is named Immunity.
            string sql = "Select IM.*, RE.* From PlannedImmunity IM Left Outer Join (Select * From Relation_PI_CHI Where Chi_uId='" + childId.ToString() + "') RE On IM.PI_uId = RE.PI_uId";
            return this.SelectTable(sql, "Immunity");
        }

        public DataSet GetPlannedImmunityByChildID(Guid childId, int planned)
        {
            // Same join narrowed to one PI_iPlanned value; e.g. planned=1 returns only records
            // whose PI_iPlanned is 1.
            string sql = "Select IM.*, RE.* From PlannedImmunity IM Left Outer Join (Select * From Relation_PI_CHI Where Chi_uId='" + childId.ToString() + "') RE On IM.PI_uId = RE.PI_uId Where IM.PI_iPlanned=" + planned.ToString();
            return this.SelectTable(sql, "Immunity");
        }

        /// <summary>
        /// Returns rows affected, which is 1 on success and 0 on failure. id is assigned before
        /// Update runs, so a failed insert still hands back a fresh Guid together with a 0 count.
        /// </summary>
        public int AddImmunity(string planAge, string name, string times, string diseases, string prompt, int planned, int isDefault, out System.Guid id, out int index)
        {
            int row = 0;
            id = System.Guid.Empty;
            index = 1;

            // Max returns DBNull when the group has no rows, which leaves index at 1; existing
            // indexes 1, 2 and 5 give 6. The index is counted per PI_iPlanned group, not across
            // the whole table.
            string sql = "Select Max(PI_iIndex) From PlannedImmunity Where PI_iPlanned=" + planned.ToString();
            object obj = this.SelectScalarValue(sql);
            if (obj != null && obj != DBNull.Value)
            {
                index = int.Parse(obj.ToString()) + 1;
            }

            // Shared base connection cast to the SqlCe type; its connection string is set again on
            // each call before opening.
            SqlCeConnection dbConnection = (SqlCeConnection)this.Connection;
            try
            {
                dbConnection.ConnectionString = this.ConnectionString;
                dbConnection.Open();

                DataTable dt = new DataTable("PlannedImmunity");
                SqlCeCommand selectCommand = dbConnection.CreateCommand();
                selectCommand.CommandText = "Select * From PlannedImmunity";
                SqlCeDataAdapter adapter = new SqlCeDataAdapter(selectCommand);
                // FillSchema gives the empty table the real columns without loading any rows, so
                // NewRow has every column and the builder can derive an INSERT from the select.
                adapter.FillSchema(dt, SchemaType.Mapped);
                SqlCeCommandBuilder updateHandler = new SqlCeCommandBuilder();
                updateHandler.DataAdapter = adapter;

                id = Guid.NewGuid();
                DataRow dr = dt.NewRow();
                dr["PI_uId"] = id;
                // Nullable text columns receive DBNull for null arguments, while name and diseases
                // are written exactly as passed.
                dr["PI_sPlanAge"] = planAge != null ? (object)planAge : DBNull.Value;
                dr["PI_iIndex"] = index;
                dr["PI_sName"] = name;
                dr["PI_sTimes"] = times != null ? (object)times : DBNull.Value;
                dr["PI_sDiseases"] = diseases;
                dr["PI_sPrompt"] = prompt != null ? (object)prompt : DBNull.Value;
                dr["PI_iPlanned"] = planned;
                dr["PI_iDefault"] = isDefault;
                dt.Rows.Add(dr);

                // Update sends the single Added row as an INSERT and returns the number of rows
                // written.
                row = adapter.Update(dt);
            }
            catch (Exception e)
            {
                Console.Write("Add PlannedImmunity to database occurred error: {0}", e.Message);
            }
            finally
            {
                dbConnection.Close();
            }
            return row;
        }

        /// <summary>
        /// Update-only overload: an unknown id yields 0 and nothing is inserted.
        /// </summary>
        public int UpdateImmunity(string planAge, string name, string times, string diseases, string prompt, byte planned, byte isDefault, System.Guid id)
        {
            return UpdateImmunity(planAge, name, times, diseases, prompt, planned, isDefault, id, false);
        }

        /// <summary>
        /// The index is computed only when an insert may be needed, and an existing row keeps its
        /// PI_iIndex. For an empty group the new row gets index 0, whereas AddImmunity starts at 1.
        /// </summary>
        public int UpdateImmunity(string planAge, string name, string times, string diseases, string prompt, byte planned, byte isDefault, System.Guid id, bool createIfNoExists)
        {
            int row = 0;
            int index = 0;
            if (createIfNoExists)
            {
                string sql = "Select Max(PI_iIndex) From PlannedImmunity Where PI_iPlanned=" + planned.ToString();
                object obj = this.SelectScalarValue(sql);
                if (obj != null && obj != DBNull.Value)
                {
                    index = int.Parse(obj.ToString()) + 1;
                }
            }

            SqlCeConnection dbConnection = (SqlCeConnection)this.Connection;
            try
            {
                dbConnection.ConnectionString = this.ConnectionString;
                dbConnection.Open();

                DataTable dt = new DataTable("PlannedImmunity");
                SqlCeCommand selectCommand = dbConnection.CreateCommand();
                selectCommand.CommandText = "Select * From PlannedImmunity Where PI_uId = @original_pi_uId";
                // The key is bound as a UniqueIdentifier parameter, so the select returns zero or
                // one row for that id.
                selectCommand.Parameters.Add(new SqlCeParameter("@original_pi_uId", System.Data.SqlDbType.UniqueIdentifier, 0, System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "PI_uId", System.Data.DataRowVersion.Current, null));
                selectCommand.Parameters[0].Value = id;
                SqlCeDataAdapter adapter = new SqlCeDataAdapter(selectCommand);
                adapter.FillSchema(dt, SchemaType.Mapped);
                // Fill after FillSchema loads the existing row, so editing it produces an UPDATE
                // rather than an INSERT.
                adapter.Fill(dt);

                // Returning inside try still runs finally, so the connection is closed and the
                // count is 0.
                if (dt.Rows.Count == 0 && !createIfNoExists)
                {
                    return row;
                }

                SqlCeCommandBuilder updateHandler = new SqlCeCommandBuilder();
                updateHandler.DataAdapter = adapter;

                DataRow dr;
                // An existing row is edited in place and becomes Modified; otherwise a new row
                // gets the given id and the computed index.
                if (dt.Rows.Count > 0)
                {
                    dr = dt.Rows[0];
                }
                else
                {
                    dr = dt.NewRow();
                    dr["PI_uId"] = id;
                    dr["PI_iIndex"] = index;
                }

                dr["PI_sPlanAge"] = planAge != null ? (object)planAge : DBNull.Value;
                dr["PI_sName"] = name;
                dr["PI_sTimes"] = times != null ? (object)times : DBNull.Value;
                dr["PI_sDiseases"] = diseases;
                dr["PI_sPrompt"] = prompt != null ? (object)prompt : DBNull.Value;
                dr["PI_iPlanned"] = planned;
                dr["PI_iDefault"] = isDefault;
                // Only a new row is added, because the fetched row already belongs to dt and
                // DataTable throws when a row is added twice.
                if (dt.Rows.Count == 0)
                {
                    dt.Rows.Add(dr);
                }

                // Runs the generated UPDATE or INSERT and returns 1 when the row was written.
                row = adapter.Update(dt);
            }
            catch (Exception e)
            {
                Console.Write("Update PlannedImmunity from database occurred error: {0}", e.Message);
            }
            finally
            {
                dbConnection.Close();
            }
            return row;
        }

        /// <summary>
        /// The DELETE runs directly through ExecuteNonQuery, with the adapter only holding the
        /// command. It returns 0 when no row has that id.
        /// </summary>
        public int DeleteImmunity(System.Guid id)
        {
            int row = 0;
            SqlCeConnection dbConnection = (SqlCeConnection)this.Connection;
            try
            {
                dbConnection.ConnectionString = this.ConnectionString;
                dbConnection.Open();

                SqlCeDataAdapter adapter = new SqlCeDataAdapter();
                adapter.DeleteCommand = dbConnection.CreateCommand();
                adapter.DeleteCommand.CommandText = "Delete From PlannedImmunity Where PI_uId = @original_pi_uId";
                adapter.DeleteCommand.Parameters.Add(new SqlCeParameter("@original_pi_uId", System.Data.SqlDbType.UniqueIdentifier, 0, System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "pi_uId", System.Data.DataRowVersion.Current, null));
                adapter.DeleteCommand.Parameters[0].Value = id;

                row = adapter.DeleteCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.Write("Delete PlannedImmunity from database occurred error: {0}", e.Message);
            }
            finally
            {
                dbConnection.Close();
            }
            return row;
        }

        /// <summary>
        /// Upserts the single relation row for a (piId, chiId) pair; id returns the existing
        /// RPC_uId or a newly generated one.
        /// </summary>
        public int UpdateImmunityRelation(Guid piId, Guid chiId, byte done, Nullable<DateTime> doneDate, string remark, out Guid id)
        {
            int row = 0;
            id = System.Guid.Empty;
            SqlCeConnection dbConnection = (SqlCeConnection)this.Connection;
            try
            {
                dbConnection.ConnectionString = this.ConnectionString;
                dbConnection.Open();

                DataTable dt = new DataTable("Relation_PI_CHI");
                SqlCeCommand selectCommand = dbConnection.CreateCommand();
                selectCommand.CommandText = "Select * From Relation_PI_CHI Where PI_uId = @original_pi_uId And chi_uId=@original_chi_uId";
                selectCommand.Parameters.Add(new SqlCeParameter("@original_pi_uId", System.Data.SqlDbType.UniqueIdentifier, 0, System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "PI_uId", System.Data.DataRowVersion.Current, null));
                selectCommand.Parameters.Add(new SqlCeParameter("@original_chi_uId", System.Data.SqlDbType.UniqueIdentifier, 0, System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "chi_uId", System.Data.DataRowVersion.Current, null));
                selectCommand.Parameters[0].Value = piId;
                selectCommand.Parameters[1].Value = chiId;
                SqlCeDataAdapter adapter = new SqlCeDataAdapter(selectCommand);
                adapter.FillSchema(dt, SchemaType.Mapped);
                adapter.Fill(dt);

                SqlCeCommandBuilder updateHandler = new SqlCeCommandBuilder();
                updateHandler.DataAdapter = adapter;

                DataRow dr = null;
                // With no row yet, a new Guid key is used and the row is added before its other
                // columns are set. Values set afterwards still go into the INSERT because the row
                // stays in the Added state.
                if (dt.Rows.Count == 0)
                {
                    id = Guid.NewGuid();
                    dr = dt.NewRow();
                    dr["RPC_uId"] = id;
                    dt.Rows.Add(dr);
                }
                else
                {
                    dr = dt.Rows[0];
                    // The existing key is reused, and the assignments below mark the row Modified.
                    id = (Guid)dr["RPC_uId"];
                }

                dr["PI_uId"] = piId;
                dr["chi_uId"] = chiId;
                dr["RPC_iDone"] = done;
                // Both a null date and DateTime.MinValue are stored as DBNull; any other date is
                // stored as given.
                dr["RPC_dDoneDate"] = doneDate.HasValue && (doneDate != DateTime.MinValue) ? doneDate.Value : (object)DBNull.Value;
                dr["RPC_sRemark"] = remark != null ? (object)remark : DBNull.Value;

                row = adapter.Update(dt);
            }
            catch (Exception e)
            {
                Console.Write("Update Relation_PI_CHI from database occurred error: {0}", e.Message);
            }
            finally
            {
                dbConnection.Close();
            }
            return row;
        }

        /// <summary>
        /// Swaps two positions: first receives secondIndex and second receives firstIndex, so A at
        /// 2 and B at 3 end as A=3 and B=2. One command is reused by changing its parameter values
        /// between the two runs.
        /// </summary>
        public int ChangeImmunityIndex(Guid first, int firstIndex, Guid second, int secondIndex)
        {
            int row = 0;
            SqlCeConnection dbConnection = (SqlCeConnection)this.Connection;
            try
            {
                dbConnection.ConnectionString = this.ConnectionString;
                dbConnection.Open();

                SqlCeCommand sc = dbConnection.CreateCommand();
                string sql = "Update PlannedImmunity Set PI_iIndex=@index Where PI_uId=@id";
                sc.CommandText = sql;
                sc.Parameters.AddWithValue("@index", secondIndex);
                sc.Parameters.AddWithValue("@id", first);
                row = sc.ExecuteNonQuery();
                sc.Parameters["@index"].Value = firstIndex;
                sc.Parameters["@id"].Value = second;
                // The returned count comes from this second statement only, and any error resets
                // it to 0.
                row = sc.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                row = 0;
                Console.Write("Change immunity index from database occurred error: {0}", e.Message);
            }
            finally
            {
                dbConnection.Close();
            }
            return row;
        }

    }
}
