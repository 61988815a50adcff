/*
 * Plays the computer's turn by simulating tile clicks. RobotMain may first fire a randomly chosen
 * general's ready skill. Otherwise it wraps each eligible chess in a RobotChess, filters and ranks
 * their candidate paths, picks one chess (sometimes at random among similar ones) and clicks the
 * first tile of its best path. Now_RobotChess and RobotHandleIndex keep that choice and the
 * progress along its path, so RobotDoubleJump, called afterwards, clicks one further tile per call
 * until it returns false.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RobotManager : MonoBehaviour
{
    List<RobotChess> RobotChessList = new List<RobotChess>();
    /// <summary>
    /// Position in Now_RobotChess's best path of the tile last reached; reset to 0 by RobotMain.
    /// </summary>
    int RobotHandleIndex = 0;
    public int wujiangMoveIndex = 0;
    RobotChess Now_RobotChess;
    public void RobotMain()
    {
        // A pending skill blocks the turn; nothing happens until NowJineng is cleared.
        if (Singleton<War_Data>.Instance.WP.NowJineng != null)
            return;

        // Candidates are the current player's chess that carry no Buff_PK_ChessEffect_3.
        List<Chess> chessList = Singleton<War_Data>.Instance.ChessList.FindAll(a => a.myLord == Singleton<War_Data>.Instance.Now_Player && a.BuffList.FindAll(b => b.GetType() == typeof(Buff_PK_ChessEffect_3)).Count <= 0);

        RobotChessList.Clear();

        List<Chess> noSoldierList = chessList.FindAll(a => !a.isSoldier);



        if (noSoldierList.Count > 0)
        {
            Debug.Log("看看有没有技能");
            // Only one general, picked at random, is tried for a skill; a skill RobotCanUse
            // rejects is destroyed and NowJineng cleared so the move logic below can run.
            Chess chess = noSoldierList[UnityEngine.Random.Range(0, noSoldierList.Count)];
            if (chess.JiNengCDindex <= 0)
            {
                Singleton<War_Data>.Instance.WP.NowJineng = JiNengFactory.Create(chess.myJiNeng, chess);
                if (Singleton<War_Data>.Instance.WP.NowJineng.RobotCanUse())
                {
                    Debug.Log("机器人发动技能咯！");
                    Singleton<War_Data>.Instance.WP.NowJineng.RobotUseJiNeng();
                    return;
                }
                else
                {
                    if (Singleton<War_Data>.Instance.WP.NowJineng != null)
                    {
                        Debug.Log("销毁");
                        GameObject.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                        Singleton<War_Data>.Instance.WP.NowJineng = null;
                    }
                }
            }
        }

        for (int i = 0; i < chessList.Count; i++)
        {
            RobotChess robotChess = new RobotChess(chessList[i]);
            RobotChessList.Add(robotChess);
            robotChess.Begin();
        }

        //去掉已经占据的制高点

        for (int i = 0; i < RobotChessList.Count; i++)
        {
            RobotChess robot = RobotChessList[i];

            for (int j = 0; j < robot.WayDataList.Count; j++)
            {
                int lastIndex = robot.WayDataList[j].WayList.Count - 1;
                // Non-attack paths ending on a tile in MapAttackList are dropped; j-- keeps
                // RemoveAt from skipping the next element.
                if (lastIndex >= 0 && Singleton<War_Data>.Instance.MapAttackList.Contains(robot.WayDataList[j].WayList[lastIndex]) && robot.WayDataList[j].actionType != ActionType.Attack)
                {
                    robot.WayDataList.RemoveAt(j);
                    j--;
                }
            }

            //重新排序，权重大的在前面
            robot.WayDataList = robot.WayDataList.OrderByDescending(b => b.weight).ThenByDescending(c => c.actionType).ThenByDescending(c => c.FindTarget).ToList();

        }

        //过滤
        RobotChessList = RobotChessList.FindAll(a => a.WayDataList.Count > 0);

        //排序,权重大的排前面，其次看是否攻击行动，其次看能否攻击
        RobotChessList = RobotChessList.OrderByDescending(a => a.WayDataList[0].weight).ThenByDescending(b => b.WayDataList[0].actionType).ThenByDescending(c => c.WayDataList[0].FindTarget).ToList();

        // RobotChessList is ranked by each robot's best path (weight, then actionType, then
        // FindTarget, all descending); this takes the first whose best path has tiles.
        Now_RobotChess = RobotChessList.Find(a => a.WayDataList[0].WayList.Count > 0);

        //移动或攻击
        RobotHandleIndex = 0;
        // No usable path, or a best path starting on the chess's own tile, means staying put, so
        // the turn is passed.
        if (Now_RobotChess == null || Now_RobotChess.myChess.MB == Now_RobotChess.WayDataList[0].WayList[0])
        {
            //pass 以下是模拟点击pass按钮
            Singleton<War_Data>.Instance.WP.onPass();
            return;
        }

        // Same filter on the same ordered list, so lastList[0] is Now_RobotChess. With two or more
        // candidates, Random.Range(0, 3) == 0 gives a one-in-three chance of choosing randomly
        // among it and those whose best action type matches it.
        List<RobotChess> lastList = RobotChessList.FindAll(a => a.WayDataList[0].WayList.Count > 0);
        if (lastList.Count > 1 && UnityEngine.Random.Range(0, 3) == 0)
        {
            List<RobotChess> lastList2 = new List<RobotChess>();
            lastList2.Add(lastList[0]);
            for (int i = 1; i < lastList.Count; i++)
            {
                if (lastList[i].WayDataList[0].actionType == Now_RobotChess.WayDataList[0].actionType)
                {
                    lastList2.Add(lastList[i]);
                    Debug.Log("===" + lastList[i].myChess.NPC_Name.text);
                }
            }
            Debug.Log("相同的个数" + lastList2.Count);
            Now_RobotChess = lastList2[UnityEngine.Random.Range(0, lastList2.Count)];
            Debug.Log(Now_RobotChess.WayDataList[0].actionType + "===" + Now_RobotChess.myChess.MB.Id + "===" + Now_RobotChess.WayDataList[0].WayList[0].Id);
            // The current tile becomes Last_MapButton and Now_MapButton is cleared before clicking
            // the first path tile; RobotHandleIndex is already 0, so RobotDoubleJump continues
            // from WayList[0].
            Singleton<War_Data>.Instance.Now_Player.Last_MapButton = Now_RobotChess.myChess.MB;
            Singleton<War_Data>.Instance.Now_Player.Now_MapButton = null;
            if (Now_RobotChess.myChess.isSoldier)
            {
                // Soldier moves lower wujiangMoveIndex and general moves raise it, keeping a
                // running balance of the two.
                wujiangMoveIndex--;
            }
            else
            {
                wujiangMoveIndex++;
            }
            Now_RobotChess.WayDataList[0].WayList[0].OnPointerClick(null);
            return;
        }



        // Deterministic branch: the top-ranked robot makes the same first click.
        Debug.Log(Now_RobotChess.WayDataList[0].actionType + "===" + Now_RobotChess.myChess.MB.Id + "===" + Now_RobotChess.WayDataList[0].WayList[0].Id);
        Singleton<War_Data>.Instance.Now_Player.Last_MapButton = Now_RobotChess.myChess.MB;
        Singleton<War_Data>.Instance.Now_Player.Now_MapButton = null;
        if (Now_RobotChess.myChess.isSoldier)
        {
            wujiangMoveIndex--;
        }
        else
        {
            wujiangMoveIndex++;
        }
        Now_RobotChess.WayDataList[0].WayList[0].OnPointerClick(null);
    }







    /// <summary>
    /// 移动走第二步
    /// </summary>
    public bool RobotDoubleJump()
    {
        // One tile per call along the best path. Example, path [A, B, C]: RobotMain clicked A with
        // index 0; calls click B then C, returning true; the next finds 2 + 1 >= 3 and returns
        // false.
        Debug.Log("進來走");
        // Path exhausted: logs the top two candidate paths for inspection and stops.
        if (RobotHandleIndex + 1 >= Now_RobotChess.WayDataList[0].WayList.Count)
        {
            if (Now_RobotChess.WayDataList.Count > 1)
            {
                string path = "";
                for (int i = 0; i < Now_RobotChess.WayDataList[0].WayList.Count; i++)
                {
                    path += "-" + Now_RobotChess.WayDataList[0].WayList[i].Id;
                }
                Debug.Log(Now_RobotChess.myChess.NPC_Name.text + "   " + Now_RobotChess.WayDataList[0].actionType + "   " + path + "    " + Now_RobotChess.WayDataList[0].weight);
                path = "";
                for (int i = 0; i < Now_RobotChess.WayDataList[1].WayList.Count; i++)
                {
                    path += "-" + Now_RobotChess.WayDataList[1].WayList[i].Id;
                }
                Debug.Log(Now_RobotChess.myChess.NPC_Name.text + "   " + Now_RobotChess.WayDataList[1].actionType + "   " + path + "    " + Now_RobotChess.WayDataList[1].weight);
            }

            Debug.Log("走完");

            return false;

        }

        // Stops if the chess already stands on the next planned tile.
        if (Now_RobotChess.myChess.MB == Now_RobotChess.WayDataList[0].WayList[RobotHandleIndex + 1])
        {
            Debug.Log("走完");
            return false;
        }

        // Stops on a tile holding Buff_PK_MapEffect_4; its log message calls it a portal and asks
        // for the path to be recomputed.
        if (Now_RobotChess.myChess.MB.BuffList.Count > 0)
        {
            for (int i = 0; i < Now_RobotChess.myChess.MB.BuffList.Count; i++)
            {
                if (typeof(Buff_PK_MapEffect_4) == Now_RobotChess.myChess.MB.BuffList[i].GetType())
                {
                    Debug.Log("踩到传送门了，重新计算");
                    return false;
                }
            }
        }

        string debugString = Now_RobotChess.myChess.MB.Id + "===" + Now_RobotChess.myChess.NPC_Name.text;
        for (int i = 0; i < Now_RobotChess.WayDataList[0].WayList.Count; i++)
        {
            debugString += "=" + Now_RobotChess.WayDataList[0].WayList[i].Id;
        }

        Debug.Log("繼續走" + debugString);
        // Records the tile being left, clicks the next one, then advances the index so the next
        // call continues from there.
        Singleton<War_Data>.Instance.Now_Player.Last_MapButton = Now_RobotChess.WayDataList[0].WayList[RobotHandleIndex];
        Singleton<War_Data>.Instance.Now_Player.Now_MapButton = null;
        Now_RobotChess.WayDataList[0].WayList[RobotHandleIndex + 1].OnPointerClick(null);
        RobotHandleIndex++;
        return true;
    }

}
