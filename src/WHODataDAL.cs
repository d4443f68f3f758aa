/*
 * Reads WHO child growth-standard rows with L, M and S columns into a DataSet, one table per
 * indicator. GetWHOData fetches the rows for one child by exact day and sex. Weight-for-length or
 * weight-for-height rows are looked up by the measured value, depending on age. Arm circumference
 * and the two skinfold tables are read only after day 90. GetWHOBaseCurveData instead loads a
 * fixed set of sample points for one indicator, for drawing a reference curve.
 */
using System.Data;
using System.Globalization;
using System.Data.SqlClient;
using System.Data.SqlServerCe;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 获取WHO标准的SqlCe数据库操作类
    /// </summary>
    public class WHODataDAL : SqlCeBaseDAL
    {
        /// <summary>
        /// 获取WHO标准的医学指标测量数据对象
        /// </summary>
        public WHODataDAL()
        { }

        /// <summary>
        /// 取得WHO Child Growth Standards数据
        /// </summary>
        /// <param name="days">天数</param>
        /// <param name="sex">性别</param>
        /// <param name="height">身长/身高</param>
        /// <returns></returns>
        public DataSet GetWHOData(int days, byte sex, double height)
        {
            // Each SelectWHOData call adds its table, named after the source table, to this one
            // set.
            DataSet ds = new DataSet();
            SelectWHOData(days, sex, "WHO_LMS_0_5_Weight", ds);
            SelectWHOData(days, sex, "WHO_LMS_0_5_Height", ds);
            // Example: days 730 looks up WHO_LMS_0_5_Wfl by Length; days 731 looks up
            // WHO_LMS_0_5_Wfh by Height.
            if (days < 731)
            {
                SelectWHOData("Length", height, sex, "WHO_LMS_0_5_Wfl", ds);
            }
            else
            {
                SelectWHOData("Height", height, sex, "WHO_LMS_0_5_Wfh", ds);
            }
            SelectWHOData(days, sex, "WHO_LMS_0_5_BMI", ds);
            SelectWHOData(days, sex, "WHO_LMS_0_5_HC", ds);
            // At day 90 or earlier the AC, TSF and SSF tables are not queried at all.
            if (days > 90) {
                SelectWHOData(days, sex, "WHO_LMS_0_5_AC", ds);
                SelectWHOData(days, sex, "WHO_LMS_0_5_TSF", ds);
                SelectWHOData(days, sex, "WHO_LMS_0_5_SSF", ds);
            }

            return ds;
        }

        private void SelectWHOData(int days, byte sex, string tableName, DataSet ds)
        {
            // Exact match on Day and Sex, so a day with no stored row yields no rows.
            string strSql = "Select * From " + tableName + " Where Day=" + days.ToString() +
                " And Sex=" + sex.ToString();
            SelectTable(strSql, tableName, ds);
        }

        /// <summary>
        /// columnName is inserted into the SQL and must be the table's measurement column;
        /// GetWHOData passes Length for the Wfl table and Height for the Wfh table.
        /// </summary>
        private void SelectWHOData(string columnName, double height, byte sex, string tableName, DataSet ds)
        {
            // The value is formatted to one decimal to match table rows. For example, 75.34
            // becomes "75.3" and 0.4 becomes ".4". The invariant culture keeps the point as the
            // decimal separator whatever the user's culture.
            string strSql = "Select * From " + tableName + " Where " + columnName + "=" + height.ToString("#.0", CultureInfo.InvariantCulture) +
                " And Sex=" + sex.ToString();
            SelectTable(strSql, tableName, ds);
        }
        /// <summary>
        /// 取得WHO曲线坐标数据
        /// </summary>
        /// <param name="type">指标类型</param>
        /// <param name="sex">性别</param>
        /// <returns></returns>
        public DataSet GetWHOBaseCurveData(CalculateType type, byte sex)
        {
            // A type that matches no case returns an empty DataSet.
            DataSet ds = new DataSet();
            switch (type)
            {
                case CalculateType.WFA:
                    SelectWHOBaseCurveData(type, sex, "WHO_LMS_0_5_Weight", "WHO_LMS_0_5_M_Weight", ds);
                    break;
                case CalculateType.HFA:
                    SelectWHOBaseCurveData(type, sex, "WHO_LMS_0_5_Height", "WHO_LMS_0_5_M_Height", ds);
                    break;
                case CalculateType.WFL:
                    SelectWHOBaseCurveData(type, sex, "WHO_LMS_0_5_Wfl", "WHO_LMS_0_5_M_Wfl", ds);
                    break;
                case CalculateType.WFH:
                    SelectWHOBaseCurveData(type, sex, "WHO_LMS_0_5_Wfh", "WHO_LMS_0_5_M_Wfh", ds);
                    break;
                case CalculateType.BMI:
                    SelectWHOBaseCurveData(type, sex, "WHO_LMS_0_5_BMI", "WHO_LMS_0_5_M_BMI", ds);
                    break;
                case CalculateType.HCA:
                    SelectWHOBaseCurveData(type, sex, "WHO_LMS_0_5_HC", "WHO_LMS_0_5_M_HC", ds);
                    break;
                case CalculateType.ACA:
                    SelectWHOBaseCurveData(type, sex, "WHO_LMS_0_5_AC", "WHO_LMS_0_5_M_AC", ds);
                    break;
                case CalculateType.TSF:
                    SelectWHOBaseCurveData(type, sex, "WHO_LMS_0_5_TSF", "WHO_LMS_0_5_M_TSF", ds);
                    break;
                case CalculateType.SSF:
                    SelectWHOBaseCurveData(type, sex, "WHO_LMS_0_5_SSF", "WHO_LMS_0_5_M_SSF", ds);
                    break;
            }
            return ds;
        }

        private void SelectWHOBaseCurveData(CalculateType type, byte sex, string dayTableName, string monthTableName, DataSet ds)
        {
            string sqlStr = string.Empty;
            switch (type)
            {
                case CalculateType.WFA:
                case CalculateType.HCA:
                    // The lists are sample points along the curve. HFA and BMI request both day
                    // 730 and day 731, while WFA and HCA request only 731.
                    sqlStr = "Select Day, L, M, S From " + dayTableName + " Where (Day in (0, 7, 14, 28, 42, 61, 91, 122, 152, 183, 213, 244, 274, 304, 335, 365, 426, 487, 548, 609, 670, 731, 852, 1035, 1218, 1400, 1583, 1765, 1856)) And Sex=" + sex.ToString();
                    break;
                case CalculateType.HFA:
                    sqlStr = "Select Day, L, M, S From " + dayTableName + " Where (Day in (0, 7, 14, 28, 42, 61, 91, 122, 152, 183, 213, 244, 274, 304, 335, 365, 426, 487, 548, 609, 670, 730, 731, 852, 1035, 1218, 1400, 1583, 1765, 1856)) And Sex=" + sex.ToString();
                    break;
                case CalculateType.WFL:
                    // WFL samples Length from 45 to 110 and WFH samples Height from 65 to 120,
                    // matched exactly against the table values.
                    sqlStr = "Select Length, L, M, S From " + dayTableName + " Where (Length in (45, 50, 52, 54, 56, 58, 60, 62, 64, 66, 68, 70, 72, 74, 76, 78, 80, 82, 84, 86, 88, 90, 92, 96, 100, 104, 108, 110)) And Sex=" + sex.ToString();
                    break;
                case CalculateType.WFH:
                    sqlStr = "Select Height, L, M, S From " + dayTableName + " Where (Height in (65, 68, 70, 72, 74, 76, 78, 80, 82, 84, 86, 88, 90, 92, 96, 100, 104, 108, 112, 116, 120)) And Sex=" + sex.ToString();
                    break;
                case CalculateType.BMI:
                    sqlStr = "Select Day, L, M, S From " + dayTableName + " Where (Day in (0, 7, 14, 28, 42, 61, 91, 122, 152, 183, 213, 244, 274, 304, 335, 365, 426, 487, 548, 609, 670, 730, 731, 852, 1035, 1218, 1400, 1583, 1765, 1856)) And Sex=" + sex.ToString();
                    break;
                case CalculateType.ACA:
                case CalculateType.TSF:
                case CalculateType.SSF:
                    // These three indicators start at day 91, in line with GetWHOData reading them
                    // only when days > 90.
                    sqlStr = "Select Day, L, M, S From " + dayTableName + " Where (Day in (91, 122, 152, 183, 213, 244, 274, 304, 335, 365, 426, 487, 548, 609, 670, 730, 731, 852, 1035, 1218, 1400, 1583, 1765, 1856)) And Sex=" + sex.ToString();
                    break;
            }
            SelectTable(sqlStr, dayTableName, ds);
        }
    }
}
