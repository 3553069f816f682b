// Game server stand-in: the server's state in memory (accounts, players, bags, gifts) and the config data it prices from.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GameServerStub
{
    public class Account
    {
        public int accountid;
        public string user = "";
        public string pwd = "";
        public string mcno = "";
        public string key = "";
    }

    public class BagEntry
    {
        public int itemid;
        public long until;      // unix seconds when the item runs out; 0 = never
    }

    public class Gift
    {
        public long givepid;
        public string givename;
        public long givetime;   // unix seconds
    }

    public class PlayerRec
    {
        public long pid;
        public int accountid;
        public string name = "";
        public byte sex;
        public short lv = 1;
        public int exp;
        public string equip = "";
        public int power;
        public long powerTime;  // unix seconds the stamina clock last ticked from
        public int money;
        public int gold;
        public int vip;
        public long vipUntil;   // unix seconds
        public int loveliness;
        public string idiograph = "";
        public int winbattle;
        public string head = "";
        public int sbugle;
        public int bugle;
        public double lat, lng;
        public List<BagEntry> bag = new List<BagEntry>();
        public List<Gift> gifts = new List<Gift>();
        public int signinDays;     // length of the current daily sign-in streak
        public long signinDay = -1; // day number (unix days) of the last sign-in
    }

    public class EquipConf
    {
        public int id;
        public string name = "";
        public int type;
        public int price;
        public int pricetype;   // 0 money, 1 gold
        public string desc = "";
        public string icon = "";
        public int duration;    // days a purchase lasts, from an optional "duration" attribute; 0 = the default
    }

    public class MusicConf
    {
        public int id;
        public string score = "";
    }

    public class State
    {
        public const int MaxPower = 6;

        public readonly List<Account> Accounts = new List<Account>();
        public readonly List<PlayerRec> Players = new List<PlayerRec>();
        public readonly Dictionary<int, EquipConf> Equips = new Dictionary<int, EquipConf>();
        public readonly Dictionary<int, MusicConf> Musics = new Dictionary<int, MusicConf>();
        public readonly string Root;
        int nextAccount = 1000;
        long nextPid = 10000;

        public State(string projectRoot)
        {
            Root = projectRoot;
            LoadConfig();
        }

        // Wall clock in unix seconds; tests may replace it to move time on.
        public static Func<long> Clock = () => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public static long Now() { return Clock(); }

        public string BundlesDir { get { return Path.Combine(Root, "Assets", "Bundles"); } }

        // Reads Config/Equip.xml and Config/Music.xml; a missing file leaves that table empty.
        public void LoadConfig()
        {
            Equips.Clear();
            Musics.Clear();
            XmlDocument doc = Load("Equip");
            if (doc != null)
            {
                foreach (XmlNode n in doc.SelectNodes("config/equip"))
                {
                    EquipConf e = new EquipConf();
                    e.id = Int(n, "id");
                    e.name = Str(n, "name");
                    e.type = Int(n, "type");
                    e.price = Int(n, "price");
                    e.pricetype = Int(n, "pricetype");
                    e.desc = Str(n, "desc");
                    e.icon = Str(n, "icon");
                    e.duration = Int(n, "duration");
                    if (!Equips.ContainsKey(e.id)) Equips.Add(e.id, e);
                }
            }
            doc = Load("Music");
            if (doc != null)
            {
                foreach (XmlNode n in doc.SelectNodes("config/mp3"))
                {
                    MusicConf m = new MusicConf();
                    m.id = Int(n, "id");
                    m.score = Str(n, "score");
                    if (!Musics.ContainsKey(m.id)) Musics.Add(m.id, m);
                }
            }
        }

        XmlDocument Load(string name)
        {
            string path = Path.Combine(BundlesDir, "Config", name + ".xml");
            if (!File.Exists(path)) return null;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path);
            return doc;
        }

        static string Str(XmlNode n, string a)
        {
            XmlAttribute at = n.Attributes[a];
            return at == null ? "" : at.Value;
        }

        static int Int(XmlNode n, string a)
        {
            int v;
            return int.TryParse(Str(n, a), out v) ? v : 0;
        }

        public Account AccountById(int accountid)
        {
            return Accounts.Find(a => a.accountid == accountid);
        }

        public Account AccountByUser(string user)
        {
            if (string.IsNullOrEmpty(user)) return null;
            return Accounts.Find(a => a.user == user);
        }

        public Account AccountByMcno(string mcno)
        {
            if (string.IsNullOrEmpty(mcno)) return null;
            return Accounts.Find(a => a.mcno == mcno);
        }

        public Account NewAccount()
        {
            Account a = new Account();
            a.accountid = ++nextAccount;
            Accounts.Add(a);
            return a;
        }

        public PlayerRec ByPid(long pid)
        {
            return Players.Find(p => p.pid == pid);
        }

        public PlayerRec ByName(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            return Players.Find(p => p.name == name);
        }

        public List<PlayerRec> ByAccount(int accountid)
        {
            return Players.FindAll(p => p.accountid == accountid);
        }

        public PlayerRec NewPlayer(int accountid)
        {
            PlayerRec p = new PlayerRec();
            p.pid = ++nextPid;
            p.accountid = accountid;
            Players.Add(p);
            return p;
        }

        public EquipConf Equip(int id)
        {
            EquipConf e;
            return Equips.TryGetValue(id, out e) ? e : null;
        }

        public MusicConf Music(int id)
        {
            MusicConf m;
            return Musics.TryGetValue(id, out m) ? m : null;
        }

        // Stamina refills one point every PowerMinutes of wall time up to MaxPower; bought or gifted
        // points above MaxPower stay but do not refill (the real interval is unknown).
        public const int PowerMinutes = 10;

        // Brings p.power up to date with the wall clock.
        public static void TickPower(PlayerRec p)
        {
            long now = Now();
            if (p.power >= MaxPower || p.powerTime <= 0 || p.powerTime > now)
            {
                p.powerTime = now;
                return;
            }
            long step = PowerMinutes * 60L;
            long n = (now - p.powerTime) / step;
            if (n <= 0) return;
            p.power = (int)Math.Min(MaxPower, p.power + n);
            p.powerTime = p.power >= MaxPower ? now : p.powerTime + n * step;
        }

        // Seconds to the next refilled point; 0 when full.
        public static int PowerWait(PlayerRec p)
        {
            TickPower(p);
            if (p.power >= MaxPower) return 0;
            return (int)Math.Max(1, PowerMinutes * 60L - (Now() - p.powerTime));
        }

        // Takes n stamina points; false (and nothing changed) when the player has fewer.
        public static bool SpendPower(PlayerRec p, int n)
        {
            TickPower(p);
            if (p.power < n) return false;
            p.power -= n;
            return true;
        }

        // Adds points (bought or gifted); they may go past MaxPower.
        public static void AddPower(PlayerRec p, int n)
        {
            TickPower(p);
            p.power += n;
            if (p.power > short.MaxValue) p.power = short.MaxValue;
        }

        // Experience needed to leave level lv (the real curve is unknown: 100 per level).
        public static int MaxExp(int lv)
        {
            return Math.Max(1, lv) * 100;
        }

        // Adds experience and raises the level while it overflows.
        public static void GainExp(PlayerRec p, int exp)
        {
            p.exp += Math.Max(0, exp);
            while (p.exp >= MaxExp(p.lv) && p.lv < short.MaxValue)
            {
                p.exp -= MaxExp(p.lv);
                p.lv++;
            }
        }

        // Default outfit of a sex (0 female, 1 male), as EquipManager.DefaultEquip has it.
        public static string DefaultEquip(int sex)
        {
            return sex == 1 ? "1100|1200|1300|1400|1500" : "2100|2200|2300|2400|2500";
        }

        public static bool IsDefaultItem(int id)
        {
            return Array.IndexOf(DefaultEquip(0).Split('|'), id.ToString()) >= 0
                || Array.IndexOf(DefaultEquip(1).Split('|'), id.ToString()) >= 0;
        }

        // The unexpired bag entry of an item, or null.
        public static BagEntry Owned(PlayerRec p, int itemid)
        {
            long now = Now();
            return p.bag.Find(b => b.itemid == itemid && (b.until == 0 || b.until > now));
        }

        // Effective VIP level: 0 once the paid days have run out.
        public static int VipOf(PlayerRec p)
        {
            return p.vipUntil > Now() ? p.vip : 0;
        }
    }
}
