/*
 * Casts an untargeted skill that plays the portrait intro and then gives every opponent piece a
 * buff built from the caster's stats. UseJiNeng parses myJNC.Value, pays anger and cooldown, and
 * packs the values into a pipe-joined string before starting a chain of DOTween callbacks. Only
 * the last callback applies the buffs, destroys NowJineng and starts ShowAni. Update fades LiHuiBG
 * while the state is Launch, and RobotUseJiNeng runs the same path as a player.
 */
using DG.Tweening;
using UIFrameWork;
using UnityEngine;

public class JiNeng_22 : JiNeng
{
    float shanghai;
    float baojibili;
    float baoji;

    int BuffLife;
    int moveLife;

    bool isRoboting;
    int RobitIndex;

    public override void UseJiNeng()
    {
        // Expects at least two pipe-separated fields: the first ends with one character that is
        // dropped before parsing, and the second is a plain integer.
        string[] values = myJNC.Value.Split('|');
        shanghai = float.Parse(values[0].Substring(0, values[0].Length - 1));
        BuffLife = 1;
        moveLife = int.Parse(values[1]);
        // shanghai first holds the parsed percentage and is then replaced with the scaled value:
        // "150%|2" with baseAttack 200 gives 150, then 200 * 1.5 = 300.
        shanghai = MyWuJiang.baseAttack * (shanghai / 100);
        baoji = MyWuJiang.criticalStrikeRate;
        baojibili = MyWuJiang.criticalHurtRate;
        jiNengState = JiNengState.Launch;
        Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
        MyWuJiang.AddCd(int.Parse(myJNC.CD));
        // Built now, before the tweens, so the buffs receive the stats as they were at launch,
        // joined as shanghai|baoji|baojibili|BuffLife|moveLife.
        string myInfo = shanghai + "|" + baoji + "|" + baojibili + "|" + BuffLife + "|" + moveLife;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
        MyWuJiang.transform.SetAsLastSibling();
        Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
        Singleton<War_Data>.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
        Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
        Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(true);
        Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1.0f;
        // Picks a random start position from IconPos, and the next line slides the portrait from
        // there to the origin in 0.4 s.
        Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];

        Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
        // Each step starts in the previous step's OnComplete: the name bar fills after 0.3 s, the
        // name shrinks from scale 2 to 1, a name effect spawns 2 units below it, then after 0.7 s
        // the portrait shrinks away in 0.2 s.
        Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(delegate ()
         {
             Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(true);
             Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
             Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(
                 delegate ()
                 {
                     var nameEffect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                     nameEffect.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x, Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2.0f, 0);
                     GameObject.Destroy(nameEffect, 1.0f);

                     Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(delegate ()
                     {
                         // Restores the fill, scale and visibility set during the intro, so the
                         // next skill starts from the same portrait state.
                         Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0f;
                         Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(false);
                         Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
                         Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(false);
                         MusicManager.instance.playEffect("simayi");
                         for (int index = 0; index < Singleton<War_Data>.Instance.ChessList.Count; index++)
                         {
                             if (Singleton<War_Data>.Instance.ChessList[index].isOpponent())
                             {
                                 // Passes buff type 2 with the packed string; a null result is
                                 // skipped, so BuffList gets no null entries from here.
                                 var buff = MapBuffFactory.PKCreateChess(Singleton<War_Data>.Instance.ChessList[index], 2, myJNC.Info, myInfo);
                                 if (buff != null)
                                     Singleton<War_Data>.Instance.ChessList[index].BuffList.Add(buff);
                             }
                         }
                         // Ends the cast: the skill object is destroyed and the reference cleared
                         // before ShowAni resumes.
                         Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                         Singleton<War_Data>.Instance.WP.NowJineng = null;
                         Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                         Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());

                     });

                 });

         }
        );
    }

    private void Update()
    {
        // effectFactor was set to 1.0 at launch and falls by one unit per second of frame time.
        if (jiNengState == JiNengState.Launch)
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1f * Time.deltaTime;
    }

    public override void RobotUseJiNeng()
    {
        isRoboting = true;
        UseJiNeng();
    }
    public override bool RobotCanUse()
    {
        // Robots may always cast this skill, since it needs no target.
        return true;
    }
}
