using System;
namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 曲线段类型
    /// </summary>
    public enum CurveSegmentType
    {
        /// <summary>
        /// 折线
        /// </summary>
        PolyLine = 0,

        /// <summary>
        /// 曲线
        /// </summary>
        PolyBezier = 1
    }


    /// <summary>
    /// 计算点量
    /// </summary>
    public enum CalculatePoint
    {
        /// <summary>
        /// 单点
        /// </summary>
        [LocalizableDescription("单点",typeof(string))]
        Single = 0,

        /// <summary>
        /// 多点
        /// </summary>
        [LocalizableDescription("多点", typeof(string))]
        Multiple = 1
    }

    /// <summary>
    /// 计算方法
    /// </summary>
    public enum CalculateMethod
    {
        /// <summary>
        /// Z 评分
        /// </summary>
        [LocalizableDescription("Z 评分", typeof(string))]
        zscore = 0,

        /// <summary>
        /// 百分位数
        /// </summary>
        [LocalizableDescription("百分位数", typeof(string))]
        Pencentile = 1,
    }

    /// <summary>
    /// 计算类型
    /// </summary>
    public enum CalculateType
    {
        /// <summary>
        /// 体重
        /// </summary>
        [LocalizableDescription("体重", typeof(string))]
        WFA = 0,

        /// <summary>
        /// 身长/身高
        /// </summary>
        [LocalizableDescription("身长/身高", typeof(string))]
        HFA = 1,

        /// <summary>
        /// 身长别体重
        /// </summary>
        [LocalizableDescription("身长别体重", typeof(string))]
        WFL = 2,

        /// <summary>
        /// 身高别体重
        /// </summary>
        [LocalizableDescription("身高别体重", typeof(string))]
        WFH = 3,

        /// <summary>
        /// 体重指数 (BMI)
        /// </summary>
        [LocalizableDescription("体重指数(BMI)", typeof(string))]
        BMI = 4,

        /// <summary>
        /// 头围
        /// </summary>
        [LocalizableDescription("头围", typeof(string))]
        HCA = 5,

        /// <summary>
        /// 上臂围
        /// </summary>
        [LocalizableDescription("上臂围", typeof(string))]
        ACA = 6,

        /// <summary>
        /// 三头肌皮褶厚度
        /// </summary>
        [LocalizableDescription("三头肌皮褶厚度", typeof(string))]
        TSF = 7,

        /// <summary>
        /// 肩胛下皮褶厚度
        /// </summary>
        [LocalizableDescription("肩胛下皮褶厚度", typeof(string))]
        SSF = 8
    }

    /// <summary>
    /// 曲线时期类型
    /// </summary>
    public enum CurvePeriodType
    {
        /// <summary>
        /// 出生至6个月
        /// </summary>
        [LocalizableDescription("出生至6个月", typeof(string))]
        f0to6 = 0,

        /// <summary>
        /// 6个月至2岁
        /// </summary>
        [LocalizableDescription("6个月至2岁", typeof(string))]
        f6to2 = 1,

        /// <summary>
        /// 2岁至5岁
        /// </summary>
        [LocalizableDescription("2岁至5岁", typeof(string))]
        f2to5 = 2,

        /// <summary>
        /// 出生至2岁
        /// </summary>
        [LocalizableDescription("出生至2岁", typeof(string))]
        f0to2 = 3,

        /// <summary>
        /// 出生至5岁
        /// </summary>
        [LocalizableDescription("出生至5岁", typeof(string))]
        f0to5 = 4
    }
}
