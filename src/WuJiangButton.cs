/*
 * A Button subclass that caches references to parts of its own child hierarchy in Awake, so other
 * code can reach its icon, texts, markers and images without searching.
 */
using UnityEngine;
using UnityEngine.UI;

public class WuJiangButton : Button
{
    public int WuJiangId;
    public GameObject IconAll;
    public Image Icon;
    public Text Suipain;
    public GameObject Shangzhen;
    public GameObject NoShangzhen;
    public GameObject Logic;
    public Text Name;
    public Text Level;
    public GameObject Kuang;
    public Image ZhiYe;
    public Image Camp;
    public int CampIndex;
    public bool isShangzhen = false;
    public bool ihave;
    /// <summary>
    /// Every lookup is by child index, so the children must keep this order: 0 Logic, 1
    /// NoShangzhen, 2 the icon group, 3 Suipain, 4 ZhiYe, 5 Camp. A missing index makes GetChild
    /// throw. Inspector values for these fields are overwritten here.
    /// </summary>
    void Awake()
    {
        Logic = transform.GetChild(0).gameObject;
        NoShangzhen = transform.GetChild(1).gameObject;
        IconAll = transform.GetChild(2).gameObject;
        Icon = transform.GetChild(2).GetChild(0).GetComponent<Image>();
        Name = transform.GetChild(2).GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>();
        Level = transform.GetChild(2).GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>();
        Shangzhen = IconAll.transform.GetChild(1).gameObject;
        Kuang = IconAll.transform.GetChild(2).gameObject;
        Suipain = transform.GetChild(3).GetComponent<Text>();
        ZhiYe = transform.GetChild(4).GetComponent<Image>();
        // ZhiYe starts hidden. WuJiangId, CampIndex and ihave are not set in Awake.
        ZhiYe.gameObject.SetActive(false);
        Camp = transform.GetChild(5).GetComponent<Image>();
    }
}
