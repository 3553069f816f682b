// Game server stand-in: TEMPORARY versions of what SERVER2 provides in Friends.cs/Chat.cs; SERVER2 deletes this file.
using System;
using System.Collections.Generic;

namespace GameServerStub
{
    public partial class GameServer
    {
        List<(string name, int num)> UnreadChats(long pid)
        {
            return new List<(string name, int num)>();
        }

        int FriendRequests(long pid)
        {
            return 0;
        }

        int PendingGifts(long pid)
        {
            PlayerRec p = state.ByPid(pid);
            return p == null ? 0 : p.gifts.Count;
        }
    }
}
