/*
 * Tops up pieces of createId on random free tiles once their count on the board has fallen to
 * haveNum or below. UpdataSelf counts matching pieces in War_Data.ChessList and places the missing
 * ones through WP.CreateOneChess. It hides them and hands them to one queued AnimationData, so the
 * animation step can reveal them; initBuff supplies the two limits.
 */
using UnityEngine;
using buff;
using Random=UnityEngine.Random;

///MB上有N个xx的time后生成M个xx
public class Buff_Value_13 : Buff
{

    public int haveNum;
    public int createNum;
    public int createId;
    public override int UpdataSelf(bool isCanJump=true)
    {
        int n=Singleton<War_Data>.Instance.ChessList.FindAll((a) => a.Id == createId).Count;
        if (n<=haveNum)
        {
            AnimationData ad=new AnimationData();
            ad.AT=AnimationType.Buff_Value_13;
            ad.waitingtime=0;
            // Creates createNum minus the current count, so the total reaches createNum. For
            // example, with haveNum 2, createNum 5 and one piece present, four are made.
            for (int i = 0; i < createNum-n; i++)
            {
                int NowIndex=Random.Range(0,Singleton<War_Data>.Instance.Map_ButtonList.Count);
                int Tried=0;
                // Walks forward and wraps around until it finds a tile that is empty and is not
                // the one under attack. If no such tile exists, no more pieces are made.
                while (Tried<Singleton<War_Data>.Instance.Map_ButtonList.Count&&(Singleton<War_Data>.Instance.Map_ButtonList[NowIndex].HaveChess()||Singleton<War_Data>.Instance.Map_ButtonList[NowIndex]==Singleton<War_Data>.Instance.Now_Player.BeAttack_MapButton))
                {
                    NowIndex=(NowIndex+1)%Singleton<War_Data>.Instance.Map_ButtonList.Count;
                    Tried++;
                }
                if (Tried==Singleton<War_Data>.Instance.Map_ButtonList.Count)
                {
                    break;
                }
                ad.handleChessList.Add(Singleton<War_Data>.Instance.WP.CreateOneChess(createId,Singleton<War_Data>.Instance.Map_ButtonList[NowIndex]));
                    
            }

            // New pieces start hidden; the Buff_Value_13 animation entry carries them in
            // handleChessList.
            for (int i = 0; i < ad.handleChessList.Count; i++)
            {
                ad.handleChessList[i].gameObject.SetActive(false);                   
            }

            Singleton<War_Data>.Instance.AnimationDataList.Add(ad);
            // Returns createNum even when the loop stopped early for lack of free tiles.
            return createNum;
        }

        return 0;
    }

    public override void initBuff(string data)
    {
        // data holds haveNum and createNum separated by '^', e.g. "2^5".
        string[] dataStr=data.Split('^');
        haveNum=int.Parse(dataStr[0]);
        createNum=int.Parse(dataStr[1]);
    }
}
