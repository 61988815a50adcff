/*
 * On death with the configured dietype, checks whether this piece's Id is already recorded under a
 * bekillId entry of War_Data.KillerDictionary. If so, it kills every board piece of each killId
 * and adds those kills to that entry.
 */
using System.Collections.Generic;
using UnityEngine;
using buff;

///死亡时xx棋子砍杀
public class Buff_Value_7 : Buff
{
    public List<int> bekillId=new List<int>();
    public List<int> killId=new List<int>();
    public int dietype;
    public override void Destroy(int DieType)
    {
        if (DieType==dietype)
        {
            for (int i = 0; i < bekillId.Count; i++)
            {
              // Only the first bekillId whose entry lists this piece's Id acts; the return below
              // ends the loop.
              if (Singleton<War_Data>.Instance.KillerDictionary.ContainsKey(bekillId[i])&&Singleton<War_Data>.Instance.KillerDictionary[bekillId[i]].ContainsKey(chess.Id))
            {
                Debug.Log("全面砍杀！");
                for (int j = 0; j < killId.Count; j++)
                {
                    List<Chess> cs=Singleton<War_Data>.Instance.ChessList.FindAll((a) => a.Id == killId[j]);
                    for (int n = 0; n < cs.Count; n++)
                    {
                        cs[n].Die(1);
                    } 
                    // Adds the number just killed, or starts the entry at that number. With two
                    // id-5 pieces, the count for 5 grows by 2; it grows by 0 when none existed.
                    if (Singleton<War_Data>.Instance.KillerDictionary[bekillId[i]].ContainsKey(killId[j]))
                    {
                        Singleton<War_Data>.Instance.KillerDictionary[bekillId[i]][killId[j]]+=cs.Count;
                    }else
                    {
                        Singleton<War_Data>.Instance.KillerDictionary[bekillId[i]].Add(killId[j],cs.Count);
                    }
                }
                AnimationData ad=new AnimationData();
                ad.AT=AnimationType.AttackKan;
                Singleton<War_Data>.Instance.AnimationDataList.Add(ad);
                return ;
            }  
            }
        }
    }

    public override void initBuff(string data)
    {
        // Format "bekillId-k1.k2...": "3-5.6" gives bekillId [3] and killId [5, 6].
        string[] dataStr=data.Split('-');
        bekillId.Add(int.Parse(dataStr[0]));
        string[] dataStr2=dataStr[1].Split('.');
        for (int i = 0; i < dataStr2.Length; i++)
        {
            killId.Add(int.Parse(dataStr2[i]));
        }
    }
}
