/*
 * Shows up to ten reward slots in a popup when a BOX_HAVE event arrives, adds each shown drop to
 * the player's resources and animates the slots open one after another. Awake caches each slot's
 * widgets by child index and registers the event listener. onJson fills and tweens the slots and
 * sets a lock that the background click checks. Clicking the background closes the popup, then
 * either opens the level-up popup with the stored level-up data or broadcasts an update event.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Linq;
using UIFrameWork;
using UnityEngine;
using UnityEngine.UI;

public class BoxHave_PopUp : BaseUI
{

    private Transform AllKuang;
    /// <summary>
    /// All five slot arrays are filled in Awake from the first ten children of AllKuang, so
    /// AllKuang needs at least ten children with the layout read there.
    /// </summary>
    private Transform[] HaveKuang= new Transform[10];
    private Image[] HavePlayer = new Image[10];
    private Image[] HaveIcon = new Image[10];
    private Text[] HaveNum = new Text[10];
    private Text[] HaveName = new Text[10];
    /// <summary>
    /// True while slot tweens run, so a background click cannot close the popup mid-animation.
    /// </summary>
    private bool Loock;
    /// <summary>
    /// Set by each onJson call and read after closing; null routes to the ON_UPDATE broadcast
    /// instead of the level-up popup.
    /// </summary>
    private JsonData LevelupList;

    public override void BeginAni()
    {
        
    }
    public override void EndAni()
    {

    }

    void OnEnable()
    {
        
    }

    void Awake()
    {

        base.currentUIType.type = UIFormType.PopUp;
        base.currentUIType.mode = UIFormShowMode.Normal;
        base.currentUIType.lucenyType = UIFormLucenyType.Lucency;

        transform.Find("BG").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (Loock) return;
            CloseUI((str) =>
            {
                if (LevelupList != null)
                {
                    UIManager.instance.ShowUI("LevelUp_PopUp",null);
                    EventCenter.Broadcast(eEventType.LEVEL_UP, LevelupList);
                }
                else
                {
                    EventCenter.Broadcast(eEventType.ON_UPDATE, "LevelUp_PopUp", "BoxHave_PopUp");
                }
               
            }, false);
            
        });

        AllKuang = UnityHelper.Find(transform, "AllKuang");

        // Child order is fixed per slot: child 0 holds a nested Image for hero art, 1 the item
        // icon, 2 a nested count Text and 3 the name Text.
        for (int i = 0; i < 10; i++)
        {
            HaveKuang[i] = AllKuang.GetChild(i);
            HavePlayer[i] = HaveKuang[i].GetChild(0).GetChild(0).GetComponent<Image>();
            HaveIcon[i] = HaveKuang[i].GetChild(1).GetComponent<Image>();
            HaveNum[i] = HaveKuang[i].GetChild(2).GetChild(0).GetComponent<Text>();
            HaveName[i] = HaveKuang[i].GetChild(3).GetComponent<Text>();
        }
        EventCenter.AddListener<JsonData, JsonData>(eEventType.BOX_HAVE, onJson);
    }

    void onJson(JsonData dropList,JsonData upList)
    {
        LevelupList = upList;

        // Loock is cleared only by the tween on the last shown slot. An empty dropList starts no
        // tween, so the popup is not locked at all.
        Loock = dropList.Count > 0;
        for (int i = 0; i < 10; i++)
        {
            // Every slot, hidden or not, is collapsed to zero width so a shown slot can grow from
            // 0 to 1 on X.
            HaveKuang[i].transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
            if (i < dropList.Count)
            {

                // Only the first ten drops are reached by this loop, so drops beyond index 9 are
                // neither shown nor added to resources.
                Global_Data.Instance.AddResource(dropList[i]);
                HaveKuang[i].gameObject.SetActive(true);
                // Type "1" loads hero art from the hero config icon plus "_k", and type "2" loads
                // an icon from the output config Id; any other type activates the slot without
                // changing its images or texts.
                if (dropList[i]["type"].ToString() == "1")
                {
                    var config_data = GameConfigDataBase.GetConfigData<HeroConfig>(dropList[i]["id"].ToString(), null);
                    HavePlayer[i].transform.parent.gameObject.SetActive(true);
                    HavePlayer[i].sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(config_data.icon + "_k");
                    HaveIcon[i].gameObject.SetActive(false);
                    HaveName[i].text = config_data.name;
                    HaveNum[i].text = "x" + dropList[i]["count"].ToString();
                }
                else if (dropList[i]["type"].ToString() == "2")
                {
                    var config_data = GameConfigDataBase.GetConfigData<OutputConfig>(dropList[i]["id"].ToString(), null);
                    HavePlayer[i].transform.parent.gameObject.SetActive(false);
                    HaveIcon[i].sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/5050_" + config_data.Id);
                    HaveIcon[i].gameObject.SetActive(true);

                    HaveName[i].text = config_data.Name;
                    HaveNum[i].text = "x" + dropList[i]["count"].ToString();

                }

                // The sound delay matches the tween delay, so slot i starts at i*0.1 seconds, and
                // with ten drops the last slot starts at 0.9 and finishes near 1.1 seconds.
                MusicManager.instance.playEffect("page", i * 0.1f);

                // Only the last shown slot clears the lock: slot 9 when there are ten or more
                // drops, otherwise index Count-1, such as slot 2 for three drops.
                if (i == 9)
                {
                   HaveKuang[i].transform.DOScale(1.0f, 0.2f).SetEase(Ease.OutBack).SetDelay(i*0.1f).OnComplete(()=> 
                    {
                        Loock = false;
                    });

                }
                else if (i == dropList.Count - 1)
                {

                    HaveKuang[i].transform.DOScale(1.0f, 0.2f).SetEase(Ease.OutBack).SetDelay(i * 0.1f).OnComplete(() =>
                    {
                        Loock = false ;
                    });
                }
                else
                {
                    HaveKuang[i].transform.DOScale(1.0f, 0.2f).SetEase(Ease.OutBack).SetDelay(i * 0.1f);
                }
            }
            else
            {
                HaveKuang[i].gameObject.SetActive(false);
            }
        }
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


}
