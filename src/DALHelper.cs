/*
 * Picks the data access implementation for each table group from ConfigModel.DataSource. The value
 * "1" yields the SqlCe classes, built with no arguments; any other value, null included, yields
 * the SQL Server classes built from the configured server, database, user name and password. Each
 * call builds a new instance. A null config throws when DataSource is read.
 */
namespace Cyriza.WinApp.GrowthCurve
{
    public class DALHelper
    {
        public static IChildrenDAL GetChildrenDAL(ConfigModel config)
        {
            IChildrenDAL childrenDAL = null;
            // The check is an exact string match, so values such as "1 " or "01" fall through to
            // the SQL Server branch.
            if (config.DataSource == "1")
            {
                childrenDAL = new SqlCeChildrenDAL();
            }
            else
            {
                // The four connection values are handed over unchecked, so empty or null values
                // reach the Sql class constructor as given.
                childrenDAL = new SqlChildrenDAL(config.DbServerName, config.DbName,
                    config.DbUserName, config.DbUserPassword);
            }

            return childrenDAL;
        }

        public static IVisitCardsDAL GetVisitCardsDAL(ConfigModel config)
        {
            IVisitCardsDAL visitCardsDAL = null;
            if (config.DataSource == "1")
            {
                visitCardsDAL = new SqlCeVisitCardsDAL();
            }
            else
            {
                visitCardsDAL = new SqlVisitCardsDAL(config.DbServerName, config.DbName,
                    config.DbUserName, config.DbUserPassword);
            }

            return visitCardsDAL;
        }

        public static IMilestonesDAL GetMilestonesDAL(ConfigModel config)
        {
            IMilestonesDAL milestonesDAL = null;
            if (config.DataSource == "1")
            {
                milestonesDAL = new SqlCeMilestonesDAL();
            }
            else
            {
                milestonesDAL = new SqlMilestonesDAL(config.DbServerName, config.DbName,
                    config.DbUserName, config.DbUserPassword);
            }

            return milestonesDAL;
        }

        public static IImmunityDAL GetImmunityDAL(ConfigModel config)
        {
            IImmunityDAL immunityDAL = null;
            if (config.DataSource == "1")
            {
                immunityDAL = new SqlCeImmunityDAL();
            }
            else
            {
                immunityDAL = new SqlImmunityDAL(config.DbServerName, config.DbName,
                    config.DbUserName, config.DbUserPassword);
            }

            return immunityDAL;
        }

        public static IFoodDAL GetFoodDAL(ConfigModel config)
        {
            IFoodDAL foodDAL = null;
            if (config.DataSource == "1")
            {
                foodDAL = new SqlCeFoodDAL();
            }
            else
            {
                foodDAL = new SqlFoodDAL(config.DbServerName, config.DbName,
                    config.DbUserName, config.DbUserPassword);
            }

            return foodDAL;
        }

        public static IUpgradeDAL GetUpgradeDAL(ConfigModel config)
        {
            IUpgradeDAL upgradeDAL = null;
            if (config.DataSource == "1")
            {
                // Routed through GetSqlCeUpgradeDAL, which can also be called without a config to
                // get the SqlCe upgrade access directly.
                upgradeDAL = DALHelper.GetSqlCeUpgradeDAL();
            }
            else
            {
                upgradeDAL = new SqlUpgradeDAL(config.DbServerName, config.DbName,
                    config.DbUserName, config.DbUserPassword);
            }

            return upgradeDAL;
        }

        public static IUpgradeDAL GetSqlCeUpgradeDAL()
        {
            return new SqlCeUpgradeDAL();
        }
    }
}
