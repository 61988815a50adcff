/*
 * Settings screen that shows seven on/off options, a language picker and rows that open the about,
 * privacy and update pages. Awake looks up the child objects and wires each button once. Every
 * OnEnable reloads the saved settings and calls initToggle, which destroys and rebuilds the toggle
 * rows in the current language. Each toggle writes its value into Global_Data.Instance and
 * PlayerPrefs as soon as it changes, and sets isChange. Click reads isChange when the panel closes
 * to pick the PAUSE_LOGIC value it broadcasts. Confirming a language in the BG dialog stores it
 * and calls initToggle again, so every label is redrawn.
 */
using System.Collections.Generic;
using Jump.Const;
using UIFrameWork;
using UnityEngine;
using UnityEngine.UI;

public class Setting_Panel : BaseUI
{
    ScrollRect ToggleView;
    Button Language;
    Button AboutUs;
    Button Privacy;
    Transform JanGe;
    public Text V;
    public GameObject BG;
    public Button Yes;
    public Button No;
    /// <summary>
    /// Cleared on every OnEnable and set by onSettingPlaying, so it tells whether a SETTINGPLAYING
    /// event has arrived since the panel was last shown; isPlayingType keeps that event's argument.
    /// </summary>
    public bool isPlaying;
    public int isPlayingType;

    /// <summary>
    /// Rows built by initToggle, kept so the next rebuild can destroy them before creating new
    /// ones; without this, every OnEnable or language change would stack another seven rows.
    /// </summary>
    List<Toggle> SettingToggle = new List<Toggle>();
    /// <summary>
    /// Spacer objects created by initToggle, tracked for the same destroy-and-rebuild reason as
    /// SettingToggle.
    /// </summary>
    List<RectTransform> jiangeList = new List<RectTransform>();
    public Dropdown Dropdown;

    Button updateBtn;
    Text update_V;

    int zore_or_night;

    void Awake()
    {
        currentUIType.type = UIFormType.Normal;
        currentUIType.mode = UIFormShowMode.Normal;
        currentUIType.lucenyType = UIFormLucenyType.Lucency;
        ToggleView = UnityHelper.Find(transform, "All_Toggle").GetComponent<ScrollRect>();

        // The return button and the Android back key in Update both go through Click, so every
        // close reports isChange.
        RigisterBtnOnClick("Titel/return_Button", (e) => { Click(); });

        JanGe = UnityHelper.Find(transform, "Jange");
        Dropdown = UnityHelper.Find(transform, "BG/ErrorBG/Dropdown").GetComponent<Dropdown>();
        Language = UnityHelper.Find(transform, "Language/Button").GetComponent<Button>();
        // Opens the language dialog and preselects the dropdown entry for the current language
        // (English 0, Chinese 1, Japanese 2); any other stored value leaves the dropdown where it
        // was.
        Language.onClick.AddListener(() =>
        {
            BG.gameObject.SetActive(true);
            if (Global_Data.systemLanguage == "English")
            {
                Dropdown.value = 0;
            }
            else if (Global_Data.systemLanguage == "Chinese")
            {
                Dropdown.value = 1;
            }
            else if (Global_Data.systemLanguage == "Japanese")
            {
                Dropdown.value = 2;
            }
        });

        AboutUs = UnityHelper.Find(transform, "AboutUs/Button").GetComponent<Button>();
        // AboutUs and Privacy open the same UI and differ only in the argument broadcast with
        // MINE_PRIVACY: 1 here and 0 below.
        AboutUs.onClick.AddListener(() =>
        {
            OpenUI("PrivacyUI");
            EventCenter.Broadcast(eEventType.MINE_PRIVACY, 1);
        });
        Privacy = UnityHelper.Find(transform, "Privacy/Button").GetComponent<Button>();
        Privacy.onClick.AddListener(() =>
        {
            OpenUI("PrivacyUI");
            EventCenter.Broadcast(eEventType.MINE_PRIVACY, 0);
        });

        V = UnityHelper.Find(transform, "V").GetComponent<Text>();
        // Fixed version label; the update button compares Constant.NEW_VERSION against this same
        // string.
        V.text = "1.0.0";
        BG = UnityHelper.Find(transform, "BG").gameObject;
        Yes = UnityHelper.Find(transform, "BG/ErrorBG/Sure").GetComponent<Button>();
        // Confirms the dialog by mapping the dropdown index back to a language name (0 English, 1
        // Chinese, 2 Japanese). It saves the name under the systemLanguage key and rebuilds the
        // panel so every label switches. An index outside 0 to 2 keeps the old language but still
        // saves and rebuilds.
        Yes.onClick.AddListener(() =>
        {
            BG.gameObject.SetActive(false);
            if (Dropdown.value == 0)
            {
                Global_Data.systemLanguage = "English";
            }
            else if (Dropdown.value == 1)
            {
                Global_Data.systemLanguage = "Chinese";
            }
            else if (Dropdown.value == 2)
            {
                Global_Data.systemLanguage = "Japanese";
            }

            PlayerPrefs.SetString("systemLanguage", Global_Data.systemLanguage);
            initToggle();
        });
        No = UnityHelper.Find(transform, "BG/ErrorBG/Close").GetComponent<Button>();
        No.onClick.AddListener(() => { BG.SetActive(false); });

        updateBtn = UnityHelper.Find(transform, "Update/Button").GetComponent<Button>();
        // Does nothing until NEW_VERSION has a value. When it equals the built-in 1.0.0, a
        // localized tip is shown; any other value opens the update URL.
        updateBtn.onClick.AddListener(() =>
        {
            if (string.IsNullOrEmpty(Constant.NEW_VERSION))
            {
                return;
            }

            if (Constant.NEW_VERSION.Equals("1.0.0"))
            {
                UIManager.instance.ShowTips(GameConfigDataBase.GetConfigData<LanguageConfig>("43").GetValue(Global_Data.systemLanguage).ToString());
            }
            else
            {
                Application.OpenURL(Global_Data.Instance.UpdateURL);
            }
        });
        update_V = UnityHelper.Find(transform, "Update/new_v").GetComponent<Text>();
    }

    /// <summary>
    /// True once any toggle has been switched since the last initToggle; Click reads it to choose
    /// what to broadcast on close.
    /// </summary>
    bool isChange = false;

    /// <summary>
    /// Runs on every show. It reloads settings into Global_Data first, so initToggle reads fresh
    /// values, then rebuilds the rows and shows the latest known version text.
    /// </summary>
    void OnEnable()
    {
        isPlaying = false;
        Global_Data.Instance.GetGameSetting();
        initToggle();
        update_V.text = "v " + Jump.Const.Constant.NEW_VERSION;
        // Added here and removed in OnDisable, so the subscription exists only while the panel is
        // active and is never doubled.
        EventCenter.AddListener<int>(eEventType.SETTINGPLAYING, onSettingPlaying);
    }

    void OnDisable()
    {
        EventCenter.RemoveListener<int>(eEventType.SETTINGPLAYING, onSettingPlaying);
    }

    void onSettingPlaying(int type)
    {
        isPlaying = true;
        isPlayingType = type;
    }

    void Start()
    {
    }

    /// <summary>
    /// Height of the two spacer rows; their width is left at 0 in sizeDelta.
    /// </summary>
    const int jiangeHeight = 25;

    /// <summary>
    /// Rebuilds the whole list. It relabels the fixed rows, destroys the previous toggles and
    /// spacers, and creates seven new toggles from the SettingToggle prefab. It then reorders
    /// siblings so the language row sits at the top and the about, privacy and update rows at the
    /// bottom.
    /// </summary>
    void initToggle()
    {
        // Each fixed row's label is its parent's child at index 2, so the row prefabs must keep
        // that child order.
        AboutUs.transform.parent.GetChild(2).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("62").GetValue(Global_Data.systemLanguage).ToString();
        Privacy.transform.parent.GetChild(2).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("63").GetValue(Global_Data.systemLanguage).ToString();
        updateBtn.transform.parent.GetChild(2).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("64").GetValue(Global_Data.systemLanguage).ToString();
        Language.transform.parent.GetChild(2).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("65").GetValue(Global_Data.systemLanguage).ToString();

        // Only Chinese gets its own value label; any other language, Japanese included, shows the
        // English label.
        if (Global_Data.systemLanguage == "Chinese")
        {
            Language.transform.parent.GetChild(3).GetComponent<Text>().text = "中文";
        }
        else
        {
            Language.transform.parent.GetChild(3).GetComponent<Text>().text = "English";
        }

        // Reset before the new toggles exist. A language change through Yes therefore also clears
        // changes made earlier in the same visit, and Click then broadcasts -1.
        isChange = false;

        for (int j = 0; j < SettingToggle.Count; j++)
        {
            GameObject.Destroy(SettingToggle[j].gameObject);
        }

        SettingToggle.Clear();

        for (int i = 0; i < jiangeList.Count; i++)
        {
            Destroy(jiangeList[i].gameObject);
        }

        jiangeList.Clear();

        // Spacer placed before the first toggle, created with a bare RectTransform so it only
        // takes up layout space.
        var jiange1 = new GameObject().AddComponent<RectTransform>();
        jiange1.parent = ToggleView.content;
        jiange1.sizeDelta = new Vector2(0, jiangeHeight);
        jiangeList.Add(jiange1);
        Toggle toggle1 = GameObject.Instantiate(ResourcesMgr.Get_Prefab("ButtonPrefabs/SettingToggle"), ToggleView.content).GetComponent<Toggle>();
        // Child 1 of the toggle prefab holds the title and child 4 the description; each toggle
        // uses the next pair of language keys.
        toggle1.transform.GetChild(1).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("50").GetValue(Global_Data.systemLanguage).ToString();
        toggle1.transform.GetChild(4).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("51").GetValue(Global_Data.systemLanguage).ToString();
        // isOn is only ever set to true here; when the setting is false, the new instance keeps
        // the prefab's own default state.
        if (Global_Data.Instance.isShowColor)
            toggle1.isOn = true;
        // The name is the key OnToggleClick switches on, so it must match the case labels there.
        toggle1.name = "1";
        // The listener is attached after isOn is set, so restoring the saved state never calls
        // OnToggleClick or counts as a user change.
        toggle1.onValueChanged.AddListener((bool value) => { OnToggleClick(toggle1, value); });
        SettingToggle.Add(toggle1);

        Toggle toggle2 = GameObject.Instantiate(ResourcesMgr.Get_Prefab("ButtonPrefabs/SettingToggle"), ToggleView.content).GetComponent<Toggle>();
        toggle2.transform.GetChild(1).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("52").GetValue(Global_Data.systemLanguage).ToString();
        toggle2.transform.GetChild(4).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("53").GetValue(Global_Data.systemLanguage).ToString();
        if (Global_Data.Instance.isIdenticalNum)
            toggle2.isOn = true;
        toggle2.name = "2";
        toggle2.onValueChanged.AddListener((bool value) => { OnToggleClick(toggle2, value); });
        SettingToggle.Add(toggle2);

        Toggle toggle3 = GameObject.Instantiate(ResourcesMgr.Get_Prefab("ButtonPrefabs/SettingToggle"), ToggleView.content).GetComponent<Toggle>();
        toggle3.transform.GetChild(1).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("54").GetValue(Global_Data.systemLanguage).ToString();
        toggle3.transform.GetChild(4).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("55").GetValue(Global_Data.systemLanguage).ToString();
        if (Global_Data.Instance.isCandidateColor)
            toggle3.isOn = true;
        toggle3.name = "3";
        toggle3.onValueChanged.AddListener((bool value) => { OnToggleClick(toggle3, value); });
        SettingToggle.Add(toggle3);

        Toggle toggle4 = GameObject.Instantiate(ResourcesMgr.Get_Prefab("ButtonPrefabs/SettingToggle"), ToggleView.content).GetComponent<Toggle>();
        toggle4.transform.GetChild(1).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("56").GetValue(Global_Data.systemLanguage).ToString();
        toggle4.transform.GetChild(4).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("57").GetValue(Global_Data.systemLanguage).ToString();
        if (Global_Data.Instance.isAutoKeyboard)
            toggle4.isOn = true;
        toggle4.name = "4";
        toggle4.onValueChanged.AddListener((bool value) => { OnToggleClick(toggle4, value); });
        SettingToggle.Add(toggle4);

        Toggle toggle5 = GameObject.Instantiate(ResourcesMgr.Get_Prefab("ButtonPrefabs/SettingToggle"), ToggleView.content).GetComponent<Toggle>();
        toggle5.transform.GetChild(1).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("58").GetValue(Global_Data.systemLanguage).ToString();
        toggle5.transform.GetChild(4).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("59").GetValue(Global_Data.systemLanguage).ToString();
        if (Global_Data.Instance.ShowAnimation)
            toggle5.isOn = true;
        toggle5.name = "5";
        toggle5.onValueChanged.AddListener((bool value) => { OnToggleClick(toggle5, value); });
        SettingToggle.Add(toggle5);

        Toggle toggle6 = GameObject.Instantiate(ResourcesMgr.Get_Prefab("ButtonPrefabs/SettingToggle"), ToggleView.content).GetComponent<Toggle>();
        toggle6.transform.GetChild(1).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("60").GetValue(Global_Data.systemLanguage).ToString();
        toggle6.transform.GetChild(4).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("61").GetValue(Global_Data.systemLanguage).ToString();
        if (Global_Data.Instance.isTouchVibration)
            toggle6.isOn = true;
        toggle6.name = "6";
        toggle6.onValueChanged.AddListener((bool value) => { OnToggleClick(toggle6, value); });
        SettingToggle.Add(toggle6);

        Toggle toggle7 = GameObject.Instantiate(ResourcesMgr.Get_Prefab("ButtonPrefabs/SettingToggle"), ToggleView.content).GetComponent<Toggle>();
        toggle7.transform.GetChild(1).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("66").GetValue(Global_Data.systemLanguage).ToString();
        toggle7.transform.GetChild(4).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("67").GetValue(Global_Data.systemLanguage).ToString();
        if (Global_Data.Instance.isAcoustics)
            toggle7.isOn = true;
        toggle7.name = "7";
        toggle7.onValueChanged.AddListener((bool value) => { OnToggleClick(toggle7, value); });
        SettingToggle.Add(toggle7);

        // After all rows are added, the language row moves to the top of its parent and JanGe is
        // then placed above it.
        Language.transform.parent.SetAsFirstSibling();

        JanGe.SetAsFirstSibling();

        // Second spacer, appended after the seventh toggle and before the rows moved to the end
        // below.
        var jiange2 = new GameObject().AddComponent<RectTransform>();
        jiange2.parent = ToggleView.content;
        jiange2.sizeDelta = new Vector2(0, jiangeHeight);
        jiangeList.Add(jiange2);

        // Each SetAsLastSibling pushes its row past the one moved before it, so the final order is
        // about, privacy, update.
        AboutUs.transform.parent.SetAsLastSibling();
        Privacy.transform.parent.SetAsLastSibling();
        updateBtn.transform.parent.SetAsLastSibling();

        // Content height allows 162 per row for the toggles plus four more rows, plus 100; with
        // seven toggles that is 11 × 162 + 100 = 1882.
        ToggleView.content.sizeDelta = new Vector2(0, (SettingToggle.Count + 4) * 162 + 50 + 50);
        Yes.transform.GetChild(0).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("34").GetValue(Global_Data.systemLanguage).ToString();
        No.transform.GetChild(0).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("24").GetValue(Global_Data.systemLanguage).ToString();
        // The dialog title and the panel's own title are found by fixed child-index paths, so the
        // prefab hierarchy must not be reordered.
        BG.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("36").GetValue(Global_Data.systemLanguage).ToString();
        transform.GetChild(0).GetChild(0).GetComponent<Text>().text = GameConfigDataBase.GetConfigData<LanguageConfig>("11").GetValue(Global_Data.systemLanguage).ToString();
    }

    /// <summary>
    /// Saves one setting as soon as its toggle changes. The toggle's name picks which Global_Data
    /// flag is set, and the same value is written to PlayerPrefs as the string from bool.ToString.
    /// A name outside 1 to 7 only sets isChange.
    /// </summary>
    void OnToggleClick(Toggle toggle, bool isSwitch)
    {
        Debug.Log(toggle.name);
        isChange = true;
        switch (toggle.name)
        {
            case "1":
                Global_Data.Instance.isShowColor = isSwitch;
                PlayerPrefs.SetString("isShowColor", Global_Data.Instance.isShowColor.ToString());
                break;
            case "2":
                Global_Data.Instance.isIdenticalNum = isSwitch;
                PlayerPrefs.SetString("isIdenticalNum", Global_Data.Instance.isIdenticalNum.ToString());
                break;
            case "3":
                Global_Data.Instance.isCandidateColor = isSwitch;
                PlayerPrefs.SetString("isCandidateColor", Global_Data.Instance.isCandidateColor.ToString());
                break;
            case "4":
                Global_Data.Instance.isAutoKeyboard = isSwitch;
                PlayerPrefs.SetString("isAutoKeyboard", Global_Data.Instance.isAutoKeyboard.ToString());
                break;
            case "5":
                Global_Data.Instance.ShowAnimation = isSwitch;
                Debug.Log(Global_Data.Instance.ShowAnimation);
                PlayerPrefs.SetString("ShowAnimation", Global_Data.Instance.ShowAnimation.ToString());
                break;
            case "6":
                Global_Data.Instance.isTouchVibration = isSwitch;
                PlayerPrefs.SetString("isTouchVibration", Global_Data.Instance.isTouchVibration.ToString());
                break;
            case "7":
                Global_Data.Instance.isAcoustics = isSwitch;
                PlayerPrefs.SetString("isAcoustics", Global_Data.Instance.isAcoustics.ToString());
                break;
        }
    }

    /// <summary>
    /// Closes the panel and, in the close callback, broadcasts PAUSE_LOGIC with 2 if a toggle
    /// changed during this visit, otherwise -1.
    /// </summary>
    void Click()
    {
        CloseUI((str) =>
        {
            if (isChange)
            {
                EventCenter.Broadcast(eEventType.PAUSE_LOGIC, 2);
            }
            else
            {
                EventCenter.Broadcast(eEventType.PAUSE_LOGIC, -1);
            }
        });
    }

    void Update()
    {
        // On Android the back key arrives as Escape and is handled the same as the return button.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Click();
            }
        }
    }

    public override void BeginAni()
    {
    }

    public override void EndAni()
    {
    }
}
