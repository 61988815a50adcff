/*
 * Runs a skill in which the piece MyWuJiang either steps into an empty adjacent cell or jumps over
 * an occupied adjacent cell into the empty cell beyond it. On each landing it strikes the enemy
 * pieces in the three cells ahead of it in the direction it moved. Board taps arrive through the
 * JINNENG_TOUCH event and reach onJiNengTouch, which starts a step or a Jump. A step always ends
 * the skill, while a jump can chain into further jumps as long as haveDoubleJumpWhenZero finds an
 * unjumped piece to cross. The robot path calls RobotCanUse, which ranks candidate ways into
 * jinengRC, then RobotUseJiNeng, which replays that way's cells through the same touch handler;
 * every ending path destroys the effect and the current skill object, hides JiNengBG and starts
 * WP.ShowAni.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class JiNeng_13_old : JiNeng
{
    /// <summary>
    /// Guids of pieces already jumped during this activation. Both the jump branches of
    /// onJiNengTouch and haveDoubleJumpWhenZero refuse a piece found here, so no piece is crossed
    /// twice in one chain.
    /// </summary>
    private List<string> doubleJumList = new List<string>(); //记录双跳的棋子
    /// <summary>
    /// Damage multiplier read from myJNC.Value in UseJiNeng; it is 0 until then, so any damage
    /// computed earlier would come out as 0.
    /// </summary>
    float jinengAttack = 0;

    private bool isRoboting = false;//是否电脑启动了技能
    /// <summary>
    /// Position in the top-ranked way's WayList. Cell 0 is touched by RobotUseJiNeng, and the index
    /// is advanced once per finished jump.
    /// </summary>
    private int RobitIndex = 0;  //电脑自动技能走点索引

    /// <summary>
    /// Filled by RobotCanUse and indexed at way 0 by RobotUseJiNeng and Jump, so RobotCanUse has to
    /// run first.
    /// </summary>
    private RobotChess jinengRC;//电脑走子暂存

    /// <summary>
    /// Spinning effect created under the piece by UseJiNeng; it is destroyed on give-up or whenever
    /// the skill finishes.
    /// </summary>
    private GameObject effect;

    public override void UseJiNeng()
    {
        // The effect is parented to the piece so it follows it through the move tweens, and the
        // zero local position centers it on the piece.
        effect = GameObject.Instantiate( ResourcesMgr.Get_Prefab("EffectPrefabs/JiNeng/JiNengEffect_13"),MyWuJiang.transform);
        effect.transform.localPosition = Vector3.zero;

        // The two children spin in opposite directions, one full turn per 0.5 s, looping forever
        // with linear ease until the effect is destroyed.
        effect.transform.GetChild(0).DORotate(new Vector3(0, 0, 360), 0.5f, RotateMode.LocalAxisAdd).SetLoops(-1).SetEase(Ease.Linear);
        effect.transform.GetChild(1).DORotate(new Vector3(0, 0, -360), 0.5f, RotateMode.LocalAxisAdd).SetLoops(-1).SetEase(Ease.Linear);
        // Invariant culture keeps a value such as "1.5" parsing as 1.5 whatever decimal separator
        // the device locale uses.
        jinengAttack = float.Parse(myJNC.Value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public override void RobotUseJiNeng()
    {
        // Set before the first touch so the Jump completion callback knows to continue the route
        // by itself instead of waiting for a tap.
        isRoboting = true;
        UseJiNeng();
        // Replays the first cell of the top-ranked way as if it were tapped; later cells are fed
        // from Jump through RobitIndex.
        onJiNengTouch(jinengRC.WayDataList[0].WayList[0]);
    }

    public override bool RobotCanUse()
    {
        jinengRC = new RobotChess(MyWuJiang);
        jinengRC.Begin();

        // Ranks ways by actionType, then weight, then FindTarget, all descending, and breaks
        // remaining ties by the smaller thisMoveIndex. Only element 0 is used afterwards.
        jinengRC.WayDataList = jinengRC.WayDataList.OrderByDescending(a => a.actionType)
                                                   .ThenByDescending(a => a.weight)
                                                   .ThenByDescending(a => a.FindTarget)
                                                   .ThenBy(a => a.thisMoveIndex).ToList();
        // The skill is used only when the best way is something other than a plain Move; otherwise
        // the pending skill object is destroyed and cleared from WP.
        if (jinengRC.WayDataList[0].actionType != ActionType.Move) return true;

        GameObject.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        return false;
    }

    public override bool GetJiNengShangHai(out int shanghai, Map_Button MB)
    {
        // Damage before a crit is attack times the skill multiplier, reduced by the target's
        // finalInjuryFree fraction and rounded half away from zero. For example, baseAttack 100,
        // multiplier 1.5 and finalInjuryFree 0.2 give 100 * 1.5 * 0.8 = 120.
        float hurt = MyWuJiang.baseAttack * jinengAttack * (1 - MB.chess.finalInjuryFree);
        shanghai = (int)Math.Round(hurt, 0, MidpointRounding.AwayFromZero);

        // Crit chance is the attacker's rate minus the target's antiStrikeRate, scaled to percent,
        // so 0.3 - 0.1 gives 20.
        float criticalRate = MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate;
        criticalRate =  criticalRate * 100;

        // The integer Random.Range yields 0 to 99, so a rate of 20 crits on 20 rolls in 100. A
        // rate of 0 or below never crits, and 100 or above always does.
        if (UnityEngine.Random.Range(0, 100) < criticalRate)
        {
            // The crit multiplies the reduced but unrounded hurt, so 120 with criticalHurtRate 1.5
            // becomes 180. Returning true makes Attack show the number as a crit.
            hurt *= MyWuJiang.criticalHurtRate;
            shanghai = (int)Math.Round(hurt, 0, MidpointRounding.AwayFromZero);
            return true;
        }
        return false;
    }


    private void Awake()
    {
        // Listeners are added in Awake and removed in OnDestroy, so only a live instance receives
        // taps and give-up events.
        EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.AddListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }

    private void OnDestroy()
    {
        EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }

    private void onGiveUp()
    {
        // Give-up changes nothing on the board and charges nothing itself; it only removes the
        // effect, the current skill object and the background.
        GameObject.Destroy(effect);
        GameObject.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false); 
    }

    private void onJiNengTouch(Map_Button MB)
    {
        // Only empty cells are valid destinations. Taps on occupied cells are ignored, and so is
        // any empty cell that is neither adjacent nor a legal jump landing.
        if (!MB.HaveChess())
        {
            if (MB == MyWuJiang.MB.UP||
                MB == MyWuJiang.MB.Down || 
                MB == MyWuJiang.MB.Left || 
                MB == MyWuJiang.MB.Right)
            {
                // A single step ends the ability at once, so its cost is paid here unless a jump
                // of this chain has paid it inside Jump already.
                jiNengState = JiNengState.Launch;
                if (!isJump)
                {
                    Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
                    MyWuJiang.AddCd(int.Parse(myJNC.CD));
                }

                // Moves the piece to the end of its sibling order, so in a UI hierarchy it draws
                // above the cells it crosses. The scale tween grows to 1.5 and back in two 0.25 s
                // halves, matching the 0.5 s move.
                MyWuJiang.transform.SetAsLastSibling();
                MyWuJiang.transform.DOScale(1.5f, 0.25f).SetLoops(2, LoopType.Yoyo);
                MyWuJiang.transform.DOMove(MB.transform.position, 0.5f).OnComplete(() =>
                {
                    // Direction is worked out before the board links change, because it compares
                    // the target with the piece's old cell. Same x with a larger y gives 0, same x
                    // otherwise gives 1, a larger x gives 3 and a smaller x gives 2.
                    int direction = 0; //攻击方向
                    if (MB.transform.position.x == MyWuJiang.MB.transform.position.x)
                    {
                        if (MB.transform.position.y > MyWuJiang.MB.transform.position.y)
                            direction = 0;
                        else
                            direction = 1;
                    }
                    else
                    {
                        if (MB.transform.position.x > MyWuJiang.MB.transform.position.x)
                            direction = 3;
                        else
                            direction = 2;
                    }

                    // Board ownership moves in this order: the new cell takes the piece, the old
                    // cell is cleared, then the piece points at its new cell, which Attack uses as
                    // its origin.
                    MB.chess = MyWuJiang;
                    MyWuJiang.MB.chess = null;
                    MyWuJiang.MB = MB;

                    Attack(MyWuJiang.MB, direction);

                    GameObject.Destroy(effect);
                    GameObject.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                    Singleton<War_Data>.Instance.WP.NowJineng = null;
                    Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                    
                    // The coroutine runs on WP rather than on the skill object destroyed just
                    // above.
                    Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
                });
            }else if(MyWuJiang.MB.UP!=null && MB == MyWuJiang.MB.UP.UP &&
                     MyWuJiang.MB.UP.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.UP.chess.guid))
            {
                Jump(MyWuJiang.MB.UP.UP, MyWuJiang.MB.UP);
            }else if (MyWuJiang.MB.Down != null && MB == MyWuJiang.MB.Down.Down &&
                     MyWuJiang.MB.Down.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Down.chess.guid))
            {
                Jump(MyWuJiang.MB.Down.Down, MyWuJiang.MB.Down);
            }else if (MyWuJiang.MB.Left != null && MB == MyWuJiang.MB.Left.Left &&
                     MyWuJiang.MB.Left.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Left.chess.guid))
            {
                Jump(MyWuJiang.MB.Left.Left, MyWuJiang.MB.Left);
            }else if (MyWuJiang.MB.Right != null && MB == MyWuJiang.MB.Right.Right &&
                     MyWuJiang.MB.Right.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Right.chess.guid))
            {
                Jump(MyWuJiang.MB.Right.Right, MyWuJiang.MB.Right);
            }
        }
    }

    /// <summary>
    /// False until the first Jump of an activation, which charges anger and cooldown and sets it,
    /// so later jumps of the chain cost nothing more.
    /// </summary>
    bool isJump = false;
    public void Jump(Map_Button JumpTo, Map_Button BeAttack)
    {
        // Stays in Launch during the move; the completion callback turns it back to Select only
        // when a player may chain another jump.
        jiNengState = JiNengState.Launch;

        if (!isJump)
        {
            isJump = true;
            Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
            MyWuJiang.AddCd(int.Parse(myJNC.CD));
        }

        // Recorded before the tween starts, so this piece already counts as jumped when
        // haveDoubleJumpWhenZero runs on landing.
        doubleJumList.Add(BeAttack.chess.guid);
        MyWuJiang.transform.SetAsLastSibling();
        MyWuJiang.transform.DOScale(1.5f, 0.25f).SetLoops(2, LoopType.Yoyo);
        MyWuJiang.transform.DOMove(JumpTo.transform.position, 0.5f).OnComplete(() =>
        {
            int direction = 0; //攻击方向
            // Same direction rule as the single step: the landing cell is compared with the cell
            // the piece is leaving, before MyWuJiang.MB is updated.
            if (JumpTo.transform.position.x == MyWuJiang.MB.transform.position.x)
            {
                if (JumpTo.transform.position.y > MyWuJiang.MB.transform.position.y)
                    direction = 0;
                else
                    direction = 1;
            }
            else
            {
                if (JumpTo.transform.position.x > MyWuJiang.MB.transform.position.x)
                    direction = 3;
                else
                    direction = 2;
            }

            JumpTo.chess = MyWuJiang;
            MyWuJiang.MB.chess = null;
            MyWuJiang.MB = JumpTo;

            Attack(MyWuJiang.MB, direction);

            // After landing, the chain ends if no unjumped piece can be crossed from the new cell.
            // Otherwise a robot takes its next planned cell, and a player gets Select back to tap
            // again.
            if (!haveDoubleJumpWhenZero())
            {
                GameObject.Destroy(effect);
                GameObject.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                Singleton<War_Data>.Instance.WP.NowJineng = null;
                Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);

                Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
            }else if (isRoboting)
            {
                RobitIndex++;
                // When the planned route has no more cells, the robot stops even though a jump is
                // still possible, closing the skill the same way as the no-jump case.
                if (RobitIndex < jinengRC.WayDataList[0].WayList.Count)
                {
                    // Recurses into the touch handler with the next planned cell, which may start
                    // another Jump and come back here on its landing.
                    onJiNengTouch(jinengRC.WayDataList[0].WayList[RobitIndex]);
                }
                else
                {
                    GameObject.Destroy(effect);
                    GameObject.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                    Singleton<War_Data>.Instance.WP.NowJineng = null;
                    Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                    Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
                }
            }
            else
            {
                jiNengState = JiNengState.Select;
            }
        });
    }

    /// <summary>
    /// Hits the three cells in front of the landing cell along the move direction. For 0 these are
    /// the cell above plus its left and right neighbours, for 1 the cell below likewise, for 2 the
    /// left cell plus its up and down neighbours, and for 3 the right cell likewise. Only opponent
    /// pieces take damage, each with its own crit roll, and a missing front cell skips all three.
    /// </summary>
    void Attack(Map_Button MB, int direction)
    {
        if (direction == 0)
        {
            if (MB.UP != null)
            {
                if (MB.UP.HaveChess()&& MB.UP.chess.isOpponent())
                {
                    int shanghai;
                    bool isbaoji = GetJiNengShangHai(out shanghai, MB.UP);

                    // Damage comes off baseHp, but death is judged by getHP(), and a piece at 0 or
                    // less is removed with Die(0).
                    MB.UP.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.UP.transform.position, isbaoji, Color.red);

                    if (MB.UP.chess.getHP() <= 0)
                        MB.UP.chess.Die(0);
                }
                if (MB.UP.Left != null && MB.UP.Left.HaveChess() && MB.UP.Left.chess.isOpponent())
                {
                    int shanghai;
                    bool isbaoji = GetJiNengShangHai(out shanghai, MB.UP.Left);

                    MB.UP.Left.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.UP.Left.transform.position, isbaoji, Color.red);

                    if (MB.UP.Left.chess.getHP() <= 0)
                        MB.UP.Left.chess.Die(0);
                }
                if (MB.UP.Right != null && MB.UP.Right.HaveChess() && MB.UP.Right.chess.isOpponent())
                {
                    int shanghai;
                    bool isbaoji = GetJiNengShangHai(out shanghai, MB.UP.Right);

                    MB.UP.Right.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.UP.Right.transform.position, isbaoji, Color.red);

                    if (MB.UP.Right.chess.getHP() <= 0)
                        MB.UP.Right.chess.Die(0);
                }
            }
        }
        else if (direction == 1)
        {
            if(MB.Down != null)
            {
                if (MB.Down.HaveChess() && MB.Down.chess.isOpponent())
                {
                    int shanghai;
                    bool isbaoji = GetJiNengShangHai(out shanghai, MB.Down);

                    MB.Down.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Down.transform.position, isbaoji, Color.red);

                    if (MB.Down.chess.getHP() <= 0)
                        MB.Down.chess.Die(0);
                }
                if (MB.Down.Left != null && MB.Down.Left.HaveChess() && MB.Down.Left.chess.isOpponent())
                {
                    int shanghai;
                    bool isbaoji = GetJiNengShangHai(out shanghai, MB.Down.Left);

                    MB.Down.Left.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Down.Left.transform.position, isbaoji, Color.red);

                    if (MB.Down.Left.chess.getHP() <= 0)
                        MB.Down.Left.chess.Die(0);
                }
                if (MB.Down.Right != null && MB.Down.Right.HaveChess() && MB.Down.Right.chess.isOpponent())
                {
                    int shanghai;
                    bool isbaoji = GetJiNengShangHai(out shanghai, MB.Down.Right);

                    MB.Down.Right.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Down.Right.transform.position, isbaoji, Color.red);

                    if (MB.Down.Right.chess.getHP() <= 0)
                        MB.Down.Right.chess.Die(0);
                }
            }
        }
        else if (direction == 2)
        {
            if (MB.Left != null)
            {
                if (MB.Left.HaveChess() && MB.Left.chess.isOpponent())
                {
                    int shanghai;
                    bool isbaoji = GetJiNengShangHai(out shanghai, MB.Left);

                    MB.Left.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Left.transform.position, isbaoji, Color.red);

                    if (MB.Left.chess.getHP() <= 0)
                        MB.Left.chess.Die(0);
                }
                if (MB.Left.UP != null && MB.Left.UP.HaveChess() && MB.Left.UP.chess.isOpponent())
                {
                    int shanghai;
                    bool isbaoji = GetJiNengShangHai(out shanghai, MB.Left.UP);

                    MB.Left.UP.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Left.UP.transform.position, isbaoji, Color.red);

                    if (MB.Left.UP.chess.getHP() <= 0)
                        MB.Left.UP.chess.Die(0);
                }
                if (MB.Left.Down != null && MB.Left.Down.HaveChess() && MB.Left.Down.chess.isOpponent())
                {
                    int shanghai;
                    bool isbaoji = GetJiNengShangHai(out shanghai, MB.Left.Down);

                    MB.Left.Down.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Left.Down.transform.position, isbaoji, Color.red);

                    if (MB.Left.Down.chess.getHP() <= 0)
                        MB.Left.Down.chess.Die(0);
                }
            }
        }
        else if (direction == 3)
        {
            if (MB.Right != null)
            {
                if (MB.Right.HaveChess() && MB.Right.chess.isOpponent())
                {
                    int shanghai;
                    bool isbaoji = GetJiNengShangHai(out shanghai, MB.Right);

                    MB.Right.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Right.transform.position, isbaoji, Color.red);

                    if (MB.Right.chess.getHP() <= 0)
                        MB.Right.chess.Die(0);
                }
                if (MB.Right.UP != null && MB.Right.UP.HaveChess() && MB.Right.UP.chess.isOpponent())
                {
                    int shanghai;
                    bool isbaoji = GetJiNengShangHai(out shanghai, MB.Right.UP);

                    MB.Right.UP.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Right.UP.transform.position, isbaoji, Color.red);

                    if (MB.Right.UP.chess.getHP() <= 0)
                        MB.Right.UP.chess.Die(0);
                }
                if (MB.Right.Down != null && MB.Right.Down.HaveChess() && MB.Right.Down.chess.isOpponent())
                {
                    int shanghai;
                    bool isbaoji = GetJiNengShangHai(out shanghai, MB.Right.Down);

                    MB.Right.Down.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Right.Down.transform.position, isbaoji, Color.red);

                    if (MB.Right.Down.chess.getHP() <= 0)
                        MB.Right.Down.chess.Die(0);
                }
            }
        }
    }

    /// <summary>
    /// Mirrors the jump conditions of onJiNengTouch from the piece's current cell: a neighbouring
    /// piece not yet jumped, with an existing empty cell beyond it. Directions are checked up,
    /// down, left, right, and the first match returns true.
    /// </summary>
    public bool haveDoubleJumpWhenZero()
    {
        if(MyWuJiang.MB.UP != null)
        {
            if(MyWuJiang.MB.UP.HaveChess() && MyWuJiang.MB.UP.UP != null)
            {
                if(!MyWuJiang.MB.UP.UP.HaveChess() &&
                  !doubleJumList.Contains(MyWuJiang.MB.UP.chess.guid))
                {
                    return true;
                }
            }

        }
        if (MyWuJiang.MB.Down != null)
        {
            if (MyWuJiang.MB.Down.HaveChess() && MyWuJiang.MB.Down.Down != null)
            {
                if (!MyWuJiang.MB.Down.Down.HaveChess() &&
                  !doubleJumList.Contains(MyWuJiang.MB.Down.chess.guid))
                {
                    return true;
                }
            }

        }
        if (MyWuJiang.MB.Left != null)
        {
            if (MyWuJiang.MB.Left.HaveChess() && MyWuJiang.MB.Left.Left != null)
            {
                if (!MyWuJiang.MB.Left.Left.HaveChess() &&
                  !doubleJumList.Contains(MyWuJiang.MB.Left.chess.guid))
                {
                    return true;
                }
            }

        }
        if (MyWuJiang.MB.Right != null)
        {
            if (MyWuJiang.MB.Right.HaveChess() && MyWuJiang.MB.Right.Right != null)
            {
                if (!MyWuJiang.MB.Right.Right.HaveChess() &&
                  !doubleJumList.Contains(MyWuJiang.MB.Right.chess.guid))
                {
                    return true;
                }
            }

        }

        return false;
    }

    /// <summary>
    /// Returns the point a given fraction of the way from start to end, so start (0,0,0), end
    /// (4,0,0) and 0.5 give (2,0,0). Equal points return start, because the zero direction scales
    /// to nothing.
    /// </summary>
    Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        UnityEngine.Vector3 dir = (end - start).normalized;
        float dis = UnityEngine.Vector3.Distance(start, end);
        return dir * (dis * percent) + start;
    }
}
