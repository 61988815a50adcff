/*
 * Runs a skill that moves several pieces to empty board cells. UseJiNeng opens the selection
 * overlay and reads how many moves are allowed. Board touches then alternate between choosing a
 * piece, which fills MoveHow, and choosing an empty target, which fills MoveTo, so the two lists
 * stay paired by index. BeGin runs when the count runs out or on confirm; it pays the cost and
 * plays the portrait animation, whose last step spawns the effect object. Update notices that
 * effect, tweens each piece to its paired target, and then tears the skill down. The robot path
 * fills both lists at random and calls BeGin directly.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class JiNeng_6 : JiNeng
{
    /// <summary>
    /// Moves still allowed. It is parsed from myJNC.Value by UseJiNeng or RobotCanUse and
    /// decremented once per chosen pair.
    /// </summary>
    private int canMoveIndex;
    /// <summary>
    /// Marker objects shown on free target cells while a chosen piece waits for its destination.
    /// They are destroyed as soon as a target is picked.
    /// </summary>
    private List<GameObject> NoChessList = new List<GameObject>();
    /// <summary>
    /// Pieces to move. Entry i is sent to MoveTo[i], and no piece appears twice.
    /// </summary>
    private List<Chess> MoveHow = new List<Chess>();
    /// <summary>
    /// Destination cells, paired by index with MoveHow. No cell appears twice.
    /// </summary>
    private List<Map_Button> MoveTo = new List<Map_Button>();
    /// <summary>
    /// 0 while waiting for a piece to be chosen, 1 while waiting for that piece's destination.
    /// </summary>
    private int selectType;
    private bool isRoboting;
    private int RobitIndex;
    private GameObject effect;
    bool isFirst;
    float xx = -90;
    /// <summary>
    /// Seconds since the effect appeared. It drives the effect's tilt from xx toward 0.
    /// </summary>
    float t;
    /// <summary>
    /// Set once the move tweens have started, so Update starts them only on the first frame that
    /// has an effect.
    /// </summary>
    bool isBoom;
    public override void UseJiNeng()
    {
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengSure_Btn.gameObject.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
        // Every piece is raised above the background, so any piece, friendly or not, can be
        // picked.
        for (int i = 0; i < Singleton<War_Data>.Instance.ChessList.Count; i++)
        {
            Singleton<War_Data>.Instance.ChessList[i].transform.SetAsLastSibling();
        }
        // int.Parse throws if Value is not an integer string.
        canMoveIndex = int.Parse(myJNC.Value);
    }
    /// <summary>
    /// canMoveIndex must already hold the count, and on this path only RobotCanUse sets it. With 0
    /// the loop is skipped and BeGin runs with whatever pairs are already listed.
    /// </summary>
    public override void RobotUseJiNeng()
    {
        isRoboting = true;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);

        List<Map_Button> occupiedCells = Singleton<War_Data>.Instance.Map_ButtonList.FindAll(a => a.Id > 0 && a.HaveChess());
        List<Map_Button> emptyCells = Singleton<War_Data>.Instance.Map_ButtonList.FindAll(a => a.Id > 0 && !a.HaveChess());

        while (canMoveIndex > 0)
        {
            canMoveIndex--;
            Chess piece = occupiedCells[Random.Range(0, occupiedCells.Count)].chess;
            // Redraws until the piece has not been picked before, so each piece enters MoveHow at
            // most once.
            while (MoveHow.Contains(piece))
            {
                piece = occupiedCells[Random.Range(0, occupiedCells.Count)].chess;
            }
            MoveHow.Add(piece);

            Map_Button cell = emptyCells[Random.Range(0, emptyCells.Count)];
            // Redraws until the cell is not already a destination, so each cell enters MoveTo at
            // most once.
            while (MoveTo.Contains(cell))
            {
                cell = emptyCells[Random.Range(0, emptyCells.Count)];
            }
            MoveTo.Add(cell);
        }
        BeGin();
    }
    /// <summary>
    /// Loads the move count for the robot path and always reports the skill as usable.
    /// </summary>
    public override bool RobotCanUse()
    {
        canMoveIndex = int.Parse(myJNC.Value);
        return true;
    }
    private void Awake()
    {
        // The handlers are registered for the object's lifetime and removed in OnDestroy, so they
        // fire only while this skill object exists.
        EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.AddListener(eEventType.JINNENG_GIVEUP, onGiveUp);
        EventCenter.AddListener(eEventType.JINNENG_SURE, onSure);
    }
    private void OnDestroy()
    {
        EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, onGiveUp);
        EventCenter.RemoveListener(eEventType.JINNENG_SURE, onSure);
    }
    private void onSure()
    {
        // Confirming early launches with the pairs chosen so far. It is ignored outside Select,
        // when no pair exists yet, or while a chosen piece still lacks a destination (one more
        // piece than targets).
        if (jiNengState != JiNengState.Select)
        {
            return;
        }
        if (MoveHow.Count <= 0 || MoveTo.Count <= 0)
        {
            return;
        }

        if (MoveHow.Count != MoveTo.Count)
        {
            return;
        }

        BeGin();
    }
    private void onGiveUp()
    {
        // Cancels without paying: it destroys the skill object and hides the overlay, then resumes
        // ShowAni. Unlike confirm, this runs in any state.
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
        Singleton<War_Data>.Instance.WP.JiNengSure_Btn.gameObject.SetActive(false);
        Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
    }
    private void onJiNengTouch(Map_Button MB)
    {
        if (jiNengState == JiNengState.Select)
        {
            // Step one accepts a piece not yet in MoveHow. Any other touch shows a tip and keeps
            // waiting.
            if (selectType == 0)
            {
                if (MB.HaveChess() && !MoveHow.Contains(MB.chess))
                {
                    selectType = 1;
                    MoveHow.Add(MB.chess);
                    Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
                    MB.chess.transform.SetAsLastSibling();

                    // Markers go on every cell with Id above 0 that is empty and not already a
                    // target, showing where the piece may land.
                    for (int i = 0; i < Singleton<War_Data>.Instance.Map_ButtonList.Count; i++)
                    {
                        if (Singleton<War_Data>.Instance.Map_ButtonList[i].Id > 0 && !MoveTo.Contains(Singleton<War_Data>.Instance.Map_ButtonList[i]))
                        {
                            if (!Singleton<War_Data>.Instance.Map_ButtonList[i].HaveChess())
                            {
                                GameObject newObj = GameObject.Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                                newObj.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                                NoChessList.Add(newObj);
                            }
                        }
                    }

                    // Raises this skill object, which parents the markers, above the background.
                    transform.SetAsLastSibling();
                }
                else
                {
                    UIFrameWork.UIManager.instance.ShowTips("請選擇棋子");
                }

            }
            else
            {
                // Step two requires a destination that is empty and not yet claimed by another
                // pair.
                if (!MB.HaveChess() && !MoveTo.Contains(MB))
                {
                    canMoveIndex--;

                    // The state drops to Launch here. It returns to Select only when moves remain;
                    // otherwise BeGin keeps it at Launch.
                    jiNengState = JiNengState.Launch;

                    for (int i = 0; i < NoChessList.Count; i++)
                    {
                        Destroy(NoChessList[i]);
                    }
                    NoChessList.Clear();

                    MoveTo.Add(MB);
                    // With a count of 2, the first pair leaves canMoveIndex at 1 and selection
                    // restarts. The second pair brings it to 0 and BeGin runs.
                    if (canMoveIndex > 0)
                    {
                        jiNengState = JiNengState.Select;
                        selectType = 0;
                        // On the robot path, selection continues through RobotUseJiNeng instead of
                        // the overlay.
                        if (isRoboting)
                        {
                            RobotUseJiNeng();
                        }
                        else
                        {
                            Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
                            // Only pieces not yet chosen are raised, so pieces already picked stay
                            // behind the background.
                            List<Chess> unchosen = Singleton<War_Data>.Instance.ChessList.FindAll(a => !MoveHow.Contains(a));
                            for (int i = 0; i < unchosen.Count; i++)
                            {
                                unchosen[i].transform.SetAsLastSibling();
                            }
                        }
                    }
                    else
                    {
                        BeGin();
                    }

                }
                else
                {
                    UIFrameWork.UIManager.instance.ShowTips("請選移動位置");
                }

            }


        }

    }
    /// <summary>
    /// Pays anger and cooldown, then chains the portrait tweens: slide in, fill the name bar after
    /// 0.3 s, shrink the name from scale 2, then hide the portrait 0.7 s later. Only that last
    /// callback creates effect, which is what Update waits for.
    /// </summary>
    private void BeGin()
    {
        Debug.Log("发动！！！！");
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();

        jiNengState = JiNengState.Launch;
        Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
        MyWuJiang.AddCd(int.Parse(myJNC.CD));
        Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
        Singleton<War_Data>.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
        Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
        Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(true);
        Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1f;
        // The portrait starts at a random entry of IconPos and slides to the origin over 0.4 s.
        Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];
        Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
        Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(() => {
            Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(true);
            Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
            Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(() => {
                GameObject nameEffect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                nameEffect.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x, Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2f, 0);
                Destroy(nameEffect, 1f);
                Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(() => {
                    Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0;
                    Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(false);
                    Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
                    Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(false);
                    MusicManager.instance.playEffect("zhugeliang");
                    effect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng6"));
                    effect.transform.position = new Vector3(0, 0, 0);
                });
            });
        });
    }
    private void Update()
    {
        if (jiNengState == JiNengState.Launch)
        {
            // effectFactor starts at 1 in BeGin and drops by 1 for each second spent in Launch.
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1f * Time.deltaTime;
        }
        if (effect != null)
        {
            // t starts at 0, so the move tweens begin on the first frame after effect appears.
            t += Time.deltaTime;
            if (t >= 0)
            {

                if (!isBoom)
                {
                    isBoom = true;
                    // Each piece waits 0.6 s and then shrinks over 0.8 s, so at 1.4 s it is
                    // invisible. At that point it is teleported and relinked: its old cell's chess
                    // is cleared, the piece points to MoveTo[index], and that cell points back to
                    // it. It then regrows, finishing at 2.8 s.
                    for (int i = 0; i < MoveHow.Count; i++)
                    {
                        MoveHow[i].transform.SetAsLastSibling();
                        // index is copied so each callback keeps its own pair rather than the
                        // loop's final value.
                        int index = i;
                        MoveHow[index].transform.DOScale(0, 0.8f).SetDelay(0.6f).SetEase(Ease.InBack).OnComplete(() =>
                        {
                            MoveHow[index].transform.position = MoveTo[index].transform.position;
                            MoveHow[index].MB.chess = null;
                            MoveHow[index].MB = MoveTo[index];
                            MoveHow[index].MB.chess = MoveHow[index];
                            MoveHow[index].transform.DOScale(1, 0.8f).SetDelay(0.6f).SetEase(Ease.OutBack);
                        });
                    }
                    // The effect shrinks between 2 s and 3 s, after every piece has regrown at 2.8
                    // s. Its callback then does the same teardown as giving up.
                    effect.transform.DOScale(0.1f, 1f).SetDelay(2).OnComplete(() =>
                    {
                        Destroy(effect, 0.1f);
                        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                        Singleton<War_Data>.Instance.WP.NowJineng = null;
                        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                        Singleton<War_Data>.Instance.WP.JiNengSure_Btn.gameObject.SetActive(false);
                        Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
                    });
                }
                
                // Mathf.Lerp clamps t to 1, so the effect tilts from -90 to 0 degrees around x
                // during the first second and then stays level.
                effect.transform.eulerAngles = new Vector3(Mathf.Lerp(xx, 0, t), 0, effect.transform.eulerAngles.z);
                return;
            }
            effect.transform.eulerAngles = new Vector3(-90, 0, effect.transform.eulerAngles.z);
        }
    }
    /// <summary>
    /// Returns the point that lies percent of the way from start to end. For example, start
    /// (0,0,0), end (4,0,0) and 0.5 give (2,0,0). Equal points give start, because normalizing a
    /// zero vector yields zero.
    /// </summary>
    private Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        var vector = (end - start).normalized;
        var distance = Vector3.Distance(start, end);
        return vector * (distance * percent) + start;
    }

}
