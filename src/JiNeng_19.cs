/*
 * A board skill in which the general dashes along a straight line of tiles to an empty tile and
 * damages every opposing piece it passes. For a player, UseJiNeng fills MBList with the allowed
 * landing tiles. For the robot, RobotCanUse fills it and RobotUseJiNeng then picks one. A
 * JINNENG_TOUCH event or the robot calls onJiNengTouch, which spends anger, sets the cooldown,
 * plays the portrait animation and starts the ShowTime coroutine. ShowTime calls Attack while a
 * tween is still moving the general, and the tile links are swapped only when that tween ends.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UIFrameWork;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Derives from JiNeng, whose myJNC, MyWuJiang and jiNengState members this class reads and sets.
/// </summary>
public class JiNeng_19 : JiNeng
{
    //操作范围
    private int fanwei;
    //可以操作的非棋子区域
    private List<GameObject> NoChessList = new List<GameObject>();
    //可能操作范围包含非棋子区域的全部棋子
    private List<Map_Button> MBList = new List<Map_Button>();
    //技能系数
    private float jia = 1;
    //机器人使用的一些标记
    private bool isRoboting;
    private int RobitIndex;
    //方向上是否人有棋子
    private bool[] isHaveEnemy = new bool[4];

    private GameObject effect;
    /// <summary>
    /// Shows the skill overlay with its guide text, then scans up to fanwei tiles in each of the
    /// four directions. Occupied tiles do not stop a scan; they are passed over, and a walk ends
    /// early only at the board edge. For example, with fanwei 3 and a piece on the first tile
    /// above, the second and third tiles above can still be marked.
    /// </summary>
    public override void UseJiNeng()
    {
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
        // The overlay is raised first and NowJineng after it, so the skill object is drawn above
        // the overlay.
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
        Singleton<War_Data>.Instance.WP.NowJineng.transform.SetAsLastSibling();

        string[] values = myJNC.Value.Split('|');
        // fanwei is the first '|' field: the number of tiles scanned in each direction.
        fanwei = int.Parse(values[0]);
        // The second value must end in one extra character, which is cut off before parsing. For
        // example "150%" gives 150 / 100 = 1.5 as the damage multiplier. Value must contain a '|'
        // or values[1] does not exist.
        jia = (float.Parse(values[1].Substring(0, values[1].Length - 1)) / 100f);
        int index;


        //上
        index = fanwei;
        // index counts the tiles left in range, so the loop visits at most fanwei tiles; a null
        // neighbour is the board edge.
        Map_Button NowMB = MyWuJiang.MB.UP;
        while (NowMB != null && index > 0)
        {
            index--;
            if (!NowMB.HaveChess())
            {
                // Each empty tile gets a marker parented to this object and is recorded in MBList
                // as a legal target; onJiNengTouch later destroys these markers.
                GameObject Effect = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                Effect.transform.position = NowMB.transform.position;
                NoChessList.Add(Effect);
                MBList.Add(NowMB);
            }
            NowMB = NowMB.UP;
        }

        //下
        index = fanwei;
        NowMB = MyWuJiang.MB.Down;
        while (NowMB != null && index > 0)
        {
            index--;
            if (!NowMB.HaveChess())
            {
                GameObject Effect = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                Effect.transform.position = NowMB.transform.position;
                NoChessList.Add(Effect);
                MBList.Add(NowMB);
            }
            NowMB = NowMB.Down;
        }

        //左
        index = fanwei;
        NowMB = MyWuJiang.MB.Left;
        while (NowMB != null && index > 0)
        {
            index--;
            if (!NowMB.HaveChess())
            {
                GameObject Effect = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                Effect.transform.position = NowMB.transform.position;
                NoChessList.Add(Effect);
                MBList.Add(NowMB);
            }
            NowMB = NowMB.Left;
        }

        //右
        index = fanwei;
        NowMB = MyWuJiang.MB.Right;
        while (NowMB != null && index > 0)
        {
            index--;
            if (!NowMB.HaveChess())
            {
                GameObject Effect = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                Effect.transform.position = NowMB.transform.position;
                NoChessList.Add(Effect);
                MBList.Add(NowMB);
            }
            NowMB = NowMB.Right;
        }
    }

    /// <summary>
    /// Expects RobotCanUse to have returned true first, since that fills MBList. With an empty
    /// list, Random.Range(0, 0) returns 0 and MBList[0] throws. The integer Random.Range excludes
    /// its upper bound, so any index in MBList can be picked.
    /// </summary>
    public override void RobotUseJiNeng()
    {
        isRoboting = true;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);

        onJiNengTouch(MBList[UnityEngine.Random.Range(0, MBList.Count)]);
    }

    /// <summary>
    /// Builds the robot's target list instead of showing markers. In each direction an empty tile
    /// is added only after an opposing piece has been seen earlier in that direction, so the dash
    /// would pass through that piece. isHaveEnemy holds one flag per direction: 0 up, 1 down, 2
    /// left, 3 right. Neither it nor MBList is cleared here.
    /// </summary>
    public override bool RobotCanUse()
    {
        string[] values = myJNC.Value.Split('|');
        // The robot path does not call UseJiNeng, so fanwei and jia, which the damage in Attack
        // uses, are set here.
        fanwei = int.Parse(values[0]);
        jia = (float.Parse(values[1].Substring(0, values[1].Length - 1)) / 100f);
        int index;


        //上
        index = fanwei;
        Map_Button NowMB = MyWuJiang.MB.UP;
        while (NowMB != null && index > 0)
        {
            index--;
            // index is decremented before this test, so the first two tiles are skipped. With
            // fanwei 4 the tiles get index 3, 2, 1, 0, and only tiles 3 and 4 pass (1 < 2 and 0 <
            // 2).
            if (index < fanwei - 2)
            {
                if (!NowMB.HaveChess() && isHaveEnemy[0])
                    MBList.Add(NowMB);
                else if (NowMB.HaveChess() && NowMB.chess.isOpponent())
                    isHaveEnemy[0] = true;

            }

            NowMB = NowMB.UP;
        }

        //下
        index = fanwei;
        NowMB = MyWuJiang.MB.Down;
        while (NowMB != null && index > 0)
        {
            index--;
            if (index < fanwei - 2)
            {
                if (!NowMB.HaveChess() && isHaveEnemy[1])
                    MBList.Add(NowMB);
                else if (NowMB.HaveChess() && NowMB.chess.isOpponent())
                    isHaveEnemy[1] = true;

            }
            NowMB = NowMB.Down;
        }

        //左
        index = fanwei;
        NowMB = MyWuJiang.MB.Left;
        while (NowMB != null && index > 0)
        {
            index--;
            if (index < fanwei - 2)
            {
                if (!NowMB.HaveChess() && isHaveEnemy[2])
                    MBList.Add(NowMB);
                else if (NowMB.HaveChess() && NowMB.chess.isOpponent())
                    isHaveEnemy[2] = true;

            }
            NowMB = NowMB.Left;
        }

        //右
        index = fanwei;
        NowMB = MyWuJiang.MB.Right;
        while (NowMB != null && index > 0)
        {
            index--;
            if (index < fanwei - 2)
            {
                if (!NowMB.HaveChess() && isHaveEnemy[3])
                    MBList.Add(NowMB);
                else if (NowMB.HaveChess() && NowMB.chess.isOpponent())
                    isHaveEnemy[3] = true;

            }
            NowMB = NowMB.Right;
        }
        // With no target, the current skill object is destroyed and its reference cleared before
        // returning false.
        if (MBList.Count > 0)
        {
            return true;
        }
        else
        {
            Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
            Singleton<War_Data>.Instance.WP.NowJineng = null;
            return false;
        }




    }

    /// <summary>
    /// Damage is baseAttack × jia × (1 − finalInjuryFree), rounded half away from zero, so 100 ×
    /// 1.5 × 0.8 = 120. Crit chance in percent is (criticalStrikeRate − antiStrikeRate) × 100; the
    /// roll is 0 to 99, so 0.3 − 0.1 gives 20 and rolls 0 to 19 crit. A crit multiplies the
    /// unrounded value by criticalHurtRate, so 1.5 gives 180. A chance of 0 or less never crits.
    /// The return value tells whether a crit happened.
    /// </summary>
    public override bool GetJiNengShangHai(out int shanghai, Map_Button MB)
    {
        float baseShanghai = MyWuJiang.baseAttack * jia * (1 - MB.chess.finalInjuryFree);
        shanghai = (int)(Math.Round(baseShanghai, 0, MidpointRounding.AwayFromZero));
        float baoji = (MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate) * 100;
        if (UnityEngine.Random.Range(0, 100) < baoji)
        {
            baseShanghai = baseShanghai * MyWuJiang.criticalHurtRate;
            shanghai = (int)(Math.Round(baseShanghai, 0, MidpointRounding.AwayFromZero));
            return true;
        }
        return false;
    }
    private void Awake()
    {
        EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.AddListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }

    /// <summary>
    /// Removing both listeners stops the event centre from calling into a destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }

    /// <summary>
    /// Cancel path: destroys the current skill object and hides the overlay; no anger or cooldown
    /// is spent.
    /// </summary>
    private void onGiveUp()
    {
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
    }
    /// <summary>
    /// 放技能时的处理
    /// </summary>
    /// <param name="MB"></param>
    private void onJiNengTouch(Map_Button MB)
    {
        Debug.Log("发动！！！！");
        // Only tiles recorded by UseJiNeng or RobotCanUse are accepted; anything else shows a tip
        // and leaves the skill pending.
        if (MBList.Contains(MB))
        {
            // Setting Launch makes Update start fading LiHuiBG.effectFactor down from the 1 set
            // below.
            jiNengState = JiNengState.Launch;
            Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
            MyWuJiang.AddCd(int.Parse(myJNC.CD));
            //操作成功后清除地图，以及范围让出
            for (int i = 0; i < NoChessList.Count; i++)
            {
                Destroy(NoChessList[i]);
            }
            NoChessList.Clear();


            Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
            MyWuJiang.transform.SetAsLastSibling();

            Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);


            Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
            Singleton<War_Data>.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
            Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
            Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(true);



            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1;
            // The portrait starts at a random IconPos entry and slides to the origin in 0.4 s. The
            // name background fills from 0.3 s to 0.6 s, then the name shrinks from double size
            // over 0.3 s. Only after that does the rest of the launch run.
            Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[UnityEngine.Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];
            Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
            Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(delegate ()
            {
                Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(true);
                Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
                Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(delegate ()
                {
                    GameObject LihuiEffect = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                    LihuiEffect.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x, Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2, 0);
                    Destroy(LihuiEffect, 1);

                    //等到这里立绘动画才结束
                    Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(() =>
                    {
                        Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0;
                        Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(false);
                        Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
                        Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(false);
                    });

                    Vector2 v = (Vector2)MB.transform.position - (Vector2)MyWuJiang.transform.position;
                    // Atan2 gives −180 to 180 degrees from the positive x axis, and Angle180To360
                    // folds this to 0 to 360. A target straight below gives −90, then 270.
                    // ShowTime uses this angle to rotate the dash effect.
                    float angle = PointToAngle(MyWuJiang.transform.position, MB.transform.position);
                    angle = Angle180To360(angle);
                    Debug.Log("-------" + angle);
                    StartCoroutine(ShowTime(angle, MB));
                    // The move starts after 1 s and ends at 1.6 s, while ShowTime calls Attack at
                    // 1.2 s. Attack therefore still sees the starting tile as MyWuJiang.MB and
                    // walks from there to MB.
                    MyWuJiang.transform.DOMove(MB.transform.position, 0.6f).SetDelay(1).SetEase(Ease.InOutBack).OnComplete(() =>
                    {
                        // The old tile is cleared before MyWuJiang.MB is reassigned; swapping
                        // these two lines would clear the new tile instead.
                        MB.chess = MyWuJiang;
                        MyWuJiang.MB.chess = null;
                        MyWuJiang.MB = MB;
                    });
                });
            });
        }
        else
        {
            UIManager.instance.ShowTips("請選擇需要發動的空白區域");
        }
    }

    /// <summary>
    /// Returns the direction from p1 to p2 in degrees: a p2 to the right of p1 gives 0, and one
    /// directly above gives 90.
    /// </summary>
    public float PointToAngle(Vector2 p1, Vector2 p2)
    {
        Vector2 p = new Vector2();
        p.x = p2.x - p1.x;
        p.y = p2.y - p1.y;
        return Mathf.Atan2(p.y, p.x) * 180f / Mathf.PI;
    }

    /// <summary>
    /// Adds 360 to negative angles, so −45 becomes 315; values from 0 to 180 are returned
    /// unchanged.
    /// </summary>
    public float Angle180To360(float angle)
    {

        if (angle >= 0 && angle <= 180)
            return angle;
        else
            return 360 + angle;
    }

    void Update()
    {

        if (jiNengState == JiNengState.Launch)
        {
            // effectFactor falls by one per second, reaching 0 about one second after launch, and
            // keeps falling while the state stays Launch.
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1 * Time.deltaTime;
        }
    }
    /// <summary>
    /// Timeline after launch: the sound plays at 0.5 s; the rotated dash effect and Attack come at
    /// 1.2 s; cleanup runs at 1.7 s. ShowAni is started on WP, so it runs under WP's lifetime
    /// rather than this component's.
    /// </summary>
    public IEnumerator ShowTime(float Angle, Map_Button MB)
    {

        yield return new WaitForSeconds(0.5f);
        MusicManager.instance.playEffect("zhangliao", 0);
        yield return new WaitForSeconds(0.7f);
        GameObject pu = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_1"));
        pu.transform.position = new Vector3(MyWuJiang.transform.position.x, MyWuJiang.transform.position.y, 0);
        pu.transform.localEulerAngles = new Vector3(0, 0, Angle);
        Destroy(pu, 1);

        //攻击技能
        Attack(MB);
        yield return new WaitForSeconds(0.5f);
        // The skill object is destroyed only after Attack has run; this is where the skill ends.
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
        Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
    }

    /// <summary>
    /// Picks the direction from positions. Equal x means a vertical line, and then a larger y means
    /// up. Otherwise a smaller x means left and anything else means right. The equality test is
    /// exact, so it relies on tiles in one column sharing the same x. Each walk starts next to the
    /// general and stops at MB or the board edge, so only opposing pieces strictly between start
    /// and target are hit.
    /// </summary>
    private void Attack(Map_Button MB)
    {
        //运气方向y轴穿过
        if (MB.transform.position.x == MyWuJiang.MB.transform.position.x)
        {
            if (MB.transform.position.y > MyWuJiang.MB.transform.position.y)
            {
                Map_Button NowMB = MyWuJiang.MB.UP;
                while (NowMB != null)
                {
                    if (NowMB == MB)
                        break;

                    if (NowMB.HaveChess() && NowMB.chess.isOpponent())
                    {
                        int shanghai = 0;
                        bool isCritical = GetJiNengShangHai(out shanghai, NowMB);

                        GameObject pu = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                        pu.transform.position = new Vector3(NowMB.chess.transform.position.x, NowMB.chess.transform.position.y, 0);
                        Destroy(pu, 1);
                        Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, NowMB.transform.position, isCritical, Color.red);
                        // Damage comes off baseHp, then getHP decides death; a piece at 0 or below
                        // dies.
                        NowMB.chess.baseHp -= shanghai;
                        if (NowMB.chess.getHP() <= 0)
                        {
                            NowMB.chess.Die(0);
                        }
                    }
                    NowMB = NowMB.UP;
                }

            }
            else
            {
                Map_Button NowMB = MyWuJiang.MB.Down;
                while (NowMB != null)
                {
                    if (NowMB == MB)
                        break;

                    if (NowMB.HaveChess() && NowMB.chess.isOpponent())
                    {
                        int shanghai = 0;
                        bool isCritical = GetJiNengShangHai(out shanghai, NowMB);

                        GameObject pu = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                        pu.transform.position = new Vector3(NowMB.chess.transform.position.x, NowMB.chess.transform.position.y, 0);
                        Destroy(pu, 1);
                        Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, NowMB.transform.position, isCritical, Color.red);
                        NowMB.chess.baseHp -= shanghai;
                        if (NowMB.chess.getHP() <= 0)
                        {
                            NowMB.chess.Die(0);
                        }
                    }
                    NowMB = NowMB.Down;
                }
            }
        }
        else
        {
            //运气方向x轴穿过
            if (MB.transform.position.x < MyWuJiang.MB.transform.position.x)
            {
                Map_Button NowMB = MyWuJiang.MB.Left;
                while (NowMB != null)
                {
                    if (NowMB == MB)
                        break;

                    if (NowMB.HaveChess() && NowMB.chess.isOpponent())
                    {
                        int shanghai = 0;
                        bool isCritical = GetJiNengShangHai(out shanghai, NowMB);

                        GameObject pu = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                        pu.transform.position = new Vector3(NowMB.chess.transform.position.x, NowMB.chess.transform.position.y, 0);
                        Destroy(pu, 1);
                        Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, NowMB.transform.position, isCritical, Color.red);
                        NowMB.chess.baseHp -= shanghai;
                        if (NowMB.chess.getHP() <= 0)
                        {
                            NowMB.chess.Die(0);
                        }
                    }
                    NowMB = NowMB.Left;
                }

            }
            else
            {
                Map_Button NowMB = MyWuJiang.MB.Right;
                while (NowMB != null)
                {
                    if (NowMB == MB)
                        break;

                    if (NowMB.HaveChess() && NowMB.chess.isOpponent())
                    {
                        int shanghai = 0;
                        bool isCritical = GetJiNengShangHai(out shanghai, NowMB);
                        GameObject pu = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                        pu.transform.position = new Vector3(NowMB.chess.transform.position.x, NowMB.chess.transform.position.y, 0);
                        Destroy(pu, 1);
                        Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, NowMB.transform.position, isCritical, Color.red);
                        NowMB.chess.baseHp -= shanghai;
                        if (NowMB.chess.getHP() <= 0)
                        {
                            NowMB.chess.Die(0);
                        }
                    }
                    NowMB = NowMB.Right;
                }
            }
        }
    }


    /// <summary>
    /// Returns the point a fraction percent of the way from start to end. The default 0.5 gives the
    /// midpoint, so (0,0,0) and (4,0,0) give (2,0,0). When start equals end the direction is zero,
    /// and start is returned.
    /// </summary>
    Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        Vector3 dir = (end - start).normalized;
        float distance = Vector3.Distance(start, end);
        return dir * (distance * percent) + start;
    }

}
