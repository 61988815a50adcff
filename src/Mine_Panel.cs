/*
 * Drives a Unity panel showing the player's profile, six formation slots, nine asset counters and
 * two progress entries, plus a tool panel (GMKuang) opened by GMKuangButton. Awake finds every
 * widget by name and child position and wires the click handlers. BeginAni fills the view from the
 * shared Global_Data and War_Data singletons. OnMineUpdate runs on the ON_MINE_UPDATE event or
 * from gotoMine: it copies a user-info reply into Global_Data, redraws the profile and assets,
 * then requests level progress for the two entries. Each tool-panel action that succeeds calls
 * gotoMine, so the fresh reply comes back through OnMineUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIFrameWork;
using Jump.Route.Handler;
using Jump.Service;
using LitJson;

public class Mine_Panel : BaseUI
{
    private Button Back;

    private GameObject PlayerDataKuang;
    /// <summary>
    /// Icon, IconName, IconLevel, IconCamp, NoShangzhen and Logic are parallel arrays: index i of
    /// each belongs to the i-th child of AllWuJiang, and Awake fills all six in one loop.
    /// </summary>
    public Image[] Icon = new Image[6];
    public Text[] IconName = new Text[6];
    public Text[] IconLevel = new Text[6];
    public Image[] IconCamp = new Image[6];

    /// <summary>
    /// BeginAni shows NoShangzhen[i] for an open but empty slot, shows Logic[i] for a slot at or
    /// above generalPositionCount, and hides both when a placed hero is found.
    /// </summary>
    public GameObject[] NoShangzhen = new GameObject[6];
    public GameObject[] Logic = new GameObject[6];

    public Text Code;
    public Text Name;
    public Button NameButton;
    public Text Level;
    public Image Head;
    public Button HeadButton;

    private GameObject WuJiangDataKuang;
    public Button ChangeWuJiang;
    /// <summary>
    /// Index 0 shows myMoney, 1 to 3 show SilkBagMoney[0..2], 4 to 7 show commander[0..3] and 8
    /// shows generalSkillStoneCount; OnMineUpdate and BeginAni both rely on this order.
    /// </summary>
    public Text[] AllAsset = new Text[9]; //财富

    private GameObject MoneyKuang;

    private GameObject GameKuang;
    private ScrollRect GameView;
    /// <summary>
    /// There are two entries in GameView's content, and the arrays below use the same 0 and 1
    /// order; OnGmaeButton receives that index.
    /// </summary>
    public Button[] GameButton = new Button[2];
    public Text[] GameName = new Text[2];

    public Text[] JinDuNum = new Text[2];
    public Text[] JinDu = new Text[2]; //进度
    public Text[] StarJunDu = new Text[2]; //星星进度

    private GameObject GMKuang;
    private Button GMKuangButton;
    private Button GMKuangBack;
    public Button AddMoney;
    public Button AddWuJiang;
    public InputField WuJiangId;
    public InputField WuJiangNum;
    public InputField SuperCode;
    public Button SendCode;
    public Button AllGuan;
    public Button AllLieZhuan;
    /// <summary>
    /// Widgets are resolved once here. Many lookups use fixed child positions, so reordering
    /// children in the prefab binds the wrong component or makes GetChild fail.
    /// </summary>
    void Awake()
    {
        currentUIType.type = UIFormType.Normal;
        currentUIType.mode = UIFormShowMode.Normal;
        currentUIType.lucenyType = UIFormLucenyType.Lucency;

        Back = UnityHelper.Find(transform, "Back").GetComponent<Button>();
        Back.onClick.AddListener(onClose);

        PlayerDataKuang = UnityHelper.Find(transform, "PlayerDataKuang").gameObject;
        Code = UnityHelper.Find(PlayerDataKuang.transform, "Code").GetComponent<Text>();
        Name = UnityHelper.Find(PlayerDataKuang.transform, "Name").GetComponent<Text>();
        NameButton = UnityHelper.Find(PlayerDataKuang.transform, "NameButton").GetComponent<Button>();
        // NameButton and HeadButton open the same MineChange_Panel. The only difference between
        // the two handlers is the int broadcast once the panel is shown: 0 for the name button, 1
        // for the head button.
        NameButton.onClick.AddListener(delegate
        {
            MusicManager.instance.playEffect("touch");
            UIManager.instance.ShowUIasy("MineChange_Panel", (str) =>
            {
                EventCenter.Broadcast<int>(eEventType.ON_MINE, 0);
            }, "Mine_Panel");
        });
        Level = UnityHelper.Find(PlayerDataKuang.transform, "Level").GetChild(0).GetComponent<Text>();
        Head = UnityHelper.Find(PlayerDataKuang.transform, "Head").GetComponent<Image>();
        HeadButton = UnityHelper.Find(PlayerDataKuang.transform, "HeadButton").GetComponent<Button>();
        HeadButton.onClick.AddListener(delegate
        {
            MusicManager.instance.playEffect("touch");
            UIManager.instance.ShowUIasy("MineChange_Panel", (str) =>
            {
                EventCenter.Broadcast<int>(eEventType.ON_MINE, 1);
            }, "Mine_Panel");
        });

        WuJiangDataKuang = UnityHelper.Find(transform, "WuJiangDataKuang").gameObject;
        ChangeWuJiang = UnityHelper.Find(WuJiangDataKuang.transform, "ChangeWuJiang").GetComponent<Button>();
        ChangeWuJiang.onClick.AddListener(delegate
        {
            MusicManager.instance.playEffect("touch");
            // The same below-level-3 gate is used by OnGmaeButton for entry 1; at level 2 only the
            // tip appears and no panel opens.
            if (Global_Data.Instance.level < 3)
            {
                UIManager.instance.ShowTips("該功能3級解鎖");
                return;
            }
            UIManager.instance.ShowUIasy("BuZhen_Panel", (str) =>
            {
                EventCenter.Broadcast<string, string>(eEventType.ON_UPDATE, "BuZhen_Panel", "Mine_Panel");
            }, "Mine_Panel");
        });
        for (int i = 0; i < 6; i++)
        {
            // For slot i under AllWuJiang: child 2 then child 0 is the hero image, whose child 1
            // then 0 holds the name text and child 0 then 0 the level text. Child 5 is the camp
            // image, child 1 the NoShangzhen object and child 0 the Logic object.
            Icon[i] = UnityHelper.Find(WuJiangDataKuang.transform, "AllWuJiang").GetChild(i).GetChild(2).GetChild(0).GetComponent<Image>();
            IconName[i] = UnityHelper.Find(WuJiangDataKuang.transform, "AllWuJiang").GetChild(i).GetChild(2).GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>();
            IconLevel[i] = UnityHelper.Find(WuJiangDataKuang.transform, "AllWuJiang").GetChild(i).GetChild(2).GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>();
            IconCamp[i] = UnityHelper.Find(WuJiangDataKuang.transform, "AllWuJiang").GetChild(i).GetChild(5).GetComponent<Image>();
            NoShangzhen[i] = UnityHelper.Find(WuJiangDataKuang.transform, "AllWuJiang").GetChild(i).GetChild(1).gameObject;
            Logic[i] = UnityHelper.Find(WuJiangDataKuang.transform, "AllWuJiang").GetChild(i).GetChild(0).gameObject;
        }

        GameKuang = UnityHelper.Find(transform, "GameKuang").gameObject;
        GameView = UnityHelper.Find(GameKuang.transform, "GameView").GetComponent<ScrollRect>();

        for (int i = 0; i < 2; i++)
        {
            GameButton[i] = GameView.content.GetChild(i).GetComponent<Button>();
            // A per-iteration copy is needed because the loop variable is shared across
            // iterations; without the copy, every handler would read its final value 2 and pass an
            // index that matches neither branch of OnGmaeButton.
            var index = i;
            GameButton[i].onClick.AddListener(delegate
            {
                OnGmaeButton(index);
            });
            // Under each entry, child 0 then 0 then 0 holds the name, and children 1, 2 and 3 hold
            // JinDuNum, JinDu and StarJunDu.
            GameName[i] = GameButton[i].transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>();
            JinDuNum[i] = GameButton[i].transform.GetChild(1).GetComponent<Text>();
            JinDu[i] = GameButton[i].transform.GetChild(2).GetComponent<Text>();
            StarJunDu[i] = GameButton[i].transform.GetChild(3).GetComponent<Text>();
        }
        MoneyKuang = UnityHelper.Find(transform, "MoneyKuang").gameObject;
        for (int i = 0; i < 9; i++)
        {
            // Text i is the i-th child of AllAsset, so the child order must match the AllAsset
            // index mapping noted on the field.
            AllAsset[i] = UnityHelper.Find(MoneyKuang.transform, "AllAsset").GetChild(i).GetComponent<Text>();
        }

        GMKuang= UnityHelper.Find(transform, "GMKuang").gameObject;
        GMKuangButton= UnityHelper.Find(transform, "GMKuangButton").GetComponent<Button>();
        GMKuangButton.onClick.AddListener(delegate
        {
            MusicManager.instance.playEffect("touch");
            // GMKuang stays in the state the prefab gives it until this button shows it or GMBack
            // hides it.
            GMKuang.SetActive(true);

        });
        GMKuangBack = UnityHelper.Find(transform, "GMBack").GetComponent<Button>();
        GMKuangBack.onClick.AddListener(delegate
        {
            GMKuang.SetActive(false);
        });
        AddMoney = UnityHelper.Find(GMKuang.transform, "AddMoney").GetComponent<Button>();
        AddMoney.onClick.AddListener(delegate
        {
            // No parameters are sent. On success the tip is shown and gotoMine reloads the user
            // data. On failure the reply is only logged and no refresh happens.
            LoginService.addGmUserWelfare(this, null, delegate (object obj) {
                if (Jump.Tool.CommonUtil.getStatus(obj) == "success")
                {
                    JsonData data = (JsonData)obj;
                    Debug.Log(data.ToJson());
                    UIManager.instance.ShowTips("添加成功");
                    gotoMine();
                }
                else {
                    JsonData data = (JsonData)obj;
                    Debug.Log(data.ToJson());
                    UIManager.instance.ShowTips("失败");
                }
            });
         });
        AddWuJiang = UnityHelper.Find(GMKuang.transform, "AddWuJiang").GetComponent<Button>();
        AddWuJiang.onClick.AddListener(delegate
        {
            // WuJiangId and WuJiangNum are assigned further down in Awake. They are still in place
            // before any click, because the handler reads them only when it runs.
            if(string.IsNullOrEmpty(WuJiangId.text)|| string.IsNullOrEmpty(WuJiangNum.text))
            {
                UIManager.instance.ShowTips("输入信息不能为空");
                return;
            }
            Dictionary<string, object> dict = new Dictionary<string, object>();
            // Both values go to the server as the raw typed strings, with no numeric check here.
            dict.Add("generalId", WuJiangId.text);
            dict.Add("addCount", WuJiangNum.text);
            LoginService.addUserGeneral(this, dict, delegate (object obj) {
                if (Jump.Tool.CommonUtil.getStatus(obj) == "success")
                {
                    JsonData data = (JsonData)obj;
                    Debug.Log(data.ToJson());
                    UIManager.instance.ShowTips("添加成功");
                    gotoMine();
                }
                else {
                    JsonData data = (JsonData)obj;
                    Debug.Log(data.ToJson());
                    UIManager.instance.ShowTips("失败");
                }
            });
         });
        WuJiangId = UnityHelper.Find(GMKuang.transform, "WuJiangId").GetComponent<InputField>();
        WuJiangNum = UnityHelper.Find(GMKuang.transform, "WuJiangNum").GetComponent<InputField>();
         SuperCode = UnityHelper.Find(GMKuang.transform, "SuperCode").GetComponent<InputField>();
        SendCode = UnityHelper.Find(GMKuang.transform, "SendCode").GetComponent<Button>();
        SendCode.onClick.AddListener(delegate
        {
            // An empty code returns without a tip, unlike AddWuJiang, which reports empty input.
            if (string.IsNullOrEmpty(SuperCode.text))
            {
                return;
            }
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("code", SuperCode.text);
            LoginService.SuperCode(this, dict, delegate (object obj) {
                if (Jump.Tool.CommonUtil.getStatus(obj) == "success")
                {
                    JsonData data = (JsonData)obj;
                    Debug.Log(data.ToJson());
                    UIManager.instance.ShowTips("成功");
                    gotoMine();
                }
                else {
                    JsonData data = (JsonData)obj;
                    Debug.Log(data.ToJson());
                    UIManager.instance.ShowTips("失败");
                }
            });
        });
        AllGuan = UnityHelper.Find(GMKuang.transform, "AllGuan").GetComponent<Button>();
        AllGuan.onClick.AddListener(delegate
        {
            // AllGuan and AllLieZhuan follow the same pattern as AddMoney: a request with no
            // parameters, then gotoMine on success.
            LoginService.AllGuan(this, null, delegate (object obj) {
                if (Jump.Tool.CommonUtil.getStatus(obj) == "success")
                {
                    JsonData data = (JsonData)obj;
                    Debug.Log(data.ToJson());
                    UIManager.instance.ShowTips("成功");
                    gotoMine();
                }
                else {
                    JsonData data = (JsonData)obj;
                    Debug.Log(data.ToJson());
                    UIManager.instance.ShowTips("失败");
                }
            });
        });
        AllLieZhuan= UnityHelper.Find(GMKuang.transform, "AllLieZhuan").GetComponent<Button>();
        AllLieZhuan.onClick.AddListener(delegate
        {
            LoginService.AllLieZhuan(this, null, delegate (object obj) {
                if (Jump.Tool.CommonUtil.getStatus(obj) == "success")
                {
                    JsonData data = (JsonData)obj;
                    Debug.Log(data.ToJson());
                    UIManager.instance.ShowTips("成功");
                    gotoMine();
                }
                else {
                    JsonData data = (JsonData)obj;
                    Debug.Log(data.ToJson());
                    UIManager.instance.ShowTips("失败");
                }
            });
        });
        // This subscription is how other code delivers user-info replies to OnMineUpdate; gotoMine
        // calls it directly instead.
        EventCenter.AddListener<JsonData>(eEventType.ON_MINE_UPDATE, OnMineUpdate);
    }

    /// <summary>
    /// Index 0 switches to Main_Panel and broadcasts ON_UPDATE naming it. Index 1 is level-gated
    /// and opens LieZhuan_Panel only after its section list arrives.
    /// </summary>
    void OnGmaeButton(int index)
    {
        MusicManager.instance.playEffect("touch");
        if (index == 0)
        {
            UIManager.instance.ShowUI("Main_Panel", "Main_Panel");
            EventCenter.Broadcast<string, string>(eEventType.ON_UPDATE, "Main_Panel", "Mine_Panel");
        }
        if (index == 1)
        {
            if (Global_Data.Instance.level < 3)
            {
                UIManager.instance.ShowTips("該功能3級解鎖");
                return;
            }
            // The difficulty is reset to 1 on every click and stored in Global_Data before the
            // request, so later code sees 1 even if the request fails.
            Global_Data.Instance.liezhuan_difficulty = 1;
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("difficulty", Global_Data.Instance.liezhuan_difficulty);
            LevelService.LieZhuanLoadSectionList(this, dict, delegate (object obj)
            {
                if (Jump.Tool.CommonUtil.getStatus(obj) == "success")
                {
                    JsonData data = (JsonData)obj;
                    Debug.Log(data.ToJson());
                    // A failed reply falls through silently: no panel opens and no tip is shown.
                    UIManager.instance.ShowUIasy("LieZhuan_Panel", (str) =>
                    {
                        EventCenter.Broadcast<JsonData>(eEventType.ON_LIEZHUAN_UPDATE, data);
                    }, "Main_Panel");
                }
            });
        }
    }

    /// <summary>
    /// The reply must be shaped as data.baseInfo and/or data.attrInfo. A missing "data" key skips
    /// straight to the progress request, and each missing block is skipped on its own.
    /// </summary>
    void OnMineUpdate(JsonData data)
    {
        if (Jump.Tool.CommonUtil.hasKey(data, "data"))
        {
            if (Jump.Tool.CommonUtil.hasKey(data["data"], "baseInfo"))
            {
                // The code written here is replaced again by getUserisCode the next time BeginAni
                // runs.
                Code.text = data["data"]["baseInfo"]["code"].ToString();
                Name.text = data["data"]["baseInfo"]["name"].ToString();
                Global_Data.Instance.Name = data["data"]["baseInfo"]["name"].ToString();
            }
            if (Jump.Tool.CommonUtil.hasKey(data["data"], "attrInfo"))
            {
                // Every attrInfo value goes through int.Parse or long.Parse. A non-integer value
                // throws and ends the method before GameView is hidden and progress is requested,
                // leaving Global_Data partly updated.
                Global_Data.Instance.myMoney = int.Parse(data["data"]["attrInfo"]["money"].ToString());
                // All five SilkBagMoney slots are stored, but AllAsset shows only the first three.
                Global_Data.Instance.SilkBagMoney[0] = int.Parse(data["data"]["attrInfo"]["tips1"].ToString());
                Global_Data.Instance.SilkBagMoney[1] = int.Parse(data["data"]["attrInfo"]["tips2"].ToString());
                Global_Data.Instance.SilkBagMoney[2] = int.Parse(data["data"]["attrInfo"]["tips3"].ToString());
                Global_Data.Instance.SilkBagMoney[3] = int.Parse(data["data"]["attrInfo"]["tips4"].ToString());
                Global_Data.Instance.SilkBagMoney[4] = int.Parse(data["data"]["attrInfo"]["tips5"].ToString());
                Global_Data.Instance.generalPositionCount = int.Parse(data["data"]["attrInfo"]["generalPositionCount"].ToString());
                Global_Data.Instance.generalSkillStoneCount = int.Parse(data["data"]["attrInfo"]["generalSkillStoneCount"].ToString());
                //招贤函
                Global_Data.Instance.commander[0] = int.Parse(data["data"]["attrInfo"]["commander2"].ToString());
                // The keys map crosswise: commander[0] comes from commander2 and commander[1] from
                // commander1, so AllAsset[4] shows commander2 and AllAsset[5] shows commander1.
                Global_Data.Instance.commander[1] = int.Parse(data["data"]["attrInfo"]["commander1"].ToString());
                Global_Data.Instance.commander[2] = int.Parse(data["data"]["attrInfo"]["commander3"].ToString());
                Global_Data.Instance.commander[3] = int.Parse(data["data"]["attrInfo"]["commander4"].ToString());
                //体力
                Global_Data.Instance.physical = int.Parse(data["data"]["attrInfo"]["physical"].ToString());
                Global_Data.Instance.physicalMax = int.Parse(data["data"]["attrInfo"]["physicalMax"].ToString());
                // The server value is multiplied by 1000 before conversion; for example, 5 becomes
                // 5000.
                Global_Data.Instance.physicalUpdateTime = Jump.Tool.CommonUtil.convertLongDateTime(long.Parse(data["data"]["attrInfo"]["physicalUpdateTime"].ToString()) * 1000);
                Debug.Log(Global_Data.Instance.physicalUpdateTime);
                //等级
                Global_Data.Instance.level = int.Parse(data["data"]["attrInfo"]["level"].ToString());
                // Level feeds the below-3 gates on ChangeWuJiang and OnGmaeButton, so those gates
                // use the value from the latest reply.
                Global_Data.Instance.curExp = int.Parse(data["data"]["attrInfo"]["curExp"].ToString());
                Global_Data.Instance.maxExp = int.Parse(data["data"]["attrInfo"]["maxExp"].ToString());
                Level.text = Global_Data.Instance.level.ToString();
                // Amounts from 100000 up are shown in units of 10000 using integer division:
                // 123456 becomes "x 12w", while 99999 is shown in full as "x 99999".
                if (Global_Data.Instance.myMoney >= 100000)
                {
                    AllAsset[0].text = "x " + Global_Data.Instance.myMoney / 10000 + "w";
                }
                else
                {
                    AllAsset[0].text = "x " + Global_Data.Instance.myMoney;
                }
                AllAsset[1].text = "x " + Global_Data.Instance.SilkBagMoney[0];
                AllAsset[2].text = "x " + Global_Data.Instance.SilkBagMoney[1];
                AllAsset[3].text = "x " + Global_Data.Instance.SilkBagMoney[2];
                AllAsset[4].text = "x " + Global_Data.Instance.commander[0];
                AllAsset[5].text = "x " + Global_Data.Instance.commander[1];
                AllAsset[6].text = "x " + Global_Data.Instance.commander[2];
                AllAsset[7].text = "x " + Global_Data.Instance.commander[3];
                AllAsset[8].text = "x " + Global_Data.Instance.generalSkillStoneCount;
            }
        }
        // GameView stays hidden until the level-info reply succeeds. A failed reply leaves it
        // hidden until the next successful call.
        GameView.gameObject.SetActive(false);
        LoginService.getUserLevelInfo(this, null, delegate (object obj) {
            if (Jump.Tool.CommonUtil.getStatus(obj) == "success")
            {
                JsonData data = (JsonData)obj;
                Debug.Log(data.ToJson());
                if (Jump.Tool.CommonUtil.hasKey(data["data"], "userLevelInfo"))
                {
                    GameName[0].text = "三國紛爭";
                    JinDuNum[0].text = "";
                    // The levelId from the reply is used as the key into SectionConfig, and the
                    // section's Name is shown as progress.
                    SectionConfig mSectionConfig = GameConfigDataBase.GetConfigData<SectionConfig>(data["data"]["userLevelInfo"]["levelId"].ToString());
                    JinDu[0].text = "進度："+ mSectionConfig.Name; //章节
                } else 
                {
                    JinDu[0].text = "進度："; //章节
                }
                if (Jump.Tool.CommonUtil.hasKey(data["data"], "userGeneralLevelInfo"))
                {
                    GameName[1].text = "武將列傳";
                    JinDuNum[1].text = "";
                    string[] nameList = new string[10] { "呂布傳", "孫權傳", "關羽傳", "司馬傳", "董卓傳", "周瑜傳", "諸葛傳", "劉備傳", "貂蟬傳", "曹操傳" };
                    // Section numbers start at 1, so section 3 picks the third name in the list.
                    JinDu[1].text = "進度：" + nameList[int.Parse(data["data"]["userGeneralLevelInfo"]["section"].ToString()) - 1]; //章节
                }
                else
                {
                    JinDu[1].text = "進度："; //章节
                }
                //星星进度
                if (Jump.Tool.CommonUtil.hasKey(data["data"], "userLevelTotalScore"))
                {
                    // Each total is overwritten only when its key is present. Otherwise the value
                    // already in Global_Data is kept and shown.
                    Global_Data.Instance.userLevelTotalScore = int.Parse(data["data"]["userLevelTotalScore"].ToString());
                }
                if (Jump.Tool.CommonUtil.hasKey(data["data"], "levelTotalScore"))
                {
                    Global_Data.Instance.levelTotalScore = int.Parse(data["data"]["levelTotalScore"].ToString());
                }
                if (Jump.Tool.CommonUtil.hasKey(data["data"], "userGeneralTotalScore"))
                {
                    Global_Data.Instance.userGeneralTotalScore = int.Parse(data["data"]["userGeneralTotalScore"].ToString());
                }
                if (Jump.Tool.CommonUtil.hasKey(data["data"], "generalLevelTotalScore"))
                {
                    Global_Data.Instance.generalLevelTotalScore = int.Parse(data["data"]["generalLevelTotalScore"].ToString());
                }

                // This shows earned over total, for example "45/90", for each of the two entries.
                StarJunDu[0].text = Global_Data.Instance.userLevelTotalScore + "/" + Global_Data.Instance.levelTotalScore;
                StarJunDu[1].text = Global_Data.Instance.userGeneralTotalScore + "/" + Global_Data.Instance.generalLevelTotalScore;
                GameView.gameObject.SetActive(true);
            }
        });
    }

    void onClose()
    {
        MusicManager.instance.playEffect("touch");
        // The callback is empty, so nothing runs after the panel closes.
        CloseUI(delegate (string str) { });
    }

    void Update()
    {
    }

    void OnEnable()
    {
    }

    /// <summary>
    /// The view is filled purely from Global_Data and War_Data, with no request. It shows whatever
    /// the last OnMineUpdate or other writer stored.
    /// </summary>
    public override void BeginAni()
    {
        Code.text = Jump.Tool.CommonUtil.getUserisCode();
        // canLogic controls both the code text and the button that opens GMKuang.
        if (Global_Data.Instance.canLogic)
        {
            Code.gameObject.SetActive(true);
            GMKuangButton.gameObject.SetActive(true);
        }
        else
        {
            Code.gameObject.SetActive(false);
            GMKuangButton.gameObject.SetActive(false);
        }
        Name.text = Global_Data.Instance.Name;
        // An empty Icon or "0" gives the default head sprite. Any other value must parse as an int
        // hero id with a HeroConfig entry, and its icon plus "_h" is loaded.
        if (!string.IsNullOrEmpty(Global_Data.Instance.Icon))
        {
            if (int.Parse(Global_Data.Instance.Icon) == 0)
            {
                Head.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb("chushi_h");
            }
            else
            {
                int heroId = int.Parse(Global_Data.Instance.Icon);
                HeroConfig mHeroConfig = GameConfigDataBase.GetConfigData<HeroConfig>(heroId.ToString());
                Head.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(mHeroConfig.icon + "_h");
            }
        }
        else
        {
            Head.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb("chushi_h");
        }
        Level.text = Global_Data.Instance.level.ToString();
        // This repeats the money and asset formatting from OnMineUpdate; the two copies must
        // change together to stay consistent.
        if (Global_Data.Instance.myMoney >= 100000)
        {
            AllAsset[0].text = "x " + Global_Data.Instance.myMoney / 10000 + "w";
        }
        else
        {
            AllAsset[0].text = "x " + Global_Data.Instance.myMoney;
        }
        AllAsset[1].text = "x " + Global_Data.Instance.SilkBagMoney[0];
        AllAsset[2].text = "x " + Global_Data.Instance.SilkBagMoney[1];
        AllAsset[3].text = "x " + Global_Data.Instance.SilkBagMoney[2];
        AllAsset[4].text = "x " + Global_Data.Instance.commander[0];
        AllAsset[5].text = "x " + Global_Data.Instance.commander[1];
        AllAsset[6].text = "x " + Global_Data.Instance.commander[2];
        AllAsset[7].text = "x " + Global_Data.Instance.commander[3];
        AllAsset[8].text = "x " + Global_Data.Instance.generalSkillStoneCount;

        // With generalPositionCount 4, slots 4 and 5 show Logic and hide the hero. Slots 0 to 3
        // then depend on ShangZhenIndex.
        for (int i = 0; i < 6; i++)
        {
            if (i >= Global_Data.Instance.generalPositionCount)
            {
                Icon[i].transform.parent.gameObject.SetActive(false);
                IconCamp[i].gameObject.SetActive(false);
                NoShangzhen[i].SetActive(false);
                Logic[i].SetActive(true);
            }
            else
            {
                // An id of 0 marks an open slot with no hero placed.
                if (Singleton<War_Data>.Instance.ShangZhenIndex[i] == 0)
                {
                    Icon[i].transform.parent.gameObject.SetActive(false);
                    IconCamp[i].gameObject.SetActive(false);
                    NoShangzhen[i].SetActive(true);
                    Logic[i].SetActive(false);
                }
                else
                {
                    Icon[i].transform.parent.gameObject.SetActive(true);
                    IconCamp[i].gameObject.SetActive(true);
                    // The slot's id is looked up in ShangZhenList by Id; the first match is used.
                    var hero = Singleton<War_Data>.Instance.ShangZhenList.Find(b => b.Id == Singleton<War_Data>.Instance.ShangZhenIndex[i]);
                    if (hero != null)
                    {
                        Icon[i].sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(hero.icon);
                        // Camp numbers start at 1 while sprite names start at 0, so camp 1 loads
                        // Camp_0.
                        IconCamp[i].sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/BuZhen/Camp_" + (hero.camp - 1));
                        IconName[i].text = hero.name;
                        IconLevel[i].text = "Lv." + hero.level;
                        NoShangzhen[i].SetActive(false);
                        Logic[i].SetActive(false);
                    }
                    else
                    {
                        // Here the icon and camp are already activated but keep their previous
                        // sprites and texts, and NoShangzhen and Logic keep their previous state.
                        Debug.Log("查询武将出错" + Singleton<War_Data>.Instance.ShangZhenIndex[i]);
                    }
                }
            }
        }
    }

    public override void EndAni()
    {

    }
    //重新刷新金钱武将
    void gotoMine()
    {
        // The stored loginType is sent as "type". A successful reply goes through OnMineUpdate,
        // which redraws the assets and requests progress again. A failed reply is ignored.
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("type", Global_Data.Instance.loginType);
        LoginService.findUserInfo(this, dict, delegate (object obj) {
            if (Jump.Tool.CommonUtil.getStatus(obj) == "success")
            {
                JsonData data = (JsonData)obj;
                Debug.Log(data.ToJson());
                OnMineUpdate(data);
            }

        });
    }
}
