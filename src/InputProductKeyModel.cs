/*
 * Holds the product key, machine code and activation code a user enters, and derives a status for
 * each when validation runs on one of them. Validation of ProductKey, MachineCode or
 * ActivationCode leads to ValidateProduct, which checks the key against the product's versions and
 * the activation code against key and machine code. It then publishes ProductKeyStatus,
 * ActivationCodeStatus and PublishVersion. LoadInitData fills MachineCode on a pool thread from
 * codes built from hard disk serial numbers, which are cached in lazily loaded lists.
 * SaveToRegistry persists the three entered values.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Cyriza.WinApp.GrowthCurve
{
    public class InputProductKeyModel : DataModel
    {
        private string _productKey;
        /// <summary>
        /// Set by ValidateProduct: 0 when the key is empty, 1 when it passes, and 2 when its length
        /// is wrong, verification yields no version, or a helper throws.
        /// </summary>
        private int _productKeyStatus;
        private string _machineCode;
        private string _activationCode;
        /// <summary>
        /// Same scheme as the key status: 0 for empty, 1 for passed, and 2 for missing inputs, an
        /// empty decoded result or an exception.
        /// </summary>
        private int _activationCodeStatus;
        /// <summary>
        /// Non-empty only when the key verified, because it is assigned last inside the try and
        /// stays empty on every failure path.
        /// </summary>
        private string _publishVersion;

        /// <summary>
        /// Null means not loaded yet; the property getters fill these on first read.
        /// </summary>
        private List<HardDiskInfo> _hardDiskList = null;
        private List<string> _machineCodeList = null;


        public InputProductKeyModel()
        { }

        #region properties

        [System.ComponentModel.Bindable(true)]
        public string ProductKey
        {
            get { return _productKey; }
            set { SetPropertyValue("ProductKey", ref _productKey, value); }
        }
        public int ProductKeyStatus
        {
            get { return _productKeyStatus; }
            set { SetPropertyValue<int>("ProductKeyStatus", ref _productKeyStatus, value); }
        }

        [System.ComponentModel.Bindable(true)]
        public string MachineCode
        {
            get { return _machineCode; }
            set { SetPropertyValue("MachineCode", ref _machineCode, value); }
        }
        [System.ComponentModel.Bindable(true)]
        public string ActivationCode
        {
            get { return _activationCode; }
            set { SetPropertyValue("ActivationCode", ref _activationCode, value); }
        }
        public int ActivationCodeStatus
        {
            get { return _activationCodeStatus; }
            set { SetPropertyValue<int>("ActivationCodeStatus", ref _activationCodeStatus, value); }
        }


        public string PublishVersion
        {
            get { return _publishVersion; }
            set { SetPropertyValue("PublishVersion", ref _publishVersion, value); }
        }


        public List<HardDiskInfo> HardDiskList
        {
            get
            {
                // The disks are queried once, so later reads reuse the same list for the model's
                // lifetime.
                if (_hardDiskList == null)
                {
                    _hardDiskList = HardwareInfoHelper.GetHardDiskInfo();
                }
                return _hardDiskList;
            }
        }
        public List<string> MachineCodeList
        {
            get
            {
                if (_machineCodeList == null)
                {
                    _machineCodeList = GetMachineCodeList();
                }
                return _machineCodeList;
            }
        }
        #endregion


        /// <summary>
        /// Runs field-level rules for the three entered values and then rechecks everything. Status
        /// and version properties fall to the default case, so ValidateProduct setting them does
        /// not recurse.
        /// </summary>
        protected override void ValidationProperty(string propertyName)
        {
            base.ValidationProperty(propertyName);

            // check
            ValidationErrArgs err = new ValidationErrArgs();
            string name = "";
            switch (propertyName)
            {
                case "ProductKey":
                    name = "产品序列号";
                    // Minimum and maximum are both 29, so only a key of exactly 29 characters
                    // satisfies this rule.
                    StringValidationHelper.StringLengthRule(propertyName, name, this.ProductKey, 29, 29, true, out err);

                    ValidateProduct();

                    break;

                // MachineCode has no length rule, but a change still re-runs both checks because
                // activation depends on it.
                case "MachineCode":
                    ValidateProduct();

                    break;

                case "ActivationCode":
                    name = "激活码";
                    StringValidationHelper.StringLengthRule(propertyName, name, this.ActivationCode, 29, 29, true, out err);

                    ValidateProduct();

                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Works on locals and assigns the three properties only at the end, so each run raises at
        /// most one change per property.
        /// </summary>
        private void ValidateProduct()
        {
            int productKeyStatus = 1;
            int activationCodeStatus = 1;
            string publishVersion = "";

            #region product key
            // The key check and the activation check have separate try blocks, so an exception in
            // one does not skip or spoil the other.
            try
            {
                if (string.IsNullOrEmpty(ProductKey))
                {
                    productKeyStatus = 0;
                }
                // For example, a 28-character key gets status 2 here, and the helper calls below
                // are skipped.
                if (productKeyStatus == 1 && ProductKey.Length != 29)
                {
                    productKeyStatus = 2;
                }
                if (productKeyStatus == 1)
                {
                    // 产品编码
                    string productCode = ProductKeyClientHelper.GetProductCode();

                    // 所有版本（发布策略）
                    string[] productVersions = ProductKeyClientHelper.GetProductVersions();

                    // 产品原文及RSA私钥签名得到的结果
                    string productKeyRawString = ProductKeyClientHelper.ValidateProductKey(ProductKey);

                    // 版本号
                    publishVersion = ProductKeyClientHelper.ValidateRawProductKey(productCode, productVersions, productKeyRawString);


                    // An empty version means the key did not match any published version.
                    if (string.IsNullOrEmpty(publishVersion))
                    {
                        productKeyStatus = 2;
                    }
                }
            }
            catch
            {
                productKeyStatus = 2;
            }
            #endregion

            #region activation
            try
            {
                if (string.IsNullOrEmpty(ActivationCode))
                {
                    activationCodeStatus = 0;
                }
                // This check does not consult productKeyStatus; it only needs ProductKey and
                // MachineCode to be non-empty. For example, an activation code with an empty
                // machine code gets status 2.
                if (activationCodeStatus == 1)
                {
                    if (string.IsNullOrEmpty(ProductKey) || string.IsNullOrEmpty(MachineCode))
                    {
                        activationCodeStatus = 2;
                    }
                }
                if (activationCodeStatus == 1)
                {
                    // RSA公钥
                    string rsaPublicKey = ActivationClientHelper.GetRsaPublicKey();

                    // TripleDES密钥
                    string tripleDesKey = TripleDesHelper.GetTripleDesKey();

                    // RSA公钥对激活码密文的解签
                    string signBytes = ActivationClientHelper.ValidateActivationCodeSign(rsaPublicKey, ActivationCode);

                    // 激活原文（密）
                    string activationCodeRawString = ActivationClientHelper.ValidateActivationCodeRawString(ProductKey, MachineCode, tripleDesKey, signBytes);

                    // An empty decoded result counts as a code that does not match this key and
                    // machine.
                    if (string.IsNullOrEmpty(activationCodeRawString))
                    {
                        activationCodeStatus = 2;
                    }
                }
            }
            catch
            {
                activationCodeStatus = 2;
            }
            #endregion


            this.ProductKeyStatus = productKeyStatus;
            this.ActivationCodeStatus = activationCodeStatus;
            this.PublishVersion = publishVersion;
        }

        /// <summary>
        /// Builds one machine code per disk with a non-empty serial number, in disk order, so the
        /// list may be empty.
        /// </summary>
        private List<string> GetMachineCodeList()
        {
            List<string> machineCodeList = new List<string>();

            string productCode = ProductKeyClientHelper.GetProductCode();
            string productVersion = ProductKeyClientHelper.GetCurrentProductVersion();

            foreach (var item in HardDiskList)
            {
                if (!string.IsNullOrEmpty(item.SerialNumber))
                {
                    machineCodeList.Add((ActivationClientHelper.CreateMachineCode(productCode, productVersion, item.SerialNumber)));
                }
            }

            return machineCodeList;
        }

        public void LoadInitData()
        {
            // State becomes Fetching only if the work item was actually queued.
            if (ThreadPool.QueueUserWorkItem(new WaitCallback(LoadInitDataCallback)))
            {
                State = ModelState.Fetching;
            }
        }

        private void LoadInitDataCallback(object state)
        {
            // Picks the first disk's code. With no usable disks, MachineCode is left as it was,
            // but the state still turns Valid.
            if (MachineCodeList.Count > 0)
            {
                MachineCode = MachineCodeList[0];
            }

            State = ModelState.Valid;
        }


        /// <summary>
        /// Writes the three values under HKEY_LOCAL_MACHINE\Software\Cyriza\GrowthCurve, creating
        /// the keys if needed. It returns false on any exception, such as missing write access to
        /// LocalMachine, and true otherwise.
        /// </summary>
        public bool SaveToRegistry()
        {
            try
            {
                // Save to Regestry
                string middleKey = @"Software\Cyriza";
                // CreateSubKey opens the key if it exists and creates it otherwise.
                Microsoft.Win32.RegistryKey middleReg = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(middleKey);

                string leafKey = "GrowthCurve";
                Microsoft.Win32.RegistryKey leafReg = middleReg.CreateSubKey(leafKey);

                // Values are written in this order. RegistryKey.SetValue throws on a null value,
                // so an unset field sends control to the catch after any earlier values were
                // already stored.
                leafReg.SetValue("ProductKey", this.ProductKey);
                leafReg.SetValue("MachineCode", this.MachineCode);
                leafReg.SetValue("ActivationCode", this.ActivationCode);
            }
            catch (Exception ex)
            {
                Console.Write("Save to regestry error" + ex.Message);
                return false;
            }
            return true;
        }
    }
}
