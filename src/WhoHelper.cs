/*
 * Holds the calculations and chart settings for child growth assessment: age text, BMI,
 * length/height correction, z-scores and centiles from L, M and S parameters, percentiles, axis
 * ranges, tick spacing, and text and numeric ratings by z-score. Data flows one way. A measurement
 * and its L, M and S values give a z-score through CalculateZscore. That z-score feeds the
 * assessment, state and percentile methods, and the state codes 0 to 4 select point colours in
 * GetGrowthStateFillColor and GetGrowthStateStrokeColor. All members are static and keep no state.
 */
using System;
using System.Windows.Media;

namespace Cyriza.WinApp.GrowthCurve
{
    public class WhoHelper
    {
        /// <summary>
        /// Equals 365.25 / 12, matching the year length the axis methods use; it turns day counts
        /// into months for ages, axis bounds and tick spacing.
        /// </summary>
        public const double DaysOfMonth = 30.4375;

        /// <summary>
        /// 计算两个日期之间的年数
        /// </summary>
        /// <param name="toDate">到指定日期</param>
        /// <param name="birthDate">出生日期</param>
        public static string CalculateAge(DateTime toDate, DateTime birthDate)
        {
            // Examples: 0 days gives "0 天 (出生)", 20 days gives "2 周 6 天", 100 days gives "3 月 9 天
            // (百天)" and 400 days gives "1 年 1 月". A to-date before the birth date gives "NA".
            string result = "NA";
            //天数
            int days = (toDate.Date - birthDate.Date).Days;
            if (days < 0) { return result; }
            string remark = "";
            if (days == 0) { remark = " (出生)"; }
            // Every count from 7 to 91 gives 1 to 13 weeks, so this block returns for all counts
            // up to 91, and the month logic only sees 92 days or more.
            if (days <= 91)
            {
                //周
                int weeks = days / 7;
                //余下天数
                int restDays = days % 7;
                // Under 7 days the age is shown in days; day 0 is the only case that carries the
                // birth remark.
                if (weeks < 1)
                {
                    return string.Format("{0} 天{1}", days, remark);
                }
                else if (weeks <= 13)
                {
                    return string.Format("{0} 周 {1} 天", weeks, restDays);
                }
            }
            string remark2 = "";
            // Exactly 100 days always lands in the under-12-months branch, so this remark is only
            // shown there.
            if (days == 100) { remark2 = " (百天)"; }
            //月数
            double month = (double)days / (double)DaysOfMonth;
            //月数直接截至取整
            int months = (int)Math.Truncate(month);
            if (months < 12)
            {
                // Leftover days are rounded to the nearest day: for 100 days, 100 / 30.4375 is
                // about 3.285, so months is 3, and 100 - 91.3125 = 8.6875, plus 0.5 is 9.1875,
                // truncated to 9.
                int restDays = (int)Math.Truncate(days - months * DaysOfMonth + 0.5d);
                return string.Format("{0} 月 {1} 天{2}", months, restDays, remark2);
            }
            else
            {
                //年数 
                int years = months / 12;
                //月数
                months = months % 12;
                result = string.Format("{0} 年 {1} 月", years, months);
                return result;
            }
        }

        /// <summary>
        /// 计算BMI（身体质量指数）
        /// </summary>
        /// <param name="weight">体重</param>
        /// <param name="height">身高（注意单位）</param>
        /// <returns></returns>
        public static double CalculateBMI(double weight, double height)
        {
            // A zero height returns 0 instead of dividing by zero; other values, negative ones
            // included, go straight into the formula.
            double result = 0.0d;
            if (height != 0)
            {
                //身高和体重的单位必须分别是：米，公斤
                //BMI = 体重 / ( 身高 * 身高 )
                //注意，身高的单位要从*厘米*换算到*米*，所以除以10000
                double heightM = (height * height) / 10000.0d;
                result = weight / heightM;
            }
            return result;
        }

        /// <summary>
        /// 若测量过程方法不正确，则身长/身高等测量数据需要校正
        /// </summary>
        /// <param name="height">身长/身高</param>
        /// <param name="isStanding">站立量：1=是 2=否</param>
        /// <param name="days">天（含闰年）</param>
        /// <returns></returns>
        public static double GetCorrectLengthOrHeight(double height, byte isStanding, int days)
        {
            // Under 731 days a standing measurement gets 0.7 added. From 731 days on, any
            // isStanding value other than 1 gets 0.7 subtracted. Example: 80.0 at 400 days,
            // standing, becomes 80.7.
            double result = height;
            if (days < 731)
            {
                //2岁以下
                //校正到WHO标准，应卧位测量
                if (isStanding == 1)
                {
                    result += 0.7d;
                }
            }
            else
            {
                //2岁以上
                //校正到WHO标准，应立位测量
                if (isStanding != 1)
                {
                    result -= 0.7d;
                }
            }
            return result;
        }

        /// <summary>
        /// 计算 Zscore (标化分)
        /// </summary>
        /// <param name="y">测量数据（体检儿童的测量值）</param>
        /// <param name="l">lambada</param>
        /// <param name="m">mu</param>
        /// <param name="s">sigma</param>
        /// <param name="type">计算指标的枚举类型</param>
        public static double CalculateZscore(double y, double l, double m, double s, CalculateType type)
        {
            // Raw score ((y / m)^l - 1) / (s * l); for l = 0.5, m = 10, s = 0.1 and y = 14 it is
            // (1.1832 - 1) / 0.05, about 3.66.
            double result = (Math.Pow(y / m, l) - 1) / (s * l);
            double maxZ;
            double minZ;
            // HFA and HCA keep the raw value. Every other type replaces a raw value beyond plus or
            // minus 3 with a linear extension, scaled by the gap between the measurements at 2 and
            // 3 SD.
            switch (type)
            {
                case CalculateType.HFA:
                    break;
                case CalculateType.HCA:
                    break;
                default:
                    //Zscore分左右两边不对称 修正
                    if (result > 3)
                    {
                        // Continuing the example: the 3 SD value is 10 * 1.15^2 = 13.225 and the 2
                        // SD value is 10 * 1.1^2 = 12.1, so the result is 3 + (14 - 13.225) /
                        // 1.125, about 3.69 instead of 3.66.
                        double sd3pos = m * Math.Pow(1 + l * s * 3, 1 / l);
                        double sd2pos = m * Math.Pow(1 + l * s * 2, 1 / l);
                        double sd23pos = sd3pos - sd2pos;
                        result = 3 + ((y - sd3pos) / sd23pos);
                    }
                    else if (result < -3)
                    {
                        double sd2neg = m * Math.Pow(1 + l * s * -2, 1 / l);
                        // On the low side the step is the gap from the -3 SD value to the -2 SD
                        // value, and y is measured from the -3 SD value, so a y below that value
                        // gives a result under -3.
                        double sd3neg = m * Math.Pow(1 + l * s * -3, 1 / l);
                        double sd23neg = sd2neg - sd3neg;
                        result = -3 + ((y - sd3neg) / sd23neg);
                    }
                    break;
            }
            // Final clamp: WFA to -6..5, HFA to -6..6, every other type to -5..5.
            maxZ = 5;
            minZ = -5;
            if (type == CalculateType.WFA)
            {
                maxZ = 5;
                minZ = -6;
            }
            else if (type == CalculateType.HFA)
            {
                maxZ = 6;
                minZ = -6;
            }
            if (result > maxZ) { result = maxZ; }
            else if (result < minZ) { result = minZ; }
            return result;
        }

        /// <summary>
        /// 计算 Centiles (百分位法)
        /// </summary>
        /// <param name="zscore">Zscore (标化分)</param>
        /// <param name="l">lambada</param>
        /// <param name="m">mu</param>
        /// <param name="s">sigma</param>
        public static double? CalculateCentiles(double zscore, double l, double m, double s)
        {
            // Inverts the z-score formula to give the measurement at a given score, so z = 0
            // returns m. Scores outside -3..3, including clamped ones, give null.
            if (zscore <= 3.0d && zscore >= -3.0d)
            {
                double result = m * Math.Pow(1 + l * s * zscore, 1 / l);
                return result;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 根据Zscore (标化分) 计算正态分布Nomal Distribution对应的百分位
        /// </summary>
        /// <param name="zscore">Zscore (标化分)</param>
        public static double? ZscoreToPercentile(double zscore)
        {
            if (zscore <= 3.0d && zscore >= -3.0d)
            {
                // A polynomial approximation of the standard normal cumulative distribution,
                // worked on the absolute value and mirrored for negative scores. Example: z = 0
                // gives f = 1 and a polynomial sum of about 1.2533, which times 1/sqrt(2π) is
                // about 0.5, so 50 is returned. The result is a percentage from 0 to 100.
                double p = 0;
                double f = 0;
                double d = 0;
                p = Math.Abs(zscore);
                f = 1 / (1 + 0.2316419 * p);
                d = 1 - (1 / Math.Sqrt(2 * Convert.ToDouble(Math.PI.ToString()))) * Math.Exp(-p * p / 2) * (0.31938153 * f - 0.356563782 * f * f + 1.781477937 * Math.Pow(f, 3) - 1.821255978 * Math.Pow(f, 4) + 1.330274429 * Math.Pow(f, 5));
                if (zscore < 0)
                {
                    return (1 - d) * 100;
                }
                else
                {
                    return d * 100;
                }
            }
            else
            {
                return null;
            }
        }

        //获取图形坐标轴最小值
        public static double GetXAxisMinValue(CalculateType type, byte sex, CalculateMethod method, CurvePeriodType curvePeriod)
        {
            // Weight-for-length and weight-for-height axes are lengths, while the default case
            // works in days. SSF, TSF and ACA start at 3 months, but period f6to2 or f2to5 then
            // overrides any default-case type with 182.625 or 730.5 days. Every other default-case
            // type and period starts at 0.
            double value = 0;
            switch (type)
            {
                case CalculateType.WFL:
                    value = 45.0d;//45cm
                    break;
                case CalculateType.WFH:
                    value = 65.0d;//65cm
                    break;
                default:
					  if (type == CalculateType.SSF || type == CalculateType.TSF || type == CalculateType.ACA)
					  {
						   value = 3.0 * WhoHelper.DaysOfMonth; //3 * DaysOfMonth(30.4375) = 91.3125天
            }
            if (curvePeriod == CurvePeriodType.f6to2)
            {
                value = 0.5 * 365.25; //0.5 * 365.25 = 182.625天
            }
            else if (curvePeriod == CurvePeriodType.f2to5)
            {
                value = 2 * 365.25; //2 * 365.25 = 730.5天
            }
                   break;
            }
            return value;
        }
        //获取图形坐标轴最大值
        public static double GetXAxisMaxValue(CalculateType type, byte sex, CalculateMethod method, CurvePeriodType curvePeriod)
        {
            // The default case keeps 1856 unless the period is f0to6 (182.625 days) or f0to2/f6to2
            // (730.5 days).
            double value = 1856d;
            switch (type)
            {
                case CalculateType.WFL:
                    value = 1.1 * 100; //1.1 * 100 = 110cm
                    break;
                case CalculateType.WFH:
                    value = 1.2 * 100; //1.2 * 100 = 120cm
                    break;
                default:
            if (curvePeriod == CurvePeriodType.f0to6)
            {
                value = 0.5 * 365.25; //0.5 * 365.25 = 182.625天
            }
            else if (curvePeriod == CurvePeriodType.f0to2 || curvePeriod == CurvePeriodType.f6to2)
            {
                value = 2 * 365.25; //2 * 365.25 = 730.5天
            }
                   break;
            }
            return value;
        }
        //获取图形坐标轴最小值
        public static double GetYAxisMinValue(CalculateType type, byte sex, CalculateMethod method, CurvePeriodType curvePeriod)
        {
            // Types without a case below get 0.
            double value = 0;
            switch (type)
            {
                case CalculateType.WFA:
                    value = (double)0; //kg
                    break;
                case CalculateType.HFA:
                    value = 40; //cm (身长40)
                    break;
                case CalculateType.WFL:
                    value = (double)0; //kg
                    break;
                case CalculateType.WFH:
                    value = (double)4; //kg
                    break;
                case CalculateType.BMI:
                    value = (double)8; //kg/m2
                    break;
                case CalculateType.HCA:
                    value = (double)28; // cm
                    break;
                case CalculateType.ACA:
                    value = (double)8; //cm = M/4 + 2
                    break;
                case CalculateType.TSF:
                    value = (double)3; //mm (最小3)
                    break;
                case CalculateType.SSF:
                    value = (double)2; //mm (最小2)
                    break;
            }
            return value;
        }
        //获取指标的Y轴最大值
        public static double GetYAxisMaxValue(CalculateType type, byte sex, CalculateMethod method, CurvePeriodType curvePeriod)
        {
            // For each type and sex the zscore method gets a larger bound than any other method.
            // The exceptions are BMI, fixed at 24, and male SSF, fixed at 15. Types without a case
            // get 0.
            double value = 0;
            switch (type)
            {
                case CalculateType.WFA:
                    if (sex == (byte)Sex.Male)
                    {
                        // Periods other than f0to6, f0to2 and f6to2 use the last branch in each
                        // sex block.
                        if ((byte)curvePeriod == (byte)CurvePeriodType.f0to6)
                        {
                            value = (method == CalculateMethod.zscore) ? 13d : 12d;
                        }
                        else if (curvePeriod == CurvePeriodType.f0to2 || curvePeriod == CurvePeriodType.f6to2)
                        {
                            value = (method == CalculateMethod.zscore) ? 20d : 17d;
                        }
                        else
                        {
                            value = (method == CalculateMethod.zscore) ? 30d : 26d;
                        }
                    }
                    else
                    {
                        if ((byte)curvePeriod == (byte)CurvePeriodType.f0to6)
                        {
                            value = (method == CalculateMethod.zscore) ? 12.5d : 11.5d;
                        }
                        else if (curvePeriod == CurvePeriodType.f0to2 || curvePeriod == CurvePeriodType.f6to2)
                        {
                            value = (method == CalculateMethod.zscore) ? 19d : 16d;
                        }
                        else
                        {
                            value = (method == CalculateMethod.zscore) ? 32d : 26.5d;
                        }
                    }
                    break;
                case CalculateType.HFA:
                    if (sex == (byte)Sex.Male)
                    {
                        if ((byte)curvePeriod == (byte)CurvePeriodType.f0to6)
                        {
                            value = (method == CalculateMethod.zscore) ? 80d : 78d;
                        }
                        else if (curvePeriod == CurvePeriodType.f0to2 || curvePeriod == CurvePeriodType.f6to2)
                        {
                            value = (method == CalculateMethod.zscore) ? 105d : 100d;
                        }
                        else
                        {
                            value = (method == CalculateMethod.zscore) ? 130d : 122.5d;
                        }
                    }
                    else
                    {
                        if ((byte)curvePeriod == (byte)CurvePeriodType.f0to6)
                        {
                            value = (method == CalculateMethod.zscore) ? 82d : 80d;
                        }
                        else if (curvePeriod == CurvePeriodType.f0to2 || curvePeriod == CurvePeriodType.f6to2)
                        {
                            value = (method == CalculateMethod.zscore) ? 105d : 100d;
                        }
                        else
                        {
                            value = (method == CalculateMethod.zscore) ? 125d : 122.5d;
                        }
                    }
                    break;
                case CalculateType.WFL:
                    if (sex == (byte)Sex.Male)
                    {
                        value = (method == CalculateMethod.zscore) ? 26d : 23.5d;
                    }
                    else
                    {
                        value = (method == CalculateMethod.zscore) ? 26.5d : 23.5d;
                    }
                    break;
                case CalculateType.WFH:
                    if (sex == (byte)Sex.Male)
                    {
                        value = (method == CalculateMethod.zscore) ? 32d : 28.5d;
                    }
                    else
                    {
                        value = (method == CalculateMethod.zscore) ? 33d : 29.5d;
                    }
                    break;
                case CalculateType.BMI:
                    value = (double)24; //kg/m2
                    break;
                case CalculateType.HCA:
                    if (sex == (byte)Sex.Male)
                    {
                        value = (method == CalculateMethod.zscore) ? 56d : 55d;
                    }
                    else
                    {
                        value = (method == CalculateMethod.zscore) ? 55d : 54d;
                    }
                    break;
                case CalculateType.ACA:
                    if (sex == (byte)Sex.Male)
                    {
                        value = (method == CalculateMethod.zscore) ? 22d : 20d; //cm = M/4 + 2
                    }
                    else
                    {
                        value = (method == CalculateMethod.zscore) ? 23d : 20.8d;
                    }
                    break;
                case CalculateType.TSF:
                    if (sex == (byte)Sex.Male)
                    {
                        value = (method == CalculateMethod.zscore) ? 18.6d : 13.6d; //mm
                    }
                    else
                    {
                        value = (method == CalculateMethod.zscore) ? 21.5d : 15.2d;
                    }
                    break;
                case CalculateType.SSF:
                    if (sex == (byte)Sex.Male)
                    {
                        value = 15.0d; //mm
                    }
                    else
                    {
                        value = (method == CalculateMethod.zscore) ? 19.2d : 11.4d;
                    }
                    break;
            }
            return value;
        }

        /// <summary>
        /// 根据画布图形区域高度和单位像素计算X轴和Y轴的主副标尺刻度
        /// </summary>
        /// <param name="curveType">指标类型</param>
        /// <param name="areaHeight">图形区高度(pixel)</param>
        /// <param name="xUnitPixel">X坐标单位像素</param>
        /// <param name="yUnitPixel">Y坐标单位像素</param>
        /// <param name="xMainScale">X轴主要标尺刻度天数</param>
        /// <param name="xSubScale">X轴次要标尺刻度天数</param>
        /// <param name="yMainScale">Y轴主要标尺刻度单位值</param>
        /// <param name="ySubScale">Y轴次要标尺刻度单位值</param>
        /// <returns></returns>
        public static void GetGrowthCurveAxisScale(CalculateType curveType, double areaHeight, double xUnitPixel, double yUnitPixel,
            out double xMainScale, out double xSubScale, out double yMainScale, out double ySubScale)
        {
            // An areaHeight below 500 pixels selects wider Y tick spacing, so fewer labels crowd a
            // short plot.
            double norm = 500;
            xMainScale = 0;
            xSubScale = 0;
            yMainScale = 0;
            ySubScale = 0;
            // Example: an xUnitPixel of 1.0 fails the first test and passes the second, so main X
            // ticks are 2 months (60.875 days) apart; at 0.4 or below they are 12 months apart.
            // Minor ticks are 1 month on the day-based charts.
            if (xUnitPixel > 1.5)
            {
                xMainScale = (double)WhoHelper.DaysOfMonth; //1 month
            }
            else if (xUnitPixel > 0.8)
            {
                xMainScale = 2 * (double)WhoHelper.DaysOfMonth; //2 months
            }
            else if (xUnitPixel > 0.4)
            {
                xMainScale = 4 * (double)WhoHelper.DaysOfMonth; //4 months
            }
            else
            {
                xMainScale = 12 * (double)WhoHelper.DaysOfMonth; //12 months
            }
            xSubScale = (double)WhoHelper.DaysOfMonth; //1 month
            switch (curveType)
            {
                case CalculateType.WFA:
                    if (areaHeight < norm)
                    {
                        yMainScale = 5;
                        ySubScale = 1;
                    }
                    else
                    {
                        yMainScale = 2;
                        ySubScale = 1;
                    }
                    break;
                case CalculateType.HFA:
                    if (areaHeight < norm)
                    {
                        yMainScale = 10;
                        ySubScale = 5;
                    }
                    else
                    {
                        yMainScale = 5;
                        ySubScale = 1;
                    }
                    break;
            case CalculateType.WFL:
               // Weight-for-length and weight-for-height have length on the X axis, so the
               // day-based spacing set above is replaced by 10 and 1.
               xMainScale = 10;
               xSubScale = 1;
               if (areaHeight < norm)
               {
                  yMainScale = 5;
                  ySubScale = 1;
               }
               else
               {
                  yMainScale = 2;
                  ySubScale = 1;
               }
                    break;
            case CalculateType.WFH:
               xMainScale = 10;
               xSubScale = 1;
               if (areaHeight < norm)
               {
                  yMainScale = 5;
                  ySubScale = 1;
               }
               else
               {
                  yMainScale = 2;
                  ySubScale = 1;
               }
                    break;
                // BMI uses 2 and 1 whatever the height; types without a case leave both Y scales
                // at 0.
                case CalculateType.BMI:
                    if (areaHeight < norm)
                    {
                        yMainScale = 2;
                        ySubScale = 1;
                    }
                    else
                    {
                        yMainScale = 2;
                        ySubScale = 1;
                    }
                    break;
                case CalculateType.HCA:
                    if (areaHeight < norm)
                    {
                        yMainScale = 5;
                        ySubScale = 1;
                    }
                    else
                    {
                        yMainScale = 2;
                        ySubScale = 1;
                    }
                    break;
                case CalculateType.ACA:
                    if (areaHeight < norm)
                    {
                        yMainScale = 2;
                        ySubScale = 1;
                    }
                    else
                    {
                        yMainScale = 1;
                        ySubScale = 0.2;
                    }
                    break;
                case CalculateType.TSF:
                    if (areaHeight < norm)
                    {
                        yMainScale = 2;
                        ySubScale = 1;
                    }
                    else
                    {
                        yMainScale = 1;
                        ySubScale = 0.2;
                    }
                    break;
                case CalculateType.SSF:
                    if (areaHeight < norm)
                    {
                        yMainScale = 2;
                        ySubScale = 1;
                    }
                    else
                    {
                        yMainScale = 1;
                        ySubScale = 0.2;
                    }
                    break;
            }
        }

        /// <summary>
        /// 根据Z分计算评估结果
        /// </summary>
        /// <param name="wfa_z">体重/年龄的Z分</param>
        public static string GetWFAAssessmentByZscore(double? wfa_z)
        {
            string result = "";
            // A missing score returns "<空>" instead of an empty string.
            if (!wfa_z.HasValue)
            {
                return "<空>";
            }
            // Together the three tests match any score above 1. Scores from -2 to 1, both
            // included, count as normal; exactly -2 is not underweight, because that test needs a
            // value below -2.
            if (wfa_z.Value > 3
                || (wfa_z.Value <= 3 && wfa_z.Value > 2)
                || (wfa_z.Value <= 2 && wfa_z.Value > 1))
            {
                result = "儿童生长发育可能出现了问题，请参考 身长/身高别体重 或 BMI 的评价";
            }
            else if (wfa_z.Value < -2 && wfa_z.Value >= -3)
            {
                result = "体重不足";
            }
            else if (wfa_z.Value < -3)
            {
                result = "严重体重不足";
            }
            else
            {
                result = "正常";
            }
            return result;
        }

        /// <summary>
        /// 根据Z分计算评估结果
        /// </summary>
        /// <param name="lhfa_z">身长/身高年龄的Z分</param>
        public static string GetLHFAAssessmentByZscore(double? lhfa_z)
        {
            if (!lhfa_z.HasValue)
            {
                return "<空>";
            }
            string result;
            // Only scores above 3 get a separate text on the high side; anything from -2 up to 3
            // counts as normal.
            if (lhfa_z.Value > 3)
            {
                result = "儿童在这个范围是非常高的。身材高很少表明生长发育出现问题。但如果过于严重，可能表明儿童有内分泌紊乱的问题，如脑垂体瘤等。儿童在这个范围内，您需要检查是否存在内分泌紊乱的问题（例如：儿童的父母身高正常，儿童的身高却超出年龄正常值太多的情况）。";
            }
            else if (lhfa_z.Value < -2 && lhfa_z.Value >= -3)
            {
                result = "发育迟缓（发育迟缓或严重发育迟缓有超重的可能性）";
            }
            else if (lhfa_z.Value < -3)
            {
                result = "严重发育迟缓（发育迟缓或严重发育迟缓有超重的可能性）";
            }
            else
            {
                result = "正常";
            }
            return result;
        }

        /// <summary>
        /// 根据Z分计算评估结果
        /// </summary>
        /// <param name="wflh_z">身长/身高别体重的Z分</param>
        public static string GetWFLHAssessmentByZscore(double? wflh_z)
        {
            if (!wflh_z.HasValue)
            {
                return "<空>";
            }
            string result;
            // Bands are: above 3, (2, 3], (1, 2], [-3, -2), below -3, and [-2, 1] as normal.
            // Example: 2.0 falls in the (1, 2] band.
            if (wflh_z.Value > 3)
            {
                result = "肥胖";
            }
            else if (wflh_z.Value <= 3 && wflh_z.Value > 2)
            {
                result = "超重";
            }
            else if (wflh_z.Value <= 2 && wflh_z.Value > 1)
            {
                result = "可能有超重的风险（儿童在这个范围内，可能有超重的风险。如果Z评分有向 2 靠拢的趋势，则风险更明确）";
            }
            else if (wflh_z.Value < -2 && wflh_z.Value >= -3)
            {
                result = "消瘦";
            }
            else if (wflh_z.Value < -3)
            {
                result = "严重消瘦";
            }
            else
            {
                result = "正常";
            }
            return result;
        }

        /// <summary>
        /// 根据Z分计算评估结果
        /// </summary>
        /// <param name="bmi_z">BMI年龄的Z分</param>
        public static string GetBMIAssessmentByZscore(double? bmi_z)
        {
            if (!bmi_z.HasValue)
            {
                return "<空>";
            }
            string result;
            // Same bands and texts as GetWFLHAssessmentByZscore.
            if (bmi_z.Value > 3)
            {
                result = "肥胖";
            }
            else if (bmi_z.Value <= 3 && bmi_z.Value > 2)
            {
                result = "超重";
            }
            else if (bmi_z.Value <= 2 && bmi_z.Value > 1)
            {
                result = "可能有超重的风险（儿童在这个范围内，可能有超重的风险。如果Z评分有向 2 靠拢的趋势，则风险更明确）";
            }
            else if (bmi_z.Value < -2 && bmi_z.Value >= -3)
            {
                result = "消瘦";
            }
            else if (bmi_z.Value < -3)
            {
                result = "严重消瘦";
            }
            else
            {
                result = "正常";
            }
            return result;
        }

        /// <summary>
        /// 根据Z分计算状态
        /// </summary>
        /// <param name="wfa_z">体重/年龄的Z分</param>
        public static int GetWFAStateByZscore(double? wfa_z)
        {
            // Codes are 0 for no score, 1 for the normal band and 2, 3 and 4 for the other bands;
            // they select the colours in GetGrowthStateFillColor and GetGrowthStateStrokeColor. As
            // in GetWFAAssessmentByZscore, any score above 1 gives 2.
            int result = 0;
            if (!wfa_z.HasValue)
            {
                return result;
            }
            if (wfa_z.Value > 3
                || (wfa_z.Value <= 3 && wfa_z.Value > 2)
                || (wfa_z.Value <= 2 && wfa_z.Value > 1))
            {
                result = 2;
            }
            else if (wfa_z.Value < -2 && wfa_z.Value >= -3)
            {
                result = 3;
            }
            else if (wfa_z.Value < -3)
            {
                result = 4;
            }
            else
            {
                result = 1;
            }
            return result;
        }

        /// <summary>
        /// 根据Z分计算状态
        /// </summary>
        /// <param name="lhfa_z">身长/身高年龄的Z分</param>
        public static int GetLHFAStateByZscore(double? lhfa_z)
        {
            // Above 3 gives 2, and the two low bands give 3 and 4, with the same boundaries as
            // GetLHFAAssessmentByZscore.
            int result = 0;
            if (!lhfa_z.HasValue)
            {
                return result;
            }
            if (lhfa_z.Value > 3)
            {
                result = 2;
            }
            else if (lhfa_z.Value < -2 && lhfa_z.Value >= -3)
            {
                result = 3;
            }
            else if (lhfa_z.Value < -3)
            {
                result = 4;
            }
            else
            {
                result = 1;
            }
            return result;
        }

        /// <summary>
        /// 根据Z分计算状态
        /// </summary>
        /// <param name="wflh_z">身长/身高别体重的Z分</param>
        public static int GetWFLHStateByZscore(double? wflh_z)
        {
            // Codes are symmetric at the outer bands: 4 beyond 3 on either side, and 3 for (2, 3]
            // and [-3, -2). Code 2 is only given for (1, 2], so there is no code 2 on the low
            // side.
            int result = 0;
            if (!wflh_z.HasValue)
            {
                return result;
            }
            if (wflh_z.Value > 3)
            {
                result = 4;
            }
            else if (wflh_z.Value <= 3 && wflh_z.Value > 2)
            {
                result = 3;
            }
            else if (wflh_z.Value <= 2 && wflh_z.Value > 1)
            {
                result = 2;
            }
            else if (wflh_z.Value < -2 && wflh_z.Value >= -3)
            {
                result = 3;
            }
            else if (wflh_z.Value < -3)
            {
                result = 4;
            }
            else
            {
                result = 1;
            }
            return result;
        }

        /// <summary>
        /// 根据Z分计算状态
        /// </summary>
        /// <param name="bmi_z">BMI年龄的Z分</param>
        public static int GetBMIStateByZscore(double? bmi_z)
        {
            // Same mapping as GetWFLHStateByZscore.
            int result = 0;
            if (!bmi_z.HasValue)
            {
                return result;
            }
            if (bmi_z.Value > 3)
            {
                result = 4;
            }
            else if (bmi_z.Value <= 3 && bmi_z.Value > 2)
            {
                result = 3;
            }
            else if (bmi_z.Value <= 2 && bmi_z.Value > 1)
            {
                result = 2;
            }
            else if (bmi_z.Value < -2 && bmi_z.Value >= -3)
            {
                result = 3;
            }
            else if (bmi_z.Value < -3)
            {
                result = 4;
            }
            else
            {
                result = 1;
            }
            return result;
        }

        /// <summary>
        /// 根据三项 Zscore (标化分) 计算综合评估文本
        /// </summary>
        /// <param name="wfa_z">WFA 体重/年龄的Z分</param>
        /// <param name="lhfa_z">LHFA 身长/身高年龄的Z分</param>
        /// <param name="bmi_z">BMI BMI的Z分</param>
        /// <param name="isOedema">isOedema 是否有双脚浮肿现象 0=否 1=是</param>
        /// <returns></returns>
        public static string GetSummaryAssessmentByZScore(double? wfa_z, double? lhfa_z, double? bmi_z, byte isOedema)
        {
            // Checks run in a fixed priority, and the first match wins: LHFA below -3, then BMI or
            // WFA below -3, then oedema, then BMI above 3. Next come LHFA, BMI and WFA in [-3,
            // -2), then BMI in (2, 3], then LHFA above 3 or BMI in (1, 2]; otherwise normal. A
            // null score skips its own checks. Example: LHFA -2.5 with BMI 2.5 returns the chronic
            // text, because that group comes before the overweight check.
            string result = string.Empty;
            bool exit = false;
            //严重营养不良
            if (!exit)
            {
                if (lhfa_z.HasValue && lhfa_z.Value < -3)
                {
                    exit = true;
                    result = "儿童生长发育出现严重营养不良问题（严重发育迟缓），建议立即就医检查";
                }
                if (!exit)
                {
                    if ((bmi_z.HasValue && bmi_z.Value < -3)
                        || (wfa_z.HasValue && wfa_z.Value < -3))
                    {
                        exit = true;
                        result = "儿童生长发育出现严重营养不良问题（严重消瘦 或 严重体重不足），建议立即就医检查";
                    }
                }
                // Only isOedema equal to 1 counts; any other value is treated as no oedema.
                if (!exit && isOedema == 1)
                {
                    exit = true;
                    result = "儿童生长发育出现严重营养不良问题（双脚浮肿），建议立即就医检查";
                }
            }
            //肥胖
            if (!exit && bmi_z.HasValue && bmi_z.Value > 3)
            {
                exit = true;
                result = "儿童生长发育出现肥胖问题，建议立即就医检查";
            }
            //营养不良（慢性、急性、营养不良）
            if (!exit)
            {
                if (lhfa_z.HasValue && lhfa_z.Value < -2 && lhfa_z.Value >= -3)
                {
                    exit = true;
                    result = "儿童生长发育出现慢性营养不良问题（发育迟缓），建议分析原因，并采取针对性地措施";
                }
                if (!exit && bmi_z.HasValue && bmi_z.Value < -2 && bmi_z.Value >= -3)
                {
                    exit = true;
                    result = "儿童生长发育出现急性营养不良问题（消瘦），建议分析原因，并采取针对性地措施";
                }
                if (!exit && wfa_z.HasValue && wfa_z.Value < -2 && wfa_z.Value >= -3)
                {
                    exit = true;
                    result = "儿童生长发育出现营养不良问题（体重不足），建议分析原因，并采取针对性地措施";
                }
            }
            //超重
            if (!exit && bmi_z.HasValue && bmi_z.Value <= 3 && bmi_z.Value > 2)
            {
                exit = true;
                result = "儿童生长发育出现超重问题，建议分析原因，并采取针对性地措施";
            }
            //可能有风险
            if (!exit)
            {
                if (lhfa_z.HasValue && lhfa_z.Value > 3)
                {
                    exit = true;
                    result = "儿童生长发育正常。如出现身长/身高过高、超重的风险等问题，需要保持持续关注";
                }
                // This test does not check exit, but both branches set the same text, so the
                // outcome does not change.
                if (bmi_z.HasValue && bmi_z.Value <= 2 && bmi_z.Value > 1)
                {
                    exit = true;
                    result = "儿童生长发育正常。如出现身长/身高过高、超重的风险等问题，需要保持持续关注";
                }
            }
            //正常
            if (!exit)
            {
                result = "儿童生长发育正常";
            }
            return result;
        }

        /// <summary>
        /// 根据历史评估结果状态区分测量点颜色
        /// </summary>
        /// <param name="state">历史评估结果状态</param>
        public static System.Windows.Media.Color GetGrowthStateFillColor(int state)
        {
            // Codes 1 to 4 come from the state methods above; 0 (no score) and any other value
            // give Transparent.
            if (state == 1)
            {
                return Colors.LightGreen;
            }
            else if (state == 2)
            {
                return Colors.Yellow;
            }
            else if (state == 3)
            {
                return Colors.Red;
            }
            else if (state == 4)
            {
                return Colors.DimGray;
            }
            else
            {
                return Colors.Transparent;
            }
        }
        /// <summary>
        /// 根据历史评估结果状态区分测量点颜色
        /// </summary>
        /// <param name="state">历史评估结果状态</param>
        public static System.Windows.Media.Color GetGrowthStateStrokeColor(int state)
        {
            // Outline counterpart of GetGrowthStateFillColor; 0 and any other unknown code give
            // Silver.
            if (state == 1)
            {
                return Colors.Green;
            }
            else if (state == 2)
            {
                return Colors.Goldenrod;
            }
            else if (state == 3)
            {
                return Colors.DarkRed;
            }
            else if (state == 4)
            {
                return Colors.Black;
            }
            else
            {
                return Colors.Silver;
            }
        }
    }
}
