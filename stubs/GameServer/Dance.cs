// Game server stand-in: dancing. Best results per song, single and quick battles, step grades and
// scores during a battle, the other dancers' scores, the battle result (money, exp, wins), and the
// battle that a room match starts (Rooms.cs).
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServerStub
{
    public partial class GameServer
    {
        // Reply codes invented by this stand-in (the real ones are unknown); the client has no text for
        // them, so it shows no alert.
        public static class Ret2
        {
            public const int NoRoom = 21;       // the room is gone, or the player is in none
            public const int NotHost = 22;      // a host-only room operation from a guest
            public const int NotReady = 23;     // start refused: a guest is not ready, or the last match still runs
            public const int GivenToday = 24;   // stamina already given to this friend today
            public const int NotFriend = 25;    // the name is not on the friend list
            public const int NoBattle = 26;     // no room match to enter
            public const int NoFile = 27;       // an upload without a "file" part
        }

        // One dancer of a battle.
        class Dancer
        {
            public long pid;
            public int score;
            public int combo;       // hits in a row now
            public int maxcombo;
            public bool done;       // asked battlereport (settled) or left for another battle
        }

        class BattleRec
        {
            public int id;
            public int musicid;
            public int roomid;      // 0 = not a room match
            public long started;    // unix seconds
            public bool closed;     // every dancer done; the win has been given
            public List<Dancer> dancers = new List<Dancer>();

            public Dancer Of(long pid)
            {
                return dancers.Find(d => d.pid == pid);
            }
        }

        // Best result of a player on a song.
        class BestRec
        {
            public int score;
            public int maxcombo;
            public int estimate;
        }

        readonly Dictionary<long, BattleRec> battleOf = new Dictionary<long, BattleRec>();   // the player's latest battle
        readonly Dictionary<long, long> quickAsk = new Dictionary<long, long>();            // quickbattle asks: pid -> unix seconds
        readonly Dictionary<long, Dictionary<int, BestRec>> bests = new Dictionary<long, Dictionary<int, BestRec>>();
        readonly Random rnd = new Random();
        int nextBattle = 1;

        // A quick-battle ask stays open this long (seconds).
        // The real rule is unknown: the wait of 10 seconds is invented.
        public const int QuickWait = 10;
        // Dancers a battle holds (four spawn points in the game scene).
        public const int MaxDancers = 4;
        // Stamina points each battle the server starts (single, quick, room) takes from each dancer;
        // a dancer with fewer is refused with NoPower. The real cost is unknown: one point is invented.
        public const int BattlePower = 1;

        // Whether the player has the points for a battle (the stamina clock brought up to date).
        static bool CanDance(PlayerRec p)
        {
            State.TickPower(p);
            return p.power >= BattlePower;
        }

        // Points a reported grade adds: 4 Perfect 1000, 3 Great 600, 2 Cool 300, 1 Miss 0. The real
        // values are unknown; these let a near-perfect dance reach the top of the six marks in
        // Music.xml (an easy chart has about a dozen reports).
        static int GradePoints(int grade)
        {
            switch (grade)
            {
                case 4: return 1000;
                case 3: return 600;
                case 2: return 300;
                default: return 0;
            }
        }

        // Money and experience a score earns (the real rates are unknown).
        static int ScoreMoney(int score) { return Math.Max(0, score) / 100; }
        static int ScoreExp(int score) { return Math.Max(0, score) / 200; }

        // Rating 1 (S) .. 6 (E) from the song's rising marks (Music.xml score "a|b|c|d|e|f"): S when
        // the score reaches the last mark, A the one before, and so on; E below the second mark.
        int Estimate(int musicid, int score)
        {
            MusicConf m = state.Music(musicid);
            List<int> marks = new List<int>();
            if (m != null)
            {
                foreach (string s in m.score.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int v;
                    if (int.TryParse(s.Trim(), out v)) marks.Add(v);
                }
            }
            marks.Sort();
            int reached = marks.FindAll(v => score >= v).Count;
            return Math.Max(1, Math.Min(6, 1 + marks.Count - reached));
        }

        // A song for a quick match: any of Music.xml but the tutorial (99999).
        // The real rule is unknown: a random song is invented.
        int RandomSong()
        {
            List<int> ids = new List<int>();
            foreach (int id in state.Musics.Keys)
            {
                if (id != 99999) ids.Add(id);
            }
            if (ids.Count == 0) return 0;
            ids.Sort();
            return ids[rnd.Next(ids.Count)];
        }

        // The player stops dancing in their current battle (they started another one).
        void LeaveBattle(long pid)
        {
            BattleRec b;
            if (!battleOf.TryGetValue(pid, out b)) return;
            Dancer d = b.Of(pid);
            if (d != null) d.done = true;
            CloseIfDone(b);
        }

        // A new battle on a song for these players; each leaves the battle they were in.
        BattleRec StartBattle(int musicid, List<PlayerRec> players, int roomid)
        {
            BattleRec b = new BattleRec { id = nextBattle++, musicid = musicid, roomid = roomid, started = State.Now() };
            foreach (PlayerRec p in players)
            {
                LeaveBattle(p.pid);
                b.dancers.Add(new Dancer { pid = p.pid });
                battleOf[p.pid] = b;
            }
            return b;
        }

        // When every dancer is done the best one (two dancers or more) gets a won battle.
        // The real rule is unknown: the win going to the best of two or more dancers is invented.
        void CloseIfDone(BattleRec b)
        {
            if (b.closed || b.dancers.Exists(d => !d.done)) return;
            b.closed = true;
            if (b.dancers.Count >= 2)
            {
                Dancer best = null;
                foreach (Dancer d in b.dancers)
                {
                    if (best == null || d.score > best.score) best = d;
                }
                PlayerRec w = Player(best.pid);
                if (w != null) w.winbattle++;
            }
            RoomBattleClosed(b);
        }

        // The player's battle; a player with none (the client always starts one first) gets a single
        // battle on no song, so that ready and points still work.
        BattleRec BattleFor(PlayerRec p)
        {
            BattleRec b;
            if (battleOf.TryGetValue(p.pid, out b)) return b;
            return StartBattle(0, new List<PlayerRec> { p }, 0);
        }

        BattlePlayer ToBattlePlayer(PlayerRec p)
        {
            return new BattlePlayer { pid = (int)p.pid, sex = p.sex, name = p.name, lv = p.lv, equip = p.equip, vip = (short)State.VipOf(p) };
        }

        [Wire("musicinfo")]
        object MusicInfoList(CSNetGetMusicInfo req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetGetMusicInfo { ret = Ret.Relogin };
            SCNetGetMusicInfo sc = new SCNetGetMusicInfo { ret = Ret.OK };
            Dictionary<int, BestRec> mine;
            if (bests.TryGetValue(p.pid, out mine))
            {
                List<int> ids = new List<int>(mine.Keys);
                ids.Sort();
                foreach (int id in ids)
                {
                    sc.list.Add(new MusicInfo { musicid = id, score = mine[id].score, maxcombo = mine[id].maxcombo, estimate = mine[id].estimate });
                }
            }
            sc.num = sc.list.Count;
            return sc;
        }

        // The song's best results of all players, highest first, ten rows (the client reads only ret).
        // The real rule is unknown: the ten rows and their order are invented.
        [Wire("musicdetail")]
        object MusicDetail(CSNetMusicRank req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetMusicRank { ret = Ret.Relogin };
            SCNetMusicRank sc = new SCNetMusicRank { ret = Ret.OK };
            foreach (KeyValuePair<long, Dictionary<int, BestRec>> kv in bests)
            {
                BestRec b;
                PlayerRec o = Player(kv.Key);
                if (o == null || !kv.Value.TryGetValue(req.musicid, out b)) continue;
                sc.list.Add(new MusicRankItem { name = o.name, musicid = req.musicid, score = b.score, maxcombo = b.maxcombo, estimate = b.estimate });
            }
            sc.list.Sort((a, b) => b.score.CompareTo(a.score));
            if (sc.list.Count > 10) sc.list.RemoveRange(10, sc.list.Count - 10);
            sc.num = sc.list.Count;
            return sc;
        }

        [Wire("singlebattle")]
        object SingleBattle(CSNetSingleBattle req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetSingleBattle { ret = Ret.Relogin };
            if (!State.SpendPower(p, BattlePower)) return new SCNetSingleBattle { ret = Ret.NoPower };
            BattleRec b = StartBattle(req.musicid, new List<PlayerRec> { p }, 0);
            return new SCNetSingleBattle { ret = Ret.OK, musicid = b.musicid };
        }

        // Matches the asker with players who asked within QuickWait seconds and whose battle has not
        // ended. Nobody: ret 19 and the ask stays open (the client then dances alone, and a later
        // asker joins that battle on its song). With a waiting player whose battle has room, the
        // asker joins it; otherwise the waiting players and the asker get a new battle on a random song.
        // Only players with BattlePower left are matched; joining or a new battle takes it from each.
        // The real rule is unknown: this matching is invented.
        [Wire("quickbattle")]
        object QuickBattle(CSQuickBattle req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCQuickBattle { ret = Ret.Relogin };
            if (!CanDance(p)) return new SCQuickBattle { ret = Ret.NoPower };
            long now = State.Now();
            List<long> waiting = new List<long>();
            foreach (KeyValuePair<long, long> kv in quickAsk)
            {
                if (kv.Key == p.pid || now - kv.Value > QuickWait || Player(kv.Key) == null || !CanDance(Player(kv.Key))) continue;
                BattleRec wb;
                if (battleOf.TryGetValue(kv.Key, out wb) && wb.Of(kv.Key).done && wb.started >= kv.Value) continue;
                waiting.Add(kv.Key);
            }
            quickAsk.Remove(p.pid);
            List<long> stale = new List<long>();
            foreach (KeyValuePair<long, long> kv in quickAsk)
            {
                if (now - kv.Value > QuickWait) stale.Add(kv.Key);
            }
            foreach (long s in stale) quickAsk.Remove(s);

            if (waiting.Count == 0)
            {
                quickAsk[p.pid] = now;
                return new SCQuickBattle { ret = Ret.NoOpponent };
            }
            waiting.Sort((a, b) => quickAsk[a].CompareTo(quickAsk[b]));

            BattleRec battle = null;
            foreach (long w in waiting)
            {
                BattleRec wb;
                if (battleOf.TryGetValue(w, out wb) && !wb.closed && wb.roomid == 0 && !wb.Of(w).done
                    && wb.started >= quickAsk[w] && wb.dancers.Count < MaxDancers && wb.Of(p.pid) == null)
                {
                    battle = wb;
                    break;
                }
            }
            if (battle != null)
            {
                LeaveBattle(p.pid);
                State.SpendPower(p, BattlePower);
                battle.dancers.Add(new Dancer { pid = p.pid });
                battleOf[p.pid] = battle;
                if (battle.dancers.Count >= MaxDancers)
                {
                    foreach (Dancer d in battle.dancers) quickAsk.Remove(d.pid);
                }
            }
            else
            {
                List<PlayerRec> players = new List<PlayerRec>();
                foreach (long w in waiting)
                {
                    if (players.Count < MaxDancers - 1) players.Add(Player(w));
                }
                foreach (PlayerRec w in players) quickAsk.Remove(w.pid);
                players.Add(p);
                foreach (PlayerRec w in players) State.SpendPower(w, BattlePower);
                battle = StartBattle(RandomSong(), players, 0);
            }
            SCQuickBattle sc = new SCQuickBattle { ret = Ret.OK, musicid = battle.musicid };
            foreach (Dancer d in battle.dancers)
            {
                PlayerRec o = Player(d.pid);
                if (o != null && o.pid != p.pid) sc.list.Add(ToBattlePlayer(o));
            }
            sc.num = sc.list.Count;
            return sc;
        }

        // The dancer is ready; the game starts at once (the client never asks again on a refusal).
        [Wire("readybattle")]
        object ReadyBattle(CSNetReady req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetReady { ret = Ret.Relogin };
            BattleFor(p);
            return new SCNetReady { ret = Ret.OK };
        }

        // plist: {p step id, ret grade}. Each grade adds GradePoints; a hit (grade 2..4) adds to the
        // combo, a miss (1) resets it. Reply: the score so far and the combo now.
        [Wire("point")]
        object Point(CSNetReport req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetReport { ret = Ret.Relogin };
            Dancer d = BattleFor(p).Of(p.pid);
            if (!d.done && req.plist != null)
            {
                foreach (ReportItem it in req.plist)
                {
                    d.score += GradePoints(it.ret);
                    if (it.ret >= 2)
                    {
                        d.combo++;
                        d.maxcombo = Math.Max(d.maxcombo, d.combo);
                    }
                    else
                    {
                        d.combo = 0;
                    }
                }
            }
            return new SCNetReport { ret = Ret.OK, score = d.score, combo = d.combo };
        }

        [Wire("opponentscore")]
        object OpponentScore(CSNetOpponet req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetOpponet { ret = Ret.Relogin };
            SCNetOpponet sc = new SCNetOpponet { ret = Ret.OK };
            BattleRec b;
            if (battleOf.TryGetValue(p.pid, out b))
            {
                foreach (Dancer d in b.dancers)
                {
                    PlayerRec o = Player(d.pid);
                    if (o != null && o.pid != p.pid) sc.list.Add(new OpponetResultItem { pid = (int)o.pid, name = o.name, score = d.score });
                }
            }
            return sc;
        }

        // One row per dancer (scores of those still dancing are as far as they got). The asker's own
        // result is settled on the first ask: money and exp added, the song's best result kept; the
        // best dancer gets a won battle once all are done.
        [Wire("battlereport")]
        object BattleReport(CSNetGetBattleResult req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetGetBattleResult { ret = Ret.Relogin };
            BattleRec b = BattleFor(p);
            Dancer me = b.Of(p.pid);
            if (!me.done)
            {
                me.done = true;
                p.money += ScoreMoney(me.score);
                State.GainExp(p, ScoreExp(me.score));
                KeepBest(p.pid, b.musicid, me);
                CloseIfDone(b);
            }
            SCNetGetBattleResult sc = new SCNetGetBattleResult { ret = Ret.OK };
            foreach (Dancer d in b.dancers)
            {
                PlayerRec o = Player(d.pid);
                if (o == null) continue;
                sc.list.Add(new BattleResultItem
                {
                    pid = (int)o.pid,
                    name = o.name,
                    score = d.score,
                    money = ScoreMoney(d.score),
                    exp = ScoreExp(d.score),
                    estimate = Estimate(b.musicid, d.score),
                    combo = d.maxcombo,
                    num = b.dancers.Count,
                });
            }
            sc.list.Sort(new BattleResultItemCompare());
            return sc;
        }

        void KeepBest(long pid, int musicid, Dancer d)
        {
            if (musicid == 0 || musicid == 99999) return;
            Dictionary<int, BestRec> mine;
            if (!bests.TryGetValue(pid, out mine))
            {
                mine = new Dictionary<int, BestRec>();
                bests[pid] = mine;
            }
            BestRec best;
            if (!mine.TryGetValue(musicid, out best))
            {
                best = new BestRec { score = -1 };
                mine[musicid] = best;
            }
            if (d.score > best.score)
            {
                best.score = d.score;
                best.estimate = Estimate(musicid, d.score);
            }
            best.maxcombo = Math.Max(best.maxcombo, d.maxcombo);
        }

        // Loveliness of tgpid +1 (no limit is known).
        [Wire("setlove")]
        object SetLove(CSNetSetLove req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new NetResult { ret = Ret.Relogin };
            PlayerRec t = Player(req.tgpid);
            if (t == null) return new NetResult { ret = Ret.NoPlayer };
            t.loveliness++;
            return new NetResult { ret = Ret.OK };
        }
    }
}
