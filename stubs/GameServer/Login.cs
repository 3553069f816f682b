// Game server stand-in: version check, sign-in (device id, user name, web sign-in), registration and characters.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServerStub
{
    public partial class GameServer
    {
        // Any client version is accepted (the real server's version rule is unknown).
        [Wire("version")]
        object Version(CSNetVersion req)
        {
            return new NetResult { ret = Ret.OK };
        }

        // usemc 1 (LOGINTYPE.UID): the device id mcno names the account, made on first use.
        // usemc 0 (LOGINTYPE.USERNAME): user and pwd must match a registered account.
        // The real rule is unknown: making a device account on first use is invented.
        [Wire("logon")]
        object Logon(CSNetLogon req)
        {
            Account a;
            if (req.usemc == 1)
            {
                if (string.IsNullOrEmpty(req.mcno)) return new SCNetLogon { ret = Ret.BadPassword };
                a = state.AccountByMcno(req.mcno);
                if (a == null)
                {
                    a = state.NewAccount();
                    a.mcno = req.mcno;
                }
            }
            else
            {
                a = state.AccountByUser(req.user);
                // An unknown name answers like a wrong password.
                if (a == null || string.IsNullOrEmpty(a.pwd) || a.pwd != (req.pwd ?? ""))
                    return new SCNetLogon { ret = Ret.BadPassword };
            }
            return new SCNetLogon { ret = Ret.OK, accountid = a.accountid, username = a.user };
        }

        // The web sign-in page hands over user|key: the first sign-in of a name makes its account and
        // keeps the key; later ones must bring the same key.
        // The real rule is unknown: keeping the first key stands in for the unknown verification of the web sign-in key.
        [Wire("vietnamlogin")]
        object VietnamLogin(CSLoginByVietnam req)
        {
            if (string.IsNullOrEmpty(req.user)) return new SCNetLogon { ret = Ret.BadPassword };
            Account a = state.AccountByUser(req.user);
            if (a == null)
            {
                a = state.NewAccount();
                a.user = req.user;
                a.key = req.key ?? "";
            }
            else if (string.IsNullOrEmpty(a.key))
            {
                // A name registered with a password takes the key of its first web sign-in.
                a.key = req.key ?? "";
            }
            else if (a.key != (req.key ?? ""))
            {
                return new SCNetLogon { ret = Ret.BadPassword };
            }
            return new SCNetLogon { ret = Ret.OK, accountid = a.accountid, username = a.user };
        }

        // Registers user/pwd. With mcno, the device account of that id gets the name (binding);
        // without, a new account is made.
        // The real rule is unknown: binding the name to the device account of mcno is invented.
        [Wire("registeraccount")]
        object RegisterAccount(CSNetRegist req)
        {
            if (string.IsNullOrEmpty(req.user) || string.IsNullOrEmpty(req.pwd))
                return new NetResult { ret = Ret.BadPassword };
            if (state.AccountByUser(req.user) != null) return new NetResult { ret = Ret.NameTaken };
            Account a = state.AccountByMcno(req.mcno);
            if (a != null && !string.IsNullOrEmpty(a.user))
                return new NetResult { ret = Ret.NameTaken };   // that device account already has a name
            if (a == null)
            {
                a = state.NewAccount();
                a.mcno = req.mcno ?? "";
            }
            a.user = req.user;
            a.pwd = req.pwd;
            return new NetResult { ret = Ret.OK };
        }

        [Wire("getplayerlist")]
        object GetPlayerList(CSNetGetPlayerList req)
        {
            if (state.AccountById(req.accountid) == null) return new SCNetGetPlayerList { ret = Ret.Relogin };
            SCNetGetPlayerList sc = new SCNetGetPlayerList { ret = Ret.OK };
            foreach (PlayerRec p in state.ByAccount(req.accountid))
            {
                sc.list.Add(Info(p));
            }
            sc.num = sc.list.Count;
            return sc;
        }

        // Starting values: full stamina, the default outfit of the sex, some money and gold
        // (the real amounts are unknown).
        public const int StartMoney = 5000;
        public const int StartGold = 300;

        [Wire("createchar")]
        object CreateChar(CSNetCreatePlayer req)
        {
            if (state.AccountById(req.accountid) == null) return new SCNetCreatePlayer { ret = Ret.Relogin };
            string name = (req.name ?? "").Trim();
            if (name.Length == 0 || state.ByName(name) != null) return new SCNetCreatePlayer { ret = Ret.NameTaken };
            PlayerRec p = state.NewPlayer(req.accountid);
            p.name = name;
            p.sex = (byte)(req.sex == 1 ? 1 : 0);
            p.lv = 1;
            p.equip = State.DefaultEquip(p.sex);
            // The default outfit is owned for good (bag time -1, "never expires"), so the cart and UITry see it as owned.
            foreach (string s in p.equip.Split('|')) p.bag.Add(new BagEntry { itemid = int.Parse(s) });
            p.power = State.MaxPower;
            p.powerTime = State.Now();
            p.money = StartMoney;
            p.gold = StartGold;
            p.head = "face01";  // first face of the UIInfo head list (no rule known)
            SCNetCreatePlayer sc = new SCNetCreatePlayer { ret = Ret.OK };
            sc.list.Add(Info(p));
            sc.num = 1;
            return sc;
        }

        // The PlayerInfo row of a player, as getplayerlist and createchar send it.
        PlayerInfo Info(PlayerRec p)
        {
            State.TickPower(p);
            PlayerInfo i = new PlayerInfo();
            i.playerid = (int)p.pid;
            i.sex = p.sex;
            i.name = p.name;
            i.lv = p.lv;
            i.equip = p.equip;
            i.effect = "";
            i.power = (short)Math.Min(p.power, short.MaxValue);
            i.money = p.money;
            i.gold = p.gold;
            i.vip = (byte)State.VipOf(p);
            i.loveliness = p.loveliness;
            i.idiograph = p.idiograph;
            i.curexp = p.exp;
            i.maxexp = State.MaxExp(p.lv);
            i.winbattle = p.winbattle;
            i.head = p.head;
            i.bugle = p.bugle;
            i.sbugle = p.sbugle;
            return i;
        }
    }
}
