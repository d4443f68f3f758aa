/*
 * Static helpers for the growth-curve application. They resolve and open files relative to the
 * executable's folder, open the help file, restart the application and check whether the Windows
 * user is an administrator. Search and sort keys from the UI are mapped to database column names,
 * column types and ChildModel property names. GetSearchSqlWhereCondition joins a column name,
 * type, value and match mode into a WHERE fragment. The remaining helpers round numbers, add
 * nullable doubles, compare application and database versions part by part, and map
 * connection-state codes to fill and stroke colors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Principal;

using System.Windows.Forms;
using System.Reflection;

namespace Cyriza.WinApp.GrowthCurve
{
    public class GrowthCurveHelper
    {
        public const string SUPPORT_LOCAL_DATABASE_VERSION = "2.0.0.0";
        public const string SUPPORT_REMOTE_DATABASE_VERSION = "2.0.0.0";

        #region Common


        /// <summary>
        /// The file name is joined to the executable's folder and started with its associated
        /// program. Any failure is only written to the console.
        /// </summary>
        public static void ShowFile(string fileName)
        {
            try
            {
                string dirPath = GetApplicationPath();
                fileName = dirPath + "\\" + fileName;

                System.Diagnostics.Process.Start(fileName);
            }
            catch (Exception ex)
            {
                Console.Write("Show File Occur Error.{0}", ex.Message);
            }

        }
        /// <summary>
        /// Returns the version of the WPF resource assembly as "Major.Minor.Build.Revision", or an
        /// empty string if reading it throws.
        /// </summary>
        public static string GetAssemblyVersion()
        {
            string assemblyVerson = String.Empty;
            try
            {
                //获取当前的程序集版本号
                Version v = System.Windows.Application.ResourceAssembly.GetName().Version;
                assemblyVerson = string.Format("{0}.{1}.{2}.{3}", v.Major, v.Minor, v.Build, v.Revision);
            }
            catch
            {
            }
            return assemblyVerson;
        }

        /// <summary>
        /// 删除相关图像文件
        /// </summary>
        public static void DeleteImageFile(string fileName)
        {
            string dirPath = GetApplicationPath();
            string imageDir = dirPath + @"/Images/";
            if (!String.IsNullOrEmpty(fileName))
            {
                string fileNameDir = imageDir + fileName;
                try
                {
                    if (File.Exists(fileNameDir))
                    {
                        File.Delete(fileNameDir);
                    }
                }
                catch { }
            }
        }


        /// <summary>
        /// Folder of the assembly that contains this code. All the relative paths in this class are
        /// based on it.
        /// </summary>
        public static string GetApplicationPath()
        {
            return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        }
        /// <summary>
        /// Shows the message in an information box and returns false when the file is missing. It
        /// returns true without any UI when the file exists.
        /// </summary>
        public static bool CheckFileExists(string relativePath, string message)
        {
            string appDir = GetApplicationPath();
            string fileIndex = appDir + "\\" + relativePath;

            if (!File.Exists(fileIndex))
            {
                System.Windows.MessageBox.Show(message, "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            return true;
        }

        #endregion

        #region GrowthCurve


        /// <summary>
        /// Null or empty returns null, which GetSearchSqlWhereCondition treats as "no filter". Any
        /// other unrecognized key, including "NickName", maps to chi_sNickName.
        /// </summary>
        public static string GetFieldNameFromSearchKey(string searchKey)
        {
            if (String.IsNullOrEmpty(searchKey))
            {
                return null;
            }

            string fieldName = "chi_sNickName";

            switch (searchKey)
            {
                case "Name":
                    fieldName = "chi_sName";
                    break;
                case "Number":
                    fieldName = "chi_sNumber";
                    break;
                case "BirthDate":
                    fieldName = "chi_dBirthDate";
                    break;
            }

            return fieldName;
        }
        /// <summary>
        /// Only "BirthDate" is a DateTime column; every other key, including null, is NVarChar.
        /// </summary>
        public static SqlDbType GetFieldTypeFromSearchKey(string searchKey)
        {
            if (String.IsNullOrEmpty(searchKey))
            {
                return SqlDbType.NVarChar;
            }
            SqlDbType type = SqlDbType.NVarChar;
            switch (searchKey)
            {
                case "BirthDate":
                    type = SqlDbType.DateTime;
                    break;
            }

            return type;
        }
        /// <summary>
        /// Despite the parameter name, this maps sort keys: "Name" becomes FullName. Null, empty,
        /// "BirthDate" and any unknown key fall to BirthDate.
        /// </summary>
        public static string GetPropertyNameFromSortKey(string searchKey)
        {
            if (String.IsNullOrEmpty(searchKey))
            {
                searchKey = "";
            }

            string propertyName = "BirthDate";

            switch (searchKey)
            {
                case "Name":
                    propertyName = "FullName";
                    break;
                case "Number":
                    propertyName = "Number";
                    break;
                case "NickName":
                    propertyName = "NickName";
                    break;
            }

            return propertyName;
        }
        /// <summary>
        /// Returns an empty string unless field, value and mode are all non-empty. For NVarChar
        /// columns, mode "1" builds an equality test and any other mode builds a contains test. For
        /// example, chi_sName, value Li and mode "2" give chi_sName like '%Li%'. DateTime columns
        /// match the same calendar day through DateDiff, numeric types compare unquoted, and any
        /// other type returns an empty string.
        /// </summary>
        public static string GetSearchSqlWhereCondition(string fieldName, SqlDbType fieldType, string value, string preciseSearch)
        {
            string sqlWhere = "";

            if (!string.IsNullOrEmpty(fieldName)
                && !string.IsNullOrEmpty(value)
                && !String.IsNullOrEmpty(preciseSearch))
            {
                if (fieldType == SqlDbType.NVarChar)
                {
                    if (preciseSearch == "1")
                    {
                        sqlWhere += fieldName + "='" + value + "'";
                    }
                    else
                    {
                        sqlWhere += fieldName + " like '%" + value + "%'";
                    }
                }
                else if (fieldType == SqlDbType.DateTime)
                {
                    sqlWhere += @"DateDiff(d, " + fieldName + @", '" + value + @"') = 0";
                }
                else if (fieldType == SqlDbType.TinyInt || fieldType == SqlDbType.SmallInt || fieldType == SqlDbType.Int || fieldType == SqlDbType.Decimal || fieldType == SqlDbType.Money)
                {
                    sqlWhere += fieldName + "=" + value;
                }
            }

            return sqlWhere;
        }

        public static int GetRoundValue(double d)
        {
            // Adds 0.5 and truncates toward zero: 2.5 gives 3 and 2.4 gives 2. For negative input
            // it differs from ordinary rounding: -2.6 becomes -2.1, which truncates to -2.
            return (int)Math.Truncate(d + 0.5);
        }

        /// <summary>
        /// Treats null as a missing value rather than as a reason for a null result. If both are
        /// null the result is null, if one is null the other is returned, and otherwise the two
        /// values are added.
        /// </summary>
        public static double? NullableDoubleAdd(double? a, double? b)
        {
            if (!a.HasValue && !b.HasValue)
            {
                return null;
            }
            else if (!a.HasValue)
            {
                return b;
            }
            else if (!b.HasValue)
            {
                return a;
            }

            double? ad = a;
            double? bd = b;

            if (!ad.HasValue || !bd.HasValue)
            {
                return null;
            }

            return ad.GetValueOrDefault() + bd.GetValueOrDefault();
        }


        public static void ShowHelp()
        {
            try
            {
                // The help path is relative and not joined to GetApplicationPath, so it depends on
                // how Help.ShowHelp resolves it. Any failure is ignored.
                Help.ShowHelp(null, "Help/GrowthCurveHelp.chm");
            }
            catch { };
        }
        public static void ShowHelp(string topic)
        {
            try
            {
                // Opens a single topic page named after the argument. For example, "Children"
                // opens Children.htm inside the help file.
                Help.ShowHelp(null, "Help/GrowthCurveHelp.chm", HelpNavigator.Topic, topic + ".htm");
            }
            catch { };
        }

        /// <summary>
        /// 检测数据库版本
        /// </summary>
        /// <returns>1，支持数据库；2，数据库版本低；3，数据库版本高，本程序不支持数据库；4，错误</returns>
        public static int CheckDatabaseVersion(IUpgradeDAL upgradeDAL, int mainVersion, int minVersion, int buildVersion, int revisions, out string databaseVersion)
        {
            int result = 1;
            databaseVersion = "";

            DataSet ds = upgradeDAL.GetDatabaseVersion();
            DataTable dt = ds.Tables["GCSYS"];
            if (dt != null && dt.Rows.Count > 0)
            {
                // 存在GCSYS版本记录
                DataRow sysData = dt.Rows[0];
                // Each column is unboxed with (int), so a value that is DBNull or of another
                // numeric type throws InvalidCastException to the caller.
                int databaseMain = (int)sysData["GC_iMainVersion"];
                int databaseMin = (int)sysData["GC_iMinVersion"];
                int databaseBuild = (int)sysData["GC_iBuildVersion"];
                int databaseRevisions = (int)sysData["GC_iRevisions"];

                databaseVersion = string.Format("{0}.{1}.{2}.{3}", databaseMain, databaseMin, databaseBuild, databaseRevisions);

                // 主版本
                if (mainVersion > databaseMain)  // 应用程序主版本大于数据库主版本
                {
                    result = 2;//数据库版本低，请升级数据库
                    return result;
                }
                else if (mainVersion < databaseMain) // 应用程序主版本小于数据库主版本
                {
                    result = 3;//应用程序版本低，请升级应用程序
                    return result;
                }


                // 次版本
                if (minVersion > databaseMin)  // 应用程序次版本大于数据库次版本
                {
                    result = 2;//数据库版本低，请升级数据库
                    return result;
                }
                else if (minVersion < databaseMin) // 应用程序次版本小于数据库次版本
                {
                    result = 3;//应用程序版本低，请升级应用程序
                    return result;
                }

                // 修订版本
                if (buildVersion > databaseBuild)  // 应用程序修订版本大于数据库修订版本
                {
                    result = 2;//数据库版本低，请升级数据库
                    return result;
                }
                else if (buildVersion < databaseBuild) // 应用程序修订版本小于数据库修订版本
                {
                    result = 3;//应用程序版本低，请升级应用程序
                    return result;
                }

                // 次修订版本
                if (revisions > databaseRevisions)  // 应用程序次修订版本大于数据库次修订版本
                {
                    result = 2;//数据库版本低，请升级数据库
                    return result;

                }
                else if (revisions < databaseRevisions) // 应用程序次修订版本小于数据库次修订版本
                {
                    result = 3;//应用程序版本低，请升级应用程序
                    return result;
                }

                result = 1;//数据库版本可用
            }
            else
            {
                result = 4;//错误
            }



            return result;
        }
        /// <summary>
        /// 重新启动应用程序
        /// </summary>
        public static void RestartApplication()
        {
            // Starts a new instance through the Windows Forms API, then shuts down the current WPF
            // application.
            System.Windows.Forms.Application.Restart();
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// 数据库连接状态颜色
        /// </summary>
        public static Color GetDbConnectionStateFillColor(int state)
        {
            switch (state)
            {

                case 1:
                    return Colors.LightGreen;
                case 2:
                    return Colors.Red;
                case 3:
                    return Colors.Yellow;
                default:
                    return Colors.Transparent;
            }
        }
        /// <summary>
        /// 数据库连接状态颜色
        /// </summary>
        public static Color GetDbConnectionStateStrokeColor(int state)
        {
            switch (state)
            {

                case 1:
                    return Colors.Green;
                case 2:
                    return Colors.DarkRed;
                case 3:
                    return Colors.Goldenrod;
                default:
                    return Colors.Transparent;
            }
        }

        /// <summary>
        /// 判断当前登录用户是否是Administrators组内的用户。
        /// </summary>
        /// <returns>bool</returns>
        public static bool GetUserIsInRoleAdministrator()
        {
            WindowsIdentity wi = WindowsIdentity.GetCurrent();
            WindowsPrincipal wp = new WindowsPrincipal(wi);
            return wp.IsInRole(WindowsBuiltInRole.Administrator);
        }
        #endregion
    }
}
