/*
 * Keeps user login details in the Session table and treats UserName as the key for upserts. The
 * parameterless readers and UpdateStockLocation act on whichever row Get returns first.
 */
using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using QuasaLio.DAL;
using talrerio.im.Entity;
using System;
using System.Linq;

namespace QuasaLio.DataAccessLayer
{
    public class SessionRepository : Repository<Session>
    {
        public async Task<Session> GetUserInfoWithUsernameInDb(LoginDetails userInfo)
        {
            return await Get(x => x.UserName == userInfo.UserName, 1);
        }

        public async Task<Session> GetUserInfoInDb()
        {
            // The ?. guards a null list, so this yields null when nothing is stored.
            return (await Get(1))?.FirstOrDefault();
        }

        public async Task SaveUserInfoInDb(Session session)
        {
            // This is an upsert keyed by UserName. An existing row receives the listed fields one
            // by one, so any Session field not copied here keeps its stored value.
            var sessionData = await Get(x => x.UserName == session.UserName, 1);
            if (sessionData != null)
            {
                sessionData.FirstName = session.FirstName;
                sessionData.LastName = session.LastName;
                sessionData.Password = session.Password;
                sessionData.Email = session.Email;
                sessionData.Token = session.Token;
                sessionData.UserNameSuffix = session.UserNameSuffix;
                sessionData.IsRememberMe = session.IsRememberMe;
                sessionData.Mnemonic = session.Mnemonic;
                await Update(sessionData, 1);
            }
            else
            {
                await Insert(session, 1);
            }
        }

        public async Task DeleteUserInfoInDb()
        {
            await DeleteAllFromTable(1);
        }

        public async Task<int> UpdateStockLocation(string mnemonic)
        {
            // Returns Update's result when a first row exists, and otherwise returns 0 without
            // writing anything.
            var sessionData = (await Get(1))?.FirstOrDefault();
            if (sessionData != null)
            {
                sessionData.Mnemonic = mnemonic;
                return await Update(sessionData, 1);
            }
            return 0;
        }
    }
}
