// Game server stand-in: the shop (buying outfit items into the bag) and changing the worn outfit.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServerStub
{
    public partial class GameServer
    {
        // Days a bought item lasts when its Equip.xml row names none (the real term is unknown).
        public const int ItemDays = 30;

        // equipid "a|b|...": every item is charged at its config price, money for pricetype 0 and gold
        // for 1, each total floored after the VIP discount as UIBuy shows it (1.0, 0.95, 0.9). All or
        // nothing: an unknown id or a short balance refuses the whole list. An item already owned
        // gets its term extended; the reply lists the bag entries of the bought items.
        // The real rule is unknown: NoMoney for an unknown item and the extended term are invented.
        [Wire("buy_equip")]
        object BuyEquip(CSNetBuyItem req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetBuyItem { ret = Ret.Relogin };
            List<EquipConf> items = new List<EquipConf>();
            foreach (string s in (req.equipid ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int id;
                EquipConf e = int.TryParse(s.Trim(), out id) ? state.Equip(id) : null;
                if (e == null || e.type == 9) return Refused(p, Ret.NoMoney);   // not for sale here
                if (!items.Contains(e)) items.Add(e);
            }
            if (items.Count == 0) return Refused(p, Ret.NoMoney);
            int money = 0, gold = 0;
            foreach (EquipConf e in items)
            {
                if (e.pricetype == 1) gold += e.price; else money += e.price;
            }
            float[] fs = { 1.0f, 0.95f, 0.9f };
            float rate = fs[Math.Max(0, Math.Min(2, State.VipOf(p)))];
            money = (int)Math.Floor(money * rate);
            gold = (int)Math.Floor(gold * rate);
            int ret = Pay(p, money, gold);
            if (ret != Ret.OK) return Refused(p, ret);
            long now = State.Now();
            SCNetBuyItem sc = new SCNetBuyItem { ret = Ret.OK };
            foreach (EquipConf e in items)
            {
                long term = (e.duration > 0 ? e.duration : ItemDays) * 86400L;
                BagEntry b = State.Owned(p, e.id);
                if (b == null)
                {
                    p.bag.RemoveAll(x => x.itemid == e.id);
                    b = new BagEntry { itemid = e.id, until = now + term };
                    p.bag.Add(b);
                }
                else if (b.until != 0)
                {
                    b.until += term;
                }
                sc.list.Add(ToBagItem(b, now));
            }
            sc.money = p.money;
            sc.gold = p.gold;
            return sc;
        }

        static SCNetBuyItem Refused(PlayerRec p, int ret)
        {
            return new SCNetBuyItem { ret = ret, money = p.money, gold = p.gold };
        }

        // Wears the outfit "a|b|...". Every piece must be part of a default outfit, or be in the config
        // and owned; otherwise nothing changes and the reply is NoMoney (not paid for) with the
        // outfit still worn.
        // The real rule is unknown: NoMoney for an unknown or unowned item is invented.
        [Wire("swap_equip")]
        object SwapEquip(CSNetSwapEquip req)
        {
            PlayerRec p = Player(req.pid);
            if (p == null) return new SCNetSwapEquip { ret = Ret.Relogin };
            string[] parts = (req.equip ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return new SCNetSwapEquip { ret = Ret.NoMoney, curequip = p.equip };
            foreach (string s in parts)
            {
                int id;
                if (!int.TryParse(s.Trim(), out id)) return new SCNetSwapEquip { ret = Ret.NoMoney, curequip = p.equip };
                if (!State.IsDefaultItem(id) && (state.Equip(id) == null || State.Owned(p, id) == null))
                    return new SCNetSwapEquip { ret = Ret.NoMoney, curequip = p.equip };
            }
            p.equip = string.Join("|", parts);
            return new SCNetSwapEquip { ret = Ret.OK, curequip = p.equip };
        }
    }
}
