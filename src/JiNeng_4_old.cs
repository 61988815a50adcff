/*
 * Implements a board skill in which the piece MyWuJiang leaps in a straight line over one or two
 * occupied cells onto an empty cell two or three steps away, damaging each opposing piece it
 * passes and leaping again while unused pieces remain to jump over. For a player, UseJiNeng places
 * marker objects on legal landing cells, and onJiNengTouch, fed by the JINNENG_TOUCH event, checks
 * the touched cell and calls Jump. For the robot, RobotCanUse fills MBList, and RobotUseJiNeng
 * picks a random entry and passes it to the same handler. Jump tweens the piece, runs Attack
 * against the old cell, moves the cell links, then asks haveDoubleJumpWhenZero whether another
 * leap exists. These steps share jiNengState (which gates touches), the list of passed pieces, the
 * marker list, MBList and the isJump and isRoboting flags. The skill ends by destroying
 * WP.NowJineng when no further leap exists, when the robot finds no target, or on the
 * JINNENG_GIVEUP event.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Math = System.Math;
using UIFrameWork;


/// <summary>
/// Derives from JiNeng, which supplies myJNC, MyWuJiang and jiNengState used throughout this class.
/// </summary>
public class JiNeng_4_old : JiNeng
{
    /// <summary>
    /// Marker objects shown on landing cells for the player; onJiNengTouch destroys and clears them
    /// before a leap, and haveDoubleJumpWhenZero refills the list for the next one and decides by
    /// its count.
    /// </summary>
    private List<GameObject> NoChessList = new List<GameObject>();
    /// <summary>
    /// Guids of every piece a leap has passed over, own or opposing; a piece listed here no longer
    /// counts as something to jump over, so one piece cannot carry two leaps.
    /// </summary>
    private List<string> doubleJumList = new List<string>();
    /// <summary>
    /// Damage multiplier parsed from myJNC.Value; GetJiNengShangHai multiplies it with base attack,
    /// so it must be set before Attack runs.
    /// </summary>
    private float jinengAttack;
    /// <summary>
    /// Landing candidates for the robot: RobotCanUse appends to it, haveDoubleJumpWhenZero clears
    /// and refills it, and RobotUseJiNeng picks one at random.
    /// </summary>
    private List<Map_Button> MBList = new List<Map_Button>();
    /// <summary>
    /// Set by RobotUseJiNeng; it makes haveDoubleJumpWhenZero record cells in MBList instead of
    /// spawning markers, and it makes Jump start the next leap by itself.
    /// </summary>
    private bool isRoboting;
    private int RobitIndex = 0;
    private GameObject effect;
    /// <summary>
    /// Guards the anger and cooldown cost in Jump so that a whole chain of leaps pays it once.
    /// </summary>
    private bool isJump = false;
    /// <summary>
    /// Player entry point: shows the guide background with myJNC.Guide text and marks each cell the
    /// piece may land on.
    /// </summary>
    public override void UseJiNeng()
    {
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
        // The background is moved to the end of its sibling order first and the skill panel
        // second, so the panel draws above the background.
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
        Singleton<War_Data>.Instance.WP.NowJineng.transform.SetAsLastSibling();
        for (int i = 0; i < Singleton<War_Data>.Instance.Map_ButtonList.Count; i++)
        {
            // Only active, empty cells can be landing cells.
            if (Singleton<War_Data>.Instance.Map_ButtonList[i].gameObject.activeSelf && !Singleton<War_Data>.Instance.Map_ButtonList[i].HaveChess())
            {
                // The landing rule is the same in all four directions. The cell two steps away
                // qualifies when the first neighbour holds a piece. The cell three steps away
                // qualifies when either of the two cells between holds one. Example upward: UP is
                // empty, UP.UP holds a piece and UP.UP.UP is empty, so UP.UP.UP gets a marker.
                bool canLand = false;
                //上
                if (MyWuJiang.MB.UP != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.UP.UP && MyWuJiang.MB.UP.HaveChess())
                {
                    canLand = true;
                }
                else if (MyWuJiang.MB.UP != null && MyWuJiang.MB.UP.UP != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.UP.UP.UP)
                {
                    if (MyWuJiang.MB.UP.HaveChess() || MyWuJiang.MB.UP.UP.HaveChess())
                    {
                        canLand = true;
                    }
                }


                //下
                if (MyWuJiang.MB.Down != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Down.Down && MyWuJiang.MB.Down.HaveChess())
                {
                    canLand = true;
                }
                else if (MyWuJiang.MB.Down != null && MyWuJiang.MB.Down.Down != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Down.Down.Down)
                {
                    if (MyWuJiang.MB.Down.HaveChess() || MyWuJiang.MB.Down.Down.HaveChess())
                    {
                        canLand = true;
                    }
                }


                //左
                if (MyWuJiang.MB.Left != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Left.Left && MyWuJiang.MB.Left.HaveChess())
                {
                    canLand = true;
                }
                else if (MyWuJiang.MB.Left != null && MyWuJiang.MB.Left.Left != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Left.Left.Left)
                {
                    if (MyWuJiang.MB.Left.HaveChess() || MyWuJiang.MB.Left.Left.HaveChess())
                    {
                        canLand = true;
                    }
                }


                //右
                if (MyWuJiang.MB.Right != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Right.Right && MyWuJiang.MB.Right.HaveChess())
                {
                    canLand = true;
                }
                else if (MyWuJiang.MB.Right != null && MyWuJiang.MB.Right.Right != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Right.Right.Right)
                {
                    if (MyWuJiang.MB.Right.HaveChess() || MyWuJiang.MB.Right.Right.HaveChess())
                    {
                        canLand = true;
                    }
                }
                if (canLand)
                {
                    // The marker prefab is loaded by path, parented to this component's transform
                    // and placed at the cell's world position so it overlays the board.
                    var NoChess = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                    NoChess.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                    NoChessList.Add(NoChess);
                }
            }
        }
        // The skill value comes from config text. float.Parse throws if it is not a number; the
        // config writes its decimals with a dot whatever the device's culture.
        jinengAttack = float.Parse(myJNC.Value, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 机器人发技能
    /// </summary>
    public override void RobotUseJiNeng()
    {
        // Set before the touch so haveDoubleJumpWhenZero and Jump follow the robot path for every
        // later leap. MBList must be non-empty here, which RobotCanUse returning true, or the
        // count check in Jump, ensures.
        isRoboting = true;
        onJiNengTouch(MBList[Random.Range(0, MBList.Count)]);
    }

    /// <summary>
    /// 判断是否能使用技能
    /// </summary>
    /// <returns></returns>
    public override bool RobotCanUse()
    {
        // Parses the multiplier here too, so it is set before RobotUseJiNeng leads to Attack even
        // when UseJiNeng has not run.
        jinengAttack = float.Parse(myJNC.Value, System.Globalization.CultureInfo.InvariantCulture);
        // Uses the same landing rules as UseJiNeng, but records cells in MBList instead of
        // spawning markers; the passed-pieces list is not consulted here.
        for (int i = 0; i < Singleton<War_Data>.Instance.Map_ButtonList.Count; i++)
        {
            if (Singleton<War_Data>.Instance.Map_ButtonList[i].gameObject.activeSelf && !Singleton<War_Data>.Instance.Map_ButtonList[i].HaveChess())
            {
                bool canLand = false;
                //上
                if (MyWuJiang.MB.UP != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.UP.UP && MyWuJiang.MB.UP.HaveChess())
                {
                    canLand = true;
                }
                else if (MyWuJiang.MB.UP != null && MyWuJiang.MB.UP.UP != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.UP.UP.UP)
                {
                    if (MyWuJiang.MB.UP.HaveChess() || MyWuJiang.MB.UP.UP.HaveChess())
                    {
                        canLand = true;
                    }
                }


                //下
                if (MyWuJiang.MB.Down != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Down.Down && MyWuJiang.MB.Down.HaveChess())
                {
                    canLand = true;
                }
                else if (MyWuJiang.MB.Down != null && MyWuJiang.MB.Down.Down != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Down.Down.Down)
                {
                    if (MyWuJiang.MB.Down.HaveChess() || MyWuJiang.MB.Down.Down.HaveChess())
                    {
                        canLand = true;
                    }
                }


                //左
                if (MyWuJiang.MB.Left != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Left.Left && MyWuJiang.MB.Left.HaveChess())
                {
                    canLand = true;
                }
                else if (MyWuJiang.MB.Left != null && MyWuJiang.MB.Left.Left != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Left.Left.Left)
                {
                    if (MyWuJiang.MB.Left.HaveChess() || MyWuJiang.MB.Left.Left.HaveChess())
                    {
                        canLand = true;
                    }
                }


                //右
                if (MyWuJiang.MB.Right != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Right.Right && MyWuJiang.MB.Right.HaveChess())
                {
                    canLand = true;
                }
                else if (MyWuJiang.MB.Right != null && MyWuJiang.MB.Right.Right != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Right.Right.Right)
                {
                    if (MyWuJiang.MB.Right.HaveChess() || MyWuJiang.MB.Right.Right.HaveChess())
                    {
                        canLand = true;
                    }
                }
                if (canLand)
                {
                    MBList.Add(Singleton<War_Data>.Instance.Map_ButtonList[i]);
                }
            }
        }
        // Returns true when at least one landing cell exists. Otherwise the skill panel is
        // destroyed and its reference cleared so the robot drops the skill; NowJineng must be
        // non-null at this point.
        if (MBList.Count > 0)
        {
            return true;
        }
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        return false;
    }
    /// <summary>
    /// Returns true on a critical hit, with the rounded damage in shanghai.
    /// </summary>
    public override bool GetJiNengShangHai(out int shanghai, Map_Button MB)
    {
        // Example: baseAttack 100, jinengAttack 1.5 and finalInjuryFree 0.2 give 100 * 1.5 * 0.8 =
        // 120. The result is rounded half away from zero, so 120.5 becomes 121.
        float shanghaiTemp = MyWuJiang.baseAttack * jinengAttack * (1 - MB.chess.finalInjuryFree);
        shanghai = (int)Math.Round(shanghaiTemp, 0, System.MidpointRounding.AwayFromZero);
        // Critical chance is the attacker's rate minus the target's resistance, as a percentage.
        // Example: 0.3 - 0.1 = 0.2, giving 20.
        float critical = MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate;
        critical *= 100;
        // The integer Random.Range excludes its upper bound and returns 0 to 99, so a chance of 20
        // crits on 20 of 100 rolls. A chance at or below 0 never crits, and one of 100 or more
        // always does.
        if (Random.Range(0, 100) < critical)
        {
            // The multiplier applies to the unrounded value, so rounding happens once: 120 * 1.5 =
            // 180.
            shanghaiTemp *= MyWuJiang.criticalHurtRate;
            shanghai = (int)Math.Round(shanghaiTemp, 0, System.MidpointRounding.AwayFromZero);
            return true;
        }
        return false;
    }
    private void Awake()
    {
        // Subscribes to board touches and to giving up; OnDestroy removes the same handlers so a
        // destroyed skill stops reacting to board events.
        EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.AddListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }
    private void OnDestroy()
    {
        EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }
    /// <summary>
    /// Closes the skill without leaping: destroys the skill panel, clears its reference and hides
    /// the guide background.
    /// </summary>
    private void onGiveUp()
    {
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
    }
    /// <summary>
    /// Handles a touched cell for both the player and the robot.
    /// </summary>
    private void onJiNengTouch(Map_Button MB)
    {
        Debug.Log("发动！！！！");
        // Touches are acted on only in Select; Jump switches to Launch, so touches during the
        // tween are ignored without a tip.
        if (jiNengState == JiNengState.Select)
        {
            // The rules match UseJiNeng, but each piece being jumped over must also be absent from
            // doubleJumList; with a three-step landing, one unused piece among the two cells
            // between is enough.
            if (!MB.HaveChess())
            {
                //上
                if ((MyWuJiang.MB.UP != null && MB == MyWuJiang.MB.UP.UP && MyWuJiang.MB.UP.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.UP.chess.guid)) ||
                   (MyWuJiang.MB.UP != null && MyWuJiang.MB.UP.UP != null && MB == MyWuJiang.MB.UP.UP.UP && ((MyWuJiang.MB.UP.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.UP.chess.guid)) || (MyWuJiang.MB.UP.UP.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.UP.UP.chess.guid))))
                    ||
                    //下
                    (MyWuJiang.MB.Down != null && MB == MyWuJiang.MB.Down.Down && MyWuJiang.MB.Down.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Down.chess.guid)) ||
                    (MyWuJiang.MB.Down != null && MyWuJiang.MB.Down.Down != null && MB == MyWuJiang.MB.Down.Down.Down && ((MyWuJiang.MB.Down.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Down.chess.guid)) || (MyWuJiang.MB.Down.Down.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Down.Down.chess.guid))))
                     ||
                    //左
                    (MyWuJiang.MB.Left != null && MB == MyWuJiang.MB.Left.Left && MyWuJiang.MB.Left.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Left.chess.guid)) ||
                    (MyWuJiang.MB.Left != null && MyWuJiang.MB.Left.Left != null && MB == MyWuJiang.MB.Left.Left.Left && ((MyWuJiang.MB.Left.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Left.chess.guid)) || (MyWuJiang.MB.Left.Left.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Left.Left.chess.guid))))
                     ||
                    //右
                    (MyWuJiang.MB.Right != null && MB == MyWuJiang.MB.Right.Right && MyWuJiang.MB.Right.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Right.chess.guid)) ||
                    (MyWuJiang.MB.Right != null && MyWuJiang.MB.Right.Right != null && MB == MyWuJiang.MB.Right.Right.Right && ((MyWuJiang.MB.Right.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Right.chess.guid)) || (MyWuJiang.MB.Right.Right.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Right.Right.chess.guid)))))
                {

                    // Markers are removed before Jump because haveDoubleJumpWhenZero creates new
                    // ones for the next leap and decides by how many exist.
                    Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                    for (int i = 0; i < NoChessList.Count; i++)
                    {
                        Destroy(NoChessList[i]);
                    }
                    NoChessList.Clear();
                    Jump(MB);
                    return;
                }
            }
            // Reached for an occupied cell or for an empty cell that fails every rule; the state
            // stays Select so the player can pick again.
            UIManager.instance.ShowTips("請選擇需要發動的空白區域");
        }
    }
    /// <summary>
    /// 跳击
    /// </summary>
    /// <param name="MB"></param>
    public void Jump(Map_Button MB)
    {
        // Launch blocks onJiNengTouch until the tween finishes and a follow-up leap sets Select
        // again.
        jiNengState = JiNengState.Launch;
        if (!isJump)
        {
            // Anger and cooldown are charged on the first leap only. myJNC.CD is config text
            // parsed as an integer, and the parse runs after anger has been reduced.
            isJump = true;
            Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
            MyWuJiang.AddCd(int.Parse(myJNC.CD));
        }
        // Moved last among its siblings so the leaping piece draws above the others while it
        // travels.
        MyWuJiang.transform.SetAsLastSibling();
        // Scales to 1.5 over 0.25 s and back over another 0.25 s, matching the 0.5 s move so the
        // piece appears to hop.
        MyWuJiang.transform.DOScale(1.5f, 0.25f).SetLoops(2, LoopType.Yoyo);
        MyWuJiang.transform.DOMove(MB.transform.position, 0.5f).OnComplete(() =>
        {
            // Attack must run before the cell links change, because it walks back toward
            // MyWuJiang.MB as the cell the leap started from.
            Attack(MB);
            // The piece is now linked to the landing cell and the old cell is emptied;
            // haveDoubleJumpWhenZero depends on this, because it searches from the new cell.
            MB.chess = MyWuJiang;
            MyWuJiang.MB.chess = null;
            MyWuJiang.MB = MB;


            // A further leap is possible when some empty cell can be reached over a piece not yet
            // passed.
            if (haveDoubleJumpWhenZero())
            {
                jiNengState = JiNengState.Select;
                if (isRoboting)
                {
                    // For the robot, haveDoubleJumpWhenZero returns true only when MBList has
                    // entries, so this check holds and the chain continues with another random
                    // pick.
                    if (MBList.Count > 0)
                    {
                        RobotUseJiNeng();
                    }
                }
                else
                {
                    // For the player, markers were already placed by haveDoubleJumpWhenZero;
                    // showing the background again invites the next touch.
                    Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
                }
            }
            else
            {
                // No further leap: the effect and skill panel are destroyed, the background is
                // hidden and WP runs its ShowAni coroutine.
                Destroy(effect);
                Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                Singleton<War_Data>.Instance.WP.NowJineng = null;
                Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
            }
        });
    }
    /// <summary>
    /// 从起点往终点搜索包含敌方棋子的坐标
    /// </summary>
    /// <param name="MB"></param>
    private void Attack(Map_Button MB)
    {
        // Equal x means the leap was vertical; this relies on cells of one column sharing exactly
        // the same x, and cells of one row the same y.
        if (MB.transform.position.x == MyWuJiang.MB.transform.position.x)
        {
            // A landing cell higher than the start is walked back through Down links; a lower one
            // is walked back through UP links.
            if (MB.transform.position.y > MyWuJiang.MB.transform.position.y)
            {
                for (Map_Button Map = MB.Down; Map != null && Map != MyWuJiang.MB; Map = Map.Down)
                {
                    if (Map.HaveChess())
                    {
                        // The guid is recorded before the opponent check, so own pieces passed
                        // over also count as used for later leaps.
                        doubleJumList.Add(Map.chess.guid);
                        if (Map.chess.isOpponent())
                        {
                            int injury;
                            bool isCritical = GetJiNengShangHai(out injury, Map);
                            // Damage comes off baseHp, and the piece dies when getHP reports zero
                            // or less. Example: 120 damage leaves 30 when baseHp was 150 and getHP
                            // equals baseHp.
                            Map.chess.baseHp -= injury;
                            // Shows the damage as "-120" in red at the cell, with the critical
                            // flag passed on.
                            Singleton<War_Data>.Instance.WP.TextEffect("-" + injury, Map.transform.position, isCritical, Color.red);
                            if (Map.chess.getHP() <= 0)
                            {
                                Map.chess.Die(0);
                            }
                        }
                    }
                }
            }
            else
            {
                for (Map_Button Map = MB.UP; Map != null && Map != MyWuJiang.MB; Map = Map.UP)
                {
                    if (Map.HaveChess())
                    {
                        doubleJumList.Add(Map.chess.guid);
                        if (Map.chess.isOpponent())
                        {
                            int injury;
                            bool isCritical = GetJiNengShangHai(out injury, Map);
                            Map.chess.baseHp -= injury;
                            Singleton<War_Data>.Instance.WP.TextEffect("-" + injury, Map.transform.position, isCritical, Color.red);
                            if (Map.chess.getHP() <= 0)
                            {
                                Map.chess.Die(0);
                            }
                        }
                    }
                }
            }
        }
        if (MB.transform.position.y == MyWuJiang.MB.transform.position.y)
        {
            if (MB.transform.position.x < MyWuJiang.MB.transform.position.x)
            {
                // This walk ends by returning when it reaches the starting cell, while the other
                // three stop through their loop condition; each walk covers only the cells
                // between.
                for (Map_Button Map = MB.Right; Map != null; Map = Map.Right)
                {
                    if (Map != MyWuJiang.MB)
                    {
                        if (Map.HaveChess())
                        {
                            doubleJumList.Add(Map.chess.guid);
                            if (Map.chess.isOpponent())
                            {
                                int injury;
                                bool isCritical = GetJiNengShangHai(out injury, Map);
                                Map.chess.baseHp -= injury;
                                Singleton<War_Data>.Instance.WP.TextEffect("-" + injury, Map.transform.position, isCritical, Color.red);
                                if (Map.chess.getHP() <= 0)
                                {
                                    Map.chess.Die(0);
                                }
                            }
                        }
                    }
                    else
                    {
                        return;
                    }

                }
            }
            else
            {
                for (Map_Button Map = MB.Left; Map != null && Map != MyWuJiang.MB; Map = Map.Left)
                {
                    if (Map.HaveChess())
                    {
                        doubleJumList.Add(Map.chess.guid);
                        if (Map.chess.isOpponent())
                        {
                            int injury;
                            bool isCritical = GetJiNengShangHai(out injury, Map);
                            Map.chess.baseHp -= injury;
                            Singleton<War_Data>.Instance.WP.TextEffect("-" + injury, Map.transform.position, isCritical, Color.red);
                            if (Map.chess.getHP() <= 0)
                            {
                                Map.chess.Die(0);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Recomputes the landing cells from the piece's new cell after a leap and returns whether any
    /// exist. Unlike UseJiNeng, the two-step rule also requires the adjacent piece to be absent
    /// from doubleJumList. Example: after leaping up over piece P, P's guid is listed, so jumping
    /// back down over P is not offered.
    /// </summary>
    public bool haveDoubleJumpWhenZero()
    {
        // Cleared because each leap starts a fresh candidate set for RobotUseJiNeng.
        MBList.Clear();
        for (int i = 0; i < Singleton<War_Data>.Instance.Map_ButtonList.Count; i++)
        {
            if (Singleton<War_Data>.Instance.Map_ButtonList[i].gameObject.activeSelf && !Singleton<War_Data>.Instance.Map_ButtonList[i].HaveChess())
            {
                Debug.Log(i);
                //上
                if (MyWuJiang.MB.UP != null && MyWuJiang.MB.UP.UP != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.UP.UP && MyWuJiang.MB.UP.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.UP.chess.guid))
                {
                    if (isRoboting)
                    {
                        MBList.Add(Singleton<War_Data>.Instance.Map_ButtonList[i]);
                    }
                    else
                    {
                        var NoChess = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                        NoChess.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                        NoChessList.Add(NoChess);
                    }
                    continue;
                }
                else
                {
                    Debug.Log(i);
                    if (MyWuJiang.MB.UP != null && MyWuJiang.MB.UP.UP != null && MyWuJiang.MB.UP.UP.UP != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.UP.UP.UP)
                    {
                        if ((MyWuJiang.MB.UP.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.UP.chess.guid)) || (MyWuJiang.MB.UP.UP.HaveChess() &&  !doubleJumList.Contains(MyWuJiang.MB.UP.UP.chess.guid)))
                        {
                            if (isRoboting)
                            {
                                MBList.Add(Singleton<War_Data>.Instance.Map_ButtonList[i]);
                            }
                            else
                            {
                                var NoChess = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                                NoChess.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                                NoChessList.Add(NoChess);
                            }
                            continue;
                        }
                    }

                    Debug.Log(i);
                    //下
                    if (MyWuJiang.MB.Down != null && MyWuJiang.MB.Down.Down != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Down.Down && MyWuJiang.MB.Down.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Down.chess.guid))
                    {
                        if (isRoboting)
                        {
                            MBList.Add(Singleton<War_Data>.Instance.Map_ButtonList[i]);
                        }
                        else
                        {
                            var NoChess = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                            NoChess.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                            NoChessList.Add(NoChess);
                        }
                        continue;
                    }
                    else
                    {
                        Debug.Log(i);
                        if (MyWuJiang.MB.Down != null && MyWuJiang.MB.Down.Down != null && MyWuJiang.MB.Down.Down.Down != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Down.Down.Down)
                        {
                            if ((MyWuJiang.MB.Down.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Down.chess.guid)) || (MyWuJiang.MB.Down.Down.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Down.Down.chess.guid)))
                            {

                                if (isRoboting)
                                {
                                    MBList.Add(Singleton<War_Data>.Instance.Map_ButtonList[i]);
                                }
                                else
                                {
                                    var NoChess = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                                    NoChess.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                                    NoChessList.Add(NoChess);
                                }
                                continue;
                            }
                        }

                        Debug.Log(i);
                        //左
                        if (MyWuJiang.MB.Left != null && MyWuJiang.MB.Left.Left != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Left.Left && MyWuJiang.MB.Left.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Left.chess.guid))
                        {
                            if (isRoboting)
                            {
                                MBList.Add(Singleton<War_Data>.Instance.Map_ButtonList[i]);
                            }
                            else
                            {
                                var NoChess = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                                NoChess.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                                NoChessList.Add(NoChess);
                            }
                        }
                        else
                        {
                            Debug.Log(i);
                            if (MyWuJiang.MB.Left != null && MyWuJiang.MB.Left.Left != null && MyWuJiang.MB.Left.Left.Left != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Left.Left.Left)
                            {
                                if ((MyWuJiang.MB.Left.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Left.chess.guid)) || (MyWuJiang.MB.Left.Left.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Left.Left.chess.guid)))
                                {
                                    if (isRoboting)
                                    {
                                        MBList.Add(Singleton<War_Data>.Instance.Map_ButtonList[i]);
                                    }
                                    else
                                    {
                                        var NoChess = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                                        NoChess.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                                        NoChessList.Add(NoChess);
                                    }
                                    continue;
                                }
                            }

                            Debug.Log(i);
                            //右
                            if (MyWuJiang.MB.Right != null && MyWuJiang.MB.Right.Right != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Right.Right && MyWuJiang.MB.Right.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Right.chess.guid))
                            {
                                if (isRoboting)
                                {
                                    MBList.Add(Singleton<War_Data>.Instance.Map_ButtonList[i]);
                                }
                                else
                                {
                                    var NoChess = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                                    NoChess.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                                    NoChessList.Add(NoChess);
                                }
                            }
                            else
                            {
                                Debug.Log(i);
                                if (MyWuJiang.MB.Right != null && MyWuJiang.MB.Right.Right != null && MyWuJiang.MB.Right.Right.Right != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Right.Right.Right)
                                {
                                    if ((MyWuJiang.MB.Right.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Right.chess.guid)) || (MyWuJiang.MB.Right.Right.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Right.Right.chess.guid)))
                                    {
                                        if (isRoboting)
                                        {
                                            MBList.Add(Singleton<War_Data>.Instance.Map_ButtonList[i]);
                                        }
                                        else
                                        {
                                            var NoChess = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                                            NoChess.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                                            NoChessList.Add(NoChess);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // The robot decides by the candidates it collected, the player by the markers spawned
        // during this call.
        if (isRoboting)
        {
            if (MBList.Count > 0)
            {
                return true;
            }
        }
        else
        {
            if (NoChessList.Count > 0)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Returns the point a given fraction of the way from start to end. Example: start (0,0,0), end
    /// (4,0,0), percent 0.5 gives direction (1,0,0) * 2 = (2,0,0).
    /// </summary>
    private Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        var direction = (end - start).normalized;
        var distance = Vector3.Distance(start, end);
        return direction * (distance * percent) + start;
    }
}
