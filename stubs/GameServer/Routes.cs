// Stand-in for the game's server: the route table, one small handler per "<Service>/<method>".
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    /// <summary>JSON helpers: an object from key/value pairs, and the call's parameters.</summary>
    public static class Json
    {
        public static Dictionary<string, object> D(params object[] kv)
        {
            var d = new Dictionary<string, object>();
            for (int i = 0; i < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
            return d;
        }

        public static bool Has(JsonData p, string key)
        {
            return p != null && p.IsObject && p.ContainsKey(key) && p[key] != null;
        }

        public static string Str(JsonData p, string key)
        {
            if (!Has(p, key)) throw new GameFail("missing " + key);
            return p[key].ToString();
        }

        public static int Int(JsonData p, string key)
        {
            if (!int.TryParse(Str(p, key), out int v)) throw new GameFail("bad " + key);
            return v;
        }
    }

    public class Routes
    {
        readonly PlayerState s;
        public readonly Dictionary<string, Func<JsonData, object>> Table;

        public Routes(PlayerState state)
        {
            s = state;
            Table = new Dictionary<string, Func<JsonData, object>>
            {
                { "LoginService/findUserInfo", FindUserInfo },
                { "LoginService/getUserLevelInfo", GetUserLevelInfo },
                { "LoginService/updateUserName", UpdateUserName },
                { "LoginService/updateUserInfo", UpdateUserInfo },
                { "LoginService/updateUserTips", UpdateUserTips },
                { "LoginService/getLastestMarketUserLog", GetSignin },
                { "LoginService/userSignin", UserSignin },
                { "LoginService/getLastestDailyTaskUserLog", GetDailyTasks },
                { "LoginService/receiveDailyTaskReward", ReceiveDailyTaskReward },
                { "LoginService/addGmUserWelfare", AddGmUserWelfare },
                { "LoginService/addUserGeneral", AddUserGeneral },
                { "LoginService/SuperCode", SuperCode },
                { "LoginService/AllGuan", p => { s.AllStory = true; return Json.D(); } },
                { "LoginService/AllLieZhuan", p => { s.AllLieZhuan = true; return Json.D(); } },
                { "LevelService/enterLevel", p => EnterLevel(p, 1) },
                { "LevelService/LieZhuanEnterLevel", p => EnterLevel(p, 2) },
                { "LevelService/finishLevel", FinishLevel },
                { "LevelService/receiveUserDoubleReward", ReceiveUserDoubleReward },
                { "LevelService/getLevelScoreRewardList", GetScoreRewards },
                { "LevelService/recieveLevelScoreReward", p => ReceiveScoreReward(p, 0) },
                { "LevelService/LieZhuanrecieveLevelScoreReward", p => ReceiveScoreReward(p, 1) },
                { "LevelService/LieZhuanLoadSectionList", LieZhuanLoadSectionList },
                { "LevelService/LieZhuanEnterSection", LieZhuanEnterSection },
                { "LevelService/LieZhuanGetLevelList", LieZhuanGetLevelList },
                { "WujiangService/getUserGeneralList", GetUserGeneralList },
                { "WujiangService/getUserGeneralIdList", GetUserGeneralIdList },
                { "WujiangService/updateUserGeneralOnBattle", UpdateUserGeneralOnBattle },
                { "WujiangService/offUserGeneralOnBattle", OffUserGeneralOnBattle },
                { "WujiangService/upgradeUserGeneral", UpgradeUserGeneral },
                { "WujiangService/getUserSoldierList", p => Json.D("userSoldierList", PlayerState.Soldiers) },
                { "JishiService/getLastestMarketUserLog", GetMarket },
                { "JishiService/buyMarketFreeAreaInfo", BuyMarketFreeAreaInfo },
                { "JishiService/buyMarketGeneralAreaInfo", BuyMarketGeneralAreaInfo },
            };
        }

        // ---- LoginService ----

        object FindUserInfo(JsonData p)
        {
            var attr = Json.D("money", s.Gold, "physical", s.Physical, "physicalMax", s.PhysicalMax,
                "physicalUpdateTime", s.PhysicalTime, "level", s.Level, "curExp", s.Exp, "maxExp", PlayerState.MaxExp(s.Level),
                "generalPositionCount", s.GeneralPositionCount, "generalSkillStoneCount", s.GeneralSkillStoneCount);
            for (int i = 0; i < 5; i++) attr["tips" + (i + 1)] = s.Tip[i];
            for (int i = 0; i < 4; i++) attr["commander" + (i + 1)] = s.Commander[i];
            return Json.D("baseInfo", Json.D("code", s.Code, "name", s.Name, "icon", s.Icon, "isModifyName", s.NameChanged ? 1 : 0),
                "attrInfo", attr);
        }

        object GetUserLevelInfo(JsonData p)
        {
            var d = Json.D("userLevelTotalScore", s.Total(s.StoryScores), "levelTotalScore", 3 * s.StoryScores.Count,
                "userGeneralTotalScore", s.Total(s.LieZhuanScores), "generalLevelTotalScore", 3 * s.LieZhuanScores.Count);
            if (s.LastLevelId > 0) d["userLevelInfo"] = Json.D("levelId", s.LastLevelId);
            if (s.LastSection > 0) d["userGeneralLevelInfo"] = Json.D("section", s.LastSection);
            return d;
        }

        object UpdateUserName(JsonData p)
        {
            string name = Json.Str(p, "name").Trim();
            if (name.Length == 0) throw new GameFail("empty name");
            if (s.NameChanged)
            {
                if (s.Gold < PlayerState.RenameCost) throw new GameFail("not enough money");
                s.Gold -= PlayerState.RenameCost;
            }
            s.Name = name;
            s.NameChanged = true;
            return Json.D("name", name);
        }

        object UpdateUserInfo(JsonData p)
        {
            int icon = Json.Int(p, "icon");
            if (icon != 0 && !s.Generals.ContainsKey(icon)) throw new GameFail("general not owned");
            s.Icon = icon.ToString();
            return Json.D("icon", s.Icon);
        }

        object UpdateUserTips(JsonData p)
        {
            for (int i = 0; i < 5; i++)
            {
                if (!Json.Has(p, "useTips" + (i + 1))) continue;
                int n = Json.Int(p, "useTips" + (i + 1));
                if (n < 0 || s.Tip[i] < n) throw new GameFail("not enough tips");
                s.Tip[i] -= n;
                return Json.D("tips" + (i + 1), s.Tip[i]);
            }
            throw new GameFail("missing useTips1..5");
        }

        object GetSignin(JsonData p)
        {
            var log = Json.D("signinLogId", s.WeekLogId());
            for (int i = 0; i < 7; i++) log["var" + (i + 1)] = s.SigninDays[i];
            var days = PlayerState.SigninDrops.Select((des, i) => Json.D("id", i + 1, "dropDes", des)).ToList();
            return Json.D("signinDataList", days, "signinUserLog", log);
        }

        object UserSignin(JsonData p)
        {
            if (Json.Str(p, "signinLogId") != s.WeekLogId()) throw new GameFail("unknown signinLogId");
            int id = Json.Int(p, "id");
            if (id < 1 || id > 7) throw new GameFail("unknown day");
            if (s.SigninDays[id - 1] != "") throw new GameFail("already signed in");
            if (id > s.TodayIndex()) throw new GameFail("day not reached");
            s.SigninDays[id - 1] = s.Clock().ToString("yyyy-MM-dd");
            s.Progress(7);
            return Json.D("dropList", s.Give(PlayerState.ParseDrops(PlayerState.SigninDrops[id - 1])));
        }

        object GetDailyTasks(JsonData p)
        {
            var tasks = new List<object>();
            var status = new List<object>();
            for (int i = 0; i < 7; i++)
            {
                object[] t = PlayerState.Tasks[i];
                tasks.Add(Json.D("dailyTaskId", i + 1, "des", t[0], "dropDes", t[1], "count", t[2]));
                string st = s.TaskClaimed[i] ? "2" : s.TaskCount[i] >= (int)t[2] ? "1" : "0";
                status.Add(Json.D("dailyTaskId", i + 1, "count", s.TaskCount[i], "status", st));
            }
            return Json.D("dailyTaskList", tasks, "dailyTaskUserLog",
                Json.D("dailyTaskLogId", s.DayLogId(), "generalId", PlayerState.TaskGeneralId, "finishStatusList", status));
        }

        object ReceiveDailyTaskReward(JsonData p)
        {
            if (Json.Str(p, "dailyTaskLogId") != s.DayLogId()) throw new GameFail("unknown dailyTaskLogId");
            int id = Json.Int(p, "dailyTaskId");
            if (id < 1 || id > 7) throw new GameFail("unknown task");
            if (s.TaskClaimed[id - 1]) throw new GameFail("already claimed");
            if (s.TaskCount[id - 1] < (int)PlayerState.Tasks[id - 1][2]) throw new GameFail("task not finished");
            s.TaskClaimed[id - 1] = true;
            var d = Json.D("dropList", s.Give(PlayerState.ParseDrops((string)PlayerState.Tasks[id - 1][1])));
            var up = s.AddExp(PlayerState.TaskExp);
            if (up != null) d["updateLevelInfo"] = up;
            return d;
        }

        object AddGmUserWelfare(JsonData p)
        {
            s.Gold += 100000;
            s.Physical += 100;
            for (int i = 0; i < 5; i++) s.Tip[i] += 5;
            for (int i = 0; i < 4; i++) s.Commander[i] += 5;
            s.GeneralSkillStoneCount += 5;
            return Json.D("money", s.Gold);
        }

        object AddUserGeneral(JsonData p)
        {
            int count = Json.Int(p, "addCount");
            if (count < 1) throw new GameFail("bad addCount");
            General g = s.AddGeneral(Json.Int(p, "generalId"), count);
            return Json.D("generalId", g.Id, "count", g.Count);
        }

        object SuperCode(JsonData p)
        {
            if (Json.Str(p, "code") != PlayerState.SuperCodeText) throw new GameFail("invalid code");
            var drops = new List<Dictionary<string, object>> { PlayerState.Drop(2, PlayerState.Money, 10000) };
            for (int i = 0; i < 5; i++) drops.Add(PlayerState.Drop(2, PlayerState.Tips1 + i, 10));
            return Json.D("dropList", s.Give(drops));
        }

        // ---- LevelService ----

        Dictionary<int, int> Scores(int type) { return type == 1 ? s.StoryScores : s.LieZhuanScores; }

        bool Won(int type, int section, int level, int difficulty)
        {
            return Scores(type).ContainsKey(PlayerState.LevelId(section, level, difficulty));
        }

        object EnterLevel(JsonData p, int type)
        {
            int section = Json.Int(p, "section"), level = Json.Int(p, "level"), difficulty = Json.Int(p, "difficulty");
            if (section < 1 || section > 99 || level < 1 || level > 99 || difficulty < 1 || difficulty > 3)
                throw new GameFail("unknown level");
            if (type == 2 && section > s.UnlockedSections()) throw new GameFail("section locked");
            bool all = type == 1 ? s.AllStory : s.AllLieZhuan;
            if (level > 1 && !all && !Won(type, section, level - 1, difficulty)) throw new GameFail("level locked");
            if (s.Physical < PlayerState.StageCost) throw new GameFail("not enough stamina");
            s.Physical -= PlayerState.StageCost;
            s.Progress(4);
            LevelLog log = s.NewLog(type, section, level, difficulty);
            return Json.D("levelLogInfo", Json.D("levelLogId", log.Id, "spendPhysical", PlayerState.StageCost, "levelId", log.LevelId));
        }

        object FinishLevel(JsonData p)
        {
            if (!s.Logs.TryGetValue(Json.Str(p, "levelLogId"), out LevelLog log)) throw new GameFail("unknown levelLogId");
            if (log.Finished) throw new GameFail("level already finished");
            log.Finished = true;
            if (Json.Int(p, "isFinishLevel") != 1)
            {
                int back = PlayerState.StageCost / 2;
                s.Physical += back;
                return Json.D("levelInfo", Json.D("levelLogId", log.Id, "recoverPhysical", back));
            }
            bool story = Json.Has(p, "storyCondition");
            Dictionary<int, int> scores = Scores(log.Type);
            int score = log.Type == 1 ? PlayerState.Stars(log.LevelId, Json.Has(p, "step") ? Json.Int(p, "step") : 0) : 1;
            scores[log.LevelId] = Math.Max(score, scores.TryGetValue(log.LevelId, out int old) ? old : 0);
            if (log.Type == 1) s.LastLevelId = Math.Max(s.LastLevelId, log.LevelId);
            s.Progress(log.Type == 1 ? 1 : 3);

            log.Reward = new List<Dictionary<string, object>> { PlayerState.Drop(2, PlayerState.Money, 200) };
            s.LastWin = log;
            var reward = Json.D("dropList", s.Give(log.Reward));
            var up = s.AddExp(PlayerState.WinExp);
            if (up != null) reward["updateLevelInfo"] = up;
            var info = Json.D("levelLogId", log.Id, "score", score, "reward", reward);
            if (story)
                info["storyReward"] = Json.D("dropList", s.Give(new List<Dictionary<string, object>> { PlayerState.Drop(1, 4, 1) }));
            return Json.D("levelInfo", info);
        }

        object ReceiveUserDoubleReward(JsonData p)
        {
            LevelLog log = s.LastWin;
            if (log == null || log.Doubled) throw new GameFail("no reward to double");
            log.Doubled = true;
            return Json.D("dropList", s.Give(log.Reward));
        }

        object GetScoreRewards(JsonData p)
        {
            int type = Json.Has(p, "type") && Json.Int(p, "type") != 0 ? 1 : 0;
            int total = s.Total(type == 0 ? s.StoryScores : s.LieZhuanScores);
            var list = PlayerState.ScoreRewards.Where(r => r.Type == type).ToList();
            return Json.D("totalScore", total,
                "scoreRewardList", list.Select(r => Json.D("scoreRewardId", r.Id, "score", r.Score, "desc", r.Desc)).ToList(),
                "scoreRewardOpenedList", list.Where(r => total >= r.Score && !s.TakenRewards.Contains(r.Id))
                    .Select(r => Json.D("scoreRewardId", r.Id)).ToList(),
                "scoreRewardGettedList", list.Where(r => s.TakenRewards.Contains(r.Id)).Select(r => Json.D("scoreRewardId", r.Id)).ToList());
        }

        object ReceiveScoreReward(JsonData p, int type)
        {
            string id = Json.Str(p, "scoreRewardId");
            ScoreReward r = PlayerState.ScoreRewards.FirstOrDefault(x => x.Id == id && x.Type == type);
            if (r == null) throw new GameFail("unknown scoreRewardId");
            if (s.TakenRewards.Contains(id)) throw new GameFail("already claimed");
            if (s.Total(type == 0 ? s.StoryScores : s.LieZhuanScores) < r.Score) throw new GameFail("score not reached");
            s.TakenRewards.Add(id);
            return Json.D("dropList", s.Give(PlayerState.ParseDrops(r.Desc)));
        }

        object LieZhuanLoadSectionList(JsonData p)
        {
            int difficulty = Json.Int(p, "difficulty");
            if (difficulty < 1 || difficulty > 3) throw new GameFail("unknown difficulty");
            var list = Enumerable.Range(1, s.UnlockedSections()).Select(i => Json.D("section", i)).ToList();
            return Json.D("difficulty", difficulty, "sectionList", list);
        }

        object LieZhuanEnterSection(JsonData p)
        {
            int section = Json.Int(p, "section");
            if (section < 1 || section > s.UnlockedSections()) throw new GameFail("section locked");
            s.LastSection = section;
            return Json.D("section", section);
        }

        /// <summary>The open stages: won ones with their score, then the next one without a score.</summary>
        object LieZhuanGetLevelList(JsonData p)
        {
            int section = Json.Int(p, "section"), difficulty = Json.Int(p, "difficulty");
            if (section < 1 || section > s.UnlockedSections()) throw new GameFail("section locked");
            if (difficulty < 1 || difficulty > 3) throw new GameFail("unknown difficulty");
            int open = 1;
            while (Won(2, section, open, difficulty)) open++;
            if (s.AllLieZhuan) open = Math.Max(open, PlayerState.LieZhuanStages);
            var list = new List<object>();
            for (int l = 1; l <= open; l++)
            {
                int id = PlayerState.LevelId(section, l, difficulty);
                var e = Json.D("level", id);
                if (s.LieZhuanScores.TryGetValue(id, out int score)) e["score"] = score;
                list.Add(e);
            }
            return Json.D("levelList", list);
        }

        // ---- WujiangService ----

        object GetUserGeneralList(JsonData p)
        {
            var list = s.Generals.Values.OrderBy(g => g.Id).Select(g => Json.D("generalId", g.Id, "level", g.Level,
                "count", g.Count, "quality", g.Quality, "camp", g.Camp, "position", g.Position)).ToList();
            return Json.D("generalPositionCount", s.GeneralPositionCount, "userGeneralList", list);
        }

        object GetUserGeneralIdList(JsonData p)
        {
            var list = s.Generals.Values.OrderBy(g => g.Id).Select(g => Json.D("generalId", g.Id, "level", g.Level)).ToList();
            return Json.D("userGeneralIdList", list);
        }

        General Owned(JsonData p)
        {
            if (!s.Generals.TryGetValue(Json.Int(p, "generalId"), out General g)) throw new GameFail("general not owned");
            return g;
        }

        object UpdateUserGeneralOnBattle(JsonData p)
        {
            General g = Owned(p);
            int position = Json.Int(p, "position");
            if (position < 1 || position > s.GeneralPositionCount) throw new GameFail("position locked");
            foreach (General other in s.Generals.Values)
                if (other.Position == position) other.Position = 0;
            g.Position = position;
            if (g.Id == PlayerState.TaskGeneralId) s.Progress(2);
            return Json.D("generalId", g.Id, "position", position);
        }

        object OffUserGeneralOnBattle(JsonData p)
        {
            General g = Owned(p);
            if (g.Position == 0) throw new GameFail("general not on battle");
            g.Position = 0;
            return Json.D("generalId", g.Id);
        }

        /// <summary>One level up for the shards of the cost table; count holds the general itself and its shards.</summary>
        object UpgradeUserGeneral(JsonData p)
        {
            General g = Owned(p);
            int cost = PlayerState.UpgradeCost(g.Level, g.Quality);
            if (g.Count - 1 < cost) throw new GameFail("not enough shards");
            g.Count -= cost;
            g.Level++;
            return Json.D("generalId", g.Id, "level", g.Level, "count", g.Count, "quality", g.Quality, "camp", g.Camp);
        }

        // ---- JishiService ----

        object GetMarket(JsonData p)
        {
            var watch = Enumerable.Range(0, 6).Select(i => Json.D("id", i + 1, "count", s.FreeWatched[i])).ToList();
            var bought = Enumerable.Range(0, 6).Select(i => Json.D("generalId", PlayerState.GeneralGoods[i][0], "count", s.GeneralBought[i])).ToList();
            var free = Enumerable.Range(0, 6).Select(i =>
            {
                int[] g = PlayerState.FreeGoods[i];
                return Json.D("id", i + 1, "des", "免費領取 x" + g[1], "watchTime", PlayerState.FreeWatchTimes, "type", g[0],
                    "dropDes", g[0] + ":" + g[1]);
            }).ToList();
            var generals = PlayerState.GeneralGoods.Select(g => Json.D("generalId", g[0], "price", g[1], "count", g[2])).ToList();
            return Json.D("marketUserLog", Json.D("watchTimeList", watch, "buyTimeList", bought),
                "lastestMarketLog", Json.D("marketLogId", s.DayLogId(), "freeAreaInfo", free, "dropGeneralList", generals));
        }

        void CheckMarketLog(JsonData p)
        {
            if (Json.Str(p, "marketLogId") != s.DayLogId()) throw new GameFail("unknown marketLogId");
        }

        object BuyMarketFreeAreaInfo(JsonData p)
        {
            CheckMarketLog(p);
            int id = Json.Int(p, "id");
            if (id < 1 || id > 6) throw new GameFail("unknown goods");
            if (s.FreeWatched[id - 1] >= PlayerState.FreeWatchTimes) throw new GameFail("free count used up");
            s.FreeWatched[id - 1]++;
            s.Progress(5);
            int[] g = PlayerState.FreeGoods[id - 1];
            return Json.D("dropList", s.Give(new List<Dictionary<string, object>> { PlayerState.Drop(2, g[0], g[1]) }));
        }

        object BuyMarketGeneralAreaInfo(JsonData p)
        {
            CheckMarketLog(p);
            int generalId = Json.Int(p, "generalId");
            int i = Array.FindIndex(PlayerState.GeneralGoods, g => g[0] == generalId);
            if (i < 0) throw new GameFail("unknown goods");
            if (s.GeneralBought[i] > 0) throw new GameFail("sold out");
            int[] goods = PlayerState.GeneralGoods[i];
            if (s.Gold < goods[1]) throw new GameFail("not enough money");
            s.Gold -= goods[1];
            s.GeneralBought[i]++;
            s.Progress(6);
            return Json.D("dropList", s.Give(new List<Dictionary<string, object>> { PlayerState.Drop(1, generalId, goods[2]) }));
        }
    }
}
