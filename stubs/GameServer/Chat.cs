// Game server stand-in: private chat between players and the public channels (room, hall, world),
// text and voice (the voice bytes themselves go through Sound.cs).
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServerStub
{
    public partial class GameServer
    {
        class ChatRec
        {
            public long from;
            public long to;         // private: the receiver; public: 0
            public int channel;     // public: 0 room, 1 hall, 2 world
            public int scope;       // public: room id (channel 0), hall tier (1), 0 (2)
            public short msgtype;   // 0 text, 1 voice
            public string msg = "";
            public int time;
            public string chatid = "";
            public bool read;       // private: delivered by receivechat
        }

        readonly List<ChatRec> privateChats = new List<ChatRec>();
        readonly List<ChatRec> publicChats = new List<ChatRec>();
        int lastChatTime;
        int nextVoice = 1;
        // Voice ids carry the server's start time, so that an id is never reused by a later run (the
        // client caches voice bytes by id on the device).
        readonly string voicePrefix = "v" + DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString("x");

        // A subchat reply holds at most this many messages (the client keeps 100).
        public const int SubChatMax = 100;

        // Message times are unix seconds, strictly rising: subchat hands out what is newer than the
        // client's last time, so two messages must never share one.
        int ChatTime()
        {
            int now = (int)Math.Min(int.MaxValue, State.Now());
            lastChatTime = Math.Max(now, lastChatTime + 1);
            return lastChatTime;
        }

        string NewVoiceId()
        {
            return voicePrefix + "n" + (nextVoice++);
        }

        // Unread private messages to the player, per sender, in order of the oldest (getmessage's chat).
        List<(string name, int num)> UnreadChats(long pid)
        {
            List<(string name, int num)> list = new List<(string name, int num)>();
            foreach (ChatRec c in privateChats)
            {
                if (c.to != pid || c.read) continue;
                PlayerRec from = Player(c.from);
                if (from == null) continue;
                int i = list.FindIndex(x => x.name == from.name);
                if (i < 0) list.Add((from.name, 1));
                else list[i] = (from.name, list[i].num + 1);
            }
            return list;
        }

        // A private message to tgname (msgtype 0 text, 1 voice). chatid: "" for text, a new id for
        // voice, under which the client then uploads the bytes.
        [Wire("chat")]
        object Chat(CSNetChat req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetSendChat { ret = Ret.Relogin, chatid = "" };
            PlayerRec t = state.ByName(req.tgname);
            if (t == null) return new SCNetSendChat { ret = Ret.NoPlayer, chatid = "" };
            ChatRec c = new ChatRec
            {
                from = p.pid,
                to = t.pid,
                channel = -1,
                msgtype = req.msgtype,
                msg = req.msg ?? "",
                time = ChatTime(),
                chatid = req.msgtype == 1 ? NewVoiceId() : "",
            };
            privateChats.Add(c);
            return new SCNetSendChat { ret = Ret.OK, time = c.time, chatid = c.chatid };
        }

        // The messages from tgname to the asker not delivered yet, oldest first; they count as read.
        [Wire("receivechat")]
        object ReceiveChat(CSNetRequestChat req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetChat { ret = Ret.Relogin };
            PlayerRec t = state.ByName(req.tgname);
            if (t == null) return new SCNetChat { ret = Ret.NoPlayer };
            SCNetChat sc = new SCNetChat { ret = Ret.OK };
            foreach (ChatRec c in privateChats)
            {
                if (c.from != t.pid || c.to != p.pid || c.read) continue;
                c.read = true;
                sc.chat.Add(ToChatMsg(c, t));
            }
            return sc;
        }

        static SCChatMsg ToChatMsg(ChatRec c, PlayerRec from)
        {
            return new SCChatMsg { msg = c.msg, time = c.time, chattype = c.msgtype, chatid = c.chatid, chatname = from.name };
        }

        // Scope of a channel for a player: the room (0), the hall tier (1), or everyone (2); -1 when
        // the player is in no room for the room channel.
        int ChatScope(long pid, int channel)
        {
            if (channel == 0)
            {
                RoomRec r = RoomOf(pid);
                return r == null ? -1 : r.id;
            }
            if (channel == 1) return HallOf(pid);
            return 0;
        }

        // Public message. The hall channel (1) spends a small horn (reply type 1, val = small horns
        // left) and the world channel (2) a big one (type 2, val = big horns left), as the chat popup
        // shows the small horn count for hall and the big one for world (UIChatInput.onSelectionChange);
        // none left: NoHorn. The room channel (0) is free (type 0). Room and hall messages reach only
        // that room or hall tier.
        // The real rule is unknown: a free room channel, and world for an unknown channel, are invented.
        [Wire("pubchat")]
        object PubChat(CSNetPubChat req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetSendChat { ret = Ret.Relogin, chatid = "" };
            int channel = req.channel < 0 || req.channel > 2 ? 2 : req.channel;
            int scope = ChatScope(p.pid, channel);
            if (scope < 0) return new SCNetSendChat { ret = Ret2.NoRoom, chatid = "" };
            SCNetSendChat sc = new SCNetSendChat { ret = Ret.OK, chatid = "" };
            if (channel == 1)
            {
                if (p.sbugle <= 0) return new SCNetSendChat { ret = Ret.NoHorn, chatid = "" };
                p.sbugle--;
                sc.type = 1;
                sc.val = p.sbugle;
            }
            else if (channel == 2)
            {
                if (p.bugle <= 0) return new SCNetSendChat { ret = Ret.NoHorn, chatid = "" };
                p.bugle--;
                sc.type = 2;
                sc.val = p.bugle;
            }
            ChatRec c = new ChatRec
            {
                from = p.pid,
                channel = channel,
                scope = scope,
                msgtype = (short)req.msgtype,
                msg = req.msg ?? "",
                time = ChatTime(),
                chatid = req.msgtype == 1 ? NewVoiceId() : "",
            };
            publicChats.Add(c);
            sc.time = c.time;
            sc.chatid = c.chatid;
            return sc;
        }

        // Messages of the channel (in the asker's room or hall) newer than time, oldest first, not
        // the asker's own (the client adds those when it sends them); at most SubChatMax, the newest.
        // Reply time: the newest message time of the channel there, or the asked time when none is newer.
        [Wire("subchat")]
        object SubChat(CSNetSubChat req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetSubChat { ret = Ret.Relogin, channel = req.channel };
            int channel = req.channel < 0 || req.channel > 2 ? 2 : req.channel;
            SCNetSubChat sc = new SCNetSubChat { ret = Ret.OK, channel = req.channel, time = req.time };
            int scope = ChatScope(p.pid, channel);
            if (scope < 0) return sc;
            List<ChatRec> found = publicChats.FindAll(c => c.channel == channel && c.scope == scope && c.time > req.time);
            foreach (ChatRec c in found)
            {
                sc.time = Math.Max(sc.time, c.time);
            }
            found.RemoveAll(c => c.from == p.pid || Player(c.from) == null);
            if (found.Count > SubChatMax) found.RemoveRange(0, found.Count - SubChatMax);
            foreach (ChatRec c in found)
            {
                sc.chat.Add(ToChatMsg(c, Player(c.from)));
            }
            return sc;
        }
    }
}
