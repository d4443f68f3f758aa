using System;
using System.Data;
using System.IO;
using System.Linq;
using Cyriza.WinApp.GrowthCurve;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Xunit;

namespace GrowthCurve.Tests
{
    /// <summary>
    /// A visit's WHO z-scores and percentiles, its assessment texts, and the Word report's
    /// document. GrowthCompareModel's callback names WPF's CommandManager, so the scores are
    /// followed through the calls that callback makes: WHODataDAL.GetWHOData with the corrected
    /// length or height, then WhoHelper on each table's L, M and S.
    /// </summary>
    public class GrowthAssessmentTests
    {
        // Expected values worked out from the published LMS rows, z = ((y/M)^L - 1) / (S L):
        // boy, day 400: weight L 0.0552 M 9.9065 S 0.10953; length L 1 M 77.0812 S 0.03157;
        //   weight-for-length 76.7 cm L -0.3521 M 9.8392 S 0.08312; BMI L -0.4418 M 16.6571 S 0.07979;
        //   head L 1 M 46.3758 S 0.02789. 76.0 cm measured standing is 76.7 cm lying.
        // girl, day 1000: weight L -0.3153 M 13.256 S 0.12729; height L 1 M 92.8178 S 0.03949;
        //   weight-for-height 91.3 cm L -0.3833 M 12.9681 S 0.08923; BMI L -0.5684 M 15.4604 S 0.08465;
        //   head L 1 M 48.2269 S 0.02923. 92.0 cm measured lying is 91.3 cm standing.
        [Theory]
        [InlineData(1, 400, 10.5, 76.0, 1, 46.0, 0.5321, 70.27, -0.1566, 43.78, 0.7731, 78.03, 0.8526, 80.31, -0.2905, 38.57)]
        [InlineData(2, 1000, 13.0, 92.0, 2, 48.0, -0.1537, 43.89, -0.4141, 33.94, 0.0275, 51.10, 0.1026, 54.09, -0.1610, 43.61)]
        public void VisitScoresFollowThePublishedLms(byte sex, int days, double weight, double height, byte standing, double hc,
            double wfaZ, double wfaP, double lfaZ, double lfaP, double wflZ, double wflP, double bmiZ, double bmiP, double hcZ, double hcP)
        {
            double corrected = WhoHelper.GetCorrectLengthOrHeight(height, standing, days);
            DataSet ds = new WHODataDAL().GetWHOData(days, sex, corrected);

            AssertScore(wfaZ, wfaP, ds, "WHO_LMS_0_5_Weight", weight, CalculateType.WFA);
            AssertScore(lfaZ, lfaP, ds, "WHO_LMS_0_5_Height", corrected, CalculateType.HFA);
            AssertScore(wflZ, wflP, ds, days < 731 ? "WHO_LMS_0_5_Wfl" : "WHO_LMS_0_5_Wfh", weight, CalculateType.WFL);
            AssertScore(bmiZ, bmiP, ds, "WHO_LMS_0_5_BMI", WhoHelper.CalculateBMI(weight, corrected), CalculateType.BMI);
            AssertScore(hcZ, hcP, ds, "WHO_LMS_0_5_HC", hc, CalculateType.HCA);
        }

        [Fact]
        public void ScoreBeyondThreeSdIsMeasuredInStepsOfTheTwoToThreeSdGap()
        {
            DataSet ds = new WHODataDAL().GetWHOData(400, 1, 76.7);
            // The plain LMS score of 15 kg is 3.831; +2 SD is 12.3165 kg and +3 SD 13.7198 kg, so 3 + 1.2802 / 1.4033.
            double z = Zscore(ds, "WHO_LMS_0_5_Weight", 15.0, CalculateType.WFA);
            Assert.Equal(3.9123, z, 4);
            Assert.Null(WhoHelper.ZscoreToPercentile(z));
            Assert.Equal(-6, Zscore(ds, "WHO_LMS_0_5_Weight", 3.0, CalculateType.WFA));
        }

        [Fact]
        public void WeightForLengthIsFoundWhateverTheDecimalSeparator()
        {
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                DataSet ds = new WHODataDAL().GetWHOData(400, 1, 76.7);
                Assert.Equal(9.8392, (double)ds.Tables["WHO_LMS_0_5_Wfl"].Rows.Cast<DataRow>().Single()["M"], 4);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AssessmentTextsFollowTheZscoreBands()
        {
            Assert.Equal("正常", WhoHelper.GetWFAAssessmentByZscore(0.5));
            Assert.Equal("体重不足", WhoHelper.GetWFAAssessmentByZscore(-2.5));
            Assert.Equal("严重体重不足", WhoHelper.GetWFAAssessmentByZscore(-3.2));
            Assert.Equal("<空>", WhoHelper.GetWFAAssessmentByZscore(null));
            Assert.StartsWith("发育迟缓", WhoHelper.GetLHFAAssessmentByZscore(-2.1));
            Assert.Equal("超重", WhoHelper.GetWFLHAssessmentByZscore(2.5));
            Assert.Equal("肥胖", WhoHelper.GetBMIAssessmentByZscore(3.1));
            Assert.Equal("消瘦", WhoHelper.GetBMIAssessmentByZscore(-2.0001));
            Assert.Contains("双脚浮肿", WhoHelper.GetSummaryAssessmentByZScore(0, 0, 0, 1));
            Assert.Contains("严重发育迟缓", WhoHelper.GetSummaryAssessmentByZScore(0, -3.5, 0, 2));
        }

        [Fact]
        public void ReportDocumentIsMadeFromTheTemplateWithTextAtItsBookmarks()
        {
            ConfigModel config = new ConfigModel();
            config.LoadInitData();
            string template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template", config.ReportTemplate);
            CreateWordDoc doc = new CreateWordDoc(template, false);
            doc.ReplaceBookmarkText("NickName", "Tongtong");
            doc.ReplaceBookmarkText("WFAZscore", 0.53);
            doc.ReplaceBookmarkText("NickName", "Mingming");
            doc.Dispose();
            try
            {
                using (WordprocessingDocument report = WordprocessingDocument.Open(doc.FileName, false))
                {
                    Assert.Equal(DocumentFormat.OpenXml.WordprocessingDocumentType.Document, report.DocumentType);
                    Assert.Equal("Mingming", TextAt(report, "NickName"));
                    Assert.Equal("0.53", TextAt(report, "WFAZscore"));
                    Assert.Equal("", TextAt(report, "ChildName"));
                }
            }
            finally
            {
                File.Delete(doc.FileName);
            }
        }

        private static string TextAt(WordprocessingDocument report, string bookmark)
        {
            BookmarkStart start = report.MainDocumentPart.Document.Descendants<BookmarkStart>().Single(b => b.Name == bookmark);
            return string.Concat(start.ElementsAfter().TakeWhile(e => !(e is BookmarkEnd)).Select(e => e.InnerText));
        }

        private static void AssertScore(double expectedZ, double expectedP, DataSet ds, string table, double y, CalculateType type)
        {
            double z = Zscore(ds, table, y, type);
            Assert.Equal(expectedZ, z, 4);
            Assert.Equal(expectedP, WhoHelper.ZscoreToPercentile(z).Value, 2);
        }

        private static double Zscore(DataSet ds, string table, double y, CalculateType type)
        {
            DataRow row = ds.Tables[table].Rows.Cast<DataRow>().Single();
            return WhoHelper.CalculateZscore(y, (double)row["L"], (double)row["M"], (double)row["S"], type);
        }
    }
}
