/*
 * Stores and pages Users records: Save merges incoming users by ID, and the queries return the
 * configured company's users sorted by user name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using talrerio.im.Helpers;

namespace QuasaLio.Sync.DAL
{
    public class UserRepository : QuasaLio.DAL.Repository<Users>
    {
        public async Task Save(List<Users> udfs)
        {
            var u = await Get(1);

            // If Get(1) gives null or a non-empty collection, each user is inserted or updated by
            // ID one at a time; only an empty collection leads to one bulk InsertAll.
            if (u == null || u.Count > 0)
                foreach (var item in udfs ?? new List<Users>())
                {
                    if (await Get(x => x.ID == item.ID, 1) == null)
                        await Insert(item, 1);
                    else
                        await Update(item, 1);
                }
            else
                await InsertAll(udfs, 1);
        }

        public async Task<List<Users>> GetAllUsers(int startIndex, int limit)
        {
            // Sorting before Skip/Take keeps pages in a fixed order; startIndex 20 with limit 10
            // yields the company's 21st to 30th users.
            var res = await AsQueryable().OrderBy(x => x.UserName).Where(x => x.CompanyID == ConfigurationManager.Instance.Configuration.CompanyID).Skip(startIndex).Take(limit)
                .ToListAsync();
            return res;
        }
        public async Task<List<Users>> SearchUsers(string searchStr, int startIndex, int limit)
        {
            var q = AsQueryable();
            if (!string.IsNullOrEmpty(searchStr))
            {
                // Both sides are upper-cased, so matching ignores case; a null or empty searchStr
                // skips this filter.
                q = q.Where(x => x.UserName.ToUpper().Contains(searchStr.ToUpper()) || x.FirstName.ToUpper().Contains(searchStr.ToUpper()) || x.LastName.ToUpper().Contains(searchStr.ToUpper()));
            }

            var res = await q.OrderBy(x => x.UserName).Where(x => x.CompanyID == ConfigurationManager.Instance.Configuration.CompanyID).Skip(startIndex).Take(limit)
                .ToListAsync();
            return res;
        }

        public async Task<Users> GetUser(string username)
        {
            var res = await Get(x => x.UserName == username, 1);

            if (res != null)
                return res;
            return null;
        }
    }
}
