// Game server stand-in: the dance halls and their rooms (list, create, enter, seats, host, ready,
// kick, song) and the room match.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServerStub
{
    public partial class GameServer
    {
        class RoomRec
        {
            public int id;
            public int type;            // hall tier 1..5
            public string name = "";
            public string pass = "";    // as the client sends it: Base64(MD5(password)) or ""
            public long master;
            public int musicid;
            public long[] seats = new long[RoomSeats + 1];      // index 1..4: pid or 0
            public int[] ready = new int[RoomSeats + 1];        // 1 ready
            public BattleRec battle;    // the match running now, or null

            public int Count
            {
                get
                {
                    int n = 0;
                    for (int i = 1; i <= RoomSeats; i++) if (seats[i] != 0) n++;
                    return n;
                }
            }

            public int SeatOf(long pid)
            {
                for (int i = 1; i <= RoomSeats; i++) if (seats[i] == pid) return i;
                return 0;
            }
        }

        public const int RoomSeats = 4;
        // Rooms a page of the hall list holds (the client does not say; the real number is unknown).
        public const int RoomPage = 4;

        readonly List<RoomRec> rooms = new List<RoomRec>();
        readonly Dictionary<long, int> hallOf = new Dictionary<long, int>();    // pid -> hall tier of enterdance
        int nextRoom = 1;

        RoomRec RoomOf(long pid)
        {
            return rooms.Find(r => r.SeatOf(pid) != 0);
        }

        int HallOf(long pid)
        {
            int t;
            return hallOf.TryGetValue(pid, out t) ? t : 0;
        }

        // A new room plays the first song of Music.xml (lowest id, not the tutorial): the client looks
        // the room's song up in its config and skips the whole room tick if it is unknown.
        // The real rule is unknown: the song a new room starts on is invented.
        int FirstSong()
        {
            int best = 0;
            foreach (int id in state.Musics.Keys)
            {
                if (id != 99999 && (best == 0 || id < best)) best = id;
            }
            return best;
        }

        // The player leaves their room; the next seated player becomes host; an empty room goes.
        // The real rule is unknown: the host passes to the next seated player (the lowest seat).
        void LeaveRoom(long pid)
        {
            RoomRec r = RoomOf(pid);
            if (r == null) return;
            int seat = r.SeatOf(pid);
            r.seats[seat] = 0;
            r.ready[seat] = 0;
            if (r.Count == 0)
            {
                rooms.Remove(r);
                return;
            }
            if (r.master == pid)
            {
                for (int i = 1; i <= RoomSeats; i++)
                {
                    if (r.seats[i] != 0)
                    {
                        r.master = r.seats[i];
                        r.ready[i] = 0;
                        break;
                    }
                }
            }
        }

        // Called by Dance.cs when a battle has no dancer left: the room may start again.
        void RoomBattleClosed(BattleRec b)
        {
            foreach (RoomRec r in rooms)
            {
                if (r.battle == b) r.battle = null;
            }
        }

        // The real rule is unknown: entering a hall is always OK.
        [Wire("enterdance")]
        object EnterDance(CSEnterDance req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new NetResult { ret = Ret.Relogin };
            hallOf[p.pid] = req.roomtype;
            return new NetResult { ret = Ret.OK };
        }

        // Rooms of a hall tier by id, RoomPage a page; page counts from 1 and is kept within 1..maxpage.
        [Wire("roomlist")]
        object RoomList(CSRoomList req)
        {
            List<RoomRec> all = rooms.FindAll(r => r.type == req.roomtype);
            all.Sort((a, b) => a.id.CompareTo(b.id));
            int max = Math.Max(1, (all.Count + RoomPage - 1) / RoomPage);
            int page = Math.Max(1, Math.Min(max, req.page));
            SCRoomList sc = new SCRoomList { ret = Ret.OK, roomtype = req.roomtype, curpage = page, maxpage = max };
            for (int i = (page - 1) * RoomPage; i < all.Count && i < page * RoomPage; i++)
            {
                RoomRec r = all[i];
                sc.list.Add(new RoomItem { id = r.id, name = r.name, playernum = r.Count, ispass = r.pass.Length > 0 ? 1 : 0 });
            }
            return sc;
        }

        // The creator leaves any room and takes seat 1 as host. An empty name is the creator's name.
        // The real rule is unknown: seat 1 and the creator's name for an empty one are invented.
        [Wire("createroom")]
        object CreateRoom(CSCreateRoom req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCCreateRoom { ret = Ret.Relogin };
            LeaveRoom(p.pid);
            RoomRec r = new RoomRec
            {
                id = nextRoom++,
                type = req.roomtype,
                name = string.IsNullOrEmpty(req.roomname) ? p.name : req.roomname,
                pass = req.pass ?? "",
                master = p.pid,
                musicid = FirstSong(),
            };
            r.seats[1] = p.pid;
            rooms.Add(r);
            hallOf[p.pid] = req.roomtype;
            return new SCCreateRoom { ret = Ret.OK, roomid = r.id, roomname = r.name, roomtype = r.type, pass = r.pass };
        }

        // The password is compared as sent. The player takes the lowest free seat.
        // The real rule is unknown: the seat given to a newcomer is invented.
        [Wire("enterroom")]
        object EnterRoom(CSEnterRoom req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new NetResult { ret = Ret.Relogin };
            RoomRec r = rooms.Find(x => x.id == req.roomid);
            if (r == null) return new NetResult { ret = Ret2.NoRoom };
            if (r.SeatOf(p.pid) != 0) return new NetResult { ret = Ret.OK };
            if (r.pass.Length > 0 && r.pass != (req.roompass ?? "")) return new NetResult { ret = Ret.BadRoomPassword };
            if (r.Count >= RoomSeats) return new NetResult { ret = Ret.RoomFull };
            LeaveRoom(p.pid);
            for (int i = 1; i <= RoomSeats; i++)
            {
                if (r.seats[i] == 0)
                {
                    r.seats[i] = p.pid;
                    r.ready[i] = 0;
                    break;
                }
            }
            hallOf[p.pid] = r.type;
            return new NetResult { ret = Ret.OK };
        }

        // Seats 1..4. isopen: 2 taken, 1 free (the client clears and redraws every seat that is not
        // 2, so a taken seat must say 2). A free seat carries a player with pid 0. status: 1 ready.
        // playstatus: 1 while the room's match runs and the asker dances in it and has not finished.
        [Wire("roominfo")]
        object RoomInfoOf(CSRoomInfo req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCRoomInfo { ret = Ret.Relogin };
            RoomRec r = RoomOf(p.pid);
            if (r == null) return new SCRoomInfo { ret = Ret2.NoRoom };
            SCRoomInfo sc = new SCRoomInfo
            {
                ret = Ret.OK,
                roomid = r.id,
                roomname = r.name,
                masterid = (int)r.master,
                musicid = r.musicid,
                playernum = r.Count,
                playstatus = InRoomMatch(r, p.pid) ? 1 : 0,
            };
            for (int i = 1; i <= RoomSeats; i++)
            {
                PlayerRec o = r.seats[i] == 0 ? null : Player(r.seats[i]);
                RoomPlayer rp = o == null
                    ? new RoomPlayer { pid = 0, playername = "", equip = "" }
                    : new RoomPlayer { pid = (int)o.pid, sex = o.sex, playername = o.name, lv = o.lv, vip = State.VipOf(o), equip = o.equip };
                sc.seatlist.Add(new SeatInfo { seat = i, isopen = o == null ? 1 : 2, status = o == null ? 0 : r.ready[i], player = rp });
            }
            return sc;
        }

        bool InRoomMatch(RoomRec r, long pid)
        {
            if (r.battle == null || r.battle.closed) return false;
            Dancer d = r.battle.Of(pid);
            return d != null && !d.done;
        }

        [Wire("setroommusic")]
        object SetRoomMusic(CSSetRoomMusic req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new NetResult { ret = Ret.Relogin };
            RoomRec r = RoomOf(p.pid);
            if (r == null) return new NetResult { ret = Ret2.NoRoom };
            if (r.master != p.pid) return new NetResult { ret = Ret2.NotHost };
            r.musicid = req.musicid;
            return new NetResult { ret = Ret.OK };
        }

        // opertype 0 unready, 1 ready (own seat); 2 kick the player of seat, 3 hand the host to the
        // player of seat (host only).
        [Wire("roomoper")]
        object RoomOper(CSRoomoper req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new NetResult { ret = Ret.Relogin };
            RoomRec r = RoomOf(p.pid);
            if (r == null) return new NetResult { ret = Ret2.NoRoom };
            int mine = r.SeatOf(p.pid);
            switch (req.opertype)
            {
                case 0:
                case 1:
                    r.ready[mine] = req.opertype;
                    return new NetResult { ret = Ret.OK };
                case 2:
                case 3:
                    if (r.master != p.pid) return new NetResult { ret = Ret2.NotHost };
                    if (req.seat < 1 || req.seat > RoomSeats || r.seats[req.seat] == 0 || req.seat == mine)
                        return new NetResult { ret = Ret.NoPlayer };
                    if (req.opertype == 2)
                    {
                        LeaveRoom(r.seats[req.seat]);
                    }
                    else
                    {
                        r.master = r.seats[req.seat];
                        r.ready[req.seat] = 0;
                    }
                    return new NetResult { ret = Ret.OK };
            }
            return new NetResult { ret = Ret.NoPlayer };
        }

        // The host starts when every guest is ready (alone is allowed) and no match of the room runs:
        // one battle on the room's song for everyone seated, each paying BattlePower (a dancer short of
        // it refuses the start with NoPower); the ready marks are used up.
        // The real rule is unknown: the host may start alone.
        [Wire("openfight")]
        object OpenFight(CSOpenFight req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new NetResult { ret = Ret.Relogin };
            RoomRec r = RoomOf(p.pid);
            if (r == null) return new NetResult { ret = Ret2.NoRoom };
            if (r.master != p.pid) return new NetResult { ret = Ret2.NotHost };
            if (r.battle != null && !r.battle.closed) return new NetResult { ret = Ret2.NotReady };
            List<PlayerRec> players = new List<PlayerRec>();
            for (int i = 1; i <= RoomSeats; i++)
            {
                if (r.seats[i] == 0) continue;
                if (r.seats[i] != r.master && r.ready[i] != 1) return new NetResult { ret = Ret2.NotReady };
                PlayerRec o = Player(r.seats[i]);
                if (o == null) continue;
                if (!CanDance(o)) return new NetResult { ret = Ret.NoPower };
                players.Add(o);
            }
            foreach (PlayerRec o in players) State.SpendPower(o, BattlePower);
            r.battle = StartBattle(r.musicid, players, r.id);
            for (int i = 1; i <= RoomSeats; i++) r.ready[i] = 0;
            return new NetResult { ret = Ret.OK };
        }

        // The room's running match for a dancer of it: the song and every dancer, the asker too (the
        // client rebuilds its whole player list from this).
        [Wire("openroomfight")]
        object OpenRoomFight(CSOpenRoomFight req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCOpenRoomFight { ret = Ret.Relogin };
            RoomRec r = RoomOf(p.pid);
            if (r == null) return new SCOpenRoomFight { ret = Ret2.NoRoom };
            if (!InRoomMatch(r, p.pid)) return new SCOpenRoomFight { ret = Ret2.NoBattle };
            SCOpenRoomFight sc = new SCOpenRoomFight { ret = Ret.OK, musicid = r.battle.musicid };
            foreach (Dancer d in r.battle.dancers)
            {
                PlayerRec o = Player(d.pid);
                if (o != null) sc.list.Add(new RoomFightItem { pid = (int)o.pid, sex = o.sex, name = o.name, lv = o.lv, vip = State.VipOf(o), equip = o.equip });
            }
            sc.num = sc.list.Count;
            return sc;
        }

        // Leaving is always answered 0 (the hall list sends it on opening, in a room or not).
        [Wire("exitroom")]
        object ExitRoom(CSExitRoom req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new NetResult { ret = Ret.Relogin };
            LeaveRoom(p.pid);
            return new NetResult { ret = Ret.OK };
        }
    }
}
