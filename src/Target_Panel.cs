/*
 * Drives a two-tab panel for daily tasks and a seven-day weekly sign-in, turning server JSON into
 * card states and sending claim requests back. Awake caches the cards and wires every button. The
 * task tab is filled only when an ON_TARGET event delivers task data, while the sign-in tab
 * fetches its own data from LoginService each time its tab button is pressed. Each fetch stores a
 * log id (dailyTaskLogId, signinLogId) that the claim handlers send back with a 1-based slot
 * number; until then the ids are empty strings. Every successful claim redraws that one card,
 * opens BoxHave_PopUp and broadcasts BOX_HAVE with the drop list and any level-up info.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Jump.Service;
using Jump.Tool;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UIFrameWork;

public class Target_Panel : BaseUI
{
    /// <summary>
    /// Seven daily-task cards, taken in order from MissionView's content children. On each card,
    /// child 4 is the claim Button, child 0 the claimed marker, child 1 the description, child 2
    /// holds up to three reward slots and child 3 is the progress text.
    /// </summary>
    Transform[] MissionLingQuBtn = new Transform[7];
    /// <summary>
    /// The seven sign-in cells under QianDao/QianDaoKuang, with index 0 as day 1. Children 3 to 6
    /// are state markers, and exactly one is shown at a time: make-up button, claimed, today,
    /// future. Child 7 is the day label, whose text colour is copied from the active marker.
    /// </summary>
    Button[] QianDaoLingQuBtn = new Button[7];
    /// <summary>
    /// Log id from the last sign-in fetch, sent with every sign-in claim; it stays empty until the
    /// sign-in tab has loaded once.
    /// </summary>
    string signinLogId = "";
    /// <summary>
    /// Maps DateTime.DayOfWeek (Sunday = 0) to a 1-based sign-in day starting on Monday: Monday
    /// gives 1, Saturday gives 6 and Sunday gives 7.
    /// </summary>
    int[] signinId = { 7, 1, 2, 3, 4, 5, 6 };
    /// <summary>
    /// Set at the end of OnTarget and sent with every task claim.
    /// </summary>
    string dailyTaskLogId = "";
    Button Back;
    GameObject Mission;
    Button MissionBtn;
    ScrollRect MissionView;
    GameObject QianDao;
    Button QianDaoBtn;
    /// <summary>
    /// Data object from the last successful sign-in fetch; overwritten on each fetch.
    /// </summary>
    JsonData QianDaoData;
    /// <summary>
    /// Emptied at the start of every sign-in claim, after destroying each listed Text's GameObject.
    /// </summary>
    List<Text> jinengTextList = new List<Text>();
    
    private Button BG;
    private Transform jiangliBG;

    void Awake()
    {
        currentUIType.type = UIFormType.Normal;
        currentUIType.mode = UIFormShowMode.Normal;
        currentUIType.lucenyType = UIFormLucenyType.Lucency;

        // BG works as a dismissable overlay: a tap on it plays the touch sound and hides it.
        BG = UnityHelper.Find(transform, "BG").GetComponent<Button>();
        BG.onClick.AddListener(() =>
        {
            MusicManager.instance.playEffect("touch");
            BG.gameObject.SetActive(false);
        });

        jiangliBG = BG.transform.GetChild(0).GetChild(0).transform;

        Back = UnityHelper.Find(transform, "Back").GetComponent<Button>();
        Back.onClick.AddListener(onClose);

        Mission = UnityHelper.Find(transform, "Mission").gameObject;
        MissionView = UnityHelper.Find(transform, "MissionView").GetComponent<ScrollRect>();

        MissionBtn = UnityHelper.Find(transform, "MissionButton").GetComponent<Button>();
        // Switching to the task tab only toggles visibility and never reloads task content, which
        // comes from OnTarget. The inactive tab button is dimmed to 70% alpha.
        MissionBtn.onClick.AddListener(() =>
        {
            MusicManager.instance.playEffect("touch");

            Mission.SetActive(true);
            QianDao.SetActive(false);

            MissionBtn.image.color = Color.white;
            QianDaoBtn.image.color = new Color(1, 1, 1, 0.7f);
        });

        // Each listener captures its own copy of i. A lambda that captured the shared for-loop
        // variable would see its final value, 7, for every card.
        for (int i = 0; i < 7; i++)
        {
            int index = i;
            MissionLingQuBtn[i] = MissionView.content.GetChild(i);
            MissionLingQuBtn[i].transform.GetChild(4).GetComponent<Button>().onClick.AddListener(() =>
            {
                onMissionBtn(index);
            });
        }

        // QianDao is assigned after the MissionBtn listener that uses it. This works because that
        // listener only runs on a later click, never during Awake.
        QianDao = UnityHelper.Find(transform, "QianDao").gameObject;

        QianDaoBtn = UnityHelper.Find(transform, "QianDaoButton").GetComponent<Button>();
        QianDaoBtn.onClick.AddListener(() =>
        {
            MusicManager.instance.playEffect("touch");

            // Every press re-fetches the sign-in state from the server. The tab is shown only
            // after a "success" reply, so a failed request leaves the current tab in place.
            LoginService.getLastestMarketUserLog(this, null, (obj) =>
            {
                if ("success" == CommonUtil.getStatus(obj))
                {
                    QianDaoData = ((JsonData)obj)["data"];
                    Debug.Log(QianDaoData.ToJson());

                    Mission.SetActive(false);
                    QianDao.SetActive(true);

                    QianDaoBtn.image.color = Color.white;
                    MissionBtn.image.color = new Color(1, 1, 1, 0.7f);

                    // Today's date decides below which unsigned cell counts as today, past or
                    // future.
                    DateTime dtNow = CommonUtil.GetDTime();

                    if (CommonUtil.hasKey(QianDaoData, "signinDataList"))
                    {
                        // Reads exactly seven entries, so signinDataList must hold at least seven.
                        // Each dropDes is a '|'-separated list of "itemId:count" pairs. For
                        // example, "101:5|102:3" yields "101:5" and "102:3".
                        for (int i = 0; i < 7; i++)
                        {
                            string[] tempSignlinData = QianDaoData["signinDataList"][i]["dropDes"].ToString().Split('|');

                            // Day 7 can show several rewards. Its first two slots are hidden first
                            // and re-enabled only for entries that are present.
                            if (i == 6)
                            {
                                for (int k = 0; k < 2; k++)
                                {
                                    QianDaoLingQuBtn[i].transform.GetChild(1).GetChild(k).gameObject.SetActive(false);
                                }
                            }

                            // Empty entries, such as the one left after a trailing '|', are
                            // skipped.
                            for (int j = 0; j < tempSignlinData.Length; j++)
                            {
                                if (i == 6)
                                {
                                    if (!string.IsNullOrEmpty(tempSignlinData[j]))
                                    {
                                        string[] tempSignlinDatas = tempSignlinData[j].Split(':');

                                        OutputConfig config = GameConfigDataBase.GetConfigData<OutputConfig>(tempSignlinDatas[0]);
                                        
                                        // Entry j fills slot j. For example, "102:3" at j = 1
                                        // shows "x3" with the jishi_102 sprite in the second slot.
                                        QianDaoLingQuBtn[i].transform.GetChild(1).GetChild(j).gameObject.SetActive(true);
                                        QianDaoLingQuBtn[i].transform.GetChild(1).GetChild(j).GetChild(0).GetComponent<Text>().text = $"x{tempSignlinDatas[1]}";
                                        QianDaoLingQuBtn[i].transform.GetChild(1).GetChild(j).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite($"UI_NEW/JiShi/jishi_{tempSignlinDatas[0]}");
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(tempSignlinData[j]))
                                    {
                                        string[] tempSignlinDatas = tempSignlinData[j].Split(':');

                                        OutputConfig config = GameConfigDataBase.GetConfigData<OutputConfig>(tempSignlinDatas[0]);
                                        
                                        // Days 1 to 6 have a single reward image and amount. With
                                        // several entries, each one overwrites the previous, so
                                        // the last non-empty entry is what shows.
                                        QianDaoLingQuBtn[i].transform.GetChild(2).GetComponent<Text>().text = $"x{tempSignlinDatas[1]}";
                                        QianDaoLingQuBtn[i].transform.GetChild(1).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite($"UI_NEW/JiShi/jishi_{tempSignlinDatas[0]}");
                                    }
                                }
                            }
                        }
                    }

                    if (CommonUtil.hasKey(QianDaoData, "signinUserLog"))
                    {
                        // Kept for the later userSignin calls made by onQianDaoBtn and
                        // onBuQianBtn.
                        signinLogId = QianDaoData["signinUserLog"]["signinLogId"].ToString();
                        
                        for (int i = 0; i < 7; i++)
                        {
                            // An empty var1..var7 field means day i + 1 has not been signed yet.
                            // Any other value marks the day as claimed and takes the else branch.
                            if (string.IsNullOrEmpty(QianDaoData["signinUserLog"]["var" + (i + 1)].ToString()))
                            {
                                Debug.Log(signinId[(int)dtNow.DayOfWeek] + "==" + dtNow);
                                // Compares today's sign-in day with this cell's day. On a
                                // Wednesday (DayOfWeek 3, mapped to 3), cells 0 and 1 are past and
                                // get the make-up button, cell 2 is today and the only
                                // interactable one, and cells 3 to 6 are future.
                                if (signinId[(int)dtNow.DayOfWeek] > (i + 1))
                                {
                                    // Past unsigned day: the cell itself is disabled and only its
                                    // make-up button (child 3) is shown, which leads to
                                    // onBuQianBtn.
                                    QianDaoLingQuBtn[i].interactable = false;
                                    QianDaoLingQuBtn[i].transform.GetChild(3).gameObject.SetActive(true);
                                    QianDaoLingQuBtn[i].transform.GetChild(4).gameObject.SetActive(false);
                                    QianDaoLingQuBtn[i].transform.GetChild(5).gameObject.SetActive(false);
                                    QianDaoLingQuBtn[i].transform.GetChild(6).gameObject.SetActive(false);

                                    QianDaoLingQuBtn[i].GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/Target/qiandaokuang_yellow");
                                    QianDaoLingQuBtn[i].transform.GetChild(7).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/Target/qiandaozhou_3");
                                    QianDaoLingQuBtn[i].transform.GetChild(7).GetChild(0).GetComponent<Text>().color = QianDaoLingQuBtn[i].transform.GetChild(3).GetChild(0).GetComponent<Text>().color;
                                }
                                else if (signinId[(int)dtNow.DayOfWeek] == (i + 1))
                                {
                                    // Today: the only state in which the cell's own Button, and so
                                    // onQianDaoBtn, can be pressed.
                                    QianDaoLingQuBtn[i].interactable = true;
                                    QianDaoLingQuBtn[i].transform.GetChild(3).gameObject.SetActive(false);
                                    QianDaoLingQuBtn[i].transform.GetChild(4).gameObject.SetActive(false);
                                    QianDaoLingQuBtn[i].transform.GetChild(5).gameObject.SetActive(true);
                                    QianDaoLingQuBtn[i].transform.GetChild(6).gameObject.SetActive(false);

                                    QianDaoLingQuBtn[i].GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/Target/qiandaokuang_Red");
                                    QianDaoLingQuBtn[i].transform.GetChild(7).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/Target/qiandaozhou_2");
                                    QianDaoLingQuBtn[i].transform.GetChild(7).GetChild(0).GetComponent<Text>().color = QianDaoLingQuBtn[i].transform.GetChild(4).GetChild(0).GetComponent<Text>().color;
                                }
                                else
                                {
                                    // Future day: disabled, showing the future marker and the
                                    // black frame.
                                    QianDaoLingQuBtn[i].interactable = false;
                                    QianDaoLingQuBtn[i].transform.GetChild(3).gameObject.SetActive(false);
                                    QianDaoLingQuBtn[i].transform.GetChild(4).gameObject.SetActive(false);
                                    QianDaoLingQuBtn[i].transform.GetChild(5).gameObject.SetActive(false);
                                    QianDaoLingQuBtn[i].transform.GetChild(6).gameObject.SetActive(true);

                                    QianDaoLingQuBtn[i].GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/Target/qiandaokuang_Black");
                                    QianDaoLingQuBtn[i].transform.GetChild(7).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/Target/qiandaozhou_0");
                                    QianDaoLingQuBtn[i].transform.GetChild(7).GetChild(0).GetComponent<Text>().color = QianDaoLingQuBtn[i].transform.GetChild(6).GetChild(0).GetComponent<Text>().color;
                                }
                            }
                            else
                            {
                                // Already signed: disabled with the claimed marker. Both claim
                                // handlers apply this same look after a successful claim.
                                QianDaoLingQuBtn[i].interactable = false;
                                QianDaoLingQuBtn[i].transform.GetChild(3).gameObject.SetActive(false);
                                QianDaoLingQuBtn[i].transform.GetChild(4).gameObject.SetActive(true);
                                QianDaoLingQuBtn[i].transform.GetChild(5).gameObject.SetActive(false);
                                QianDaoLingQuBtn[i].transform.GetChild(6).gameObject.SetActive(false);

                                QianDaoLingQuBtn[i].GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/Target/qiandaokuang_yellow");
                                QianDaoLingQuBtn[i].transform.GetChild(7).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/Target/qiandaozhou_1");
                                QianDaoLingQuBtn[i].transform.GetChild(7).GetChild(0).GetComponent<Text>().color = QianDaoLingQuBtn[i].transform.GetChild(4).GetChild(0).GetComponent<Text>().color;
                            }
                        }
                    }
                }
            });
        });

        // Cells are looked up by child order under QianDao/QianDaoKuang, so the first child must
        // be day 1. Tapping a cell claims normally, while its child 3 starts the ad-gated make-up
        // claim for the same day.
        for (int i = 0; i < 7; i++)
        {
            int index = i;

            QianDaoLingQuBtn[i] = UnityHelper.Find(transform, "QianDao/QianDaoKuang").GetChild(i).GetComponent<Button>();
            QianDaoLingQuBtn[i].onClick.AddListener(() =>
            {
                onQianDaoBtn(index);
            });

            QianDaoLingQuBtn[i].transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
            {
                onBuQianBtn(index);
            });
        }

        // Looping idle decorations: child 3 of the panel rotates towards Z 370 over 2 s and back,
        // and yun_2 drifts 50 units right over 4 s and back. Both repeat forever with sine easing.
        transform.GetChild(3).DORotate(new Vector3(0, 0, 370), 2, RotateMode.Fast)
            .SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
        UnityHelper.Find(transform, "yun_2").DOBlendableLocalMoveBy(new Vector3(50, 0, 0), 4)
            .SetLoops(-1, LoopType.Yoyo)
            .SetEase(Ease.InOutSine);
 
        // Task data reaches the panel only through this event; nothing in this class requests it.
        EventCenter.AddListener<JsonData>(eEventType.ON_TARGET, OnTarget);
    }

    /// <summary>
    /// Expects dailyTaskList plus a dailyTaskUserLog whose finishStatusList matches it index by
    /// index. Only the first seven tasks get cards, and cards beyond the list's length are hidden.
    /// Each call also switches the panel to the task tab.
    /// </summary>
    private void OnTarget(JsonData data)
    {
        Mission.SetActive(true);
        QianDao.SetActive(false);

        MissionBtn.image.color = Color.white;
        QianDaoBtn.image.color = new Color(1, 1, 1, 0.7f);

        for (int i = 0; i < 7; i++)
        {
            if (i < data["dailyTaskList"].Count)
            {
                MissionLingQuBtn[i].gameObject.SetActive(true);
                // Task id "2" names a hero. The placeholder phrase in its description is replaced
                // by the HeroConfig name for dailyTaskUserLog.generalId, wrapped in 【】.
                if (data["dailyTaskList"][i]["dailyTaskId"].ToString() == "2")
                {
                    HeroConfig confg = GameConfigDataBase.GetConfigData<HeroConfig>(data["dailyTaskUserLog"]["generalId"].ToString());
                    
                    MissionLingQuBtn[i].transform.GetChild(1).GetComponent<Text>().text = data["dailyTaskList"][i]["des"].ToString().Replace("指定武將", "【" + confg.name + "】");
                }
                else
                {
                    MissionLingQuBtn[i].transform.GetChild(1).GetComponent<Text>().text = data["dailyTaskList"][i]["des"].ToString();
                }

                string[] myData = data["dailyTaskList"][i]["dropDes"].ToString().Split('|');
                // Every card has exactly three reward slots. Slots past the parsed entries, or for
                // empty entries, are hidden. With "101:5", only slot 0 shows "  x5", and slots 1
                // and 2 are hidden.
                for (int j = 0; j < 3; j++)
                {
                    if (j < myData.Length)
                    {
                        if (!string.IsNullOrEmpty(myData[j]))
                        {
                            MissionLingQuBtn[i].transform.GetChild(2).GetChild(j).gameObject.SetActive(true);
                            string[] tempmyData = myData[j].Split(':');

                            OutputConfig config = GameConfigDataBase.GetConfigData<OutputConfig>(tempmyData[0]);
                            
                            MissionLingQuBtn[i].transform.GetChild(2).GetChild(j).GetComponent<Text>().text = $"  x{tempmyData[1]}";
                            MissionLingQuBtn[i].transform.GetChild(2).GetChild(j).GetChild(0)
                                .GetComponent<Image>()
                                .sprite = ResourcesMgr.Get_UI_NoAtlasSprite($"UI_NEW/JiShi/jishi_{tempmyData[0]}");
                        }
                        else
                        {
                            MissionLingQuBtn[i].transform.GetChild(2).GetChild(j).gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        MissionLingQuBtn[i].transform.GetChild(2).GetChild(j).gameObject.SetActive(false);
                    }
                }

                // Status "2" means the reward was already taken: claimed marker on, claim button
                // off, progress text greyed. If the status key is missing, the code falls through
                // to the count check.
                if (CommonUtil.hasKey(data["dailyTaskUserLog"]["finishStatusList"][i], "status") &&
                    data["dailyTaskUserLog"]["finishStatusList"][i]["status"].ToString() == "2")
                {
                    MissionLingQuBtn[i].transform.GetChild(0).gameObject.SetActive(true);
                    MissionLingQuBtn[i].transform.GetChild(4).gameObject.SetActive(false);
                    MissionLingQuBtn[i].transform.GetChild(3).GetComponent<Text>().color = Color_Table.GetColor("#957274");
                }
                else
                {
                    MissionLingQuBtn[i].transform.GetChild(0).gameObject.SetActive(false);
                    MissionLingQuBtn[i].transform.GetChild(4).gameObject.SetActive(true);

                    int finishCount = int.Parse(data["dailyTaskUserLog"]["finishStatusList"][i]["count"].ToString());
                    int needCount = int.Parse(data["dailyTaskList"][i]["count"].ToString());
                    // Finished but unclaimed: the progress text turns red and the claim button
                    // stays visible. Otherwise the button is hidden until the count reaches the
                    // target.
                    if (finishCount >= needCount)
                    {
                        MissionLingQuBtn[i].transform.GetChild(3).GetComponent<Text>().color = Color.red;
                        MissionLingQuBtn[i].transform.GetChild(4).gameObject.SetActive(true);
                    }
                    else
                    {
                        MissionLingQuBtn[i].transform.GetChild(3).GetComponent<Text>().color =
                            Color_Table.GetColor("#957274");
                        MissionLingQuBtn[i].transform.GetChild(4).gameObject.SetActive(false);
                    }
                }

                // Progress text is capped at the target. A count of 5 against 3 shows (3/3), while
                // 1 against 3 shows (1/3).
                int progress = int.Parse(data["dailyTaskUserLog"]["finishStatusList"][i]["count"].ToString());
                int target = int.Parse(data["dailyTaskList"][i]["count"].ToString());
                if (progress >= target)
                {
                    MissionLingQuBtn[i].transform.GetChild(3).GetComponent<Text>().text =
                        $"進度({target}/{target})";
                }
                else
                {
                    MissionLingQuBtn[i].transform.GetChild(3).GetComponent<Text>().text =
                        $"進度({data["dailyTaskUserLog"]["finishStatusList"][i]["count"]}/{data["dailyTaskList"][i]["count"]})";
                }
            }
            else
            {
                MissionLingQuBtn[i].gameObject.SetActive(false);
            }
        }

        // Each card takes 296 units of width, so 5 tasks give content 1480 wide. The scroll
        // position is reset to the left edge.
        MissionView.content.sizeDelta = new Vector2(296 * (data["dailyTaskList"].Count), 0);
        MissionView.horizontalNormalizedPosition = 0;

        dailyTaskLogId = data["dailyTaskUserLog"]["dailyTaskLogId"].ToString();
    }

    /// <summary>
    /// Claims card index by sending index + 1 as dailyTaskId. The card's position, not the task's
    /// own dailyTaskId field, decides the id sent. The UI changes only on a "success" reply.
    /// </summary>
    private void onMissionBtn(int index)
    {
        Dictionary<string, object> tempData = new Dictionary<string, object>();
        tempData.Add("dailyTaskLogId", dailyTaskLogId);
        tempData.Add("dailyTaskId", index + 1);

        LoginService.receiveDailyTaskReward(this, tempData, (obj) =>
        {
            if ("success" == CommonUtil.getStatus(obj))
            {
                JsonData data = (JsonData) obj;
                Debug.Log(data.ToJson());

                // Applies the same claimed look that OnTarget gives a task with status "2".
                MissionLingQuBtn[index].transform.GetChild(0).gameObject.SetActive(true);
                MissionLingQuBtn[index].transform.GetChild(4).gameObject.SetActive(false);
                MissionLingQuBtn[index].transform.GetChild(3).GetComponent<Text>().color = Color_Table.GetColor("#957274");

                JsonData dropData = data["data"]["dropList"];

                // Shows the popup first, then broadcasts BOX_HAVE with the drop list and either
                // updateLevelInfo or a null JsonData. The cast keeps that null typed for the
                // two-argument broadcast.
                UIManager.instance.ShowUI("BoxHave_PopUp");
                
                if(CommonUtil.hasKey(data["data"],"updateLevelInfo"))
                {
                    Debug.Log("有升級");
                    EventCenter.Broadcast(eEventType.BOX_HAVE, dropData,data["data"]["updateLevelInfo"]);
                }
                else
                {
                    EventCenter.Broadcast(eEventType.BOX_HAVE, dropData, (JsonData)null);
                }
                
            }
        });
    }

    /// <summary>
    /// Regular sign-in for today's cell, sending signinLogId and the 1-based day index + 1. Texts
    /// in jinengTextList are destroyed before the request is sent, whatever its outcome.
    /// </summary>
    private void onQianDaoBtn(int index)
    {
        for (int i = 0; i < jinengTextList.Count; i++)
        {
            Destroy(jinengTextList[i].gameObject);
        }

        jinengTextList.Clear();

        Dictionary<string, object> tempData = new Dictionary<string, object>();
        tempData.Add("signinLogId", signinLogId);
        tempData.Add("id", index + 1);
        
        LoginService.userSignin(this, tempData, (obj) =>
        {
            if ("success" == CommonUtil.getStatus(obj))
            {
                JsonData data = (JsonData) obj;
                Debug.Log(data.ToJson());

                JsonData dropData = data["data"]["dropList"];

                // On success the cell takes the claimed look, the same one a signed day gets when
                // the tab loads.
                QianDaoLingQuBtn[index].interactable = false;
                QianDaoLingQuBtn[index].transform.GetChild(3).gameObject.SetActive(false);
                QianDaoLingQuBtn[index].transform.GetChild(4).gameObject.SetActive(true);
                QianDaoLingQuBtn[index].transform.GetChild(5).gameObject.SetActive(false);
                QianDaoLingQuBtn[index].transform.GetChild(6).gameObject.SetActive(false);
                QianDaoLingQuBtn[index].GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/Target/qiandaokuang_yellow");
                QianDaoLingQuBtn[index].transform.GetChild(7).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/Target/qiandaozhou_1");
                QianDaoLingQuBtn[index].transform.GetChild(7).GetChild(0).GetComponent<Text>().color = QianDaoLingQuBtn[index].transform.GetChild(4).GetChild(0).GetComponent<Text>().color;
                
                UIManager.instance.ShowUI("BoxHave_PopUp");
                
                if(CommonUtil.hasKey(data["data"],"updateLevelInfo"))
                {
                    Debug.Log("有升級");
                    EventCenter.Broadcast(eEventType.BOX_HAVE, dropData,data["data"]["updateLevelInfo"]);
                }
                else
                {
                    EventCenter.Broadcast(eEventType.BOX_HAVE, dropData, (JsonData)null);
                }
                
            }
        });
    }

    /// <summary>
    /// Requests ad 8 each time the panel becomes active; onBuQianBtn plays the same ad id.
    /// </summary>
    void OnEnable()
    {
        ADManager.Instance.LoadAD(8);
    }

    /// <summary>
    /// Make-up sign-in for a missed day. It sends the same userSignin request as onQianDaoBtn, but
    /// only after ad 8 reports success. Ad 8 is reloaded in both outcomes, and on failure a tip
    /// says the ad is still loading.
    /// </summary>
    private void onBuQianBtn(int index)
    {
        MusicManager.instance.playEffect("touch");

        ADManager.Instance.Play(8, delegate(bool succ)
        {
            if (succ)
            {
                Dictionary<string, object> tempData = new Dictionary<string, object>();
                tempData.Add("signinLogId", signinLogId);
                tempData.Add("id", index + 1);

                LoginService.userSignin(this, tempData, (obj) =>
                {
                    if ("success" == CommonUtil.getStatus(obj))
                    {
                        JsonData data = (JsonData) obj;
                        Debug.Log(data.ToJson());

                        JsonData tempDatas = data["data"]["dropList"];

                        QianDaoLingQuBtn[index].interactable = false;
                        QianDaoLingQuBtn[index].transform.GetChild(3).gameObject.SetActive(false);
                        QianDaoLingQuBtn[index].transform.GetChild(4).gameObject.SetActive(true);
                        QianDaoLingQuBtn[index].transform.GetChild(5).gameObject.SetActive(false);
                        QianDaoLingQuBtn[index].transform.GetChild(6).gameObject.SetActive(false);
                        QianDaoLingQuBtn[index].GetComponent<Image>().sprite =
                            ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/Target/qiandaokuang_yellow");
                        QianDaoLingQuBtn[index].transform.GetChild(7).GetComponent<Image>().sprite =
                            ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/Target/qiandaozhou_1");
                        QianDaoLingQuBtn[index].transform.GetChild(7).GetChild(0).GetComponent<Text>().color =
                            QianDaoLingQuBtn[index].transform.GetChild(4).GetChild(0).GetComponent<Text>().color;
                        
                        UIManager.instance.ShowUI("BoxHave_PopUp");
                        
                        if(CommonUtil.hasKey(data["data"],"updateLevelInfo"))
                        {
                            Debug.Log("有升級");
                            EventCenter.Broadcast(eEventType.BOX_HAVE, tempDatas,data["data"]["updateLevelInfo"]);
                        }
                        else
                        {
                            EventCenter.Broadcast(eEventType.BOX_HAVE, tempDatas, (JsonData)null);
                        }
                    }
                });

                // Reloads the ad right after the request is sent, without waiting for the server's
                // reply.
                ADManager.Instance.LoadAD(8);
            }
            else
            {
                UIManager.instance.ShowTips("廣告正在加載中");
                ADManager.Instance.LoadAD(8);
            }
        });
    }

    /// <summary>
    /// This panel has no open animation; EndAni below is empty as well.
    /// </summary>
    public override void BeginAni()
    {
    }

    public override void EndAni()
    {
        
    }

    /// <summary>
    /// Plays the touch sound, then closes the panel. The close callback broadcasts ON_UPDATE with
    /// "Main_Panel" and "Target_Panel" as its two arguments.
    /// </summary>
    void onClose()
    {
        MusicManager.instance.playEffect("touch");

        CloseUI((str) =>
        {
            EventCenter.Broadcast(eEventType.ON_UPDATE, "Main_Panel", "Target_Panel");
        });
    }
}
