using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIFrameWork;
using Jump.Service;
using LitJson;

/// <summary>
/// The hub: the player's name, level, stamina and money, a button per story level, and the
/// buttons that open the other screens the way their other callers open them.
/// </summary>
public class Main_Panel : BaseUI
{
    private Text Name;
    private Text Level;
    private Text Physical;
    private Text Money;
    private ScrollRect LevelView;
    private GuideMask Newbie;

    void Awake()
    {
        currentUIType.type = UIFormType.Normal;
        currentUIType.mode = UIFormShowMode.Normal;
        currentUIType.lucenyType = UIFormLucenyType.Lucency;
        Name = UnityHelper.Find(transform, "Name").GetComponent<Text>();
        Level = UnityHelper.Find(transform, "Level").GetComponent<Text>();
        Physical = UnityHelper.Find(transform, "Physical").GetComponent<Text>();
        Money = UnityHelper.Find(transform, "Money").GetComponent<Text>();
        LevelView = UnityHelper.Find(transform, "LevelView").GetComponent<ScrollRect>();

        UnityHelper.Find(transform, "LieZhuan").GetComponent<Button>().onClick.AddListener(OnLieZhuan);
        UnityHelper.Find(transform, "BuZhen").GetComponent<Button>().onClick.AddListener(() =>
        {
            MusicManager.instance.playEffect("touch");
            if (Locked())
                return;
            UIManager.instance.ShowUIasy("BuZhen_Panel", (str) =>
            {
                EventCenter.Broadcast(eEventType.ON_UPDATE, "BuZhen_Panel", "Main_Panel");
            }, "Main_Panel");
        });
        UnityHelper.Find(transform, "Mine").GetComponent<Button>().onClick.AddListener(OnMine);
        UnityHelper.Find(transform, "Target").GetComponent<Button>().onClick.AddListener(OnTarget);
        UnityHelper.Find(transform, "JiShi").GetComponent<Button>().onClick.AddListener(() =>
        {
            MusicManager.instance.playEffect("touch");
            UIManager.instance.ShowUIasy("JiShi_Panel", (str) => { }, "Main_Panel");
        });
        UnityHelper.Find(transform, "JiangLi").GetComponent<Button>().onClick.AddListener(() => { OnJiangLi(0); });
        UnityHelper.Find(transform, "LieZhuanJiangLi").GetComponent<Button>().onClick.AddListener(() => { OnJiangLi(1); });
        UnityHelper.Find(transform, "Setting").GetComponent<Button>().onClick.AddListener(() =>
        {
            MusicManager.instance.playEffect("touch");
            UIManager.instance.ShowUI("Setting_Panel");
        });
        EventCenter.AddListener<string, string>(eEventType.ON_UPDATE, OnUpdate);
        Newbie = UnityHelper.Find(transform, "Newbie").GetComponent<GuideMask>();
    }

    public override void BeginAni()
    {
        Refresh();
    }

    void OnUpdate(string pageName, string comePageName)
    {
        // ON_UPDATE reaches every listening screen; only messages that name this class refresh it.
        if (pageName != GetType().ToString())
            return;
        Refresh();
        // The biography guide resumes here only on return from the level-up card while that guide
        // is the one in progress.
        if (comePageName == "LevelUp_PopUp" && Global_Data.Instance.NowNewBie == "LieZhuan")
            ShowNewBie();
    }

    /// <summary>
    /// The biography guide's step after the level-up card's: its text, and the ring and finger on
    /// the biography button (Newbie's children: 0 ring, 1 text panel, 2 finger).
    /// </summary>
    void ShowNewBie()
    {
        // The current step index is used as it stands; nothing advances it here.
        NewbieConfig step = Global_Data.Instance.NewbieThisTimeList[Global_Data.Instance.NewbieThisTimeIndex];
        RectTransform target = UnityHelper.Find(transform, "LieZhuan").GetComponent<RectTransform>();
        Newbie.gameObject.SetActive(true);
        Newbie.color = new Color(0, 0, 0, 0.5f);
        Newbie.TargetItem = target;
        Newbie.transform.Find("Panel/TitleName").GetComponent<Text>().text = step.Name;
        Newbie.transform.Find("Panel/Info0").GetComponent<Text>().text = step.Info;
        // The ring and the finger go onto the button; child 1, the text panel, keeps its place.
        Newbie.transform.GetChild(0).position = target.position;
        Newbie.transform.GetChild(2).position = target.position;
    }

    void Refresh()
    {
        Name.text = Global_Data.Instance.Name;
        Level.text = "Lv." + Global_Data.Instance.level;
        Physical.text = Global_Data.Instance.physical + "/" + Global_Data.Instance.physicalMax;
        Money.text = "x " + Global_Data.Instance.myMoney;
        // One button per story level: the hidden template is the first child of the content.
        Transform content = LevelView.content;
        List<SectionConfig> sections = Global_Data.Instance.SectionList;
        // The buttons are built once: a content with more than the template child already has
        // them. With no SectionList yet, nothing is built and a later Refresh tries again.
        if (sections == null || content.childCount > 1)
            return;
        for (int i = 0; i < sections.Count; i++)
        {
            SectionConfig section = sections[i];
            GameObject button = Instantiate(content.GetChild(0).gameObject, content);
            button.name = section.Id.ToString();
            button.transform.GetChild(0).GetComponent<Text>().text = section.Name;
            button.SetActive(true);
            // section is declared inside the loop body, so each button keeps its own row.
            button.GetComponent<Button>().onClick.AddListener(() => { OnLevel(section); });
        }
    }

    void OnLevel(SectionConfig section)
    {
        MusicManager.instance.playEffect("touch");
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("type", 1);
        dic.Add("section", section.ChapterId);
        dic.Add("level", section.Level);
        dic.Add("difficulty", section.Difficulty);
        LevelService.enterLevel(this, dic, (obj) =>
        {
            if (Jump.Tool.CommonUtil.getStatus(obj) != "success")
            {
                ShowFail(obj);
                return;
            }
            JsonData d = (JsonData)obj;
            if (Jump.Tool.CommonUtil.hasKey(d["data"]["levelLogInfo"], "spendPhysical"))
                Global_Data.Instance.physical -= int.Parse(d["data"]["levelLogInfo"]["spendPhysical"].ToString());
            Singleton<War_Data>.Instance.levelLogId = d["data"]["levelLogInfo"]["levelLogId"].ToString();
            UIManager.instance.ShowUIasy("War_Panel", (string str) =>
            {
                // true marks a first entry, so War_Panel plays the level's opening talk.
                EventCenter.Broadcast(eEventType.GAME_INFO, section, true);
            }, "Main_Panel");
        });
    }

    /// <summary>The biography and the line-up open from level 3, as on the profile screen.</summary>
    static bool Locked()
    {
        // Level 3 and above opens the screen; below it the tip shows and the caller stops.
        if (Global_Data.Instance.level >= 3)
            return false;
        UIManager.instance.ShowTips("該功能3級解鎖");
        return true;
    }

    void OnLieZhuan()
    {
        MusicManager.instance.playEffect("touch");
        // The level-3 biography guide's hub step lasts until this button is clicked.
        Newbie.gameObject.SetActive(false);
        if (Locked())
            return;
        // Each open starts the biography at difficulty 1.
        Global_Data.Instance.liezhuan_difficulty = 1;
        Dictionary<string, object> parm = new Dictionary<string, object>();
        parm.Add("difficulty", Global_Data.Instance.liezhuan_difficulty);
        LevelService.LieZhuanLoadSectionList(this, parm, obj =>
        {
            if (Jump.Tool.CommonUtil.getStatus(obj) != "success")
            {
                ShowFail(obj);
                return;
            }
            JsonData jData = obj as JsonData;
            UIManager.instance.ShowUIasy("LieZhuan_Panel", (str) =>
            {
                EventCenter.Broadcast(eEventType.ON_LIEZHUAN_UPDATE, jData);
            }, "Main_Panel");
        });
    }

    void OnMine()
    {
        MusicManager.instance.playEffect("touch");
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("type", Global_Data.Instance.loginType);
        // The profile screen gets a fresh findUserInfo reply instead of the values stored at
        // sign-in.
        LoginService.findUserInfo(this, dict, obj =>
        {
            if (Jump.Tool.CommonUtil.getStatus(obj) != "success")
            {
                ShowFail(obj);
                return;
            }
            JsonData data = (JsonData)obj;
            UIManager.instance.ShowUIasy("Mine_Panel", (str) =>
            {
                EventCenter.Broadcast(eEventType.ON_MINE_UPDATE, data);
            }, "Main_Panel");
        });
    }

    void OnTarget()
    {
        MusicManager.instance.playEffect("touch");
        LoginService.getLastestDailyTaskUserLog(this, null, obj =>
        {
            if (Jump.Tool.CommonUtil.getStatus(obj) != "success")
            {
                ShowFail(obj);
                return;
            }
            JsonData jData = obj as JsonData;
            UIManager.instance.ShowUIasy("Target_Panel", (str) =>
            {
                EventCenter.Broadcast<JsonData>(eEventType.ON_TARGET, jData["data"]);
            }, "Main_Panel");
        });
    }

    /// <summary>Score rewards: type 0 for the story levels, 1 for the biographies.</summary>
    void OnJiangLi(int type)
    {
        MusicManager.instance.playEffect("touch");
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("type", type);
        LevelService.getLevelScoreRewardList(this, dict, obj =>
        {
            if (Jump.Tool.CommonUtil.getStatus(obj) != "success")
            {
                ShowFail(obj);
                return;
            }
            JsonData jData = obj as JsonData;
            UIManager.instance.ShowUIasy("JiangLi_Panel", (str) =>
            {
                // type is captured, so the rewards screen learns which list it was sent.
                EventCenter.Broadcast<JsonData, int>(eEventType.ON_JIANGLI, jData, type);
            }, "Main_Panel");
        });
    }

    void ShowFail(object obj)
    {
        // A reply that is not JsonData, or that has no message, shows the fixed failure text.
        JsonData data = obj as JsonData;
        UIManager.instance.ShowTips(data != null && Jump.Tool.CommonUtil.hasKey(data, "message") ? data["message"].ToString() : "失败");
    }
}
