/*
 * Reads disk drive details through WMI and through AtapiDevice, and checks whether a given serial
 * number belongs to one of the local disks. GetHardDriveInfo merges two WMI queries into HardDrive
 * objects, pairing them by position. GetHardDiskInfo asks AtapiDevice for each drive index counted
 * by WMI. DiskSerialExists compares the serials from GetHardDiskInfo against its argument.
 */
using System;
using System.Management;

namespace Cyriza.WinApp.GrowthCurve
{
    #region 硬盘序列号验证工具类 - HardDrive class

    /// <summary>
    /// 硬盘序列号验证工具类
    /// </summary>
    public class HardDrive
    {
        private string model;
        private string type;
        private string serialNo;
        private string deviceId;

        public string Model
        {
            get { return model; }
            set { model = value; }
        }

        public string DeviceId
        {
            get { return deviceId; }
            set { deviceId = value; } 
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public string SerialNo
        {
            get { return serialNo; }
            set { serialNo = value; }
        }
    }

    #endregion

    #region 硬件硬盘序列号获取工具 - HardwareInfoHelper class

    /// <summary>
    /// 硬件硬盘序列号获取工具
    /// </summary>
    public class HardwareInfoHelper
    {
        #region public static List<HardDrive> GetHardDriveInfo() +

        /// <summary>
        /// 获取硬盘序列号
        /// </summary>
        /// <returns></returns>
        public static System.Collections.Generic.List<HardDrive> GetHardDriveInfo()
        {
            System.Collections.Generic.List<HardDrive> driveList = new System.Collections.Generic.List<HardDrive>();
            // Model, InterfaceType and DeviceID are read with ToString, so a drive reporting null
            // for any of them throws out of the method.
            ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
            foreach (ManagementObject mo in mos.Get())
            {
                HardDrive drive = new HardDrive();
                drive.Model = mo["Model"].ToString();
                drive.Type = mo["InterfaceType"].ToString();
                drive.DeviceId = mo["DeviceID"].ToString();
                driveList.Add(drive);
            }

            // Physical media are paired with drives purely by enumeration order: the first media
            // object's serial goes to the first drive, and so on. Media beyond the drive count are
            // ignored, and if there are fewer media, the remaining drives keep a null SerialNo.
            mos = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
            int i = 0;
            foreach (ManagementObject mo in mos.Get())
            {
                if (i == driveList.Count)
                    break;

                HardDrive drive = driveList[i];

                if (mo["SerialNumber"] == null)
                    drive.SerialNo = "";
                else
                    drive.SerialNo = mo["SerialNumber"].ToString();

                i++;
            }

            return driveList;
        }

        #endregion

        #region public static List<HardDiskInfo> GetHardDiskInfo() +

        /// <summary>
        /// 获取硬盘序列号 (对部分电脑可以获取到真正的序列号)
        /// </summary>
        /// <returns></returns>
        public static System.Collections.Generic.List<HardDiskInfo> GetHardDiskInfo()
        {
            System.Collections.Generic.List<HardDiskInfo> hddList = new System.Collections.Generic.List<HardDiskInfo>();
            // 使用 WMI 获取硬盘数据
            ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
            // WMI only supplies the drive count here; each index is then passed to AtapiDevice as
            // a byte, and the loop stops after index 250.
            int count = mos.Get().Count;
            for (int driveIndex = 0; driveIndex < count; driveIndex++)
            {
                if (driveIndex > 250)
                    break;

                // Any failure for an index is swallowed and that drive is skipped, so the list can
                // be shorter than the drive count, down to empty.
                try
                {
                    HardDiskInfo hddInfo = AtapiDevice.GetHddInfo((byte)driveIndex);
                    hddList.Add(hddInfo);
                }
                catch
                {
                }
            }

            return hddList;
        }

        #endregion

        #region public static string DiskSerialExists(string serialNumber) +
        /// <summary>
        /// 验证是否存在指定的硬盘序列号
        /// </summary>
        /// <param name="serialNumber">要验证的硬盘序列号。</param>
        /// <returns>如果存在返回指定的硬盘序列号，否则返回空字符串。</returns>
        public static string DiskSerialExists(string serialNumber)
        {
            System.Collections.Generic.List<HardDiskInfo> hddList = HardwareInfoHelper.GetHardDiskInfo();
            foreach (HardDiskInfo hdi in hddList)
            {
                // The machine code holds the serial with its whitespace stripped, so the disk's
                // serial is stripped the same way before the case-sensitive comparison.
                if (string.Compare(System.Text.RegularExpressions.Regex.Replace(hdi.SerialNumber, @"[\s]", ""), serialNumber, false) == 0)
                {
                    // On a match the argument itself is returned; for example a disk serial " AB
                    // 12 34" becomes "AB1234" and matches the argument "AB1234", but not "ab1234",
                    // because the comparison is case-sensitive.
                    return serialNumber;
                }
            }

            // Reached when no disk matches, including when GetHardDiskInfo returned no disks at
            // all.
            return string.Empty;
        }
        #endregion
    }

    #endregion
}
