/*
 * Runs an area skill that damages the opponent pieces on a chosen map cell and on its eight
 * neighbours. A human player starts it through UseJiNeng, which shows the selection overlay and
 * marks empty cells, and then picks a cell through the JINNENG_TOUCH event. The robot starts it
 * through RobotCanUse and RobotUseJiNeng, which call onJiNengTouch directly. onJiNengTouch moves
 * jiNengState from Select to Launch and plays a portrait and name animation; only when those
 * tweens finish does it start Attack, which deals the damage, spends Power and anger, adds
 * cooldown and removes the skill object. Damage scales with the Power the player still holds, so
 * Power is zeroed only after every hit.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class JiNeng_18 : JiNeng
{
    /// <summary>
    /// Damage factor per point of Power, parsed from myJNC.Value in UseJiNeng or RobotCanUse.
    /// GetJiNengShangHai reads it, so one of those must run before Attack.
    /// </summary>
    private float canKillIndex;
    private int selectType;
    bool isRoboting;
    int RobitIndex;
    /// <summary>
    /// Spawned skill effect, kept in a field so Attack can destroy it after its final one-second
    /// wait.
    /// </summary>
    GameObject effect;
    public override void UseJiNeng()
    {
        // With zero Power, GetJiNengShangHai would yield zero damage, so the skill is dropped
        // through onGiveUp before any overlay is shown.
        if (War_Data.Instance.Now_Player.Power <= 0)
        {
            onGiveUp();
            UIFrameWork.UIManager.instance.ShowTips("行動力為0");
            return;
        }

        War_Data.Instance.WP.JiNengBG.SetActive(true);
        War_Data.Instance.WP.JiNengBG_AllSelect.SetActive(true);
        War_Data.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
        War_Data.Instance.WP.JiNengBG.transform.SetAsLastSibling();
        transform.SetAsLastSibling();

        // Pieces on occupied cells are raised above the overlay. Empty cells with Id above 0 get a
        // NoChess marker, kept in NoChessList so onJiNengTouch can remove it.
        for (int i = 0; i < War_Data.Instance.Map_ButtonList.Count; i++)
        {
            if (War_Data.Instance.Map_ButtonList[i].HaveChess())
            {
                War_Data.Instance.Map_ButtonList[i].chess.transform.SetAsLastSibling();
            }
            else if (War_Data.Instance.Map_ButtonList[i].Id > 0)
            {
                GameObject go = GameObject.Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                go.transform.position = War_Data.Instance.Map_ButtonList[i].transform.position;
                NoChessList.Add(go);
            }
        }
        // Drops the last character of Value and divides by 100, so a Value such as "30%" gives
        // 0.3. An empty Value makes Substring throw.
        canKillIndex = float.Parse(myJNC.Value.Substring(0, myJNC.Value.Length - 1)) / 100f;
    }
    private void Update()
    {
        if (jiNengState == JiNengState.Launch)
        {
            // effectFactor goes down by 1 every second while the state is Launch, so it reaches 0
            // about 1 second after onJiNengTouch sets it to 1. Nothing here clamps it, so it keeps
            // going below 0 for as long as the state stays Launch.
            War_Data.Instance.WP.LiHuiBG.effectFactor -= 1f * Time.deltaTime;
        }
    }
    public override void RobotUseJiNeng()
    {
        isRoboting = true;
        War_Data.Instance.WP.JiNengBG.SetActive(true);
        // The all-select overlay stays hidden here because the target is chosen in code just
        // below.
        War_Data.Instance.WP.JiNengBG_AllSelect.SetActive(false);
        // Any non-soldier opponent may be picked; RobotCanUse has checked that one stands.
        List<Chess> enemies = War_Data.Instance.ChessList.FindAll(a => a.isOpponent() && !a.isSoldier);

        // Random.Range with ints excludes its upper bound, so any index from 0 to Count-1 can be
        // drawn.
        onJiNengTouch(enemies[Random.Range(0, enemies.Count)].MB);

    }
    public override bool RobotCanUse()
    {
        // canKillIndex is parsed here as well because the robot path never calls UseJiNeng, yet
        // Attack's damage depends on it.
        canKillIndex = float.Parse(myJNC.Value.Substring(0, myJNC.Value.Length - 1)) / 100f;
        // Random.Range(0, 3) yields 0, 1 or 2. Even with more than 3 Power and a valid target, the
        // robot therefore uses the skill on one call in three.
        if (War_Data.Instance.Now_Player.Power > 3 && Random.Range(0, 3) == 0 && War_Data.Instance.ChessList.Exists(a => a.isOpponent() && !a.isSoldier))
        {
            return true;
        }
        else
        {
            // When the robot declines, the skill object is destroyed and NowJineng cleared right
            // here.
            Destroy(War_Data.Instance.WP.NowJineng.gameObject);
            War_Data.Instance.WP.NowJineng = null;
            return false;
        }
    }

    private void Awake()
    {
        // The handlers are registered for the object's lifetime. OnDestroy removes them so a
        // destroyed skill no longer receives touch or give-up events.
        EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.AddListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }
    private void OnDestroy()
    {
        EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }
    private void onGiveUp()
    {
        // Only a skill still waiting for a target can be given up. Once onJiNengTouch has switched
        // to Launch, the attack runs to its end.
        if (jiNengState != JiNengState.Select) return;
        Destroy(War_Data.Instance.WP.NowJineng.gameObject);
        War_Data.Instance.WP.NowJineng = null;
        War_Data.Instance.WP.JiNengBG.SetActive(false);

        // ShowAni is restarted here only when isFirst is true.
        if (isFirst)
        {
            War_Data.Instance.WP.StartCoroutine(War_Data.Instance.WP.ShowAni());
        }
    }
    Chess MoveHow;
    bool isFirst;
    List<GameObject> NoChessList = new List<GameObject>();
    private void onJiNengTouch(Map_Button MB)
    {
        Debug.Log("发动！！！！");
        // Switching to Launch below makes later touches and give-ups return early, so the handler
        // acts only once.
        if (jiNengState != JiNengState.Select) return;
        foreach (var item in NoChessList)
        {
            Destroy(item);
        }
        NoChessList.Clear();

        jiNengState = JiNengState.Launch;
        War_Data.Instance.WP.JiNengBG.transform.SetAsLastSibling();
        War_Data.Instance.WP.LiHui.SetAsLastSibling();
        War_Data.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
        War_Data.Instance.WP.LiHuiName.text = myJNC.Name;
        War_Data.Instance.WP.JiNengBG_AllSelect.SetActive(false);
        War_Data.Instance.WP.LiHui.gameObject.SetActive(true);
        War_Data.Instance.WP.LiHuiBG.effectFactor = 1f;

        // The portrait starts at a random entry of IconPos and slides to the origin over 0.4 s.
        War_Data.Instance.WP.LiHuiImage.transform.localPosition = War_Data.Instance.IconPos[Random.Range(0, War_Data.Instance.IconPos.Length)];
        War_Data.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
        // Chained tweens: the name banner fills from 0.3 s to 0.6 s, then the name shrinks from
        // double size over 0.3 s, then the portrait waits 0.7 s and shrinks for 0.2 s. Attack
        // therefore starts about 1.8 s after the touch.
        War_Data.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(() =>
        {
            War_Data.Instance.WP.LiHuiName.gameObject.SetActive(true);
            War_Data.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
            War_Data.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(() =>
            {
                GameObject go = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                // The name effect is placed 2 units below the skill name and destroyed after one
                // second.
                go.transform.position = new Vector3(War_Data.Instance.WP.LiHuiName.transform.position.x, War_Data.Instance.WP.LiHuiName.transform.position.y - 2, 0);
                Destroy(go, 1f);
                War_Data.Instance.WP.LiHui.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(() =>
                {
                    // Resets the banner fill, the name and the portrait scale so the next launch
                    // starts from the same state.
                    War_Data.Instance.WP.LiHuiNameBG.fillAmount = 0;
                    War_Data.Instance.WP.LiHuiName.gameObject.SetActive(false);
                    War_Data.Instance.WP.LiHui.transform.localScale = Vector3.one;
                    War_Data.Instance.WP.LiHui.gameObject.SetActive(false);

                    // Attack begins only once the whole animation chain has finished.
                    StartCoroutine(Attack(MB));
                });
            });
        });
    }

    IEnumerator Attack(Map_Button MB)
    {
        effect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng18"));
        effect.transform.position = new Vector3(MB.transform.position.x, MB.transform.position.y, 0);
        effect.transform.eulerAngles = new Vector3(45, 0, 0);
        effect.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
        // The 0.3 s wait lets the effect play before damage lands. The shake lasts 0.5 s with
        // strength 20, vibrato 100 and randomness 90, without snapping and fading out.
        yield return new WaitForSeconds(0.3f);
        War_Data.Instance.WP.StoryPlay.transform.DOShakePosition(0.5f, 20, 100, 90,false,true);
        // The target cell and each of its eight neighbours are handled the same way. Only a cell
        // holding an opponent piece takes damage: the piece is brought to the front, the amount is
        // shown in red, and a piece left at zero HP or below dies. Neighbour links are
        // null-checked before use.
        if (MB.HaveChess() && MB.chess.isOpponent())
        {
            MB.chess.transform.SetAsLastSibling();
            int shanghai;
            bool isBaoJi = GetJiNengShangHai(out shanghai, MB);
            // Damage is subtracted from baseHp, while the death check reads getHP().
            MB.chess.baseHp -= shanghai;
            War_Data.Instance.WP.TextEffect("-" + shanghai, MB.transform.position, isBaoJi, Color.red);
            if (MB.chess.getHP() <= 0)
            {
                MB.chess.Die();
            }
        }
        if (MB.UP != null && MB.UP.HaveChess() && MB.UP.chess.isOpponent())
        {
            MB.UP.chess.transform.SetAsLastSibling();
            int shanghai;
            bool isBaoJi = GetJiNengShangHai(out shanghai, MB.UP);
            MB.UP.chess.baseHp -= shanghai;
            War_Data.Instance.WP.TextEffect("-" + shanghai, MB.UP.transform.position, isBaoJi, Color.red);
            if (MB.UP.chess.getHP() <= 0)
            {
                MB.UP.chess.Die();
            }
        }
        if (MB.Down != null && MB.Down.HaveChess() && MB.Down.chess.isOpponent())
        {
            MB.Down.chess.transform.SetAsLastSibling();
            int shanghai;
            bool isBaoJi = GetJiNengShangHai(out shanghai, MB.Down);
            MB.Down.chess.baseHp -= shanghai;
            War_Data.Instance.WP.TextEffect("-" + shanghai, MB.Down.transform.position, isBaoJi, Color.red);
            if (MB.Down.chess.getHP() <= 0)
            {
                MB.Down.chess.Die();
            }
        }
        if (MB.Left != null && MB.Left.HaveChess() && MB.Left.chess.isOpponent())
        {
            MB.Left.chess.transform.SetAsLastSibling();
            int shanghai;
            bool isBaoJi = GetJiNengShangHai(out shanghai, MB.Left);
            MB.Left.chess.baseHp -= shanghai;
            War_Data.Instance.WP.TextEffect("-" + shanghai, MB.Left.transform.position, isBaoJi, Color.red);
            if (MB.Left.chess.getHP() <= 0)
            {
                MB.Left.chess.Die();
            }
        }
        if (MB.Right != null && MB.Right.HaveChess() && MB.Right.chess.isOpponent())
        {
            MB.Right.chess.transform.SetAsLastSibling();
            int shanghai;
            bool isBaoJi = GetJiNengShangHai(out shanghai, MB.Right);
            MB.Right.chess.baseHp -= shanghai;
            War_Data.Instance.WP.TextEffect("-" + shanghai, MB.Right.transform.position, isBaoJi, Color.red);
            if (MB.Right.chess.getHP() <= 0)
            {
                MB.Right.chess.Die();
            }
        }
        if (MB.LeftUP != null && MB.LeftUP.HaveChess() && MB.LeftUP.chess.isOpponent())
        {
            MB.LeftUP.chess.transform.SetAsLastSibling();
            int shanghai;
            bool isBaoJi = GetJiNengShangHai(out shanghai, MB.LeftUP);
            MB.LeftUP.chess.baseHp -= shanghai;
            War_Data.Instance.WP.TextEffect("-" + shanghai, MB.LeftUP.transform.position, isBaoJi, Color.red);
            if (MB.LeftUP.chess.getHP() <= 0)
            {
                MB.LeftUP.chess.Die();
            }
        }
        if (MB.LeftDown != null && MB.LeftDown.HaveChess() && MB.LeftDown.chess.isOpponent())
        {
            MB.LeftDown.chess.transform.SetAsLastSibling();
            int shanghai;
            bool isBaoJi = GetJiNengShangHai(out shanghai, MB.LeftDown);
            MB.LeftDown.chess.baseHp -= shanghai;
            War_Data.Instance.WP.TextEffect("-" + shanghai, MB.LeftDown.transform.position, isBaoJi, Color.red);
            if (MB.LeftDown.chess.getHP() <= 0)
            {
                MB.LeftDown.chess.Die();
            }
        }
        if (MB.RightUP != null && MB.RightUP.HaveChess() && MB.RightUP.chess.isOpponent())
        {
            MB.RightUP.chess.transform.SetAsLastSibling();
            int shanghai;
            bool isBaoJi = GetJiNengShangHai(out shanghai, MB.RightUP);
            MB.RightUP.chess.baseHp -= shanghai;
            War_Data.Instance.WP.TextEffect("-" + shanghai, MB.RightUP.transform.position, isBaoJi, Color.red);
            if (MB.RightUP.chess.getHP() <= 0)
            {
                MB.RightUP.chess.Die();
            }
        }
        if (MB.RightDown != null && MB.RightDown.HaveChess() && MB.RightDown.chess.isOpponent())
        {
            MB.RightDown.chess.transform.SetAsLastSibling();
            int shanghai;
            bool isBaoJi = GetJiNengShangHai(out shanghai, MB.RightDown);
            MB.RightDown.chess.baseHp -= shanghai;
            War_Data.Instance.WP.TextEffect("-" + shanghai, MB.RightDown.transform.position, isBaoJi, Color.red);
            if (MB.RightDown.chess.getHP() <= 0)
            {
                MB.RightDown.chess.Die();
            }
        }
        // Power is zeroed only after all nine cells are hit, because GetJiNengShangHai multiplies
        // by the current Power. Moving this line up would make every later hit deal zero damage.
        War_Data.Instance.Now_Player.Power = 0;
        War_Data.Instance.Now_Player.ReduceAnger(myJNC.Power);
        // myJNC.CD must be an integer string, or int.Parse throws before the cleanup below runs.
        MyWuJiang.AddCd(int.Parse(myJNC.CD));
        // After a one-second pause the effect, the skill object and the overlay are removed.
        // ShowAni is started on WP rather than on this component.
        yield return new WaitForSeconds(1f);
        Destroy(effect);
        Destroy(War_Data.Instance.WP.NowJineng.gameObject);
        War_Data.Instance.WP.NowJineng = null;
        War_Data.Instance.WP.JiNengBG.SetActive(false);

        War_Data.Instance.WP.StartCoroutine(War_Data.Instance.WP.ShowAni());
    }



    public override bool GetJiNengShangHai(out int shanghai, Map_Button MB)
    {
        // Base damage is baseAttack × canKillIndex × Power × (1 − finalInjuryFree), rounded with
        // halves away from zero. For example, baseAttack 100, canKillIndex 0.3, Power 4 and
        // finalInjuryFree 0.25 give 90.
        float shanghai1 = MyWuJiang.baseAttack * (canKillIndex * War_Data.Instance.Now_Player.Power) * (1 - MB.chess.finalInjuryFree);
        Debug.Log(MyWuJiang.baseAttack + "=" + canKillIndex + "==" + War_Data.Instance.Now_Player.Power + "==" + MB.chess.finalInjuryFree);
        shanghai = (int)System.Math.Round(shanghai1, 0, System.MidpointRounding.AwayFromZero);
        // Crit chance is criticalStrikeRate minus antiStrikeRate, as a percent: 0.2 − 0.05 gives
        // 15. Random.Range(0, 100) returns 0 to 99, so 15 of 100 draws crit. A difference of 0 or
        // less never crits, and 1 or more always does.
        float bijiRate1 = MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate;
        bijiRate1 = bijiRate1 * 100;

        if (Random.Range(0, 100) < bijiRate1)
        {
            // The crit multiplier applies to the unrounded value, which is then rounded again: 90
            // × 1.5 gives 135. Returning true tells the caller to show the number as a crit.
            shanghai1 = shanghai1 * MyWuJiang.criticalHurtRate;
            shanghai = (int)System.Math.Round(shanghai1, 0, System.MidpointRounding.AwayFromZero);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the point at percent of the way from start to end: start (0,0,0), end (4,0,0) and
    /// 0.5 give (2,0,0). Equal points give start, because normalizing the zero vector yields zero.
    /// </summary>
    private Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        Vector3 vector3 = (end - start).normalized;
        float distance = Vector3.Distance(start, end);
        return vector3 * (distance * percent) + start;
    }

}
