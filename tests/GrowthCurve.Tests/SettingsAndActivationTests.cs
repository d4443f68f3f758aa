/*
 * Checks settings persistence, activation refusal, the built help file, and a refused import. The
 * settings test saves SQL Server mode through ConfigModel. It then reads the stored password with
 * ConfigurationOperator to show it is not kept as typed but decodes through
 * GcUtils.DecryptConfigValue, and loads a fresh ConfigModel to compare every field. Its finally
 * saves local mode with empty server fields, so later tests start from local mode.
 */
using System;
using System.IO;
using System.Text;
using Cyriza.WinApp.GrowthCurve;
using Xunit;

namespace GrowthCurve.Tests
{
    /// <summary>
    /// The options saved to the program's settings file, the offline activation check, the help
    /// file the build makes, and an import of a file that is no child package.
    /// </summary>
    public class SettingsAndActivationTests
    {
        [Fact]
        public void RemoteServerSettingsAreSavedAndLoadedBackWithAnEncodedPassword()
        {
            ConfigModel config = new ConfigModel();
            config.LoadInitData();
            try
            {
                // The server name carries its port after a comma.
                config.DataSource = "2";
                config.DbServerName = "127.0.0.1,14330";
                config.DbName = "GrowthCurve";
                config.DbUserName = "gc";
                config.DbUserPassword = "s3cret!";
                config.Save();

                // The raw stored setting must differ from the typed password, yet decode back to
                // it. A fresh ConfigModel loads the decoded value.
                string stored = new ConfigurationOperator().GetAppSetting("DbUserPassword");
                Assert.NotEqual("s3cret!", stored);
                Assert.Equal("s3cret!", GcUtils.DecryptConfigValue(stored));

                ConfigModel loaded = new ConfigModel();
                loaded.LoadInitData();
                Assert.Equal("2", loaded.DataSource);
                Assert.Equal("127.0.0.1,14330", loaded.DbServerName);
                Assert.Equal("GrowthCurve", loaded.DbName);
                Assert.Equal("gc", loaded.DbUserName);
                Assert.Equal("s3cret!", loaded.DbUserPassword);
            }
            finally
            {
                // Restores DataSource "1" and clears the server fields, so later tests that load
                // settings are not sent to a server.
                config.DataSource = "1";
                config.DbServerName = config.DbName = config.DbUserName = config.DbUserPassword = "";
                config.Save();
            }
        }

        [Fact]
        public void ActivationRefusesAKeyOfTheWrongFormAndACodeThatDoesNotVerify()
        {
            InputProductKeyModel activation = new InputProductKeyModel();
            activation.ProductKey = "10-01";
            // Both keys give ProductKeyStatus 2: one much too short, and one in five groups of
            // five. Neither sets PublishVersion.
            Assert.Equal(2, activation.ProductKeyStatus);
            activation.ProductKey = "ABCDE-FGHJK-LMNPQ-RSTUV-WXY23";
            Assert.Equal(2, activation.ProductKeyStatus);
            Assert.Equal("", activation.PublishVersion);

            activation.MachineCode = ActivationClientHelper.CreateMachineCode("10", "01", "WD-WCC4 N1234567");
            // The activation code is 200 'A' bytes in Base64. It parses as Base64 but does not
            // verify, and gives ActivationCodeStatus 2.
            activation.ActivationCode = Convert.ToBase64String(Encoding.ASCII.GetBytes(new string('A', 200)));
            Assert.Equal(2, activation.ActivationCodeStatus);

            // A freshly loaded ConfigModel shows that the refused entries set neither KeyPass nor
            // ActivationPass and stored no PublishVersion.
            ConfigModel config = new ConfigModel();
            config.LoadInitData();
            Assert.False(config.KeyPass);
            Assert.False(config.ActivationPass);
            Assert.True(string.IsNullOrEmpty(config.PublishVersion));
        }

        [Fact]
        public void HelpFileHasAPageForEachTopicTheProgramOpens()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // The file is read as ASCII text. A compiled help file begins with the ITSF signature,
            // and each topic the program opens must appear inside it as a /topic.htm path.
            string help = Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(dir, "Help", "GrowthCurveHelp.chm")));
            Assert.StartsWith("ITSF", help);
            foreach (string topic in new[] { "HowToBuyGC", "ObleLorDietaryGuidelines", "GrowthAssessment", "GrowthIndicators" })
            {
                Assert.Contains("/" + topic + ".htm", help);
            }
        }

        [Fact]
        public void ImportOfAFileThatIsNoChildPackageIsRefused()
        {
            ConfigModel config = Fixtures.LocalConfig();
            string file = Path.GetTempFileName();
            // A small comma-separated text file, not a child package.
            File.WriteAllText(file, "name,birth date\nTongtong,2010-01-01\n");
            try
            {
                ImportChildModel import = new ImportChildModel(DALHelper.GetChildrenDAL(config), DALHelper.GetVisitCardsDAL(config),
                    DALHelper.GetMilestonesDAL(config), DALHelper.GetImmunityDAL(config));
                import.SourceFilePath = file;
                import.StartImport();
                // The import runs asynchronously, so the test waits until its State leaves
                // Fetching. It must then end with status Error, code -111 and a non-empty
                // description.
                Pump.UntilLoaded(() => import.State);
                Assert.Equal((int)ModelImportStatus.Error, import.ImportStatus);
                Assert.Equal("-111", import.ErrorCode);
                Assert.False(string.IsNullOrEmpty(import.ErrorDescription));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
