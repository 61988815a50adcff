/*
 * Shows the level-up popup and wires its buttons. When a LEVEL_UP event arrives, onJson writes the
 * new level, physical and experience values into Global_Data, shows the reward box button if there
 * is a drop list, and fills up to four slots with newly opened functions. Clicking a slot runs
 * onOpenButton, which uses the funcId that onJson stored for that slot to close this popup and
 * open the matching panel, sometimes after a service request. OnUpdate and onNewBie drive a
 * two-step newbie guide over the slot list, sharing progress through
 * Global_Data.Instance.NewbieThisTimeIndex.
 */
using UnityEngine;
using System.Collections.Generic;
using UIFrameWork;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using DG.Tweening;
using LitJson;

public class LevelUp_PopUp : BaseUI

{

    /// <summary>
    /// Holds Text objects to destroy on the next onJson; onJson empties it after destroying them.
    /// </summary>
    List<Text> jinengTextList = new List<Text>();

    /// <summary>
    /// The four slot buttons, collected once in Awake in child order; onJson and onOpenButton
    /// address them by the same index 0 to 3.
    /// </summary>
    List<Button> xingongnengList = new List<Button>();

    /// <summary>
    /// funcId per slot, parallel to xingongnengList; after an onJson with a non-empty openFuncList
    /// it holds exactly four entries, with 0 for unused slots.
    /// </summary>
    List<int> xingongnengID = new List<int>();

    /// <summary>
    /// funcVar1 per slot as a string, parallel to xingongnengID, with "" when the entry has no
    /// funcVar1 or the slot is unused.
    /// </summary>
    List<string> xingongnengValue = new List<string>();

    string[] name={"陣型","三国纷争","三国鼎立","集市","每日任務", "簽到","武將列傳","兵營","武將","","","","","",};



    private RectTransform Kuang;

    private Text dengjiNum;

    private Text tiliNum;

    private Transform jiangliList;

    private Transform xingongneng;

    private Button BoxButton;

    private Transform Box;

    private GuideMask Newbie;

    private Material MaskQuan;

    /// <summary>
    /// Drop list from the last onJson, or null when that level-up had no reward; the box button
    /// sends it on.
    /// </summary>
    private JsonData boxHaveData;


    /// <summary>
    /// Empty override; the pop-in scale is done in OnEnable.
    /// </summary>
    public override void BeginAni()
    {
        
    }
    public override void EndAni()
    {
        
    }


    void OnEnable()
    {
        // Each time the popup is enabled the frame grows from zero to full size over 0.25 seconds.
        // Unity runs Awake before the first OnEnable, so Kuang is already assigned here.
        Kuang.transform.localScale = Vector3.zero;
        Kuang.transform.DOScale(1, 0.25f);
    }
    void Awake()
    {
        // Registers the popup with the UI framework as a normal, transparent popup.
        currentUIType.type = UIFormType.PopUp;
        currentUIType.mode = UIFormShowMode.Normal;
        currentUIType.lucenyType = UIFormLucenyType.Lucency;
        transform.Find("Kuang/BG").GetComponent<Button>().onClick.AddListener(() =>
        {

            // Tapping the background closes the popup with an empty callback, so no other panel is
            // opened.
            CloseUI((str) => {  },false);
        });
        Kuang = transform.Find("Kuang").GetComponent<RectTransform>();
        dengjiNum = transform.Find("Kuang/dengjiNum").GetComponent<Text>();
        tiliNum = transform.Find("Kuang/tiliNum").GetComponent<Text>();
        
        jiangliList = transform.Find("Kuang/jiangliList");

        xingongneng = transform.Find("Kuang/xingongneng");

        for (int i = 0; i < 4; i++)
        {
            // Requires xingongnengList to have at least four children, since GetChild(i) runs for
            // i from 0 to 3.
            Button button = transform.Find("Kuang/xingongneng/xingongnengList").GetChild(i).GetComponent<Button>();
            // The loop variable is copied because a C# for loop shares one i across iterations.
            // Without the copy, every lambda would read i after the loop ends, which is 4, and all
            // buttons would pass 4.
            int Index = i;
            button.onClick.AddListener(() => {
                onOpenButton(Index);
            });
            xingongnengList.Add(button);
        }

        BoxButton = UnityHelper.Find(transform, "BoxButton").GetComponent<Button>();

        BoxButton.onClick.AddListener(()=> {
            // Hidden on click so the same reward cannot be opened twice; onJson shows it again on
            // the next level-up with a reward.
            BoxButton.gameObject.SetActive(false);
            UIManager.instance.ShowUI("BoxHave_PopUp");
            // Sends the drop list stored by the last onJson, with null as the second argument,
            // after the box popup has been shown.
            EventCenter.Broadcast<JsonData, JsonData>(eEventType.BOX_HAVE, boxHaveData, null);
        });

        Box = UnityHelper.Find(transform, "Box");

        // Listeners are added in Awake and removed in OnDestroy.
        EventCenter.AddListener<JsonData>(eEventType.LEVEL_UP, onJson);

        EventCenter.AddListener<string, string>(eEventType.ON_UPDATE, OnUpdate);


        Newbie = UnityHelper.Find(transform, "Newbie").GetComponent<GuideMask>();
        // A tap on the guide overlay advances the guide through onNewBie.
        Newbie.transform.GetComponent<Button>().onClick.AddListener(delegate
        {
            onNewBie();
        });
        // Keeps the material of the overlay's first child so onNewBie can move its highlight
        // centre.
        MaskQuan = Newbie.transform.GetChild(0).GetComponent<Image>().material;
        // The pointer child pulses between its scale and 2 every half second, forever, using yoyo
        // loops.
        Newbie.transform.GetChild(2).transform.DOScale(2,0.5f).SetLoops(-1,LoopType.Yoyo);



    }

    void OnDestroy()
    {
        EventCenter.RemoveListener<JsonData>(eEventType.LEVEL_UP, onJson);
        EventCenter.RemoveListener<string, string>(eEventType.ON_UPDATE, OnUpdate);
    }

    /// <summary>
    /// Second step of the guide started in OnUpdate. It only acts while NewbieThisTimeIndex is 0
    /// and then raises it to 1, so repeated taps do nothing more. The TouchNext parameter is not
    /// read here.
    /// </summary>
    public void onNewBie(bool TouchNext = false)
    {
        MusicManager.instance.HelpStop();
        if (Global_Data.Instance.NewbieThisTimeIndex == 0)
        {
            Global_Data.Instance.NewbieThisTimeIndex++;
            // Changes the overlay from the dialog (child 1) to the highlight (child 0) and pointer
            // (child 2). The overlay colour becomes fully transparent so only the highlight shows.
            Newbie.transform.GetChild(0).gameObject.SetActive(true);
            Newbie.transform.GetChild(1).gameObject.SetActive(false);
            Newbie.transform.GetChild(2).gameObject.SetActive(true);
            Newbie.color = new Color(0, 0, 0, 0);
            // Points the guide at the first slot, so the player is led to the first opened
            // function.
            Newbie.TargetItem = xingongnengList[0].transform.GetComponent<RectTransform>();
            transform.Find("Kuang/xingongneng/xingongnengListMask").gameObject.SetActive(false);
            Newbie.transform.GetChild(2).gameObject.SetActive(true);
            // Places the pointer half a world unit down and left of the first slot, offset by
            // (-1.5, -1.5).
            Newbie.transform.GetChild(2).transform.position = xingongnengList[0].transform.position+new Vector3(-1.5f,-1.5f,0);
            // Moves the shader highlight to a fixed centre through the material's _Center
            // property.
            MaskQuan.SetVector("_Center", new Vector4(164, -125, 0, 0));
        }
    }

    /// <summary>
    /// Starts the first guide step only when all of these hold: the page being updated is this
    /// popup (GetType().ToString() gives "LevelUp_PopUp"), the player is returning from
    /// BoxHave_PopUp, the level is 3, and the guide key "liubeiOnBattle" is not yet recorded.
    /// </summary>
    void OnUpdate(string pageName, string comePageName)
    {
        if (pageName == this.GetType().ToString())
        {
            if (comePageName == "BoxHave_PopUp" && Global_Data.Instance.level == 3)
            {
                if (!Global_Data.Instance.UserGuideList.Contains("liubeiOnBattle"))
                {
                    Global_Data.Instance.NewbieThisTimeIndex = 0;

                    // Selects the NewbieConfig entries whose node is "LieZhuan". The index reads
                    // below need at least one such entry.
                    Global_Data.Instance.NewbieThisTimeList = Global_Data.Instance.NewbieList.FindAll(delegate (NewbieConfig a) { return a.node == "LieZhuan"; });
                    Global_Data.Instance.NowNewBie = "LieZhuan";

                    Newbie.gameObject.SetActive(true);
                    Newbie.transform.GetChild(0).gameObject.SetActive(false);
                    Newbie.transform.GetChild(1).gameObject.SetActive(true);
                    Newbie.transform.GetChild(2).gameObject.SetActive(false);
                    // Shows the dialog child over a half-transparent dark overlay and targets the
                    // slot-list mask, which is made visible below.
                    Newbie.color = new Color(0, 0, 0, 0.5f);
                    Newbie.TargetItem = transform.Find("Kuang/xingongneng/xingongnengListMask").GetComponent<RectTransform>();
                    transform.Find("Kuang/xingongneng/xingongnengListMask").gameObject.SetActive(true);
                    // The title and text come from guide entry 0, because NewbieThisTimeIndex was
                    // just reset.
                    Newbie.transform.GetChild(1).Find("TitleName").GetComponent<Text>().text = Global_Data.Instance.NewbieThisTimeList[Global_Data.Instance.NewbieThisTimeIndex].Name;
                    Newbie.transform.GetChild(1).Find("Info0").GetComponent<Text>().text = Global_Data.Instance.NewbieThisTimeList[Global_Data.Instance.NewbieThisTimeIndex].Info;

                    // The dialog pops in from zero to full size over 0.4 seconds with an overshoot
                    // ease.
                    Newbie.transform.GetChild(1).transform.localScale = Vector3.zero;
                    Newbie.transform.GetChild(1).transform.DOScale(1, 0.4f).SetEase(Ease.OutBack);
                    // A voice line is played only when the entry names one. Any sound already
                    // playing is stopped first so the two do not overlap.
                    if (!string.IsNullOrEmpty(Global_Data.Instance.NewbieThisTimeList[Global_Data.Instance.NewbieThisTimeIndex].Music))
                    {
                        MusicManager.instance.HelpStop();
                        MusicManager.instance.HelpTalk(Global_Data.Instance.NewbieThisTimeList[Global_Data.Instance.NewbieThisTimeIndex].Music);
                    }



                }
               
            }
            
        }
        
    }


    /**
     *開啟按鈕 
     **/
    void onOpenButton(int Index)
    {
        Debug.Log("點擊了"+Index);
        // Chooses the action from the funcId onJson stored for this slot. xingongnengID must
        // already hold an entry at Index. IDs 1 and 9 behave the same, as do 5 and 6, and 7 and
        // 10. Both 3 and the padding value 0 do nothing.
        if (xingongnengID[Index]==1)
        {
            // Each branch closes this popup first and opens the next panel in the close callback.
            // Main_Panel is passed as the page to return to.
            CloseUI((str) => {
                UIManager.instance.ShowUIasy("BuZhen_Panel",(str1)=> {

                    EventCenter.Broadcast(eEventType.ON_UPDATE, "BuZhen_Panel", "Main_Panel");

                }, "Main_Panel");
            },false);
        }
        else if (xingongnengID[Index] == 2)
        {           
            CloseUI((str) => {
                UIManager.instance.ShowUI("Main_Panel","Main_Panel");
                EventCenter.Broadcast(eEventType.ON_UPDATE, "Main_Panel", "Mine_Panel");
            },false);
        }
        else if (xingongnengID[Index] == 3)
        {
            
        }
        else if (xingongnengID[Index] == 4)
        {
            CloseUI((str) => {
                UIManager.instance.ShowUIasy("JiShi_Panel", (str1) =>
                {


                },"Main_Panel");
            }, false);
        }
        else if (xingongnengID[Index] == 5)
        {
            // The daily task log is fetched before closing, so the popup stays open when the
            // request does not report "success".
            Jump.Service.LoginService.getLastestDailyTaskUserLog(this, null, obj =>
            {
                if ("success" == Jump.Tool.CommonUtil.getStatus(obj))
                {
                    JsonData jData = obj as JsonData;
                    Debug.Log(jData.ToJson());

                    CloseUI((str) => {
                        UIManager.instance.ShowUIasy("Target_Panel", (str1) =>
                        {
                            // The request's "data" object is handed to the target panel once it
                            // has opened.
                            EventCenter.Broadcast<JsonData>(eEventType.ON_TARGET, jData["data"]);

                        }, "Main_Panel");
                    }, false);

                }
            });
        }
        else if (xingongnengID[Index] == 6)
        {
            Jump.Service.LoginService.getLastestDailyTaskUserLog(this, null, obj =>
            {
                if ("success" == Jump.Tool.CommonUtil.getStatus(obj))
                {
                    JsonData jData = obj as JsonData;
                    Debug.Log(jData.ToJson());

                    CloseUI((str) => {
                        UIManager.instance.ShowUIasy("Target_Panel", (str1) =>
                        {
                            EventCenter.Broadcast<JsonData>(eEventType.ON_TARGET, jData["data"]);

                        }, "Main_Panel");
                    }, false);

                }
            });            
        }
        else if (xingongnengID[Index] == 7)
        {
            // The list is always requested at difficulty 1, which is stored in Global_Data first
            // so other screens read the same value.
            Global_Data.Instance.liezhuan_difficulty = 1;

            Dictionary<string, object> parm = new Dictionary<string, object>();
            parm.Add("difficulty", Global_Data.Instance.liezhuan_difficulty);
            Jump.Service.LevelService.LieZhuanLoadSectionList(this, parm, obj =>
            {
                if ("success" == Jump.Tool.CommonUtil.getStatus(obj))
                {
                    JsonData jData = obj as JsonData;
                    Debug.Log(jData.ToJson());

                    CloseUI((str) => {

                        // While the guide overlay is showing, the guide takes priority. The
                        // overlay is hidden and Main_Panel is opened with "LevelUp_PopUp" as the
                        // source page, instead of LieZhuan_Panel.
                        if (Newbie.gameObject.activeSelf)
                        {
                            Newbie.gameObject.SetActive(false);
                            UIManager.instance.ShowUIasy("Main_Panel", (str1) =>
                            {
                                EventCenter.Broadcast(eEventType.ON_UPDATE, "Main_Panel", "LevelUp_PopUp");
                            }, "Main_Panel");
                        }
                        else
                        {
                            UIManager.instance.ShowUIasy("LieZhuan_Panel", (str1) =>
                            {
                                EventCenter.Broadcast(eEventType.ON_LIEZHUAN_UPDATE, jData);

                            }, "Main_Panel");
                        }

                    }, false);
                }
            });
        }
        else if (xingongnengID[Index] == 8)
        {
            Jump.Service.WujiangService.getUserSoldierList(this, null, obj =>
            {
                if ("success" == Jump.Tool.CommonUtil.getStatus(obj))
                {
                    // The soldier list is cleared and rebuilt from data.userSoldierList before the
                    // panel opens, so entries from an earlier load are not duplicated.
                    Singleton<War_Data>.Instance.ISoldierList.Clear();
                    JsonData jData = obj as JsonData;
                    JsonData soldierList = jData["data"]["userSoldierList"];
                    Debug.Log(soldierList.ToJson());
                    for (int i = 0; i < soldierList.Count; i++)
                    {
                        SoldierData S = new SoldierData();
                        S.Init(soldierList[i]);
                        Debug.Log("士兵" + S.Id + S.name);
                        Singleton<War_Data>.Instance.ISoldierList.Add(S);

                    }

                    CloseUI((str) => {
                        UIManager.instance.ShowUIasy("SoldierData_Panel", (str1) =>
                        {
                            

                        }, "Main_Panel");
                    }, false);

                }
            });
        }
        else if (xingongnengID[Index] == 9)
        {
            CloseUI((str) => {
                UIManager.instance.ShowUIasy("BuZhen_Panel", (str1) =>
                {

                    EventCenter.Broadcast(eEventType.ON_UPDATE, "BuZhen_Panel", "Main_Panel");

                }, "Main_Panel");
            }, false);
        }
        else if (xingongnengID[Index] == 10)
        {
            // Same flow as funcId 7, including the guide check.
            Global_Data.Instance.liezhuan_difficulty = 1;

            Dictionary<string, object> parm = new Dictionary<string, object>();
            parm.Add("difficulty", Global_Data.Instance.liezhuan_difficulty);
            Jump.Service.LevelService.LieZhuanLoadSectionList(this, parm, obj =>
            {
                if ("success" == Jump.Tool.CommonUtil.getStatus(obj))
                {
                    JsonData jData = obj as JsonData;
                    Debug.Log(jData.ToJson());

                    CloseUI((str) => {

                        if (Newbie.gameObject.activeSelf)
                        {
                            Newbie.gameObject.SetActive(false);
                            UIManager.instance.ShowUIasy("Main_Panel", (str1) =>
                            {
                                EventCenter.Broadcast(eEventType.ON_UPDATE, "Main_Panel", "LevelUp_PopUp");
                            }, "Main_Panel");
                        }
                        else
                        {
                            UIManager.instance.ShowUIasy("LieZhuan_Panel", (str1) =>
                            {
                                EventCenter.Broadcast(eEventType.ON_LIEZHUAN_UPDATE, jData);

                            }, "Main_Panel");
                        }

                    }, false);
                }
            });
        }

    }


    /// <summary>
    /// Handles LEVEL_UP data and expects the keys srcLevel, dstLevel, maxPhysical, addPhysical,
    /// curExp and maxExp. The int.Parse calls throw if a value is not an integer.
    /// </summary>
    void onJson(JsonData data)
    {
        // Old and new values share one Text, separated by a run of spaces.
        dengjiNum.text = data["srcLevel"] + "              " + data["dstLevel"];
        // The old physical maximum is read before the next line overwrites it. For example, with a
        // stored maximum of 100 and maxPhysical of 110, the text shows 100 then 110, and 110 is
        // stored.
        tiliNum.text = Global_Data.Instance.physicalMax + "              " + data["maxPhysical"];

        Global_Data.Instance.physicalMax = int.Parse(data["maxPhysical"].ToString());
        // Current physical is raised by addPhysical rather than replaced. For example, 40 plus an
        // addPhysical of 20 gives 60.
        Global_Data.Instance.physical = Global_Data.Instance.physical + int.Parse(data["addPhysical"].ToString());
        Global_Data.Instance.level = int.Parse(data["dstLevel"].ToString());
        Global_Data.Instance.curExp = int.Parse(data["curExp"].ToString());
        Global_Data.Instance.maxExp = int.Parse(data["maxExp"].ToString());
        // Destroys the Text objects from the previous display and empties the list.
        for (int i = 0; i < jinengTextList.Count; i++)
        {
            Destroy(jinengTextList[i].gameObject);
        }
        jinengTextList.Clear();

        // boxHaveData is only set when a non-empty dropList arrives; otherwise it is cleared and
        // the box button stays hidden.
        boxHaveData = null;
        if (Jump.Tool.CommonUtil.hasKey(data, "upgradeLevelReward") && data["upgradeLevelReward"]["dropList"].Count > 0)
        {
            boxHaveData = data["upgradeLevelReward"]["dropList"];
        }

        MusicManager.instance.playEffect("levelup");



        // Hides the box button when there is no reward. Otherwise it is shown again even if it was
        // hidden by an earlier click.
        BoxButton.gameObject.SetActive(boxHaveData != null);
        Box.localScale = Vector3.zero;
        // The box grows from nothing to scale 300 over 0.6 seconds with an elastic ease.
        Box.DOScale(300, 0.6f).SetEase(Ease.OutElastic);


        // With no openFuncList, or an empty one, the slot panel is hidden and the ID and value
        // lists keep their previous contents.
        if (Jump.Tool.CommonUtil.hasKey(data, "openFuncList") && data["openFuncList"].Count > 0)
        {
            Debug.Log("有新功能");
            xingongneng.gameObject.SetActive(true);
            xingongnengID.Clear();
            xingongnengValue.Clear();

            // Fills exactly four slots. Entries beyond the fourth are ignored, and missing ones
            // become hidden slots with ID 0 and "", so both lists stay aligned with the buttons.
            for (int i = 0; i < 4; i++)
            {
                
                if (i < data["openFuncList"].Count)
                {
                    {
                        xingongnengList[i].gameObject.SetActive(true);                        
                        int funcId = int.Parse(data["openFuncList"][i]["funcId"].ToString());

                        // The icon path ends with the funcId; for example, funcId 4 loads
                        // "UI_NEW/MainUI/open4".
                        xingongnengList[i].transform.GetChild(0).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/MainUI/open"+funcId);
                        xingongnengID.Add(funcId);

                        // funcVar1 is a 1-based index into a label table chosen by funcId. For
                        // example, "3" selects entry 2, the third label. Values outside a table's
                        // range throw.
                        if (Jump.Tool.CommonUtil.hasKey(data["openFuncList"][i], "funcVar1"))
                        {
                            string funcVar1 = data["openFuncList"][i]["funcVar1"].ToString();
                            xingongnengValue.Add(funcVar1);
                            if (funcId == 1)
                            {
                                xingongnengList[i].transform.GetChild(1).gameObject.SetActive(true);
                                string[] _paiwei = new string[8] { "第一人", "第二人", "第三人", "第四人", "第五人", "第六人", "第七人", "第八人" };
                                xingongnengList[i].transform.GetChild(1).GetChild(0).GetComponent<Text>().text = _paiwei[int.Parse(funcVar1) - 1];
                                // For funcId 1, the matching ShangZhenIndex entry is also reset to
                                // 0. For example, funcVar1 "2" clears index 1.
                                Singleton<War_Data>.Instance.ShangZhenIndex[int.Parse(funcVar1) - 1] = 0;
                            }
                            else if (funcId == 2)
                            {
                                xingongnengList[i].transform.GetChild(1).gameObject.SetActive(true);
                                string[] _paiwei = new string[6] { "群雄逐鹿", "赤壁鏖戰", "三足鼎立" , "南征北戰", "三國歸一", "三國歸一" };
                                xingongnengList[i].transform.GetChild(1).GetChild(0).GetComponent<Text>().text = _paiwei[int.Parse(funcVar1) - 1];
                            }
                            else if (funcId == 7)
                            {
                                xingongnengList[i].transform.GetChild(1).gameObject.SetActive(true);
                                string[] _paiwei = new string[13] { "呂布傳", "孫權傳", "關羽傳", "司馬傳", "董卓傳", "周瑜傳", "諸葛傳", "劉備傳", "貂蟬傳", "曹操傳", "曹操傳", "曹操傳", "曹操傳" };
                                xingongnengList[i].transform.GetChild(1).GetChild(0).GetComponent<Text>().text = _paiwei[int.Parse(funcVar1) - 1];
                            }
                            else if (funcId == 10)
                            {
                                xingongnengList[i].transform.GetChild(1).gameObject.SetActive(true);
                                string[] _paiwei = new string[10] { "簡單", "中等", "困難", "困難", "困難", "困難", "困難", "困難", "困難", "困難" };
                                xingongnengList[i].transform.GetChild(1).GetChild(0).GetComponent<Text>().text = _paiwei[int.Parse(funcVar1) - 1];
                            }


                            else
                            {
                                // Other funcIds keep their value but show no label.
                                xingongnengList[i].transform.GetChild(1).gameObject.SetActive(false);
                            }
                        }
                        else
                        {
                            xingongnengValue.Add("");
                            xingongnengList[i].transform.GetChild(1).gameObject.SetActive(false);
                        }

                                            }

                }
                else
                {
                    // Unused slots are hidden and padded so index lookups in onOpenButton stay in
                    // range.
                    xingongnengList[i].gameObject.SetActive(false);
                    xingongnengID.Add(0);
                    xingongnengValue.Add("");
                }

            }
            
        }else
            xingongneng.gameObject.SetActive(false);
    }
    /// <summary>
    /// Empty Unity callback; setup happens in Awake and OnEnable.
    /// </summary>
    void Start()
    {
       
    }

    /// <summary>
    /// Empty Unity callback; no per-frame work is done.
    /// </summary>
    void Update()
    {
        
    }

   



}
