/*
 * Stores last-sync timestamps in Setting rows through the base Repository's Get, Insert and
 * Update. SaveSyncInformation stamps the first row with the current UTC time, or creates a row.
 * SyncInformationByType stamps the row for one sync type, or the existing rows for SyncType.All,
 * with a given date and the current company and location mnemonics from ConfigurationManager.
 * GetLastSyncDate reads a stamp back for one type and the current company. Rows are matched on the
 * integer SyncType, and a type with no row gets a new one on first write.
 */
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DAL;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace QuasaLio.BusinessLayer.Utility
{
    public class SettingService : Repository<Setting>
    {
        public async Task SaveSyncInformation()
        {
            // Only the first returned row is stamped. Its SyncType and mnemonics are left as they
            // are, and a new row gets neither set.
            var setting = (await Get()).FirstOrDefault();
            if (setting != null)
            {
                setting.LastSyncDate = DateTime.UtcNow;
                await Update(setting);
            }
            else
            {
                setting = new Setting()
                {
                    ID = Guid.NewGuid(),
                    LastSyncDate = DateTime.UtcNow,
                };
                await Insert(setting);
            }
        }

        public async Task SyncInformationByType(Constants.SyncType syncType, DateTime? lastSyncDate)
        {
            var settings = await Get();

            // Shared update-or-insert step. A null setting creates a row with a fresh Guid and the
            // given type; otherwise the row is updated in place and sType is not used. In both
            // cases a null lastSyncDate becomes the current UTC time.
            Func<Setting, int, Task<int>> UpdateSyncFunc = async (setting, sType) =>
            {
                if (setting != null)
                {
                    setting.LastSyncDate = lastSyncDate ?? DateTime.UtcNow;
                    setting.CompanyMnemonic = ConfigurationManager.Instance.Configuration.CurrentCompany;
                    setting.LocationMnemonic = ConfigurationManager.Instance.Configuration.DefaultLocation;
                    return await Update(setting);
                }
                else
                {
                    setting = new Setting()
                    {
                        ID = Guid.NewGuid(),
                        LastSyncDate = lastSyncDate ?? DateTime.UtcNow,
                        SyncType = sType,
                        CompanyMnemonic = ConfigurationManager.Instance.Configuration.CurrentCompany,
                        LocationMnemonic = ConfigurationManager.Instance.Configuration.DefaultLocation,
                    };
                    return await Insert(setting);
                }
            };

            if (syncType == Constants.SyncType.All)
            {
                // With existing rows, each is restamped under its own SyncType, and an OnHand row
                // is added if none exists. No other missing type is created on this path.
                if (settings.Count > 0)
                {
                    foreach (var item in settings)
                    {
                        await UpdateSyncFunc(item, item.SyncType);
                    }
                    if (!settings.Any(x => x.SyncType == (int)Constants.SyncType.OnHand))
                    {
                        await UpdateSyncFunc(null, (int)Constants.SyncType.OnHand);
                    }
                }
                else
                {
                    // With no rows, one row is inserted for each value of the SyncType enum, and
                    // that includes All itself.
                    foreach (Constants.SyncType item in Enum.GetValues(typeof(Constants.SyncType)))
                    {
                        await UpdateSyncFunc(null, (int)item);
                    }
                }

                return;
            }

            // The row is picked by SyncType alone, not by company, so a row saved under another
            // company is overwritten with the current mnemonics.
            var setting = settings.FirstOrDefault(x => x.SyncType == (int)syncType);

            await UpdateSyncFunc(setting, (int)syncType);
        }

        public async Task<DateTime> GetLastSyncDate(Constants.SyncType syncType)
        {
            var settings = await Get();
            // A match needs the SyncType and an ordinal string equality between CompanyMnemonic
            // and the current company. A null list or no match gives null.
            var lastSyncDate = settings?.FirstOrDefault(x => x.SyncType == (int)syncType && string.Equals(x.CompanyMnemonic, ConfigurationManager.Instance.Configuration.CurrentCompany))?.LastSyncDate;

            // The fallback is DateTime.MinValue (year 1) plus 1899 years, which is 1 January 1900.
            // Callers get a fixed early date instead of null.
            return lastSyncDate ?? DateTime.MinValue.AddYears(1899);
        }
    }
}
