/*
 * Runs data imports at install time, driven by an XML config file. InstallImportData walks the
 * dataupgrade elements in document order. InstallImportDataExecute checks each enabled element's
 * version rule against the database and calls the DAL import. SetInstallUpgradeResultRegistryValue
 * then writes "1" or "0" to a registry value under HKEY_LOCAL_MACHINE.
 */
using System;
using System.Xml;
using System.Windows;
using System.IO;
using Microsoft.Win32;
using System.Security;

namespace Cyriza.WinApp.GrowthCurve
{
    public class UpgradeHelper
    {
        /// <summary>
        /// Reads every dataupgrade element in the config file and imports each enabled file.
        /// Relative file paths are resolved against the config file's folder. Any error, including
        /// a missing or non-boolean flag attribute, stops the whole loop and shows one message box.
        /// The outcome is recorded for the installer.
        /// </summary>
        public static void InstallImportData(IUpgradeDAL upgradeDAL, string configFileName)
        {
            XmlDocument document = null;
            string version;
            string requireversion;
            string filename;
            bool equalcanexecute = false;
            bool enabled = true;
            try
            {
                string dir = Path.GetDirectoryName(configFileName);
                document = new XmlDocument();
                document.Load(configFileName);

                //获取数据升级节点列表
                string xpath = @"//dataupgrade";
                // The pattern matches dataupgrade elements at any depth, and they are processed in
                // document order.
                XmlNodeList nodeList = document.SelectNodes(xpath);
                for (int i = 0; i < nodeList.Count; i++)
                {
                    XmlElement element = nodeList[i] as XmlElement;
                    version = element.GetAttribute("version");
                    filename = element.GetAttribute("file");
                    requireversion = element.GetAttribute("requireversion");
                    // Imports already run for earlier elements stay in place when a later element
                    // fails, even though the registry flag is then set to 0.
                    equalcanexecute = Boolean.Parse(element.GetAttribute("equalcanexecute"));
                    enabled = Boolean.Parse(element.GetAttribute("enabled"));
                    if (enabled)
                    {
                        // Path.Combine returns an absolute file value unchanged; a relative value
                        // such as "a.dat" becomes dir plus "a.dat".
                        filename = Path.Combine(dir, filename);
                        InstallImportDataExecute(upgradeDAL, version, filename, requireversion, equalcanexecute);
                    }
                }
                SetInstallUpgradeResultRegistryValue(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("数据文件更新失败！\r\n\r\n错误源：{0}\r\n错误信息：{1}", ex.Source, ex.Message),
                    "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Error);
                SetInstallUpgradeResultRegistryValue(false);
            }
        }

        private static void InstallImportDataExecute(IUpgradeDAL upgradeDAL, 
            string version, string filename, string requireversion, 
            bool equalcanexecute)
        {
            int major = 0, minor = 0, build = 0, revision = 0;
            string[] strArray = requireversion.Split(new char[]{'.'});
            if (strArray.Length == 4)
            {
                major = int.Parse(strArray[0]);
                minor = int.Parse(strArray[1]);
                build = int.Parse(strArray[2]);
                revision = int.Parse(strArray[3]);
            }
            string currentDatabaseVersion = "";
            int checkUpgrade = GrowthCurveHelper.CheckDatabaseVersion(upgradeDAL,
                major, minor, build, revision, out currentDatabaseVersion);
            // The import runs if the database is reported Lower than the required version, or if
            // its version string equals this element's version and equalcanexecute is set, or if
            // it is reported Equal while requireversion is empty, which compares it with 0.0.0.0.
            if (checkUpgrade == (int)UpgradeResult.Lower || 
                (version == currentDatabaseVersion && equalcanexecute) || 
                (checkUpgrade == (int)UpgradeResult.Equal && string.IsNullOrEmpty(requireversion)))
            {
                upgradeDAL.ImportDataFromFile(filename);
            }
        }

        private static void SetInstallUpgradeResultRegistryValue(bool result)
        {
            // Registry failures are shown here and not rethrown, so the caller never sees them and
            // its own result stands unrecorded.
            try
            {
                string RegKeyTrialDatebase = @"HKEY_LOCAL_MACHINE\SOFTWARE\Cyriza\GrowthCurve";
                Registry.SetValue(RegKeyTrialDatebase,
                    "InstallerUpgradeDatabase", result ? "1" : "0"); // 安装程序升级数据库的标志
            }
            catch (SecurityException ex)
            {
                MessageBox.Show(string.Format("您没有注册表的操作权限！\r\n\r\n错误源：{0}\r\n错误信息：{1}",
                        ex.Source, ex.Message), "儿童成长曲线",
                        MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("注册表操作失败！\r\n\r\n错误源：{0}\r\n错误信息：{1}",
                    ex.Source, ex.Message),
                    "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
