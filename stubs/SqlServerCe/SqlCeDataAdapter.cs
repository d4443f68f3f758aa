// Stand-in for SQL Server Compact's SqlCeDataAdapter and SqlCeCommandBuilder
// (System.Data.SqlServerCe). Filling and updating run through ADO.NET's own DbDataAdapter and
// DbCommandBuilder over the SqlCeCommand stand-in.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeDataAdapter : DbDataAdapter
    {
        public SqlCeDataAdapter()
        {
        }

        public SqlCeDataAdapter(SqlCeCommand selectCommand)
        {
            base.SelectCommand = selectCommand;
        }

        public new SqlCeCommand DeleteCommand
        {
            get { return (SqlCeCommand)base.DeleteCommand; }
            set { base.DeleteCommand = value; }
        }

        /// <summary>
        /// SQLite describes the columns of a joined table as that table declares them (not null,
        /// unique key), although an outer join leaves them empty where no row matches. A joined
        /// select is therefore filled without key information, as a result that is only read.
        /// </summary>
        protected override int Fill(DataSet dataSet, int startRecord, int maxRecords, string srcTable, IDbCommand command, CommandBehavior behavior)
        {
            MissingSchemaAction schemaAction = MissingSchemaAction;
            if (schemaAction == MissingSchemaAction.AddWithKey
                && command.CommandText.IndexOf(" Join ", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                MissingSchemaAction = MissingSchemaAction.Add;
                behavior &= ~CommandBehavior.KeyInfo;
            }
            try
            {
                return base.Fill(dataSet, startRecord, maxRecords, srcTable, command, behavior);
            }
            finally
            {
                MissingSchemaAction = schemaAction;
            }
        }

        internal event EventHandler<RowUpdatingEventArgs> RowUpdating;

        protected override void OnRowUpdating(RowUpdatingEventArgs value)
        {
            RowUpdating?.Invoke(this, value);
        }
    }

    /// <summary>
    /// Builds the insert, update and delete commands for an adapter's single-table select. Rows
    /// are found again by their primary key.
    /// </summary>
    public sealed class SqlCeCommandBuilder : DbCommandBuilder
    {
        public SqlCeCommandBuilder()
        {
            ConflictOption = ConflictOption.OverwriteChanges;
        }

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
        {
        }

        protected override string GetParameterName(int parameterOrdinal)
        {
            return "@p" + parameterOrdinal;
        }

        protected override string GetParameterName(string parameterName)
        {
            return "@" + parameterName;
        }

        protected override string GetParameterPlaceholder(int parameterOrdinal)
        {
            return "@p" + parameterOrdinal;
        }

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            // Called with the old adapter (to let go of it) before DataAdapter changes, then with
            // the new one.
            SqlCeDataAdapter sqlCeAdapter = (SqlCeDataAdapter)adapter;
            if (adapter == DataAdapter)
            {
                sqlCeAdapter.RowUpdating -= Handler;
            }
            else
            {
                sqlCeAdapter.RowUpdating += Handler;
            }
        }

        private void Handler(object sender, RowUpdatingEventArgs e)
        {
            RowUpdatingHandler(e);
        }
    }
}
