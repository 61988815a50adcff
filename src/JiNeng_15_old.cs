/*
 * Lets the acting unit place map buffs on a set number of empty cells, one per touch, for a player
 * or the robot. UseJiNeng shows the guide text, puts a NoChess marker on every cell with Id above
 * zero, no chess and no buff, and reads the count and the buff life from myJNC.Value. Each
 * JINNENG_TOUCH event or robot pick goes through onJiNengTouch. On the first accepted cell it
 * charges the cost; on each one it adds a buff, then either redraws the markers or closes the
 * skill once the count reaches zero. JINNENG_GIVEUP closes the skill early while it is still
 * selecting.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JiNeng_15_old : JiNeng
{

    /// <summary>
    /// Placements still to make. It is parsed from the first '|' field of myJNC.Value and goes down
    /// by one for each accepted cell.
    /// </summary>
    private int canCreateIndex = 0;
    private int BuffLife = 0;
    private int selectType = 0;

    private bool isRoboting = false;
    private int RobitIndex = 0;
    private List<GameObject> NoChessList = new List<GameObject>();
    private GameObject effect;
    /// <summary>
    /// Becomes true on the first accepted placement, which is when anger and cooldown are charged.
    /// onGiveUp reads it to decide whether ShowAni runs.
    /// </summary>
    private bool isFirst = false;
    

    private Chess MoveHow;

    public override void UseJiNeng()
    {
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);

        

        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;

        for (int i = 0; i < Singleton<War_Data>.Instance.Map_ButtonList.Count; i++)
        {
            if (Singleton<War_Data>.Instance.Map_ButtonList[i].Id > 0 && !Singleton<War_Data>.Instance.Map_ButtonList[i].HaveChess()
                && !Singleton<War_Data>.Instance.Map_ButtonList[i].HaveChess() && Singleton<War_Data>.Instance.Map_ButtonList[i].BuffList.Count <= 0)
            {
                GameObject NoChess = GameObject.Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                NoChess.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                NoChessList.Add(NoChess);
            }
        }

        // With a Value of "3|2", three buffs are placed and each is given life 2.
        string[] values = myJNC.Value.Split('|');
        canCreateIndex = int.Parse(values[0]);
        BuffLife = int.Parse(values[1]);
    }

    public override void RobotUseJiNeng()
    {
        isRoboting = true;
        // Needs canCreateIndex already parsed and at least that many candidates, both of which
        // RobotCanUse provides. The loop below redraws any repeated index, so it needs that many
        // distinct entries to finish.
        List<Map_Button> CanTocuhMBList = Singleton<War_Data>.Instance.Map_ButtonList.FindAll(a => a.Id > 0 && a.chess == null && a.BuffList.Count <= 0);

        List<int> index = new List<int>();
        index.Add(Random.Range(0, CanTocuhMBList.Count));
        while (index.Count < canCreateIndex)
        {
            int newTemp = Random.Range(0, CanTocuhMBList.Count);
            while (index.Contains(newTemp))
            {
                newTemp = Random.Range(0, CanTocuhMBList.Count);
            }
            index.Add(newTemp);
        }

        // Each pick takes the same path as a player touch, so it only takes effect while
        // jiNengState is Select.
        for (int i = 0; i < index.Count; i++)
        {
            onJiNengTouch(CanTocuhMBList[index[i]]);
        }
    }

    public override bool RobotCanUse()
    {
        string[] values = myJNC.Value.Split('|');
        canCreateIndex = int.Parse(values[0]);
        BuffLife = int.Parse(values[1]);

        // Counts the same candidate cells RobotUseJiNeng picks from.
        if (Singleton<War_Data>.Instance.Map_ButtonList.FindAll(a => a.Id > 0 && a.chess == null && a.BuffList.Count <= 0).Count >= canCreateIndex)
        {
            return true;
        }
        // When too few cells qualify, the skill object is removed and NowJineng is cleared before
        // returning false.
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        return false;
    }

    #region 注冊通知中心
    /// <summary>
    /// Every instance handles touch and give-up events from Awake until OnDestroy. The state checks
    /// in the handlers decide whether an event does anything.
    /// </summary>
    private void Awake()
    {
        EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.AddListener(eEventType.JINNENG_GIVEUP, onGiveUp);

    }

    private void OnDestroy()
    {
        EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, onGiveUp);

    }
    #endregion

    private void onGiveUp()
    {
        // After the last placement the state stays Launch, so a later give-up is ignored.
        if (jiNengState != JiNengState.Select)
            return;

        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
        if (isFirst)
        {
            Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
        }
    }

    /// <summary>
    /// 技能释放
    /// </summary>
    /// <param name="MB"></param>
    private void onJiNengTouch(Map_Button MB)
    {
        Debug.Log("发动！！！！");
        if (jiNengState == JiNengState.Select)
        {
            // An occupied or already-buffed cell is rejected with a tip, and the count, state and
            // cost stay as they were.
            if (MB.HaveChess() || MB.BuffList.Count > 0)
            {
                UIFrameWork.UIManager.instance.ShowTips("請選空白位置釋放技能", 0f);
                return;
            }
            if (!isFirst)
            {
                isFirst = true;
                Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
                MyWuJiang.AddCd(int.Parse(myJNC.CD));
            }

            // Example: a count of 3 becomes 2, so the state returns to Select and the markers are
            // redrawn. On the third accepted touch the count reaches 0 and the else branch closes
            // the skill.
            canCreateIndex--;
            jiNengState = JiNengState.Launch;

            for (int i = 0; i < NoChessList.Count; i++)
            {
                Destroy(NoChessList[i]);
            }
            NoChessList.Clear();

            // The buff is added only when the factory returns one. Once added, the non-empty
            // BuffList keeps this cell out of later marker and candidate filters.
            Buff buff = MapBuffFactory.PKCreateMB(MB, 2, myJNC.Info, BuffLife.ToString());
            if (buff != null)
            {
                MB.BuffList.Add(buff);
            }

            if (canCreateIndex > 0)
            {
                jiNengState = JiNengState.Select;
                // Markers are redrawn only for a player. Robot picks come from a list built before
                // the first placement.
                if (!isRoboting)
                {
                    for (int i = 0; i < Singleton<War_Data>.Instance.Map_ButtonList.Count; i++)
                    {
                        if (Singleton<War_Data>.Instance.Map_ButtonList[i].Id > 0 && !Singleton<War_Data>.Instance.Map_ButtonList[i].HaveChess()
                            && Singleton<War_Data>.Instance.Map_ButtonList[i].BuffList.Count <= 0)
                        {
                            GameObject NoChess = GameObject.Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                            NoChess.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                            NoChessList.Add(NoChess);
                        }
                    }

                }


            }
            else
            {
                Destroy(effect);
                Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                Singleton<War_Data>.Instance.WP.NowJineng = null;
                Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
            }
        }
    }

    /// <summary>
    /// Returns the point that lies the given fraction of the way from start to end. Start (0,0,0),
    /// end (4,0,0) and percent 0.5 give (2,0,0); equal points give start, because the zero vector
    /// normalizes to zero.
    /// </summary>
    private Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        Vector3 vec3 = (end - start).normalized;
        float distance = Vector3.Distance(start, end);
        return vec3 * (distance * percent) + start;
    }

}
