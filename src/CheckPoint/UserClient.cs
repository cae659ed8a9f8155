using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Utilities;

namespace CheckPoint
{
    /// <summary>
    /// Reads the POS users of the Dalvilia account. Note the login type comes first here, while
    /// DalviliaTokenClient takes it last.
    /// </summary>
    public class UserClient : DalviliaTokenClient
    {
        public UserClient(string loginType, string masterUser, string subUser, string password) : base(masterUser, subUser, password, loginType)
        {
        }

        /// <summary>
        /// Every user of the account; an empty list on failure, never null.
        /// </summary>
        public async Task<List<User>> getUsers()
        {
            return await get("/users") ?? new List<User>();
        }

        /// <summary>
        /// The user with that back-office username, or null.
        /// </summary>
        public async Task<User> getUser(string userName)
        {
            List<User> users = await get("/users?username=" + Uri.EscapeDataString(userName ?? ""));
            return users != null && users.Count > 0 ? users[0] : null;
        }

        async Task<List<User>> get(string path)
        {
            try
            {
                return await getList<User>(path);
            }
            catch (Exception e)
            {
                return null;
            }
        }
    }
}
