/*
 * Runs a leaping area-attack skill for the piece `MyWuJiang` on the board. `UseJiNeng` spawns a
 * spinning effect and reads the damage multiplier. Each empty square reported through the
 * `JINNENG_TOUCH` event then becomes either a one-square step or a leap over an adjacent piece.
 * After every landing, `Attack` damages opponents in the eight surrounding squares. A leap may
 * chain into further leaps while `haveDoubleJumpWhenZero` finds one. For a robot, `RobotCanUse`
 * must run before `RobotUseJiNeng`, because it builds and sorts the `jinengRC` plan that the later
 * touches replay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class JiNeng_10_old : JiNeng
{
    /// <summary>
    /// Damage multiplier taken from the skill value text. It is set by both `UseJiNeng` and
    /// `RobotCanUse`, so it is ready before any `Attack` runs.
    /// </summary>
    private float jinengAttack;
    private bool isRoboting = false;
    /// <summary>
    /// Position within the robot's planned `WayList`. It starts at 0 because `RobotUseJiNeng` plays
    /// entry 0 directly, and `Jump` advances it before reading the next entry.
    /// </summary>
    private int RobitIndex;
    private RobotChess jinengRC;
    GameObject effect;
    /// <summary>
    /// Set on the first leap so that anger and cooldown are charged once per use, however many
    /// leaps chain afterwards.
    /// </summary>
    bool isJump;

    /// <summary>
    /// Attaches the effect to the piece so it follows every move. Children 0 and 1 turn 360 degrees
    /// in opposite directions every 0.5 s, looping forever at constant speed.
    /// </summary>
    public override void UseJiNeng()
    {
        effect = UnityEngine.Object.Instantiate(ResourcesMgr.Get_Prefab("EffectPrefabs/JiNeng/JiNengEffect_10"),
            MyWuJiang.transform);
        effect.transform.localPosition = Vector3.zero;
        effect.transform.GetChild(0).DORotate(new Vector3(0, 0, 360), 0.5f,RotateMode.LocalAxisAdd).SetLoops(-1).SetEase(Ease.Linear);
        effect.transform.GetChild(1).DORotate(new Vector3(0, 0, -360), 0.5f,RotateMode.LocalAxisAdd).SetLoops(-1).SetEase(Ease.Linear);
        // Drops the final character and divides by 100. A value whose text is "150" plus one
        // trailing character gives 1.5.
        jinengAttack = float.Parse(myJNC.Value.Substring(0, myJNC.Value.Length - 1)) / 100;
    }

    /// <summary>
    /// Replays the first square of the best plan, so `RobotCanUse` must already have filled
    /// `jinengRC`.
    /// </summary>
    public override void RobotUseJiNeng()
    {
        isRoboting = true;
        UseJiNeng();
        onJiNengTouch(jinengRC.WayDataList[0].WayList[0]);
    }

    /// <summary>
    /// Sorts the candidate ways by action type, weight and `FindTarget` (all descending), then by
    /// move index (ascending). Only the best way decides the answer.
    /// </summary>
    public override bool RobotCanUse()
    {
        jinengAttack = float.Parse(myJNC.Value.Substring(0, myJNC.Value.Length - 1)) / 100;
        jinengRC = new RobotChess(MyWuJiang);
        jinengRC.Begin();
        jinengRC.WayDataList = jinengRC.WayDataList.OrderByDescending(a => a.actionType).ThenByDescending(a => a.weight).ThenByDescending(a => a.FindTarget).ThenBy(a => a.thisMoveIndex).ToList();
        // The skill is only worth using when the top plan does something other than a plain move.
        // Otherwise the pending skill object is destroyed and cleared so the turn can go on
        // without it.
        if (jinengRC.WayDataList[0].actionType != ActionType.Move)
        {
            return true;
        }
        else
        {
            UnityEngine.Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
            Singleton<War_Data>.Instance.WP.NowJineng = null;
            return false;
        }
    }

    /// <summary>
    /// Normal damage is attack × multiplier × (1 − target damage reduction). For example, 200 × 1.5
    /// × (1 − 0.2) = 240. `shanghai` is always written; the return value only says whether the hit
    /// was critical.
    /// </summary>
    public override bool GetJiNengShangHai(out int shanghai, Map_Button MB)
    {
        float jiengshanghai = MyWuJiang.baseAttack * jinengAttack * (1 - MB.chess.finalInjuryFree);
        shanghai = (int)Math.Round(jiengshanghai, 0, MidpointRounding.AwayFromZero);
        // The crit chance is the attacker's rate minus the target's resistance, scaled to 0–100.
        // For example, 0.3 − 0.1 = 0.2 gives 20. `Random.Range` returns 0–99, so rolls 0–19 crit
        // (20%). A zero or negative result never crits, and 100 or more always does.
        var 爆擊機率 = MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate;
        爆擊機率 *= 100;
        int 機率 = UnityEngine.Random.Range(0, 100);
        if (機率 < 爆擊機率)
        {
            // The multiplier applies to the unrounded value, so 240 × 1.5 = 360 before rounding.
            jiengshanghai =(jiengshanghai* MyWuJiang.criticalHurtRate );
            shanghai = (int)Math.Round(jiengshanghai, 0, MidpointRounding.AwayFromZero);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Subscribes to board touches and give-up events; `OnDestroy` removes the same handlers, so a
    /// destroyed skill stops receiving them.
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
    /// Cancels the skill: removes the spinning effect and the pending skill object, and hides the
    /// skill background.
    /// </summary>
    void onGiveUp()
    {
        UnityEngine.Object.Destroy(effect);
        UnityEngine.Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
    }

    /// <summary>
    /// GUIDs of pieces already leapt over during this use. A piece in this list cannot be leapt
    /// over again, which keeps a chain from bouncing back and forth over the same piece.
    /// </summary>
    private List<string> doubleJumList = new List<string>();

    /// <summary>
    /// Only empty squares are accepted. A square two steps away counts as a leap only if the square
    /// between holds a piece that has not yet been leapt over. The first matching direction in the
    /// order up, down, left, right wins.
    /// </summary>
    void onJiNengTouch(Map_Button MB)
    {
        if (!MB.HaveChess())
        {
            // A step onto an empty orthogonal neighbour is a single move. It always ends the skill
            // after one landing attack and never chains; after a leap the use is already paid.
            if (MB == MyWuJiang.MB.UP || MB == MyWuJiang.MB.Down || MB == MyWuJiang.MB.Left || MB == MyWuJiang.MB.Right)
            {
                // A step taken before any leap charges the full cost here, because `isJump` is
                // still false.
                jiNengState = JiNengState.Launch;

                if (!isJump)
                {
                    Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
                    MyWuJiang.AddCd(Int32.Parse(myJNC.CD));
                }
                MyWuJiang.transform.SetAsLastSibling();
                MyWuJiang.transform.DOScale(1.5f, 0.25f).SetLoops(2, LoopType.Yoyo);
                MyWuJiang.transform.DOMove(MB.transform.position, 0.5f).OnComplete(delegate
                {
                    // The landing square is claimed before the old square is cleared, while
                    // `MyWuJiang.MB` still points at the old square. Reassigning `MB` first would
                    // make the next line clear the new square.
                    MB.chess = MyWuJiang;
                    MyWuJiang.MB.chess = null;
                    MyWuJiang.MB = MB;
                    Attack(MyWuJiang.MB);

                    UnityEngine.Object.Destroy(effect);
                    UnityEngine.Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                    Singleton<War_Data>.Instance.WP.NowJineng = null;
                    Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                    Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
                });
            }

            else if (MyWuJiang.MB.UP != null && MB == MyWuJiang.MB.UP.UP && MyWuJiang.MB.UP.HaveChess() &&
                     !doubleJumList.Contains(MyWuJiang.MB.UP.chess.guid))
            {
                Jump(MyWuJiang.MB.UP.UP, MyWuJiang.MB.UP);
            }

            else if (MyWuJiang.MB.Down != null && MB == MyWuJiang.MB.Down.Down && MyWuJiang.MB.Down.HaveChess() &&
                     !doubleJumList.Contains(MyWuJiang.MB.Down.chess.guid))
            {
                Jump(MyWuJiang.MB.Down.Down, MyWuJiang.MB.Down);
            }

            else if (MyWuJiang.MB.Left != null && MB == MyWuJiang.MB.Left.Left && MyWuJiang.MB.Left.HaveChess() &&
                     !doubleJumList.Contains(MyWuJiang.MB.Left.chess.guid))
            {
                Jump(MyWuJiang.MB.Left.Left, MyWuJiang.MB.Left);
            }

            else if (MyWuJiang.MB.Right != null && MB == MyWuJiang.MB.Right.Right && MyWuJiang.MB.Right.HaveChess() &&
                     !doubleJumList.Contains(MyWuJiang.MB.Right.chess.guid))
            {
                Jump(MyWuJiang.MB.Right.Right, MyWuJiang.MB.Right);
            }
        }
    }

    /// <summary>
    /// Moves the piece from its square to `JumpTo`, passing over `BeAttack`. The leapt piece is not
    /// harmed by the move itself; it only takes damage from the landing `Attack` if it is an
    /// opponent, since it now sits next to the landing square.
    /// </summary>
    public void Jump(Map_Button JumpTo, Map_Button BeAttack)
    {
        jiNengState = JiNengState.Launch;
        if (!isJump)
        {
            isJump = true;
            Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
            MyWuJiang.AddCd(Int32.Parse(myJNC.CD));
        }

        // Recorded before the animation so the follow-up check in the completion callback already
        // excludes this piece.
        doubleJumList.Add(BeAttack.chess.guid);
        MyWuJiang.transform.SetAsLastSibling();
        // The scale grows to 1.5 and back over 0.25 s each way, 0.5 s in total, matching the 0.5 s
        // move.
        MyWuJiang.transform.DOScale(1.5f, 0.25f).SetLoops(2, LoopType.Yoyo);
        MyWuJiang.transform.DOMove(JumpTo.transform.position, 0.5f).OnComplete(delegate
        {
            JumpTo.chess = MyWuJiang;
            MyWuJiang.MB.chess = null;
            MyWuJiang.MB = JumpTo;
            Attack(MyWuJiang.MB);
            // The skill ends only when no further leap is available from the new square. Otherwise
            // the chain continues.
            if (!haveDoubleJumpWhenZero())
            {
                UnityEngine.Object.Destroy(effect);
                UnityEngine.Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                Singleton<War_Data>.Instance.WP.NowJineng = null;
                Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
            }
            else
            {
                // A robot keeps following its planned squares until the plan runs out. A player is
                // returned to `Select` to pick the next leap.
                if (isRoboting)
                {
                    RobitIndex++;
                    if (RobitIndex < jinengRC.WayDataList[0].WayList.Count)
                    {
                        onJiNengTouch(jinengRC.WayDataList[0].WayList[RobitIndex]);
                    }
                    else
                    {
                        UnityEngine.Object.Destroy(effect);
                        UnityEngine.Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                        Singleton<War_Data>.Instance.WP.NowJineng = null;
                        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                        Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
                    }
                }
                else
                {
                    jiNengState = JiNengState.Select;
                }
            }
        });
    }

    /// <summary>
    /// Hits every opponent among the eight squares around `MB`, with an independent damage and crit
    /// roll for each. Diagonal squares are reached only through `UP` or `Down`, so if `UP` is null
    /// both upper diagonals are skipped. Death is decided by `getHP()`, not by the `baseHp` just
    /// reduced.
    /// </summary>
    void Attack(Map_Button MB)
    {
        if (MB.UP != null)
        {
            if (MB.UP.HaveChess())
            {
                if (MB.UP.chess.isOpponent())
                {
                    int shanghai = 0;
                    var isCritical = GetJiNengShangHai(out shanghai,MB.UP);
                    MB.UP.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-"+shanghai, MB.UP.transform.position,isCritical,Color.red );
                    if (MB.UP.chess.getHP() <= 0)
                    {
                        MB.UP.chess.Die();
                    }
                }
            }

            if (MB.UP.Left != null)
            {
                if (MB.UP.Left.HaveChess())
                {
                    if (MB.UP.Left.chess.isOpponent())
                    {
                        int shanghai = 0;
                        var isCritical = GetJiNengShangHai(out shanghai,MB.UP.Left);
                        MB.UP.Left.chess.baseHp -=shanghai;
                        Singleton<War_Data>.Instance.WP.TextEffect("-"+shanghai, MB.UP.Left.transform.position,isCritical,Color.red );
                        if (MB.UP.Left.chess.getHP() <= 0)
                        {
                            MB.UP.Left.chess.Die();
                        }
                    }
                }
            }

            if (MB.UP.Right != null)
            {
                if (MB.UP.Right.HaveChess())
                {
                    if (MB.UP.Right.chess.isOpponent())
                    {
                        int shanghai = 0;
                        var isCritical = GetJiNengShangHai(out shanghai,MB.UP.Right);
                        MB.UP.Right.chess.baseHp -= shanghai;
                        Singleton<War_Data>.Instance.WP.TextEffect("-"+shanghai, MB.UP.Right.transform.position,isCritical,Color.red );
                        if (MB.UP.Right.chess.getHP() <= 0)
                        {
                            MB.UP.Right.chess.Die();
                        }
                    }
                }
            }
        }

        if (MB.Down != null)
        {
            if (MB.Down.HaveChess())
            {
                if (MB.Down.chess.isOpponent())
                {
                    int shanghai = 0;
                    var isCritical = GetJiNengShangHai(out shanghai,MB.Down);
                    MB.Down.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-"+shanghai, MB.Down.transform.position,isCritical,Color.red );
                    if (MB.Down.chess.getHP() <= 0)
                    {
                        MB.Down.chess.Die();
                    }
                }
            }

            if (MB.Down.Left != null)
            {
                if (MB.Down.Left.HaveChess())
                {
                    if (MB.Down.Left.chess.isOpponent())
                    {
                        int shanghai = 0;
                        var isCritical = GetJiNengShangHai(out shanghai,MB.Down.Left);
                        MB.Down.Left.chess.baseHp -= shanghai;
                        Singleton<War_Data>.Instance.WP.TextEffect("-"+shanghai, MB.Down.Left.transform.position,isCritical,Color.red );
                        if (MB.Down.Left.chess.getHP() <= 0)
                        {
                            MB.Down.Left.chess.Die();
                        }
                    }
                }
            }

            if (MB.Down.Right != null)
            {
                if (MB.Down.Right.HaveChess())
                {
                    if (MB.Down.Right.chess.isOpponent())
                    {
                        int shanghai = 0;
                        var isCritical = GetJiNengShangHai(out shanghai,MB.Down.Right);
                        MB.Down.Right.chess.baseHp -= shanghai;
                        Singleton<War_Data>.Instance.WP.TextEffect("-"+shanghai, MB.Down.Right.transform.position,isCritical,Color.red );
                        if (MB.Down.Right.chess.getHP() <= 0)
                        {
                            MB.Down.Right.chess.Die();
                        }
                    }
                }
            }
        }

        if (MB.Left != null)
        {
            if (MB.Left.HaveChess())
            {
                if (MB.Left.chess.isOpponent())
                {
                    int shanghai = 0;
                    var isCritical = GetJiNengShangHai(out shanghai,MB.Left);
                    MB.Left.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-"+shanghai, MB.Left.transform.position,isCritical,Color.red );
                    if (MB.Left.chess.getHP() <= 0)
                    {
                        MB.Left.chess.Die();
                    }
                }
            }
        }

        if (MB.Right != null)
        {
            if (MB.Right.HaveChess())
            {
                if (MB.Right.chess.isOpponent())
                {
                    int shanghai = 0;
                    var isCritical =GetJiNengShangHai(out shanghai,MB.Right);
                    MB.Right.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-"+shanghai, MB.Right.transform.position,isCritical,Color.red );
                    if (MB.Right.chess.getHP() <= 0)
                    {
                        MB.Right.chess.Die();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirrors the leap rules in `onJiNengTouch`. It returns true if any direction has an occupied
    /// neighbour, an existing empty square beyond it, and a neighbour not already leapt over.
    /// </summary>
    public bool haveDoubleJumpWhenZero()
    {
        if (MyWuJiang.MB.UP != null && MyWuJiang.MB.UP.HaveChess() && MyWuJiang.MB.UP.UP != null &&
            !MyWuJiang.MB.UP.UP.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.UP.chess.guid))
        {
            return true;
        }
        else if (MyWuJiang.MB.Down != null && MyWuJiang.MB.Down.HaveChess() && MyWuJiang.MB.Down.Down != null &&
                 !MyWuJiang.MB.Down.Down.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Down.chess.guid))
        {
            return true;
        }
        else if (MyWuJiang.MB.Left != null && MyWuJiang.MB.Left.HaveChess() && MyWuJiang.MB.Left.Left != null &&
                 !MyWuJiang.MB.Left.Left.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Left.chess.guid))
        {
            return true;
        }
        else if (MyWuJiang.MB.Right != null && MyWuJiang.MB.Right.HaveChess() && MyWuJiang.MB.Right.Right != null &&
                 !MyWuJiang.MB.Right.Right.HaveChess() && !doubleJumList.Contains(MyWuJiang.MB.Right.chess.guid))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the point a fraction `percent` of the way from `start` to `end`. For example, from
    /// (0,0,0) to (4,0,0) at 0.5 the result is (2,0,0).
    /// </summary>
    Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        Vector3 dir = (end - start).normalized; // 單位向量
        float distance = Vector3.Distance(start, end); // 兩點之間的距離
        return dir * (distance * percent) + start;
    }
}
