/*
 * Implements a skill in which the unit picks an empty cell in a straight line up, down, left or
 * right of its own cell, moves onto it, and strikes the opponent pieces in the three cells just
 * beyond it in the direction of travel. For a player, UseJiNeng parses the skill value and marks
 * the empty cells. A JINNENG_TOUCH event then reaches onJiNengTouch, which checks the tapped cell
 * against MBList, plays a portrait animation chain, moves the unit and calls Attack. For the AI,
 * RobotCanUse fills MBList with only those cells that have an opponent beyond them, then
 * RobotUseJiNeng picks one at random. Attack scores each hit through GetJiNengShangHai, and Show
 * tears down the skill UI afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class JiNeng_21 : JiNeng
{
    /// <summary>
    /// Number of cells walked in each of the four directions, taken as the first field of the skill
    /// value minus one.
    /// </summary>
    int fanwei;
    /// <summary>
    /// Second field of the skill value, parsed by both UseJiNeng and RobotCanUse.
    /// </summary>
    int attacknum;
    bool isRoboting;//AI模拟操作
    int RobitIndex;
    /// <summary>
    /// Direction effect spawned by Attack and kept here so that Show can destroy it once the 0.4
    /// second wait is over.
    /// </summary>
    GameObject effect;
    /// <summary>
    /// Marker objects placed on selectable cells by UseJiNeng; they are destroyed and the list is
    /// cleared as soon as a valid cell is touched.
    /// </summary>
    List<GameObject> NoChessList = new List<GameObject>();
    /// <summary>
    /// Cells the unit may land on; onJiNengTouch accepts a touch only if the touched cell is in
    /// this list, and RobotUseJiNeng draws its random choice from it.
    /// </summary>
    List<Map_Button> MBList = new List<Map_Button>();
    /// <summary>
    /// Damage multiplier applied to baseAttack, parsed from the third field of the skill value; it
    /// stays at 1 until one of the entry points parses it.
    /// </summary>
    float attackjia = 1f;


    /// <summary>
    /// Player entry point: shows the skill guide UI, parses the value string and marks every empty
    /// cell reachable in a straight line, in the same order up, down, left, right.
    /// </summary>
    public override void UseJiNeng()
    {
        // Each SetAsLastSibling moves the object to the end of its parent's child list, so the
        // skill background draws on top and NowJineng is placed after it.
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
        Singleton<War_Data>.Instance.WP.NowJineng.transform.SetAsLastSibling();
        // The value string holds three fields separated by '|'; for example "3|2|150%" gives
        // fanwei 2, attacknum 2 and attackjia 1.5.
        string[] values = myJNC.Value.Split('|');
        fanwei = int.Parse(values[0]) - 1;
        attacknum = int.Parse(values[1]);
        // The final character of the third field is dropped before parsing, and the result is
        // divided by 100, so 150 becomes a 1.5 multiplier.
        attackjia = float.Parse(values[2].Substring(0, values[2].Length - 1)) / 100f;

        // Each walk starts from the cell next to the unit and takes at most fanwei steps. Occupied
        // cells use up a step but are not marked, and the walk carries on past them. It stops
        // early only where the board edge leaves a null neighbour.
        int index = fanwei;
        Map_Button MB = MyWuJiang.MB.UP;
        while(MB!=null && index>0)
        {
            index--;
            if (!MB.HaveChess())
            {
                // A NoChess marker is parented to this skill and placed on the free cell; the cell
                // is recorded in MBList at the same time, so the two lists grow together here.
                GameObject temp = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                temp.transform.position = MB.transform.position;
                NoChessList.Add(temp);
                MBList.Add(MB);
            }
            MB = MB.UP;
        }

        // The index is reset before each direction, so all four walks get the same range.
        index = fanwei;
        MB = MyWuJiang.MB.Down;
        while (MB != null && index > 0)
        {
            index--;
            if (!MB.HaveChess())
            {
                GameObject temp = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                temp.transform.position = MB.transform.position;
                NoChessList.Add(temp);
                MBList.Add(MB);
            }
            MB = MB.Down;
        }

        index = fanwei;
        MB = MyWuJiang.MB.Left;
        while (MB != null && index > 0)
        {
            index--;
            if (!MB.HaveChess())
            {
                GameObject temp = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                temp.transform.position = MB.transform.position;
                NoChessList.Add(temp);
                MBList.Add(MB);
            }
            MB = MB.Left;
        }

        index = fanwei;
        MB = MyWuJiang.MB.Right;
        while (MB != null && index > 0)
        {
            index--;
            if (!MB.HaveChess())
            {
                GameObject temp = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                temp.transform.position = MB.transform.position;
                NoChessList.Add(temp);
                MBList.Add(MB);
            }
            MB = MB.Right;
        }
    }
    /// <summary>
    /// Runs every frame; only while the skill is in the Launch state does it fade the portrait
    /// background.
    /// </summary>
    protected void Update()
    {
        if (jiNengState == JiNengState.Launch)
        {
            // onJiNengTouch sets effectFactor to 1, and this drops it by one unit per second of
            // frame time, so it reaches 0 after about a second.
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor += (-1) * Time.deltaTime;
        }
    }

    //遇到需要mb参数的mb的技能都需要添加如下代码
    public override void RobotUseJiNeng()
    {
        // Unlike the player path, no cells are marked here and the select-all layer is hidden. The
        // target must come from MBList, which RobotCanUse has to fill before this runs.
        isRoboting = true;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
        // Random.Range with integer arguments excludes the upper bound, so any index from 0 to
        // Count-1 can be chosen. The chosen cell then goes through the same onJiNengTouch flow as
        // a player tap.
        onJiNengTouch(MBList[UnityEngine.Random.Range(0,MBList.Count)]);
    }

    //不同的技能需要修改此方法，
    public override bool RobotCanUse()
    {
        // The same parsing as UseJiNeng. It is repeated here because the AI path calls this method
        // instead of UseJiNeng.
        string[] values = myJNC.Value.Split('|');
        fanwei = int.Parse(values[0]) - 1;
        attacknum = int.Parse(values[1]);
        attackjia = float.Parse(values[2].Substring(0, values[2].Length - 1)) / 100f;
        int index = fanwei;
        Map_Button MB = MyWuJiang.MB.UP;
        while (MB != null && index > 0)
        {
            index--;
            if (!MB.HaveChess())
            {
                // An empty cell is kept only if an opponent stands in one of the three cells that
                // Attack will hit after a move upward: straight up, up-left or up-right.
                if ((MB.UP != null && MB.UP.HaveChess() && MB.UP.chess.isOpponent())
                || (MB.LeftUP != null && MB.LeftUP.HaveChess() && MB.LeftUP.chess.isOpponent())
                || (MB.RightUP != null && MB.RightUP.HaveChess() && MB.RightUP.chess.isOpponent()))
                {
                    MBList.Add(MB);
                }
            }
            MB = MB.UP;
        }

        index = fanwei;
        MB = MyWuJiang.MB.Down;
        while (MB != null && index > 0)
        {
            index--;
            if (!MB.HaveChess())
            {
                // For the downward walk, the three cells checked are down, down-left and
                // down-right, which match the downward branch of Attack.
                if ((MB.Down != null && MB.Down.HaveChess() && MB.Down.chess.isOpponent())
                || (MB.LeftDown != null && MB.LeftDown.HaveChess() && MB.LeftDown.chess.isOpponent())
                || (MB.RightDown != null && MB.RightDown.HaveChess() && MB.RightDown.chess.isOpponent()))
                {
                    MBList.Add(MB);
                }
            }
            MB = MB.Down;
        }

        index = fanwei;
        MB = MyWuJiang.MB.Left;
        while (MB != null && index > 0)
        {
            index--;
            if (!MB.HaveChess())
            {
                // For the leftward walk, the three cells checked are left, left-down and left-up,
                // which match the leftward branch of Attack.
                if ((MB.Left != null && MB.Left.HaveChess() && MB.Left.chess.isOpponent())
                || (MB.LeftDown != null && MB.LeftDown.HaveChess() && MB.LeftDown.chess.isOpponent())
                || (MB.LeftUP != null && MB.LeftUP.HaveChess() && MB.LeftUP.chess.isOpponent()))
                {
                    MBList.Add(MB);
                }
            }
            MB = MB.Left;
        }

        index = fanwei;
        MB = MyWuJiang.MB.Right;
        while (MB != null && index > 0)
        {
            index--;
            if (!MB.HaveChess())
            {
                // For the rightward walk, the three cells checked are right, right-down and
                // right-up, which match the rightward branch of Attack.
                if ((MB.Right != null && MB.Right.HaveChess() && MB.Right.chess.isOpponent())
                || (MB.RightDown != null && MB.RightDown.HaveChess() && MB.RightDown.chess.isOpponent())
                || (MB.RightUP != null && MB.RightUP.HaveChess() && MB.RightUP.chess.isOpponent()))
                {
                    MBList.Add(MB);
                }
            }
            MB = MB.Right;
        }

        // At least one cell with a reachable opponent means the AI can use the skill.
        if (MBList.Count > 0)
        {
            return true;
        }

        else
        {
            // With no usable cell, the current skill object is destroyed and cleared here, before
            // false is returned.
            Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
            Singleton<War_Data>.Instance.WP.NowJineng = null;
            return false;
        }


    }

    //由于mb的伤害计算公式的不同，引发的技能伤害计算不同，此方法在每个技能上都必须进行修改
    public override bool GetJiNengShangHai(out int shanghai, Map_Button MB)
    {
        Debug.Log("====" + attackjia);
        // Base damage is baseAttack × attackjia × (1 − target damage reduction). For example, 100
        // × 1.5 × (1 − 0.2) = 120.
        float jiNengShangHai = MyWuJiang.baseAttack * attackjia * (1 - MB.chess.finalInjuryFree);
        // Rounding is away from zero, so a midpoint such as 12.5 becomes 13 rather than the
        // banker's 12.
        shanghai = (int)Math.Round(jiNengShangHai, 0, MidpointRounding.AwayFromZero);

        // The crit chance is the attacker's rate minus the target's resistance, scaled to 0–100.
        // For example, 0.3 − 0.1 gives 20.
        float baoJi = MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate;
        baoJi *= 100;
        // The integer roll lies in 0..99, so a chance of 20 crits on rolls 0–19, which is 20%. A
        // chance of 0 or below never crits, and 100 or above always crits.
        if (UnityEngine.Random.Range(0, 100) < baoJi)
        {
            // The crit multiplier is applied to the unrounded value, which is then rounded again.
            // With a multiplier of 1.5, the 120 from above becomes 180. The returned true marks
            // the floating text as critical.
            jiNengShangHai *= MyWuJiang.criticalHurtRate;
            shanghai = (int)Math.Round(jiNengShangHai, 0, MidpointRounding.AwayFromZero);
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Subscribes to the global touch and give-up events. Because the listeners are removed in
    /// OnDestroy, a destroyed skill no longer receives them.
    /// </summary>
    void Awake()
    {
        EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.AddListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }
    void OnDestroy()
    {
        EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }
    /// <summary>
    /// Cancelling destroys the current skill object, clears the reference and hides the skill
    /// background.
    /// </summary>
    void onGiveUp()
    {
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
    }

    /// <summary>
    /// Handles both a player tap and the AI's choice. Cells that are not in MBList only show a tip
    /// and leave the skill waiting.
    /// </summary>
    void onJiNengTouch(Map_Button MB)
    {
        Debug.Log("发动！！！！");
        if (MBList.Contains(MB))
        {
            // Entering Launch is what makes Update start fading the portrait background.
            jiNengState = JiNengState.Launch;
            Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
            // Anger is spent and the cooldown is added before the animation begins, so both are
            // applied at the moment the launch is accepted.
            MyWuJiang.AddCd(int.Parse(myJNC.CD));
            //进入发动状态，撤销界面只显示立绘
            Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
            // The markers are no longer needed once a cell is chosen. MBList itself is left as it
            // is.
            for (int i = 0; i < NoChessList.Count; i++)
            {
                Destroy(NoChessList[i]);
            }
            NoChessList.Clear();
            // After this sequence JiNengBG is the last sibling again, so it stays in front when
            // the portrait layer opens.
            Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
            MyWuJiang.transform.SetAsLastSibling();
            Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();


            //步骤动画
            Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
            Singleton<War_Data>.Instance.WP.LiHuiImage.sprite=ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
            Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
            Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
            Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(true);
            // Resets the fade that Update runs down during Launch.
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1;
            // The portrait starts at a random entry of IconPos and eases to the world origin over
            // 0.4 seconds.
            Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[UnityEngine.Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];
            Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
            // The steps are chained through OnComplete callbacks, and each callback starts the
            // next one. The name bar fills first, then the name shrinks from double size, then the
            // portrait collapses, and finally the unit moves.
            Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(() =>
              {
                  Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(true);
                  Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
                  Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(() =>
                  {
                      GameObject temp = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                      // The name effect is placed two world units below the skill name and removes
                      // itself after one second.
                      temp.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x, Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2, 0);
                      Destroy(temp, 1);
                      // The 0.7 second delay leaves the name on screen before the portrait layer
                      // scales away.
                      Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(() =>
                      {
                          // Portrait scale, fill and visibility are reset here so that the next
                          // skill can reuse the same UI objects.
                          Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0;
                          Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(false);
                          Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
                          Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(false);
                          MyWuJiang.transform.SetAsLastSibling();
                          // The unit slides to the chosen cell. Damage is applied only when the
                          // slide completes.
                          MyWuJiang.transform.DOMove(MB.transform.position, 0.2f).SetEase(Ease.InOutBack).OnComplete(() =>
                          {
                              Debug.Log(MyWuJiang.MB.Id + "===" + MB.Id);
                              // Attack must run while MyWuJiang.MB still refers to the starting
                              // cell, because Attack compares the target's position with it to
                              // work out the direction. The occupancy update therefore follows it.
                              Attack(MB);
                              // Moves the unit's occupancy: the old cell becomes empty, and the
                              // unit and the new cell point at each other.
                              MyWuJiang.MB.chess = null;
                              MyWuJiang.MB = MB;
                              MB.chess = MyWuJiang;
                          });
                      });
                  });
              });
        }
        else
        {
            UIFrameWork.UIManager.instance.ShowTips("請選擇需要發動的空白區域");
        }
    }
    /// <summary>
    /// Works out the direction of travel from the landing cell and the starting cell. It then hits
    /// up to three cells beyond the landing cell, giving each opponent its own damage and crit
    /// roll.
    /// </summary>
    void Attack(Map_Button MB)
    {
        // Candidate cells lie straight along the four directions, so an equal x means a vertical
        // move. The y comparison then separates up from down.
        if (MB.transform.position.x == MyWuJiang.MB.transform.position.x)
        {
            if (MB.transform.position.y > MyWuJiang.MB.transform.position.y)
            {
                //在上面
                effect = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng21"));
                effect.transform.position = new Vector3(MB.transform.position.x, MB.transform.position.y, 0);
                effect.transform.eulerAngles = new Vector3(0, 0, -150);
                if (MB.UP != null && MB.UP.HaveChess() && MB.UP.chess.isOpponent())
                {
                    
                    // A short hit effect appears over the struck piece and is destroyed after one
                    // second.
                    GameObject temp2 = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                    temp2.transform.position = new Vector3(MB.UP.chess.transform.position.x, MB.UP.chess.transform.position.y, 0);
                    Destroy(temp2, 1);
                    MB.UP.chess.transform.SetAsLastSibling();
                    int shanghai = 0;
                    bool iscritical = GetJiNengShangHai(out shanghai, MB.UP);
                    // The damage is subtracted from baseHp directly. The same number is then shown
                    // as red floating text at the target cell.
                    MB.UP.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.UP.transform.position, iscritical, Color.red);
                    // The target shakes 20 local units in the direction of the push. Two Yoyo
                    // loops carry it out and back to where it started.
                    MB.UP.chess.transform.DOBlendableLocalMoveBy(new Vector3(0, 20, 0), 0.1f).SetLoops(2, LoopType.Yoyo);
                    // Death is checked through getHP after each hit, so a target can die in the
                    // middle of the sequence.
                    if (MB.UP.chess.getHP() <= 0)
                    {
                        MB.UP.chess.Die();
                    }
                }
                if (MB.LeftUP != null && MB.LeftUP.HaveChess() && MB.LeftUP.chess.isOpponent())
                {
                    
                    GameObject temp2 = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                    temp2.transform.position = new Vector3(MB.LeftUP.chess.transform.position.x, MB.LeftUP.chess.transform.position.y, 0);
                    Destroy(temp2, 1);
                    MB.LeftUP.chess.transform.SetAsLastSibling();
                    int shanghai = 0;
                    bool iscritical = GetJiNengShangHai(out shanghai, MB.LeftUP);
                    MB.LeftUP.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.LeftUP.transform.position, iscritical, Color.red);
                    MB.LeftUP.chess.transform.DOBlendableLocalMoveBy(new Vector3(0, 20, 0), 0.1f).SetLoops(2, LoopType.Yoyo);
                    if (MB.LeftUP.chess.getHP() <= 0)
                    {
                        MB.LeftUP.chess.Die();
                    }
                }
                if (MB.RightUP != null && MB.RightUP.HaveChess() && MB.RightUP.chess.isOpponent())
                {
                    
                    GameObject temp2 = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                    temp2.transform.position = new Vector3(MB.RightUP.chess.transform.position.x, MB.RightUP.chess.transform.position.y, 0);
                    Destroy(temp2, 1);
                    MB.RightUP.chess.transform.SetAsLastSibling();
                    int shanghai = 0;
                    bool iscritical = GetJiNengShangHai(out shanghai, MB.RightUP);
                    MB.RightUP.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.RightUP.transform.position, iscritical, Color.red);
                    MB.RightUP.chess.transform.DOBlendableLocalMoveBy(new Vector3(0, 20, 0), 0.1f).SetLoops(2, LoopType.Yoyo);
                    if (MB.RightUP.chess.getHP() <= 0)
                    {
                        MB.RightUP.chess.Die();
                    }
                }
            }
            else
            {
                // Not above and in the same column means the move was downward; a y equal to the
                // start also lands here.
                effect = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng21"));
                effect.transform.position = new Vector3(MB.transform.position.x, MB.transform.position.y, 0);
                effect.transform.eulerAngles = new Vector3(0, 0, 60);
                if (MB.Down != null && MB.Down.HaveChess() && MB.Down.chess.isOpponent())
                {
                    
                    GameObject temp2 = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                    temp2.transform.position = new Vector3(MB.Down.chess.transform.position.x, MB.Down.chess.transform.position.y, 0);
                    Destroy(temp2, 1);
                    MB.Down.chess.transform.SetAsLastSibling();
                    int shanghai = 0;
                    bool iscritical = GetJiNengShangHai(out shanghai, MB.Down);
                    MB.Down.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Down.transform.position, iscritical, Color.red);
                    // Downward hits nudge the target by −20 in y, away from the unit.
                    MB.Down.chess.transform.DOBlendableLocalMoveBy(new Vector3(0, -20, 0), 0.1f).SetLoops(2, LoopType.Yoyo);
                    if (MB.Down.chess.getHP() <= 0)
                    {
                        MB.Down.chess.Die();
                    }
                }
                if (MB.LeftDown != null && MB.LeftDown.HaveChess() && MB.LeftDown.chess.isOpponent())
                {
                    
                    GameObject temp2 = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                    temp2.transform.position = new Vector3(MB.LeftDown.chess.transform.position.x, MB.LeftDown.chess.transform.position.y, 0);
                    Destroy(temp2, 1);
                    MB.LeftDown.chess.transform.SetAsLastSibling();
                    int shanghai = 0;
                    bool iscritical = GetJiNengShangHai(out shanghai, MB.LeftDown);
                    MB.LeftDown.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.LeftDown.transform.position, iscritical, Color.red);
                    MB.LeftDown.chess.transform.DOBlendableLocalMoveBy(new Vector3(0, -20, 0), 0.1f).SetLoops(2, LoopType.Yoyo);
                    if (MB.LeftDown.chess.getHP() <= 0)
                    {
                        MB.LeftDown.chess.Die();
                    }
                }
                if (MB.RightDown != null && MB.RightDown.HaveChess() && MB.RightDown.chess.isOpponent())
                {
                    
                    GameObject temp2 = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                    temp2.transform.position = new Vector3(MB.RightDown.chess.transform.position.x, MB.RightDown.chess.transform.position.y, 0);
                    Destroy(temp2, 1);
                    MB.RightDown.chess.transform.SetAsLastSibling();
                    int shanghai = 0;
                    bool iscritical = GetJiNengShangHai(out shanghai, MB.RightDown);
                    MB.RightDown.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.RightDown.transform.position, iscritical, Color.red);
                    MB.RightDown.chess.transform.DOBlendableLocalMoveBy(new Vector3(0, -20, 0), 0.1f).SetLoops(2, LoopType.Yoyo);
                    if (MB.RightDown.chess.getHP() <= 0)
                    {
                        MB.RightDown.chess.Die();
                    }
                }
            }
        }
        else if (MB.transform.position.x < MyWuJiang.MB.transform.position.x)
        {
            effect = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng21"));
            effect.transform.position = new Vector3(MB.transform.position.x, MB.transform.position.y, 0);
            effect.transform.eulerAngles = new Vector3(0, 0, -60);
            if (MB.Left != null && MB.Left.HaveChess() && MB.Left.chess.isOpponent())
            {
                
                GameObject temp2 = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                temp2.transform.position = new Vector3(MB.Left.chess.transform.position.x, MB.Left.chess.transform.position.y, 0);
                Destroy(temp2, 1);
                MB.Left.chess.transform.SetAsLastSibling();
                int shanghai = 0;
                bool iscritical = GetJiNengShangHai(out shanghai, MB.Left);
                MB.Left.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Left.transform.position, iscritical, Color.red);
                // Leftward hits push the target −20 in x.
                MB.Left.chess.transform.DOBlendableLocalMoveBy(new Vector3(-20, 0, 0), 0.1f).SetLoops(2, LoopType.Yoyo);
                if (MB.Left.chess.getHP() <= 0)
                {
                    MB.Left.chess.Die();
                }
            }
            if (MB.LeftDown != null && MB.LeftDown.HaveChess() && MB.LeftDown.chess.isOpponent())
            {
                
                GameObject temp2 = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                temp2.transform.position = new Vector3(MB.LeftDown.chess.transform.position.x, MB.LeftDown.chess.transform.position.y, 0);
                Destroy(temp2, 1);
                MB.LeftDown.chess.transform.SetAsLastSibling();
                int shanghai = 0;
                bool iscritical = GetJiNengShangHai(out shanghai, MB.LeftDown);
                MB.LeftDown.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.LeftDown.transform.position, iscritical, Color.red);
                MB.LeftDown.chess.transform.DOBlendableLocalMoveBy(new Vector3(-20, 0, 0), 0.1f).SetLoops(2, LoopType.Yoyo);
                if (MB.LeftDown.chess.getHP() <= 0)
                {
                    MB.LeftDown.chess.Die();
                }
            }
            if (MB.LeftUP != null && MB.LeftUP.HaveChess() && MB.LeftUP.chess.isOpponent())
            {
                
                GameObject temp2 = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                temp2.transform.position = new Vector3(MB.LeftUP.chess.transform.position.x, MB.LeftUP.chess.transform.position.y, 0);
                Destroy(temp2, 1);
                MB.LeftUP.chess.transform.SetAsLastSibling();
                int shanghai = 0;
                bool iscritical = GetJiNengShangHai(out shanghai, MB.LeftUP);
                MB.LeftUP.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.LeftUP.transform.position, iscritical, Color.red);
                MB.LeftUP.chess.transform.DOBlendableLocalMoveBy(new Vector3(-20, 0, 0), 0.1f).SetLoops(2, LoopType.Yoyo);
                if (MB.LeftUP.chess.getHP() <= 0)
                {
                    MB.LeftUP.chess.Die();
                }
            }
        }
        else
        {
            // Any remaining case is a rightward move. The targets are right, right-down and
            // right-up of the landing cell.
            effect = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng21"));
            effect.transform.position = new Vector3(MB.transform.position.x, MB.transform.position.y, 0);
            effect.transform.eulerAngles = new Vector3(0, 0, 130);
            if (MB.Right != null && MB.Right.HaveChess() && MB.Right.chess.isOpponent())
            {
                
                GameObject temp2 = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                temp2.transform.position = new Vector3(MB.Right.chess.transform.position.x, MB.Right.chess.transform.position.y, 0);
                Destroy(temp2, 1);
                MB.Right.chess.transform.SetAsLastSibling();
                int shanghai = 0;
                bool iscritical = GetJiNengShangHai(out shanghai, MB.Right);
                MB.Right.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Right.transform.position, iscritical, Color.red);
                // Rightward hits push the target +20 in x.
                MB.Right.chess.transform.DOBlendableLocalMoveBy(new Vector3(20, 0, 0), 0.1f).SetLoops(2, LoopType.Yoyo);
                if (MB.Right.chess.getHP() <= 0)
                {
                    MB.Right.chess.Die();
                }
            }
            if (MB.RightDown != null && MB.RightDown.HaveChess() && MB.RightDown.chess.isOpponent())
            {
                GameObject temp2 = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                temp2.transform.position = new Vector3(MB.RightDown.chess.transform.position.x, MB.RightDown.chess.transform.position.y, 0);
                Destroy(temp2, 1);
                MB.RightDown.chess.transform.SetAsLastSibling();
                int shanghai = 0;
                bool iscritical = GetJiNengShangHai(out shanghai, MB.RightDown);
                MB.RightDown.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.RightDown.transform.position, iscritical, Color.red);
                MB.RightDown.chess.transform.DOBlendableLocalMoveBy(new Vector3(20, 0, 0), 0.1f).SetLoops(2, LoopType.Yoyo);
                if (MB.RightDown.chess.getHP() <= 0)
                {
                    MB.RightDown.chess.Die();
                }
            }
            if (MB.RightUP != null && MB.RightUP.HaveChess() && MB.RightUP.chess.isOpponent())
            {
               
                GameObject temp2 = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                temp2.transform.position = new Vector3(MB.RightUP.chess.transform.position.x, MB.RightUP.chess.transform.position.y, 0);
                Destroy(temp2, 1);
                MB.RightUP.chess.transform.SetAsLastSibling();
                int shanghai = 0;
                bool iscritical = GetJiNengShangHai(out shanghai, MB.RightUP);
                MB.RightUP.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.RightUP.transform.position, iscritical, Color.red);
                MB.RightUP.chess.transform.DOBlendableLocalMoveBy(new Vector3(20, 0, 0), 0.1f).SetLoops(2, LoopType.Yoyo);
                if (MB.RightUP.chess.getHP() <= 0)
                {
                    MB.RightUP.chess.Die();
                }
            }
        }
        
        // The teardown runs as a coroutine after every hit has been started, so the hit effects
        // have time to show.
        StartCoroutine(Show());
    }
    /// <summary>
    /// Waits 0.4 seconds and then removes the direction effect, the current skill object and the
    /// skill background. Finally it hands off to WP's ShowAni.
    /// </summary>
    IEnumerator Show()
    {
        yield return new WaitForSeconds(0.4f);
        Destroy(effect);
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
        // The coroutine is started on WP rather than on this component, so it belongs to WP and
        // keeps running after the skill object is destroyed.
        Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
    }
    /// <summary>
    /// Returns the point at the given fraction of the straight line from start to end. For example,
    /// start (0,0,0), end (4,0,0) and percent 0.5 give (2,0,0).
    /// </summary>
    Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {

        //控制点方向、距离、偏移位置
        Vector3 curveFormStartToEnd = (end - start).normalized;
        // When start equals end, the normalized direction is the zero vector, so the method simply
        // returns start.
        float magnitude = Vector3.Distance(start, end);
        //方向*距离*偏移
        return curveFormStartToEnd * (magnitude * percent) + start;
    }

}
