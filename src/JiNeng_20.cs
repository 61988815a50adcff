/*
 * Runs a skill that plays a portrait-and-name cutscene, then hits every opponent piece on the
 * eight squares around the hero, pushing each one a further square outward when that square exists
 * and is empty. UseJiNeng pays the anger cost and cooldown up front, then drives everything
 * through nested DOTween completion callbacks. Update fades the portrait background while
 * jiNengState is Launch. GetJiNengShangHai works out each hit from shanghai1 and shanghai2, which
 * UseJiNeng parses at launch, so it only gives meaningful values after UseJiNeng has run.
 * RobotCanUse and RobotUseJiNeng let automated play test for a target and then trigger the same
 * path.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Skill whose damage depends on whether the struck piece can be pushed. A pushed piece takes only
/// the first percentage. A piece blocked by the board edge or another piece takes both percentages
/// added together.
/// </summary>
public class JiNeng_20 : JiNeng
{
    /// <summary>
    /// Base damage multiplier, taken from the first '|'-separated part of myJNC.Value with its last
    /// character dropped and divided by 100. For example, "80%" becomes 0.8.
    /// </summary>
    float shanghai1;
    /// <summary>
    /// Extra multiplier from the second part of myJNC.Value. It is added to shanghai1 only when the
    /// target cannot be pushed.
    /// </summary>
    float shanghai2;
    /// <summary>
    /// Skill effect spawned at the hero once the intro finishes. The screen-shake callback destroys
    /// it.
    /// </summary>
    GameObject effect;
    /// <summary>
    /// Set by RobotUseJiNeng before it runs the same UseJiNeng path a player triggers.
    /// </summary>
    bool isRoboting = false;
    int RobitIndex;
    /// <summary>
    /// Sets the Launch state, parses the percentages, pays the cost, and then plays a fixed chain
    /// of tweens. Each stage starts only in the completion callback of the one before it. Adding up
    /// the durations, the name fill ends at 0.6 s, the name scale at 0.9 s, the portrait shrink at
    /// 1.8 s, and the hero pulse at 2.7 s, when the hits land. Reordering the callbacks changes
    /// that timeline.
    /// </summary>
    public override void UseJiNeng()
    {
        // Setting Launch makes Update start lowering LiHuiBG.effectFactor every frame from the
        // value of 1 set below.
        jiNengState = JiNengState.Launch;

        // Expects at least two '|'-separated parts, each ending in one character that is cut off
        // before float.Parse.
        string[] values = myJNC.Value.Split('|');
        shanghai1 = float.Parse(values[0].Substring(0, values[0].Length - 1)) / 100;
        shanghai2 = float.Parse(values[1].Substring(0, values[1].Length - 1)) / 100;



        // Each SetAsLastSibling call moves its object to the end of its sibling list. Because the
        // calls run in this order, LiHui ends up above the hero, and the hero ends up above the
        // JiNengBG backdrop.
        Singleton<War_Data>.Instance.WP.JiNengBG.gameObject.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
        MyWuJiang.transform.SetAsLastSibling();
        // The anger cost and the cooldown are charged here, before any animation, so they apply
        // even though the hits arrive about 2.7 s later.
        Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
        MyWuJiang.AddCd(int.Parse(myJNC.CD));
        Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();

        Singleton<War_Data>.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
        Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
        Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(true);
        // Resets the background effect to full strength. Update then lowers it by 1 per second, so
        // it reaches 0 about one second into the launch.
        Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1;
        // Starts the portrait at a random entry of IconPos. The next line slides it to the world
        // origin in 0.4 s, and the OutBack ease makes it overshoot slightly before settling.
        Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[UnityEngine.Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];

        Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
        // After a 0.3 s delay, fills the name backdrop from its current amount to 1 over 0.3 s.
        // The cleanup stage below sets fillAmount back to 0 so the next use fills again.
        Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(delegate ()
        {
            Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(true);
            // The name pops in at double size and shrinks to normal over 0.3 s.
            Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
            Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(delegate ()
            {
                var ef = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                // Places the name effect 2 units below the name label. Destroy with a 1 s delay
                // removes it without any further callback.
                ef.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x, Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2, 0);
                GameObject.Destroy(ef, 1);

                // Holds the portrait on screen for 0.7 s, then shrinks it to zero over 0.2 s.
                Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(delegate ()
                {
                    Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0;
                    Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(false);
                    // Restores LiHui's scale before hiding it; otherwise it would still be at
                    // scale 0 when it is next shown.
                    Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
                    Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(false);
                    // The hero grows to 1.5 over 0.8 s and drops back to 1 over 0.1 s. The effect
                    // and the hits happen only after the drop.
                    MyWuJiang.transform.DOScale(1.5f, 0.8f).SetEase(Ease.OutQuad).OnComplete(delegate ()
                    {
                        MyWuJiang.transform.DOScale(1, 0.1f).SetEase(Ease.InQuad).OnComplete(delegate ()
                        {
                            effect = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng20"));
                            // The effect copies the hero's x and y but is forced to z 0.
                            effect.transform.position = new Vector3(MyWuJiang.transform.position.x, MyWuJiang.transform.position.y, 0);

                            // Each of the eight blocks below follows the same pattern for one
                            // neighbour direction: up, down, left, right, then the four diagonals.
                            // A block runs only if that neighbour exists and holds a piece for
                            // which isOpponent() is true. The blocks do not depend on each other,
                            // so several targets can be hit in one use.
                            if (MyWuJiang.MB.UP != null && MyWuJiang.MB.UP.HaveChess() && MyWuJiang.MB.UP.chess.isOpponent())
                            {
                                // Moves the struck piece to the end of its siblings so that its
                                // tween draws over neighbouring pieces.
                                MyWuJiang.MB.UP.chess.transform.SetAsLastSibling();
                                int shanghai = 0;
                                bool IsBaoJi = false;
                                // A push needs the square one further in the same direction to
                                // exist and be empty. If it does not exist (board edge) or is
                                // occupied, the else branch applies the larger damage and plays a
                                // bump instead.
                                if (MyWuJiang.MB.UP.UP != null && !MyWuJiang.MB.UP.UP.HaveChess())
                                {
                                    // Passing a non-null destination makes GetJiNengShangHai use
                                    // only shanghai1.
                                    IsBaoJi = GetJiNengShangHai(out shanghai, MyWuJiang.MB.UP, MyWuJiang.MB.UP.UP);

                                    // The push first moves the piece visually. Only when the tween
                                    // completes does it move on the board: the destination takes
                                    // the piece, the source is cleared, and the piece's own MB is
                                    // updated. Until then, the piece is still recorded on the
                                    // adjacent square, which is why the damage lines below can still
                                    // reach it through MB.UP.
                                    MyWuJiang.MB.UP.chess.transform.DOMove(MyWuJiang.MB.UP.UP.transform.position, 0.6f).SetEase(Ease.OutBack).OnComplete(delegate ()
                                    {
                                        MyWuJiang.MB.UP.UP.chess = MyWuJiang.MB.UP.chess;
                                        MyWuJiang.MB.UP.chess = null;
                                        MyWuJiang.MB.UP.UP.chess.MB = MyWuJiang.MB.UP.UP;
                                        // HP was already lowered when the tween started. Checking
                                        // it here means Die is called only after the piece is
                                        // recorded on its new square and its MB points there.
                                        if (MyWuJiang.MB.UP.UP.chess.getHP() <= 0)
                                        {
                                            MyWuJiang.MB.UP.UP.chess.Die();
                                        }
                                    });
                                }
                                else
                                {
                                    // A null destination makes the damage baseAttack × (shanghai1
                                    // + shanghai2). With 0.8 and 0.5, the blocked piece takes 1.3×
                                    // attack instead of 0.8×.
                                    IsBaoJi = GetJiNengShangHai(out shanghai, MyWuJiang.MB.UP, null);

                                    // Nudges the piece one unit along the direction from the hero
                                    // to it. It plays 0.25 s out and 0.25 s back because of two
                                    // Yoyo loops, so the piece ends where it started and no board
                                    // data changes.
                                    MyWuJiang.MB.UP.chess.transform.DOBlendableMoveBy(1 * (MyWuJiang.MB.UP.transform.position - MyWuJiang.MB.transform.position).normalized, 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(delegate ()
                                    {
                                        // The piece did not move, so it is still reached through
                                        // MB.UP, and it is checked for death after the 0.5 s bump.
                                        if (MyWuJiang.MB.UP.chess.getHP() <= 0)
                                        {
                                            MyWuJiang.MB.UP.chess.Die();
                                        }
                                    });
                                }

                                // Damage is subtracted as soon as the tween starts, so it has
                                // already been applied when the completion callbacks call getHP.
                                MyWuJiang.MB.UP.chess.baseHp -= shanghai;
                                // Shows the red damage number at the square the piece occupied
                                // when hit, marked as critical when GetJiNengShangHai reported
                                // one.
                                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MyWuJiang.MB.UP.transform.position, IsBaoJi, Color.red);
                            }
                            // Same steps as the UP block, for the square below the hero, pushing
                            // toward Down.Down.
                            if (MyWuJiang.MB.Down != null && MyWuJiang.MB.Down.HaveChess() && MyWuJiang.MB.Down.chess.isOpponent())
                            {
                                MyWuJiang.MB.Down.chess.transform.SetAsLastSibling();
                                int shanghai = 0;
                                bool IsBaoJi = false;
                                // The push is allowed only if Down.Down exists and is empty.
                                // Otherwise the damage includes both percentages.
                                if (MyWuJiang.MB.Down.Down != null && !MyWuJiang.MB.Down.Down.HaveChess())
                                {
                                    IsBaoJi = GetJiNengShangHai(out shanghai, MyWuJiang.MB.Down, MyWuJiang.MB.Down.Down);

                                    MyWuJiang.MB.Down.chess.transform.DOMove(MyWuJiang.MB.Down.Down.transform.position, 0.6f).SetEase(Ease.OutBack).OnComplete(delegate ()
                                    {
                                        // Moves the piece to Down.Down on the board only when the
                                        // 0.6 s push tween completes.
                                        MyWuJiang.MB.Down.Down.chess = MyWuJiang.MB.Down.chess;
                                        MyWuJiang.MB.Down.chess = null;
                                        MyWuJiang.MB.Down.Down.chess.MB = MyWuJiang.MB.Down.Down;
                                        if (MyWuJiang.MB.Down.Down.chess.getHP() <= 0)
                                        {
                                            MyWuJiang.MB.Down.Down.chess.Die();
                                        }
                                    });
                                }
                                else
                                {
                                    IsBaoJi = GetJiNengShangHai(out shanghai, MyWuJiang.MB.Down, null);
                                    // The bump points from the hero toward the Down square and
                                    // returns to its start.
                                    MyWuJiang.MB.Down.chess.transform.DOBlendableMoveBy(1 * (MyWuJiang.MB.Down.transform.position - MyWuJiang.MB.transform.position).normalized, 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(delegate ()
                                    {
                                        if (MyWuJiang.MB.Down.chess.getHP() <= 0)
                                        {
                                            MyWuJiang.MB.Down.chess.Die();
                                        }
                                    });
                                }


                                // Applied before either callback runs, so the death checks above
                                // see the reduced HP.
                                MyWuJiang.MB.Down.chess.baseHp -= shanghai;
                                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MyWuJiang.MB.Down.transform.position, IsBaoJi, Color.red);
                            }
                            // Same steps again for the left neighbour, pushing toward Left.Left.
                            if (MyWuJiang.MB.Left != null && MyWuJiang.MB.Left.HaveChess() && MyWuJiang.MB.Left.chess.isOpponent())
                            {
                                MyWuJiang.MB.Left.chess.transform.SetAsLastSibling();
                                int shanghai = 0;
                                bool IsBaoJi = false;
                                if (MyWuJiang.MB.Left.Left != null && !MyWuJiang.MB.Left.Left.HaveChess())
                                {
                                    IsBaoJi = GetJiNengShangHai(out shanghai, MyWuJiang.MB.Left, MyWuJiang.MB.Left.Left);

                                    MyWuJiang.MB.Left.chess.transform.DOMove(MyWuJiang.MB.Left.Left.transform.position, 0.6f).SetEase(Ease.OutBack).OnComplete(delegate ()
                                    {
                                        // The Left square keeps the piece until this callback
                                        // transfers it to Left.Left and repoints the piece's MB.
                                        MyWuJiang.MB.Left.Left.chess = MyWuJiang.MB.Left.chess;
                                        MyWuJiang.MB.Left.chess = null;
                                        MyWuJiang.MB.Left.Left.chess.MB = MyWuJiang.MB.Left.Left;
                                        if (MyWuJiang.MB.Left.Left.chess.getHP() <= 0)
                                        {
                                            MyWuJiang.MB.Left.Left.chess.Die();
                                        }
                                    });
                                }
                                else
                                {
                                    IsBaoJi = GetJiNengShangHai(out shanghai, MyWuJiang.MB.Left, null);
                                    // Blocked case: no board change, just the out-and-back nudge,
                                    // followed by the death check.
                                    MyWuJiang.MB.Left.chess.transform.DOBlendableMoveBy(1 * (MyWuJiang.MB.Left.transform.position - MyWuJiang.MB.transform.position).normalized, 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(delegate ()
                                    {
                                        if (MyWuJiang.MB.Left.chess.getHP() <= 0)
                                        {
                                            MyWuJiang.MB.Left.chess.Die();
                                        }
                                    });
                                }

                                // HP is lowered immediately, whichever branch was taken.
                                MyWuJiang.MB.Left.chess.baseHp -= shanghai;
                                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MyWuJiang.MB.Left.transform.position, IsBaoJi, Color.red);
                            }
                            // Same steps for the right neighbour, pushing toward Right.Right.
                            if (MyWuJiang.MB.Right != null && MyWuJiang.MB.Right.HaveChess() && MyWuJiang.MB.Right.chess.isOpponent())
                            {
                                MyWuJiang.MB.Right.chess.transform.SetAsLastSibling();
                                int shanghai = 0;
                                bool IsBaoJi = false;
                                if (MyWuJiang.MB.Right.Right != null && !MyWuJiang.MB.Right.Right.HaveChess())
                                {
                                    IsBaoJi = GetJiNengShangHai(out shanghai, MyWuJiang.MB.Right, MyWuJiang.MB.Right.Right);

                                    MyWuJiang.MB.Right.chess.transform.DOMove(MyWuJiang.MB.Right.Right.transform.position, 0.6f).SetEase(Ease.OutBack).OnComplete(delegate ()
                                    {
                                        // Board transfer to Right.Right, done only when the push
                                        // tween finishes.
                                        MyWuJiang.MB.Right.Right.chess = MyWuJiang.MB.Right.chess;
                                        MyWuJiang.MB.Right.chess = null;
                                        MyWuJiang.MB.Right.Right.chess.MB = MyWuJiang.MB.Right.Right;
                                        if (MyWuJiang.MB.Right.Right.chess.getHP() <= 0)
                                        {
                                            MyWuJiang.MB.Right.Right.chess.Die();
                                        }
                                    });
                                }
                                else
                                {
                                    IsBaoJi = GetJiNengShangHai(out shanghai, MyWuJiang.MB.Right, null);
                                    // Bump away from the hero along the Right direction. The 0.5 s
                                    // round trip leaves the piece in place.
                                    MyWuJiang.MB.Right.chess.transform.DOBlendableMoveBy(1 * (MyWuJiang.MB.Right.transform.position - MyWuJiang.MB.transform.position).normalized, 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(delegate ()
                                    {
                                        if (MyWuJiang.MB.Right.chess.getHP() <= 0)
                                        {
                                            MyWuJiang.MB.Right.chess.Die();
                                        }
                                    });
                                }

                                // Damage applied now; it is displayed at the Right square.
                                MyWuJiang.MB.Right.chess.baseHp -= shanghai;
                                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MyWuJiang.MB.Right.transform.position, IsBaoJi, Color.red);
                            }
                            // First diagonal: the up-left neighbour, pushed toward LeftUP.LeftUP
                            // when that square is free.
                            if (MyWuJiang.MB.LeftUP != null && MyWuJiang.MB.LeftUP.HaveChess() && MyWuJiang.MB.LeftUP.chess.isOpponent())
                            {
                                MyWuJiang.MB.LeftUP.chess.transform.SetAsLastSibling();
                                int shanghai = 0;
                                bool IsBaoJi = false;
                                if (MyWuJiang.MB.LeftUP.LeftUP != null && !MyWuJiang.MB.LeftUP.LeftUP.HaveChess())
                                {
                                    // The diagonal push uses the same damage rule as the straight
                                    // directions, because the distance is not part of the formula.
                                    IsBaoJi = GetJiNengShangHai(out shanghai, MyWuJiang.MB.LeftUP, MyWuJiang.MB.LeftUP.LeftUP);


                                    // The tween moves straight to the diagonal square's position
                                    // in 0.6 s.
                                    MyWuJiang.MB.LeftUP.chess.transform.DOMove(MyWuJiang.MB.LeftUP.LeftUP.transform.position, 0.6f).SetEase(Ease.OutBack).OnComplete(delegate ()
                                    {
                                        MyWuJiang.MB.LeftUP.LeftUP.chess = MyWuJiang.MB.LeftUP.chess;
                                        MyWuJiang.MB.LeftUP.chess = null;
                                        MyWuJiang.MB.LeftUP.LeftUP.chess.MB = MyWuJiang.MB.LeftUP.LeftUP;
                                        if (MyWuJiang.MB.LeftUP.LeftUP.chess.getHP() <= 0)
                                        {
                                            MyWuJiang.MB.LeftUP.LeftUP.chess.Die();
                                        }
                                    });
                                }
                                else
                                {
                                    IsBaoJi = GetJiNengShangHai(out shanghai, MyWuJiang.MB.LeftUP, null);
                                    // For a diagonal, the normalised direction still gives a
                                    // one-unit nudge along the diagonal.
                                    MyWuJiang.MB.LeftUP.chess.transform.DOBlendableMoveBy(1 * (MyWuJiang.MB.LeftUP.transform.position - MyWuJiang.MB.transform.position).normalized, 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(delegate ()
                                    {
                                        if (MyWuJiang.MB.LeftUP.chess.getHP() <= 0)
                                        {
                                            MyWuJiang.MB.LeftUP.chess.Die();
                                        }
                                    });
                                }

                                // Damage applied immediately; the red number appears at the LeftUP
                                // square.
                                MyWuJiang.MB.LeftUP.chess.baseHp -= shanghai;
                                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MyWuJiang.MB.LeftUP.transform.position, IsBaoJi, Color.red);
                            }
                            // Down-left neighbour, pushed toward LeftDown.LeftDown.
                            if (MyWuJiang.MB.LeftDown != null && MyWuJiang.MB.LeftDown.HaveChess() && MyWuJiang.MB.LeftDown.chess.isOpponent())
                            {
                                MyWuJiang.MB.LeftDown.chess.transform.SetAsLastSibling();
                                int shanghai = 0;
                                bool IsBaoJi = false;
                                if (MyWuJiang.MB.LeftDown.LeftDown != null && !MyWuJiang.MB.LeftDown.LeftDown.HaveChess())
                                {
                                    IsBaoJi = GetJiNengShangHai(out shanghai, MyWuJiang.MB.LeftDown, MyWuJiang.MB.LeftDown.LeftDown);

                                    MyWuJiang.MB.LeftDown.chess.transform.DOMove(MyWuJiang.MB.LeftDown.LeftDown.transform.position, 0.6f).SetEase(Ease.OutBack).OnComplete(delegate ()
                                    {
                                        // Board transfer happens only on tween completion, as in
                                        // the other directions.
                                        MyWuJiang.MB.LeftDown.LeftDown.chess = MyWuJiang.MB.LeftDown.chess;
                                        MyWuJiang.MB.LeftDown.chess = null;
                                        MyWuJiang.MB.LeftDown.LeftDown.chess.MB = MyWuJiang.MB.LeftDown.LeftDown;
                                        if (MyWuJiang.MB.LeftDown.LeftDown.chess.getHP() <= 0)
                                        {
                                            MyWuJiang.MB.LeftDown.LeftDown.chess.Die();
                                        }
                                    });
                                }
                                else
                                {
                                    IsBaoJi = GetJiNengShangHai(out shanghai, MyWuJiang.MB.LeftDown, null);
                                    // Blocked down-left target gets the out-and-back nudge and
                                    // keeps its square.
                                    MyWuJiang.MB.LeftDown.chess.transform.DOBlendableMoveBy(1 * (MyWuJiang.MB.LeftDown.transform.position - MyWuJiang.MB.transform.position).normalized, 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(delegate ()
                                    {
                                        if (MyWuJiang.MB.LeftDown.chess.getHP() <= 0)
                                        {
                                            MyWuJiang.MB.LeftDown.chess.Die();
                                        }
                                    });
                                }


                                // Immediate HP reduction for the down-left target.
                                MyWuJiang.MB.LeftDown.chess.baseHp -= shanghai;
                                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MyWuJiang.MB.LeftDown.transform.position, IsBaoJi, Color.red);
                            }
                            // Up-right neighbour, pushed toward RightUP.RightUP.
                            if (MyWuJiang.MB.RightUP != null && MyWuJiang.MB.RightUP.HaveChess() && MyWuJiang.MB.RightUP.chess.isOpponent())
                            {
                                MyWuJiang.MB.RightUP.chess.transform.SetAsLastSibling();
                                int shanghai = 0;
                                bool IsBaoJi = false;
                                if (MyWuJiang.MB.RightUP.RightUP != null && !MyWuJiang.MB.RightUP.RightUP.HaveChess())
                                {
                                    IsBaoJi = GetJiNengShangHai(out shanghai, MyWuJiang.MB.RightUP, MyWuJiang.MB.RightUP.RightUP);

                                    MyWuJiang.MB.RightUP.chess.transform.DOMove(MyWuJiang.MB.RightUP.RightUP.transform.position, 0.6f).SetEase(Ease.OutBack).OnComplete(delegate ()
                                    {
                                        MyWuJiang.MB.RightUP.RightUP.chess = MyWuJiang.MB.RightUP.chess;
                                        MyWuJiang.MB.RightUP.chess = null;
                                        MyWuJiang.MB.RightUP.RightUP.chess.MB = MyWuJiang.MB.RightUP.RightUP;
                                        if (MyWuJiang.MB.RightUP.RightUP.chess.getHP() <= 0)
                                        {
                                            MyWuJiang.MB.RightUP.RightUP.chess.Die();
                                        }
                                    });
                                }
                                else
                                {
                                    IsBaoJi = GetJiNengShangHai(out shanghai, MyWuJiang.MB.RightUP, null);
                                    // Blocked up-right target: the bump and then the death check
                                    // on its unchanged square.
                                    MyWuJiang.MB.RightUP.chess.transform.DOBlendableMoveBy(1 * (MyWuJiang.MB.RightUP.transform.position - MyWuJiang.MB.transform.position).normalized, 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(delegate ()
                                    {
                                        if (MyWuJiang.MB.RightUP.chess.getHP() <= 0)
                                        {
                                            MyWuJiang.MB.RightUP.chess.Die();
                                        }
                                    });
                                }

                                // Immediate HP reduction for the up-right target.
                                MyWuJiang.MB.RightUP.chess.baseHp -= shanghai;
                                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MyWuJiang.MB.RightUP.transform.position, IsBaoJi, Color.red);
                            }
                            // Down-right neighbour, the last of the eight directions checked.
                            if (MyWuJiang.MB.RightDown != null && MyWuJiang.MB.RightDown.HaveChess() && MyWuJiang.MB.RightDown.chess.isOpponent())
                            {
                                MyWuJiang.MB.RightDown.chess.transform.SetAsLastSibling();
                                int shanghai = 0;
                                bool IsBaoJi = false;
                                if (MyWuJiang.MB.RightDown.RightDown != null && !MyWuJiang.MB.RightDown.RightDown.HaveChess())
                                {
                                    IsBaoJi = GetJiNengShangHai(out shanghai, MyWuJiang.MB.RightDown, MyWuJiang.MB.RightDown.RightDown);

                                    MyWuJiang.MB.RightDown.chess.transform.DOMove(MyWuJiang.MB.RightDown.RightDown.transform.position, 0.6f).SetEase(Ease.OutBack).OnComplete(delegate ()
                                    {
                                        // Moves the piece on the board to RightDown.RightDown when
                                        // its push tween finishes.
                                        MyWuJiang.MB.RightDown.RightDown.chess = MyWuJiang.MB.RightDown.chess;
                                        MyWuJiang.MB.RightDown.chess = null;
                                        MyWuJiang.MB.RightDown.RightDown.chess.MB = MyWuJiang.MB.RightDown.RightDown;
                                        if (MyWuJiang.MB.RightDown.RightDown.chess.getHP() <= 0)
                                        {
                                            MyWuJiang.MB.RightDown.RightDown.chess.Die();
                                        }
                                    });
                                }
                                else
                                {
                                    IsBaoJi = GetJiNengShangHai(out shanghai, MyWuJiang.MB.RightDown, null);
                                    // Blocked down-right target: the nudge away from the hero and
                                    // back again.
                                    MyWuJiang.MB.RightDown.chess.transform.DOBlendableMoveBy(1 * (MyWuJiang.MB.RightDown.transform.position - MyWuJiang.MB.transform.position).normalized, 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(delegate ()
                                    {
                                        if (MyWuJiang.MB.RightDown.chess.getHP() <= 0)
                                        {
                                            MyWuJiang.MB.RightDown.chess.Die();
                                        }
                                    });
                                }

                                // Immediate HP reduction for the down-right target.
                                MyWuJiang.MB.RightDown.chess.baseHp -= shanghai;
                                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MyWuJiang.MB.RightDown.transform.position, IsBaoJi, Color.red);
                            }

                            // The shake starts right after all eight blocks, with duration 0.5 s,
                            // strength 20, vibrato 100, randomness 90 and no snapping. Because it
                            // is shorter than the 0.6 s push tweens, its cleanup and ShowAni begin
                            // before any push callback has moved a piece on the board.
                            Singleton<War_Data>.Instance.WP.StoryPlay.transform.DOShakePosition(0.5f, 20, 100, 90, false).OnComplete(delegate ()
                            {
                                // Removes the skill effect, the NowJineng object held by the war
                                // panel, and the backdrop. Clearing NowJineng also drops the
                                // panel's reference to the destroyed object.
                                Destroy(effect.gameObject);
                                Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                                Singleton<War_Data>.Instance.WP.NowJineng = null;
                                Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                                // The coroutine is started on the war panel, not on this skill
                                // component.
                                Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
                            });
                        });
                    });
                });
            });
        });
    }



    /// <summary>
    /// Runs every frame. While the skill is in the Launch state, it lowers the portrait
    /// background's effect factor by 1 per second, starting from the 1 set in UseJiNeng.
    /// </summary>
    private void Update()
    {
        if (jiNengState == JiNengState.Launch)
        {
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1 * Time.deltaTime;

        }
    }


    /// <summary>
    /// Returns true on a critical hit and outputs the rounded damage. The base is baseAttack ×
    /// shanghai1 × (1 − target's finalInjuryFree), or baseAttack × (shanghai1 + shanghai2) × the
    /// same factor when MB_To is null. For example, attack 200 with 0.8, 0.5 and injury-free 0.1
    /// gives 144 when pushed and 234 when blocked. MB must hold a piece.
    /// </summary>
    public bool GetJiNengShangHai(out int shanghai, Map_Button MB, Map_Button MB_To)
    {
        float zongshanghai = MyWuJiang.baseAttack * shanghai1 * (1 - MB.chess.finalInjuryFree);
        // Midpoint values round away from zero, so 143.5 becomes 144 instead of banker's rounding
        // to 144 or 143.
        shanghai = (int)(Math.Round(zongshanghai, 0, MidpointRounding.AwayFromZero));
        if (MB_To == null)
        {
            zongshanghai = MyWuJiang.baseAttack * (shanghai1 + shanghai2) * (1 - MB.chess.finalInjuryFree);
            shanghai = (int)(Math.Round(zongshanghai, 0, MidpointRounding.AwayFromZero));
        }
        // The crit chance in percent is (criticalStrikeRate − target antiStrikeRate) × 100. For
        // example, 0.3 − 0.1 gives 20.
        float baojiselect = MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate;
        baojiselect *= 100;
        // Random.Range with int arguments returns 0 to 99. A chance of 20 crits on rolls 0–19 (20
        // %). A chance of 0 or less never crits, and 100 or more always does.
        if (UnityEngine.Random.Range(0, 100) < baojiselect)
        {

            // The crit multiplies the unrounded total, which is then rounded again. With a 1.5
            // rate, 234 becomes 351.
            zongshanghai *= MyWuJiang.criticalHurtRate;
            shanghai = (int)(Math.Round(zongshanghai, 0, MidpointRounding.AwayFromZero));

            return true;
        }
        return false;
    }

    /// <summary>
    /// Marks the use as automated, then runs exactly the same UseJiNeng path, including the cost
    /// and the animations.
    /// </summary>
    public override void RobotUseJiNeng()
    {
        isRoboting = true;
        UseJiNeng();
    }
    /// <summary>
    /// Returns true as soon as any of the eight neighbours passes the same opponent test that
    /// UseJiNeng uses to pick targets. With the board unchanged, a true result means at least one
    /// hit will land.
    /// </summary>
    public override bool RobotCanUse()
    {
        if (MyWuJiang.MB.UP != null && MyWuJiang.MB.UP.HaveChess() && MyWuJiang.MB.UP.chess.isOpponent())
        {
            return true;
        }
        if (MyWuJiang.MB.Down != null && MyWuJiang.MB.Down.HaveChess() && MyWuJiang.MB.Down.chess.isOpponent())
        {
            return true;
        }
        if (MyWuJiang.MB.Left != null && MyWuJiang.MB.Left.HaveChess() && MyWuJiang.MB.Left.chess.isOpponent())
        {
            return true;
        }
        if (MyWuJiang.MB.Right != null && MyWuJiang.MB.Right.HaveChess() && MyWuJiang.MB.Right.chess.isOpponent())
        {
            return true;
        }
        if (MyWuJiang.MB.LeftUP != null && MyWuJiang.MB.LeftUP.HaveChess() && MyWuJiang.MB.LeftUP.chess.isOpponent())
        {
            return true;
        }
        if (MyWuJiang.MB.LeftDown != null && MyWuJiang.MB.LeftDown.HaveChess() && MyWuJiang.MB.LeftDown.chess.isOpponent())
        {
            return true;
        }
        if (MyWuJiang.MB.RightUP != null && MyWuJiang.MB.RightUP.HaveChess() && MyWuJiang.MB.RightUP.chess.isOpponent())
        {
            return true;
        }
        if (MyWuJiang.MB.RightDown != null && MyWuJiang.MB.RightDown.HaveChess() && MyWuJiang.MB.RightDown.chess.isOpponent())
        {
            return true;
        }
        // When no neighbour qualifies, this method also destroys the war panel's NowJineng and
        // clears it before returning false. Callers receive false with that object already gone.
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        return false;
    }
}
