/*
 * Runs one skill that moves the caster onto a chosen empty board cell and damages every opposing
 * piece in the eight cells around it. A human player starts with UseJiNeng, which marks the empty
 * cells and waits for a JINNENG_TOUCH event. A robot player calls RobotCanUse and then
 * RobotUseJiNeng, which picks a cell itself. Both paths end in onJiNengTouch, which plays a
 * portrait and name animation, then Attack, which dashes the caster, moves it on the board and
 * applies damage. jiNengState gates the touch handler, and the WP panel on War_Data is shared
 * state that every step shows, hides or reorders.
 */
using DG.Tweening;
using System.Collections.Generic;
using UIFrameWork;
using UnityEngine;
using UnityEngine.UI;

public class JiNeng_3 : JiNeng
{
    /// <summary>
    /// Damage multiplier parsed from myJNC.Value. It is set by UseJiNeng or RobotCanUse and read by
    /// GetJiNengShangHai.
    /// </summary>
    float jinengAttack;
    /// <summary>
    /// Marker objects placed over empty cells while the player is choosing. They are destroyed and
    /// the list is cleared once the skill launches.
    /// </summary>
    List<GameObject> NoChessList = new List<GameObject>();
    bool isRoboting;
    int RobitIndex;
    /// <summary>
    /// Holds the dash effect so the tween completion callback in Attack can destroy it.
    /// </summary>
    GameObject effect;
    public override void UseJiNeng()
    {

        // Shows the skill background with its select-all layer and guide text. JiNengBG is raised
        // first and NowJineng second, so NowJineng draws above the background.
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
        Singleton<War_Data>.Instance.WP.NowJineng.transform.SetAsLastSibling();
        // Only active cells with no piece get a marker, which matches the empty-cell check
        // onJiNengTouch applies to the touched cell.
        for (int i = 0; i < Singleton<War_Data>.Instance.Map_ButtonList.Count; i++)
        {
            if (Singleton<War_Data>.Instance.Map_ButtonList[i].gameObject.activeSelf && !Singleton<War_Data>.Instance.Map_ButtonList[i].HaveChess())
            {
                GameObject temp = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                temp.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                NoChessList.Add(temp);

            }
        }
        // Drops the last character of the value and reads the rest as a percentage: "150%" becomes
        // "150", then 150 / 100 = 1.5.
        jinengAttack = float.Parse(myJNC.Value.Substring(0, myJNC.Value.Length - 1)) / 100.0f;
    }
    private void Update()
    {
        // onJiNengTouch resets effectFactor to 1 at launch, and this lowers it by 1 per second of
        // frame time while the state stays Launch.
        if (jiNengState == JiNengState.Launch)
        {
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1 * Time.deltaTime;
        }
    }
    public override void RobotUseJiNeng()
    {
        // Unlike UseJiNeng, the robot path places no markers and hides the select-all layer. It
        // leaves jinengAttack as RobotCanUse set it.
        isRoboting = true;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
        List<Chess> opponents = Singleton<War_Data>.Instance.ChessList.FindAll((a) => a.isOpponent());
        Map_Button landingCell = null;
        bool Find = true;
        // Loops until some randomly picked opponent has an empty orthogonal neighbour; RobotCanUse
        // has checked that one has.
        while (Find)
        {
            Chess chess = opponents[Random.Range(0, opponents.Count)];

            // All four checks run even after a match, so a later empty side overrides an earlier
            // one. If both UP and Right are empty, Right wins.
            if (chess.MB.UP != null && !chess.MB.UP.HaveChess())
            {
                landingCell = chess.MB.UP;
                Find = false;
            }
            if (chess.MB.Down != null && !chess.MB.Down.HaveChess())
            {
                landingCell = chess.MB.Down;
                Find = false;
            }
            if (chess.MB.Left != null && !chess.MB.Left.HaveChess())
            {
                landingCell = chess.MB.Left;
                Find = false;
            }
            if (chess.MB.Right != null && !chess.MB.Right.HaveChess())
            {
                landingCell = chess.MB.Right;
                Find = false;
            }

        }
        // Goes through the same handler as a player touch, so it only acts while jiNengState is
        // Select.
        onJiNengTouch(landingCell);
    }

    public override bool RobotCanUse()
    {
        // The robot path never calls UseJiNeng, so the multiplier is parsed here before any damage
        // is computed.
        jinengAttack = float.Parse(myJNC.Value.Substring(0, myJNC.Value.Length - 1)) / 100.0f;
        // True when some opposing piece has at least one non-null orthogonal neighbour cell
        // without a piece. That is the condition RobotUseJiNeng's loop needs in order to stop.
        if (Singleton<War_Data>.Instance.ChessList.Exists(a => a.isOpponent() && ((a.MB.UP != null && !a.MB.UP.HaveChess()) || (a.MB.Down != null && !a.MB.Down.HaveChess()) || (a.MB.Left != null && !a.MB.Left.HaveChess()) || (a.MB.Right != null && !a.MB.Right.HaveChess()))))
            return true;
        // When there is no target, the pending skill object is destroyed and the panel reference
        // is cleared before returning false.
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        return false;
    }
    public override bool GetJiNengShangHai(out int shanghai, Map_Button MB)
    {
        // Example: baseAttack 200, jinengAttack 1.5 and finalInjuryFree 0.2 give 200 × 1.5 × 0.8 =
        // 240. Rounding is away from zero, so 240.5 becomes 241.
        float allShangHai = MyWuJiang.baseAttack * jinengAttack * (1 - MB.chess.finalInjuryFree);
        shanghai = (int)System.Math.Round(allShangHai, 0, System.MidpointRounding.AwayFromZero);
        // Example: criticalStrikeRate 0.3 minus antiStrikeRate 0.1 gives 0.2, scaled to 20. The
        // integer Random.Range(0, 100) returns 0–99, so values 0–19 crit, a 20% chance. A
        // difference of zero or less never crits.
        float critProbility = MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate;
        critProbility *= 100.0f;
        if (Random.Range(0, 100) < critProbility)
        {
            // The crit multiplier applies to the unrounded value. With 240 and criticalHurtRate
            // 1.5 the result is 360, and the method returns true so the caller can show a critical
            // number.
            allShangHai *= MyWuJiang.criticalHurtRate;
            shanghai = (int)System.Math.Round(allShangHai, 0, System.MidpointRounding.AwayFromZero);
            return true;
        }
        return false;
    }

    private void Awake()
    {
        // Listeners are added on Awake and removed in OnDestroy, so a destroyed skill object no
        // longer receives touch or give-up events.
        EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.AddListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }
    private void OnDestroy()
    {
        EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }
    void onGiveUp()
    {
        // Cancelling destroys the pending skill object, clears the reference and hides the
        // background. It does not consume anger or add a cooldown.
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
    }
    void onJiNengTouch(Map_Button MB)//发动技能
    {
        Debug.Log("发动！！！！");
        // Only the Select state reacts. Switching to Launch below makes any further touches during
        // the animation do nothing.
        if (jiNengState == JiNengState.Select)//未发动
        {
            // Only an empty cell is a valid landing spot. Touching an occupied cell shows a tip
            // and leaves the state at Select so the player can choose again.
            if (!MB.HaveChess())
            {
                jiNengState = JiNengState.Launch;
                // The anger cost and cooldown are charged as soon as a valid cell is chosen,
                // before any animation runs.
                Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
                MyWuJiang.AddCd(int.Parse(myJNC.CD));


                for (int i = 0; i < NoChessList.Count; i++)
                {
                    Destroy(NoChessList[i]);
                }
                NoChessList.Clear();
                // Reorders siblings so that, from bottom to top, the background, the caster and
                // the portrait panel are drawn.
                Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
                MyWuJiang.transform.SetAsLastSibling();
                Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
                Singleton<War_Data>.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
                Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
                Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
                Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(true);
                Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1;
                // The portrait starts at a random entry of IconPos and slides to the world origin
                // over 0.4 s.
                Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];
                Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
                // The chain of callbacks sets the timing: the name bar fills for 0.3 s after a 0.3
                // s delay, the name shrinks from scale 2 to 1 over 0.3 s, and after a further 0.7
                // s delay the portrait shrinks for 0.2 s.
                Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(delegate ()
                {
                    Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(true);
                    Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
                    Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(delegate ()
                    {
                        GameObject effect = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                        effect.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x, Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2f, 0);
                        Destroy(effect, 1f);
                        // On the last step the bar fill, name, scale and visibility are reset, so
                        // the next launch starts from the same state, and then the actual attack
                        // begins.
                        Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(() =>
                        {
                            Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0;
                            Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(false);
                            Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
                            Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(false);


                            Attack(MB);
                        });
                    });
                });
            }
            else
            {
                UIManager.instance.ShowTips("請選擇需要發動的空白區域");
            }
        }
    }
    void Attack(Map_Button MB)
    {

        // The first leg of the dash stops 40% of the way from the caster's current cell to the
        // target.
        Vector3 pos = GetBetweenPoint(MyWuJiang.MB.transform.position, MB.transform.position, 0.4f);
        effect = Instantiate(ResourcesMgr.Get_Prefab("EffectPrefabs/JiNeng/JiNengEffect_3"), MyWuJiang.transform);
        effect.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        effect.transform.localPosition = Vector3.zero;
        MusicManager.instance.playEffect("zhaoyun");

        // Stage one runs for 0.6 s while the caster grows to scale 2. Stage two runs for 0.25 s to
        // the target cell while it shrinks back to 1.
        MyWuJiang.transform.DOScale(2, 0.6f).SetEase(Ease.OutCirc);
        MyWuJiang.transform.DOMove(pos, 0.6f).SetEase(Ease.OutCirc).OnComplete(delegate ()//发动终点
        {
            MyWuJiang.transform.DOScale(1, 0.25f).SetEase(Ease.InExpo);
            MyWuJiang.transform.DOMove(MB.transform.position, 0.25f).SetEase(Ease.InExpo).OnComplete(() =>
            {
                Destroy(effect);
                // The board links are updated only after the caster arrives. The old cell must be
                // cleared through MyWuJiang.MB before MyWuJiang.MB is pointed at the new cell;
                // reversing these lines would clear the new cell instead.
                MB.chess = MyWuJiang;
                MyWuJiang.MB.chess = null;
                MyWuJiang.MB = MB;



                // Each of the eight surrounding cells is checked on its own. Only opposing pieces
                // are hit, each with its own damage and crit roll, and a piece whose getHP() falls
                // to zero or below is killed with Die(0).
                if (MB.UP != null && MB.UP.HaveChess() && MB.UP.chess.isOpponent())
                {
                    int shanghai;
                    bool isCritical = GetJiNengShangHai(out shanghai, MB.UP);
                    MB.UP.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.UP.transform.position, isCritical, Color.red);
                    if (MB.UP.chess.getHP() <= 0)
                    {
                        MB.UP.chess.Die(0);
                    }
                    // This local hit effect is separate from the dash effect field and removes
                    // itself after 2 s.
                    GameObject effect = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng3"));
                    effect.transform.position = new Vector3(MB.UP.transform.position.x, MB.UP.transform.position.y, 0);
                    Destroy(effect, 2f);
                }


                if (MB.LeftUP != null && MB.LeftUP.HaveChess() && MB.LeftUP.chess.isOpponent())
                {
                    int shanghai;
                    bool isCritical = GetJiNengShangHai(out shanghai, MB.LeftUP);
                    MB.LeftUP.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.LeftUP.transform.position, isCritical, Color.red);
                    if (MB.LeftUP.chess.getHP() <= 0)
                    {
                        MB.LeftUP.chess.Die(0);
                    }
                    GameObject effect = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng3"));
                    effect.transform.position = new Vector3(MB.LeftUP.transform.position.x, MB.LeftUP.transform.position.y, 0);
                    Destroy(effect, 2f);
                }


                if (MB.RightUP != null && MB.RightUP.HaveChess() && MB.RightUP.chess.isOpponent())
                {
                    int shanghai;
                    bool isCritical = GetJiNengShangHai(out shanghai, MB.RightUP);
                    MB.RightUP.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.RightUP.transform.position, isCritical, Color.red);
                    if (MB.RightUP.chess.getHP() <= 0)
                    {
                        MB.RightUP.chess.Die(0);
                    }
                    GameObject effect = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng3"));
                    effect.transform.position = new Vector3(MB.RightUP.transform.position.x, MB.RightUP.transform.position.y, 0);
                    Destroy(effect, 2f);
                }


                if (MB.Down != null && MB.Down.HaveChess() && MB.Down.chess.isOpponent())
                {
                    int shanghai;
                    bool isCritical = GetJiNengShangHai(out shanghai, MB.Down);
                    MB.Down.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Down.transform.position, isCritical, Color.red);
                    if (MB.Down.chess.getHP() <= 0)
                    {
                        MB.Down.chess.Die(0);
                    }
                    GameObject effect = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng3"));
                    effect.transform.position = new Vector3(MB.Down.transform.position.x, MB.Down.transform.position.y, 0);
                    Destroy(effect, 2f);
                }


                if (MB.LeftDown != null && MB.LeftDown.HaveChess() && MB.LeftDown.chess.isOpponent())
                {
                    int shanghai;
                    bool isCritical = GetJiNengShangHai(out shanghai, MB.LeftDown);
                    MB.LeftDown.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.LeftDown.transform.position, isCritical, Color.red);
                    if (MB.LeftDown.chess.getHP() <= 0)
                    {
                        MB.LeftDown.chess.Die(0);
                    }
                    GameObject effect = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng3"));
                    effect.transform.position = new Vector3(MB.LeftDown.transform.position.x, MB.LeftDown.transform.position.y, 0);
                    Destroy(effect, 2f);
                }


                if (MB.RightDown != null && MB.RightDown.HaveChess() && MB.RightDown.chess.isOpponent())
                {
                    int shanghai;
                    bool isCritical = GetJiNengShangHai(out shanghai, MB.RightDown);
                    MB.RightDown.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.RightDown.transform.position, isCritical, Color.red);
                    if (MB.RightDown.chess.getHP() <= 0)
                    {
                        MB.RightDown.chess.Die(0);
                    }
                    GameObject effect = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng3"));
                    effect.transform.position = new Vector3(MB.RightDown.transform.position.x, MB.RightDown.transform.position.y, 0);
                    Destroy(effect, 2f);
                }


                if (MB.Left != null && MB.Left.HaveChess() && MB.Left.chess.isOpponent())
                {
                    int shanghai;
                    bool isCritical = GetJiNengShangHai(out shanghai, MB.Left);
                    MB.Left.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Left.transform.position, isCritical, Color.red);

                    if (MB.Left.chess.getHP() <= 0)
                    {
                        MB.Left.chess.Die(0);
                    }
                    GameObject effect = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng3"));
                    effect.transform.position = new Vector3(MB.Left.transform.position.x, MB.Left.transform.position.y, 0);
                    Destroy(effect, 2f);
                }
                if (MB.Right != null && MB.Right.HaveChess() && MB.Right.chess.isOpponent())
                {
                    int shanghai;
                    bool isCritical = GetJiNengShangHai(out shanghai, MB.Right);
                    MB.Right.chess.baseHp -= shanghai;
                    Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Right.transform.position, isCritical, Color.red);

                    if (MB.Right.chess.getHP() <= 0)
                    {
                        MB.Right.chess.Die(0);
                    }
                    GameObject effect = Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng3"));
                    effect.transform.position = new Vector3(MB.Right.transform.position.x, MB.Right.transform.position.y, 0);
                    Destroy(effect, 2f);
                }


                // The screen shake runs after all hits are applied. When it finishes, the skill
                // object is destroyed, the background is hidden and ShowAni starts as a coroutine
                // on the panel.
                Singleton<War_Data>.Instance.WP.StoryPlay.transform.DOShakePosition(0.5f, 20.0f, 100).OnComplete(() =>
                {
                    Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                    Singleton<War_Data>.Instance.WP.NowJineng = null;
                    Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                    Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
                });

            });
        });

    }


    /// <summary>
    /// Returns the point at the given fraction along the line from start to end. Example: (0,0,0)
    /// to (10,0,0) at 0.4 gives (4,0,0). When start equals end, normalized yields zero and the
    /// result is start.
    /// </summary>
    Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        Vector3 dir = (end - start).normalized;
        float distance = Vector3.Distance(start, end);
        return dir * (distance * percent) + start;
    }
}
