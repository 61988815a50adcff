/*
 * Spawns one createId piece on a random free tile per update, while a trigger counter stays below
 * the remaining steps divided by haveNum.
 */
using UnityEngine;
using buff;
using Random=UnityEngine.Random;

///在空的MB随机xx回合生成棋子
public class Buff_Value_14 : Buff
{

    public int haveNum;
    int index=0;
    public int createId;
    public override int UpdataSelf(bool isCanJump=true)
    {
        // This is integer division: with NowStepMax 20, NowStep 8 and haveNum 4, the limit is 12/4
        // = 3, so up to three triggers pass while that holds; the limit moves as NowStep moves.
        if (index<(Singleton<War_Data>.Instance.NowStepMax-Singleton<War_Data>.Instance.NowStep)/haveNum)
        {
            // The counter advances before the tile search, so a trigger that finds no tile still
            // uses one up.
            index++;
            Debug.Log("触发生成！！");
            int NowIndex=Random.Range(0,Singleton<War_Data>.Instance.Map_ButtonList.Count);
            int Tried=0;
            // Skips occupied tiles, the tile under attack and tiles whose map type value is 3. If
            // every tile is excluded, nothing is spawned.
            while (Tried<Singleton<War_Data>.Instance.Map_ButtonList.Count&&(Singleton<War_Data>.Instance.Map_ButtonList[NowIndex].HaveChess()||Singleton<War_Data>.Instance.Map_ButtonList[NowIndex]==Singleton<War_Data>.Instance.Now_Player.BeAttack_MapButton
            ||Singleton<War_Data>.Instance.Map_Data_ByType[Singleton<War_Data>.Instance.Map_Type][NowIndex]==3))
            {
                NowIndex=(NowIndex+1)%Singleton<War_Data>.Instance.Map_ButtonList.Count;
                Tried++;
            }
            if (Tried==Singleton<War_Data>.Instance.Map_ButtonList.Count)
            {
                return 0;
            }
             Singleton<War_Data>.Instance.WP.CreateOneChess(createId,Singleton<War_Data>.Instance.Map_ButtonList[NowIndex]);
             // Returns 1 for a spawned piece and 0 otherwise.
             return 1;
               
        }
        return 0;
    }

    public override void initBuff(string data)
    {
       haveNum=int.Parse(data);
    }
}
