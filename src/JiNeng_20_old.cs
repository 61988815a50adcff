/*
 * Casts a skill that turns its configured percentage into a damage buff on the casting general,
 * then charges the player's anger and the skill cooldown and closes the skill UI. The robot path
 * sets a flag and runs the same cast.
 */
using UnityEngine;

public class JiNeng_20_old : JiNeng
{
	public override void UseJiNeng()
	{
		string[] values = this.myJNC.Value.Split(new char[]
		{
			'|'
		});
		// The first '|' field has its final character dropped before parsing; the second field is
		// the buff's lifetime.
		this.shanghai = float.Parse(values[0].Substring(0, values[0].Length - 1));
		this.BuffLife = int.Parse(values[1]);
		// Percentage of base attack, e.g. 150 with baseAttack 200 gives 300.
		this.shanghai = this.MyWuJiang.baseAttack * (this.shanghai / 100f);
		this.baoji = this.MyWuJiang.criticalStrikeRate;
		this.baojibili = this.MyWuJiang.criticalHurtRate;
		// Order matters to the buff factory: damage, crit rate, crit damage rate, lifetime.
		string value = string.Concat(new object[]
		{
			this.shanghai,
			"|",
			this.baoji,
			"|",
			this.baojibili,
			"|",
			this.BuffLife
		});
		Buff buff = MapBuffFactory.PKCreateChess(this.MyWuJiang, 1, this.myJNC.Info, value);
		// A null buff is skipped, but anger and cooldown are still charged.
		if (buff != null)
		{
			this.MyWuJiang.BuffList.Add(buff);
		}
		Singleton<War_Data>.Instance.Now_Player.ReduceAnger(this.myJNC.Power);
		this.MyWuJiang.AddCd(int.Parse(this.myJNC.CD));
		Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
		Singleton<War_Data>.Instance.WP.NowJineng = null;
		Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
		Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
	}

	public override void RobotUseJiNeng()
	{
		this.isRoboting = true;
		this.UseJiNeng();
	}

	public override bool RobotCanUse()
	{
		return true;
	}

	private float shanghai;

	private float baojibili;

	private float baoji;

	private int BuffLife;

	private bool isRoboting;

	private int RobitIndex;
}
