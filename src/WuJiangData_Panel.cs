using UnityEngine;
using UnityEngine.UI;
using UIFrameWork;

/// <summary>
/// A general's details, opened from the line-up screen with SHANG_XIA_ZHEN: name, level, camp and
/// one button that puts the general on the line-up or takes it off (BUZHEN_TIHUAN).
/// </summary>
public class WuJiangData_Panel : BaseUI
{
    private Text Name;
    private Text Level;
    private Image Camp;
    private Button ShangXia;
    private Text ShangXiaText;
    private WuJiangButton nowWJB;
    private bool isShang;

    void Awake()
    {
        currentUIType.type = UIFormType.PopUp;
        currentUIType.mode = UIFormShowMode.Normal;
        currentUIType.lucenyType = UIFormLucenyType.Lucency;
        Name = UnityHelper.Find(transform, "Name").GetComponent<Text>();
        Level = UnityHelper.Find(transform, "Level").GetComponent<Text>();
        Camp = UnityHelper.Find(transform, "Camp").GetComponent<Image>();
        UnityHelper.Find(transform, "Back").GetComponent<Button>().onClick.AddListener(onClose);
        ShangXia = UnityHelper.Find(transform, "ShangXia").GetComponent<Button>();
        ShangXiaText = ShangXia.transform.GetChild(0).GetComponent<Text>();
        ShangXia.onClick.AddListener(onShangXia);
        EventCenter.AddListener<WuJiangButton>(eEventType.SHANG_XIA_ZHEN, OnShangXiaZhen);
    }

    void OnShangXiaZhen(WuJiangButton WJB)
    {
        nowWJB = WJB;
        War_Data war = Singleton<War_Data>.Instance;
        // On the line-up now: the button takes the general off, else it puts it on.
        isShang = !war.ShangZhenIndex.Contains(WJB.WuJiangId);
        Name.text = WJB.Name.text;
        Level.text = WJB.Level.text;
        Camp.sprite = WJB.Camp.sprite;
        ShangXiaText.text = isShang ? "上陣" : "下陣";
        // Only a general the player owns can go on the line-up.
        ShangXia.gameObject.SetActive(!isShang || war.IHaveList.Exists(a => a.Id == WJB.WuJiangId));
    }

    void onShangXia()
    {
        EventCenter.Broadcast<WuJiangButton, bool>(eEventType.BUZHEN_TIHUAN, nowWJB, isShang);
        onClose();
    }

    void onClose()
    {
        CloseUI(str => { }, true);
    }
}
