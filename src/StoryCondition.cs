/*
 * Story-mode conditions share an id, a display string and an isFinish flag. initStoryCondition
 * parses a config string, and GetFinish is polled against War_Data. StoryCondition_1 and _2 keep
 * isFinish once it is reached and shake WP.Gua with DOTween. StoryCondition_3 and _4 recompute it
 * on each call from MoveDictionary and report true while the move count stays below a limit.
 * GetIndex on _1, _3 and _4 returns a progress number for display.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public abstract class StoryCondition
{
    public int id;
    public string StoryConditionInfo;
    public bool isFinish = false;
    /// <summary>
    /// The base versions return false and parse nothing, so each subclass overrides them.
    /// </summary>
    public virtual bool GetFinish()
    {
        return false;
    }
    public virtual void initStoryCondition(string data)
    {
    }
}

public class StoryCondition_1 : StoryCondition
{
    public int who;
    public int killwho;
    public int killNum;
    public override bool GetFinish()
    {
        // Once set, the flag is returned at once, so the shake is not repeated.
        if (isFinish)
        {
            return isFinish;
        }
        if (Singleton<War_Data>.Instance.KillerDictionary.ContainsKey(who) && Singleton<War_Data>.Instance.KillerDictionary[who].ContainsKey(killwho) && Singleton<War_Data>.Instance.KillerDictionary[who][killwho] >= killNum)
        {
            // DOTween shake for 1 second, with strength 1, vibrato 10, randomness 90, no snapping
            // and a fade-out.
            Singleton<War_Data>.Instance.WP.Gua.transform.DOShakePosition(1f, 1f, 10,90,false,true);
            isFinish = true;
        }

        return isFinish;
    }
    /// <summary>
    /// Current kill count of killwho by who, or 0 before the first such kill.
    /// </summary>
    public int GetIndex()
    {
        
        if (Singleton<War_Data>.Instance.KillerDictionary.ContainsKey(who) && Singleton<War_Data>.Instance.KillerDictionary[who].ContainsKey(killwho))
        {
            return Singleton<War_Data>.Instance.KillerDictionary[who][killwho];
        }
        return 0;
    }
    public override void initStoryCondition(string data)
    {
        Debug.Log(data);
        // Format is "who>killwho-killNum", so "2>9-3" means Id 2 must kill Id 9 three times.
        string[] tmp = data.Split('>');
        who = int.Parse(tmp[0]);
        string[] tmp1 = tmp[1].Split('-');
        killwho = int.Parse(tmp1[0]);
        killNum = int.Parse(tmp1[1]);
    }

}
public class StoryCondition_2 : StoryCondition
{
    public int who1;
    public int who2;
    public override bool GetFinish()
    {
        if (isFinish)
        {
            return isFinish;
        }
        // Finished when the current player's Now_MapButton holds who1 and who2 is on an UP, Down,
        // Left or Right neighbour. The else-if branch covers the reverse, so the order of the pair
        // does not matter.
        if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton !=null&& Singleton<War_Data>.Instance.Now_Player.Now_MapButton.HaveChess() && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.Id == who1)
        {
            if((Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP!=null&& Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP.HaveChess()&&Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP.chess.Id==who2)||
                (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down.HaveChess() && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down.chess.Id == who2)||
                (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left.HaveChess() && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left.chess.Id == who2)||
                (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right.HaveChess() && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right.chess.Id == who2))
            {
                Singleton<War_Data>.Instance.WP.Gua.transform.DOShakePosition(1f, 1f, 10, 90, false, true);
                isFinish = true;
            }
        }else if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.HaveChess() && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.Id == who2)
        {
            if ((Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP.HaveChess() && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP.chess.Id == who1) ||
               (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down.HaveChess() && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down.chess.Id == who1) ||
               (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left.HaveChess() && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left.chess.Id == who1) ||
               (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right.HaveChess() && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right.chess.Id == who1))
            {
                Singleton<War_Data>.Instance.WP.Gua.transform.DOShakePosition(1f, 1f, 10, 90, false, true);
                isFinish = true;
            }
        }
        return isFinish;
    }

    public override void initStoryCondition(string data)
    {
        // "4-6" sets who1 to 4 and who2 to 6.
        string[] tmp = data.Split('-');
        who1 = int.Parse(tmp[0]);
        who2 = int.Parse(tmp[1]);
    }

}
public class StoryCondition_3 : StoryCondition
{//移动步数后失败
    public int moveIndex = 0;
    public int movewho = 0;
    public override bool GetFinish()
    {
        // The result is recomputed on each call. It is true while movewho has moved fewer than
        // moveIndex times, and also before its first move. With a limit of 5, four moves give true
        // and five give false.
        if (Singleton<War_Data>.Instance.MoveDictionary.ContainsKey(movewho))
        {
            if (Singleton<War_Data>.Instance.MoveDictionary[movewho] >= moveIndex)
            {//步数用完
                isFinish = false;
            }
            else
            {
                isFinish = true;
            }
        }
        else
        {
            isFinish = true;
        }
        return isFinish;
    }
    /// <summary>
    /// Moves left for movewho, clamped at 0; the full limit before its first move.
    /// </summary>
    public int GetIndex()
    {

        if (Singleton<War_Data>.Instance.MoveDictionary.ContainsKey(movewho))
        {
            int tmp=moveIndex - Singleton<War_Data>.Instance.MoveDictionary[movewho];
            if (tmp<=0)
            {
                return 0;
            }
            return tmp;
        }
        return moveIndex;
    }

    public override void initStoryCondition(string data)
    {
        // Format is "movewho-moveIndex", e.g. "3-5".
        string[] tmp = data.Split('-');
        movewho = int.Parse(tmp[0]);
        moveIndex = int.Parse(tmp[1]);
    }
}

public class StoryCondition_4 : StoryCondition
{//移动总步数后失败
    public int moveIndex = 0;
    public override bool GetFinish()
    {
        int _movecout = 0;
        // Adds up the moves of every piece in MoveDictionary. With a limit of 10 and moves {1: 4,
        // 2: 5}, the total is 9 and the result is true; one more move makes it false.
        foreach (KeyValuePair<int, int> kv in Singleton<War_Data>.Instance.MoveDictionary)
        {
            _movecout += kv.Value;
        }
        Debug.Log(_movecout + "====" + moveIndex);
        if (_movecout < moveIndex)
        {//步数用完
            isFinish = true;
        }
        else
        {
            isFinish = false;
        }
        return isFinish;
    }

    public int GetIndex()
    {
        int _movecout = 0;
        foreach (KeyValuePair<int, int> kv in Singleton<War_Data>.Instance.MoveDictionary)
        {
            _movecout += kv.Value;
        }
        // Moves left overall, clamped at 0.
        int tmp = moveIndex - _movecout;
        if (tmp <= 0)
        {
            return 0;
        }
        return tmp;
    }
    public override void initStoryCondition(string data)
    {
        // The data is one whole number: the move limit for all pieces together.
        moveIndex = int.Parse(data);
    }

}
