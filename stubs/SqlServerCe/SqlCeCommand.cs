// Stand-in for SQL Server Compact's SqlCeCommand, SqlCeParameter and their collection
// (System.Data.SqlServerCe). The SQL is run by SQLite; the few SQL CE forms that SQLite lacks are
// rewritten first, and values are handed over and back as SQL CE gives them.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SqlCeParameterCollection _parameters = new SqlCeParameterCollection();

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public new SqlCeConnection Connection { get; set; }
        public new SqlCeTransaction Transaction { get; set; }
        public new SqlCeParameterCollection Parameters { get { return _parameters; } }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (SqlCeConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection { get { return _parameters; } }

        protected override DbTransaction DbTransaction
        {
            get { return Transaction; }
            set { Transaction = (SqlCeTransaction)value; }
        }

        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new SqlCeParameter();
        }

        public override int ExecuteNonQuery()
        {
            using (SqliteCommand command = CreateSqliteCommand())
            {
                try
                {
                    return command.ExecuteNonQuery();
                }
                catch (SqliteException ex)
                {
                    throw SqlCeException.From(ex);
                }
            }
        }

        /// <summary>
        /// SQLite gives integer results such as Count(*) or Max(int column) as Int64; SQL CE gives
        /// them as Int32.
        /// </summary>
        public override object ExecuteScalar()
        {
            using (SqliteCommand command = CreateSqliteCommand())
            {
                object value;
                try
                {
                    value = command.ExecuteScalar();
                }
                catch (SqliteException ex)
                {
                    throw SqlCeException.From(ex);
                }
                if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
                {
                    return (int)(long)value;
                }
                return value;
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            SqliteCommand command = CreateSqliteCommand();
            try
            {
                return command.ExecuteReader(behavior);
            }
            catch (SqliteException ex)
            {
                throw SqlCeException.From(ex);
            }
        }

        private SqliteCommand CreateSqliteCommand()
        {
            SqliteCommand command = Connection.Inner.CreateCommand();
            // CommandType is never read. A TableDirect command, which SQL CE supports by taking
            // CommandText as a table name, reaches SQLite as plain SQL text here.
            command.CommandText = Translate(CommandText);
            if (Transaction != null)
            {
                command.Transaction = Transaction.Inner;
            }
            foreach (SqlCeParameter parameter in _parameters)
            {
                // Only each parameter's name and value are passed on; DbType, Size and Direction
                // are ignored. SQLite infers each parameter's type from its value, where SQL CE
                // binds it with the declared type.
                command.Parameters.Add(new SqliteParameter(parameter.ParameterName, ToSqlite(parameter.Value)));
            }
            return command;
        }

        /// <summary>
        /// Guids are kept as text, the form the SQL compares with quoted literals.
        /// </summary>
        private static object ToSqlite(object value)
        {
            if (value is Guid)
            {
                return value.ToString();
            }
            return value ?? DBNull.Value;
        }

        private static readonly Regex TopRegex = new Regex(@"\bTop\s*\(\s*(\d+)\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex DateDiffRegex = new Regex(
            @"\bDateDiff\s*\(\s*(?:d|dd|day)\s*,\s*('[^']*'|[^,()]+?)\s*,\s*('[^']*'|[^,()]+?)\s*\)", RegexOptions.IgnoreCase);

        /// <summary>
        /// Rewrites the SQL CE forms that SQLite lacks: "Select Top (n) ..." becomes "Select ...
        /// Limit n" at the end of that select, and DateDiff(d, a, b) counts the day boundaries
        /// between a and b.
        /// </summary>
        internal static string Translate(string sql)
        {
            if (sql == null)
            {
                return null;
            }

            Match top;
            while ((top = TopRegex.Match(sql)).Success)
            {
                int end = top.Index + top.Length;
                int depth = 0;
                for (; end < sql.Length; end++)
                {
                    if (sql[end] == '(') depth++;
                    else if (sql[end] == ')' && depth-- == 0) break;
                }
                sql = sql.Substring(0, top.Index) + sql.Substring(top.Index + top.Length, end - top.Index - top.Length)
                    + " Limit " + top.Groups[1].Value + sql.Substring(end);
            }

            return DateDiffRegex.Replace(sql, m => "(julianday(date(" + DateArgument(m.Groups[2].Value) + ")) - julianday(date("
                + DateArgument(m.Groups[1].Value) + ")))");
        }

        /// <summary>
        /// A quoted date as the user types it (2010-3-5, 2010/03/05, ...) becomes the ISO form
        /// that SQLite's date functions read; a column name stays as it is.
        /// </summary>
        private static string DateArgument(string argument)
        {
            DateTime date;
            if (argument.StartsWith("'") && DateTime.TryParse(argument.Trim('\''), CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
            {
                return "'" + date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            }
            return argument;
        }
    }

    public sealed class SqlCeParameter : DbParameter
    {
        public SqlCeParameter()
        {
        }

        public SqlCeParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        /// <summary>
        /// The SqlDbType, precision and scale arguments are dropped here, where SQL CE's parameter
        /// keeps them as its type and numeric size.
        /// </summary>
        public SqlCeParameter(string parameterName, SqlDbType dbType, int size, ParameterDirection direction, bool isNullable,
            byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            ParameterName = parameterName;
            Size = size;
            Direction = direction;
            IsNullable = isNullable;
            SourceColumn = sourceColumn;
            SourceVersion = sourceVersion;
            Value = value;
        }

        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; }
        public override object Value { get; set; }

        /// <summary>
        /// This does nothing here, where SQL CE's parameter returns its type to the one inferred
        /// from Value.
        /// </summary>
        public override void ResetDbType()
        {
        }
    }

    public sealed class SqlCeParameterCollection : DbParameterCollection
    {
        private readonly List<SqlCeParameter> _items = new List<SqlCeParameter>();

        public SqlCeParameter Add(SqlCeParameter value)
        {
            _items.Add(value);
            return value;
        }

        public SqlCeParameter AddWithValue(string parameterName, object value)
        {
            return Add(new SqlCeParameter(parameterName, value));
        }

        public new SqlCeParameter this[int index]
        {
            get { return _items[index]; }
            set { _items[index] = value; }
        }

        public override int Count { get { return _items.Count; } }
        public override object SyncRoot { get { return _items; } }

        public override int Add(object value)
        {
            _items.Add((SqlCeParameter)value);
            return _items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values)
            {
                Add(value);
            }
        }

        public override void Clear()
        {
            _items.Clear();
        }

        public override bool Contains(object value)
        {
            return _items.Contains(value as SqlCeParameter);
        }

        public override bool Contains(string value)
        {
            return IndexOf(value) >= 0;
        }

        public override void CopyTo(Array array, int index)
        {
            ((ICollection)_items).CopyTo(array, index);
        }

        public override IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public override int IndexOf(object value)
        {
            return _items.IndexOf(value as SqlCeParameter);
        }

        public override int IndexOf(string parameterName)
        {
            return _items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value)
        {
            _items.Insert(index, (SqlCeParameter)value);
        }

        public override void Remove(object value)
        {
            _items.Remove(value as SqlCeParameter);
        }

        public override void RemoveAt(int index)
        {
            _items.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName)
        {
            RemoveAt(IndexOf(parameterName));
        }

        protected override DbParameter GetParameter(int index)
        {
            return _items[index];
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            return _items[IndexOf(parameterName)];
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            _items[index] = (SqlCeParameter)value;
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            _items[IndexOf(parameterName)] = (SqlCeParameter)value;
        }
    }
}
