using System.Collections.Generic;
using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using talrerio.im.Utility;
using QuasaLio.Database;

namespace QuasaLio.DAL
{
    #region PermissionsRepository

    /// <summary>
    /// Permissions repository.
    /// </summary>
    public class PermissionsRepository : Repository<Permission>
    {
        #region Fields
        /// <summary>
        /// Gets the default permission dict.
        /// </summary>
        /// <value>The default permission dict.</value>
        public Dictionary<string, Permission> DefaultPermissionDict { get; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="T:QuasaLio.DAL.PermissionsRepository"/> class.
        /// </summary>
        public PermissionsRepository()
        {
            DefaultPermissionDict = new Dictionary<string, Permission>();
        }
        #endregion

        #region methods
        /// <summary>
        /// Initializes the default permissions.
        /// </summary>
        /// <param name="userName">User name.</param>
        public void InitDefaultPermissions(string userName)
        {
            // Clearing first keeps only the defaults for the latest user.
            DefaultPermissionDict.Clear();
            // Keys come from the dictionary values, so a repeated value would make Add throw.
            foreach (var pair in Constants.PermissionCodeDict)
            {
                var defaultPermission = new Permission
                {
                    code = pair.Value,
                    value = false,
                    user_name = userName
                };

                DefaultPermissionDict.Add(pair.Value, defaultPermission);
            }
        }

        /// <summary>
        /// Saves the permissions.
        /// </summary>
        /// <returns>The permissions.</returns>
        /// <param name="permissions">Permissions.</param>
        public async Task SavePermissions(List<Permission> permissions)
        {
            // This is a full replace. Deleting comes first, so a null or empty list leaves no
            // permissions stored.
            await DeleteAllFromTable();
            if (permissions?.Count > 0)
            {
                await InsertAll(permissions);
            }
        }
        #endregion
    }
    #endregion
}
