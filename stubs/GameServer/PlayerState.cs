// Stand-in for the game's server: the one player's state, the fixed content, and the rules shared by the routes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    /// <summary>A call that cannot be met; the host answers {"status":"fail","message":...}.</summary>
    public class GameFail : Exception
    {
        public GameFail(string message) : base(message) { }
    }

    public class General
    {
        public int Id, Level = 1, Count = 1, Quality, Camp, Position; // Position 0 = not on battle, else 1..6
    }

    public class LevelLog
    {
        public string Id;
        public int Type;        // 1 story, 2 biography (列傳)
        public int LevelId, Section, Level, Difficulty;
        public bool Finished, Doubled;
        public List<Dictionary<string, object>> Reward;
    }

    public class ScoreReward
    {
        public string Id;
        public int Type;        // 0 story, 1 biography
        public int Score;
        public string Desc;     // "outputId:count|..."
    }

    public class PlayerState
    {
        // ---- fixed content ----
        public const int StageCost = 6;             // stamina per story or biography stage
        public const int LieZhuanStages = 9;        // stages of a biography chapter per difficulty
        public const int WinExp = 60;
        public const int TaskExp = 20;
        public const int RenameCost = 100000;       // every rename after the first
        public const int StaminaSeconds = 360;      // one stamina back every 6 minutes below the cap
        public const int MaxLevel = 20;
        public const int TaskGeneralId = 2;         // daily task 2 ("指定武將上陣") names this general
        public const string SuperCodeText = "888888";

        // OutputConfig ids of the items (drop type 2).
        public const int Money = 1, Stamina = 2, Tips1 = 3, Commander1 = 8, SkillStone = 12;

        /// <summary>Generals known to the server (HeroConfig ids): id → (camp, quality).</summary>
        public static readonly Dictionary<int, int[]> GeneralTable = new Dictionary<int, int[]>
        {
            { 1, new[] { 1, 1 } }, { 2, new[] { 2, 1 } }, { 3, new[] { 3, 2 } },
            { 4, new[] { 4, 2 } }, { 5, new[] { 1, 3 } }, { 6, new[] { 2, 3 } },
        };

        /// <summary>Daily tasks 1..7: description, reward ("outputId:count|..."), target count.</summary>
        public static readonly object[][] Tasks =
        {
            new object[] { "通關三國紛爭1次", "1:500|3:1", 1 },
            new object[] { "指定武將上陣1次", "1:300", 1 },
            new object[] { "通關武將列傳1次", "1:500|4:1", 1 },
            new object[] { "進入關卡3次", "2:10", 3 },
            new object[] { "集市免費領取1次", "5:1", 1 },
            new object[] { "集市購買武將1次", "8:1", 1 },
            new object[] { "簽到1次", "1:200|2:5", 1 },
        };

        /// <summary>Sign-in days 1..7 (Monday..Sunday); day 7 holds two rewards.</summary>
        public static readonly string[] SigninDrops = { "1:1000", "2:20", "3:1", "1:2000", "4:1", "5:1", "1:5000|2:50" };

        /// <summary>Market free area, slots 1..6: OutputConfig id, count; three free takes a day each.</summary>
        public static readonly int[][] FreeGoods =
        {
            new[] { Money, 500 }, new[] { Stamina, 10 }, new[] { Tips1, 1 },
            new[] { Tips1 + 1, 1 }, new[] { Tips1 + 2, 1 }, new[] { Commander1, 1 },
        };
        public const int FreeWatchTimes = 3;

        /// <summary>Market general area: general id, price, count (one purchase a day each).</summary>
        public static readonly int[][] GeneralGoods =
        {
            new[] { 1, 500, 5 }, new[] { 2, 800, 5 }, new[] { 3, 1000, 5 },
            new[] { 4, 1500, 5 }, new[] { 5, 2000, 5 }, new[] { 6, 3000, 5 },
        };

        public static readonly ScoreReward[] ScoreRewards =
        {
            new ScoreReward { Id = "1", Type = 0, Score = 3, Desc = "1:1000" },
            new ScoreReward { Id = "2", Type = 0, Score = 6, Desc = "3:2" },
            new ScoreReward { Id = "3", Type = 0, Score = 9, Desc = "8:1" },
            new ScoreReward { Id = "11", Type = 1, Score = 3, Desc = "1:1000" },
            new ScoreReward { Id = "12", Type = 1, Score = 6, Desc = "4:2" },
            new ScoreReward { Id = "13", Type = 1, Score = 9, Desc = "9:1" },
        };

        /// <summary>Soldiers the player owns (fields as SoldierData names them).</summary>
        public static readonly Dictionary<string, object>[] Soldiers =
        {
            Soldier(1, "步兵", 1, 1, 100, 10, 500, 50, "1002"),
            Soldier(2, "弓兵", 2, 1, 120, 12, 400, 40, "1003"),
            Soldier(3, "騎兵", 3, 2, 150, 15, 600, 60, "1001"),
        };

        static Dictionary<string, object> Soldier(int id, string name, int camp, int quality, int atk, int addAtk, int hp, int addHp, string skillIds)
        {
            return Json.D("soldierId", id, "name", name, "icon", "soldier_" + id, "camp", camp, "quality", quality, "level", 1,
                "skillIds", skillIds, "baseAttack", atk, "addAttack", addAtk, "baseHp", hp, "addHp", addHp,
                "criticalStrikeRate", 0, "antiStrikeRate", 0, "continuityHurt", 0, "finalInjuryFree", 0, "criticalHurtRate", 0);
        }

        /// <summary>Config id of a stage (SectionConfig and LieZhuanConfig alike).</summary>
        public static int LevelId(int section, int level, int difficulty)
        {
            return (difficulty - 1) * 1000 + (section - 1) * 100 + level;
        }

        /// <summary>Story levels' steps and star thresholds, from the level table (SectionConfig.csv).</summary>
        static Dictionary<int, int[]> levelSteps;

        /// <summary>Stars of a story win that used `used` steps: the steps left above the table's
        /// second threshold give 3, above the first 2, else 1 (as the result screen counts them).</summary>
        public static int Stars(int levelId, int used)
        {
            if (levelSteps == null)
            {
                levelSteps = new Dictionary<int, int[]>();
                string[][] rows = Table("SectionConfig.csv");
                int id = Array.IndexOf(rows[0], "Id"), step = Array.IndexOf(rows[0], "Step"), star = Array.IndexOf(rows[0], "ThreeStar");
                foreach (string[] row in rows.Skip(1))
                {
                    string[] t = row[star].Split('|');
                    levelSteps[int.Parse(row[id])] = new[] { int.Parse(row[step]), int.Parse(t[0]), int.Parse(t[1]) };
                }
            }
            if (!levelSteps.TryGetValue(levelId, out int[] steps))
                return 1;
            int left = steps[0] - used;
            return left > steps[2] ? 3 : left > steps[1] ? 2 : 1;
        }

        /// <summary>The rows of a config table copied beside the server, the field names first.</summary>
        static string[][] Table(string file)
        {
            return System.IO.File.ReadAllLines(System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets", file))
                .Where(l => l.Length > 0).Select(l => l.Split(',')).ToArray();
        }

        /// <summary>Biography chapters that the stage table (LieZhuanConfig.csv) holds.</summary>
        static int chapters;
        public static int Chapters()
        {
            if (chapters == 0)
            {
                string[][] t = Table("LieZhuanConfig.csv");
                int c = Array.IndexOf(t[0], "ChapterId");
                chapters = t.Skip(1).Max(r => int.Parse(r[c]));
            }
            return chapters;
        }

        /// <summary>General upgrade costs, from the cost table (HeroXiaoHaoConfig.csv): a row per level, a column per quality.</summary>
        static string[][] upgradeRows;

        /// <summary>Shards that raise a general of this quality from `level`; past the table's last row it is at its top level.</summary>
        public static int UpgradeCost(int level, int quality)
        {
            upgradeRows ??= Table("HeroXiaoHaoConfig.csv");
            string[] row = upgradeRows.FirstOrDefault(r => r[0] == level.ToString());
            if (row == null) throw new GameFail("max level");
            return int.Parse(row[Array.IndexOf(upgradeRows[0], "carNum" + quality)]);
        }

        public static int MaxExp(int level) { return 100 * level; }
        public static int MaxPhysical(int level) { return 95 + 5 * level; }

        // ---- the player ----
        public string Name = "主公", Code = "100001", Icon = "0";
        public bool NameChanged;
        public int Level = 1, Exp, Gold = 5000;
        public int Physical = 100, PhysicalMax = 100;
        public long PhysicalTime = Now();
        public int[] Tip = new int[5];
        public int[] Commander = new int[4];
        public int GeneralPositionCount = 2, GeneralSkillStoneCount;
        public Dictionary<int, General> Generals = new Dictionary<int, General>();

        public Dictionary<int, int> StoryScores = new Dictionary<int, int>();     // level id → best score
        public Dictionary<int, int> LieZhuanScores = new Dictionary<int, int>();
        public int LastLevelId, LastSection;
        public bool AllStory, AllLieZhuan;
        public HashSet<string> TakenRewards = new HashSet<string>();

        public DateTime Day, WeekStart;
        public TimeSpan ClockShift;                 // moves the calendar (tests pick a weekday)
        public int[] TaskCount = new int[7];
        public bool[] TaskClaimed = new bool[7];
        public string[] SigninDays = new string[7];
        public int[] FreeWatched = new int[6];
        public int[] GeneralBought = new int[6];

        public Dictionary<string, LevelLog> Logs = new Dictionary<string, LevelLog>();
        public LevelLog LastWin;
        int nextLogId = 1;

        public PlayerState()
        {
            AddGeneral(1, 1);
            AddGeneral(2, 1);
            AddGeneral(3, 1);
            Generals[1].Position = 1;
            Refresh();
        }

        public static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

        /// <summary>Before every call: stamina regained over time, daily and weekly resets.</summary>
        public void Refresh()
        {
            long now = Now();
            if (Physical >= PhysicalMax)
                PhysicalTime = now;
            else
            {
                long n = (now - PhysicalTime) / StaminaSeconds;
                Physical = (int)Math.Min(PhysicalMax, Physical + n);
                PhysicalTime += n * StaminaSeconds;
            }
            DateTime today = Clock().Date;
            if (Day != today)
            {
                Day = today;
                TaskCount = new int[7];
                TaskClaimed = new bool[7];
                FreeWatched = new int[6];
                GeneralBought = new int[6];
            }
            DateTime monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            if (WeekStart != monday)
            {
                WeekStart = monday;
                for (int i = 0; i < 7; i++) SigninDays[i] = "";
            }
        }

        /// <summary>Today as a sign-in day: Monday 1 .. Sunday 7.</summary>
        public int TodayIndex() { return ((int)Clock().DayOfWeek + 6) % 7 + 1; }

        public DateTime Clock() { return DateTime.Now + ClockShift; }

        public string DayLogId() { return Day.ToString("yyyyMMdd"); }
        public string WeekLogId() { return WeekStart.ToString("yyyyMMdd"); }

        public int UnlockedSections() { return Math.Min(AllLieZhuan ? 8 : Math.Clamp(Level - 2, 0, 8), Chapters()); }

        public void Progress(int taskId) { TaskCount[taskId - 1]++; }

        public General AddGeneral(int id, int count)
        {
            if (!GeneralTable.ContainsKey(id)) throw new GameFail("unknown general " + id);
            if (Generals.TryGetValue(id, out General g))
                g.Count += count;
            else
                Generals[id] = g = new General { Id = id, Count = count, Camp = GeneralTable[id][0], Quality = GeneralTable[id][1] };
            return g;
        }

        public void AddItem(int id, int count)
        {
            if (id == Money) Gold += count;
            else if (id == Stamina) Physical += count;
            else if (id >= Tips1 && id < Tips1 + 5) Tip[id - Tips1] += count;
            else if (id >= Commander1 && id < Commander1 + 4) Commander[id - Commander1] += count;
            else if (id == SkillStone) GeneralSkillStoneCount += count;
            else throw new GameFail("unknown item " + id);
        }

        public static Dictionary<string, object> Drop(int type, int id, int count)
        {
            return Json.D("type", type, "id", id, "count", count);
        }

        /// <summary>"1:500|3:1" → item drops.</summary>
        public static List<Dictionary<string, object>> ParseDrops(string des)
        {
            return des.Split('|').Select(p => p.Split(':')).Select(p => Drop(2, int.Parse(p[0]), int.Parse(p[1]))).ToList();
        }

        /// <summary>Credits the drops and hands them back for the reply.</summary>
        public List<Dictionary<string, object>> Give(List<Dictionary<string, object>> drops)
        {
            foreach (var d in drops)
            {
                if ((int)d["type"] == 1) AddGeneral((int)d["id"], (int)d["count"]);
                else AddItem((int)d["id"], (int)d["count"]);
            }
            return drops;
        }

        /// <summary>Adds experience; on a level-up returns the updateLevelInfo the client reads, else null.</summary>
        public Dictionary<string, object> AddExp(int exp)
        {
            int src = Level;
            Exp += exp;
            while (Level < MaxLevel && Exp >= MaxExp(Level))
            {
                Exp -= MaxExp(Level);
                Level++;
            }
            if (Level == MaxLevel) Exp = Math.Min(Exp, MaxExp(Level));
            if (Level == src) return null;

            var drops = new List<Dictionary<string, object>>();
            var funcs = new List<Dictionary<string, object>>();
            for (int l = src + 1; l <= Level; l++)
            {
                drops.Add(Drop(2, Money, 500 * l));
                if (l == 2)
                {
                    funcs.Add(Json.D("funcId", 4));
                    funcs.Add(Json.D("funcId", 5));
                }
                // The biography first: the level-3 guide points at the first feature button.
                if (l >= 3 && l - 2 <= Chapters()) funcs.Add(Json.D("funcId", 7, "funcVar1", (l - 2).ToString()));
                if (l >= 3 && l <= 6) funcs.Add(Json.D("funcId", 1, "funcVar1", l.ToString()));
                if (l == 4) funcs.Add(Json.D("funcId", 8));
            }
            Give(drops);
            int add = 10 * (Level - src);
            Physical += add;
            PhysicalMax = MaxPhysical(Level);
            GeneralPositionCount = Math.Clamp(Level, GeneralPositionCount, 6);
            return Json.D("srcLevel", src, "dstLevel", Level, "maxPhysical", PhysicalMax, "addPhysical", add,
                "curExp", Exp, "maxExp", MaxExp(Level),
                "upgradeLevelReward", Json.D("dropList", drops), "openFuncList", funcs);
        }

        public LevelLog NewLog(int type, int section, int level, int difficulty)
        {
            var log = new LevelLog
            {
                Id = (nextLogId++).ToString(), Type = type, Section = section, Level = level, Difficulty = difficulty,
                LevelId = LevelId(section, level, difficulty),
            };
            Logs[log.Id] = log;
            return log;
        }

        public int Total(Dictionary<int, int> scores) { return scores.Values.Sum(); }
    }
}
