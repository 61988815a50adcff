/*
 * Changes the owning piece into createId after it has attacked pieces of killwho killnum times,
 * showing the running count in the text of buff_effect's first child.
 */
using UnityEngine;
using buff;
using UnityEngine.UI;
///需要亲自砍杀xx只棋子方可变换
public class Buff_Value_15 : Buff
{
    public int killnum;
    int killindex=0;
    public int killwho;
    public int createId;
    public override void AttackChess(int attackid)
    {
        if (attackid==killwho)
        {
            killindex++;
            // The counter badge stays hidden until the first counted attack.
            if (killindex==1)
            {
                 buff_effect.gameObject.SetActive(true);
                buff_effect.GetChild(0).GetComponent<Text>().text="1";
            }else
            {
                buff_effect.GetChild(0).GetComponent<Text>().text=killindex.ToString();
            }
        }
        // This is checked on every call, not only on matching ones, so once the count is reached
        // each later attack queues another change.
        if (killindex>=killnum)
        {
             Debug.Log("触发变换！！！");
            Map_Button mb=chess.MB;
            AnimationData ad=new AnimationData();
            ad.AT= AnimationType.ChangeChess;
            ad.CreateChessId=createId;
            ad.CreateChessBackId=0;
            ad.handleMBList.Add(mb);
            Singleton<War_Data>.Instance.AnimationDataList.Add(ad);       
        }
    }

    public override void initBuff(string data)
    {
        // Format "killwho^killnum-createId", e.g. "12^3-40".
        string[] dataStr=data.Split('-');
        string[] dataStr2=dataStr[0].Split('^');
        killwho=int.Parse(dataStr2[0]);
        killnum=int.Parse(dataStr2[1]);
        createId=int.Parse(dataStr[1]);
    }
}
