/*
 * Runs a jump skill for the piece in MyWuJiang. The piece leaps over an occupied neighbouring cell
 * in any of eight directions and lands on the empty cell beyond it. An opponent that is jumped
 * over takes damage, and the piece may keep jumping while further targets remain. UseJiNeng marks
 * landing cells for a player, and RobotCanUse plus RobotUseJiNeng pick them at random for a robot.
 * Both paths go through onJiNengTouch, then Jump, whose tween completion calls Attack and
 * haveDoubleJumpWhenZero to either loop back to selection or tear the skill down. The shared lists
 * track markers, robot candidates and every piece already jumped over during this cast.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine ;



public class JiNeng_24_old : JiNeng
{
    /// <summary>
    /// Multiplier parsed from myJNC.Value; GetJiNengShangHai reads it, so it must be set before the
    /// first Attack.
    /// </summary>
    float jinengAttack;// 技能伤害倍率
    bool isRoboting;
    int RobitIndex;
    RobotChess jinengRC;
    GameObject effect;// 烟雾火
    /// <summary>
    /// Marker objects shown on valid landing cells for a human player; they are destroyed before
    /// each jump and rebuilt for the next one.
    /// </summary>
    List<GameObject> NoChessList = new List<GameObject>();
    /// <summary>
    /// Guids of every piece jumped over in this cast, whether ally or opponent; no piece in this
    /// list can serve as the middle cell of a later jump.
    /// </summary>
    List<string> doubleJumList = new List<string>();
    /// <summary>
    /// Set on the first Jump so anger and cooldown are charged once per cast, however many chained
    /// jumps follow.
    /// </summary>
    bool isJump;
    /// <summary>
    /// Landing cells a robot may choose from; haveDoubleJumpWhenZero clears and refills it after
    /// each jump.
    /// </summary>
    List<Map_Button> MBList = new List<Map_Button>();
    public override void UseJiNeng()
    {
        // Shows the guide overlay, then moves the overlay and then NowJineng to the end of their
        // parents, so the skill animation is drawn above the overlay.
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;       
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();//将游戏对象设置为父级上的最后一个子级
        Singleton<War_Data>.Instance.WP.NowJineng.transform.SetAsLastSibling();// 技能动画放在最后，在遮盖层最上面
        // A cell gets a marker only if it is active and empty and is the cell two steps away in
        // some direction whose middle cell is occupied. For example, if MB.UP holds a chess and
        // MB.UP.UP is active and empty, UP.UP is marked.
        for (int i = 0; i <  Singleton<War_Data>.Instance.Map_ButtonList.Count; i++)
        {
            if (Singleton<War_Data>.Instance.Map_ButtonList[i].gameObject.activeSelf&& !Singleton<War_Data>.Instance.Map_ButtonList[i].HaveChess())
            {
                if ((MyWuJiang.MB.UP != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.UP.UP && MyWuJiang.MB.UP.HaveChess())
                    || (MyWuJiang.MB.Down != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Down.Down&& MyWuJiang.MB.Down.HaveChess())
                    || (MyWuJiang.MB.Left != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Left.Left && MyWuJiang.MB.Left.HaveChess())
                    || (MyWuJiang.MB.Right != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Right.Right && MyWuJiang.MB.Right.HaveChess())
                    || (MyWuJiang.MB.LeftUP != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.LeftUP.LeftUP&& MyWuJiang.MB.LeftUP.HaveChess())
                    || (MyWuJiang.MB.RightUP != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.RightUP.RightUP && MyWuJiang.MB.RightUP.HaveChess())
                    || (MyWuJiang.MB.LeftDown != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.LeftDown.LeftDown&& MyWuJiang.MB.LeftDown.HaveChess())
                    || (MyWuJiang.MB.RightDown != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.RightDown.RightDown && MyWuJiang.MB.RightDown.HaveChess()))
                {
                    GameObject obj = GameObject.Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                    obj.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                    NoChessList.Add(obj);
                }
            }
        }
        // float.Parse throws if Value is not a number.
        jinengAttack = float.Parse(myJNC.Value);
    }
    /// <summary>
    /// Shares the player path through onJiNengTouch; isRoboting makes later chained jumps fill
    /// MBList instead of spawning markers.
    /// </summary>
    public override void RobotUseJiNeng()
    {
        isRoboting = true;
        onJiNengTouch(MBList[UnityEngine.Random.Range(0,MBList.Count)]);
    }
    public override bool RobotCanUse()
    {
        // Sets the multiplier here because the robot path never goes through UseJiNeng.
        jinengAttack = float.Parse(myJNC.Value);
        // Uses the same landing rule as UseJiNeng, but collects cells into MBList instead of
        // showing markers.
        for (int i = 0; i < Singleton<War_Data>.Instance.Map_ButtonList.Count; i++)
        {
            if (Singleton<War_Data>.Instance.Map_ButtonList[i].gameObject.activeSelf&& !Singleton<War_Data>.Instance.Map_ButtonList[i].HaveChess())
            {
                if ((MyWuJiang.MB.UP != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.UP.UP && MyWuJiang.MB.UP.HaveChess())
                    || (MyWuJiang.MB.Down != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Down.Down && MyWuJiang.MB.Down.HaveChess())
                    || (MyWuJiang.MB.Left != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Left.Left && MyWuJiang.MB.Left.HaveChess())
                    || (MyWuJiang.MB.Right != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Right.Right && MyWuJiang.MB.Right.HaveChess())
                    || (MyWuJiang.MB.LeftUP != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.LeftUP.LeftUP && MyWuJiang.MB.LeftUP.HaveChess())
                    || (MyWuJiang.MB.RightUP != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.RightUP.RightUP && MyWuJiang.MB.RightUP.HaveChess())
                    || (MyWuJiang.MB.LeftDown != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.LeftDown.LeftDown && MyWuJiang.MB.LeftDown.HaveChess())
                    || (MyWuJiang.MB.RightDown != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.RightDown.RightDown && MyWuJiang.MB.RightDown.HaveChess()))
                {
                    MBList.Add(Singleton<War_Data>.Instance.Map_ButtonList[i]);
                }
            }
        }
        if (MBList.Count > 0)
        {
            return true;
        }
        // With no landing cell, the skill object is destroyed and the slot cleared before
        // reporting that the skill cannot be used.
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        return false;
    }
    public override bool GetJiNengShangHai(out int shanghai, Map_Button MB)
    {
        // Damage is attack times multiplier times the share not absorbed by the target, rounded
        // half away from zero. For example, 100 × 1.5 × (1 − 0.2) = 120.
        float value = MyWuJiang.baseAttack * jinengAttack* (1 - MB.chess.finalInjuryFree);
        shanghai = (int)Math.Round(value, 0, MidpointRounding.AwayFromZero);
        // 暴击
        float baoji =MyWuJiang.criticalStrikeRate- MB.chess.antiStrikeRate;
        baoji *= 100;
        if (UnityEngine.Random.Range(0, 100) < baoji)
        {
            // The crit multiplier is applied to the unrounded value, so 120 × 1.5 gives 180.
            value *= MyWuJiang.criticalHurtRate;
            shanghai = (int)Math.Round(value, 0, MidpointRounding.AwayFromZero);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Listens for cell touches and give-up events for this object's lifetime; OnDestroy removes
    /// the same handlers, so no events reach a destroyed skill.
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
    /// <summary>
    /// Cancels the skill by destroying the skill object and hiding the overlay.
    /// </summary>
    void onGiveUp()
    {
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
    }
    void onJiNengTouch(Map_Button MB)
    {
        UnityEngine.Debug.Log("发动！！！！");
        // Touches are ignored unless the skill is selecting, so touches during a jump tween in the
        // Launch state do nothing.
        if (jiNengState == JiNengState.Select)
        {
            if (!MB.HaveChess())
            {
                // Same landing rule as marking, plus a check that the middle piece is not in
                // doubleJumList. This keeps a chained jump from reusing a piece already jumped
                // over.
                if ((MyWuJiang.MB.UP != null && MB == MyWuJiang.MB.UP.UP && MyWuJiang.MB.UP.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.UP.chess.guid))
                    || (MyWuJiang.MB.Down != null && MB == MyWuJiang.MB.Down.Down && MyWuJiang.MB.Down.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Down.chess.guid))
                    || (MyWuJiang.MB.Left != null && MB == MyWuJiang.MB.Left.Left && MyWuJiang.MB.Left.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Left.chess.guid))
                    || (MyWuJiang.MB.Right != null && MB == MyWuJiang.MB.Right.Right && MyWuJiang.MB.Right.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Right.chess.guid))
                    || (MyWuJiang.MB.LeftUP != null && MB == MyWuJiang.MB.LeftUP.LeftUP && MyWuJiang.MB.LeftUP.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.LeftUP.chess.guid))
                    || (MyWuJiang.MB.RightUP != null && MB == MyWuJiang.MB.RightUP.RightUP && MyWuJiang.MB.RightUP.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.RightUP.chess.guid))
                    || (MyWuJiang.MB.LeftDown != null && MB == MyWuJiang.MB.LeftDown.LeftDown && MyWuJiang.MB.LeftDown.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.LeftDown.chess.guid))
                    || (MyWuJiang.MB.RightDown != null && MB == MyWuJiang.MB.RightDown.RightDown && MyWuJiang.MB.RightDown.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.RightDown.chess.guid)))
                {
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
            // Any touch that fails the rule only shows a tip, and the skill stays in the Select
            // state.
            UIFrameWork.UIManager.instance.ShowTips("請選擇需要發動的空白區域");
        }
    }
    public void Jump(Map_Button MB)
    {
        // Launch blocks onJiNengTouch until the tween finishes and the state may return to Select.
        jiNengState = JiNengState.Launch;
        if (!isJump)
        {
            isJump = true;
            Singleton<War_Data>.Instance.Now_Player.ReduceAnger( myJNC.Power);// 消耗怒气
            MyWuJiang.AddCd(int.Parse(myJNC.CD));
        }
        // Moved to the end of its parent so the moving piece draws above the other pieces.
        MyWuJiang.transform.SetAsLastSibling();
        // Two yoyo loops of 0.25s scale up and back down in 0.5s, matching the length of the move.
        MyWuJiang.transform.DOScale(1.5f, 0.25f).SetLoops(2, LoopType.Yoyo);
        MyWuJiang.transform.DOMove(MB.transform.position, 0.5f).OnComplete(() => {
            // Attack runs before the board is updated because it finds the middle cell by
            // comparing against MyWuJiang.MB, which still holds the starting cell.
            Attack(MB);
            // Moves the chess reference from the old cell to the new one. haveDoubleJumpWhenZero
            // then searches from the landing cell.
            MB.chess = MyWuJiang;
            MyWuJiang.MB.chess = null;
            MyWuJiang.MB = MB;
            // Returns true if another jump is possible from the new cell. In that case the state
            // goes back to Select: a robot picks again at once, and a player sees the overlay and
            // the new markers.
            if (haveDoubleJumpWhenZero())
            {
                jiNengState = JiNengState.Select;
                if (isRoboting)
                {
                    if (MBList.Count > 0)
                    {
                        RobotUseJiNeng();
                    }
                    else
                    {
                        UnityEngine.Object.Destroy(effect);
                        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                        Singleton<War_Data>.Instance.WP.NowJineng = null;
                        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                        // The skill ends here with the same teardown as the no-further-jump branch
                        // below.
                        Singleton<War_Data>.Instance.WP.StartCoroutine( Singleton<War_Data>.Instance.WP.ShowAni());
                    }
                }
                else
                {
                    Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
                }
            }
            else
            {
                UnityEngine.Object.Destroy(effect);
                Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                Singleton<War_Data>.Instance.WP.NowJineng = null;
                Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                Singleton<War_Data>.Instance.WP.StartCoroutine( Singleton<War_Data>.Instance.WP.ShowAni());
            }
        });
    }
    /// <summary>
    /// Finds the middle cell c, the neighbour of the landing cell whose own neighbour in that same
    /// direction is the starting cell. For example, a jump upward lands on start.UP.UP, so
    /// MB.Down.Down equals the start and c is MB.Down.
    /// </summary>
    void Attack(Map_Button MB)
    {
        Map_Button c = null;
        if (MB.Down != null && MB.Down.Down==MyWuJiang.MB)
        {
            c= MB.Down;
        }
        else if (MB.UP != null && MB.UP.UP == MyWuJiang.MB)
        {
            c = MB.UP;
        }
        else if (MB.Left != null && MB.Left.Left == MyWuJiang.MB)
        {
            c = MB.Left;
        }
        else if (MB.Right != null && MB.Right.Right == MyWuJiang.MB)
        {
            c = MB.Right;
        }
        else if (MB.LeftUP != null && MB.LeftUP.LeftUP == MyWuJiang.MB)
        {
            c = MB.LeftUP;
        }
        else if (MB.RightUP != null && MB.RightUP.RightUP == MyWuJiang.MB)
        {
            c = MB.RightUP;
        }
        else if (MB.LeftDown != null && MB.LeftDown.LeftDown == MyWuJiang.MB)
        {
            c = MB.LeftDown;
        }
        else if (MB.RightDown != null && MB.RightDown.RightDown == MyWuJiang.MB)
        {
            c = MB.RightDown;
        }
        // Every jumped piece is recorded, but only opponents lose HP.
        if (c != null&&c.HaveChess())
        {
            doubleJumList.Add(c.chess.guid);
            if (c.chess.isOpponent())
            {
                int hurt = 0;
                bool isCritical= GetJiNengShangHai(out hurt, c);
                // HP is cut on baseHp and then checked through getHP(), which is the value
                // compared against zero to decide death.
                c.chess.baseHp -= hurt;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + hurt, c.transform.position, isCritical, UnityEngine.Color.red);
                if (c.chess.getHP() <= 0)
                {
                    c.chess.Die(0);
                }
            }
        }
    }
    /// <summary>
    /// Rebuilds the candidate landing cells from the piece's current cell, skipping pieces in
    /// doubleJumList. A robot gets them in MBList and a player gets markers in NoChessList.
    /// NoChessList was cleared before the jump, so its count reflects only the new markers.
    /// </summary>
    public bool haveDoubleJumpWhenZero()
    {
        UnityEngine.Debug.Log("甄姬連跳判斷");
        MBList.Clear();
        for (int i = 0; i < Singleton<War_Data>.Instance.Map_ButtonList.Count; i++)
        {
            if (Singleton<War_Data>.Instance.Map_ButtonList[i].gameObject.activeSelf && !Singleton<War_Data>.Instance.Map_ButtonList[i].HaveChess())
            {
                if ((MyWuJiang.MB.UP != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.UP.UP && MyWuJiang.MB.UP.HaveChess()&&!doubleJumList.Contains(MyWuJiang.MB.UP.chess.guid))
                    || (MyWuJiang.MB.Down != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Down.Down && MyWuJiang.MB.Down.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Down.chess.guid))
                    || (MyWuJiang.MB.Left != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Left.Left && MyWuJiang.MB.Left.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Left.chess.guid))
                    || (MyWuJiang.MB.Right != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.Right.Right && MyWuJiang.MB.Right.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Right.chess.guid))
                    || (MyWuJiang.MB.LeftUP != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.LeftUP.LeftUP && MyWuJiang.MB.LeftUP.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.LeftUP.chess.guid))
                    || (MyWuJiang.MB.RightUP != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.RightUP.RightUP && MyWuJiang.MB.RightUP.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.RightUP.chess.guid))
                    || (MyWuJiang.MB.LeftDown != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.LeftDown.LeftDown && MyWuJiang.MB.LeftDown.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.LeftDown.chess.guid))
                    || (MyWuJiang.MB.RightDown != null && Singleton<War_Data>.Instance.Map_ButtonList[i] == MyWuJiang.MB.RightDown.RightDown && MyWuJiang.MB.RightDown.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.RightDown.chess.guid)))
                {
                    if (isRoboting)
                    {
                        MBList.Add(Singleton<War_Data>.Instance.Map_ButtonList[i]);
                    }
                    else
                    {
                        GameObject obj = GameObject.Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                        obj.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                        NoChessList.Add(obj);
                    }
                }
            }
        }
        // The result is read from whichever list this mode filled; the other list is left
        // unchanged.
        if (isRoboting)
        {
            if (MBList.Count>0)
            {
                 UnityEngine.Debug.Log("甄姬連跳");
                return true;
            }
        }
        else
        {
            if (NoChessList.Count > 0)
            {
                UnityEngine.Debug.Log("甄姬連跳");
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the point at percent of the way from start to end. For example, from (0,0,0) to
    /// (4,0,0) at 0.25 it gives (1,0,0), and the default 0.5 gives the midpoint.
    /// </summary>
    Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        Vector3 dir = (end - start).normalized;
        float distance = Vector3.Distance(start, end);
        return dir * (distance * percent) + start;
    }
}
