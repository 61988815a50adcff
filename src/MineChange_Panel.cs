/*
 * Drives a pop-up with two tabs, chosen by the int carried by the ON_MINE event: renaming the
 * player and picking a head icon. Awake wires the buttons once and builds BtnList from the
 * HeadView children, naming each child by its index so one index serves as hero config key, list
 * position and server generalId. For the icon tab, onMine refetches owned generals into the
 * parallel IDList and LevelList. onHeadButton and the icon confirm button then read those lists to
 * show levels and gate unlocks. Successful server replies update Global_Data, so the new name,
 * money and icon are kept there.
 */
using DG.Tweening;
using Jump.Service;
using Jump.Tool;
using LitJson;
using System.Collections.Generic;
using System.Text;
using UIFrameWork;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MineChange_Panel : BaseUI {

    private Button Back;
    InputField NameInput;
    Button SureBtn;

    ScrollRect HeadView;
    Button HeadSureButton;
    /// <summary>
    /// Index into BtnList of the previewed icon; 0 is the default portrait, and the confirm button
    /// refuses negative values.
    /// </summary>
    private int NowHead;
    Image SelectHead;
    Text Level;

    Button RandomButton;

    /// <summary>
    /// Price markers: Free is shown before the first successful rename and TenW afterwards, and
    /// TenW being active is what triggers the money deduction on rename.
    /// </summary>
    GameObject Free;
    GameObject TenW;

    /// <summary>
    /// Head buttons in original child order, so BtnList[i] stays icon i even after onMine reorders
    /// the hierarchy with SetAsLastSibling.
    /// </summary>
    List<Transform> BtnList = new List<Transform>();
    /// <summary>
    /// Parallel to LevelList: IDList[k] is an owned general's id and LevelList[k] its level; both
    /// are rebuilt on each icon-tab refresh.
    /// </summary>
    public List<int> IDList = new List<int>();
    public List<int> LevelList = new List<int>();

    void Awake() {
        currentUIType.type = UIFormType.PopUp;
        currentUIType.mode = UIFormShowMode.Normal;
        currentUIType.lucenyType = UIFormLucenyType.Lucency;


        Back = UnityHelper.Find(transform, "Back").GetComponent<Button>();
        Back.onClick.AddListener(onClose);

        RandomButton = UnityHelper.Find(transform, "RandomButton").GetComponent<Button>();
        RandomButton.onClick.AddListener(() => {
            MusicManager.instance.playEffect("touch");
            // Random.Range with int bounds excludes the upper one, so the random name has 2 or 3
            // characters.
            NameInput.text = GenerateChineseWord(UnityEngine.Random.Range(2, 4));
        });

        Free = UnityHelper.Find(transform, "Free").gameObject;
        TenW = UnityHelper.Find(transform, "TenW").gameObject;

        NameInput = UnityHelper.Find(transform, "InputField").GetComponent<InputField>();
        NameInput.onValueChanged.AddListener(OnInputFieldValueChang);
        SureBtn = UnityHelper.Find(transform, "SureButton").GetComponent<Button>();
        SureBtn.onClick.AddListener(() => {
            MusicManager.instance.playEffect("touch");
            if (string.IsNullOrEmpty(NameInput.text)) {
                UIManager.instance.ShowTips("輸入內容為空");
                return;
            }
            // One fixed entry never reaches the server: it flips Global_Data.canLogic, stores the
            // new state under the PlayerPrefs key canLogic, and returns.
            if (NameInput.text == "whosyourdaddy") {
                if (!Global_Data.Instance.canLogic) {
                    UIManager.instance.ShowTips("開啟管理員模式");
                    PlayerPrefs.SetInt("canLogic", 1);
                    Global_Data.Instance.canLogic = true;
                } else {
                    UIManager.instance.ShowTips("關閉管理員模式");
                    PlayerPrefs.SetInt("canLogic", 0);
                    Global_Data.Instance.canLogic = false;
                }

                return;
            }
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("name", NameInput.text);
            // All local changes wait for a success status, so a failed request leaves the field,
            // money and price markers untouched.
            LoginService.updateUserName(this, data, (obj) => {
                if ("success" == CommonUtil.getStatus(obj)) {
                    Debug.Log(((JsonData)obj).ToJson());
                    Global_Data.Instance.Name = NameInput.text;
                    // Clearing the field and showing the new name as placeholder matches how
                    // onMine presents an existing name.
                    NameInput.text = "";
                    NameInput.placeholder.transform.GetComponent<Text>().text = Global_Data.Instance.Name;

                    UIManager.instance.ShowTips("修改成功");
                    // The charge applies only when TenW was showing, i.e. after an earlier
                    // successful rename; a rename shown as Free costs nothing. Example: myMoney
                    // 250000 becomes 150000.
                    if (TenW.activeSelf) {
                        Global_Data.Instance.myMoney -= 100000;
                    }
                    Global_Data.Instance.isModifyName = true;
                    Free.SetActive(false);
                    TenW.SetActive(true);
                    onClose();
                }
            });
        });


        HeadView = UnityHelper.Find(transform, "HeadView").GetComponent<ScrollRect>();
        // Child 0 gets the default portrait; child i gets HeroConfig i's icon plus _h, so
        // HeroConfig needs an entry keyed by each index from 1 to childCount - 1.
        for (int i = 0; i < HeadView.content.childCount; i++) {
            // Copying i gives each click listener its own value instead of the shared loop
            // variable.
            int index = i;
            if (i == 0) {
                HeadView.content.GetChild(i).GetComponent<Image>().sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb("chushi_h");
            } else {
                HeroConfig data = GameConfigDataBase.GetConfigData<HeroConfig>(i.ToString());
                HeadView.content.GetChild(i).GetComponent<Image>().sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(data.icon + "_h");
            }
            HeadView.content.GetChild(i).GetComponent<Button>().onClick.AddListener(() => {
                onHeadButton(index);
            });
            // Naming each child by its index is what lets onMine compare it with generalId
            // strings.
            HeadView.content.GetChild(i).name = i.ToString();
            BtnList.Add(HeadView.content.GetChild(i));
        }

        HeadSureButton = UnityHelper.Find(transform, "HeadSureButton").GetComponent<Button>();
        HeadSureButton.onClick.AddListener(() => {
            MusicManager.instance.playEffect("touch");
            if (NowHead < 0) {
                UIManager.instance.ShowTips("請選擇頭像");
                return;
            }
            // Icon 0 is always allowed; any other icon needs an owned general whose level reaches
            // HeroConfig.Head. Example: Head 5 with owned level 3 is refused, level 5 is accepted.
            if (NowHead > 0) {
                if (!IDList.Contains(NowHead) || LevelList[IDList.FindIndex(a => a == NowHead)] < GameConfigDataBase.GetConfigData<HeroConfig>(NowHead.ToString()).Head) {
                    UIManager.instance.ShowTips("該頭像尚未解鎖");
                    return;
                }
            }
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("icon", NowHead.ToString());
            LoginService.updateUserInfo(this, data, (obj) => {
                if ("success" == CommonUtil.getStatus(obj)) {
                    Debug.Log(((JsonData)obj).ToJson());
                    // Child 1 of a head button is the in-use marker: turned on for the new icon
                    // and off for the previously stored Icon (or icon 0 when none is stored)
                    // before Icon is overwritten.
                    BtnList[NowHead].GetChild(1).gameObject.SetActive(true);
                    if (!string.IsNullOrEmpty(Global_Data.Instance.Icon) && int.Parse(Global_Data.Instance.Icon) >= 0) {
                        BtnList[int.Parse(Global_Data.Instance.Icon)].GetChild(1).gameObject.SetActive(false);
                    } else {
                        BtnList[0].GetChild(1).gameObject.SetActive(false);
                    }
                    Global_Data.Instance.Icon = NowHead.ToString();
                    UIManager.instance.ShowTips("修改成功");
                }
            });
        });

        SelectHead = UnityHelper.Find(transform, "SelectHead").GetComponent<Image>();
        Level = UnityHelper.Find(SelectHead.transform, "Level").GetComponent<Text>();


        EventCenter.AddListener<int>(eEventType.ON_MINE, onMine);
    }

    /// <summary>
    /// Caps the name at 18 UTF-8 bytes by dropping the last character. Three-byte characters such
    /// as most CJK text allow six; a seventh makes 21 bytes and is removed. Each call removes one
    /// character.
    /// </summary>
    void OnInputFieldValueChang(string inputInfo) {
        if (Encoding.UTF8.GetBytes(inputInfo).Length > 18) {
            NameInput.text = inputInfo.Substring(0, inputInfo.Length - 1);
        }
    }

    /// <summary>
    /// Preview only: updates SelectHead and NowHead without a server call; clicking the icon
    /// already previewed does nothing.
    /// </summary>
    void onHeadButton(int index) {
        MusicManager.instance.playEffect("touch");
        if (NowHead != index) {
            SelectHead.sprite = BtnList[index].GetComponent<Image>().sprite;
            if (index != 0) {
                // The unlock text shows HeroConfig.Head as the required general level; icon 0 has
                // no requirement, so its text is blank.
                SelectHead.transform.GetChild(1).GetComponent<Text>().text = "武將" + GameConfigDataBase.GetConfigData<HeroConfig>(index.ToString()).Head + "級解鎖";
            } else {
                SelectHead.transform.GetChild(1).GetComponent<Text>().text = "";
            }

            NowHead = index;


            // The level label appears only for an owned non-default general, read from LevelList
            // at the position of its id in IDList.
            if (NowHead <= 0 || !IDList.Contains(NowHead)) {
                Level.gameObject.SetActive(false);
            } else {
                Level.gameObject.SetActive(true);
                Level.text = "Lv." + LevelList[IDList.FindIndex(a => a == NowHead)];
            }

        }
    }

    /// <summary>
    /// Type 0 shows the name tab; any other value shows the icon tab.
    /// </summary>
    void onMine(int type) {
        if (type == 0) {
            NameInput.transform.parent.gameObject.SetActive(true);
            HeadView.transform.parent.gameObject.SetActive(false);
            if (string.IsNullOrEmpty(Global_Data.Instance.Name)) {
                NameInput.text = "";
                NameInput.placeholder.transform.GetComponent<Text>().text = "請輸入1-18個字符角色名";
            } else {
                NameInput.text = "";
                NameInput.placeholder.transform.GetComponent<Text>().text = Global_Data.Instance.Name;
            }
            // isModifyName decides which price marker is shown, the same flag the rename handler
            // sets.
            if (Global_Data.Instance.isModifyName) {
                Free.SetActive(false);
                TenW.SetActive(true);
            } else {
                Free.SetActive(true);
                TenW.SetActive(false);
            }
        } else {
            NameInput.transform.parent.gameObject.SetActive(false);
            HeadView.transform.parent.gameObject.SetActive(true);
            // Scrolls the icon list back to the top each time the tab opens.
            HeadView.verticalNormalizedPosition = 1f;

            // Emptied before the request, so until the reply arrives every non-default icon counts
            // as not owned.
            IDList.Clear();
            LevelList.Clear();
            WujiangService.getUserGeneralIdList(this, null, (obj) => {
                if ("success" == CommonUtil.getStatus(obj)) {
                    Singleton<War_Data>.Instance.PKTestAll.Clear();
                    JsonData jsonData = (JsonData)obj;
                    Debug.Log(jsonData.ToJson());
                    jsonData = jsonData["data"]["userGeneralIdList"];

                    List<Transform> noUseList = new List<Transform>();

                    for (int i = 0; i < HeadView.content.childCount; i++) {
                        if (i == 0) {

                            // Icon 0 is marked in use when it is the stored icon or no icon is
                            // stored; NowHead changes only on a match, otherwise it keeps the
                            // previous preview.
                            if (i.ToString() == Global_Data.Instance.Icon || string.IsNullOrEmpty(Global_Data.Instance.Icon)) {
                                NowHead = i;
                                BtnList[i].GetChild(1).gameObject.SetActive(true);
                                SelectHead.sprite = BtnList[i].GetComponent<Image>().sprite;
                                SelectHead.transform.GetChild(1).GetComponent<Text>().text = "";
                            } else {
                                BtnList[i].GetChild(1).gameObject.SetActive(false);
                            }
                            // Moving buttons to the end in visit order leaves the layout as
                            // default icon, then owned generals by index, then the unowned ones
                            // appended by the loop below.
                            BtnList[i].transform.SetAsLastSibling();
                        } else {
                            bool isHave = false;
                            // Linear search for a generalId equal to this button's index name; the
                            // first match wins, so a duplicated id is recorded once.
                            for (int j = 0; j < jsonData.Count; j++) {
                                if (BtnList[i].name == jsonData[j]["generalId"].ToString()) {
                                    if (BtnList[i].name == Global_Data.Instance.Icon) {
                                        NowHead = i;
                                        BtnList[i].GetChild(1).gameObject.SetActive(true);

                                        SelectHead.sprite = BtnList[i].GetComponent<Image>().sprite;
                                        SelectHead.transform.GetChild(1).GetComponent<Text>().text = "武將" + GameConfigDataBase.GetConfigData<HeroConfig>(NowHead.ToString()).Head + "級解鎖";
                                    } else {
                                        BtnList[i].GetChild(1).gameObject.SetActive(false);
                                    }

                                    BtnList[i].transform.SetAsLastSibling();
                                    // Id and level are appended together, keeping IDList and
                                    // LevelList aligned.
                                    IDList.Add(int.Parse(jsonData[j]["generalId"].ToString()));
                                    LevelList.Add(int.Parse(jsonData[j]["level"].ToString()));
                                    isHave = true;
                                    break;
                                }
                            }
                            if (!isHave) {
                                noUseList.Add(BtnList[i]);
                            }
                        }
                    }
                    // Unowned icons lose their in-use marker and go to the end of the list.
                    for (int i = 0; i < noUseList.Count; i++) {
                        noUseList[i].GetChild(1).gameObject.SetActive(false);
                        noUseList[i].transform.SetAsLastSibling();
                    }
                    if (NowHead <= 0 || !IDList.Contains(NowHead)) {
                        Level.gameObject.SetActive(false);
                    } else {
                        Level.gameObject.SetActive(true);
                        Level.text = "Lv." + LevelList[IDList.FindIndex(a => a == NowHead)];
                    }
                }

            });

        }
    }

    /// <summary>
    /// Builds count characters from two-byte GB2312 codes: a row and a cell number each get 0xA0
    /// added to form the high and low byte. Next excludes its upper bound, so rows run 0x10-0x37
    /// and cells 0x01-0x5E, or 0x01-0x59 in row 0x37. Example: row 0x10, cell 0x01 gives bytes 0xB0
    /// 0xA1.
    /// </summary>
    public static string GenerateChineseWord(int count) {
        string word = "";
        System.Random rd = new System.Random();
        Encoding gb = Encoding.GetEncoding("gb2312");

        for (int n = 0; n < count; n++) {
            int region = rd.Next(0x10, 0x38);
            int location;
            if (region == 0x37)
                location = rd.Next(0x01, 0x5a);
            else
                location = rd.Next(0x01, (0x5f + 0));
            int highCode = region + 0xa0;
            int lowCode = location + 0xa0;
            byte[] bytes = new byte[2];
            bytes[0] = (byte)highCode;
            bytes[1] = (byte)lowCode;
            word += gb.GetString(bytes);
        }
        return word;
    }

    /// <summary>
    /// Shared by the Back button and a successful rename; plays the click sound and closes with an
    /// empty callback.
    /// </summary>
    void onClose() {
        MusicManager.instance.playEffect("touch");
        CloseUI((str) => { }, true);
    }

    void Update() {

    }

    private void OnEnable() {
    }

    /// <summary>
    /// Both animation hooks are empty, so opening and closing run no tween from this class.
    /// </summary>
    public override void BeginAni() {

    }

    public override void EndAni() {

    }
}
