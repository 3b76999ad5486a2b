/*
 * Reads and writes ActiveSession rows through the generic repository base, passing 1 as the second
 * argument on every call. It offers a lookup by token, one keyed upsert, and a read and delete
 * over the whole table.
 */
using System.Threading.Tasks;
using QuasaLio.DAL;
using talrerio.im.Db_Entity;
using System;
using System.Collections.Generic;

namespace QuasaLio.DataAccessLayer
{
    public class ActiveSessionRepository : Repository<ActiveSession>
    {
        /// <summary>
        /// Matches the stored SessionId against the session's Token.
        /// </summary>
        public async Task<ActiveSession> GetActiveSessionInDb(Session session)
        {
            return await Get(x => x.SessionId == session.Token, 1);
        }

        public async Task<int> SaveActiveSessionInDb(ActiveSession activeSession)
        {
            // The row to update is found by AppName "IM", not by any value on activeSession. When
            // one is found, only IsActive and the modified time are copied onto it.
            var ActiveSessiondata = await Get(x => x.AppName == "IM", 1);
            if (ActiveSessiondata != null)
            {
                ActiveSessiondata.IsActive = activeSession.IsActive;
                ActiveSessiondata.ModifieDate = DateTime.UtcNow;
                return await Update(ActiveSessiondata, 1);
            }
            else
            {
                return await Insert(activeSession, 1);
            }
        }

        public async Task<List<ActiveSession>> GetActiveSessionInDb()
        {
            return await Get(1);
        }

        public async Task<int> DeleteActiveSession(ActiveSession activeSession)
        {
            return await Delete(activeSession, 1);
        }

        public async Task DeleteAllActiveSession()
        {
            await DeleteAllFromTable(1);
        }
    }
}
