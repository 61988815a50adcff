/*
 * Runs a skill that plays a portrait-and-name intro animation and then gives each opposing chess
 * piece a buff. UseJiNeng parses myJNC.Value into a fraction and a duration, spends the player's
 * anger, adds the cooldown, and starts a chain of DOTween callbacks. Only the last callback
 * applies the buffs, destroys the current skill object, hides the skill background and starts
 * ShowAni. The robot path sets its flag and calls UseJiNeng, and RobotCanUse always returns true.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

public class JiNeng_16_old2 : JiNeng
{

	/// <summary>
	/// Fraction parsed from the first field of myJNC.Value and passed on to the buffs.
	/// </summary>
	float shanghai;

	int BuffLife;
	bool isRoboting;
	int RobitIndex;
	/// <summary>
	/// 技能發動
	/// </summary>
	public override void UseJiNeng()
	{

		string[] values = myJNC.Value.Split('|');
        // The first field loses its last character before parsing and is divided by 100, so "25%"
        // gives 0.25. A second "|"-separated field must exist, or the next line throws.
        shanghai = float.Parse(values[0].Substring(0, values[0].Length - 1)) / 100;
        BuffLife = int.Parse(values[1]);

        jiNengState = JiNengState.Launch;

		War_Data.Instance.Now_Player.ReduceAnger(myJNC.Power);
		MyWuJiang.AddCd(int.Parse(myJNC.CD));

        // Fraction and duration are rejoined, so 0.25 and 3 become "0.25|3". This string is what
        // the buff factory receives for every target.
        string Value = shanghai + "|" + BuffLife;


		War_Data.Instance.WP.JiNengBG.SetActive(true);
		War_Data.Instance.WP.JiNengBG.transform.SetAsLastSibling();

		MyWuJiang.transform.SetAsLastSibling();
		War_Data.Instance.WP.LiHui.SetAsLastSibling();



		War_Data.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb( MyWuJiang.Icon);
		War_Data.Instance.WP.LiHuiName.text = myJNC.Name;
		War_Data.Instance.WP.JiNengBG_AllSelect.SetActive(false);
		War_Data.Instance.WP.LiHui.gameObject.SetActive(true);
		War_Data.Instance.WP.LiHuiBG.effectFactor = 1;
		// The portrait starts at a random entry of IconPos and eases back to the origin over 0.4
		// s.
		War_Data.Instance.WP.LiHuiImage.transform.localPosition = War_Data.Instance.IconPos[Random.Range(0, War_Data.Instance.IconPos.Length)];
		War_Data.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f, false).SetEase(Ease.OutBack);
		// The name bar fills after a 0.3 s delay, then the name scales from 2 down to 1, then the
		// portrait shrinks away after another 0.7 s. The buffs are applied only once this whole
		// chain finishes.
		War_Data.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(delegate
		{
			War_Data.Instance.WP.LiHuiName.gameObject.SetActive(true);
			War_Data.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
			War_Data.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(delegate
			{
				GameObject Go = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
				Go.transform.position = new Vector3(War_Data.Instance.WP.LiHuiName.transform.position.x, War_Data.Instance.WP.LiHuiName.transform.position.y - 2, 0);
				GameObject.Destroy(Go, 1);

				War_Data.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(() =>
				{
					War_Data.Instance.WP.LiHuiNameBG.fillAmount = 0;
					War_Data.Instance.WP.LiHuiName.gameObject.SetActive(false);
					War_Data.Instance.WP.LiHui.transform.localScale = Vector3.one;
					War_Data.Instance.WP.LiHui.gameObject.SetActive(false);

					for (int z = 0; z < War_Data.Instance.ChessList.Count; z++)
					{
						if (War_Data.Instance.ChessList[z].isOpponent())
						{
							// Pieces for which the factory returns null get nothing added to their
							// BuffList.
							Buff B = MapBuffFactory.PKCreateChess(War_Data.Instance.ChessList[z], 4, myJNC.Info, Value);
							if (B != null)
							{
								War_Data.Instance.ChessList[z].BuffList.Add(B);
							}
						}
					}
					GameObject.Destroy(War_Data.Instance.WP.NowJineng.gameObject);

					War_Data.Instance.WP.NowJineng = null;
					War_Data.Instance.WP.JiNengBG.SetActive(false);

					War_Data.Instance.WP.StartCoroutine(War_Data.Instance.WP.ShowAni());
				});
			});
		});
	}

	/// <summary>
	/// 机器人释放技能
	/// </summary>
	public override void RobotUseJiNeng()
	{
		isRoboting = true;
		UseJiNeng();


	}
	public override bool RobotCanUse()
	{

		return true;

	}
}
