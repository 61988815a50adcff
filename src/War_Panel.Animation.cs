/*
 * Plays back the battle animation queue kept in the War_Data singleton, one entry at a time, as a
 * coroutine on the war panel, and then decides what the game does next. While the queue plays,
 * MapLock is held; after the loop the lock is released and the list is cleared. In story mode it
 * checks the conditions for a loss, a full win or running out of steps, and shows the results
 * panel with a WIN_LOSE broadcast. In the other mode it checks isPKOver, and on player index 1 in
 * LIEZHUAN_PLAY it hands the turn to robotManager or passes. BuffAdd is a plain data holder.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable CS0162
public partial class War_Panel : UIFrameWork.BaseUI                    //  关卡UI  & 战棋游戏
{
    /// <summary>
    /// Entries run in list order. Each entry's delay is its own waitingtime plus a fixed time set
    /// by its type. Tweens are not awaited directly; that fixed time is sized to cover them. The
    /// coroutine can start itself again when a finish talk is pending.
    /// </summary>
    public IEnumerator ShowAni()
    {
        ///战斗动作开始
        Singleton<War_Data>.Instance.MapLock = true;
        Debug.Log("开始动画");
        // The list is read by index and Count is checked on every pass, so the loop follows the
        // shared list exactly as it stands at each step.
        for (int i = 0; i < Singleton<War_Data>.Instance.AnimationDataList.Count; i++)
        {
            // waitTime stays 0 for Talk, CreateChess, DestryChess, ChangeChess, both map effects,
            // Buff_Value_13 and any type not matched. For those, only the entry's waitingtime
            // delays the next entry.
            float waitTime = 0;
            switch (Singleton<War_Data>.Instance.AnimationDataList[i].AT)
            {
                case AnimationType.Move_Jump:
                    waitTime = 0.5f;
                    // Moving the chess to the last sibling makes the UI draw it above the other
                    // pieces during the jump.
                    Singleton<War_Data>.Instance.AnimationDataList[i].handleChess.transform.SetAsLastSibling();
                    // DOScale to 1.5 over 0.25 s with two Yoyo loops grows the piece and then
                    // shrinks it back. That takes 0.5 s in total, which matches the 0.5 s move and
                    // the 0.5 s waitTime.
                    Tweener UPLoop = Singleton<War_Data>.Instance.AnimationDataList[i].handleChess.transform.DOScale(1.5f, 0.25f).SetLoops(2, LoopType.Yoyo);
                    Tweener Move = Singleton<War_Data>.Instance.AnimationDataList[i].handleChess.transform.DOMove(Singleton<War_Data>.Instance.AnimationDataList[i].handleTo, 0.5f).OnComplete(delegate ()
                    {

                    });
                    break;
                case AnimationType.Attack:
                    waitTime = 0.7f;
                    // The hit effect is parented under StoryPlay, placed at handleTo and destroyed
                    // after 0.7 s. That equals waitTime, so the next entry starts as the effect
                    // disappears.
                    GameObject AttackObject1 = GameObject.Instantiate<GameObject>(ResourcesMgr.Get_Prefab("EffectPrefabs/Attack"), StoryPlay.transform);
                    AttackObject1.transform.position = Singleton<War_Data>.Instance.AnimationDataList[i].handleTo;
                    Destroy(AttackObject1, 0.7f);
                    break;
                case AnimationType.AttackKan:
                    waitTime = 1.0f;
                    GameObject AttackKan = GameObject.Instantiate<GameObject>(ResourcesMgr.Get_Prefab("EffectPrefabs/Kan"), StoryPlay.transform);
                    AttackKan.transform.GetChild(0).transform.localPosition = new Vector3(0, 100, 0);
                    AttackKan.transform.GetChild(1).transform.localPosition = new Vector3(65, 55, 0);
                    // The slash effect starts at double size and snaps to 1 in 0.2 s with an
                    // OutBack overshoot. Its two children then slide apart for 0.8 s. The whole
                    // effect is destroyed when the second child finishes, about 1.0 s in total,
                    // which is the waitTime.
                    AttackKan.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
                    AttackKan.transform.DOScale(1.0f, 0.2f).SetEase(Ease.OutBack).OnComplete(delegate ()
                    {
                        AttackKan.transform.GetChild(0).DOLocalMove(new Vector3(-123, 8, 0), 0.8f);
                        AttackKan.transform.GetChild(1).DOLocalMove(new Vector3(158, 140, 0), 0.8f).OnComplete(() => { Destroy(AttackKan); });
                    });
                    break;
                case AnimationType.Talk:
                    // The dialogue waits until no buff tip is showing. In a Unity coroutine,
                    // yielding a plain value such as 1 resumes on the next frame.
                    while (haveBuffTips)
                    {
                        yield return 1;
                    }
                    Talk_ALL.gameObject.SetActive(true);
                    // The index is reset to -1 before OnTalkNext. The coroutine then stays in the
                    // loop below until TCL_index reaches TCL.Count, so the dialogue must be
                    // advanced to the end of this entry's TCL list before playback continues.
                    Singleton<War_Data>.Instance.TCL_index = -1;
                    Singleton<War_Data>.Instance.TCL = Singleton<War_Data>.Instance.AnimationDataList[i].TCL;
                    OnTalkNext();
                    while (Singleton<War_Data>.Instance.TCL_index < Singleton<War_Data>.Instance.TCL.Count)
                    {
                        yield return 1;
                    }
                    Talk_ALL.gameObject.SetActive(false);
                    // When a beginning talk was flagged, the novice check runs right after that
                    // dialogue closes.
                    if (haveBeginTalk)
                    {
                        isNewHand();
                    }
                    break;
                case AnimationType.CreateChess:
                    // A new chess is created on handleMB, and a Lock effect plays on that cell for
                    // 1 s. This type has no fixed waitTime, so only waitingtime delays the next
                    // entry.
                    CreateOneChess(Singleton<War_Data>.Instance.AnimationDataList[i].CreateChessId, Singleton<War_Data>.Instance.AnimationDataList[i].handleMB);
                    GameObject LockObject = GameObject.Instantiate<GameObject>(ResourcesMgr.Get_Prefab("EffectPrefabs/Lock"), StoryPlay.transform);
                    LockObject.transform.position = Singleton<War_Data>.Instance.AnimationDataList[i].handleMB.transform.position;
                    Destroy(LockObject, 1);
                    break;
                // Nothing is played for this type; only the entry's waitingtime applies.
                case AnimationType.DestryChess:
                    break;
                case AnimationType.Transfer:
                    waitTime = 0.6f;
                    // The closures below run later, when the tweens finish. C# lambdas capture the
                    // loop variable i itself, and i will have moved on by then, so this copy pins
                    // them to this entry.
                    int index = i;
                    // The piece shrinks to 0 in 0.25 s, jumps to handleTo, and grows back to 1 in
                    // 0.25 s. That is 0.5 s of tweening under a 0.6 s waitTime.
                    Tweener scale1 = Singleton<War_Data>.Instance.AnimationDataList[index].handleChess.transform.DOScale(0, 0.25f).OnComplete(delegate ()
                    {
                        Singleton<War_Data>.Instance.AnimationDataList[index].handleChess.transform.position = Singleton<War_Data>.Instance.AnimationDataList[index].handleTo;
                        Tweener scale2 = Singleton<War_Data>.Instance.AnimationDataList[index].handleChess.transform.DOScale(1, 0.25f).OnComplete(delegate ()
                        {
                            // After the piece reappears, Talk is called on the chess of the
                            // current player's Now_MapButton. It is also called on each of the
                            // four neighbouring buttons that exist and hold a chess. The entry's
                            // handleChess is not used here.
                            Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.Talk();
                            if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP.HaveChess())
                            {
                                Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP.chess.Talk();
                            }
                            if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down.HaveChess())
                            {
                                Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down.chess.Talk();
                            }
                            if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left.HaveChess())
                            {
                                Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left.chess.Talk();
                            }
                            if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right.HaveChess())
                            {
                                Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right.chess.Talk();
                            }
                        });
                    });
                    break;
                case AnimationType.ChangeChess:
                    ///移除格子上的战斗单位
                    for (int j = 0; j < Singleton<War_Data>.Instance.AnimationDataList[i].handleMBList.Count; j++)
                    {
                        // Every listed cell is cleared before any new chess is created in the
                        // second loop. Cells whose chess is null are skipped.
                        if (Singleton<War_Data>.Instance.AnimationDataList[i].handleMBList[j].chess != null)
                        {
                            DestroyOneChess(Singleton<War_Data>.Instance.AnimationDataList[i].handleMBList[j].chess);
                        }
                    }
                    ///添加不同的格子上的战斗单位
                    for (int j = 0; j < Singleton<War_Data>.Instance.AnimationDataList[i].handleMBList.Count; j++)
                    {
                        Chess tempChess = CreateOneChess(Singleton<War_Data>.Instance.AnimationDataList[i].CreateChessId, Singleton<War_Data>.Instance.AnimationDataList[i].handleMBList[j]);
                        // When CreateChessBackId is above 0, each new chess gets a Buff_Addition_2
                        // that carries that id and the chess's cell. A value of 0 or below adds no
                        // buff.
                        if (Singleton<War_Data>.Instance.AnimationDataList[i].CreateChessBackId > 0)
                        {
                            Buff_Addition_2 tempBuff = new Buff_Addition_2();
                            tempBuff.CreateChessId = Singleton<War_Data>.Instance.AnimationDataList[i].CreateChessBackId;
                            tempBuff.chess = tempChess;
                            tempBuff.MB = tempChess.MB;
                            tempChess.BuffList.Add(tempBuff);
                        }
                        GameObject LockObject2 = GameObject.Instantiate<GameObject>(ResourcesMgr.Get_Prefab("EffectPrefabs/Lock"), StoryPlay.transform);
                        LockObject2.transform.position = Singleton<War_Data>.Instance.AnimationDataList[i].handleMBList[j].transform.position;
                        Destroy(LockObject2, 1);
                    }
                    break;
                case AnimationType.Buff_MapEffect_3:
                    // All cells get the effect at once. It is placed at the cell's world position,
                    // then moved 20 units down in local space, and destroyed after 1.8 s.
                    for (int j = 0; j < Singleton<War_Data>.Instance.AnimationDataList[i].handleMBList.Count; j++)
                    {
                        GameObject JiNengEffect_12 = GameObject.Instantiate<GameObject>(ResourcesMgr.Get_Prefab("EffectPrefabs/JiNeng/JiNengEffect_12"), StoryPlay.transform);
                        JiNengEffect_12.transform.position = Singleton<War_Data>.Instance.AnimationDataList[i].handleMBList[j].transform.position;
                        JiNengEffect_12.transform.localPosition += new Vector3(0, -20, 0);
                        Destroy(JiNengEffect_12, 1.8f);
                    }
                    break;
                case AnimationType.Buff_MapEffect_5:
                    // This uses the same effect as Buff_MapEffect_3, but it waits 0.2 s after each
                    // cell. For example, four cells add 0.8 s before the entry's own waitingtime
                    // starts.
                    for (int j = 0; j < Singleton<War_Data>.Instance.AnimationDataList[i].handleMBList.Count; j++)
                    {
                        GameObject JiNengEffect_125 = GameObject.Instantiate<GameObject>(ResourcesMgr.Get_Prefab("EffectPrefabs/JiNeng/JiNengEffect_12"), StoryPlay.transform);
                        JiNengEffect_125.transform.position = Singleton<War_Data>.Instance.AnimationDataList[i].handleMBList[j].transform.position;
                        JiNengEffect_125.transform.localPosition += new Vector3(0, -20, 0);
                        Destroy(JiNengEffect_125, 1.8f);
                        yield return new WaitForSeconds(0.2f);
                    }
                    break;
                case AnimationType.Buff_Value_13:
                    // After 0.3 s, every chess in handleChessList is made active.
                    yield return new WaitForSeconds(0.3f);
                    for (int j = 0; j < Singleton<War_Data>.Instance.AnimationDataList[i].handleChessList.Count; j++)
                    {
                        Singleton<War_Data>.Instance.AnimationDataList[i].handleChessList[j].gameObject.SetActive(true);
                    }
                    break;
            }
            // The two times are added, and the wait is skipped when the sum is 0 or less. For
            // example, waitingtime 0.2 on an Attack entry gives 0.2 + 0.7 = 0.9 s.
            if (Singleton<War_Data>.Instance.AnimationDataList[i].waitingtime + waitTime > 0)
            {
                yield return new WaitForSeconds(Singleton<War_Data>.Instance.AnimationDataList[i].waitingtime + waitTime);
            }
        }
        ///判断新手指引
        bool isOK = false;
        // The novice guide runs only when the Newbie object is active and no beginning talk was
        // flagged. isOK becomes true only for the "LieZhuan_War" guide step, and that later skips
        // the isPKOver check. Otherwise the begin-talk flag is reset.
        if (Singleton<War_Data>.Instance.WP.Newbie.gameObject.activeSelf && !haveBeginTalk)
        {
            Singleton<War_Data>.Instance.WP.onNewBie(true);
            if (Global_Data.Instance.NowNewBie == "LieZhuan_War")
            {
                Debug.Log(2222222222);
                isOK = true;
            }
        }
        else
        {
            haveBeginTalk = false;
        }

        // The queue is cleared here, before any outcome checks. If ShowAni is restarted below, it
        // therefore plays only entries added after this point.
        Singleton<War_Data>.Instance.MapLock = false;
        Singleton<War_Data>.Instance.AnimationDataList.Clear();





        ////剧情模式
        if (Singleton<War_Data>.Instance.gameType == GameType.STORY_PLAY)
        {
            ///条件判断        
            bool isJeixsu = false;

            // A loss is found as soon as any condition reports GetSureLose, and the loop stops at
            // that first one. With an empty ConditionList, isJeixsu stays false.
            for (int i = 0; i < Singleton<War_Data>.Instance.ConditionList.Count; i++)
            {
                isJeixsu = Singleton<War_Data>.Instance.ConditionList[i].GetSureLose();
                if (isJeixsu)
                {
                    break;
                }
            }

            ///判断是否失败
            if (isJeixsu)
            {
                UIFrameWork.UIManager.instance.ShowUIasy("GameResults_Panel", delegate (string str)
                {
                    EventCenter.Broadcast<bool, bool>(eEventType.WIN_LOSE, false, false);
                }, "Main_Panel");
                yield break;
            }
            else
            {
                // A win needs every condition's GetFinish to be true; the loop stops at the first
                // false. With an empty ConditionList, isGaoSu stays true, so the level counts as
                // won.
                bool isGaoSu = true;
                ///判断是否胜利
                for (int i = 0; i < Singleton<War_Data>.Instance.ConditionList.Count; i++)
                {
                    isGaoSu = Singleton<War_Data>.Instance.ConditionList[i].GetFinish();
                    if (!isGaoSu)
                    {
                        break;
                    }

                }
                if (isGaoSu)
                {
                    // A pending finish talk is played first. FinishTalk is set to null before
                    // ShowAni restarts, so the next run that reaches a win shows the results panel
                    // instead.
                    if (FinishTalk != null)
                    {
                        FinishTalk.HaveTalk();
                        FinishTalk = null;
                        StartCoroutine(ShowAni());
                    }
                    else
                    {
                        Debug.Log("完成任务！！！");
                        GetFinishState();
                        UIFrameWork.UIManager.instance.ShowUIasy("GameResults_Panel", delegate (string str)
                        {

                            // Each pass overwrites isTouMianZhong, so it ends up holding only the
                            // last StoryConditionList entry's GetFinish result. It is false when
                            // the list is empty.
                            bool isTouMianZhong = false;
                            for (int i = 0; i < Singleton<War_Data>.Instance.StoryConditionList.Count; i++)
                            {
                                isTouMianZhong = Singleton<War_Data>.Instance.StoryConditionList[i].GetFinish();
                            }
                            EventCenter.Broadcast<bool, bool>(eEventType.WIN_LOSE, true, isTouMianZhong);

                        }, "Main_Panel");
                        yield break;
                    }
                }
                else
                {
                    // When the level is not yet won, it is lost once the step count is 0 or below
                    // and no double jump is available.
                    if (Singleton<War_Data>.Instance.NowStep <= 0 && !haveDoubleJumpWhenZero())
                    {
                        Debug.Log("步数用完了！！！");
                        UIFrameWork.UIManager.instance.ShowUIasy("GameResults_Panel", delegate (string str)
                        {
                            EventCenter.Broadcast<bool, bool>(eEventType.WIN_LOSE, false, false);
                        }, "Main_Panel");
                        yield break;
                    }
                }
            }
        }
        ///烈传模式
        else
        {
            // An open QiXi view with no QiXiMapButton set is closed before the turn logic runs.
            if (QiXiBG.activeSelf)
            {
                if (Singleton<War_Data>.Instance.QiXiMapButton == null)
                {
                    onQiXiClose();
                }
            }
            bool isOver = false;

            // isPKOver is not called when the LieZhuan_War novice step was just started.
            if (!isOK)
            {
                isOver = isPKOver();
            }


            if (!isOver)
            {
                // Player index 1 in LIEZHUAN_PLAY is driven by robotManager. Each robot action
                // waits 0.4 s first so the last animation can settle.
                if (Singleton<War_Data>.Instance.gameType == GameType.LIEZHUAN_PLAY && Singleton<War_Data>.Instance.PlayerIndex == 1)
                {
                    if (Singleton<War_Data>.Instance.Now_Player.Power <= 0)
                    {
                        // With no power left and QiXi open, the view closes and the turn passes
                        // only when no double jump is available. If a double jump is available,
                        // nothing happens here.
                        if (QiXiBG.activeSelf)
                        {
                            if (!haveDoubleJumpWhenZero())
                            {
                                onQiXiClose();
                                onPass();
                            }
                        }
                        else
                        {
                            // With no power and no QiXi, the turn passes unless a double jump is
                            // possible. In that case the robot tries one, and the turn passes if
                            // RobotDoubleJump returns false.
                            if (!haveDoubleJumpWhenZero())
                            {
                                onPass();
                            }
                            else
                            {
                                Debug.Log("机器人连跳！");
                                yield return new WaitForSeconds(0.4f);
                                if (!robotManager.RobotDoubleJump())
                                {
                                    onPass();
                                }
                            }
                        }
                    }
                    else
                    {

                        // With power left, the robot tries a double jump when one is available. If
                        // RobotDoubleJump returns false, or no double jump exists, it falls back
                        // to RobotMain.
                        if (haveDoubleJumpWhenZero())
                        {
                            Debug.Log("机器人连跳");
                            yield return new WaitForSeconds(0.4f);
                            if (!robotManager.RobotDoubleJump())
                            {
                                robotManager.RobotMain();
                            }
                        }
                        else
                        {
                            Debug.Log("机器人接管！");
                            yield return new WaitForSeconds(0.4f);
                            robotManager.RobotMain();
                        }

                    }
                }
                else
                {
                    // For any other player or mode, this only closes QiXi when power is out and no
                    // double jump remains. The turn is not passed here.
                    if (Singleton<War_Data>.Instance.Now_Player.Power <= 0)
                    {
                        if (QiXiBG.activeSelf)
                        {
                            if (!haveDoubleJumpWhenZero())
                            {
                                onQiXiClose();
                            }
                        }
                    }
                }
            }
        }
    }
}
/// <summary>
/// Plain holder for one effect's id, value, name, description and quality, with no logic of its
/// own.
/// </summary>
public class BuffAdd
{
    public int effectId;
    public float effectValue;
    public string name;
    public string des;
    public int quality;
}
