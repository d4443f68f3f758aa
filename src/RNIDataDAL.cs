/*
 * Loads reference intake values from four SQL Server Compact tables, EnergyRNI, ElementsRNI,
 * VitaminsRNI and MicronutrientsUL, into one DataSet. The caller's age is first mapped to the
 * lower bound of its age band. The energy table uses finer bands than the other three. All queries
 * filter by group and sex. PAL narrows only the energy query, and pregnancy narrows every query
 * except the UL one.
 */
using System.Data;
using System.Globalization;
using System.Data.SqlServerCe;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 食物营养元素RNI和UL数据库操作类
    /// </summary>
    public class RNIDataDAL : SqlCeBaseDAL
    {
        public RNIDataDAL()
        {
        }
        /// <summary>
        /// 返回食物营养成分的RNI和UL数据
        /// </summary>
        /// <param name="group"></param>
        /// <param name="age"></param>
        /// <param name="sex"></param>
        /// <param name="pal"></param>
        /// <param name="pregnancy"></param>
        /// <returns></returns>
        public DataSet GetFoodNutrientRNIAndUL(byte group, double age, byte sex, byte? pal, byte? pregnancy)
        {
            // Example: age 2.5 falls in [2, 3), so the energy band is 2.
            double ageRNI = GetEnergyRNIAge(age);
            // Values are concatenated straight into the SQL. The band is formatted with
            // InvariantCulture so that 0.5 is written "0.5" whatever the user's culture.
            string sql = "Select * From EnergyRNI Where " +
                " energy_iGroup=" + group.ToString() + " And energy_iAge=" + ageRNI.ToString(CultureInfo.InvariantCulture) +
                " And energy_iSex=" + sex.ToString();
            // A null PAL leaves energy_iPal unfiltered; the other tables are never filtered by
            // PAL.
            if (pal != null)
            {
                sql += " And energy_iPal=" + pal.ToString();
            }
            if (pregnancy != null)
            {
                sql += " And energy_iPregnancy=" + pregnancy.ToString();
            }
            DataSet ds = SelectTable(sql, "EnergyRNI");
            // A single band serves the element, vitamin and UL queries. Example: age 2.5 falls in
            // [1, 4), giving 1.
            ageRNI = GetElementsRNIAge(age);
            sql = "Select * From ElementsRNI Where " +
                " erni_iGroup=" + group.ToString() + " And erni_iAge=" + ageRNI.ToString(CultureInfo.InvariantCulture) +
                " And erni_iSex=" + sex.ToString();
            if (pregnancy != null)
            {
                sql += " And erni_iPregnancy=" + pregnancy.ToString();
            }
            // The same DataSet is passed to each later SelectTable call and its result is kept, so
            // all four tables come back in one set.
            ds = SelectTable(sql, "ElementsRNI", ds);
            sql = "Select * From VitaminsRNI Where " +
                " vrni_iGroup=" + group.ToString() + " And vrni_iAge=" + ageRNI.ToString(CultureInfo.InvariantCulture) +
                " And vrni_iSex=" + sex.ToString();
            if (pregnancy != null)
            {
                sql += " And vrni_iPregnancy=" + pregnancy.ToString();
            }
            ds = SelectTable(sql, "VitaminsRNI", ds);

            // The UL query has no pregnancy filter.
            sql = "Select * From MicronutrientsUL Where " +
                " mul_iGroup=" + group.ToString() + " And mul_iAge=" + ageRNI.ToString(CultureInfo.InvariantCulture) +
                " And mul_iSex=" + sex.ToString();
            ds = SelectTable(sql, "MicronutrientsUL", ds);
            return ds;
        }
        /// <summary>
        /// 返回能量RNI年龄分组
        /// </summary>
        /// <param name="age"></param>
        /// <returns></returns>
        private double GetEnergyRNIAge(double age)
        {
            // Lower bounds of the bands, in ascending order, as GetRNIAge requires.
            double[] ages = new double[] { 0, 0.5, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 14, 18, 50, 60, 70, 80 };
            return GetRNIAge(age, ages);
        }
        /// <summary>
        /// 返回微量营养素和常量元素RNI年龄分组
        /// </summary>
        /// <param name="age"></param>
        /// <returns></returns>
        private double GetElementsRNIAge(double age)
        {
            double[] ages = new double[] { 0, 0.5, 1, 4, 7, 11, 14, 18, 50 };
            return GetRNIAge(age, ages);
        }
        /// <summary>
        /// Returns the bound ages[i] of the half-open interval [ages[i], ages[i+1]) that contains
        /// age. Example with the element bands: 3 gives 1, 0.5 gives 0.5, and 60 gives 50. Any age
        /// that no interval matches, whether above the last bound or below the first, reaches the
        /// final index and gets the last bound.
        /// </summary>
        private double GetRNIAge(double age, double[] ages)
        {
            double result = ages[0];
            for (int i = 0; i < ages.Length; i++)
            {
                if (i == ages.Length - 1)
                {
                    result = ages[i];
                    break;
                }
                if (ages[i] <= age && age < ages[i + 1])
                {
                    result = ages[i];
                    break;
                }
            }
            return result;
        }
    }
}
