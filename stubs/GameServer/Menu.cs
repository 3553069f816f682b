// Game server stand-in: the menu's jobs (character sync, bag, message poll, daily sign-in, gifted stamina,
// prop and pack purchases, VIP, signature and avatar).
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServerStub
{
    public partial class GameServer
    {
        [Wire("updatechar")]
        object UpdateChar(CSNetUpdateChar req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetUpdateChar { ret = Ret.Relogin };
            int wait = State.PowerWait(p);
            return new SCNetUpdateChar
            {
                ret = Ret.OK,
                power = (short)Math.Min(p.power, short.MaxValue),
                powertime = wait,
                lv = p.lv,
                money = p.money,
                gold = p.gold,
                vip = State.VipOf(p),
                curexp = p.exp,
                maxexp = State.MaxExp(p.lv),
                equip = p.equip,
            };
        }

        // The unexpired items; time is the seconds left (the client shows it as days), -1 for an item
        // that never runs out.
        [Wire("bag")]
        object Bag(CSNetGetBag req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetGetBag { ret = Ret.Relogin };
            long now = State.Now();
            p.bag.RemoveAll(b => b.until != 0 && b.until <= now);
            SCNetGetBag sc = new SCNetGetBag { ret = Ret.OK };
            foreach (BagEntry b in p.bag)
            {
                sc.list.Add(ToBagItem(b, now));
            }
            sc.num = sc.list.Count;
            return sc;
        }

        static BagItem ToBagItem(BagEntry b, long now)
        {
            long left = b.until == 0 ? -1 : b.until - now;
            return new BagItem { itemid = b.itemid, time = (int)Math.Min(left, int.MaxValue) };
        }

        // chat: unread private messages per sender; friend.appli: open friend requests; givepower:
        // stamina gifts waiting; signin: 1 while today's sign-in is still to take.
        [Wire("getmessage")]
        object GetMessage(CSNetGetBag req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetMessage { ret = Ret.Relogin };
            SCNetMessage sc = new SCNetMessage { ret = Ret.OK };
            foreach ((string name, int num) c in UnreadChats(p.pid))
            {
                sc.chat.Add(new ChatMsgNum { name = c.name, num = c.num });
            }
            sc.friend.appli = FriendRequests(p.pid);
            sc.givepower = PendingGifts(p.pid);
            sc.signin = p.signinDay == Today() ? 0 : 1;
            return sc;
        }

        static long Today()
        {
            return State.Now() / 86400;
        }

        // Once a UTC day. signin is the day of the streak (1..7, then it starts again at 1; a missed
        // day also starts again); the reward is 100 money a streak day, and 10 gold on the seventh
        // (the real rewards are unknown). A second call on the same day gives no reward.
        [Wire("signin")]
        object SignIn(CSNetSignIn req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetSignIn { ret = Ret.Relogin };
            long today = Today();
            if (p.signinDay != today)
            {
                p.signinDays = (p.signinDay == today - 1 && p.signinDays < 7) ? p.signinDays + 1 : 1;
                p.signinDay = today;
                p.money += 100 * p.signinDays;
                if (p.signinDays == 7) p.gold += 10;
            }
            return new SCNetSignIn { ret = Ret.OK, signin = p.signinDays, money = p.money, gold = p.gold };
        }

        [Wire("getpowerlist")]
        object GetPowerList(CSNetGetBag req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetPowerList { ret = Ret.Relogin };
            SCNetPowerList sc = new SCNetPowerList { ret = Ret.OK };
            foreach (Gift g in p.gifts)
            {
                sc.list.Add(new SPower { givename = g.givename, givetime = (int)g.givetime, givepid = (int)g.givepid });
            }
            sc.num = sc.list.Count;
            return sc;
        }

        // Each gift is one stamina point; it may go past the six slots.
        // The real rule is unknown: one point a gift, past the slots, is invented.
        public const int GiftPower = 1;

        [Wire("acceptpower")]
        object AcceptPower(CSNetAcceptpower req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetAcceptPower { ret = Ret.Relogin };
            Gift g = p.gifts.Find(x => x.givepid == req.tgid && x.givetime == req.time);
            if (g == null) return new SCNetAcceptPower { ret = Ret.NoPlayer, power = Short(p.power) };
            p.gifts.Remove(g);
            State.AddPower(p, GiftPower);
            return new SCNetAcceptPower { ret = Ret.OK, givetime = (int)g.givetime, giveid = (int)g.givepid, power = Short(p.power) };
        }

        [Wire("acceptpowerall")]
        object AcceptPowerAll(CSNetGetBag req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetPower { ret = Ret.Relogin };
            State.AddPower(p, GiftPower * p.gifts.Count);
            p.gifts.Clear();
            return new SCNetPower { ret = Ret.OK, power = Short(p.power) };
        }

        static short Short(int v)
        {
            return (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, v));
        }

        // The packs the stamina and gold dialogs sell, as their confirm texts 10007-10014 offer them:
        // itemid -> (stamina added, gold added, gold price, money price).
        static readonly Dictionary<int, int[]> Packs = new Dictionary<int, int[]>
        {
            { 1001, new[] { 1, 0, 5, 0 } },
            { 1002, new[] { 3, 0, 12, 0 } },
            { 1003, new[] { 6, 0, 20, 0 } },
            { 1020, new[] { 0, 10, 0, 1000 } },
            { 1021, new[] { 0, 50, 0, 4500 } },
            { 1022, new[] { 0, 100, 0, 8000 } },
            { 1023, new[] { 0, 500, 0, 35000 } },
            { 1024, new[] { 0, 1000, 0, 60000 } },
        };

        // Reply type/val: 0 = stamina packs (val = power), 2 = gold packs (val = gold), 1 = big horn
        // (val = count), 3 = small horn (val = count). A horn is an Equip.xml item of type 9, bought
        // one at a time at its config price; it is small when its name, icon or desc says "small".
        [Wire("buyproperty")]
        object BuyProperty(CSNetBuyProperty req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetBuyProperty { ret = Ret.Relogin };
            int[] pack;
            if (Packs.TryGetValue(req.itemid, out pack))
            {
                int ret = Pay(p, pack[3], pack[2]);
                if (ret != Ret.OK) return Balance(p, ret);
                if (pack[0] > 0) State.AddPower(p, pack[0]);
                p.gold += pack[1];
                SCNetBuyProperty sc = Balance(p, Ret.OK);
                sc.type = pack[0] > 0 ? 0 : 2;
                sc.val = pack[0] > 0 ? p.power : p.gold;
                return sc;
            }
            EquipConf e = state.Equip(req.itemid);
            if (e == null || e.type != 9) return Balance(p, Ret.NoHorn);
            int r = e.pricetype == 1 ? Pay(p, 0, e.price) : Pay(p, e.price, 0);
            if (r != Ret.OK) return Balance(p, r);
            SCNetBuyProperty hs = Balance(p, Ret.OK);
            if (IsSmallHorn(e))
            {
                p.sbugle++;
                hs.type = 3;
                hs.val = p.sbugle;
            }
            else
            {
                p.bugle++;
                hs.type = 1;
                hs.val = p.bugle;
            }
            hs.money = p.money;
            hs.gold = p.gold;
            return hs;
        }

        // The real rule is unknown: a horn is small when the word "small" is in its config text.
        static bool IsSmallHorn(EquipConf e)
        {
            return e.name.IndexOf("small", StringComparison.OrdinalIgnoreCase) >= 0
                || e.icon.IndexOf("small", StringComparison.OrdinalIgnoreCase) >= 0
                || e.desc.IndexOf("small", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        // Takes the money and gold, or nothing when either is short (NoMoney / NoGold).
        static int Pay(PlayerRec p, int money, int gold)
        {
            if (p.money < money) return Ret.NoMoney;
            if (p.gold < gold) return Ret.NoGold;
            p.money -= money;
            p.gold -= gold;
            return Ret.OK;
        }

        static SCNetBuyProperty Balance(PlayerRec p, int ret)
        {
            return new SCNetBuyProperty { ret = ret, money = p.money, gold = p.gold, type = -1 };
        }

        // VIP tariffs as UIVip shows them (texts 10035/10036 with 30 days, 249 / 399 gold). Going from
        // VIP 1 to VIP 2 keeps the end date and costs (days left + 1) * 5 gold (text 10037).
        public const int VipDays = 30;
        static readonly int[] VipPrice = { 0, 249, 399 };

        // overplus: seconds of VIP left (UIVip divides it by a day).
        [Wire("queryvip")]
        object QueryVip(CSNetReq req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetQueryVip { ret = Ret.Relogin };
            return new SCNetQueryVip { ret = Ret.OK, overplus = VipLeft(p) };
        }

        static int VipLeft(PlayerRec p)
        {
            return (int)Math.Max(0, Math.Min(int.MaxValue, p.vipUntil - State.Now()));
        }

        [Wire("buyvip")]
        object BuyVip(CSNetBuyVip req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetBuyVip { ret = Ret.Relogin };
            int want = req.vip == 2 ? 2 : 1;
            int cur = State.VipOf(p);
            long now = State.Now();
            int price;
            bool upgrade = cur == 1 && want == 2;
            if (upgrade)
                price = (VipLeft(p) / 86400 + 1) * 5;
            else
                price = VipPrice[want];
            int ret = Pay(p, 0, price);
            if (ret == Ret.OK)
            {
                if (!upgrade)
                {
                    // Buying while VIP adds 30 days to the end date; a lower level than the current
                    // one just extends the current level.
                    // The real rule is unknown: adding 30 days and keeping the higher level are invented.
                    p.vipUntil = Math.Max(now, p.vipUntil) + VipDays * 86400L;
                }
                p.vip = Math.Max(cur, want);
            }
            return new SCNetBuyVip { ret = ret, vip = State.VipOf(p), gold = p.gold, money = p.money, overplus = VipLeft(p) };
        }

        [Wire("mdidiograph")]
        object Mdidiograph(CSNetIdiograph req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetIdiograph { ret = Ret.Relogin };
            p.idiograph = req.idiograph ?? "";
            return new SCNetIdiograph { ret = Ret.OK, idiograph = p.idiograph };
        }

        [Wire("mdhead")]
        object Mdhead(CSNetHead req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetHead { ret = Ret.Relogin };
            if (!string.IsNullOrEmpty(req.head)) p.head = req.head;
            return new SCNetHead { ret = Ret.OK, head = p.head };
        }
    }
}
