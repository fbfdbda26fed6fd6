// Stand-in for Steamworks.NET (the Steam client, a sign-in service): a plain stand-in. The host example sets the
// local user and the persona names that the client would know.
using System.Collections.Generic;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
    }

    public static class SteamUser
    {
        public static CSteamID localUser;
        public static CSteamID GetSteamID() { return localUser; }
    }

    public static class SteamFriends
    {
        public static readonly Dictionary<ulong, string> personaNames = new Dictionary<ulong, string>();
        public static string GetFriendPersonaName(CSteamID id) { return personaNames.TryGetValue(id.m_SteamID, out var name) ? name : ""; }
    }
}
