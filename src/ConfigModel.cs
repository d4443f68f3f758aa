/*
 * Loads and saves the program's settings and license state for data binding. LoadInitData reads
 * the settings from the executable's app.config through ConfigurationOperator and fills blank
 * entries with defaults. It then reads a product key, machine code and activation code from the
 * local-machine registry and runs them through a chain of checks: machine code, disk serial,
 * activation signature, then product key. Every result is held in locals and assigned to the
 * properties only at the end, and then the model is marked Valid. Save writes the editable
 * settings back through a fresh ConfigurationOperator.
 */
using System;
using System.Linq;
using Microsoft.Win32;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>   
    /// 系统配置信息，保存到app.config的配置文件中
    /// </summary>
    public class ConfigModel : DataModel
    {
        #region Property

        //搜索关键字（姓名，hc卡号，本院卡号）
        private String _searchKey;
        //精确度
        private String _preciseSearch;
        //儿童形象图片
        private String _childImageList;
        //儿童各项指标简单项目
        private String _childListItem;
        //儿童信息表排序建
        private String _sortKey;
        //排序方式
        private String _sortDirection;
        //数据源类型（本地，云端）
        private String _dataSource;
        //本地数据库服务器名
        private String _dbServerName;
        //本地数据库名
        private String _dbName;
        //本地数据库用户名
        private String _dbUserName;
        //本地数据库密码
        private String _dbUserPassword;
        //报告书模板
        private String _reportTemplate;
        //产品版本号
        private String _publishVersion;
        //注册状态
        private Boolean _keyPass;
        //激活状态
        private Boolean _activationPass;
        #endregion Property

        /// <summary>
        /// Every field keeps its default until LoadInitData runs: null strings and false flags.
        /// </summary>
        public ConfigModel()
        {
        }

        #region Public Attribute

        [System.ComponentModel.Bindable(true)]
        public String SearchKey
        {
            get { return _searchKey; }
            set { SetPropertyValue("SearchKey", ref _searchKey, value); }
        }

        [System.ComponentModel.Bindable(true)]
        public String PreciseSearch
        {
            get { return _preciseSearch; }
            set { SetPropertyValue("PreciseSearch", ref _preciseSearch, value); }
        }
        [System.ComponentModel.Bindable(true)]
        public String SortKey
        {
            get { return _sortKey; }
            set { SetPropertyValue("SortKey", ref _sortKey, value); }
        }

        public String SortDirection
        {
            get { return _sortDirection; }
            set { SetPropertyValue("SortDirection", ref _sortDirection, value); }
        }

        [System.ComponentModel.Bindable(true)]
        public String ChildImageList
        {
            get { return _childImageList; }
            set { SetPropertyValue("ChildImageList", ref _childImageList, value); }
        }

        [System.ComponentModel.Bindable(true)]
        public String ChildListItem
        {
            get { return _childListItem; }
            set { SetPropertyValue("ChildListItem", ref _childListItem, value); }
        }

        [System.ComponentModel.Bindable(true)]
        public String DataSource
        {
            get { return _dataSource; }
            set { SetPropertyValue("DataSource", ref _dataSource, value); }
        }

        [System.ComponentModel.Bindable(true)]
        public String DbServerName
        {
            get { return _dbServerName; }
            set { SetPropertyValue("DbServerName", ref _dbServerName, value); }
        }

        [System.ComponentModel.Bindable(true)]
        public String DbName
        {
            get { return _dbName; }
            set { SetPropertyValue("DbName", ref _dbName, value); }
        }

        [System.ComponentModel.Bindable(true)]
        public String DbUserName
        {
            get { return _dbUserName; }
            set
            {
                SetPropertyValue("DbUserName", ref _dbUserName, value);
            }
        }

        [System.ComponentModel.Bindable(true)]
        public String DbUserPassword
        {
            // Holds the password as plain text in memory; the config file stores it encrypted
            // through GcUtils, decrypted on load and encrypted again in Save.
            get { return _dbUserPassword; }
            set
            {
                SetPropertyValue("DbUserPassword", ref _dbUserPassword, value);
            }
        }

        [System.ComponentModel.Bindable(true)]
        public String ReportTemplate
        {
            get { return _reportTemplate; }
            set { SetPropertyValue("ReportTemplate", ref _reportTemplate, value); }
        }

        public String PublishVersion
        {
            // Filled by LoadInitDataCallback with the validation code from the product key check,
            // so it stays empty unless registration passed.
            get { return _publishVersion; }
            set { SetPropertyValue("PublishVersion", ref _publishVersion, value); }
        }

        /// <summary>
        /// 扩展学模块1 注册
        /// </summary>
        public Boolean KeyPass
        {
            // True only when the activation check and then the product key check both succeed, so
            // KeyPass true always implies ActivationPass true.
            get { return _keyPass; }
            set { SetPropertyValue("KeyPass", ref _keyPass, value); }
        }

        /// <summary>
        /// 扩展模块1 激活
        /// </summary>
        public Boolean ActivationPass
        {
            get { return _activationPass; }
            set { SetPropertyValue("ActivationPass", ref _activationPass, value); }
        }

        #endregion Public Attribute

        /// <summary>
        /// 加载初始化信息
        /// </summary>
        public void LoadInitData()
        {
            // Runs the load synchronously on the calling thread; the Object parameter of the
            // callback is not read, so null is passed.
            LoadInitDataCallback(null);
            return;
        }

        /// <summary>
        /// Gathers every value into locals first and assigns the properties together at the end. A
        /// failure in either try block is written to the console and the load goes on with whatever
        /// the locals hold at that point.
        /// </summary>
        private void LoadInitDataCallback(Object state)
        {
            // Locals start as empty strings so properties never receive null from this method. The
            // defaults below run only if every config read before them succeeded.
            String searchKey = "";
            String childImageList = "";
            String preciseSearch = "";
            String childListItem = "";
            String sortKey = "";
            String sortDirection = "";
            String dataSource = "";
            String dbServerName = "";
            String dbName = "";
            String dbUserName = "";
            String dbUserPassword = "";
            String reportTemplate = "";
            String productKey = "";
            String machineCode = "";
            String activationCode = "";
            String validateCode = ""; // 返回验证成功的验证码
            Boolean keyPass = false;    // 扩展模块1 registry
            Boolean activationPass = false; // 扩展模块1

            try
            {
                ConfigurationOperator co = new ConfigurationOperator();
                searchKey = co.GetAppSetting("SearchKey");
                childImageList = co.GetAppSetting("ChildImageList");
                preciseSearch = co.GetAppSetting("PreciseSearch");
                childListItem = co.GetAppSetting("ChildListItem");
                reportTemplate = co.GetAppSetting("ReportTemplate");
                sortKey = co.GetAppSetting("SortKey");
                sortDirection = co.GetAppSetting("SortDirection");
                dataSource = co.GetAppSetting("DataSource");
                dbServerName = co.GetAppSetting("DbServerName");
                dbName = co.GetAppSetting("DbName");
                dbUserName = co.GetAppSetting("DbUserName");
                // The stored value is encrypted; it is decrypted here and encrypted again by
                // EncryptConfigValue in Save, so the two must stay paired.
                dbUserPassword = GcUtils.DecryptConfigValue(co.GetAppSetting("DbUserPassword"));

                // GetAppSetting returns an empty string for a missing key, so Length == 0 covers
                // both a missing key and a blank value.
                if (searchKey.Length == 0)
                {
                    searchKey = "NickName";
                }
                if (childImageList.Length == 0)
                {
                    childImageList = "BigImage";
                }
                if (preciseSearch.Length == 0)
                {
                    preciseSearch = "2";
                }
                if (childListItem.Length == 0)
                {
                    childListItem = "NickName";
                }
                if (reportTemplate.Length == 0)
                {
                    reportTemplate = "GrowthCurveReportTemplate.dotx";
                }
                if (sortKey.Length == 0)
                {
                    sortKey = "BirthDate";
                }
                if (sortDirection.Length == 0)
                {
                    sortDirection = "DESC";
                }
                // Only "1" and "2" are accepted; for example a stored "3" or an empty value both
                // become "1".
                if (dataSource.Length == 0 || (dataSource != "1" && dataSource != "2"))
                {
                    dataSource = "1";
                }
            }
            catch (Exception e)
            {
                // A config error does not stop the method; the registry and license checks still
                // run.
                System.Console.Write("Get config from file Error." + e.Message);
            }
            try
            {
                //读取存储在注册表中的激活信息                
                RegistryKey rsk1 = Registry.LocalMachine.OpenSubKey(@"Software\Cyriza");
                // Both subkeys are opened read-only. If either one is missing, the three license
                // values stay empty and both pass flags end false.
                RegistryKey rsk2 = null;
                if (rsk1 != null)
                {
                    rsk2 = rsk1.OpenSubKey("GrowthCurve");
                }
                if (rsk2 != null)
                {
                    // GetValue returns null for a missing value. The string cast keeps that null,
                    // and the IsNullOrEmpty checks below treat it as absent.
                    productKey = (string)(rsk2.GetValue("ProductKey"));
                    machineCode = (string)(rsk2.GetValue("MachineCode"));
                    activationCode = (string)(rsk2.GetValue("ActivationCode"));
                }
            }
            catch (Exception e)
            {
                System.Console.Write("Get config from reg error." + e.Message);
            }
            // All three registry values must be present; if any one is missing, no check runs and
            // the model reports unregistered and not activated.
            if (!String.IsNullOrEmpty(productKey) 
                && !String.IsNullOrEmpty(machineCode) 
                && !String.IsNullOrEmpty(activationCode))
            {
                // 注册信息不为空，先校验激活
                String pc = ProductKeyClientHelper.GetProductCode(); // 读取产品编号  
                String[] pv = ProductKeyClientHelper.GetProductVersions(); // 读取产品版本号

                // A non-empty result means the machine code matched the product code and versions;
                // an empty result skips every later step.
                String rmc =  ActivationClientHelper.ValidateMachineCode(machineCode, pc, pv);// 校验机器码

                // rdsn is reused: first as the disk serial match, then as the result of the
                // activation raw-string check.
                string rdsn = string.Empty;
                if (!String.IsNullOrEmpty(rmc))
                {
                    //如果激活校验通过， 从机器码中读出硬盘序列号 
                    String dsnNumber = machineCode.Substring(8); // 读取机器硬盘序列号的字符： 第8位开始以后
                    // Skips the first eight characters of the machine code; for example
                    // "ABCDEFGH1234" yields "1234", which is looked up among the disks on this
                    // machine.
                    rdsn = HardwareInfoHelper.DiskSerialExists(dsnNumber); // 对照机器硬盘序列号
                }
                if (!String.IsNullOrEmpty(rdsn))
                {
                    // 硬盘序列号校验通过，校验激活码
                    String publicKey = ActivationClientHelper.GetRsaPublicKey(); // 读取公钥
                    String tripleDesKey = TripleDesHelper.GetTripleDesKey(); // 读取3des密钥

                    // The signature check returns the raw activation string. The next call
                    // compares that string against the product key and machine code using the 3DES
                    // key.
                    String rs = ActivationClientHelper.ValidateActivationCodeSign(publicKey, activationCode); // 校验激活码的签名，返回激活码原始串 
                    rdsn = ActivationClientHelper.ValidateActivationCodeRawString(productKey, machineCode, tripleDesKey, rs); // 拆分激活码，对照产品密钥，机器码

                    if (!String.IsNullOrEmpty(rdsn))
                    {
                        // 激活校验通过
                        activationPass = true; // 设置激活状态
                    }
                }
                // Registration is checked only after activation passes, so the product key alone
                // never sets KeyPass.
                if (activationPass)
                {
                    // 激活校验通过，校验注册
                    String rp = ProductKeyClientHelper.ValidateProductKey(productKey); // 拆分产品密钥，返回产品密钥原始值
                    // An empty validateCode means the product key did not match the product code
                    // and versions; the code is kept and later becomes PublishVersion.
                    validateCode = ProductKeyClientHelper.ValidateRawProductKey(pc, pv, rp); // 对照产品版本号，获取验证码
                    if (!String.IsNullOrEmpty(validateCode))
                    {
                        // 校验通过
                        keyPass = true; // 设置注册状态
                    }
                }
            }

            this.SearchKey = searchKey;
            this.ChildImageList = childImageList;
            this.PreciseSearch = preciseSearch;
            this.ChildListItem = childListItem;
            this.ReportTemplate = reportTemplate;
            this.SortKey = sortKey;
            this.SortDirection = sortDirection;
            this.DataSource = dataSource;
            this.DbServerName = dbServerName;
            this.DbName = dbName;
            this.DbUserName = dbUserName;
            this.DbUserPassword = dbUserPassword;
            this.PublishVersion = validateCode;
            this.KeyPass = keyPass;
            this.ActivationPass = activationPass;
            // Set to Valid even when the reads above failed, because those errors were only
            // logged.
            this.State = ModelState.Valid;
        }

        /// <summary>
        /// 保存参数配置
        /// </summary>
        public void Save()
        {
            // Writes only the editable settings. ReportTemplate, PublishVersion and the two
            // license flags are not written here.
            try
            {
                ConfigurationOperator co = new ConfigurationOperator();
                co.ModifyAppSetting("SearchKey", this.SearchKey);
                co.ModifyAppSetting("ChildImageList", this.ChildImageList);
                co.ModifyAppSetting("PreciseSearch", this.PreciseSearch);
                co.ModifyAppSetting("ChildListItem", this.ChildListItem);
                co.ModifyAppSetting("SortKey", this.SortKey);
                co.ModifyAppSetting("SortDirection", this.SortDirection);
                co.ModifyAppSetting("DataSource", this.DataSource);
                co.ModifyAppSetting("DbServerName", this.DbServerName);
                co.ModifyAppSetting("DbName", this.DbName);
                co.ModifyAppSetting("DbUserName", this.DbUserName);
                // The password is encrypted before writing so that LoadInitDataCallback can
                // decrypt it.
                co.ModifyAppSetting("DbUserPassword", GcUtils.EncryptConfigValue(this.DbUserPassword));
                // Changes made by ModifyAppSetting stay in memory until this call writes the file.
                co.Save();
            }
            catch (Exception e)
            {
                // A write failure goes only to the console and is not reported to the caller.
                Console.Write("Save Config error." + e.Message);
            }
        }
    }
}
