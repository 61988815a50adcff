/*
 * Runs a melee skill against one opponent piece in the four cells next to the owner. UseJiNeng
 * (player) or RobotCanUse (robot) parses the skill value into a damage multiplier and an anger
 * reward, then fills MBList with the adjacent opponents. A JINNENG_TOUCH event (or RobotUseJiNeng)
 * then reaches onJiNengTouch, which acts only in the Select state and only on a cell in MBList. It
 * charges anger and cooldown, then runs a chained tween sequence: portrait, name banner, two dash
 * passes, damage, and possible kill. The damage comes from GetJiNengShangHai.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class JiNeng_13 : JiNeng
{
	/// <summary>
	/// Damage multiplier taken from the first field of the skill value.
	/// </summary>
	private float jinengAttack;

	/// <summary>
	/// Anger given to the current player when the hit kills the target.
	/// </summary>
	private int jinengAnger;

	/// <summary>
	/// Hit effect parented to the target; destroyed when the second dash ends.
	/// </summary>
	private GameObject effect;

	private List<string> doubleJumList = new List<string>();

	/// <summary>
	/// Cells holding adjacent opponents; a touch on any other cell is rejected.
	/// </summary>
	private List<Map_Button> MBList = new List<Map_Button>();

	/// <summary>
	/// Example: a value of "150%|20" drops the final character of the first field, giving 1.5 and
	/// 20.
	/// </summary>
	public override void UseJiNeng()
	{
		string[] values = myJNC.Value.Split('|');
		jinengAttack = float.Parse(values[0].Substring(0, values[0].Length - 1)) / 100f;
		jinengAnger = int.Parse(values[1]);
		Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(value: true);
		Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(value: true);
		Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
		Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
		Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
		// Each adjacent cell must exist, be occupied and hold an opponent. Moving the piece to the
		// end of its sibling list draws it over its siblings, so valid targets show above the
		// skill background.
		if (MyWuJiang.MB.UP && MyWuJiang.MB.UP.HaveChess() && MyWuJiang.MB.UP.chess.isOpponent())
		{
			MyWuJiang.MB.UP.chess.transform.SetAsLastSibling();
			MBList.Add(MyWuJiang.MB.UP);
		}
		if (MyWuJiang.MB.Down && MyWuJiang.MB.Down.HaveChess() && MyWuJiang.MB.Down.chess.isOpponent())
		{
			MyWuJiang.MB.Down.chess.transform.SetAsLastSibling();
			MBList.Add(MyWuJiang.MB.Down);
		}
		if (MyWuJiang.MB.Left && MyWuJiang.MB.Left.HaveChess() && MyWuJiang.MB.Left.chess.isOpponent())
		{
			MyWuJiang.MB.Left.chess.transform.SetAsLastSibling();
			MBList.Add(MyWuJiang.MB.Left);
		}
		if (MyWuJiang.MB.Right && MyWuJiang.MB.Right.HaveChess() && MyWuJiang.MB.Right.chess.isOpponent())
		{
			MyWuJiang.MB.Right.chess.transform.SetAsLastSibling();
			MBList.Add(MyWuJiang.MB.Right);
		}
	}

	private void Update()
	{
		if (jiNengState == JiNengState.Launch)
		{
			// Fades the portrait background by one unit per second from the 1 set at launch.
			Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1f * Time.deltaTime;
		}
	}

	public override void RobotUseJiNeng()
	{
		Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(value: true);
		Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(value: false);
		// Random.Range with ints excludes the upper bound, so any index in the list can be picked.
		// This expects RobotCanUse to have returned true, which means MBList is not empty.
		onJiNengTouch(MBList[Random.Range(0, MBList.Count)]);
	}

	/// <summary>
	/// Same parsing and neighbour scan as UseJiNeng, without the sibling reordering. It reports
	/// whether any target exists.
	/// </summary>
	public override bool RobotCanUse()
	{
		string[] values = myJNC.Value.Split('|');
		jinengAttack = float.Parse(values[0].Substring(0, values[0].Length - 1)) / 100f;
		jinengAnger = int.Parse(values[1]);
		if (MyWuJiang.MB.UP && MyWuJiang.MB.UP.HaveChess() && MyWuJiang.MB.UP.chess.isOpponent())
		{
			MBList.Add(MyWuJiang.MB.UP);
		}
		if (MyWuJiang.MB.Down && MyWuJiang.MB.Down.HaveChess() && MyWuJiang.MB.Down.chess.isOpponent())
		{
			MBList.Add(MyWuJiang.MB.Down);
		}
		if (MyWuJiang.MB.Left && MyWuJiang.MB.Left.HaveChess() && MyWuJiang.MB.Left.chess.isOpponent())
		{
			MBList.Add(MyWuJiang.MB.Left);
		}
		if (MyWuJiang.MB.Right && MyWuJiang.MB.Right.HaveChess() && MyWuJiang.MB.Right.chess.isOpponent())
		{
			MBList.Add(MyWuJiang.MB.Right);
		}
		if (MBList.Count > 0)
		{
			return true;
		}
		return false;
	}

	public override bool GetJiNengShangHai(out int shanghai, Map_Button MB)
	{
		// Example: base attack 100, multiplier 1.5 and target reduction 0.2 give 120.
		float damage = MyWuJiang.baseAttack * jinengAttack * (1f - MB.chess.finalInjuryFree);
		shanghai = (int)Math.Round(damage, MidpointRounding.AwayFromZero);
		// Example: a strike rate of 0.3 minus a resistance of 0.1 gives 20. Random.Range(0,100)
		// returns 0 to 99, so this is a 20% chance. A rate of zero or below never crits.
		float criticalRate = MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate;
		criticalRate *= 100f;
		if (Random.Range(0, 100) < criticalRate)
		{
			// The crit multiplier scales the unrounded damage, so rounding happens only once. The
			// return value tells the caller to show crit text.
			damage *= MyWuJiang.criticalHurtRate;
			shanghai = (int)Math.Round(damage, MidpointRounding.AwayFromZero);
			return true;
		}
		return false;
	}

	private void Awake()
	{
		// Paired with the removals in OnDestroy, so a destroyed skill stops reacting to touches
		// and give-ups.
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
		Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
		Singleton<War_Data>.Instance.WP.NowJineng = null;
		Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(value: false);
	}

	private void onJiNengTouch(Map_Button MB)
	{
		if (jiNengState != JiNengState.Select)
		{
			return;
		}
		if (MBList.Contains(MB))
		{
			Debug.Log("发动！！！！");
			jiNengState = JiNengState.Launch;
			// Cost and cooldown are charged before any animation. Later touches are ignored
			// because the state is no longer Select.
			Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
			MyWuJiang.AddCd(int.Parse(myJNC.CD));
			jiNengState = JiNengState.Launch;
			Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(value: false);
			Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
			Singleton<War_Data>.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
			Debug.Log(MyWuJiang.Icon);
			Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
			Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(value: true);
			Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1f;
			// The portrait starts at a random preset position and eases to the origin in 0.4 s.
			Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];
			Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
			// The name bar fills after a 0.3 s delay. The name then drops from scale 2 to 1, a
			// name effect lives for 1 s, and the portrait shrinks away after 0.7 s.
			Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1f, 0.3f).SetDelay(0.3f).OnComplete(delegate
			{
				Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(value: true);
				Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2f, 2f, 2f);
				Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBounce).OnComplete(delegate
				{
					GameObject nameEffect = Object.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
					nameEffect.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x, Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2f);
					Object.Destroy(nameEffect, 1f);
					Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0f, 0.2f).SetDelay(0.7f).OnComplete(delegate
					{
						// Resets the portrait UI so the next skill starts from a clean state.
						Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0f;
						Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(value: false);
						Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
						Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(value: false);
						// Damage is rolled once, here, and the same value is shown and subtracted
						// later.
						bool isBao = GetJiNengShangHai(out var shanghai, MB);
						Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
						MB.chess.transform.SetAsLastSibling();
						effect = Object.Instantiate(ResourcesMgr.Get_Prefab("EffectPrefabs/JiNeng/JiNengEffect_13"), MB.chess.transform);
						effect.transform.localPosition = Vector3.zero;
						MusicManager.instance.playEffect("xiahouchun");
						// First pass: the unit jumps to the offset (130, 90) from the target and
						// dashes to (-140, -140) in 0.2 s.
						MyWuJiang.transform.localPosition = MB.chess.transform.localPosition + new Vector3(130f, 90f);
						MyWuJiang.transform.DOLocalMove(MB.chess.transform.localPosition + new Vector3(-140f, -140f), 0.2f).OnComplete(delegate
						{
							MyWuJiang.transform.localPosition = MB.chess.transform.localPosition + new Vector3(-200f, 0f);
							MusicManager.instance.playEffect("xiahouchun");
							// Second pass: the unit dashes from (-200, 0) to (180, -35). Its
							// completion returns the unit to its own cell, cleans up the skill and
							// starts ShowAni.
							MyWuJiang.transform.DOLocalMove(MB.chess.transform.localPosition + new Vector3(180f, -35f), 0.2f).OnComplete(delegate
							{
								MyWuJiang.transform.position = MyWuJiang.MB.transform.position;
								Object.Destroy(effect);
								Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
								Singleton<War_Data>.Instance.WP.NowJineng = null;
								Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(value: false);
								Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
							});
							// These lines run as soon as the second dash starts, not when it ends,
							// so the damage lands during the dash.
							Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.transform.position, isBao, Color.red);
							MB.chess.baseHp -= shanghai;
							// The kill reward uses the anger parsed from the skill value and is
							// shown at the target's position.
							if (MB.chess.getHP() <= 0)
							{
								Singleton<War_Data>.Instance.Now_Player.AddAnger(jinengAnger, MB.transform.position);
								MB.chess.Die();
							}
						});
					});
				});
			});
		}
		else
		{
			UIFrameWork.UIManager.instance.ShowTips("請選擇高亮的敵方棋子作為攻擊目標");
		}
	}

	/// <summary>
	/// Linear interpolation along the segment. For example, start (0,0,0), end (10,0,0) and percent
	/// 0.3 give (3,0,0). If start equals end, the normalized direction is zero, so start is
	/// returned.
	/// </summary>
	private Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
	{
		Vector3 direction = (end - start).normalized;
		float distance = Vector3.Distance(start, end);
		return direction * (distance * percent) + start;
	}
}
