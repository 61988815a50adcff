/*
 * Handles taps on a single board cell and turns them into game actions, working against the shared
 * War_Data singleton and its WP view. A click first checks the special modes (skill targeting,
 * silk bag, recruiting, surprise attack). If none is active, it moves the previous selection into
 * Last_MapButton and this cell into Now_MapButton. Move and Jump read those two cells as source
 * and destination. They rewrite chess ownership, spend Power or NowStep, refresh buffs and
 * challenge text, and queue an animation that ShowAni plays. Afterwards the click fills the info
 * panel for whatever piece now stands on the cell. Holding a cell in story mode opens NPC tips
 * through Update.
 */
using System;
using System.Collections.Generic;
using UIFrameWork;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One instance sits on each cell; the cells are linked into a grid through the neighbour fields at
/// the bottom of the class.
/// </summary>
public class Map_Button : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler
{
	/// <summary>
	/// A cell counts as occupied only when chess is set, alive and its GameObject is active, so a
	/// dead or hidden piece left in chess is treated as empty.
	/// </summary>
	public bool HaveChess()
	{
		if (this.chess == null || this.chess.isDie || !this.chess.gameObject.activeSelf)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Move and Jump depend on this method having already set Now_MapButton to this cell and
	/// Last_MapButton to the earlier selection, so they should only be reached through here.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		// Only real pointer events are ignored for PlayerIndex 1 in LIEZHUAN_PLAY; a call with
		// null eventData passes this guard, so code can still drive clicks itself.
		if (eventData != null && Singleton<War_Data>.Instance.PlayerIndex == 1 && Singleton<War_Data>.Instance.gameType == GameType.LIEZHUAN_PLAY)
		{
			Debug.Log("机器人下用户点击");
			return;
		}
		// While a skill is armed, the click only reports this cell through JINNENG_TOUCH and
		// leaves the selection unchanged.
		if (Singleton<War_Data>.Instance.WP.NowJineng != null)
		{
			Debug.Log("技能点击");
			EventCenter.Broadcast<Map_Button>(eEventType.JINNENG_TOUCH, this);
			return;
		}
		// The lock and the re-click check are skipped in surprise-attack, recruit and silk-bag
		// modes, so those modes still accept clicks while MapLock is set or when the same cell is
		// tapped again.
		if (!Singleton<War_Data>.Instance.WP.isQiXiChange && !Singleton<War_Data>.Instance.WP.isZhaomu && !Singleton<War_Data>.Instance.WP.isSilking && (Singleton<War_Data>.Instance.MapLock || Singleton<War_Data>.Instance.Now_Player.Now_MapButton == this))
		{
			Debug.Log(Singleton<War_Data>.Instance.MapLock + "锁住或者点回自己" + (Singleton<War_Data>.Instance.Now_Player.Now_MapButton == this));
			return;
		}
		// The selection shifts by one: the old current cell becomes Last_MapButton, which Move and
		// Jump treat as the source of the piece, and this cell becomes the destination.
		if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton != null)
		{
			Singleton<War_Data>.Instance.Now_Player.Last_MapButton = Singleton<War_Data>.Instance.Now_Player.Now_MapButton;
		}
		Singleton<War_Data>.Instance.Now_Player.Now_MapButton = this;
		// The silk-bag branch returns before the info panel is refreshed; cells with Id 0 or below
		// are ignored here without a message.
		if (Singleton<War_Data>.Instance.WP.isSilking)
		{
			// Bag 0 needs any occupied cell, and its effect is applied only after the server call
			// succeeds.
			if (Singleton<War_Data>.Instance.WP.UseSilkBagIndex == 0)
			{
				if (this.Id > 0)
				{
					if (this.HaveChess())
					{
						Dictionary<string, object> putData = new Dictionary<string, object>
						{
							{
								"useTips1",
								1
							}
						};
						// onUseSilkBag runs inside the callback and only when the status reads
						// "success"; on any other status nothing happens and no tip is shown.
						global::Jump.Service.LoginService.updateUserTips(this, putData, delegate(object obj)
						{
							if ("success" == global::Jump.Tool.CommonUtil.getStatus(obj))
							{
								Singleton<War_Data>.Instance.WP.onUseSilkBag(this);
							}
						});
					}
					else
					{
						UIManager.instance.ShowTips("請選擇棋子", 0f, 0f, 0f, true);
					}
				}
			}
			else if (Singleton<War_Data>.Instance.WP.UseSilkBagIndex == 1)
			{
				// Bag 1 accepts only a piece that carries at least one of the three listed buff
				// types.
				if (this.Id > 0)
				{
					if (!this.HaveChess())
					{
						UIManager.instance.ShowTips("請選擇不可移動棋", 0f, 0f, 0f, true);
					}
					else
					{
						bool isImmovable = false;
						// GetType equality matches the exact classes only, so a subclass of
						// Buff_Type_0, 2 or 3 would not qualify; the loop stops at the first
						// match.
						for (int i = 0; i < this.chess.BuffList.Count; i++)
						{
							if (this.chess.BuffList[i].GetType() == typeof(Buff_Type_0) || this.chess.BuffList[i].GetType() == typeof(Buff_Type_2) || this.chess.BuffList[i].GetType() == typeof(Buff_Type_3))
							{
								isImmovable = true;
								break;
							}
						}
						if (isImmovable)
						{
							Singleton<War_Data>.Instance.WP.onUseSilkBag(this);
						}
						else
						{
							UIManager.instance.ShowTips("請選擇不可移動棋", 0f, 0f, 0f, true);
						}
					}
				}
			}
			// The return sits outside the index checks, so a bag index other than 0 or 1 also ends
			// the click here.
			return;
		}
		else if (Singleton<War_Data>.Instance.WP.isZhaomu)
		{
			// Recruiting needs an empty cell; the new piece takes its type from zhaoSoldierIndex
			// and is given to the current player.
			if (this.HaveChess())
			{
				MusicManager.instance.playEffect("nofang", 0f);
				UIManager.instance.ShowTips("請選擇空白位置招募棋子", 0f, 0f, 0f, true);
			}
			else
			{
				Singleton<War_Data>.Instance.WP.CreateOnePKChess(Singleton<War_Data>.Instance.WP.zhaoSoldierIndex.ToString(), this, Singleton<War_Data>.Instance.Now_Player, true);
			}
			return;
		}
		else if (Singleton<War_Data>.Instance.WP.isQiXiChange)
		{
			// The target must hold a living piece owned by someone other than the current player;
			// an empty cell and an own piece get the same refusal.
			if (!this.HaveChess() || this.chess.myLord == Singleton<War_Data>.Instance.Now_Player)
			{
				MusicManager.instance.playEffect("nofang", 0f);
				UIManager.instance.ShowTips("請選擇敵方棋子作為奇襲目標", 0f, 0f, 0f, true);
			}
			else
			{
				Singleton<War_Data>.Instance.WP.onSureQiXi(this);
			}
			return;
		}
		else if (Singleton<War_Data>.Instance.Now_Player.Last_MapButton != null && (Singleton<War_Data>.Instance.Now_Player.Last_MapButton == this.UP || Singleton<War_Data>.Instance.Now_Player.Last_MapButton == this.Down || Singleton<War_Data>.Instance.Now_Player.Last_MapButton == this.Left || Singleton<War_Data>.Instance.Now_Player.Last_MapButton == this.Right))
		{
			// Reached when the previous selection is one of the four orthogonal neighbours, so a
			// single-step walk from Last_MapButton onto this cell is attempted.
			this.Move();
			// Whether or not the move succeeds, an active newbie guide has its six child markers
			// hidden, is made transparent and loses its target.
			if (Singleton<War_Data>.Instance.WP.Newbie.gameObject.activeSelf)
			{
				Singleton<War_Data>.Instance.WP.Newbie.transform.GetChild(0).gameObject.SetActive(false);
				Singleton<War_Data>.Instance.WP.Newbie.transform.GetChild(1).gameObject.SetActive(false);
				Singleton<War_Data>.Instance.WP.Newbie.transform.GetChild(2).gameObject.SetActive(false);
				Singleton<War_Data>.Instance.WP.Newbie.transform.GetChild(3).gameObject.SetActive(false);
				Singleton<War_Data>.Instance.WP.Newbie.transform.GetChild(4).gameObject.SetActive(false);
				Singleton<War_Data>.Instance.WP.Newbie.transform.GetChild(5).gameObject.SetActive(false);
				Singleton<War_Data>.Instance.WP.Newbie.color = new Color(0f, 0f, 0f, 0f);
				Singleton<War_Data>.Instance.WP.Newbie.TargetItem = null;
			}
		}
		else
		{
			// With a previous selection that is not adjacent, the only action tried is a jump: the
			// earlier cell must lie exactly two cells away in a straight line. For example, if
			// Last_MapButton is this.UP.UP, the piece on this.UP is jumped over.
			if (Singleton<War_Data>.Instance.Now_Player.Last_MapButton != null)
			{
				// Each step checks the middle cell for null first, because edge cells have null
				// neighbours; if none of the four lines up, nothing moves, but the guide below is
				// still hidden.
				if (this.UP != null && Singleton<War_Data>.Instance.Now_Player.Last_MapButton == this.UP.UP)
				{
					this.Jump(this.UP);
				}
				else if (this.Down != null && Singleton<War_Data>.Instance.Now_Player.Last_MapButton == this.Down.Down)
				{
					this.Jump(this.Down);
				}
				else if (this.Left != null && Singleton<War_Data>.Instance.Now_Player.Last_MapButton == this.Left.Left)
				{
					this.Jump(this.Left);
				}
				else if (this.Right != null && Singleton<War_Data>.Instance.Now_Player.Last_MapButton == this.Right.Right)
				{
					this.Jump(this.Right);
				}
				// This guide reset is the same as the one after a walk.
				if (Singleton<War_Data>.Instance.WP.Newbie.gameObject.activeSelf)
				{
					Singleton<War_Data>.Instance.WP.Newbie.transform.GetChild(0).gameObject.SetActive(false);
					Singleton<War_Data>.Instance.WP.Newbie.transform.GetChild(1).gameObject.SetActive(false);
					Singleton<War_Data>.Instance.WP.Newbie.transform.GetChild(2).gameObject.SetActive(false);
					Singleton<War_Data>.Instance.WP.Newbie.transform.GetChild(3).gameObject.SetActive(false);
					Singleton<War_Data>.Instance.WP.Newbie.transform.GetChild(4).gameObject.SetActive(false);
					Singleton<War_Data>.Instance.WP.Newbie.transform.GetChild(5).gameObject.SetActive(false);
					Singleton<War_Data>.Instance.WP.Newbie.color = new Color(0f, 0f, 0f, 0f);
					Singleton<War_Data>.Instance.WP.Newbie.TargetItem = null;
				}
			}
			else if (Singleton<War_Data>.Instance.WP.Newbie.gameObject.activeSelf)
			{
				// A first selection with no earlier cell advances the newbie guide instead of
				// acting.
				Singleton<War_Data>.Instance.WP.onNewBie(true);
			}
		}
		// The info panel reads Now_MapButton, which is this cell; after a successful Move or Jump
		// the moved piece has already been placed here, so the panel shows it.
		if (Singleton<War_Data>.Instance.gameType == GameType.STORY)
		{
			if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.HaveChess())
			{
				Singleton<War_Data>.Instance.WP.ChessDataKuang.gameObject.SetActive(true);
				ChessConfig configData = GameConfigDataBase.GetConfigData<ChessConfig>(Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.Id.ToString(), null);
				// Name is expected to hold at least two '|'-separated parts; part 1 is the shown
				// name, and part 0 is the short label used for the coloured ring below.
				Singleton<War_Data>.Instance.WP.ChessDataName.text = configData.Name.Split(new char[]
				{
					'|'
				})[1];
				// With two or more parts, Describe2 gives a title and a body; with a single part,
				// the title is cleared and the whole text becomes the body.
				string[] describe = configData.Describe2.Split(new char[]
				{
					'|'
				});
				if (describe.Length > 1)
				{
					Singleton<War_Data>.Instance.WP.ChessDataTitle.text = describe[0];
					Singleton<War_Data>.Instance.WP.ChessDataInfo.text = describe[1];
				}
				else
				{
					Singleton<War_Data>.Instance.WP.ChessDataTitle.text = "";
					Singleton<War_Data>.Instance.WP.ChessDataInfo.text = describe[0];
				}
				// A config icon shows the large portrait and hides the ring; without one, the ring
				// and its label take the config colour instead.
				if (!string.IsNullOrEmpty(configData.Icon))
				{
					Singleton<War_Data>.Instance.WP.ChessDataIcon.gameObject.SetActive(true);
					Singleton<War_Data>.Instance.WP.ChessDataIcon.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(configData.Icon);
					Singleton<War_Data>.Instance.WP.ChessDataQuan.gameObject.SetActive(false);
				}
				else
				{
					Singleton<War_Data>.Instance.WP.ChessDataIcon.gameObject.SetActive(false);
					Singleton<War_Data>.Instance.WP.ChessDataQuan.gameObject.SetActive(true);
					Singleton<War_Data>.Instance.WP.ChessDataQuan.color = Color_Table.GetColor(configData.Color);
					Singleton<War_Data>.Instance.WP.ChessDataQuanName.color = Color_Table.GetColor(configData.Color);
					Singleton<War_Data>.Instance.WP.ChessDataQuanName.text = configData.Name.Split(new char[]
					{
						'|'
					})[0];
				}
			}
			else
			{
				Singleton<War_Data>.Instance.WP.ChessDataKuang.gameObject.SetActive(false);
			}
		}
		else if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.HaveChess())
		{
			// Outside story mode, soldiers and generals use two separate tip panels, and only the
			// matching one is left visible.
			if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.isSoldier)
			{
				Singleton<War_Data>.Instance.WP.SoldierTips.gameObject.SetActive(true);
				Singleton<War_Data>.Instance.WP.WuJiangTips.gameObject.SetActive(false);
				Singleton<War_Data>.Instance.WP.SoldierTips.sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/BingYing/" + Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.Icon);
				Singleton<War_Data>.Instance.WP.SoldierTipsName.text = Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.NPC_Name.text;
				Singleton<War_Data>.Instance.WP.SoldierTipsHP.text = Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.getHP().ToString();
				Singleton<War_Data>.Instance.WP.SoldierTipsAttack.text = Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.getAttack().ToString();
				// Linshi_gongji is a fraction shown as a percent: 0.25 gives " (+25%)". The label
				// is placed right after the attack number by shifting it by that text's
				// preferredWidth.
				if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.Linshi_gongji > 0f)
				{
					Singleton<War_Data>.Instance.WP.SoldierTipsAttackAdd.gameObject.SetActive(true);
					Singleton<War_Data>.Instance.WP.SoldierTipsAttackAdd.text = " (+" + Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.Linshi_gongji * 100f + "%)";
					Singleton<War_Data>.Instance.WP.SoldierTipsAttackAdd.transform.localPosition = Singleton<War_Data>.Instance.WP.SoldierTipsAttack.transform.localPosition + new Vector3(Singleton<War_Data>.Instance.WP.SoldierTipsAttack.preferredWidth, 0f, 0f);
				}
				else
				{
					Singleton<War_Data>.Instance.WP.SoldierTipsAttackAdd.gameObject.SetActive(false);
				}
			}
			else
			{
				Singleton<War_Data>.Instance.WP.WuJiangTips.gameObject.SetActive(true);
				Singleton<War_Data>.Instance.WP.SoldierTips.gameObject.SetActive(false);
				// An empty Icon clears the portrait sprite rather than leaving the previous
				// piece's image on screen.
				if (string.IsNullOrEmpty(Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.Icon))
				{
					Singleton<War_Data>.Instance.WP.WuJiangTips.sprite = null;
				}
				else
				{
					Singleton<War_Data>.Instance.WP.WuJiangTips.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.Icon);
				}
				Singleton<War_Data>.Instance.WP.WuJiangTipsName.text = Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.NPC_Name.text;
				Singleton<War_Data>.Instance.WP.WuJiangTipsHP.text = Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.getHP().ToString();
				Singleton<War_Data>.Instance.WP.WuJiangTipsAttack.text = Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.getAttack().ToString();
				if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.Linshi_gongji > 0f)
				{
					Singleton<War_Data>.Instance.WP.WuJiangTipsAttackAdd.gameObject.SetActive(true);
					Singleton<War_Data>.Instance.WP.WuJiangTipsAttackAdd.text = " (+" + Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.Linshi_gongji * 100f + "%)";
					Singleton<War_Data>.Instance.WP.WuJiangTipsAttackAdd.transform.localPosition = Singleton<War_Data>.Instance.WP.WuJiangTipsAttack.transform.localPosition + new Vector3(Singleton<War_Data>.Instance.WP.WuJiangTipsAttack.preferredWidth, 0f, 0f);
				}
				else
				{
					Singleton<War_Data>.Instance.WP.WuJiangTipsAttackAdd.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			// Selecting an empty cell hides both tip panels.
			Singleton<War_Data>.Instance.WP.WuJiangTips.gameObject.SetActive(false);
			Singleton<War_Data>.Instance.WP.SoldierTips.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Walks the current player's piece from Last_MapButton onto this empty cell. Each refusal
	/// returns before any state changes, so a refused move costs nothing.
	/// </summary>
	public void Move()
	{
		// The destination must be empty and the source must hold a piece that belongs to the
		// current player.
		if (this.HaveChess() || !Singleton<War_Data>.Instance.Now_Player.Last_MapButton.HaveChess() || (Singleton<War_Data>.Instance.Now_Player.Last_MapButton.HaveChess() && Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.myLord != Singleton<War_Data>.Instance.Now_Player))
		{
			Debug.Log("不符合move条件");
			return;
		}
		// A piece marked isOver can no longer act this turn.
		if (Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.isOver)
		{
			Debug.Log("棋子isover");
			return;
		}
		// Walking costs Power outside story mode and NowStep inside it. At zero both branches only
		// differ in the tip they show; the move is refused either way.
		if (Singleton<War_Data>.Instance.gameType != GameType.STORY && Singleton<War_Data>.Instance.Now_Player.Power <= 0)
		{
			if (Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess != null && Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess != null && Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess == Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess)
			{
				MusicManager.instance.playEffect("nofang", 0f);
				UIManager.instance.ShowTips("行動力不足，只能操作連跳棋子【" + Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess.NPC_Name.text + "】跳躍或結束回合", 0f, 0f, 0f, true);
			}
			else
			{
				MusicManager.instance.playEffect("nofang", 0f);
				UIManager.instance.ShowTips("行動力不足", 0f, 0f, 0f, true);
			}
			return;
		}
		if (Singleton<War_Data>.Instance.gameType == GameType.STORY && Singleton<War_Data>.Instance.NowStep <= 0)
		{
			if (Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess != null && Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess != null && Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess == Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess)
			{
				MusicManager.instance.playEffect("nofang", 0f);
				UIManager.instance.ShowTips("回合數不足，只能操作連跳棋子【" + Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess.NPC_Name.text + "】跳躍或結束回合", 0f, 0f, 0f, true);
			}
			else
			{
				MusicManager.instance.playEffect("nofang", 0f);
				UIManager.instance.ShowTips("行動力不足", 0f, 0f, 0f, true);
			}
			return;
		}
		// With Toggle1 on, a piece that has jumped this turn (the DoubleJumpChess) may not walk
		// afterwards.
		if (Singleton<War_Data>.Instance.WP.Toggle1.isOn && Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess != null && Singleton<War_Data>.Instance.Now_Player.Last_MapButton.HaveChess() && Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess == Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess)
		{
			MusicManager.instance.playEffect("nofang", 0f);
			UIManager.instance.ShowTips("棋子跳躍後只允許跳躍", 0f, 0f, 0f, true);
			return;
		}
		// Any buff on the moving piece can veto the walk; ShowAni is still started so already
		// queued animations play.
		for (int buffIndex = 0; buffIndex < Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.BuffList.Count; buffIndex++)
		{
			if (!Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.BuffList[buffIndex].CanMoveChess())
			{
				Debug.Log("canMove = false");
				Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
				return;
			}
		}
		// MoveDictionary counts walks per config Id rather than per guid, so pieces that share an
		// Id share one counter.
		if (Singleton<War_Data>.Instance.MoveDictionary.ContainsKey(Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.Id))
		{
			Singleton<War_Data>.Instance.MoveDictionary[Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.Id]++;
		}
		else
		{
			Singleton<War_Data>.Instance.MoveDictionary.Add(Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.Id, 1);
		}
		// Leave hooks run on the source cell's buffs before the piece changes cells.
		for (int outIndex = 0; outIndex < Singleton<War_Data>.Instance.Now_Player.Last_MapButton.BuffList.Count; outIndex++)
		{
			Singleton<War_Data>.Instance.Now_Player.Last_MapButton.BuffList[outIndex].OutChess();
		}
		// moveList keeps, per piece guid, the distinct cell Ids the piece has stood on; Contains
		// keeps duplicates out, and the first walk seeds the list with both cells.
		if (Singleton<War_Data>.Instance.Now_Player.moveList.ContainsKey(Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid))
		{
			if (!Singleton<War_Data>.Instance.Now_Player.moveList[Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid].Contains(Singleton<War_Data>.Instance.Now_Player.Last_MapButton.Id))
			{
				Singleton<War_Data>.Instance.Now_Player.moveList[Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid].Add(Singleton<War_Data>.Instance.Now_Player.Last_MapButton.Id);
			}
			if (!Singleton<War_Data>.Instance.Now_Player.moveList[Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid].Contains(Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Id))
			{
				Singleton<War_Data>.Instance.Now_Player.moveList[Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid].Add(Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Id);
			}
		}
		else
		{
			List<int> cells = new List<int>();
			cells.Add(Singleton<War_Data>.Instance.Now_Player.Last_MapButton.Id);
			cells.Add(Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Id);
			Singleton<War_Data>.Instance.Now_Player.moveList.Add(Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid, cells);
		}
		// The animation is queued with the source piece and the destination position before the
		// board data changes; ShowAni at the end plays the queue.
		AnimationData animationData = new AnimationData();
		animationData.AT = AnimationType.Move_Jump;
		animationData.waitingtime = 0f;
		animationData.handleChess = Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess;
		animationData.handleTo = Singleton<War_Data>.Instance.Now_Player.Now_MapButton.transform.position;
		Singleton<War_Data>.Instance.AnimationDataList.Add(animationData);
		// The piece is handed over by reference: the destination takes it, its MB back-reference
		// points to the new cell, and the source is cleared so the piece is never listed on two
		// cells.
		Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess = Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess;
		Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.MB = Singleton<War_Data>.Instance.Now_Player.Now_MapButton;
		Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess = null;
		// Exactly one resource is spent per walk: NowStep in story mode, Power otherwise.
		if (Singleton<War_Data>.Instance.gameType == GameType.STORY)
		{
			Singleton<War_Data>.Instance.NowStep--;
		}
		else
		{
			Singleton<War_Data>.Instance.Now_Player.Power--;
			if (Singleton<War_Data>.Instance.WP.Toggle1.isOn)
			{
				// this.chess is the piece just moved, because Now_MapButton is this cell. With
				// Toggle1 on, both it and any piece still jumping are marked over.
				this.chess.SetOver(true);
				if (Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess != null)
				{
					Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess.SetOver(true);
				}
			}
		}
		// A walk ends any jump chain, so the chain piece, its counter and its attack count are
		// cleared.
		Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess = null;
		Singleton<War_Data>.Instance.Now_Player.DoubleJump = 0;
		Singleton<War_Data>.Instance.Now_Player.DoubleJumpAttack = 0;
		// Talk runs on the moved piece and on each occupied orthogonal neighbour of its new cell.
		Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.Talk();
		if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP.HaveChess())
		{
			Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP.chess.Talk();
		}
		if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down.HaveChess())
		{
			Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down.chess.Talk();
		}
		if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left.HaveChess())
		{
			Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left.chess.Talk();
		}
		if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right.HaveChess())
		{
			Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right.chess.Talk();
		}
		// UpdataSelf returns an index shift that is added to i after each piece's buffs have run.
		// For example, a total of -1 makes the next pass revisit index i, which keeps the walk
		// aligned when a buff changes ChessList.
		for (int i = 0; i < Singleton<War_Data>.Instance.ChessList.Count; i++)
		{
			int indexShift = 0;
			List<Buff> buffList = Singleton<War_Data>.Instance.ChessList[i].BuffList;
			int buffIndex = 0;
			while (buffIndex < buffList.Count)
			{
				indexShift += buffList[buffIndex].UpdataSelf(true);
				buffIndex++;
			}
			i += indexShift;
		}
		// Global buffs are updated once each; their return values are not used.
		int k = 0;
		while (k < Singleton<War_Data>.Instance.GlobalBuff.Count)
		{
			Singleton<War_Data>.Instance.GlobalBuff[k].UpdataSelf(true);
			k++;
		}
		// Enter hooks of the destination cell's buffs run between the two piece-buff passes, so
		// the second pass sees their effects.
		int l = 0;
		while (l < this.BuffList.Count)
		{
			this.BuffList[l].InChess();
			l++;
		}
		for (int i = 0; i < Singleton<War_Data>.Instance.ChessList.Count; i++)
		{
			int indexShift = 0;
			List<Buff> buffList = Singleton<War_Data>.Instance.ChessList[i].BuffList;
			int buffIndex = 0;
			while (buffIndex < buffList.Count)
			{
				indexShift += buffList[buffIndex].UpdataSelf(true);
				buffIndex++;
			}
			i += indexShift;
		}
		// At most three challenge slots are refreshed; the bound check against
		// StoryConditionList.Count skips slots with no condition.
		for (int i = 0; i < 3; i++)
		{
			// Finished conditions of id 3 or 4 still show a current/target counter, while any
			// other finished id shows a fixed finished text. Unfinished ids 1, 3 and 4 show
			// counters, id 2 shows fixed text, and any other id leaves the text unchanged.
			if (i < Singleton<War_Data>.Instance.StoryConditionList.Count)
			{
				if (Singleton<War_Data>.Instance.StoryConditionList[i].GetFinish())
				{
					if (Singleton<War_Data>.Instance.StoryConditionList[i].id == 3)
					{
						Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[i].transform.GetChild(0).GetComponent<Text>().text = string.Concat(new object[]
						{
							"（",
							(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_3).GetIndex(),
							"/",
							(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_3).moveIndex,
							"）"
						});
					}
					else if (Singleton<War_Data>.Instance.StoryConditionList[i].id == 4)
					{
						Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[i].transform.GetChild(0).GetComponent<Text>().text = string.Concat(new object[]
						{
							"（",
							(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_4).GetIndex(),
							"/",
							(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_4).moveIndex,
							"）"
						});
					}
					else
					{
						Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[i].transform.GetChild(0).GetComponent<Text>().text = "已完成";
					}
				}
				else
				{
					switch (Singleton<War_Data>.Instance.StoryConditionList[i].id)
					{
					case 1:
						Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[i].transform.GetChild(0).GetComponent<Text>().text = string.Concat(new object[]
						{
							"（",
							(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_1).GetIndex(),
							"/",
							(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_1).killNum,
							"）"
						});
						break;
					case 2:
						Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[i].transform.GetChild(0).GetComponent<Text>().text = "未完成";
						break;
					case 3:
						Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[i].transform.GetChild(0).GetComponent<Text>().text = string.Concat(new object[]
						{
							"（",
							(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_3).GetIndex(),
							"/",
							(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_3).moveIndex,
							"）"
						});
						break;
					case 4:
						Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[i].transform.GetChild(0).GetComponent<Text>().text = string.Concat(new object[]
						{
							"（",
							(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_4).GetIndex(),
							"/",
							(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_4).moveIndex,
							"）"
						});
						break;
					}
				}
			}
		}
		// The animation coroutine runs on WP, which outlives this cell's own MonoBehaviour.
		Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
	}

	/// <summary>
	/// Jumps the current player's piece from Last_MapButton over BeAttack onto this empty cell.
	/// Once the checks pass, the move is recorded and, depending on ownership and buffs, BeAttack
	/// is attacked or lends a soldier skill.
	/// </summary>
	public void Jump(Map_Button BeAttack)
	{
		// Landing must be empty, the jumped cell occupied, and the source must hold a piece of the
		// current player.
		if (this.HaveChess() || !BeAttack.HaveChess() || !Singleton<War_Data>.Instance.Now_Player.Last_MapButton.HaveChess() || (Singleton<War_Data>.Instance.Now_Player.Last_MapButton.HaveChess() && Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.myLord != Singleton<War_Data>.Instance.Now_Player))
		{
			Debug.Log("不符合跳跃条件");
			return;
		}
		if (Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.isOver)
		{
			Debug.Log("jump-isOver");
			return;
		}
		// At zero Power only the chain piece may keep jumping. The first branch refuses any other
		// piece while a chain exists; the second refuses when there is no chain or the piece
		// differs. So the jump continues only when DoubleJumpChess is the source piece.
		if (Singleton<War_Data>.Instance.Now_Player.Power <= 0)
		{
			if (Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess != null && Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess != null && Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess != Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess)
			{
				MusicManager.instance.playEffect("nofang", 0f);
				UIManager.instance.ShowTips("行動力不足，只能操作連跳棋子【" + Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess.NPC_Name.text + "】跳躍或結束回合", 0f, 0f, 0f, true);
				return;
			}
			else if (Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess == null || Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess == null || Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess != Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess)
			{
				MusicManager.instance.playEffect("nofang", 0f);
				UIManager.instance.ShowTips("行動力不足", 0f, 0f, 0f, true);
				return;
			}
		}
		// While QiXiMapButton is set, repeat jumps are tracked in QiXiAttackList instead of
		// AttackList. In both cases a piece may not jump the same target guid twice outside story
		// mode; story mode allows repeats.
		if (Singleton<War_Data>.Instance.QiXiMapButton != null)
		{
			if (Singleton<War_Data>.Instance.gameType != GameType.STORY && Singleton<War_Data>.Instance.Now_Player.QiXiAttackList.ContainsKey(Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid) && Singleton<War_Data>.Instance.Now_Player.QiXiAttackList[Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid].ContainsKey(BeAttack.chess.guid))
			{
				MusicManager.instance.playEffect("nofang", 0f);
				UIManager.instance.ShowTips("無法重複跳躍該棋子", 0f, 0f, 0f, true);
				return;
			}
		}
		else if (Singleton<War_Data>.Instance.gameType != GameType.STORY && Singleton<War_Data>.Instance.Now_Player.AttackList.ContainsKey(Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid) && Singleton<War_Data>.Instance.Now_Player.AttackList[Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid].ContainsKey(BeAttack.chess.guid))
		{
			MusicManager.instance.playEffect("nofang", 0f);
			UIManager.instance.ShowTips("無法重複跳躍該棋子", 0f, 0f, 0f, true);
			return;
		}
		// The first buff that returns false from CanJumpChess cancels the jump. Buffs are still
		// refreshed with false and queued animations are played.
		bool canJump = true;
		for (int canJumpIndex = 0; canJumpIndex < Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.BuffList.Count; canJumpIndex++)
		{
			canJump = Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.BuffList[canJumpIndex].CanJumpChess(BeAttack);
			if (!canJump)
			{
				this.UpDateLastBuff(canJump);
				Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
				return;
			}
		}
		int beJumpResult = 0;
		for (int beJumpIndex = 0; beJumpIndex < BeAttack.chess.BuffList.Count; beJumpIndex++)
		{
			// Only the first nonzero BeJumpATK result is kept; later buffs still run for their
			// side effects but cannot change beJumpResult. Any negative kept value cancels the jump.
			if (beJumpResult != 0)
			{
				BeAttack.chess.BuffList[beJumpIndex].BeJumpATK();
			}
			else
			{
				beJumpResult = BeAttack.chess.BuffList[beJumpIndex].BeJumpATK();
			}
			if (beJumpResult < 0)
			{
				Debug.Log("IcanJump = false");
				this.UpDateLastBuff(false);
				Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
				return;
			}
		}
		// From here on the jump happens, so the source cell's leave hooks run.
		for (int outIndex = 0; outIndex < Singleton<War_Data>.Instance.Now_Player.Last_MapButton.BuffList.Count; outIndex++)
		{
			Singleton<War_Data>.Instance.Now_Player.Last_MapButton.BuffList[outIndex].OutChess();
		}
		// Outside story mode the source/target guid pair is counted in whichever list the check
		// above used; the anger reward applies only to ordinary jumps, not while QiXiMapButton is
		// set.
		if (Singleton<War_Data>.Instance.gameType != GameType.STORY)
		{
			if (Singleton<War_Data>.Instance.QiXiMapButton != null)
			{
				if (Singleton<War_Data>.Instance.Now_Player.QiXiAttackList.ContainsKey(Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid))
				{
					if (Singleton<War_Data>.Instance.Now_Player.QiXiAttackList[Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid].ContainsKey(BeAttack.chess.guid))
					{
						Singleton<War_Data>.Instance.Now_Player.QiXiAttackList[Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid][BeAttack.chess.guid]++;
					}
					else
					{
						Singleton<War_Data>.Instance.Now_Player.QiXiAttackList[Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid].Add(BeAttack.chess.guid, 1);
					}
				}
				else
				{
					Dictionary<string, int> attacked = new Dictionary<string, int>();
					attacked.Add(BeAttack.chess.guid, 1);
					Singleton<War_Data>.Instance.Now_Player.QiXiAttackList.Add(Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid, attacked);
				}
			}
			else
			{
				if (Singleton<War_Data>.Instance.Now_Player.AttackList.ContainsKey(Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid))
				{
					if (Singleton<War_Data>.Instance.Now_Player.AttackList[Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid].ContainsKey(BeAttack.chess.guid))
					{
						Singleton<War_Data>.Instance.Now_Player.AttackList[Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid][BeAttack.chess.guid]++;
					}
					else
					{
						Singleton<War_Data>.Instance.Now_Player.AttackList[Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid].Add(BeAttack.chess.guid, 1);
					}
				}
				else
				{
					Dictionary<string, int> attacked = new Dictionary<string, int>();
					attacked.Add(BeAttack.chess.guid, 1);
					Singleton<War_Data>.Instance.Now_Player.AttackList.Add(Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.guid, attacked);
				}
				// Jumping a piece with the same owner grants JumpCampAnger and jumping another
				// owner's piece grants JumpAnger, both shown at the jumped cell.
				if (Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.myLord == BeAttack.chess.myLord)
				{
					Singleton<War_Data>.Instance.Now_Player.AddAnger(Singleton<War_Data>.Instance.JumpCampAnger, BeAttack.transform.position, false);
				}
				else
				{
					Singleton<War_Data>.Instance.Now_Player.AddAnger(Singleton<War_Data>.Instance.JumpAnger, BeAttack.transform.position, false);
				}
			}
		}
		// The same hand-over as in Move: queue the animation, move the piece reference with its MB
		// link, and clear the source cell.
		AnimationData animationData = new AnimationData();
		animationData.AT = AnimationType.Move_Jump;
		animationData.waitingtime = 0f;
		animationData.handleChess = Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess;
		animationData.handleTo = Singleton<War_Data>.Instance.Now_Player.Now_MapButton.transform.position;
		Singleton<War_Data>.Instance.AnimationDataList.Add(animationData);
		Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess = Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess;
		Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.MB = Singleton<War_Data>.Instance.Now_Player.Now_MapButton;
		Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess = null;
		// A jump by the piece already chaining extends the chain for free. For example, the first
		// jump leaves DoubleJump at 0 and spends one point; the second raises it to 1 and shows a
		// combo of 2.
		if (Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess != null && Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess == Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess)
		{
			Singleton<War_Data>.Instance.Now_Player.DoubleJump++;
			if (Singleton<War_Data>.Instance.gameType != GameType.STORY)
			{
				Singleton<War_Data>.Instance.WP.Combo.ShowComb(Singleton<War_Data>.Instance.Now_Player.DoubleJump + 1);
			}
			// MaxDoubleJump records the longest chain of the first player only, counted as
			// DoubleJump + 1 jumps.
			if (Singleton<War_Data>.Instance.Now_Player == Singleton<War_Data>.Instance.PlayerList[0] && Singleton<War_Data>.Instance.Now_Player.DoubleJump + 1 >= Singleton<War_Data>.Instance.MaxDoubleJump)
			{
				Singleton<War_Data>.Instance.MaxDoubleJump = Singleton<War_Data>.Instance.Now_Player.DoubleJump + 1;
			}
		}
		else
		{
			// A fresh chain costs one Power, or one NowStep in story mode, and guarantees that
			// MaxDoubleJump is at least 1.
			if (Singleton<War_Data>.Instance.MaxDoubleJump == 0)
			{
				Singleton<War_Data>.Instance.MaxDoubleJump = 1;
			}
			Singleton<War_Data>.Instance.Now_Player.DoubleJump = 0;
			Singleton<War_Data>.Instance.Now_Player.DoubleJumpAttack = 0;
			if (Singleton<War_Data>.Instance.gameType == GameType.STORY)
			{
				Singleton<War_Data>.Instance.NowStep--;
			}
			else
			{
				Singleton<War_Data>.Instance.Now_Player.Power--;
			}
		}
		// With Toggle1 on, starting a chain with a different piece closes the previous chain piece
		// for the turn.
		if (Singleton<War_Data>.Instance.WP.Toggle1.isOn && Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess != null && this.chess != Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess)
		{
			Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess.SetOver(true);
		}
		// The jumping piece becomes the chain piece, which the Power checks in Move and Jump read
		// on the next action.
		Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess = Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess;
		Debug.Log("记录连跳棋子" + Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess.NPC_Name.text);
		// With Toggle1 on, the chain piece is also closed at once when haveDoubleJumpWhenZero
		// reports false.
		if (Singleton<War_Data>.Instance.WP.Toggle1.isOn && !Singleton<War_Data>.Instance.WP.haveDoubleJumpWhenZero())
		{
			Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess.SetOver(true);
		}
		// beJumpResult == 0 means no buff on the jumped piece intervened. In story mode any jumped piece is
		// attacked; otherwise only pieces of another player are.
		if (beJumpResult == 0 && (Singleton<War_Data>.Instance.gameType == GameType.STORY || (Singleton<War_Data>.Instance.gameType != GameType.STORY && BeAttack.chess.myLord != Singleton<War_Data>.Instance.Now_Player)))
		{
			// BeAttack_MapButton holds the victim's cell for Attack; the challenge text is
			// refreshed before the attack runs, using the same rules as in Move.
			Singleton<War_Data>.Instance.Now_Player.BeAttack_MapButton = BeAttack;
			for (int i = 0; i < 3; i++)
			{
				if (i < Singleton<War_Data>.Instance.StoryConditionList.Count)
				{
					if (Singleton<War_Data>.Instance.StoryConditionList[i].GetFinish())
					{
						if (Singleton<War_Data>.Instance.StoryConditionList[i].id == 3)
						{
							Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[i].transform.GetChild(0).GetComponent<Text>().text = string.Concat(new object[]
							{
								"（",
								(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_3).GetIndex(),
								"/",
								(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_3).moveIndex,
								"）"
							});
						}
						else if (Singleton<War_Data>.Instance.StoryConditionList[i].id == 4)
						{
							Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[i].transform.GetChild(0).GetComponent<Text>().text = string.Concat(new object[]
							{
								"（",
								(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_4).GetIndex(),
								"/",
								(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_4).moveIndex,
								"）"
							});
						}
						else
						{
							Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[i].transform.GetChild(0).GetComponent<Text>().text = "已完成";
						}
					}
					else
					{
						switch (Singleton<War_Data>.Instance.StoryConditionList[i].id)
						{
						case 1:
							Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[i].transform.GetChild(0).GetComponent<Text>().text = string.Concat(new object[]
							{
								"（",
								(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_1).GetIndex(),
								"/",
								(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_1).killNum,
								"）"
							});
							break;
						case 2:
							Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[i].transform.GetChild(0).GetComponent<Text>().text = "未完成";
							break;
						case 3:
							Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[i].transform.GetChild(0).GetComponent<Text>().text = string.Concat(new object[]
							{
								"（",
								(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_3).GetIndex(),
								"/",
								(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_3).moveIndex,
								"）"
							});
							break;
						case 4:
							Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[i].transform.GetChild(0).GetComponent<Text>().text = string.Concat(new object[]
							{
								"（",
								(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_4).GetIndex(),
								"/",
								(Singleton<War_Data>.Instance.StoryConditionList[i] as StoryCondition_4).moveIndex,
								"）"
							});
							break;
						}
					}
				}
			}
			// Attack is made by the piece now standing on this cell.
			Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.Attack();
			animationData.CreateChessId = 1;
		}
		else if (beJumpResult == 0 && Singleton<War_Data>.Instance.gameType != GameType.STORY && BeAttack.chess.myLord == Singleton<War_Data>.Instance.Now_Player && BeAttack.chess.isSoldier && BeAttack.chess.myJiNeng != null && BeAttack.chess.JiNengCDindex <= 0f)
		{
			// A jumped own soldier whose skill is ready, with no buff intervening, gives its skill
			// effect to the jumping piece instead of being attacked.
			this.ReleaseSoldierJiNeng(ref BeAttack.chess, ref Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess);
		}
		// As after a walk, the landed piece and its occupied orthogonal neighbours talk.
		Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess.Talk();
		if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP.HaveChess())
		{
			Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP.chess.Talk();
		}
		if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down.HaveChess())
		{
			Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down.chess.Talk();
		}
		if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left.HaveChess())
		{
			Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left.chess.Talk();
		}
		if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right != null && Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right.HaveChess())
		{
			Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right.chess.Talk();
		}
		// Every completed jump finishes with a full buff refresh, including this cell's enter
		// hooks, and then plays the queued animations.
		this.UpDateLastBuff(true);
		Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
	}

	/// <summary>
	/// Applies a soldier skill to beAdd and starts the soldier's cooldown by adding the parsed CD
	/// to JiNengCDindex. Skill types other than 1001 to 1004 do nothing, not even a cooldown.
	/// </summary>
	private void ReleaseSoldierJiNeng(ref Chess xiaobing, ref Chess beAdd)
	{
		if (xiaobing.myJiNeng.Type == 1001)
		{
			// The last character of Value is dropped before parsing and the number is divided by
			// 100: "15%" gives 0.15. A Value that is empty or not numeric makes Parse throw.
			float rate = float.Parse(xiaobing.myJiNeng.Value.Substring(0, xiaobing.myJiNeng.Value.Length - 1)) / 100f;
			xiaobing.JiNengCDindex += int.Parse(xiaobing.myJiNeng.CD);
			beAdd.Linshi_gongji += rate;
			Singleton<War_Data>.Instance.WP.TextEffectAdd("攻击+" + xiaobing.myJiNeng.Value, xiaobing.transform.position, 0, Color.red);
		}
		else if (xiaobing.myJiNeng.Type == 1002)
		{
			float rate = float.Parse(xiaobing.myJiNeng.Value.Substring(0, xiaobing.myJiNeng.Value.Length - 1)) / 100f;
			xiaobing.JiNengCDindex += int.Parse(xiaobing.myJiNeng.CD);
			beAdd.Linshi_mianshang += rate;
			Singleton<War_Data>.Instance.WP.TextEffectAdd("免伤+" + xiaobing.myJiNeng.Value, xiaobing.transform.position, 1, Color.red);
		}
		else if (xiaobing.myJiNeng.Type == 1003)
		{
			float rate = float.Parse(xiaobing.myJiNeng.Value.Substring(0, xiaobing.myJiNeng.Value.Length - 1)) / 100f;
			xiaobing.JiNengCDindex += int.Parse(xiaobing.myJiNeng.CD);
			beAdd.Linshi_baoji += rate;
			Singleton<War_Data>.Instance.WP.TextEffectAdd("暴击率+" + xiaobing.myJiNeng.Value, xiaobing.transform.position, 2, Color.red);
		}
		else if (xiaobing.myJiNeng.Type == 1004)
		{
			Debug.Log(xiaobing.myJiNeng.Id);
			float rate = float.Parse(xiaobing.myJiNeng.Value.Substring(0, xiaobing.myJiNeng.Value.Length - 1)) / 100f;
			Debug.Log(rate);
			Debug.Log(beAdd.baseHpMax);
			xiaobing.JiNengCDindex += int.Parse(xiaobing.myJiNeng.CD);
			// Type 1004 heals a share of max HP and clamps at the maximum. For example, with
			// baseHpMax 200 and rate 0.15, it adds 30.
			beAdd.baseHp += beAdd.baseHpMax * rate;
			if (beAdd.baseHp >= beAdd.baseHpMax)
			{
				beAdd.baseHp = beAdd.baseHpMax;
			}
			// The popup shows the full computed heal rounded away from zero, even when the clamp
			// applied less.
			int healed = (int)Math.Round(beAdd.baseHpMax * rate, 0, MidpointRounding.AwayFromZero);
			Singleton<War_Data>.Instance.WP.TextEffectAdd("回血+" + healed, xiaobing.transform.position, 3, Color.red);
		}
	}

	/// <summary>
	/// Refreshes piece, global and cell buffs and the challenge text after a jump attempt.
	/// isCanJump goes to the piece buffs; global buffs always get true; cell buffs run only on a jump made.
	/// </summary>
	private void UpDateLastBuff(bool isCanJump = true)
	{
		// The same shifting walk as in Move; here isCanJump reaches each piece buff, so buffs can
		// react to a refused jump.
		for (int i = 0; i < Singleton<War_Data>.Instance.ChessList.Count; i++)
		{
			int indexShift = 0;
			List<Buff> buffList = Singleton<War_Data>.Instance.ChessList[i].BuffList;
			int buffIndex = 0;
			while (buffIndex < buffList.Count)
			{
				indexShift += buffList[buffIndex].UpdataSelf(isCanJump);
				buffIndex++;
			}
			i += indexShift;
		}
		// Global buffs get true whatever the jump outcome.
		int k = 0;
		while (k < Singleton<War_Data>.Instance.GlobalBuff.Count)
		{
			Singleton<War_Data>.Instance.GlobalBuff[k].UpdataSelf(true);
			k++;
		}
		// isCanJump sits in the loop condition, so when it is false, no enter hook of this cell
		// runs.
		int l = 0;
		while (isCanJump && l < this.BuffList.Count)
		{
			this.BuffList[l].InChess();
			l++;
		}
		// The challenge texts follow the same three-slot rules as in Move and Jump.
		for (int m = 0; m < 3; m++)
		{
			if (m < Singleton<War_Data>.Instance.StoryConditionList.Count)
			{
				if (Singleton<War_Data>.Instance.StoryConditionList[m].GetFinish())
				{
					if (Singleton<War_Data>.Instance.StoryConditionList[m].id == 3)
					{
						Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[m].transform.GetChild(0).GetComponent<Text>().text = string.Concat(new object[]
						{
							"（",
							(Singleton<War_Data>.Instance.StoryConditionList[m] as StoryCondition_3).GetIndex(),
							"/",
							(Singleton<War_Data>.Instance.StoryConditionList[m] as StoryCondition_3).moveIndex,
							"）"
						});
					}
					else if (Singleton<War_Data>.Instance.StoryConditionList[m].id == 4)
					{
						Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[m].transform.GetChild(0).GetComponent<Text>().text = string.Concat(new object[]
						{
							"（",
							(Singleton<War_Data>.Instance.StoryConditionList[m] as StoryCondition_4).GetIndex(),
							"/",
							(Singleton<War_Data>.Instance.StoryConditionList[m] as StoryCondition_4).moveIndex,
							"）"
						});
					}
					else
					{
						Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[m].transform.GetChild(0).GetComponent<Text>().text = "已完成";
					}
				}
				else
				{
					switch (Singleton<War_Data>.Instance.StoryConditionList[m].id)
					{
					case 1:
						Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[m].transform.GetChild(0).GetComponent<Text>().text = string.Concat(new object[]
						{
							"（",
							(Singleton<War_Data>.Instance.StoryConditionList[m] as StoryCondition_1).GetIndex(),
							"/",
							(Singleton<War_Data>.Instance.StoryConditionList[m] as StoryCondition_1).killNum,
							"）"
						});
						break;
					case 2:
						Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[m].transform.GetChild(0).GetComponent<Text>().text = "未完成";
						break;
					case 3:
						Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[m].transform.GetChild(0).GetComponent<Text>().text = string.Concat(new object[]
						{
							"（",
							(Singleton<War_Data>.Instance.StoryConditionList[m] as StoryCondition_3).GetIndex(),
							"/",
							(Singleton<War_Data>.Instance.StoryConditionList[m] as StoryCondition_3).moveIndex,
							"）"
						});
						break;
					case 4:
						Singleton<War_Data>.Instance.WP.TiaoZhanInfoText[m].transform.GetChild(0).GetComponent<Text>().text = string.Concat(new object[]
						{
							"（",
							(Singleton<War_Data>.Instance.StoryConditionList[m] as StoryCondition_4).GetIndex(),
							"/",
							(Singleton<War_Data>.Instance.StoryConditionList[m] as StoryCondition_4).moveIndex,
							"）"
						});
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// The cell's Image is cached once on wake.
	/// </summary>
	private void Awake()
	{
		this.MyImage = base.GetComponent<Image>();
	}

	/// <summary>
	/// Press and release bracket the long-press timer that Update runs.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		this.Touching = true;
	}

	/// <summary>
	/// Releasing resets the timer and the shown flag, so the next hold can open the tips again.
	/// </summary>
	public void OnPointerUp(PointerEventData eventData)
	{
		this.Touching = false;
		this.TimeIndex = 0f;
		this.tipsing = false;
	}

	/// <summary>
	/// In story mode, holding a cell for 0.65 seconds opens NPC tips once per press; outside story
	/// mode the timer never advances.
	/// </summary>
	private void Update()
	{
		if (this.Touching && Singleton<War_Data>.Instance.gameType == GameType.STORY)
		{
			this.TimeIndex += Time.deltaTime;
			if (this.TimeIndex >= 0.65f && !this.tipsing)
			{
				this.tipsing = true;
				Singleton<War_Data>.Instance.WP.ShowNPCTips(this);
			}
		}
	}

	/// <summary>
	/// Identifies the cell in moveList; silk-bag clicks ignore cells whose Id is 0 or below.
	/// </summary>
	public int Id;

	/// <summary>
	/// Orthogonal neighbours are null at board edges, which is why the jump and talk code checks
	/// them for null before use.
	/// </summary>
	public Map_Button UP;

	public Map_Button Down;

	public Map_Button Left;

	public Map_Button Right;

	/// <summary>
	/// The diagonal neighbours are not read by any code in this class.
	/// </summary>
	public Map_Button LeftUP;

	public Map_Button RightUP;

	public Map_Button LeftDown;

	public Map_Button RightDown;

	public Image MyImage;

	/// <summary>
	/// May still reference a dead or inactive piece, so occupancy must be tested with HaveChess
	/// rather than a null check.
	/// </summary>
	public Chess chess;

	/// <summary>
	/// Cell buffs get OutChess when a piece leaves and InChess when a piece arrives.
	/// </summary>
	public List<Buff> BuffList = new List<Buff>();

	/// <summary>
	/// True between pointer down and pointer up.
	/// </summary>
	private bool Touching;

	private bool tipsing;

	/// <summary>
	/// Seconds held so far; reset on release.
	/// </summary>
	private float TimeIndex;
}
