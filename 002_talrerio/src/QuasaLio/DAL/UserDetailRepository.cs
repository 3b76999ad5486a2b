/*
 * Saves a user's details as an update or an insert, keyed by user_name.
 */
using System.Threading.Tasks;
using talrerio.im.Db_Entity;

namespace QuasaLio.DAL
{
    public class UserDetailRepository : Repository<UserDetail>
    {
        public async Task saveUserDetail(UserDetail userDetail)
        {
            var check = await this.Get(x => x.user_name == userDetail.user_name).ConfigureAwait(false);
            // A found record whose user_name is null or empty counts as absent, so the detail is
            // inserted rather than updated.
            if (check != null && !string.IsNullOrEmpty(check.user_name))
            {
                await this.Update(userDetail).ConfigureAwait(false);
            }
            else
            {
                await this.Insert(userDetail).ConfigureAwait(false);
            }
        }
    }
}
