/*
 * Runs a skill that cuts the opposing player's action power for its next turn. `UseJiNeng` charges
 * the cost at once, then plays a chain of tweens: the portrait slides in, the name bar fills, and
 * the name scales down. When the portrait shrinks away, the chain spawns the skill effect and
 * starts `Show`. `Show` waits, applies the power change and tears the skill down. `Update` fades
 * the portrait background while the skill is in the launch state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UIFrameWork;

public class JiNeng_11 : JiNeng
{
    private int Kou;
    GameObject effect;
    private bool isRoboting = false;
    private int RobitIndex;

    public override void UseJiNeng()
    {
        // The value text must be a plain integer, since it is parsed directly into the amount of
        // power removed.
        Kou=int.Parse(myJNC.Value);
        Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
        MyWuJiang.AddCd(Int32.Parse(myJNC.CD));
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);

        Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
        Singleton<War_Data>.Instance.WP.LiHuiImage.sprite =
            ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
        Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
        Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(true);
        Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1;
        // The portrait starts at a random preset position and eases to the origin over 0.4 s with
        // a slight overshoot.
        Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[UnityEngine.Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];
        Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
        Singleton<War_Data>.Instance.WP.LiHuiNameBG
            .DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(delegate
            {
                Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(true);
                Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2f, 2f, 2f);
                Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart)
                    .OnComplete(delegate
                    {
                        var nameEffect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                        // The name effect appears 2 world units below the name and is destroyed
                        // after 1 second.
                        nameEffect.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x,Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y-2,0);
                        GameObject.Destroy(nameEffect,1);

                        Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f)
                            .OnComplete(delegate
                            {
                                Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0;
                                Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(false);
                                Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
                                Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(false);
                                MusicManager.instance.playEffect("sunquan");
                                effect = UnityEngine.Object.Instantiate(
                                    ResourcesMgr.Get_Prefab("EffectOther/JiNeng11"), MyWuJiang.transform);
                                effect.transform.localPosition = Vector3.zero;
                                StartCoroutine(Show());
                            });
                    });
            });
    }

    private void Update()
    {
        if (jiNengState == JiNengState.Launch)
        {
            // Lowers the fade factor by 1 per second from the 1 set in `UseJiNeng`, so it reaches
            // 0 after one second of launch.
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1f * Time.deltaTime;
        }
    }

    IEnumerator Show()
    {
        yield return new WaitForSeconds(1.5f);
        UIManager.instance.ShowTips("敵方下回合可用行動力-" + Kou);
        if (Singleton<War_Data>.Instance.WP.Toggle2.isOn)
        {
            // With two players, `(PlayerIndex + 1) % 2` selects the other one: 0 gives 1 and 1
            // gives 0. With the toggle on, power is overwritten with −Kou; otherwise it is
            // reduced. For example, power 5 and Kou 2 give −2 in the first case and 3 in the
            // second.
            Singleton<War_Data>.Instance.PlayerList[(Singleton<War_Data>.Instance.PlayerIndex + 1) % 2].Power = -Kou;
        }
        else
        {
            Singleton<War_Data>.Instance.PlayerList[(Singleton<War_Data>.Instance.PlayerIndex + 1) % 2].Power -= Kou;
        }

        UnityEngine.Object.Destroy(effect);
        UnityEngine.Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
        Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
    }

    /// <summary>
    /// A robot uses the same animated path as a player.
    /// </summary>
    public override void RobotUseJiNeng()
    {
        isRoboting = true;
        UseJiNeng();
    }

    /// <summary>
    /// No board plan is needed, since the effect always targets the opposing player.
    /// </summary>
    public override bool RobotCanUse()
    {
        return true;
    }
}
