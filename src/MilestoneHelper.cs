/*
 * Maps a child's motor-milestone record to a display colour by comparing ages in days, counted
 * from the birth date, with a lower and an upper day bound for each milestone. It also supplies
 * fixed axis ranges for the milestone chart. The public GetMeasureDateColor picks the bound pair
 * for the milestone type and passes it to the private overload. That overload chooses the colour
 * from the assessment flag, the current age and the age at which the skill was recorded.
 */
using System;
using System.Windows.Media;

namespace Cyriza.WinApp.GrowthCurve
{
    public class MilestoneHelper
    {
        /// <summary>
        /// Day counts; each milestone has six, and GetMeasureDateColor passes the L95L value as the
        /// lower bound and the U95U value as the upper bound.
        /// </summary>
        public const int SittingwsL = 115;
        public const int SittingwsL95L = 112;
        public const int SittingwsL95U = 118;
        public const int SittingwsU = 279;
        public const int SittingwsU95L = 272;
        public const int SittingwsU95U = 286;

        public const int StandingwaL = 147;
        public const int StandingwaL95L = 144;
        public const int StandingwaL95U = 151;
        public const int StandingwaU = 348;
        public const int StandingwaU95L = 339;
        public const int StandingwaU95U = 356;

        public const int CrawlinghkL = 157;
        public const int CrawlinghkL95L = 152;
        public const int CrawlinghkL95U = 162;
        public const int CrawlinghkU = 409;
        public const int CrawlinghkU95L = 397;
        public const int CrawlinghkU95U = 422;

        public const int WalkingwaL = 181;
        public const int WalkingwaL95L = 176;
        public const int WalkingwaL95U = 186;
        public const int WalkingwaU = 418;
        public const int WalkingwaU95L = 407;
        public const int WalkingwaU95U = 429;

        public const int StandingL = 211;
        public const int StandingL95L = 205;
        public const int StandingL95U = 217;
        public const int StandingU = 514;
        public const int StandingU95L = 500;
        public const int StandingU95U = 529;

        public const int WalkingL = 250;
        public const int WalkingL95L = 244;
        public const int WalkingL95U = 256;
        public const int WalkingU = 534;
        public const int WalkingU95L = 521;
        public const int WalkingU95U = 547;

        /// <summary>
        /// 根据儿童是否通过发育检查，以及实际运动发育时间与年龄的距离，显示不同颜色
        /// </summary>
        /// <param name="type">运动发育类型</param>
        /// <param name="assessed">是否通过发育检查。1=是；2=否</param>
        /// <param name="birthDate">儿童出生日期</param>
        /// <param name="measureDate">测量日期（掌握时间）</param>
        public static System.Windows.Media.Color GetMeasureDateColor(MilestoneType type, byte assessed, DateTime birthDate, DateTime? measureDate)
        {
            // A milestone type with no case below keeps LightGray.
            Color result = Colors.LightGray;
            switch (type)
            {
                case MilestoneType.SittingWithoutSupport:
                    result = GetMeasureDateColor(type, assessed, birthDate, measureDate, SittingwsL95L, SittingwsU95U);
                    break;
                case MilestoneType.StandingWithAssistance:
                    result = GetMeasureDateColor(type, assessed, birthDate, measureDate, StandingwaL95L, StandingwaU95U);
                    break;
                case MilestoneType.CrawlingWithHandAndKnees:
                    result = GetMeasureDateColor(type, assessed, birthDate, measureDate, CrawlinghkL95L, CrawlinghkU95U);
                    break;
                case MilestoneType.WalkingWithAssistance:
                    result = GetMeasureDateColor(type, assessed, birthDate, measureDate, WalkingwaL95L, WalkingwaU95U);
                    break;
                case MilestoneType.StandingAlone:
                    result = GetMeasureDateColor(type, assessed, birthDate, measureDate, StandingL95L, StandingU95U);
                    break;
                case MilestoneType.WalkingAlone:
                    result = GetMeasureDateColor(type, assessed, birthDate, measureDate, WalkingL95L, WalkingU95U);
                    break;
            }
            return result;
        }
        /// <summary>
        /// Both bounds are inclusive. Example with the WalkingAlone bounds 244 and 547: assessed,
        /// no measure date and 300 days old gives LightBlue; 600 days old gives Tomato; under 244
        /// days stays LightGray. Assessed with the skill recorded at 560 days gives YellowGreen.
        /// Not assessed and 600 days old gives LightPink.
        /// </summary>
        private static System.Windows.Media.Color GetMeasureDateColor(MilestoneType type, byte assessed, DateTime birthDate, DateTime? measureDate, int lower, int upper)
        {
            Color result = Colors.LightGray;
            // An unset birth date yields LightGray, because no day count can be formed from it.
            if (birthDate == DateTime.MinValue)
            {
                return result;
            }
            int dateToAge;
            int age;
            // DateTime.Now includes the time of day, and Days truncates the span to whole days.
            TimeSpan date2age = DateTime.Now - birthDate;
            dateToAge = date2age.Days;
            // Zero stands for "no measure date". A measure date on the birth date itself also
            // gives zero and is treated the same way, so the current age is used.
            age = 0;
            if (measureDate.HasValue)
            {
                age = (measureDate.Value - birthDate).Days ;
            }

            // Any assessed value other than YesOrNo.Yes takes the not-passed branch, not only the
            // documented 2.
            if (assessed == (byte)YesOrNo.Yes)
            {
                //通过检查
                if (age == 0)
                {
                    //dateToAge：今天距离出生当天的天数
                    if (lower <= dateToAge && dateToAge <= upper)
                    {
                        result = Colors.LightBlue;//浅蓝色
                    }
                    else if (dateToAge > upper)
                    {
                        result = Colors.Tomato;//番茄红色
                    }
                }
                else
                {
                    //age：实际掌握此运动技能的年龄（发育评估日期距离出生当天的天数）
                    if (lower <= age && age <= upper)
                    {
                        result = Colors.GreenYellow;//绿黄色
                    }
                    else
                    {
                        result = Colors.YellowGreen;//黄绿色
                    }
                }
            }
            else
            {
                //未通过检查
                if (dateToAge > upper)
                {
                    result = Colors.LightPink;//亮粉红色
                }
            }
            return result;
        }

        /// <summary>
        /// The fixed X range 76 to 650 contains every milestone bound passed above, which run from
        /// 112 to 547.
        /// </summary>
        public static double GetXAxisMinValue()
        {
            double value = 76d;
            return value;
        }

        public static double GetXAxisMaxValue()
        {
            double value = 650d;
            return value;
        }

        public static double GetYAxisMinValue()
        {
            double value = 0;
            return value;
        }

        public static double GetYAxisMaxValue()
        {
            double value = 95;
            return value;
        }
    }
}
