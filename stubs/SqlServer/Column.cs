// Part of the SQL Server stand-in: a result column described as SQL Server describes it, from
// the declared SQLite type of the column it comes from, and its values in TDS form.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    internal sealed class Column
    {
        private const byte Guid = 0x24, Int = 0x26, Float = 0x6D, DateTime = 0x6F, NVarChar = 0xE7;

        public string Name;
        public string BaseTable;
        public string BaseColumn;
        public bool IsKey;
        public bool Nullable = true;
        public byte Type;
        public int Size;

        /// <summary>
        /// The visible columns of a result; the key flags only when they were asked for. The
        /// columns of a joined result may be NULL from an outer join, as SQL Server describes them.
        /// </summary>
        public static List<Column> Describe(IDataReader reader, bool keys, bool joined)
        {
            List<Column> columns = new List<Column>();
            int count = ((DbDataReader)reader).VisibleFieldCount;
            if (count == 0)
            {
                return columns;
            }
            DataTable schema = reader.GetSchemaTable();
            for (int i = 0; i < count; i++)
            {
                DataRow row = schema.Rows[i];
                Column column = new Column();
                column.Name = reader.GetName(i);
                column.BaseTable = row["BaseTableName"] as string;
                column.BaseColumn = row["BaseColumnName"] as string;
                column.IsKey = keys && row["IsKey"] is bool && (bool)row["IsKey"];
                column.Nullable = joined || !(row["AllowDBNull"] is bool) || (bool)row["AllowDBNull"];
                column.SetType(row["DataTypeName"] as string);
                columns.Add(column);
            }
            return columns;
        }

        private void SetType(string declared)
        {
            declared = (declared ?? "").ToLowerInvariant();
            if (declared == "uniqueidentifier") { Type = Guid; Size = 16; }
            else if (declared == "tinyint") { Type = Int; Size = 1; }
            else if (declared == "smallint") { Type = Int; Size = 2; }
            else if (declared == "int") { Type = Int; Size = 4; }
            else if (declared == "float") { Type = Float; Size = 8; }
            else if (declared == "datetime") { Type = DateTime; Size = 8; }
            else if (declared == "nvarchar") { Type = NVarChar; Size = 8000; }
        }

        /// <summary>
        /// A column of no declared type (an expression such as Count(*) or Max(...)) takes the type
        /// of its first value: a whole number comes back as int, as SQL Server gives it, and no
        /// value (Max over no rows) as a NULL nvarchar.
        /// </summary>
        public static void Settle(List<Column> columns, List<object[]> rows)
        {
            for (int i = 0; i < columns.Count; i++)
            {
                if (columns[i].Type != 0)
                {
                    continue;
                }
                object value = rows.Select(row => row[i]).FirstOrDefault(v => v != null && !(v is DBNull));
                if (value is long) { columns[i].Type = Int; columns[i].Size = 4; }
                else { columns[i].Type = NVarChar; columns[i].Size = 8000; }
            }
        }

        /// <summary>
        /// COLMETADATA, and in browse mode TABNAME and COLINFO: each column's base table and name,
        /// and whether it is part of the key.
        /// </summary>
        public static void WriteMetadata(TdsWriter writer, List<Column> columns, bool browse)
        {
            List<string> tables = columns.Where(c => !string.IsNullOrEmpty(c.BaseTable)).Select(c => c.BaseTable).Distinct().ToList();

            writer.Byte(0x81);
            writer.UShort(columns.Count);
            foreach (Column column in columns)
            {
                writer.Int(0);
                // A base table's column is marked updatable (as "unknown", the value that every
                // SqlClient reads as not read-only); an expression is read-only.
                int flags = (column.Nullable ? 0x01 : 0) | (string.IsNullOrEmpty(column.BaseTable) ? 0 : 0x08) | (column.IsKey ? 0x4000 : 0);
                writer.UShort(flags);
                if (column.Fixed)
                {
                    writer.Byte(column.FixedType);
                }
                else
                {
                    writer.Byte(column.Type);
                    if (column.Type == NVarChar)
                    {
                        writer.UShort(column.Size);
                        writer.Bytes(TdsWriter.Collation);
                    }
                    else
                    {
                        writer.Byte(column.Size);
                    }
                }
                writer.BText(column.Name);
            }

            if (!browse)
            {
                return;
            }
            writer.Token(0xA4, w =>
            {
                foreach (string table in tables)
                {
                    w.Byte(1);
                    w.UsText(table);
                }
            });
            writer.Token(0xA5, w =>
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    Column column = columns[i];
                    bool expression = string.IsNullOrEmpty(column.BaseTable);
                    bool renamed = !expression && !string.IsNullOrEmpty(column.BaseColumn) && column.BaseColumn != column.Name;
                    w.Byte(i + 1);
                    w.Byte(expression ? 0 : tables.IndexOf(column.BaseTable) + 1);
                    w.Byte((expression ? 0x04 : 0) | (column.IsKey ? 0x08 : 0) | (renamed ? 0x20 : 0));
                    if (renamed)
                    {
                        w.BText(column.BaseColumn);
                    }
                }
            });
        }

        /// <summary>
        /// A NOT NULL number or date has SQL Server's fixed-length type, whose values carry no
        /// length.
        /// </summary>
        private bool Fixed
        {
            get { return !Nullable && (Type == Int || Type == Float || Type == DateTime); }
        }

        private byte FixedType
        {
            get
            {
                switch (Type)
                {
                    case Float: return 0x3E;
                    case DateTime: return 0x3D;
                    default: return Size == 1 ? (byte)0x30 : Size == 2 ? (byte)0x34 : (byte)0x38;
                }
            }
        }

        public void WriteValue(TdsWriter writer, object value)
        {
            bool isNull = value == null || value is DBNull;
            if (Fixed)
            {
                TdsWriter sized = new TdsWriter();
                WriteSized(sized, isNull ? 0 : value, false);
                byte[] bytes = sized.ToArray();
                writer.Bytes(bytes.Skip(1).ToArray());
                return;
            }
            WriteSized(writer, value, isNull);
        }

        private void WriteSized(TdsWriter writer, object value, bool isNull)
        {
            switch (Type)
            {
                case NVarChar:
                    if (isNull)
                    {
                        writer.UShort(0xFFFF);
                        break;
                    }
                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                    writer.UShort(text.Length);
                    writer.Bytes(text);
                    break;
                case Guid:
                    if (isNull) { writer.Byte(0); break; }
                    writer.Byte(16);
                    writer.Bytes((value is System.Guid ? (System.Guid)value : new System.Guid(value.ToString())).ToByteArray());
                    break;
                case DateTime:
                    if (isNull) { writer.Byte(0); break; }
                    System.DateTime date = Convert.ToDateTime(value, System.Globalization.CultureInfo.InvariantCulture);
                    writer.Byte(8);
                    writer.Int((date.Date - new System.DateTime(1900, 1, 1)).Days);
                    writer.Int((int)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
                case Float:
                    if (isNull) { writer.Byte(0); break; }
                    writer.Byte(8);
                    writer.Bytes(BitConverter.GetBytes(Convert.ToDouble(value)));
                    break;
                default:
                    if (isNull) { writer.Byte(0); break; }
                    long number = Convert.ToInt64(value);
                    writer.Byte(Size);
                    writer.Bytes(BitConverter.GetBytes(number).Take(Size).ToArray());
                    break;
            }
        }
    }
}
