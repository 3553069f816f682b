// Game server stand-in: the leaderboards.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServerStub
{
    public partial class GameServer
    {
        public const int RankPage = 8;

        // rankid 0: money, 1: gold, 2: battles won; highest first, ties by the older character. page
        // starts at 0 with 8 rows a page; rank is the 1-based place; myrank is the asker's place.
        // The real rule is unknown: ties going to the older character is invented.
        [Wire("rank")]
        object RankList(CSNetRank req)
        {
            PlayerRec me = Player(req.pid);
            if (me == null) return new SCNetRank { ret = Ret.Relogin };
            int board = req.rankid < 0 || req.rankid > 2 ? 0 : req.rankid;
            Func<PlayerRec, int> score = board == 0 ? (Func<PlayerRec, int>)(x => x.money)
                : board == 1 ? (Func<PlayerRec, int>)(x => x.gold) : (x => x.winbattle);
            List<PlayerRec> all = new List<PlayerRec>(state.Players);
            all.Sort((a, b) =>
            {
                int c = score(b).CompareTo(score(a));
                return c != 0 ? c : a.pid.CompareTo(b.pid);
            });
            SCNetRank sc = new SCNetRank { ret = Ret.OK };
            int page = Math.Max(0, req.page);
            for (int i = page * RankPage; i < all.Count && i < (page + 1) * RankPage; i++)
            {
                PlayerRec p = all[i];
                sc.list.Add(new RankItem
                {
                    equip = p.equip,
                    score = score(p),
                    lv = p.lv,
                    rank = i + 1,
                    name = p.name,
                    sex = p.sex,
                    vip = State.VipOf(p),
                });
            }
            sc.num = sc.list.Count;
            sc.myrank = all.IndexOf(me) + 1;
            return sc;
        }
    }
}
