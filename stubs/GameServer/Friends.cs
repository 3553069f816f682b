// Game server stand-in: friends (list, requests and answers, search by name, shake and nearby by
// place, delete) and stamina gifts between friends.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServerStub
{
    public partial class GameServer
    {
        class FriendReq
        {
            public long from;
            public long to;
        }

        class PlaceRec
        {
            public double lat, lng;
            public long time;       // unix seconds of the report
        }

        readonly HashSet<(long, long)> friendships = new HashSet<(long, long)>();    // (lower pid, higher pid)
        readonly List<FriendReq> friendReqs = new List<FriendReq>();
        readonly Dictionary<(long, long), long> givenDay = new Dictionary<(long, long), long>();  // (giver, receiver) -> unix day
        readonly Dictionary<long, PlaceRec> shakes = new Dictionary<long, PlaceRec>();
        readonly Dictionary<long, PlaceRec> places = new Dictionary<long, PlaceRec>();

        // A shake finds those who shook this many seconds before or after.
        // The real rule is unknown: the window of 10 seconds is invented.
        public const int ShakeWindow = 10;
        // Nearby means within this many km (the real radius is unknown).
        public const double NearKm = 50;
        // Rows a search by name returns at most.
        // The real rule is unknown: the limit of 20 rows is invented.
        public const int FindMax = 20;

        static (long, long) Pair(long a, long b)
        {
            return a < b ? (a, b) : (b, a);
        }

        bool AreFriends(long a, long b)
        {
            return friendships.Contains(Pair(a, b));
        }

        List<PlayerRec> FriendsOf(long pid)
        {
            List<PlayerRec> list = new List<PlayerRec>();
            foreach ((long, long) f in friendships)
            {
                long other = f.Item1 == pid ? f.Item2 : f.Item2 == pid ? f.Item1 : 0;
                PlayerRec o = other == 0 ? null : Player(other);
                if (o != null) list.Add(o);
            }
            list.Sort((x, y) => x.pid.CompareTo(y.pid));
            return list;
        }

        static long DayNumber()
        {
            return State.Now() / 86400;
        }

        bool GaveToday(long giver, long receiver)
        {
            long day;
            return givenDay.TryGetValue((giver, receiver), out day) && day == DayNumber();
        }

        // isgive: 1 while the asker may still give this friend stamina today.
        FriendItem ToFriendItem(PlayerRec o, long asker)
        {
            return new FriendItem
            {
                name = o.name,
                idiograph = o.idiograph,
                lv = o.lv,
                equip = o.equip,
                sex = o.sex,
                vip = State.VipOf(o),
                loveliness = o.loveliness,
                isgive = GaveToday(asker, o.pid) ? 0 : 1,
            };
        }

        // Open friend requests to the player (getmessage's friend.appli).
        int FriendRequests(long pid)
        {
            return friendReqs.FindAll(r => r.to == pid && Player(r.from) != null).Count;
        }

        // Stamina gifts waiting in the player's mail (getmessage's givepower).
        int PendingGifts(long pid)
        {
            PlayerRec p = Player(pid);
            return p == null ? 0 : p.gifts.Count;
        }

        [Wire("getfriend")]
        object GetFriend(CSNetGetFriendList req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetGetFriendList { ret = Ret.Relogin };
            SCNetGetFriendList sc = new SCNetGetFriendList { ret = Ret.OK };
            foreach (PlayerRec o in FriendsOf(p.pid)) sc.list.Add(ToFriendItem(o, p.pid));
            sc.num = sc.list.Count;
            return sc;
        }

        // The requests to the asker, oldest first: one row per requester.
        [Wire("getapplicate")]
        object GetApplicate(CSNetReqList req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetReqList { ret = Ret.Relogin };
            SCNetReqList sc = new SCNetReqList { ret = Ret.OK };
            foreach (FriendReq r in friendReqs)
            {
                PlayerRec o = r.to == p.pid ? Player(r.from) : null;
                if (o == null) continue;
                FriendItem it = ToFriendItem(o, p.pid);
                it.isgive = 0;
                sc.list.Add(it);
            }
            sc.num = sc.list.Count;
            return sc;
        }

        // A request to a name. Unknown name or oneself: NoPlayer; already friends: AlreadyFriends; a
        // second request is not stored twice; when the other side has already asked, both become
        // friends at once.
        // The real rule is unknown: two crossed requests making friends at once is invented.
        [Wire("reqfriend")]
        object ReqFriend(CSRequestFriend req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new NetResult { ret = Ret.Relogin };
            PlayerRec t = state.ByName(req.tgname);
            if (t == null || t.pid == p.pid) return new NetResult { ret = Ret.NoPlayer };
            if (AreFriends(p.pid, t.pid)) return new NetResult { ret = Ret.AlreadyFriends };
            FriendReq back = friendReqs.Find(r => r.from == t.pid && r.to == p.pid);
            if (back != null)
            {
                friendReqs.Remove(back);
                friendships.Add(Pair(p.pid, t.pid));
                return new NetResult { ret = Ret.OK };
            }
            if (!friendReqs.Exists(r => r.from == p.pid && r.to == t.pid))
                friendReqs.Add(new FriendReq { from = p.pid, to = t.pid });
            return new NetResult { ret = Ret.OK };
        }

        // ans 1 accepts the request of tgname, 0 refuses it; either way it is gone. Reply: the friend list.
        [Wire("ansfriend")]
        object AnsFriend(CSAnswerRequest req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCAnswerRequest { ret = Ret.Relogin };
            PlayerRec t = state.ByName(req.tgname);
            FriendReq r = t == null ? null : friendReqs.Find(x => x.from == t.pid && x.to == p.pid);
            if (r == null) return new SCAnswerRequest { ret = Ret.NoPlayer };
            friendReqs.Remove(r);
            if (req.ans == 1) friendships.Add(Pair(p.pid, t.pid));
            SCAnswerRequest sc = new SCAnswerRequest { ret = Ret.OK };
            foreach (PlayerRec o in FriendsOf(p.pid)) sc.list.Add(ToFriendItem(o, p.pid));
            sc.num = sc.list.Count;
            return sc;
        }

        // Players whose name contains the text (any case), not the asker; exact matches first.
        // The real rule is unknown: this matching and order are invented.
        [Wire("findplayer")]
        object FindPlayer(CSFindPlayer req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCFindPlayer { ret = Ret.Relogin };
            string text = (req.name ?? "").Trim();
            SCFindPlayer sc = new SCFindPlayer { ret = Ret.OK };
            if (text.Length == 0) return sc;
            List<PlayerRec> found = state.Players.FindAll(o => o.pid != p.pid && o.name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            found.Sort((x, y) =>
            {
                int c = (y.name == text).CompareTo(x.name == text);
                return c != 0 ? c : x.pid.CompareTo(y.pid);
            });
            foreach (PlayerRec o in found)
            {
                if (sc.list.Count >= FindMax) break;
                sc.list.Add(new FindPlayerItem { name = o.name, lv = o.lv, idiograph = o.idiograph, loveliness = o.loveliness, sex = o.sex, vip = (short)State.VipOf(o), equip = o.equip });
            }
            sc.num = sc.list.Count;
            return sc;
        }

        // Great-circle distance in km.
        static double Km(double lat1, double lng1, double lat2, double lng2)
        {
            double r = Math.PI / 180;
            double dlat = (lat2 - lat1) * r, dlng = (lng2 - lng1) * r;
            double a = Math.Sin(dlat / 2) * Math.Sin(dlat / 2)
                + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Sin(dlng / 2) * Math.Sin(dlng / 2);
            return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(Math.Max(0, 1 - a)));
        }

        ShakePlayerItem ToShakeItem(PlayerRec o, double km)
        {
            return new ShakePlayerItem { name = o.name, lv = o.lv, idiograph = o.idiograph, loveliness = o.loveliness, sex = o.sex, vip = (short)State.VipOf(o), equip = o.equip, distance = Math.Round(km, 3) };
        }

        // Records the place, then returns those (within the players) near it, nearest first.
        SCNetShakeFriend Nearest(PlayerRec p, Dictionary<long, PlaceRec> from, Func<PlaceRec, double, bool> keep)
        {
            SCNetShakeFriend sc = new SCNetShakeFriend { ret = Ret.OK };
            List<KeyValuePair<double, PlayerRec>> found = new List<KeyValuePair<double, PlayerRec>>();
            foreach (KeyValuePair<long, PlaceRec> kv in from)
            {
                PlayerRec o = kv.Key == p.pid ? null : Player(kv.Key);
                if (o == null) continue;
                double km = Km(p.lat, p.lng, kv.Value.lat, kv.Value.lng);
                if (keep(kv.Value, km)) found.Add(new KeyValuePair<double, PlayerRec>(km, o));
            }
            found.Sort((x, y) => x.Key != y.Key ? x.Key.CompareTo(y.Key) : x.Value.pid.CompareTo(y.Value.pid));
            foreach (KeyValuePair<double, PlayerRec> f in found) sc.list.Add(ToShakeItem(f.Value, f.Key));
            sc.num = sc.list.Count;
            return sc;
        }

        void RecordPlace(PlayerRec p, double lat, double lng, Dictionary<long, PlaceRec> into)
        {
            p.lat = lat;
            p.lng = lng;
            into[p.pid] = new PlaceRec { lat = lat, lng = lng, time = State.Now() };
            places[p.pid] = into[p.pid];
        }

        // Those who shook within ShakeWindow seconds, anywhere, nearest first.
        [Wire("shake_friend")]
        object ShakeFriend(CSNetShakeFriend req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetShakeFriend { ret = Ret.Relogin };
            RecordPlace(p, req.lat, req.lng, shakes);
            long now = State.Now();
            return Nearest(p, shakes, (pl, km) => Math.Abs(now - pl.time) <= ShakeWindow);
        }

        // Players whose last known place (shake or nearby) is within NearKm, nearest first.
        // The real rule is unknown: using the last reported place of each player is invented.
        [Wire("sideplayer")]
        object SidePlayer(CSNetShakeFriend req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetShakeFriend { ret = Ret.Relogin };
            RecordPlace(p, req.lat, req.lng, places);
            return Nearest(p, places, (pl, km) => km <= NearKm);
        }

        // Both sides lose the friendship. Reply name: the name removed.
        [Wire("delfriend")]
        object DelFriend(CSDeleteFriend req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCDeleteFriend { ret = Ret.Relogin };
            PlayerRec t = state.ByName(req.tgname);
            if (t == null) return new SCDeleteFriend { ret = Ret.NoPlayer, name = req.tgname };
            if (!friendships.Remove(Pair(p.pid, t.pid))) return new SCDeleteFriend { ret = Ret2.NotFriend, name = t.name };
            return new SCDeleteFriend { ret = Ret.OK, name = t.name };
        }

        // Once a day per friend: the gift waits in the friend's mail (getpowerlist/acceptpower). Giving
        // costs the giver nothing (the real rule is unknown).
        [Wire("givepower")]
        object GivePower(CSNetGivePower req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new NetResult { ret = Ret.Relogin };
            PlayerRec t = state.ByName(req.tgname);
            if (t == null) return new NetResult { ret = Ret.NoPlayer };
            if (!AreFriends(p.pid, t.pid)) return new NetResult { ret = Ret2.NotFriend };
            if (GaveToday(p.pid, t.pid)) return new NetResult { ret = Ret2.GivenToday };
            givenDay[(p.pid, t.pid)] = DayNumber();
            t.gifts.Add(new Gift { givepid = p.pid, givename = p.name, givetime = State.Now() });
            return new NetResult { ret = Ret.OK };
        }
    }
}
