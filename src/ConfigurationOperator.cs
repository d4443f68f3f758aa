/*
 * Wraps the appSettings section of the running executable's config file. Reads and edits act on an
 * in-memory copy that is opened once in the constructor, and the file on disk changes only when
 * Save is called.
 */
using System.Configuration;

namespace Cyriza.WinApp.GrowthCurve
{
    public class ConfigurationOperator
    {
        private Configuration _configuration;

        public ConfigurationOperator()
        {
            // ConfigurationUserLevel.None opens the config file next to the executable, not a
            // per-user file.
            _configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        }


        // 增加Appsetting 项
        public void AddAppSetting(string key, string value)
        {
            AppSettingsSection appSettingsSection = (AppSettingsSection)_configuration.GetSection("appSettings");
            // AddAppSetting and ModifyAppSetting call each other only on the opposite branch, so
            // each pair ends after one hop.
            if (appSettingsSection.Settings[key] == null)
                appSettingsSection.Settings.Add(key, value);
            else
                this.ModifyAppSetting(key, value);
        }


        // 查询Appsetting
        public string GetAppSetting(string key)
        {
            AppSettingsSection appSettingsSection = (AppSettingsSection)_configuration.GetSection("appSettings");
            if (appSettingsSection.Settings[key] != null)
                return appSettingsSection.Settings[key].Value;
            else
                return string.Empty;
        }


        // 修改Appsetting 项
        public void ModifyAppSetting(string key, string newValue)
        {
            AppSettingsSection appSettingsSection = (AppSettingsSection)_configuration.GetSection("appSettings");
            if (appSettingsSection.Settings[key] != null)
                appSettingsSection.Settings[key].Value = newValue;
            else
                AddAppSetting(key, newValue);
        }


        // 保存配置文件
        public void Save()
        {
            _configuration.Save();
        }
    }
}
