/*
 * Runs a chain-lightning style skill: one enemy piece is picked by touch or by the robot, a
 * portrait intro plays, and then a projectile strikes that piece and jumps on to enemy neighbours
 * above, below, left and right. RobotCanUse, or UseJiNeng for a player, first parses the damage
 * factors and the hop budget from myJNC.Value. onJiNengTouch starts the intro, whose last tween
 * callback calls Attack. Attack recurses through tween callbacks and shares maxAttackIndex,
 * doubleJumList and isFinish across all branches. The closing step destroys the active skill
 * object, hides the skill overlay and starts ShowAni, and it runs once.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class JiNeng_14 : JiNeng
{
	/// <summary>
	/// Hop budget shared by every branch of the chain. Each Attack call takes one from it before
	/// its projectile lands.
	/// </summary>
	private int maxAttackIndex;

	private int maxAttackIndexBase;

	private float jian;

	private bool isRoboting;

	private int RobitIndex;

	private GameObject effect;

	private bool isFinish;

	/// <summary>
	/// Guids of pieces already targeted in this chain, so a jump never returns to a piece that was
	/// already hit.
	/// </summary>
	private List<string> doubleJumList = new List<string>();

	/// <summary>
	/// Base damage multiplier. Each jump lowers it by jian times the hop depth in
	/// GetJiNengShangHai.
	/// </summary>
	private float jia = 1f;

	public override void UseJiNeng()
	{
		Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(value: true);
		Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(value: true);
		Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
		Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
		// Raises the enemy pieces to the end of their sibling order so they draw above the overlay
		// that was just raised.
		List<Chess> enemies = Singleton<War_Data>.Instance.ChessList.FindAll((Chess a) => a.isOpponent());
		for (int i = 0; i < enemies.Count; i++)
		{
			enemies[i].transform.SetAsLastSibling();
		}
		string[] values = myJNC.Value.Split('|');
		// Drops the last character of fields 0 and 2 and divides by 100. For example, "150" plus
		// one trailing character gives 1.5. Field 1 is not read on this path.
		jia = float.Parse(values[0].Substring(0, values[0].Length - 1)) / 100f;
		jian = float.Parse(values[2].Substring(0, values[2].Length - 1)) / 100f;
		// On the player path the budget is a flat 100 rather than the value from field 1.
		maxAttackIndex = 100;
		maxAttackIndexBase = 100;
	}

	private void Update()
	{
		if (jiNengState == JiNengState.Launch)
		{
			// Fades the portrait background by one unit per second after launch. It starts from 1
			// in onJiNengTouch, and nothing here clamps it.
			Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1f * Time.deltaTime;
		}
	}

	public override void RobotUseJiNeng()
	{
		isRoboting = true;
		Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(value: true);
		Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(value: false);
		// Soldiers are excluded. RobotCanUse has already checked that the list is non-empty before
		// this random index is taken.
		List<Chess> enemies = Singleton<War_Data>.Instance.ChessList.FindAll((Chess a) => a.isOpponent() && !a.isSoldier);
		onJiNengTouch(enemies[Random.Range(0, enemies.Count)].MB);
	}

	public override bool RobotCanUse()
	{
		string[] values = myJNC.Value.Split('|');
		jia = float.Parse(values[0].Substring(0, values[0].Length - 1)) / 100f;
		jian = float.Parse(values[2].Substring(0, values[2].Length - 1)) / 100f;
		// The robot budget is field 1 plus one, so "2" allows three hits: the first target and two
		// jumps. RobotUseJiNeng does not call UseJiNeng, so it relies on the values set here.
		maxAttackIndex = int.Parse(values[1]) + 1;
		maxAttackIndexBase = int.Parse(values[1]) + 1;
		if (Singleton<War_Data>.Instance.ChessList.FindAll((Chess a) => a.isOpponent() && !a.isSoldier).Count > 0)
		{
			return true;
		}
		// With no valid target, the active skill object is removed and the slot is cleared before
		// reporting false.
		Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
		Singleton<War_Data>.Instance.WP.NowJineng = null;
		return false;
	}

	public bool GetJiNengShangHai(out int shanghai, Map_Button MB, int JianIndex)
	{
		// Example: baseAttack 100, jia 1.5, jian 0.1, hop 2 and finalInjuryFree 0.2 give 100 × 1.3
		// × 0.8 = 104. The result is rounded half away from zero.
		float damage = MyWuJiang.baseAttack * (jia - jian * (float)JianIndex) * (1f - MB.chess.finalInjuryFree);
		shanghai = (int)System.Math.Round(damage, 0, System.MidpointRounding.AwayFromZero);
		float criticalRate = MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate;
		criticalRate *= 100f;
		// Random.Range on ints returns 0–99. A rate of 0.3 minus an anti-crit of 0.1 becomes 20,
		// which gives a 20% chance. On a crit the unrounded damage is scaled and rounded again.
		if (Random.Range(0, 100) < criticalRate)
		{
			damage *= MyWuJiang.criticalHurtRate;
			shanghai = (int)System.Math.Round(damage, 0, System.MidpointRounding.AwayFromZero);
			return true;
		}
		return false;
	}

	private void Awake()
	{
		// Subscribes for the component's lifetime. OnDestroy removes the same handlers.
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
		// Empty cells and friendly pieces are ignored. There is no state check, so any touch on an
		// enemy launches the skill.
		if (!MB.HaveChess() || !MB.chess.isOpponent())
		{
			return;
		}
		jiNengState = JiNengState.Launch;
		// Anger and cooldown are spent at launch, before any damage is dealt.
		Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
		MyWuJiang.AddCd(int.Parse(myJNC.CD));
		Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
		Singleton<War_Data>.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
		Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
		Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(value: false);
		Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(value: true);
		Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1f;
		// The portrait starts at a random preset offset and eases to the origin. The name banner
		// then fills, the name shrinks from double size, a name effect appears 2 units below it
		// for 1 second, and the portrait shrinks away. The whole intro takes about 1.8 seconds
		// before the attack.
		Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];
		Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
		Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1f, 0.3f).SetDelay(0.3f).OnComplete(delegate
		{
			Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(value: true);
			Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2f, 2f, 2f);
			Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1f, 0.3f).SetEase(Ease.OutCubic).OnComplete(delegate
			{
				GameObject obj = Object.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
				obj.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x, Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2f, 0f);
				Object.Destroy(obj, 1f);
				Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0f, 0.2f).SetDelay(0.7f).OnComplete(delegate
				{
					Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0f;
					Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(value: false);
					Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
					Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(value: false);
					// The chain starts from the caster's own cell at hop depth 0.
					Attack(MyWuJiang.MB, MB);
				});
			});
		});
	}

	private void Attack(Map_Button comMB, Map_Button MB, int JianIndex = 0)
	{
		MusicManager.instance.playEffect("fire");
		bool haveNext = false;
		// The budget and the visited list are updated before the 0.4 s flight. This lets sibling
		// branches that start in the same callback see the reduced budget at once.
		maxAttackIndex--;
		doubleJumList.Add(MB.chess.guid);
		GameObject ef = Object.Instantiate(ResourcesMgr.Get_Prefab("EffectPrefabs/JiNeng/JiNengEffect_14"));
		ef.transform.position = new Vector3(comMB.transform.position.x, comMB.transform.position.y, 0f);
		ef.transform.DOMove(new Vector3(MB.transform.position.x, MB.transform.position.y, 0f), 0.4f).OnComplete(delegate
		{
			Object.Destroy(ef);
			bool isCritical = GetJiNengShangHai(out var shanghai, MB, JianIndex);
			Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.transform.position, bb: isCritical, Color.red);
			// Damage is applied to baseHp, and the kill check reads getHP afterwards.
			MB.chess.baseHp -= shanghai;
			if (MB.chess.getHP() <= 0)
			{
				MB.chess.Die();
			}
			// When the budget is spent, this branch ends the skill if no other branch has done so
			// yet.
			if (maxAttackIndex <= 0)
			{
				if (!isFinish)
				{
					isFinish = true;
					Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
					Singleton<War_Data>.Instance.WP.NowJineng = null;
					Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(value: false);
					Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
				}
				return;
			}
			// Neighbours are tried in the order up, down, left, right. Each qualifying enemy
			// starts its own branch one hop deeper, so the chain can fork.
			if (maxAttackIndex > 0 && MB.UP != null && MB.UP.HaveChess() && MB.UP.chess.isOpponent() && MB.UP.chess.isOpponent() && !doubleJumList.Contains(MB.UP.chess.guid))
			{
				haveNext = true;
				Attack(MB, MB.UP, JianIndex + 1);
			}
			if (maxAttackIndex > 0 && MB.Down != null && MB.Down.HaveChess() && MB.Down.chess.isOpponent() && MB.Down.chess.isOpponent() && !doubleJumList.Contains(MB.Down.chess.guid))
			{
				haveNext = true;
				Attack(MB, MB.Down, JianIndex + 1);
			}
			if (maxAttackIndex > 0 && MB.Left != null && MB.Left.HaveChess() && MB.Left.chess.isOpponent() && MB.Left.chess.isOpponent() && !doubleJumList.Contains(MB.Left.chess.guid))
			{
				haveNext = true;
				Attack(MB, MB.Left, JianIndex + 1);
			}
			if (maxAttackIndex > 0 && MB.Right != null && MB.Right.HaveChess() && MB.Right.chess.isOpponent() && MB.Right.chess.isOpponent() && !doubleJumList.Contains(MB.Right.chess.guid))
			{
				haveNext = true;
				Attack(MB, MB.Right, JianIndex + 1);
			}
			// A branch with no further targets closes the skill. isFinish keeps the close-down
			// from running twice when several branches end.
			if (!haveNext && !isFinish)
			{
				isFinish = true;
				Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
				Singleton<War_Data>.Instance.WP.NowJineng = null;
				Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(value: false);
				Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
			}
		});
	}

	private Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
	{
		// Returns the point at the given fraction from start toward end. For example, from (0,0,0)
		// to (4,0,0) at 0.5 it returns (2,0,0). If start equals end, the normalized vector is zero
		// and start is returned.
		Vector3 normalized = (end - start).normalized;
		float distance = Vector3.Distance(start, end);
		return normalized * (distance * percent) + start;
	}
}
