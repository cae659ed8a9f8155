/*
 * Defines two enums: the stages of a login session, from logged out to user selected, and the HARD
 * and SOFT trigger kinds.
 */
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using CheckPoint;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Utilities;

namespace BrimeRia
{
    /// <summary>
    /// Members take the values 0 to 3 in declared order, so reordering them changes their numbers.
    /// </summary>
    public enum DalviliaLoginState
    {
        LoggedOut,
        MasterUserLoggedIn,
        ShopSelected,
        UserSelected
    }
    public enum TriggerType { HARD, SOFT }
}
