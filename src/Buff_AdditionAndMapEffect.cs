/*
 * Implements the concrete buffs. One buff restricts a piece's direction, another replaces its
 * piece with a new one on update, and a set of map-tile effects fire when a piece enters a tile
 * (InChess), leaves it (OutChess) or is already on it (HaveChess). The tile effects read and
 * change shared state in Singleton<War_Data>: the current player's Last_MapButton and
 * Now_MapButton, NowStep, the double-jump fields and Map_ButtonList. Visible results are queued as
 * AnimationData entries in AnimationDataList rather than played here. Pieces are removed through
 * Chess.Die or the WP helpers. Direction tests compare the world positions of the previous and
 * current tiles, so both must already be set for the move in question.
 */
using UnityEngine;
using UnityEngine.UI;
using UIFrameWork;
using System.Collections.Generic;

#region Buff
//此Buff無法在Unity添加，節省佔用空間
/// <summary>
/// 增益-指向性.根據地形方向移動
/// 0左，1右，2下，3上
/// </summary>
public class Buff_Addition_1 : Buff
{
    /// <summary>
    /// 方向.0左，1右，2下，3上
    /// </summary>
    public int Direction;

    /// <summary>
    /// 移動的時候調用的方法
    /// 只有移動的時候可以觸發
    /// </summary>
    /// <returns>
    /// true為可以移動刪除Buff
    /// false為不可移動
    /// </returns>
    public override bool CanMoveChess()
    {
        // A move passes when it goes toward Direction. For 0, the previous tile lies to the right,
        // so x decreases. For 1, x increases. For 2, y decreases. For 3, y increases. For example,
        // Direction 1 with Last x=2 and Now x=3 passes, while the opposite move falls through to
        // the tip.
        if (Direction == 0 && Singleton<War_Data>.Instance.Now_Player.Last_MapButton.transform.position.x > Singleton<War_Data>.Instance.Now_Player.Now_MapButton.transform.position.x)
        {
            // A successful move consumes the buff, so the restriction lasts for one move only.
            chess.BuffList.Remove(this);
            return true;
        }
        if (Direction == 1 && Singleton<War_Data>.Instance.Now_Player.Last_MapButton.transform.position.x < Singleton<War_Data>.Instance.Now_Player.Now_MapButton.transform.position.x)
        {
            chess.BuffList.Remove(this);
            return true;
        }
        if (Direction == 2 && Singleton<War_Data>.Instance.Now_Player.Last_MapButton.transform.position.y > Singleton<War_Data>.Instance.Now_Player.Now_MapButton.transform.position.y)
        {
            chess.BuffList.Remove(this);
            return true;
        }
        if (Direction == 3 && Singleton<War_Data>.Instance.Now_Player.Last_MapButton.transform.position.y < Singleton<War_Data>.Instance.Now_Player.Now_MapButton.transform.position.y)
        {
            chess.BuffList.Remove(this);
            return true;
        }
        // Reached when none of the four tests matched, including when Direction holds a value
        // outside 0 to 3.
        UIManager.instance.ShowTips("棋子只能往地形方向移動");
        return false;
    }

    /// <summary>
    /// 跳躍的時候調用的方法
    /// 只有跳躍的時候可以觸發
    /// </summary>
    /// <returns>
    /// true為可以跳躍刪除Buff
    /// false為不可跳躍
    /// </returns>
    public override bool CanJumpChess(Map_Button MiddleButton)
    {
        // These are the same four tests as in CanMoveChess. MiddleButton is not consulted; only
        // the start and end tiles decide.
        if (Direction == 0 && Singleton<War_Data>.Instance.Now_Player.Last_MapButton.transform.position.x > Singleton<War_Data>.Instance.Now_Player.Now_MapButton.transform.position.x)
        {
            chess.BuffList.Remove(this);
            return true;
        }
        if (Direction == 1 && Singleton<War_Data>.Instance.Now_Player.Last_MapButton.transform.position.x < Singleton<War_Data>.Instance.Now_Player.Now_MapButton.transform.position.x)
        {
            chess.BuffList.Remove(this);
            return true;
        }
        if (Direction == 2 && Singleton<War_Data>.Instance.Now_Player.Last_MapButton.transform.position.y > Singleton<War_Data>.Instance.Now_Player.Now_MapButton.transform.position.y)
        {
            chess.BuffList.Remove(this);
            return true;
        }
        if (Direction == 3 && Singleton<War_Data>.Instance.Now_Player.Last_MapButton.transform.position.y < Singleton<War_Data>.Instance.Now_Player.Now_MapButton.transform.position.y)
        {
            chess.BuffList.Remove(this);
            return true;
        }
        UIManager.instance.ShowTips("棋子只能往地形方向跳躍");
        return false;
    }
}

/// <summary>
/// 增益-改變棋子效果
/// </summary>
public class Buff_Addition_2 : Buff
{
    public int CreateChessId;
    /// <summary>
    /// 更新方法
    /// 每輪更新會調用一次
    /// </summary>
    /// <param name="isCanJump">是否可以跳躍，但是棋子不移動也會觸發這個方法</param>
    /// <returns>
    /// 1為生命加一
    /// -1為生命減一
    /// 0為不加不減
    /// </returns>
    public override int UpdataSelf(bool isCanJump = true)
    {
        // When isCanJump is true, the piece carrying this buff is destroyed and a piece of type
        // CreateChessId is created on MB, so MB must be the piece's tile. When it is false,
        // nothing changes and 0 is returned.
        if (isCanJump)
        {
            Singleton<War_Data>.Instance.WP.DestroyOneChess(chess);
            Singleton<War_Data>.Instance.WP.CreateOneChess(CreateChessId, MB);
            return -1;
        }
        return 0;
    }
}
#endregion


#region 地圖陷阱
//==========無法在Unity添加，節省佔用空間===========
// ============地圖帶有的Buff==========開始==========
/// <summary>
/// 地圖效果-傳送法陣
/// 棋子進入此地形傳送至另一個傳送法陣
/// </summary>
public class Buff_MapEffect_1 : Buff
{
    /// <summary>
    /// 棋子進入的方法
    /// </summary>
    public override void InChess()
    {
        // Candidate targets are all other tiles that carry at least one buff. Excluding MB keeps a
        // portal from sending a piece onto its own tile.
        List<Map_Button> tiles = Singleton<War_Data>.Instance.Map_ButtonList.FindAll(a => a.BuffList.Count > 0 && a != MB);
        for (int i = 0; i < tiles.Count; i++)
        {
            for (int j = 0; j < tiles[i].BuffList.Count; j++)
            {
                Debug.Log(tiles[i].BuffList[j].GetType());
                // This is an exact type match, so only Buff_MapEffect_1 itself counts as a
                // destination portal.
                if (tiles[i].BuffList[j].GetType() == typeof(Buff_MapEffect_1))
                {
                    // Only the first portal found is tried. If it is occupied, the return below
                    // still ends the search and the piece stays where it is.
                    if (!tiles[i].HaveChess())
                    {
                        Debug.Log("传送！！！");
                        // Link the target tile and the piece in both directions, then empty the
                        // source tile. The target then becomes the player's current tile, so later
                        // direction checks start from it.
                        tiles[i].chess = MB.chess;
                        tiles[i].chess.MB = tiles[i];
                        MB.chess = null;
                        Singleton<War_Data>.Instance.Now_Player.Now_MapButton = tiles[i];

                        // Only the model changes above; the visual move is queued as a Transfer
                        // animation with no waiting time.
                        AnimationData ad = new AnimationData(); 
                        ad.AT = AnimationType.Transfer;
                        ad.waitingtime = 0;
                        ad.handleChess = tiles[i].chess;
                        ad.handleTo = tiles[i].transform.position;
                        Singleton<War_Data>.Instance.AnimationDataList.Add(ad);
                    }
                    return;
                }
            }
        }
    }


    /// <summary>
    /// 棋子遠離方法
    /// </summary>
    public override void OutChess()
    {
        // Hides the piece's map_buff indicator only when the tile exists and still holds a piece.
        if (MB != null && MB.HaveChess())
        {
            MB.chess.map_buff.gameObject.SetActive(false);
        }
    }

    public override void HaveChess()
    {
    }
}
//下一個Buff
/// <summary>
/// 地圖效果-棋子進入時中斷連跳，離開時步數減一
/// </summary>
public class Buff_MapEffect_2 : Buff
{
    /// <summary>
    /// 棋子遠離方法
    /// </summary>
    public override void OutChess()
    {
        // Leaving this tile always takes one from War_Data.NowStep, whether or not a piece is
        // still on MB.
        Singleton<War_Data>.Instance.NowStep--;
        if (MB != null && MB.HaveChess())
        {
            MB.chess.map_buff.gameObject.SetActive(false);
        }
    }

    public override void InChess()
    {
        // Entering the tile clears all of the current player's double-jump state, ending any jump
        // chain in progress.
        Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess = null;
        Singleton<War_Data>.Instance.Now_Player.DoubleJump = 0;
        Singleton<War_Data>.Instance.Now_Player.DoubleJumpAttack = 0;
    }

    public override void HaveChess()
    {
    }
}
//下一個Buff
/// <summary>
/// 地圖效果-爆炸，消滅所有Buff_MapEffect_4所在格上的棋子
/// </summary>
public class Buff_MapEffect_3 : Buff
{
    public override void InChess()
    {
        Debug.Log("爆炸啦！！！");
        //更具開放格找Buff_4
        List<Map_Button> tiles = Singleton<War_Data>.Instance.Map_ButtonList.FindAll(a => a.Id > 0);
        // A single animation entry collects every tile whose piece is destroyed. Its 1-second
        // waiting time lets earlier animations finish first.
        AnimationData ad = new AnimationData();
        ad.AT = AnimationType.Buff_MapEffect_3;
        ad.waitingtime = 1f;
        for (int i = 0; i < tiles.Count; i++)
        {
            for (int j = 0; j < tiles[i].BuffList.Count; j++)
            {
                if (tiles[i].BuffList[j].GetType() == typeof(Buff_MapEffect_4))
                {
                    // A target tile without a piece is skipped and not animated. In both cases the
                    // inner loop stops at the first Buff_MapEffect_4 on that tile.
                    if (!tiles[i].HaveChess()) break;
                    tiles[i].chess.Die(1);
                    ad.handleMBList.Add(tiles[i]);
                    break;
                }
            }
        }
        // The explosion animation is queued only when at least one piece was destroyed.
        if (ad.handleMBList.Count > 0)
            Singleton<War_Data>.Instance.AnimationDataList.Add(ad);
    }


    /// <summary>
    /// 棋子遠離方法
    /// </summary>
    public override void OutChess()
    {
        if (MB != null && MB.HaveChess())
        {
            MB.chess.map_buff.gameObject.SetActive(false);
        }
    }
    public override void HaveChess()
    {
    }
}
//下一個Buff
/// <summary>
/// 地圖效果-爆炸目標，由Buff_MapEffect_3觸發
/// </summary>
public class Buff_MapEffect_4 : Buff
{
    public override void InChess()
    {
    }

    /// <summary>
    /// 棋子遠離方法
    /// </summary>
    public override void OutChess()
    {
        if (MB != null && MB.HaveChess())
        {
            MB.chess.map_buff.gameObject.SetActive(false);
        }
    }
    public override void HaveChess()
    {
    }
}
//下一個Buff
/// <summary>
/// 火烧直线。沿移動方向消滅直线上的所有棋子。
/// </summary>
public class Buff_MapEffect_5 : Buff
{
    /// <summary>
    /// 执行的棋子序号。0为没有特殊要求。
    /// </summary>
    public int WhoCan;
    /// <summary>
    /// 棋子進入的方法
    /// </summary>
    public override void InChess()
    {
        Debug.Log("火烧直线！");
        // When WhoCan is nonzero, only the piece with that Id triggers the fire; 0 lets any piece
        // trigger it. MB.chess is read here, so a piece must be on MB.
        if (WhoCan != 0 && MB.chess.Id != WhoCan)
        {
            return;
        }
        AnimationData ad = new AnimationData();
        ad.AT = AnimationType.Buff_MapEffect_5;
        ad.waitingtime = 0f;
        // The fire direction is taken from where the piece came from. If the previous tile has a
        // greater x, the piece moved left, so the line runs left from MB; the other branches work
        // the same way. For example, Last x=5 and MB x=4 walks MB.Left, then its Left, and so on
        // until a null neighbour. Because x is tested before y, a diagonal arrival counts as
        // horizontal.
        if (Singleton<War_Data>.Instance.Now_Player.Last_MapButton.transform.position.x > MB.transform.position.x)
        {
            for (Map_Button MB_Temp = MB.Left; MB_Temp != null; MB_Temp = MB_Temp.Left)
            {
                if (MB_Temp.HaveChess())
                {
                    MB_Temp.chess.Die(1);
                }
                // Every tile on the line is animated, whether empty or not. MB itself is not part
                // of the line.
                ad.handleMBList.Add(MB_Temp);
            }
        }
        else if (Singleton<War_Data>.Instance.Now_Player.Last_MapButton.transform.position.x < MB.transform.position.x)
        {
            for (Map_Button MB_Temp = MB.Right; MB_Temp != null; MB_Temp = MB_Temp.Right)
            {
                if (MB_Temp.HaveChess())
                {
                    MB_Temp.chess.Die(1);
                }
                ad.handleMBList.Add(MB_Temp);
            }
        }
        else if (Singleton<War_Data>.Instance.Now_Player.Last_MapButton.transform.position.y > MB.transform.position.y)
        {
            for (Map_Button MB_Temp = MB.Down; MB_Temp != null; MB_Temp = MB_Temp.Down)
            {
                if (MB_Temp.HaveChess())
                {
                    MB_Temp.chess.Die(1);
                }
                ad.handleMBList.Add(MB_Temp);
            }
        }
        else if (Singleton<War_Data>.Instance.Now_Player.Last_MapButton.transform.position.y < MB.transform.position.y)
        {
            for (Map_Button MB_Temp = MB.UP; MB_Temp != null; MB_Temp = MB_Temp.UP)
            {
                if (MB_Temp.HaveChess())
                {
                    MB_Temp.chess.Die(1);
                }
                ad.handleMBList.Add(MB_Temp);
            }
        }
        // Nothing is queued when the previous tile has the same position as MB or when MB has no
        // neighbour in the chosen direction.
        if (ad.handleMBList.Count > 0)
        {
            Singleton<War_Data>.Instance.AnimationDataList.Add(ad);
        }
    }


    /// <summary>
    /// 棋子遠離方法
    /// </summary>
    public override void OutChess()
    {
        if (MB != null && MB.HaveChess())
        {
            MB.chess.map_buff.gameObject.SetActive(false);
        }
    }
    public override void HaveChess()
    {
    }
}
//下一個Buff
/// <summary>
/// 地圖效果-強制某方向移動。
/// 方向值1:上;2:下;3:左;4:右
/// </summary>
public class Buff_MapEffect_6 : Buff
{
    /// <summary>
    /// 強制某方向移動的方向。
    /// </summary>
    public int Direction = 1;//default

    /// <summary>
    /// 執行的棋子序號。0為沒有特殊要求。
    /// </summary>
    public int WhoCan;
    /// <summary>
    /// 棋子進入的方法
    /// </summary>
    public override void InChess()
    {
        // Copies the tile's own marker (its colour, child rotation and child sprite) from
        // buff_effect onto the piece's map_buff, so the piece shows the marker. buff_effect must
        // be set for this to work.
        if (MB != null && MB.HaveChess())
        {
            MB.chess.map_buff.gameObject.SetActive(true);
            MB.chess.map_buff.transform.GetComponent<Image>().color = buff_effect.GetComponent<Image>().color;
            MB.chess.map_buff.transform.GetChild(0).eulerAngles = buff_effect.GetChild(0).eulerAngles;
            MB.chess.map_buff.transform.GetChild(0).GetComponent<Image>().sprite = buff_effect.GetChild(0).GetComponent<Image>().sprite;
        }

        // The marker is shown for any piece, but only the WhoCan piece receives the restriction;
        // every piece receives it when WhoCan is 0.
        if (WhoCan != 0 && MB.chess.Id != WhoCan) return;

        // Adds a one-move Buff_Addition_1 and translates this class's codes (1 up, 2 down, 3 left,
        // 4 right) into its codes (3, 2, 0, 1). For example, Direction 3 becomes 0 and rotates the
        // marker by 90 degrees. Any other Direction leaves the new buff at 0, which restricts the
        // piece to moving left, and leaves the rotation unchanged.
        Buff_Addition_1 new_Buff_Addition_1 = new Buff_Addition_1();
        new_Buff_Addition_1.chess = MB.chess;
        MB.chess.BuffList.Add(new_Buff_Addition_1);
        if (Direction == 3)
        {
            new_Buff_Addition_1.Direction = 0;
            MB.chess.map_buff.transform.eulerAngles = new Vector3(0, 0, 90f);
        }
        else if (Direction == 4)
        {
            new_Buff_Addition_1.Direction = 1;
            MB.chess.map_buff.transform.eulerAngles = new Vector3(0, 0, -90f);
        }
        else if (Direction == 2)
        {
            new_Buff_Addition_1.Direction = 2;
            MB.chess.map_buff.transform.eulerAngles = new Vector3(0, 0, 180f);
        }
        else if (Direction == 1)
        {
            new_Buff_Addition_1.Direction = 3;
            MB.chess.map_buff.transform.eulerAngles = new Vector3(0, 0, 0f);
        }
    }

    /// <summary>
    /// 棋子遠離方法
    /// </summary>
    public override void OutChess()
    {
        if (MB != null && MB.HaveChess())
        {
            MB.chess.map_buff.gameObject.SetActive(false);
            // Removes only the first Buff_Addition_1 on the piece. The break right after Remove
            // stops the loop from running over shifted indexes. If no such buff remains, nothing
            // is removed.
            for (int i = 0; i < MB.chess.BuffList.Count; i++)
            {
                if (MB.chess.BuffList[i].GetType() == typeof(Buff_Addition_1))
                {
                    MB.chess.BuffList.Remove(MB.chess.BuffList[i]);
                    break;
                }
            }
        }
    }
    public override void HaveChess()
    {
        // Refreshes the marker on a piece already standing on the tile, using the same copy as
        // InChess but without adding a restriction.
        if (MB != null && MB.HaveChess())
        {
            MB.chess.map_buff.gameObject.SetActive(true);
            MB.chess.map_buff.transform.GetComponent<Image>().color = buff_effect.GetComponent<Image>().color;
            MB.chess.map_buff.transform.GetChild(0).eulerAngles = buff_effect.GetChild(0).eulerAngles;
            MB.chess.map_buff.transform.GetChild(0).GetComponent<Image>().sprite = buff_effect.GetChild(0).GetComponent<Image>().sprite;
        }
    }
}
//下一個Buff
/// <summary>
/// 地圖效果-爆炸，消滅Buff_MapEffect_8所在格上的棋子並移除其效果，然後進入下一段效果。
/// </summary>
public class Buff_MapEffect_7 : Buff
{
    /// <summary>
    /// effectIndex counts how many times this trap has fired and picks which Effect2_3 entry is
    /// checked before the follow-up effect.
    /// </summary>
    public int effectIndex = 0;
    public string[] Effect2_3 = new string[2];
    public override void InChess()
    {
        Debug.Log("7爆炸啦！！！");
        //更具開放格找Buff_8
        List<Map_Button> tiles = Singleton<War_Data>.Instance.Map_ButtonList.FindAll(a => a.Id > 0);
        for (int i = 0; i < tiles.Count; i++)
        {
            for (int j = 0; j < tiles[i].BuffList.Count; j++)
            {
                if (tiles[i].BuffList[j].GetType() == typeof(Buff_MapEffect_8))
                {
                    if (tiles[i].HaveChess())
                    {
                        tiles[i].chess.Die(1);
                    }
                    // Each Buff_MapEffect_8 target is removed after its piece is destroyed, so a
                    // target is used once. The break leaves this tile's buff list at once.
                    Singleton<War_Data>.Instance.WP.DestroyOneMapBuff(tiles[i], tiles[i].BuffList[j]);
                    break;
                }
            }
        }
        // After the first firing, effectIndex is 1, so with the two-element Effect2_3 the
        // follow-up runs only if Effect2_3[0] is non-empty. From 2 onward the length test fails
        // and no follow-up runs.
        effectIndex++;
        if (effectIndex < Effect2_3.Length && !string.IsNullOrEmpty(Effect2_3[effectIndex - 1]))
        {
            Singleton<War_Data>.Instance.WP.initMapEffectNext(effectIndex, Effect2_3);
        }
        // The trap removes itself from MB last, after any follow-up effect has been set up.
        Singleton<War_Data>.Instance.WP.DestroyOneMapBuff(MB, this);
    }

    /// <summary>
    /// 棋子遠離方法
    /// </summary>
    public override void OutChess()
    {
        if (MB != null && MB.HaveChess())
        {
            MB.chess.map_buff.gameObject.SetActive(false);
        }
    }
    public override void HaveChess()
    {
    }
}
//下一個Buff
/// <summary>
/// 地圖效果-爆炸目標，由Buff_MapEffect_7觸發
/// </summary>
public class Buff_MapEffect_8 : Buff
{
    public override void InChess()
    {
    }

    /// <summary>
    /// 棋子遠離方法
    /// </summary>
    public override void OutChess()
    {
        if (MB != null && MB.HaveChess())
        {
            MB.chess.map_buff.gameObject.SetActive(false);
        }
    }
    public override void HaveChess()
    {
    }
}
#endregion
