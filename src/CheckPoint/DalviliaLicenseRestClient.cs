using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Utilities;

namespace CheckPoint
{
    /// <summary>
    /// Signs in to Dalvilia with the account's credentials; the shops the login may see are its
    /// licence. Errors are caught here, as the caller does not.
    /// </summary>
    public class DalviliaLicenseRestClient : DalviliaTokenClient
    {
        public DalviliaLicenseRestClient(string masterUser, string subUser, string password, string loginType) : base(masterUser, subUser, password, loginType)
        {
        }

        /// <summary>
        /// The account's shops, or null when the login is refused.
        /// </summary>
        public async Task<List<Store>> ValidateDalvilia()
        {
            // A token cached from an earlier sign-in would answer for that account.
            mSettings.removeSetting("AccessToken");
            mSettings.removeSetting("AccessTokenExpirationTime");
            return await get<Store>("/shops");
        }

        /// <summary>
        /// The system's entity types; an empty list on failure.
        /// </summary>
        public async Task<List<EntityType>> getEntityTypes()
        {
            return await get<EntityType>("/entity_types") ?? new List<EntityType>();
        }

        async Task<List<T>> get<T>(string path)
        {
            try
            {
                return await getList<T>(path);
            }
            catch (Exception e)
            {
                return null;
            }
        }
    }
}
