/*
 * Keeps the local user list: saves users by user_name as update-or-insert and returns them sorted
 * by user_name, optionally paged and filtered by a search string.
 */
using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using System.Collections.Generic;

namespace QuasaLio.DAL
{
    public class UserListRepository : Repository<UserList>
    {
        public async Task SaveUser(UserList user)
        {
            var check = await this.Get(x => x.user_name.Equals(user.user_name)).ConfigureAwait(false);
            if (check != null)
            {
                await this.Update(user).ConfigureAwait(false);
            }
            else
            {
                await this.Insert(user).ConfigureAwait(false);
            }
        }

        public async Task SaveUsers(List<UserList> users)
        {
            foreach (var user in users)
            {
                // Each user costs one lookup plus one update or insert, so a list of n users makes
                // 2n awaited database calls in sequence.
                var check = await this.Get(x => x.user_name.Equals(user.user_name)).ConfigureAwait(false);
                if (check != null)
                {
                    await this.Update(user).ConfigureAwait(false);
                }
                else
                {
                    await this.Insert(user).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Get all the users from our local database
        /// </summary>
        public async Task<List<UserList>> GetAllUsers(int startIndex, int limit)
        {
            var result = this.AsQueryable();

            // Sorting before Skip/Take keeps page boundaries stable between calls.
            result = result.OrderBy(x => x.user_name);

            // Paging is bypassed only when both arguments are 0, which returns every user; e.g.
            // startIndex 20 with limit 10 gives users 21 to 30, while startIndex 5 with limit 0
            // still pages and yields an empty list.
            if (startIndex != limit || limit != 0)
            {
                result = result.Skip(startIndex);
                result = result.Take(limit);
            }

            var response = await result.ToListAsync().ConfigureAwait(false);
            return response;
        }


        /// <summary>
        /// Search users from our local database
        /// </summary>
        public async Task<List<UserList>> SearchUsers(string searchStr, int startIndex, int limit)
        {
            var result = this.AsQueryable();

            // A null or empty search string applies no filter, so the result matches GetAllUsers
            // for the same paging.
            if (!string.IsNullOrEmpty(searchStr))
            {
                result = result.Where(x => x.user_name.Contains(searchStr) ||
                x.first_name.Contains(searchStr) || x.last_name.Contains(searchStr));
            }

            result = result.OrderBy(x => x.user_name);

            if (startIndex != limit || limit != 0)
            {
                result = result.Skip(startIndex);
                result = result.Take(limit);
            }

            var response = await result.ToListAsync().ConfigureAwait(false);
            return response;
        }
    }
}
