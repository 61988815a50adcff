using System.Collections.Generic;
using Coffee.UIEffects;
using DG.Tweening;
using Jump.Service;
using Jump.Tool;
using LitJson;
using UIFrameWork;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The biography (LieZhuan) part of the battle screen: the player's line-up against the robot's
/// side on a 7×7 board. Each turn gives the side TurnPower moves; jumps give anger, which pays for
/// the generals' skills; soldiers are recruited for Power; a raid marks an enemy that may be jumped
/// again. LieZhuanConfig layout: Hero "tile|tile|..." for the line-up generals in order, Enemy
/// "tile:LieZhuanSoldierConfig Id|...". Tile Ids count the cells from 1, row by row.
/// </summary>
public partial class War_Panel
{
    /// <summary>Power a side gets at the start of its turn.</summary>
    public const int TurnPower = 3;

    private Text PowerText;
    private GameObject ZhaoCard;
    private bool pkOver;
    private int round;

    void AwakePK()
    {
        AllPKPlayButton = Get<Transform>("AllPKPlayButton").gameObject;
        PKPass = Get<Button>("PKPass");
        PKshu = Get<Button>("PKshu");
        PKshuEffect = Get<PixelBoDong>("PKshuEffect");
        PKshuNum = Get<Text>("PKshuNum");
        PKzhao = Get<Button>("PKzhao");
        QiXiOpen = Get<Button>("QiXiOpen");
        PowerText = Get<Text>("PowerText");
        RoundText = Get<Text>("RoundText");
        PassEffect = Get<Image>("PassEffect");
        PassEffectText = Get<Text>("PassEffectText");

        QiXiBG = Get<Transform>("QiXiBG").gameObject;
        QiXiTips = Get<Text>("QiXiTips");
        QiXiClose = Get<Button>("QiXiClose");

        ZhaoBG = Get<Transform>("ZhaoBG").gameObject;
        ZhaoSoldierView = Get<ScrollRect>("ZhaoSoldierView");
        ZhaoSelect = Get<Transform>("ZhaoSelect").gameObject;
        ZhaoBG_Btn = Get<Button>("ZhaoBG_Btn");
        Zhaofangqi = Get<Button>("Zhaofangqi");
        chessMove = Get<ChessMove>("ZhaoCard");
        ZhaoCard = chessMove.gameObject;

        ShuBG = Get<Transform>("ShuBG").gameObject;
        ShuSoldierView = Get<ScrollRect>("ShuSoldierView");
        ShuBG_Btn = Get<Button>("ShuBG_Btn");

        JiNengBG = Get<Transform>("JiNengBG").gameObject;
        JiNengBG_AllSelect = Get<Transform>("JiNengBG_AllSelect").gameObject;
        JiNengBG_Text = Get<Text>("JiNengBG_Text");
        JiNengClose_Btn = Get<Button>("JiNengClose_Btn");
        JiNengSure_Btn = Get<Button>("JiNengSure_Btn");

        LiHui = Get<Transform>("LiHui");
        LiHuiBG = Get<UIDissolve>("LiHuiBG");
        LiHuiImage = Get<Image>("LiHuiImage");
        LiHuiNameBG = Get<Image>("LiHuiNameBG");
        LiHuiName = Get<Text>("LiHuiName");

        WuJiangTips = Get<Image>("WuJiangTips");
        WuJiangTipsName = Get<Text>("WuJiangTipsName");
        WuJiangTipsHP = Get<Text>("WuJiangTipsHP");
        WuJiangTipsAttack = Get<Text>("WuJiangTipsAttack");
        WuJiangTipsAttackAdd = Get<Text>("WuJiangTipsAttackAdd");
        SoldierTips = Get<Image>("SoldierTips");
        SoldierTipsName = Get<Text>("SoldierTipsName");
        SoldierTipsHP = Get<Text>("SoldierTipsHP");
        SoldierTipsAttack = Get<Text>("SoldierTipsAttack");
        SoldierTipsAttackAdd = Get<Text>("SoldierTipsAttackAdd");

        PKPass.onClick.AddListener(() =>
        {
            if (!CanAct())
                return;
            MusicManager.instance.playEffect("touch");
            onPass();
        });
        PKshu.onClick.AddListener(OpenShu);
        ShuBG_Btn.onClick.AddListener(() => ShuBG.SetActive(false));
        JiNengClose_Btn.onClick.AddListener(() => EventCenter.Broadcast(eEventType.JINNENG_GIVEUP));
        JiNengSure_Btn.onClick.AddListener(() => EventCenter.Broadcast(eEventType.JINNENG_SURE));
        PKzhao.onClick.AddListener(OpenZhao);
        ZhaoBG_Btn.onClick.AddListener(() =>
        {
            ZhaoBG.SetActive(false);
            isZhaomu = true;
            UIManager.instance.ShowTips("請選擇空白位置招募棋子");
        });
        Zhaofangqi.onClick.AddListener(() =>
        {
            ZhaoBG.SetActive(false);
            isZhaomu = false;
        });
        QiXiOpen.onClick.AddListener(() =>
        {
            if (!CanAct())
                return;
            isQiXiChange = true;
            UIManager.instance.ShowTips("請選擇敵方棋子作為奇襲目標");
        });
        QiXiClose.onClick.AddListener(onQiXiClose);

        EventCenter.AddListener<LieZhuanConfig, int>(eEventType.LIEZHUANGAME_INFO, OnLieZhuanInfo);
    }

    /// <summary>Shows the biography controls (pk) or the story ones.</summary>
    void SetPKMode(bool pk)
    {
        AllPKPlayButton.SetActive(pk);
        BuNum.gameObject.SetActive(!pk);
        Jin.gameObject.SetActive(!pk);
        Gua.gameObject.SetActive(!pk);
        MissionOpen.gameObject.SetActive(!pk);
        QiXiBG.SetActive(false);
        ZhaoBG.SetActive(false);
        ShuBG.SetActive(false);
        JiNengBG.SetActive(false);
        LiHui.gameObject.SetActive(false);
        WuJiangTips.gameObject.SetActive(false);
        SoldierTips.gameObject.SetActive(false);
        if (NowJineng != null)
            Destroy(NowJineng.gameObject);
        NowJineng = null;
        isZhaomu = false;
        isQiXiChange = false;
    }

    /// <summary>
    /// Builds a biography stage: the line-up generals (War_Data.ShangZhenList) on the stage's Hero
    /// tiles, the enemy pieces of its Enemy column, and the two sides; the player moves first.
    /// </summary>
    void OnLieZhuanInfo(LieZhuanConfig config, int index)
    {
        War_Data wd = Singleton<War_Data>.Instance;
        ResetBattle();
        SetPKMode(true);
        wd.gameType = GameType.LIEZHUAN_PLAY;
        NowLieZhuanConfig = config;
        wd.NowStep = 0;
        wd.NowStepMax = 0;

        Player player = new Player();
        player.MyColor = Color_Table.GetColor("#3c8cdc");
        player.Power = TurnPower;
        Player robot = new Player();
        robot.MyColor = Color_Table.GetColor("#dc3c3c");
        robot.Power = 0;
        wd.PlayerList = new List<Player> { player, robot };
        wd.PlayerIndex = 0;
        wd.Now_Player = player;
        wd.MaxAnger = 100;
        wd.JumpAnger = 20;
        wd.JumpCampAnger = 10;
        wd.MaxSoldier = 3;
        wd.UseJiNengNum = 0;
        wd.SoldierKill = new int[0];
        wd.MapAttackList.Clear();
        wd.IconPos = new Vector3[] { new Vector3(-6, 0, 0), new Vector3(6, 0, 0), new Vector3(0, 6, 0) };
        if (robotManager == null)
            robotManager = gameObject.AddComponent<RobotManager>();
        robotManager.wujiangMoveIndex = 0;
        BuildBoard(0, "");

        string[] heroTiles = Entries(config.Hero);
        // The generals take the stage's hero tiles in line-up slot order.
        int placed = 0;
        foreach (int heroId in wd.ShangZhenIndex)
        {
            HeroData hero = wd.ShangZhenList.Find(a => a.Id == heroId);
            if (hero != null && placed < heroTiles.Length)
                CreateGeneral(hero, TileById(heroTiles[placed++]), player);
        }
        foreach (string entry in Entries(config.Enemy))
        {
            string[] data = entry.Split(':');
            CreateEnemy(GameConfigDataBase.GetConfigData<LieZhuanSoldierConfig>(data[1]), TileById(data[0]), robot);
        }

        pkOver = false;
        round = 1;
        StoryName.text = config.Name;
        BackKuang.SetActive(false);
        HelpTips.gameObject.SetActive(false);
        SilkBag.SetActive(false);
        AllMask.SetActive(false);
        MissionKuang.gameObject.SetActive(false);
        ChessDataKuang.gameObject.SetActive(false);
        TipBG.gameObject.SetActive(false);
        Talk_ALL.gameObject.SetActive(false);
        Newbie.gameObject.SetActive(false);
        Combo.gameObject.SetActive(false);
        ShowTurn();
        // The level-3 biography guide (node "LieZhuan", from the level-up card) carries on here.
        if (Global_Data.Instance.NowNewBie.StartsWith("LieZhuan"))
            isNewHand("LieZhuan_War");
    }

    /// <summary>A piece of owner on mb, in the owner's colour, with the Map/Chess look.</summary>
    Chess CreatePKChess(Map_Button mb, Player owner, string name, float attack, float hp, string skillId)
    {
        Chess chess = NewChess(mb, owner, name, name, attack, hp);
        chess.CampColor.color = owner.MyColor;
        chess.SkillIds = skillId;
        if (!string.IsNullOrEmpty(skillId))
            chess.myJiNeng = GameConfigDataBase.GetConfigData<JiNengConfig>(skillId);
        chess.SetOver(false);
        Singleton<War_Data>.Instance.ChessList.Add(chess);
        return chess;
    }

    /// <summary>A line-up general with the stats and skill of its HeroConfig row.</summary>
    Chess CreateGeneral(HeroData hero, Map_Button mb, Player owner)
    {
        HeroConfig config = GameConfigDataBase.GetConfigData<HeroConfig>(hero.Id.ToString());
        Chess chess = CreatePKChess(mb, owner, config.name, config.baseAttack, config.baseHp, config.skillIds);
        chess.Id = hero.Id;
        chess.Camp = hero.camp;
        chess.Icon = config.icon;
        chess.criticalStrikeRate = config.criticalStrikeRate;
        chess.antiStrikeRate = config.antiStrikeRate;
        chess.continuityHurt = config.continuityHurt;
        chess.criticalHurtRate = config.criticalHurtRate;
        return chess;
    }

    /// <summary>An enemy general or soldier from its LieZhuanSoldierConfig row.</summary>
    Chess CreateEnemy(LieZhuanSoldierConfig config, Map_Button mb, Player owner)
    {
        Chess chess = CreatePKChess(mb, owner, config.Name, config.baseAttack, config.baseHp, config.skillIds);
        chess.Id = config.Id;
        chess.Camp = config.camp;
        chess.isSoldier = config.isSoldier == 1;
        chess.criticalStrikeRate = config.criticalStrikeRate;
        chess.antiStrikeRate = config.antiStrikeRate;
        chess.continuityHurt = config.continuityHurt;
        chess.criticalHurtRate = config.criticalHurtRate;
        return chess;
    }

    /// <summary>The player may act: own turn, no skill running, no move playing, not over.</summary>
    bool CanAct()
    {
        War_Data wd = Singleton<War_Data>.Instance;
        return !pkOver && wd.PlayerIndex == 0 && NowJineng == null && !wd.MapLock;
    }

    /// <summary>
    /// Ends the current side's turn: cool-downs and this turn's bonuses of its pieces run down,
    /// piece and tile buffs age by a half-turn, its moves are cleared and its Power drops to 0 (a
    /// skill such as JiNeng_11 may lower it further); the other side then adds TurnPower.
    /// </summary>
    public void onPass()
    {
        War_Data wd = Singleton<War_Data>.Instance;
        if (pkOver)
            return;
        Player ended = wd.Now_Player;
        isZhaomu = false;
        isQiXiChange = false;
        ZhaoBG.SetActive(false);
        ShuBG.SetActive(false);
        if (QiXiBG.activeSelf)
            onQiXiClose();
        foreach (Chess chess in wd.ChessList.ToArray())
        {
            if (chess.myLord == ended)
            {
                chess.JiNengCDindex = Mathf.Max(0, chess.JiNengCDindex - 1);
                chess.Linshi_gongji = 0;
                chess.Linshi_mianshang = 0;
                chess.Linshi_baoji = 0;
            }
            chess.SetOver(false);
            foreach (Buff buff in chess.BuffList.ToArray())
                buff.UpdataLife();
        }
        foreach (Map_Button mb in wd.Map_ButtonList)
            foreach (Buff buff in mb.BuffList.ToArray())
                buff.UpdataLife();
        ended.ClearData();
        ended.Power = 0;
        wd.PlayerIndex = (wd.PlayerIndex + 1) % wd.PlayerList.Count;
        wd.Now_Player = wd.PlayerList[wd.PlayerIndex];
        wd.Now_Player.Power += TurnPower;
        if (wd.PlayerIndex == 0)
            round++;
        ShowTurn();
        StartCoroutine(ShowAni());
    }

    /// <summary>Round, whose turn it is, and the current side's anger.</summary>
    void ShowTurn()
    {
        War_Data wd = Singleton<War_Data>.Instance;
        RoundText.text = "第" + round + "回合";
        PassEffectText.text = wd.PlayerIndex == 0 ? "我方回合" : "敵方回合";
        PKshuNum.text = wd.Now_Player.Anger + "/" + (float)wd.MaxAnger;
        PKshuEffect.HPrecent = wd.Now_Player.Anger / (float)wd.MaxAnger;
    }

    /// <summary>
    /// A side without pieces has lost. The result goes to the server and the player returns to the
    /// biography screen.
    /// </summary>
    bool isPKOver()
    {
        War_Data wd = Singleton<War_Data>.Instance;
        if (pkOver)
            return true;
        bool playerLeft = wd.ChessList.Exists(a => a.myLord == wd.PlayerList[0]);
        bool robotLeft = wd.ChessList.Exists(a => a.myLord == wd.PlayerList[1]);
        if (playerLeft && robotLeft)
            return false;
        pkOver = true;
        bool win = playerLeft;
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("levelLogId", wd.liezhuanLogId);
        parameters.Add("time", (int)wd.LevelGameTime);
        parameters.Add("isFinishLevel", win ? 1 : 0);
        LevelService.finishLevel(this, parameters, delegate (object obj)
        {
            // The reply is credited as the story's result screen credits it: stamina given back,
            // drops, and the level-up card.
            JsonData info = "success" == CommonUtil.getStatus(obj) ? ((JsonData)obj)["data"]["levelInfo"] : null;
            if (info != null && CommonUtil.hasKey(info, "recoverPhysical"))
                Global_Data.Instance.physical += int.Parse(info["recoverPhysical"].ToString());
            JsonData reward = info != null && CommonUtil.hasKey(info, "reward") ? info["reward"] : null;
            for (int i = 0; reward != null && i < reward["dropList"].Count; i++)
                Global_Data.Instance.AddResource(reward["dropList"][i]);
            UIManager.instance.ShowUIasy("LieZhuan_Panel", delegate (string str)
            {
                EventCenter.Broadcast(eEventType.ON_UPDATE, "LieZhuan_Panel", "War_Panel");
                UIManager.instance.ShowTips(win ? "列傳勝利" : "列傳失敗");
                if (reward != null && CommonUtil.hasKey(reward, "updateLevelInfo") && CommonUtil.hasKey(reward["updateLevelInfo"], "upgradeLevelReward")
                    && reward["updateLevelInfo"]["upgradeLevelReward"]["dropList"].Count > 0)
                {
                    UIManager.instance.ShowUI("LevelUp_PopUp", null);
                    EventCenter.Broadcast(eEventType.LEVEL_UP, reward["updateLevelInfo"]);
                }
            }, "War_Panel");
        });
        return true;
    }

    /// <summary>Ends the raid: no target, QiXiBG off.</summary>
    void onQiXiClose()
    {
        War_Data wd = Singleton<War_Data>.Instance;
        wd.QiXiMapButton = null;
        isQiXiChange = false;
        QiXiBG.SetActive(false);
        wd.Now_Player.QiXiAttackList.Clear();
    }

    /// <summary>
    /// The raid target: until it falls or the raid closes, jumps are counted apart from the turn's
    /// other jumps, so pieces already jumped this turn can be jumped again (no anger is gained).
    /// </summary>
    public void onSureQiXi(Map_Button enemyTile)
    {
        War_Data wd = Singleton<War_Data>.Instance;
        isQiXiChange = false;
        wd.QiXiMapButton = enemyTile;
        wd.Now_Player.QiXiAttackList.Clear();
        wd.Now_Player.Now_MapButton = null;
        wd.Now_Player.Last_MapButton = null;
        QiXiBG.SetActive(true);
        QiXiTips.text = "奇襲目標：" + enemyTile.chess.NPC_All_Name;
    }

    /// <summary>The skill list: the current side's generals that carry a skill.</summary>
    void OpenShu()
    {
        if (!CanAct())
            return;
        MusicManager.instance.playEffect("touch");
        War_Data wd = Singleton<War_Data>.Instance;
        Transform content = ShuSoldierView.content;
        for (int i = content.childCount - 1; i > 0; i--)
            DestroyImmediate(content.GetChild(i).gameObject);
        List<Chess> generals = wd.ChessList.FindAll(a => a.myLord == wd.Now_Player && !a.isSoldier && a.myJiNeng != null);
        for (int i = 0; i < generals.Count; i++)
        {
            Chess chess = generals[i];
            GameObject row = Instantiate(content.GetChild(0).gameObject, content);
            row.name = i.ToString();
            row.transform.GetChild(0).GetComponent<Text>().text = chess.NPC_All_Name;
            row.transform.GetChild(1).GetComponent<Text>().text = chess.myJiNeng.Name + "  怒氣" + chess.myJiNeng.Power + (chess.JiNengCDindex > 0 ? "  冷卻" + chess.JiNengCDindex : "");
            row.GetComponent<Button>().onClick.AddListener(() => UseShu(chess));
            row.SetActive(true);
        }
        ShuBG.SetActive(true);
    }

    /// <summary>Starts a general's skill when the side's anger and the skill's cool-down allow.</summary>
    void UseShu(Chess chess)
    {
        War_Data wd = Singleton<War_Data>.Instance;
        if (!CanAct())
            return;
        if (wd.Now_Player.Anger < chess.myJiNeng.Power)
        {
            MusicManager.instance.playEffect("nofang");
            UIManager.instance.ShowTips("怒氣不足");
            return;
        }
        if (chess.JiNengCDindex > 0)
        {
            MusicManager.instance.playEffect("nofang");
            UIManager.instance.ShowTips("技能冷卻中，還需" + chess.JiNengCDindex + "回合");
            return;
        }
        ShuBG.SetActive(false);
        isZhaomu = false;
        isQiXiChange = false;
        wd.Now_Player.Now_MapButton = null;
        wd.Now_Player.Last_MapButton = null;
        NowJineng = JiNengFactory.Create(chess.myJiNeng, chess);
        NowJineng.UseJiNeng();
    }

    /// <summary>The recruit panel, with the player's soldiers from the server.</summary>
    void OpenZhao()
    {
        if (!CanAct())
            return;
        MusicManager.instance.playEffect("touch");
        WujiangService.getUserSoldierList(this, null, delegate (object obj)
        {
            if ("success" != CommonUtil.getStatus(obj))
                return;
            War_Data wd = Singleton<War_Data>.Instance;
            JsonData list = ((JsonData)obj)["data"]["userSoldierList"];
            wd.ISoldierList.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                SoldierData soldier = new SoldierData();
                soldier.Init(list[i]);
                wd.ISoldierList.Add(soldier);
                if (soldier.Id > wd.SoldierKill.Length)
                    System.Array.Resize(ref wd.SoldierKill, soldier.Id);
            }
            Transform content = ZhaoSoldierView.content;
            for (int i = content.childCount - 1; i > 0; i--)
                DestroyImmediate(content.GetChild(i).gameObject);
            foreach (SoldierData soldier in wd.ISoldierList)
            {
                SoldierData s = soldier;
                GameObject row = Instantiate(content.GetChild(0).gameObject, content);
                row.name = s.Id.ToString();
                row.transform.GetChild(0).GetComponent<Text>().text = s.name;
                row.transform.GetChild(1).GetComponent<Text>().text = "攻擊 " + s.baseAttack + "  生命 " + s.baseHp;
                row.GetComponent<Button>().onClick.AddListener(() => SelectSoldier(s, row.transform));
                row.SetActive(true);
            }
            ZhaoSelect.SetActive(false);
            ZhaoCard.SetActive(false);
            ZhaoBG_Btn.gameObject.SetActive(false);
            ZhaoBG.SetActive(true);
        });
    }

    /// <summary>Picks the soldier to recruit; its card can be dragged onto the board.</summary>
    void SelectSoldier(SoldierData soldier, Transform row)
    {
        zhaoSoldierIndex = soldier.Id;
        ZhaoCard.SetActive(true);
        ZhaoSelect.SetActive(true);
        ZhaoSelect.transform.position = row.position;
        ZhaoBG_Btn.gameObject.SetActive(true);
        chessMove.Id = soldier.Id;
        chessMove.Camp = soldier.camp;
        chessMove.NPC_Name.text = soldier.name;
        chessMove.baseHp = soldier.baseHp;
        chessMove.NPC_Quan.color = Singleton<War_Data>.Instance.Now_Player.MyColor;
    }

    /// <summary>
    /// Recruits soldier soldierId of ISoldierList for owner on the empty tile mb, for one Power,
    /// while owner has fewer than MaxSoldier soldiers on the board.
    /// </summary>
    public Chess CreateOnePKChess(string soldierId, Map_Button mb, Player owner, bool recruit)
    {
        War_Data wd = Singleton<War_Data>.Instance;
        SoldierData soldier = wd.ISoldierList.Find(a => a.Id.ToString() == soldierId);
        if (owner.Power < 1)
        {
            isZhaomu = false;
            UIManager.instance.ShowTips("行動力不足");
            return null;
        }
        if (wd.ChessList.FindAll(a => a.myLord == owner && a.isSoldier).Count >= wd.MaxSoldier)
        {
            isZhaomu = false;
            UIManager.instance.ShowTips("場上己方士兵不能超過" + wd.MaxSoldier + "只");
            return null;
        }
        if (soldier == null || mb.Id <= 0 || mb.HaveChess())
            return null;
        Chess chess = CreatePKChess(mb, owner, soldier.name, soldier.baseAttack, soldier.baseHp, soldier.skillIds);
        chess.Id = soldier.Id;
        chess.Camp = soldier.camp;
        chess.Icon = soldier.icon;
        chess.isSoldier = true;
        chess.criticalStrikeRate = soldier.criticalStrikeRate;
        chess.antiStrikeRate = soldier.antiStrikeRate;
        chess.continuityHurt = soldier.continuityHurt;
        chess.finalInjuryFree = soldier.finalInjuryFree;
        chess.criticalHurtRate = soldier.criticalHurtRate;
        owner.Power--;
        isZhaomu = false;
        ZhaoBG.SetActive(false);
        owner.Now_MapButton = null;
        owner.Last_MapButton = null;
        GameObject lockEffect = Instantiate(ResourcesMgr.Get_Prefab("EffectPrefabs/Lock"), StoryPlay.transform);
        lockEffect.transform.position = mb.transform.position;
        Destroy(lockEffect, 1);
        StartCoroutine(ShowAni());
        return chess;
    }

    /// <summary>A soldier card dropped on mb (ChessMove has checked Power, the count and the tile).</summary>
    public void CreateOnePKChessMove(ChessMove card, Map_Button mb, Player owner)
    {
        CreateOnePKChess(card.Id.ToString(), mb, owner, false);
    }

    /// <summary>count sparks fly from pos into the anger gauge.</summary>
    public void CreateAddAngerEffect(int count, Vector3 pos)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject spark = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/AngerEffect"), StoryPlay.transform);
            spark.transform.position = pos;
            spark.transform.DOMove(PKshuEffect.transform.position, 0.5f).SetDelay(0.1f * i).OnComplete(() => Destroy(spark));
        }
    }
}
