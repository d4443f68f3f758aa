/*
 * Builds upgrade scripts by TripleDES-encrypting each SQL statement and Base64-encoding it onto
 * one line of a temporary file, which the SQL CE upgrade DAL then imports. The test checks that
 * running a script twice succeeds and that a script with a bad statement throws and keeps none of
 * its changes. It also checks that the version check follows GC_iRevisions on row 1000.
 */
using System;
using System.IO;
using Cyriza.WinApp.GrowthCurve;
using Xunit;

namespace GrowthCurve.Tests
{
    /// <summary>
    /// The install-time data upgrade: a script of encrypted lines applied to the local data file.
    /// </summary>
    public class UpgradeTests
    {
        // The upgrade-script key of GcUtils.DecryptDatabaseUpgradeSql, split the same way.
        private const string UpgradeKey = "6C/LWzkElaIGw+c6Hsjecq2sMMms04d9WICjjx/hfG0=";

        private static string Encrypt(string sql)
        {
            // The key joins three substrings of the constant in a fixed order, and the IV takes
            // the remaining pieces, so both orders must match the decrypting side.
            byte[] key = Convert.FromBase64String(UpgradeKey.Substring(0, 5) + UpgradeKey.Substring(31, 4) + UpgradeKey.Substring(5, 23));
            byte[] iv = Convert.FromBase64String(UpgradeKey.Substring(28, 3) + UpgradeKey.Substring(35));
            // Base64 keeps each encrypted statement on a single text line for WriteAllLines.
            return Convert.ToBase64String(TripleDesHelper.EncryptStringToMemory(sql, key, iv));
        }

        [Fact]
        public void ScriptIsAppliedOnceAndAFailingScriptIsRolledBack()
        {
            IUpgradeDAL upgradeDal = DALHelper.GetSqlCeUpgradeDAL();
            string script = Path.GetTempFileName();
            string version;
            try
            {
                // Statements already applied (table, column, row) are passed over, so a script can run again.
                File.WriteAllLines(script, new[] {
                    Encrypt("/* 2.0.0.1 */"),
                    Encrypt("Create Table UpgradeNote (note_iId int Primary Key)"),
                    Encrypt("Alter Table UpgradeNote Add note_sText nvarchar(50)"),
                    Encrypt("Insert Into GCSYS Values (1000, 2, 0, 0, 0)"),
                    Encrypt("Update GCSYS Set GC_iRevisions = 1 Where GC_iId = 1000") });
                upgradeDal.ImportDataFromFile(script);
                // A second import of the same script must not throw.
                upgradeDal.ImportDataFromFile(script);
                Assert.Equal(1, GrowthCurveHelper.CheckDatabaseVersion(upgradeDal, 2, 0, 0, 1, out version));

                File.WriteAllLines(script, new[] {
                    Encrypt("Update GCSYS Set GC_iRevisions = 0 Where GC_iId = 1000"),
                    Encrypt("Update GCSYS Set") });
                // The first update would reset GC_iRevisions to 0, so the unchanged version check
                // on the next line shows the whole script was undone when the malformed statement
                // failed.
                Assert.ThrowsAny<Exception>(() => upgradeDal.ImportDataFromFile(script));
                Assert.Equal(1, GrowthCurveHelper.CheckDatabaseVersion(upgradeDal, 2, 0, 0, 1, out version));
            }
            finally
            {
                // Runs even when an assertion fails, dropping the test table and setting the
                // revision back to 0.
                File.WriteAllLines(script, new[] {
                    Encrypt("Drop Table UpgradeNote"),
                    Encrypt("Update GCSYS Set GC_iRevisions = 0 Where GC_iId = 1000") });
                upgradeDal.ImportDataFromFile(script);
                File.Delete(script);
            }
            Assert.Equal(1, GrowthCurveHelper.CheckDatabaseVersion(upgradeDal, 2, 0, 0, 0, out version));
        }
    }
}
