/*
 * Builds and runs the story level on the battle screen. Awake finds each widget by name, wires the
 * buttons and subscribes OnGameInfo to GAME_INFO. OnGameInfo then clears the last level with
 * ResetBattle, lays the board with BuildBoard, places pieces and traps through the factories,
 * loads the conditions and either plays the opening talk or starts a guide. During play, the
 * shared War_Data singleton carries the board, pieces, steps and conditions between these methods
 * and the rest of War_Panel. The silk bag, tips, talk and guide handlers work on that same state.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UIFrameWork;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The story part of the battle screen: builds a level from its SectionConfig row and answers the
/// screen's own controls. Map_Button plays the moves and ShowAni settles them.
/// SectionConfig layout: Map_Type 0 (7×7) or 2 (9×9); Map one digit a cell, row by row ('.'
/// between rows may be left in; 3 = no cell, empty = all cells); Chess "tile:chessId[:talkIds]|...";
/// MapBuff "tile:type[:whoCan[:direction]]|..." with '#' before each later stage (type 7 traps
/// open them); ConditionFinish and StoryCondition "kind:data:text|..."; ThreeStar "a|b"; Talk and
/// FinishTalk talk ids "1.2.3". Tile Ids count the cells from 1, row by row.
/// </summary>
public partial class War_Panel
{
    /// <summary>The silk bag in use: -1 none, 0 any piece, 1 an immovable piece.</summary>
    public int UseSilkBagIndex = -1;
    public RobotManager robotManager;
    /// <summary>The challenge rows of the mission panel; child 0 of each shows the progress.</summary>
    public List<Transform> TiaoZhanInfoText = new List<Transform>();

    /// <summary>
    /// The template tile, child 0 of MayUI, is copied once per cell by BuildBoard; ResetBattle
    /// starts deleting at child 1 so this template survives every level.
    /// </summary>
    private Transform Tile;

    void Awake()
    {
        currentUIType.type = UIFormType.Normal;
        currentUIType.mode = UIFormShowMode.Normal;
        currentUIType.lucenyType = UIFormLucenyType.Lucency;
        // Registers this panel in War_Data before any level is built, so code that reaches the
        // panel through War_Data finds it.
        Singleton<War_Data>.Instance.WP = this;

        StoryPlay = Get<Transform>("StoryPlay").gameObject;
        MayUI = Get<Transform>("MayUI");
        Tile = MayUI.GetChild(0);
        AllChess = Get<Transform>("AllChess").gameObject;
        StoryName = Get<Text>("StoryName");
        BuNum = Get<Text>("BuNum");
        TextEffectPos = Get<Transform>("TextEffectPos");
        Combo = Get<Combo>("Combo");
        Toggle1 = Get<Toggle>("Toggle1");
        Toggle2 = Get<Toggle>("Toggle2");

        Back = Get<Button>("Back");
        BackKuang = Get<Transform>("BackKuang").gameObject;
        NoBack = Get<Button>("NoBack");
        YesBack = Get<Button>("YesBack");
        Back.onClick.AddListener(() => { MusicManager.instance.playEffect("touch"); BackKuang.SetActive(true); });
        NoBack.onClick.AddListener(() => { MusicManager.instance.playEffect("touch"); BackKuang.SetActive(false); });
        YesBack.onClick.AddListener(() =>
        {
            MusicManager.instance.playEffect("touch");
            BackKuang.SetActive(false);
            // The broadcast runs in the callback, only once Main_Panel has been shown.
            UIManager.instance.ShowUIasy("Main_Panel", (str) =>
            {
                EventCenter.Broadcast(eEventType.ON_UPDATE, "Main_Panel", "War_Panel");
            }, "War_Panel");
        });

        Help = Get<Button>("Help");
        HelpTips = Get<Button>("HelpTips");
        Help.onClick.AddListener(() => { MusicManager.instance.playEffect("touch"); HelpTips.gameObject.SetActive(true); });
        HelpTips.onClick.AddListener(() => HelpTips.gameObject.SetActive(false));

        Jin = Get<Button>("Jin");
        SilkBag = Get<Transform>("SilkBag").gameObject;
        Use = Get<Transform>("Use").gameObject;
        SilkBagBack = Get<Button>("SilkBagBack");
        AllMask = Get<Transform>("AllMask").gameObject;
        SilkTips = Get<Text>("SilkTips");
        SilkBagMaskBack = Get<Button>("SilkBagMaskBack");
        Jin.onClick.AddListener(OpenSilkBag);
        SilkBagBack.onClick.AddListener(() => SilkBag.SetActive(false));
        for (int i = 0; i < Use.transform.childCount; i++)
        {
            // The lambda gets its own copy of i; capturing the loop variable itself would hand
            // every button the value it has after the loop ends.
            int index = i;
            Use.transform.GetChild(i).GetComponent<Button>().onClick.AddListener(() => ChooseSilkBag(index));
        }
        // Cancels a chosen bag before it is used: the mode is cleared and the mask hidden, and no
        // bag is spent.
        SilkBagMaskBack.onClick.AddListener(() =>
        {
            isSilking = false;
            UseSilkBagIndex = -1;
            AllMask.SetActive(false);
        });

        MissionOpen = Get<Button>("MissionOpen");
        MissionKuang = Get<Transform>("MissionKuang");
        GuanKaMissionBtn = Get<Button>("GuanKaMissionBtn");
        TiaoZhanMissionBtn = Get<Button>("TiaoZhanMissionBtn");
        GuangKaInfo = Get<Text>("GuangKaInfo");
        TiaoZhanInfo = Get<Transform>("TiaoZhanInfo");
        // Rows are taken in child order, so challenge condition i is always shown on child i.
        for (int i = 0; i < TiaoZhanInfo.childCount; i++)
            TiaoZhanInfoText.Add(TiaoZhanInfo.GetChild(i));
        Gua = Get<Button>("Gua");
        MissionOpen.onClick.AddListener(() => MissionKuang.gameObject.SetActive(!MissionKuang.gameObject.activeSelf));
        GuanKaMissionBtn.onClick.AddListener(() => ShowMission(false));
        TiaoZhanMissionBtn.onClick.AddListener(() => ShowMission(true));
        Gua.onClick.AddListener(() => ShowMission(true));

        ChessDataKuang = Get<Transform>("ChessDataKuang");
        ChessDataIcon = Get<Image>("ChessDataIcon");
        ChessDataTitle = Get<Text>("ChessDataTitle");
        ChessDataInfo = Get<Text>("ChessDataInfo");
        ChessDataName = Get<Text>("ChessDataName");
        ChessDataQuan = Get<Image>("ChessDataQuan");
        ChessDataQuanName = Get<Text>("ChessDataQuanName");

        TipBG = Get<Button>("TipBG");
        TipBG_Name = Get<Text>("TipBG_Name");
        TipBG_Icon = Get<Image>("TipBG_Icon");
        TipBG_Info1 = Get<Text>("TipBG_Info1");
        TipBG_Info2 = Get<Text>("TipBG_Info2");
        TipBG.onClick.AddListener(() => TipBG.gameObject.SetActive(false));

        Talk_ALL = Get<Button>("Talk_ALL");
        Talk_Kuang = Get<Transform>("Talk_Kuang");
        Talk_Npc = Get<Image>("Talk_Npc");
        Talk_Npc_Name = Get<Text>("Talk_Npc_Name");
        Talk_Npc_Talk = Get<Text>("Talk_Npc_Talk");
        Talk_NoNpc_Talk = Get<Text>("Talk_NoNpc_Talk");
        Talk_ALL.onClick.AddListener(OnTalkNext);

        Newbie = Get<GuideMask>("Newbie");
        Newbie.GetComponent<Button>().onClick.AddListener(() => onNewBie(true));

        // OnDestroy removes this listener again, so a destroyed panel is not called for the next
        // level.
        EventCenter.AddListener<SectionConfig, bool>(eEventType.GAME_INFO, OnGameInfo);
        AwakePK();
    }

    void OnDestroy()
    {
        EventCenter.RemoveListener<SectionConfig, bool>(eEventType.GAME_INFO, OnGameInfo);
        EventCenter.RemoveListener<LieZhuanConfig, int>(eEventType.LIEZHUANGAME_INFO, OnLieZhuanInfo);
    }

    T Get<T>(string name) where T : Component
    {
        // Looks the named object up below this panel and returns its component of type T.
        return UnityHelper.Find(transform, name).GetComponent<T>();
    }

    void Update()
    {
        War_Data wd = Singleton<War_Data>.Instance;
        // Adds the frame time, so the level time counts seconds since ResetBattle set it to 0.
        wd.LevelGameTime += Time.deltaTime;
        // Steps and power are clamped so the labels never show a number below zero.
        BuNum.text = Mathf.Max(0, wd.NowStep).ToString();
        PowerText.text = "行動力 " + Mathf.Max(0, wd.Now_Player == null ? 0 : wd.Now_Player.Power);
    }

    /// <summary>
    /// Builds the story level: board, pieces, traps, conditions, steps and talks. isNext is false on
    /// a replay, which skips the opening talk.
    /// </summary>
    void OnGameInfo(SectionConfig sc, bool isNext)
    {
        War_Data wd = Singleton<War_Data>.Instance;
        // Reset has to come first: the lists filled below would otherwise keep the last level's
        // tiles, pieces and conditions.
        ResetBattle();
        SetPKMode(false);

        wd.gameType = GameType.STORY_PLAY;
        wd.Now_Section_Data = sc;
        Player player = new Player();
        player.MyColor = Color.white;
        wd.PlayerList = new List<Player> { player };
        wd.PlayerIndex = 0;
        // The single white player must be set before pieces are made, since NewChess gives each
        // piece Now_Player as its owner.
        wd.Now_Player = player;
        wd.NowStep = sc.Step;
        wd.NowStepMax = sc.Step;
        string[] stars = sc.ThreeStar.Split('|');
        // "12|15" gives {12, 15}; the field needs both parts, or stars[1] is out of range.
        wd.ThreeStar = new int[] { int.Parse(stars[0]), int.Parse(stars[1]) };
        BuildBoard(sc.Map_Type, sc.Map);

        foreach (string entry in Entries(sc.Chess))
        {
            // "10:1003:5.6" puts chess 1003 on tile 10 and gives it the talk ids "5.6".
            string[] data = entry.Split(':');
            Chess chess = CreateOneChess(int.Parse(data[1]), TileById(data[0]));
            if (data.Length > 2)
                chess.chessTalk = new Talk(data[2]);
        }
        // For "a#b#c", stage "a" is laid now and {"b","c"} is handed to its traps; with no '#' the
        // handed stages are {null, null}.
        string[] stages = (sc.MapBuff ?? "").Split('#');
        CreateMapBuffs(stages[0], NextStages(stages, 1));

        List<string> infos = new List<string>();
        foreach (string entry in Entries(sc.ConditionFinish))
        {
            // The limit of 3 parts keeps any ':' inside the text, so "1:5:reach tile 5: now" keeps
            // "reach tile 5: now" as the info.
            string[] data = entry.Split(new char[] { ':' }, 3);
            Condition condition = null;
            switch (data[0])
            {
                case "1": condition = new Condition_1(); break;
                case "2": condition = new Condition_2(); break;
                case "3": condition = new Condition_3(); break;
            }
            // Each finish condition reads its own data string; the info text is what the mission
            // panel lists.
            condition.InitInfo(data[1]);
            condition.info = data.Length > 2 ? data[2] : "";
            wd.ConditionList.Add(condition);
            infos.Add(condition.info);
        }
        GuangKaInfo.text = string.Join("，", infos);
        foreach (string entry in Entries(sc.StoryCondition))
        {
            string[] data = entry.Split(new char[] { ':' }, 3);
            StoryCondition condition = null;
            switch (data[0])
            {
                case "1": condition = new StoryCondition_1(); break;
                case "2": condition = new StoryCondition_2(); break;
                case "3": condition = new StoryCondition_3(); break;
                case "4": condition = new StoryCondition_4(); break;
            }
            // The kind number doubles as the condition's id.
            condition.id = int.Parse(data[0]);
            condition.initStoryCondition(data[1]);
            condition.StoryConditionInfo = data.Length > 2 ? data[2] : "";
            wd.StoryConditionList.Add(condition);
        }
        for (int i = 0; i < TiaoZhanInfoText.Count; i++)
        {
            // Rows past the number of challenge conditions are hidden; child 0 shows progress and
            // is cleared for the new level.
            TiaoZhanInfoText[i].gameObject.SetActive(i < wd.StoryConditionList.Count);
            TiaoZhanInfoText[i].GetComponent<Text>().text = i < wd.StoryConditionList.Count ? wd.StoryConditionList[i].StoryConditionInfo : "";
            TiaoZhanInfoText[i].GetChild(0).GetComponent<Text>().text = "";
        }

        StoryName.text = sc.Name;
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

        // The closing talk is kept for later and stays null when the level has none.
        FinishTalk = string.IsNullOrEmpty(sc.FinishTalk) ? null : new Talk(sc.FinishTalk);
        haveBeginTalk = false;
        // Only a level opened as the next one, and with an opening talk, plays it; ShowAni then
        // settles the board. A replay or a level without a talk goes straight to its guide, if one
        // exists.
        if (isNext && !string.IsNullOrEmpty(sc.Talk))
        {
            haveBeginTalk = true;
            new Talk(sc.Talk).HaveTalk();
            StartCoroutine(ShowAni());
        }
        else
        {
            isNewHand();
        }
    }

    /// <summary>Clears the board, the pieces and the battle state of the last level.</summary>
    void ResetBattle()
    {
        War_Data wd = Singleton<War_Data>.Instance;
        wd.WP = this;
        // Stops the last level's coroutines, such as ShowAni, before the objects they work on are
        // removed.
        StopAllCoroutines();
        // Unity's Destroy takes effect after the frame, so the child count stays fixed while these
        // loops run.
        for (int i = 1; i < MayUI.childCount; i++)
            Destroy(MayUI.GetChild(i).gameObject);
        for (int i = 0; i < AllChess.transform.childCount; i++)
            Destroy(AllChess.transform.GetChild(i).gameObject);
        // Map_ButtonList has to be empty before BuildBoard, because Cell indexes it as y * width +
        // x.
        wd.Map_ButtonList.Clear();
        wd.ChessList.Clear();
        wd.AnimationDataList.Clear();
        wd.ConditionList.Clear();
        wd.StoryConditionList.Clear();
        wd.GlobalBuff.Clear();
        wd.KillerDictionary.Clear();
        wd.MoveDictionary.Clear();
        wd.QiXiMapButton = null;
        wd.MapLock = false;
        wd.MaxDoubleJump = 0;
        wd.MaxDoubleJumpAttack = 0;
        wd.LevelGameTime = 0;
        wd.endStatus = "";
        wd.solveProcess = "";
        // Leaves the silk bag mode, so a bag chosen in the last level cannot be spent here.
        UseSilkBagIndex = -1;
        isSilking = false;
    }

    /// <summary>The board: one tile per cell, linked to its neighbours; a cell of kind 3 is no tile.</summary>
    void BuildBoard(int mapType, string mapCells)
    {
        War_Data wd = Singleton<War_Data>.Instance;
        wd.Map_Type = mapType;
        // Map_Type 2 gives a 9×9 board; any other type gives 7×7.
        int width = mapType == 2 ? 9 : 7;
        string map = (mapCells ?? "").Replace(".", "");
        int[] cells = new int[width * width];
        // Cells past the end of the map text stay 0, so an empty Map gives a full board. Each
        // character counts as one digit, so '3' becomes 3.
        for (int i = 0; i < cells.Length && i < map.Length; i++)
            cells[i] = map[i] - '0';
        wd.Map_Data_ByType[mapType] = cells;
        for (int i = 0; i < cells.Length; i++)
        {
            Transform t = Instantiate(Tile, MayUI);
            t.name = (i + 1).ToString();
            // Centres the board on MayUI: on a 7×7 board, cell 0 sits at (-3, 3) and cell 24 at
            // (0, 0), with y falling row by row.
            t.localPosition = new Vector3(i % width - (width - 1) / 2f, (width - 1) / 2f - i / width, 0);
            t.gameObject.SetActive(cells[i] != 3);
            Map_Button mb = t.GetComponent<Map_Button>();
            // A hole keeps its slot in the list but gets Id 0 and is hidden, so TileById and jump
            // checks can tell it from a real tile.
            mb.Id = cells[i] == 3 ? 0 : i + 1;
            wd.Map_ButtonList.Add(mb);
        }
        // Neighbours are linked in a second pass because every button must exist first. Holes are
        // linked too, so callers check Id.
        for (int i = 0; i < cells.Length; i++)
        {
            Map_Button mb = wd.Map_ButtonList[i];
            int x = i % width, y = i / width;
            mb.UP = Cell(x, y - 1, width);
            mb.Down = Cell(x, y + 1, width);
            mb.Left = Cell(x - 1, y, width);
            mb.Right = Cell(x + 1, y, width);
            mb.LeftUP = Cell(x - 1, y - 1, width);
            mb.RightUP = Cell(x + 1, y - 1, width);
            mb.LeftDown = Cell(x - 1, y + 1, width);
            mb.RightDown = Cell(x + 1, y + 1, width);
        }
    }

    Map_Button Cell(int x, int y, int width)
    {
        // Off the board there is no neighbour: edge tiles get null in those directions.
        if (x < 0 || y < 0 || x >= width || y >= width)
            return null;
        return Singleton<War_Data>.Instance.Map_ButtonList[y * width + x];
    }

    Map_Button TileById(string id)
    {
        // Matches the decimal Id text exactly and returns null when no tile has that Id.
        return Singleton<War_Data>.Instance.Map_ButtonList.Find(a => a.Id.ToString() == id);
    }

    static string[] Entries(string list)
    {
        // A null or empty list gives no entries instead of one empty entry.
        return string.IsNullOrEmpty(list) ? new string[0] : list.Split('|');
    }

    /// <summary>The two stages after stage index from, as a type 7 trap keeps them.</summary>
    static string[] NextStages(string[] stages, int from)
    {
        // The result always has two slots; missing stages stay null.
        string[] next = new string[2];
        for (int i = 0; i < 2 && from + i < stages.Length; i++)
            next[i] = stages[from + i];
        return next;
    }

    void CreateMapBuffs(string stage, string[] effectList)
    {
        foreach (string entry in Entries(stage))
        {
            // The factory gets the whole split entry and the later stages, so a type 7 trap can
            // open them later.
            string[] data = entry.Split(':');
            Map_Button mb = TileById(data[0]);
            mb.BuffList.Add(MapBuffFactory.Create(mb, int.Parse(data[1]), data, effectList));
        }
    }

    /// <summary>Lays the traps of effects[stage - 1]; their type 7 traps keep the stages after it.</summary>
    public void initMapEffectNext(int stage, string[] effects)
    {
        // stage counts from 1. With effects {"b","c"} and stage 1, "b" is laid and its traps keep
        // {"c", null}.
        CreateMapBuffs(effects[stage - 1], NextStages(effects, stage));
    }

    /// <summary>
    /// A story piece from its ChessConfig row on mb, with its type buff and value buffs.
    /// </summary>
    public Chess CreateOneChess(int chessId, Map_Button mb)
    {
        ChessConfig config = GameConfigDataBase.GetConfigData<ChessConfig>(chessId.ToString());
        // "Short|Full" gives the shown short name and the full name; a name without '|' is used
        // for both.
        string[] names = config.Name.Split('|');
        // The piece belongs to Now_Player, so OnGameInfo sets the player before calling this.
        Chess chess = NewChess(mb, Singleton<War_Data>.Instance.Now_Player, names[0], names[names.Length - 1], config.Attack, config.Hp);
        chess.Id = chessId;
        chess.Icon = config.Icon;
        // One config colour tints the ring, the name and the camp marker alike.
        Color color = Color_Table.GetColor(config.Color);
        chess.NPC_Quan.color = color;
        chess.NPC_Name.color = color;
        chess.CampColor.color = color;
        // The type buff is optional; each '|' entry of Value may add one value buff.
        Buff typeBuff = TypeBuffFactory.Create(chess, config.Type);
        if (typeBuff != null)
            chess.BuffList.Add(typeBuff);
        foreach (string value in Entries(config.Value))
        {
            Buff valueBuff = ValueBuffFactory.Create(chess, value);
            if (valueBuff != null)
                chess.BuffList.Add(valueBuff);
        }
        Singleton<War_Data>.Instance.ChessList.Add(chess);
        return chess;
    }

    /// <summary>
    /// A new piece of owner's standing on mb, with its shown (short) and full name, attack and hit
    /// points; the caller adds it to ChessList once it is complete.
    /// </summary>
    Chess NewChess(Map_Button mb, Player owner, string shortName, string fullName, float attack, float hp)
    {
        // A fresh Chess component is added to a copy of the Map/Chess prefab under AllChess, which
        // ResetBattle empties.
        Chess chess = Instantiate(Resources.Load<GameObject>("Map/Chess"), AllChess.transform).AddComponent<Chess>();
        chess.guid = War_Data.GuidTo16String();
        chess.myLord = owner;
        chess.NPC_Name.text = shortName;
        chess.NPC_All_Name = fullName;
        chess.Name = fullName;
        chess.baseAttack = attack;
        // The normal and max values start equal to the base values.
        chess.baseAttackNormal = attack;
        chess.baseHp = hp;
        chess.baseHpMax = hp;
        chess.baseHpNormal = hp;
        chess.HPText.transform.parent.gameObject.SetActive(true);
        // Links tile and piece both ways and moves the piece onto the tile's world position.
        mb.chess = chess;
        chess.MB = mb;
        chess.transform.position = mb.transform.position;
        return chess;
    }

    /// <summary>Takes a piece off the board without its death effects.</summary>
    public void DestroyOneChess(Chess chess)
    {
        Singleton<War_Data>.Instance.ChessList.Remove(chess);
        // Clears the tile only if it still points at this piece, so a tile another piece has since
        // taken is left alone.
        if (chess.MB != null && chess.MB.chess == chess)
            chess.MB.chess = null;
        Destroy(chess.gameObject);
    }

    public void DestroyOneChessBuff(Chess chess, Buff buff)
    {
        chess.BuffList.Remove(buff);
        // The buff's visual effect, if it has one, is removed together with it.
        if (buff.buff_effect != null)
            Destroy(buff.buff_effect.gameObject);
    }

    public void DestroyOneMapBuff(Map_Button mb, Buff buff)
    {
        mb.BuffList.Remove(buff);
        if (buff.buff_effect != null)
            Destroy(buff.buff_effect.gameObject);
    }

    /// <summary>A number that rises from pos and fades; bb marks a critical hit.</summary>
    public void TextEffect(string text, Vector3 pos, bool bb, Color c)
    {
        Text effect = Instantiate(ResourcesMgr.Get_Prefab("EffectPrefabs/TextEffect"), TextEffectPos).GetComponent<Text>();
        effect.text = text;
        effect.color = c;
        effect.transform.position = pos;
        // A critical hit is drawn 1.5 times larger.
        effect.transform.localScale = Vector3.one * (bb ? 1.5f : 1f);
        // The text rises half a unit over 0.8 s and is destroyed when the move ends.
        effect.transform.DOMove(pos + new Vector3(0, 0.5f, 0), 0.8f);
        Destroy(effect.gameObject, 0.8f);
    }

    /// <summary>A soldier skill's bonus text; kind (0 attack, 1 guard, 2 crit, 3 heal) stacks it.</summary>
    public void TextEffectAdd(string text, Vector3 pos, int kind, Color c)
    {
        // Each kind is lifted by 0.3, so a heal (kind 3) shows 0.9 above pos and bonuses of
        // different kinds do not overlap.
        TextEffect(text, pos + new Vector3(0, 0.3f * kind, 0), false, c);
    }

    /// <summary>Long press: the piece and the traps on a tile.</summary>
    public void ShowNPCTips(Map_Button mb)
    {
        TipBG.gameObject.SetActive(true);
        TipBG_Name.text = "";
        TipBG_Info1.text = "";
        // An empty tile shows no portrait or name, only its traps.
        TipBG_Icon.gameObject.SetActive(mb.HaveChess());
        if (mb.HaveChess())
        {
            ChessConfig config = GameConfigDataBase.GetConfigData<ChessConfig>(mb.chess.Id.ToString());
            string[] describe = config.Describe2.Split('|');
            TipBG_Name.text = mb.chess.NPC_All_Name;
            // Shows the last '|' part of Describe2.
            TipBG_Info1.text = describe[describe.Length - 1];
            TipBG_Icon.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(config.Icon);
        }
        List<string> infos = new List<string>();
        // Traps with no info text are left out; the rest are listed one per line.
        foreach (Buff buff in mb.BuffList)
            if (!string.IsNullOrEmpty(buff.Info))
                infos.Add(buff.Info);
        TipBG_Info2.text = string.Join("\n", infos);
    }

    void OnTalkNext()
    {
        War_Data wd = Singleton<War_Data>.Instance;
        // The index is raised before the check, so the first call shows entry 0 when the list
        // starts at -1. Past the end it keeps rising and nothing is shown.
        wd.TCL_index++;
        if (wd.TCL_index >= wd.TCL.Count)
            return;
        TalkConfig tc = wd.TCL[wd.TCL_index];
        // A line without a speaker name is shown in the narration box instead of the portrait box.
        bool npc = !string.IsNullOrEmpty(tc.Name);
        Talk_Kuang.gameObject.SetActive(npc);
        Talk_NoNpc_Talk.gameObject.SetActive(!npc);
        Talk_Npc_Name.text = tc.Name;
        Talk_Npc_Talk.text = tc.Info;
        Talk_NoNpc_Talk.text = tc.Info;
        Talk_Npc.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(tc.Icon);
    }

    /// <summary>Starts a guide once: node, else the level's (NewbieConfig node "War_&lt;section Id&gt;").</summary>
    void isNewHand(string node = null)
    {
        // With no node given, a level with Id 5 looks for guide steps on node "War_5".
        node = node ?? "War_" + Singleton<War_Data>.Instance.Now_Section_Data.Id;
        List<NewbieConfig> steps = Global_Data.Instance.NewbieList.FindAll(a => a.node == node);
        // Nothing starts when the node has no steps or the player has already finished it.
        if (steps.Count == 0 || Global_Data.Instance.UserGuideList.Contains(node))
            return;
        Global_Data.Instance.NowNewBie = node;
        Global_Data.Instance.NewbieThisTimeList = steps;
        // Starts at -1 so that the increment in onNewBie shows step 0.
        Global_Data.Instance.NewbieThisTimeIndex = -1;
        Newbie.gameObject.SetActive(true);
        onNewBie(true);
    }

    /// <summary>
    /// The next guide step: its text, and the ring and hand on its tile (Place); past the last
    /// step the guide closes for good (the biography battle's as "liubeiOnBattle").
    /// </summary>
    public void onNewBie(bool touchNext)
    {
        Global_Data gd = Global_Data.Instance;
        gd.NewbieThisTimeIndex++;
        if (gd.NewbieThisTimeIndex >= gd.NewbieThisTimeList.Count)
        {
            Newbie.gameObject.SetActive(false);
            // Finishing records the node, so isNewHand will not start it again; the biography
            // battle's guide is stored under its own name.
            gd.UserGuideList.Add(gd.NowNewBie == "LieZhuan_War" ? "liubeiOnBattle" : gd.NowNewBie);
            gd.NowNewBie = "";
            return;
        }
        NewbieConfig step = gd.NewbieThisTimeList[gd.NewbieThisTimeIndex];
        // Place is a tile Id; when no tile matches, the step has no target and no ring or hand.
        Map_Button mb = TileById(step.Place);
        Newbie.color = new Color(0, 0, 0, 0.5f);
        Newbie.TargetItem = mb == null ? null : mb.GetComponent<RectTransform>();
        Transform kuang = Newbie.transform.GetChild(1);
        kuang.gameObject.SetActive(true);
        kuang.Find("TitleName").GetComponent<Text>().text = step.Name;
        kuang.Find("Info0").GetComponent<Text>().text = step.Info;
        // Children 0 and 2, the ring and the hand, are moved onto the tile; child 1 is the text
        // box set above.
        for (int i = 0; i < 3; i += 2)
        {
            Newbie.transform.GetChild(i).gameObject.SetActive(mb != null);
            if (mb != null)
                Newbie.transform.GetChild(i).position = mb.transform.position;
        }
    }

    /// <summary>The state sent with finishLevel: the pieces left and the way each moved piece went.</summary>
    void GetFinishState()
    {
        War_Data wd = Singleton<War_Data>.Instance;
        List<string> pieces = new List<string>();
        foreach (Chess chess in wd.ChessList)
            pieces.Add(chess.MB.Id + ":" + chess.Id);
        wd.endStatus = string.Join("|", pieces);
        List<string> ways = new List<string>();
        foreach (List<int> way in wd.Now_Player.moveList.Values)
            ways.Add(string.Join(".", way));
        wd.solveProcess = string.Join("|", ways);
    }

    /// <summary>True while the piece that just jumped can jump again (over a piece onto a free tile).</summary>
    public bool haveDoubleJumpWhenZero()
    {
        Chess chess = Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess;
        // A piece that is dead, finished or off the board cannot jump again.
        if (chess == null || chess.isDie || chess.isOver || chess.MB == null)
            return false;
        Map_Button mb = chess.MB;
        // Only the four straight directions count. On a 7×7 board, a piece on tile 10 with a piece
        // on 17 and an empty real tile 24 below it can jump.
        return CanJumpOver(mb.UP, a => a.UP) || CanJumpOver(mb.Down, a => a.Down) || CanJumpOver(mb.Left, a => a.Left) || CanJumpOver(mb.Right, a => a.Right);
    }

    static bool CanJumpOver(Map_Button middle, Func<Map_Button, Map_Button> next)
    {
        if (middle == null || !middle.HaveChess())
            return false;
        Map_Button to = next(middle);
        // The landing tile must exist, be a real tile (Id above 0) and be empty.
        return to != null && to.Id > 0 && !to.HaveChess();
    }

    void OpenSilkBag()
    {
        MusicManager.instance.playEffect("touch");
        SilkBag.SetActive(true);
        for (int i = 0; i < Use.transform.childCount; i++)
            Use.transform.GetChild(i).GetChild(0).GetComponent<Text>().text = "x" + Global_Data.Instance.SilkBagMoney[i];
    }

    /// <summary>Bag 0 takes any piece off the board, bag 1 frees an immovable piece.</summary>
    void ChooseSilkBag(int index)
    {
        MusicManager.instance.playEffect("touch");
        // An empty bag shows a tip and leaves the mode unchanged.
        if (Global_Data.Instance.SilkBagMoney[index] <= 0)
        {
            UIManager.instance.ShowTips("錦囊不足");
            return;
        }
        SilkBag.SetActive(false);
        UseSilkBagIndex = index;
        // Nothing is spent yet: the mask waits for a tile, and the choice goes to onUseSilkBag, or
        // is cancelled by SilkBagMaskBack.
        isSilking = true;
        AllMask.SetActive(true);
        SilkTips.text = index == 0 ? "請選擇棋子" : "請選擇不可移動棋";
    }

    /// <summary>
    /// Spends the chosen bag on the piece of mb, so mb must hold a piece and UseSilkBagIndex must
    /// be 0 or 1.
    /// </summary>
    public void onUseSilkBag(Map_Button mb)
    {
        War_Data wd = Singleton<War_Data>.Instance;
        isSilking = false;
        AllMask.SetActive(false);
        Global_Data.Instance.SilkBagMoney[UseSilkBagIndex]--;
        if (UseSilkBagIndex == 0)
            mb.chess.Die(1);
        else
            foreach (Buff b in mb.chess.BuffList.FindAll(b => b is Buff_Type_0 || b is Buff_Type_2 || b is Buff_Type_3))
                DestroyOneChessBuff(mb.chess, b);
        // Drops the player's selection, and ShowAni then settles the board after the removal.
        wd.Now_Player.Now_MapButton = null;
        wd.Now_Player.Last_MapButton = null;
        StartCoroutine(ShowAni());
    }

    void ShowMission(bool tiaoZhan)
    {
        // Opens the mission box on one tab: the level goals, or the challenges when tiaoZhan is
        // true.
        MissionKuang.gameObject.SetActive(true);
        GuangKaInfo.gameObject.SetActive(!tiaoZhan);
        TiaoZhanInfo.gameObject.SetActive(tiaoZhan);
    }
}
