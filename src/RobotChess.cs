/*
 * Generates candidate moves for one computer-controlled chess by enumerating paths over the linked
 * Map_Button grid and scoring each path as a WayData kept in WayDataList. Begin seeds one path per
 * direction and runs the mutually recursive SearchUp, SearchDown, SearchLeft and SearchRight,
 * which chain jumps over occupied cells and clone the path at every landing cell so that each
 * prefix stays a candidate. If no surviving path is an Attack, Begin also seeds step-by-step move
 * paths toward every opponent not yet attacked this turn and runs SurchMoveNum on them. All
 * searches read shared turn state from Singleton<War_Data>. Begin never clears WayDataList, so a
 * second call adds to the paths of the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Owns WayDataList, which the searches both append to and prune; isWuJiangHeight is set once per
/// Begin and also steers the step limit in SurchMoveNum.
/// </summary>
public class RobotChess
{
    /// <summary>
    /// 基础棋子
    /// </summary>
    public Chess myChess;
    /// <summary>
    /// 武将继续行走优先度
    /// </summary>
    public const int wujiang_priority = 2;
    /// <summary>
    /// 跳过武将权重
    /// </summary>
    public const int jump_weight = 1;
    /// <summary>
    /// 出逃权重
    /// </summary>
    public const int flee_weight = 99999;
    /// <summary>
    /// 路径列表
    /// </summary>
    public List<WayData> WayDataList = new List<WayData>();

    /// <summary>
    /// 武将是否要高走
    /// </summary>
    private bool isWuJiangHeight = false;
    /// <param name="chess">棋子</param>
    public RobotChess(Chess chess)
    {
        myChess = chess;
    }

    /// <summary>
    /// 进行AI选择
    /// </summary>
    public void Begin()
    {
        // Every search, jump or move, starts from the cell this chess currently stands on.
        Map_Button MB = myChess.MB; ;


        //1.武将类优先走两步，一定几率走三步


        //是否走3步
        isWuJiangHeight = false;

        // Only a negative wujiangMoveIndex can set the flag. Random.Range with ints excludes its
        // upper bound, so for -3 the roll is 0, 1 or 2 and the flag is set two times in three; for
        // -1 the roll is always 0 and the flag stays false.
        if (Singleton<War_Data>.Instance.WP.robotManager.wujiangMoveIndex < 0 && UnityEngine.Random.Range(0, Math.Abs(Singleton<War_Data>.Instance.WP.robotManager.wujiangMoveIndex)) > 0)
        {
            isWuJiangHeight = true;
        }

        Debug.Log(this.isWuJiangHeight + "武将行走步数" + Singleton<War_Data>.Instance.WP.robotManager.wujiangMoveIndex);

        // Each direction gets its own seed path; a non-soldier chess with the flag set starts it
        // at wujiang_priority (2) instead of 0.
        WayData washouData_up = new WayData(this);
        if (!myChess.isSoldier && this.isWuJiangHeight)
        {
            washouData_up.weight += wujiang_priority;
        }

        //判断是否可以出逃
        if (Singleton<War_Data>.Instance.MapAttackList.Contains(MB))
        {
            // The flee test looks at the starting cell, so every seed path in this Begin carries
            // the same Flee type and the large flee_weight bonus, or none of them does.
            Debug.Log("出逃--------------");
            washouData_up.actionType = ActionType.Flee;
            washouData_up.weight += flee_weight;
        }

        // The seed is listed before searching because the search removes it again when no jump
        // starts in this direction, and clones it when one does.
        WayDataList.Add(washouData_up);

        this.SearchUp(MB, ref washouData_up);


        WayData washouData_down = new WayData(this);
        if (!myChess.isSoldier && this.isWuJiangHeight)
        {
            washouData_down.weight += wujiang_priority;
        }
        //判断是否可以出逃
        if (Singleton<War_Data>.Instance.MapAttackList.Contains(MB))
        {
            washouData_down.actionType = ActionType.Flee;
            washouData_down.weight += flee_weight;
        }
        WayDataList.Add(washouData_down);
        this.SearchDown(MB, ref washouData_down);


        WayData washouData_left = new WayData(this);
        if (!myChess.isSoldier && this.isWuJiangHeight)
        {
            washouData_left.weight += wujiang_priority;
        }
        //判断是否可以出逃
        if (Singleton<War_Data>.Instance.MapAttackList.Contains(MB))
        {
            washouData_left.actionType = ActionType.Flee;
            washouData_left.weight += flee_weight;
        }
        WayDataList.Add(washouData_left);
        this.SearchLeft(MB, ref washouData_left);

        WayData washouData_right = new WayData(this);
        if (!myChess.isSoldier && this.isWuJiangHeight)
        {
            washouData_right.weight += wujiang_priority;
        }
        //判断是否可以出逃
        if (Singleton<War_Data>.Instance.MapAttackList.Contains(MB))
        {
            washouData_right.actionType = ActionType.Flee;
            washouData_right.weight += flee_weight;
        }
        WayDataList.Add(washouData_right);

        this.SearchRight(MB, ref washouData_right);

        // The move stage runs only when no path from the jump stage has the Attack type.
        if (WayDataList.FindAll(delegate (WayData a) { return a.actionType == ActionType.Attack; }).Count <= 0)
        {
            // isOpponent picks the targets; each one gets four move paths, one per neighbor of the
            // starting cell.
            var eChessList = Singleton<War_Data>.Instance.ChessList.FindAll(delegate (Chess a) { return a.isOpponent(); });
            for (int i = 0; i < eChessList.Count; i++)
            {
                //判断敌方对象是否已被攻击 如果已被攻击 则可通过
                if (!Singleton<War_Data>.Instance.Now_Player.AttackList.ContainsKey(this.myChess.guid)
                    || (Singleton<War_Data>.Instance.Now_Player.AttackList.ContainsKey(this.myChess.guid) && !Singleton<War_Data>.Instance.Now_Player.AttackList[this.myChess.guid].ContainsKey(eChessList[i].guid)))
                {
                    // Reached only for an opponent that this chess has not yet attacked this turn
                    // according to Now_Player.AttackList, keyed first by this chess's guid and
                    // then by the target's guid.
                    WayData washouData_up2 = new WayData(this);
                    if (!myChess.isSoldier && this.isWuJiangHeight)
                    {
                        washouData_up2.weight += wujiang_priority;
                    }
                    //判断是否可以出逃
                    if (Singleton<War_Data>.Instance.MapAttackList.Contains(MB))
                    {
                        washouData_up2.actionType = ActionType.Flee;
                        washouData_up2.weight += flee_weight;
                    }
                    // The start cell goes into HasCome so no move path can step back onto it.
                    washouData_up2.HasCome.Add(this.myChess.MB);

                    WayDataList.Add(washouData_up2);

                    // The search begins at the neighbor cell with thisMoveIndex 0; if the opponent
                    // stands on that neighbor, the path is dropped, because reaching a target
                    // needs at least one step.
                    this.SurchMoveNum(eChessList[i].MB, this.myChess.MB.UP, washouData_up2);


                    WayData washouData_down2 = new WayData(this);
                    if (!myChess.isSoldier && this.isWuJiangHeight)
                    {
                        washouData_down2.weight += wujiang_priority;
                    }
                    //判断是否可以出逃
                    if (Singleton<War_Data>.Instance.MapAttackList.Contains(MB))
                    {
                        washouData_down2.actionType = ActionType.Flee;
                        washouData_down2.weight += flee_weight;
                    }
                    washouData_down2.HasCome.Add(this.myChess.MB);
                    WayDataList.Add(washouData_down2);

                    this.SurchMoveNum(eChessList[i].MB, this.myChess.MB.Down, washouData_down2);



                    WayData washouData_left2 = new WayData(this);
                    if (!myChess.isSoldier && this.isWuJiangHeight)
                    {
                        washouData_left2.weight += wujiang_priority;
                    }
                    //判断是否可以出逃
                    if (Singleton<War_Data>.Instance.MapAttackList.Contains(MB))
                    {
                        washouData_left2.actionType = ActionType.Flee;
                        washouData_left2.weight += flee_weight;
                    }
                    washouData_left2.HasCome.Add(this.myChess.MB);
                    WayDataList.Add(washouData_left2);
                    this.SurchMoveNum(eChessList[i].MB, this.myChess.MB.Left, washouData_left2);


                    WayData washouData_right2 = new WayData(this);
                    if (!myChess.isSoldier && this.isWuJiangHeight)
                    {
                        washouData_right2.weight += wujiang_priority;
                    }
                    //判断是否可以出逃
                    if (Singleton<War_Data>.Instance.MapAttackList.Contains(MB))
                    {
                        washouData_right2.actionType = ActionType.Flee;
                        washouData_right2.weight += flee_weight;
                    }
                    washouData_right2.HasCome.Add(this.myChess.MB);
                    WayDataList.Add(washouData_right2);
                    this.SurchMoveNum(eChessList[i].MB, this.myChess.MB.Right, washouData_right2);
                }
                else
                {
                    Debug.Log("这回合已攻击过的目标:" + this.myChess.NPC_Name.text + "=>" + eChessList[i].NPC_Name.text);
                }
            }
        }
    }

    /// <summary>
    /// 向上搜索路径
    /// </summary>
    private void SearchUp(Map_Button fatherMB, ref WayData wayData)
    {
        // Tries one jump upward and, on success, keeps the extended path as a candidate ending at
        // the landing cell, then branches into four clones that each try a further jump from
        // there. A clone that finds no further jump removes itself, so each reachable jump
        // sequence stays in WayDataList as its own entry.
        bool findway = false;
        // A jump needs an occupied cell above and an empty, on-board cell two above.
        if (fatherMB.UP != null && fatherMB.UP.HaveChess() && fatherMB.UP.UP != null && !fatherMB.UP.UP.HaveChess() && wayData != null)
        {
            //判断是否已被人攻击
            if (!Singleton<War_Data>.Instance.Now_Player.AttackList.ContainsKey(wayData.robotChess.myChess.guid)
                || (Singleton<War_Data>.Instance.Now_Player.AttackList.ContainsKey(wayData.robotChess.myChess.guid) && !Singleton<War_Data>.Instance.Now_Player.AttackList[wayData.robotChess.myChess.guid].ContainsKey(fatherMB.UP.chess.guid)))
            {
                //排除已经连接到的对象
                if (wayData.HasCome.Contains(fatherMB.UP) == false)
                {
                    // HasCome holds jumped cells, not landing cells, so a path may land on a cell
                    // twice but never jump the same chess twice; with a finite number of pieces
                    // this also ends the recursion.
                    findway = true;
                    if (fatherMB.UP.chess.isOpponent())
                    {
                        // Jumping an opponent sets Attack and adds this chess's attack value; a
                        // seed at weight 0 that jumps a friendly chess and then an opponent with
                        // getAttack() of 5 ends at 0 + 1 + 5 = 6.
                        wayData.actionType = ActionType.Attack;
                        wayData.weight += this.myChess.getAttack();
                        wayData.WayList.Add(fatherMB.UP.UP);
                        wayData.HasCome.Add(fatherMB.UP);
                    }
                    else
                    {
                        // Only raises the type: a value ordered after Jump in ActionType is kept,
                        // lower ones become Jump. jump_weight adds 1 per such jump.
                        if (wayData.actionType <= ActionType.Jump) wayData.actionType = ActionType.Jump;
                        wayData.weight += jump_weight;

                        wayData.WayList.Add(fatherMB.UP.UP);
                        wayData.HasCome.Add(fatherMB.UP);
                    }
                    // Clone copies both lists, so sibling branches extend separate lists while
                    // wayData itself stays listed as the shorter candidate.
                    WayData washouData_up = (WayData)wayData.Clone();

                    WayDataList.Add(washouData_up);
                    this.SearchUp(fatherMB.UP.UP, ref washouData_up);
                    WayData washouData_down = (WayData)wayData.Clone();
                    WayDataList.Add(washouData_down);
                    this.SearchDown(fatherMB.UP.UP, ref washouData_down);
                    WayData washouData_left = (WayData)wayData.Clone();
                    WayDataList.Add(washouData_left);
                    this.SearchLeft(fatherMB.UP.UP, ref washouData_left);
                    WayData washouData_right = (WayData)wayData.Clone();
                    WayDataList.Add(washouData_right);
                    this.SearchRight(fatherMB.UP.UP, ref washouData_right);
                }
            }
        }
        // Reached when any check fails, including a null wayData, for which Remove finds nothing
        // to remove.
        if (!findway)
        {
            WayDataList.Remove(wayData);
        }
    }

    /// <summary>
    /// 向下搜索路径
    /// </summary>
    private void SearchDown(Map_Button fatherMB, ref WayData wayData)
    {
        // Mirrors SearchUp using the Down links, with the same jump tests, scoring and four-way
        // branching.
        bool findway = false;
        if (fatherMB.Down != null && fatherMB.Down.HaveChess() && fatherMB.Down.Down != null && !fatherMB.Down.Down.HaveChess() && wayData != null)
        {
            //判断是否已被人攻击
            if (!Singleton<War_Data>.Instance.Now_Player.AttackList.ContainsKey(wayData.robotChess.myChess.guid)
                || (Singleton<War_Data>.Instance.Now_Player.AttackList.ContainsKey(wayData.robotChess.myChess.guid) && !Singleton<War_Data>.Instance.Now_Player.AttackList[wayData.robotChess.myChess.guid].ContainsKey(fatherMB.Down.chess.guid)))
            {
                //排除已经连接到的对象
                if (wayData.HasCome.Contains(fatherMB.Down) == false)
                {
                    // As in SearchUp, the jumped cell is recorded so this path never jumps that
                    // chess again.
                    findway = true;
                    if (fatherMB.Down.chess.isOpponent())
                    {
                        wayData.actionType = ActionType.Attack;
                        wayData.weight += this.myChess.getAttack();
                        wayData.WayList.Add(fatherMB.Down.Down);
                        wayData.HasCome.Add(fatherMB.Down);
                    }
                    else
                    {
                        if (wayData.actionType <= ActionType.Jump) wayData.actionType = ActionType.Jump;
                        wayData.weight += jump_weight;

                        wayData.WayList.Add(fatherMB.Down.Down);
                        wayData.HasCome.Add(fatherMB.Down);
                    }

                    // Branching order does not affect the result, since each clone carries its own
                    // lists and is listed before it recurses.
                    WayData washouData_up = (WayData)wayData.Clone();
                    WayDataList.Add(washouData_up);

                    this.SearchUp(fatherMB.Down.Down, ref washouData_up);

                    WayData washouData_down = (WayData)wayData.Clone();
                    WayDataList.Add(washouData_down);

                    this.SearchDown(fatherMB.Down.Down, ref washouData_down);


                    WayData washouData_left = (WayData)wayData.Clone();
                    WayDataList.Add(washouData_left);

                    this.SearchLeft(fatherMB.Down.Down, ref washouData_left);

                    WayData washouData_right = (WayData)wayData.Clone();
                    WayDataList.Add(washouData_right);

                    this.SearchRight(fatherMB.Down.Down, ref washouData_right);

                }
            }
        }

        // A path that cannot jump downward is removed; any earlier prefix of it remains as its own
        // entry.
        if (!findway)
        {
            WayDataList.Remove(wayData);
        }
    }

    /// <summary>
    /// 向左搜索路径
    /// </summary>
    private void SearchLeft(Map_Button fatherMB, ref WayData wayData)
    {
        // Mirrors SearchUp using the Left links.
        bool findway = false;
        if (fatherMB.Left != null && fatherMB.Left.HaveChess() && fatherMB.Left.Left != null && !fatherMB.Left.Left.HaveChess() && wayData != null)
        {
            //判断是否已被人攻击
            if (!Singleton<War_Data>.Instance.Now_Player.AttackList.ContainsKey(wayData.robotChess.myChess.guid)
                || (Singleton<War_Data>.Instance.Now_Player.AttackList.ContainsKey(wayData.robotChess.myChess.guid) && !Singleton<War_Data>.Instance.Now_Player.AttackList[wayData.robotChess.myChess.guid].ContainsKey(fatherMB.Left.chess.guid)))
            {
                //排除已经连接到的对象
                if (wayData.HasCome.Contains(fatherMB.Left) == false)
                {
                    // The jumped cell's chess decides between Attack with getAttack() and Jump
                    // with jump_weight.
                    findway = true;
                    if (fatherMB.Left.chess.isOpponent())
                    {
                        wayData.actionType = ActionType.Attack;
                        wayData.weight += this.myChess.getAttack();
                        wayData.WayList.Add(fatherMB.Left.Left);
                        wayData.HasCome.Add(fatherMB.Left);
                    }
                    else
                    {
                        if (wayData.actionType <= ActionType.Jump) wayData.actionType = ActionType.Jump;
                        wayData.weight += jump_weight;

                        wayData.WayList.Add(fatherMB.Left.Left);
                        wayData.HasCome.Add(fatherMB.Left);
                    }


                    // The four clones start from the landing cell two to the left.
                    WayData washouData_up = (WayData)wayData.Clone();
                    WayDataList.Add(washouData_up);

                    this.SearchUp(fatherMB.Left.Left, ref washouData_up);

                    WayData washouData_down = (WayData)wayData.Clone();
                    WayDataList.Add(washouData_down);

                    this.SearchDown(fatherMB.Left.Left, ref washouData_down);


                    WayData washouData_left = (WayData)wayData.Clone();
                    WayDataList.Add(washouData_left);

                    this.SearchLeft(fatherMB.Left.Left, ref washouData_left);

                    WayData washouData_right = (WayData)wayData.Clone();
                    WayDataList.Add(washouData_right);

                    this.SearchRight(fatherMB.Left.Left, ref washouData_right);
                }
            }
        }
        // Removing here also covers the seed from Begin when no left jump exists.
        if (!findway)
        {
            WayDataList.Remove(wayData);
        }
    }
    /// <summary>
    /// 向右搜索路径
    /// </summary>
    private void SearchRight(Map_Button fatherMB, ref WayData wayData)
    {
        // Mirrors SearchUp using the Right links.
        bool findway = false;
        if (fatherMB.Right != null && fatherMB.Right.HaveChess() && fatherMB.Right.Right != null && !fatherMB.Right.Right.HaveChess() && wayData != null)
        {
            //判断是否已被人攻击
            if (!Singleton<War_Data>.Instance.Now_Player.AttackList.ContainsKey(wayData.robotChess.myChess.guid)
                || (Singleton<War_Data>.Instance.Now_Player.AttackList.ContainsKey(wayData.robotChess.myChess.guid) && !Singleton<War_Data>.Instance.Now_Player.AttackList[wayData.robotChess.myChess.guid].ContainsKey(fatherMB.Right.chess.guid)))
            {
                //排除已经连接到的对象
                if (wayData.HasCome.Contains(fatherMB.Right) == false)
                {
                    // From here the path is kept even if none of its clones finds a further jump.
                    findway = true;
                    if (fatherMB.Right.chess.isOpponent())
                    {
                        wayData.actionType = ActionType.Attack;
                        wayData.weight += this.myChess.getAttack();
                        wayData.WayList.Add(fatherMB.Right.Right);
                        wayData.HasCome.Add(fatherMB.Right);
                    }
                    else
                    {
                        if (wayData.actionType <= ActionType.Jump) wayData.actionType = ActionType.Jump;
                        wayData.weight += jump_weight;

                        wayData.WayList.Add(fatherMB.Right.Right);
                        wayData.HasCome.Add(fatherMB.Right);
                    }

                    // Each clone is listed before its search so the search can remove it on
                    // failure.
                    WayData washouData_up = (WayData)wayData.Clone();

                    WayDataList.Add(washouData_up);

                    this.SearchUp(fatherMB.Right.Right, ref washouData_up);

                    WayData washouData_down = (WayData)wayData.Clone();

                    WayDataList.Add(washouData_down);

                    this.SearchDown(fatherMB.Right.Right, ref washouData_down);


                    WayData washouData_left = (WayData)wayData.Clone();

                    WayDataList.Add(washouData_left);

                    this.SearchLeft(fatherMB.Right.Right, ref washouData_left);

                    WayData washouData_right = (WayData)wayData.Clone();

                    WayDataList.Add(washouData_right);

                    this.SearchRight(fatherMB.Right.Right, ref washouData_right);
                }
            }

        }
        // Same failure handling as the other three directions.
        if (!findway)
        {
            WayDataList.Remove(wayData);
        }
    }

    /// <summary>
    /// Extends a move path one empty cell at a time toward MB_to and returns true only when this
    /// call led nowhere. A step needs an on-board empty cell that is not in HasCome, not in
    /// Now_Player.moveList for this chess's guid, and not the target, and the step limits must
    /// allow it. After a step the path branches four ways; the parent is dropped unless all four
    /// branches are dead ends, so only paths that cannot grow further or that reached the target
    /// remain.
    /// </summary>
    private bool SurchMoveNum(Map_Button MB_to, Map_Button fatherMB, WayData wayData)
    {
        bool isDeadEnd = false;
        if (fatherMB != null && !fatherMB.HaveChess() && wayData.HasCome.Contains(fatherMB) == false)
        {
            //判断本回合 是否已tui
            if (!Singleton<War_Data>.Instance.Now_Player.moveList.ContainsKey(this.myChess.guid)
                || (Singleton<War_Data>.Instance.Now_Player.moveList.ContainsKey(this.myChess.guid) && !Singleton<War_Data>.Instance.Now_Player.moveList[this.myChess.guid].Contains(fatherMB.Id)))
            {
                // The hard cap of thisMoveIndex < 5 allows at most five steps per path, whatever
                // Power is.
                if (fatherMB != MB_to && wayData.thisMoveIndex < 5
                )
                {
                    // && binds tighter than ||, so a step is allowed when the flag is false and
                    // thisMoveIndex is below Power - 1, or the flag is true, or the cell is not in
                    // MapAttackList while Now_Player leads at most one chess. With Power 3 and the
                    // flag false, the first clause allows steps at indices 0 and 1, so two steps.
                    if ((!isWuJiangHeight && wayData.thisMoveIndex < Singleton<War_Data>.Instance.Now_Player.Power - 1) //怪物如果攻击到第一步 这说明前者走了两步 所以 加有符号

                //如果进行了2步武将状态 或者当前目标位置不是出逃口
                || (isWuJiangHeight || !Singleton<War_Data>.Instance.MapAttackList.Contains(fatherMB) && Singleton<War_Data>.Instance.ChessList.FindAll(delegate (Chess a) { return a.myLord == Singleton<War_Data>.Instance.Now_Player; }).Count <= 1)
            )
                    {
                        // Each step costs 3 weight, so shorter paths score higher; a non-soldier
                        // seed with the flag set that takes two steps stands at 2 - 3 - 3 = -4
                        // before any attack bonus.
                        wayData.weight -= 3;
                        wayData.thisMoveIndex++;
                        wayData.WayList.Add(fatherMB);
                        wayData.HasCome.Add(fatherMB);
                        // Clones share no lists with wayData, so each branch tracks its own
                        // visited cells.
                        WayData washouData_up = (WayData)wayData.Clone();
                        WayDataList.Add(washouData_up);
                        var upDeadEnd = this.SurchMoveNum(MB_to, fatherMB.UP, washouData_up);
                        WayData washouData_down = (WayData)wayData.Clone();
                        WayDataList.Add(washouData_down);
                        var downDeadEnd = this.SurchMoveNum(MB_to, fatherMB.Down, washouData_down);
                        WayData washouData_left = (WayData)wayData.Clone();
                        WayDataList.Add(washouData_left);
                        var leftDeadEnd = this.SurchMoveNum(MB_to, fatherMB.Left, washouData_left);
                        WayData washouData_right = (WayData)wayData.Clone();
                        WayDataList.Add(washouData_right);
                        var rightDeadEnd = this.SurchMoveNum(MB_to, fatherMB.Right, washouData_right);
                        // A branch that stepped or reached the target returns false, so the parent
                        // is removed when any branch went on; when all four are dead ends the
                        // parent stays as the furthest point of this path.
                        if (!(upDeadEnd && downDeadEnd && leftDeadEnd && rightDeadEnd))
                        {
                            WayDataList.Remove(wayData);
                        }
                        // isDeadEnd is still false here, telling the caller this branch continued.
                        return isDeadEnd;
                    }
                }
            }
        }
        // MB_to holds the opponent, so the occupied-cell test above fails and a path arriving
        // there lands here; thisMoveIndex > 0 rejects a target right next to the start.
        if (fatherMB == MB_to && wayData.thisMoveIndex > 0)
        {
            // The path is kept and marked, but MB_to itself is never added to WayList.
            wayData.FindTarget = true;

            // WayList has at least one cell because every increment of thisMoveIndex added one,
            // and its last cell is the one next to the target.
            Map_Button point = wayData.WayList[wayData.WayList.Count - 1];
            // Checks which side the target lies on and whether the cell beyond it is empty, so a
            // jump over it would be possible; only then does the path become MoveAttack and gain
            // getAttack(). If no side qualifies, the path keeps FindTarget with its earlier type.
            if (point.UP == MB_to && point.UP.UP != null && !point.UP.UP.HaveChess())
            {
                if (wayData.actionType <= ActionType.MoveAttack) wayData.actionType = ActionType.MoveAttack;
                wayData.weight += this.myChess.getAttack();
            }
            else if (point.Down == MB_to && point.Down.Down != null && !point.Down.Down.HaveChess())
            {
                if (wayData.actionType <= ActionType.MoveAttack) wayData.actionType = ActionType.MoveAttack;
                wayData.weight += this.myChess.getAttack();
            }
            else if (point.Left == MB_to && point.Left.Left != null && !point.Left.Left.HaveChess())
            {
                if (wayData.actionType <= ActionType.MoveAttack) wayData.actionType = ActionType.MoveAttack;
                wayData.weight += this.myChess.getAttack();
            }
            else if (point.Right == MB_to && point.Right.Right != null && !point.Right.Right.HaveChess())
            {
                if (wayData.actionType <= ActionType.MoveAttack) wayData.actionType = ActionType.MoveAttack;
                wayData.weight += this.myChess.getAttack();
            }
        }
        else
        {
            // Any other stop, such as a null, occupied or visited cell, a cell already moved
            // through this turn, an exhausted step limit or a target met with zero steps, drops
            // the branch and reports a dead end.
            isDeadEnd = true;
            WayDataList.Remove(wayData);
        }
        return isDeadEnd;
    }
}

/// <summary>
/// A bare list of cells, without the scoring, action type or visited-cell tracking of WayData.
/// </summary>
public class MoveData
{
    public List<Map_Button> WayList = new List<Map_Button>();
}

/// <summary>
/// One candidate path with its score: WayList holds the cells the chess ends on in order, excluding
/// the start cell, and HasCome holds cells the path may not use again (jumped cells, stepped cells
/// and, for move paths, the start cell). The searches mutate it while extending and clone it at
/// each branch point.
/// </summary>
public class WayData : ICloneable
{
    /// <summary>
    /// 路径列表
    /// </summary>
    public List<Map_Button> WayList = new List<Map_Button>();
    /// <summary>
    /// 已经经过的节点 不可重复经过
    /// </summary>
    public List<Map_Button> HasCome = new List<Map_Button>();
    /// <summary>
    /// 进行的动作类型
    /// </summary>
    public ActionType actionType = ActionType.Move;
    /// <summary>
    /// 权重
    /// </summary>
    public int weight = 0;

    /// <summary>
    /// Back reference the jump searches use to read the moving chess's guid for the AttackList
    /// check.
    /// </summary>
    public RobotChess robotChess;

    /// <summary>
    /// 当前路径 移动节点路径
    /// </summary>
    public int thisMoveIndex = 0;

    /// <summary>
    /// Set only by SurchMoveNum when a move path arrives next to its opponent; jump paths leave it
    /// false.
    /// </summary>
    public bool FindTarget = false;

    public WayData(RobotChess RC)
    {
        this.robotChess = RC;
    }
    public object Clone()
    {
        // MemberwiseClone copies weight, actionType, thisMoveIndex, FindTarget and robotChess; the
        // two lists are then rebuilt so adding to a clone's lists never changes the original,
        // while the Map_Button objects in them stay shared.
        WayData WD = MemberwiseClone() as WayData;
        WD.HasCome = new List<Map_Button>();
        this.HasCome.ForEach(a => { WD.HasCome.Add(a); });
        WD.WayList = new List<Map_Button>();
        this.WayList.ForEach(a => { WD.WayList.Add(a); });
        return WD;
    }
}
