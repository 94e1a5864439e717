/*
 * Picks and shows one pet desire at a time, then tracks whether the player fulfils or ignores it.
 * OpenDesireManager(bool) rebuilds a weight for every DesireType through RecomputeDesires, rolls
 * one weighted desire and passes it to OpenDesireManager(PetDesire), which activates the object,
 * restarts the looping bump tween and animates the icon in. Outside code reports actions through
 * CheckDesire, OnPetSlap and OnPetCaress, and each of these paths can end in CloseDesireDialog.
 * CloseDesireDialog sends one PetWish analytics event and hides the object after a short
 * scale-out. Openned, _closing and _realized gate these calls so each open desire is reported and
 * closed once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PetDesireManager : MonoBehaviour
{
	/// <summary>
	/// None has no case in RecomputeDesires, so its weight stays 0 and it is filtered out before
	/// any roll.
	/// </summary>
	public enum DesireType
	{
		Life,
		Heal,
		Game,
		SweetFood,
		Eat,
		Sleep,
		Clean,
		Skins,
		Decorations,
		Backgrounds,
		None
	}
	
	/// <summary>
	/// Selects the rule set of RecomputeDesires: for stat-based desires, Bontarian needs a stat
	/// well below the maximum, Brakmarian needs it near the maximum.
	/// </summary>
	public enum DesireOrientation
	{
		Bontarian,
		Brakmarian
	}
	
	public enum DesireAction
	{
		Slap,
		Caress
	}
	
	public Button DesireButton;
	public Image DesireIcon;
	public ParticleSystem DesireParticleSystem;

	public Sprite SleepTexture;
	
	/// <summary>
	/// Gap from DEFAULT_MAX_VALUE that splits the two orientations: Bontarian needs a shortfall of
	/// at least this much, Brakmarian at most this much.
	/// </summary>
	private const float DesireMinStatValue = 10f;

	/// <summary>
	/// Holds one reusable PetDesire per DesireType, created in Awake; RecomputeDesires rewrites
	/// Weight and LinkedItemId in place instead of creating new entries.
	/// </summary>
	public Dictionary<DesireType, PetDesire> Desires = new Dictionary<DesireType, PetDesire>();
	
	/// <summary>
	/// Desires with positive weight from the last RecomputeDesires call; OpenDesireManager
	/// overwrites their weights with running totals for the roll.
	/// </summary>
	private List<PetDesire> _sortedDesires;
	private Vector3 _basePosition;
	private bool _closing;
	
	private const float BumpDuration = .25f;
	private const float BumpDelay = 5f;

	private PetDesire _currentDesire;
	/// <summary>
	/// Static so it outlives this instance: Freeze stores the open Game desire and the next Start
	/// reopens it and clears it.
	/// </summary>
	private static PetDesire _freezeDesire;

	public static PetDesireManager Instance;
	
	public bool Openned
	{
		get;
		private set;
	}

	private Sequence _desireTween;
	
	/// <summary>
	/// Keeps only the first instance; a later copy destroys itself before subscribing or building
	/// anything, so Instance stays on the live one.
	/// </summary>
	void Awake ()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		Instance = this;
		DesireButton.onClick.AddListener(OpenDesireLink);

		// One cycle shakes the button for BumpDuration and then waits BumpDelay; four loops take
		// about 21 seconds, after which the desire closes as unrealized. The sequence is paused
		// and not auto-killed so OpenDesireManager can Restart it on every open.
		_desireTween = DOTween.Sequence().Append(DesireButton.GetComponent<RectTransform>().DOShakeAnchorPos(BumpDuration, Vector2.up * 12f, 25, 90f, false)).AppendInterval(BumpDelay).SetLoops(4).OnComplete(() => CloseDesireDialog(false)).SetAutoKill(false).Pause();
		Pet.Instance.OnPetSleepEvent += OnSleep;

		// Enum.GetValues includes None, so the dictionary gets an entry for every enum value and
		// later lookups by any DesireType find one.
		foreach (DesireType d in Enum.GetValues(typeof(DesireType)))
		{
			Desires.Add(d, new PetDesire(d));
		}
	}

	private void OnDestroy()
	{
		Pet.Instance.OnPetSleepEvent -= OnSleep;
	}

	/// <summary>
	/// Captures the editor position before any offset, since OpenDesireManager adds an age-based
	/// shift to it, then hides the dialog; a desire frozen before this instance existed is reopened
	/// at once.
	/// </summary>
	void Start ()
	{
		_basePosition = transform.localPosition;
		gameObject.SetActive(false);
		if (_freezeDesire != null)
		{
			OpenDesireManager(_freezeDesire);
			_freezeDesire = null;
		}
	}

	/// <summary>
	/// Falling asleep closes an open desire as unrealized; waking does nothing.
	/// </summary>
	void OnSleep(bool sleep)
	{
		if (sleep)
		{
			CloseDesireDialog(false);
		}
	}
	
	// Static like _freezeDesire, so a desire reopened after a mini-game keeps its orientation.
	private static bool _isBontarianDesire;

	/// <summary>
	/// Limits caress rewards to one per rolled desire; reset when OpenDesireManager(bool) starts a
	/// new roll.
	/// </summary>
	private bool _caressDone;
	// Set once the open desire is fulfilled, so a repeated action during its feedback counts no more.
	private bool _realized;

	/// <summary>
	/// Returns at once while a close is running or nothing is open, so the PetWish event goes out
	/// once per desire. Interaction is cut before the coroutine so the button can't be pressed
	/// during the scale-out.
	/// </summary>
	public void CloseDesireDialog(bool realized)
	{
		if (_closing || !Openned)
			return;
		
		_closing = true;
		
		DesireButton.interactable = false;
		DataAnalyzeManager.Instance.Send(new PetWish()
		{
			Category = _currentDesire.DesireType.ToString(),
			Item = _currentDesire.LinkedItemId,
			Orientation = (_isBontarianDesire ? DesireOrientation.Bontarian : DesireOrientation.Brakmarian).ToString(),
			Realized = realized
		});

		StartCoroutine(CloseDesireDialogInternal());
	}

	public void Freeze(int desireItemId)
	{
		// A freeze only takes effect when the open desire is a Game one for this mini-game.
		if (!IsActualDesire(DesireType.Game, desireItemId))
			return;
		
		_freezeDesire = _currentDesire;
	}

	/// <summary>
	/// A slap always dismisses the desire as unrealized. Slapping during a Bontarian desire adds 5
	/// Malice, during a Brakmarian one 5 Kindness, the reverse of what a caress gives.
	/// </summary>
	public void OnPetSlap()
	{
		if (!Openned)
			return;

		if (_isBontarianDesire)
		{
			AchievementManager.Instance.SetAchievementValue(AchievementEvent.EducateSlappingBonta, 1);
			GameHandler.Instance.PetDataController.Malice += 5f;
			DataAnalyzeManager.Instance.Send(new PetWishCare()
			{
				Category = _currentDesire.DesireType.ToString(),
				Item = _currentDesire.LinkedItemId,
				Orientation = DesireOrientation.Bontarian.ToString(),
				Action = DesireAction.Slap.ToString()
			});
		}
		else
		{
			AchievementManager.Instance.SetAchievementValue(AchievementEvent.EducateSlappingBrakmarian, 1);
			GameHandler.Instance.PetDataController.Kindness += 5f;
			DataAnalyzeManager.Instance.Send(new PetWishCare()
			{
				Category = _currentDesire.DesireType.ToString(),
				Item = _currentDesire.LinkedItemId,
				Orientation = DesireOrientation.Brakmarian.ToString(),
				Action = DesireAction.Slap.ToString()
			});
		}
		CloseDesireDialog(false);
	}
	
	/// <summary>
	/// Mirrors OnPetSlap with Kindness and Malice swapped, but leaves the desire open; _caressDone
	/// stops later caresses from granting more.
	/// </summary>
	public void OnPetCaress()
	{
		if (!Openned || _caressDone)
			return;
		
		if (_isBontarianDesire)
		{
			AchievementManager.Instance.SetAchievementValue(AchievementEvent.EducateCarressingBonta, 1);
			GameHandler.Instance.PetDataController.Kindness += 5f;
			DataAnalyzeManager.Instance.Send(new PetWishCare()
			{
				Category = _currentDesire.DesireType.ToString(),
				Item = _currentDesire.LinkedItemId,
				Orientation = DesireOrientation.Bontarian.ToString(),
				Action = DesireAction.Caress.ToString()
			});
		}
		else
		{
			AchievementManager.Instance.SetAchievementValue(AchievementEvent.EducateCarressingBrakmarian, 1);
			GameHandler.Instance.PetDataController.Malice += 5f;
			DataAnalyzeManager.Instance.Send(new PetWishCare()
			{
				Category = _currentDesire.DesireType.ToString(),
				Item = _currentDesire.LinkedItemId,
				Orientation = DesireOrientation.Brakmarian.ToString(),
				Action = DesireAction.Caress.ToString()
			});
		}

		_caressDone = true;
	}

	/// <summary>
	/// Waits slightly longer than the scale tween before resetting the flags, so Openned and
	/// _closing stay set and block a reopen until the animation has finished.
	/// </summary>
	IEnumerator CloseDesireDialogInternal()
	{
		DesireButton.transform.parent.DOScale(Vector3.zero, BumpDuration);
		yield return new WaitForSeconds(BumpDuration + .03f);
		Openned = false;
		_closing = false;
		DesireButton.interactable = true;
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Rebuilds every desire's weight for one orientation. Each case either continues, which leaves
	/// the type at weight 0, or adds a base weight from the stat value plus flat bonuses for
	/// states, evolution, gold or body weight. With setItem false the item lookups are skipped, so
	/// a type is not dropped for lack of an item; IsADesire uses that to test weights alone.
	/// </summary>
	private void RecomputeDesires(bool bontarianDesire, bool setItem = true)
	{
		PetDataController petDataController = GameHandler.Instance.PetDataController;
		EvolutionType evolution = petDataController.CurrentLocalEvolution.EvolutionType;

		// All weights are zeroed first because they may hold running totals from the last roll or
		// values from an earlier call.
		foreach (DesireType d in Enum.GetValues(typeof(DesireType)))
		{
			Desires[d].Weight = 0;
		}

		foreach (DesireType desireType in Enum.GetValues(typeof(DesireType)))
		{
			switch (desireType)
			{
				// Life
				case DesireType.Life:
					// A Brakmarian Life desire exists only at full health, since any shortfall
					// above 0 skips it.
					float carence = PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE - petDataController.Health;
					if ((bontarianDesire && carence < DesireMinStatValue) || (!bontarianDesire && carence > 0))
						continue;
					// For Brakmarian the value is flipped back to the stat itself, so the item
					// lookup and the weight grow with how full the stat is.
					carence = bontarianDesire ? carence : (PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE - carence);
					if (setItem)
					{
						ItemInfo lifeItemInfo = ItemManager.Instance.GetRandomItemForLife(carence);
						if (lifeItemInfo == null)
							continue;
						Desires[desireType].LinkedItemId = lifeItemInfo.ItemId;
					}

					// Bontarian weighs 2.5% per point of shortfall, so a shortfall of 40 gives
					// 1.0; Brakmarian weighs 0.1% of the stat.
					Desires[desireType].Weight += (bontarianDesire ? 2.5f/100f : 0.1f/100f) * carence;
					break;
					
				// Heal
				case DesireType.Heal:
					// Bontarian wants healing only when the pet is sick, Brakmarian only when it
					// is not; both get a flat weight of 1, lowered to 0.9 for the Dirty evolution.
					if (petDataController.IsSick() == bontarianDesire)
					{
						if (setItem)
						{
							ItemInfo healItemInfo =
								ItemManager.Instance.GetTreatmentForDisease(petDataController.GetSickStateId());
							if (healItemInfo == null)
								continue;
							Desires[desireType].LinkedItemId = healItemInfo.ItemId;
						}

						Desires[desireType].Weight += 1;
						if (evolution == EvolutionType.Dirty)
						{
							Desires[desireType].Weight -= .1f;
						}
					}
					break;
					
				// SweetFood
				case DesireType.SweetFood:
					carence = PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE - petDataController.Happiness;
					// Happiness feeds both SweetFood and Game with the same thresholds, so both
					// pass or both fail this check.
					if ((bontarianDesire && carence < DesireMinStatValue) || (!bontarianDesire && carence > DesireMinStatValue))
						continue;

					carence = bontarianDesire ? carence : (PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE - carence);
					if (setItem)
					{
						ItemInfo sweetItemInfo = ItemManager.Instance.GetRandomItemForHappiness(carence);
						if (sweetItemInfo == null)
							continue;
						Desires[desireType].LinkedItemId = sweetItemInfo.ItemId;
					}

					// Both orientations use 0.1% per point: a value of 30 gives 0.03, far below
					// the flat bonuses that follow.
					Desires[desireType].Weight += (bontarianDesire ? 0.1f/100f : 0.1f/100f) * carence;
					if (petDataController.HasState(4)) // STATE 4 : Crotte !
					{
						Desires[desireType].Weight += .5f;
					}

					if (!bontarianDesire)
					{
						Desires[desireType].Weight += .2f;
					}

					if (evolution == EvolutionType.Fat && desireType == DesireType.SweetFood)
					{
						Desires[desireType].Weight += .2f;
					}
					break;
					
				// Game
				case DesireType.Game:
					// LinkedItemId here holds a mini-game id from MiniGameLibrary, which
					// DesireDialogAnimOpen, OpenDesireLink and Freeze treat as such.
					carence = PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE - petDataController.Happiness;
					if ((bontarianDesire && carence < DesireMinStatValue) || (!bontarianDesire && carence > DesireMinStatValue))
						continue;

					carence = bontarianDesire ? carence : (PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE - carence);
					if (setItem)
					{
						Desires[desireType].LinkedItemId = MiniGameLibrary.Instance.GetRandomMiniGameId();
					}

					Desires[desireType].Weight += (bontarianDesire ? 0.1f/100f : 0.1f/100f) * carence;
					if (petDataController.HasState(4)) // STATE 4 : Crotte !
					{
						Desires[desireType].Weight += .1f;
					}

					if (petDataController.IsTired() && bontarianDesire)
					{
						Desires[desireType].Weight -= .1f;
					}

					// Low gold raises the wish to play: with 40 gold this adds 0.1% of 60, that is
					// 0.06.
					if (User.Instance.Gold < 100 && desireType == DesireType.Game)
					{
						Desires[desireType].Weight += .1f/100f * (100 - User.Instance.Gold);
					}

					// Heavy non-Fat pets get 0.2% of their weight, for example 0.12 at weight 60;
					// Fat pets instead lose 0.1.
					if (evolution != EvolutionType.Fat && petDataController.Weight > 50f)
					{
						Desires[desireType].Weight += .2f/100f * petDataController.Weight;
					}
					if (evolution == EvolutionType.Fat)
					{
						Desires[desireType].Weight -= .1f;
					}

					break;
					
				// Eat
				case DesireType.Eat:
					carence = PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE - petDataController.Hungriness;
					if ((bontarianDesire && carence < DesireMinStatValue) || (!bontarianDesire && carence > DesireMinStatValue))
						continue;

					carence = bontarianDesire ? carence : (PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE - carence);

					if (setItem)
					{
						ItemInfo eatItemInfo = ItemManager.Instance.GetRandomItemForHungriness(carence);
						if (eatItemInfo == null)
							continue;
						Desires[desireType].LinkedItemId = eatItemInfo.ItemId;
					}

					// Starving adds 0.4 only in Bontarian mode; the Fat evolution adds 0.2 and
					// Gorgeous removes 0.2 in both modes.
					if (petDataController.IsStarving() && bontarianDesire)
					{
						Desires[desireType].Weight += .4f;
					}

					Desires[desireType].Weight += (bontarianDesire ? 0.1f/100f : 0.1f/100f) * carence;
					if (evolution == EvolutionType.Fat)
					{
						Desires[desireType].Weight += .2f;
					}
					if (evolution == EvolutionType.Gorgeous)
					{
						Desires[desireType].Weight -= .2f;
					}

					break;
					
				// Sleep
				case DesireType.Sleep:
					// Sleep has no linked item; the dialog shows SleepTexture and the button calls
					// MakePetSleep instead of an item lookup.
					if (petDataController.HasState(5)) // STATE 5 : Sleeping!
						continue;

					carence = PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE - petDataController.Energy;
					if ((bontarianDesire && carence < DesireMinStatValue) ||
					    (!bontarianDesire && carence > DesireMinStatValue))
						continue;

					carence = bontarianDesire ? carence : (PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE - carence);
					Desires[desireType].Weight += (bontarianDesire ? 0.1f/100f : 0.1f/100f) * carence;
					if (petDataController.IsTired() && bontarianDesire)
					{
						Desires[desireType].Weight += .3f;
					}
					break;
					
				// Clean
				case DesireType.Clean:
					// Clean reads Dirtiness directly rather than a shortfall from the maximum:
					// Bontarian needs dirtiness of at least 10, Brakmarian at most 10, and
					// Brakmarian then uses the maximum minus dirtiness.
					if ((bontarianDesire && petDataController.Dirtiness < DesireMinStatValue) || (!bontarianDesire && petDataController.Dirtiness > DesireMinStatValue))
						continue;

					carence = bontarianDesire ? petDataController.Dirtiness : (PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE - petDataController.Dirtiness);

					if (setItem)
					{
						ItemInfo cleanItemInfo = ItemManager.Instance.GetRandomItemForDirtiness(carence);
						if (cleanItemInfo == null)
							continue;
						Desires[desireType].LinkedItemId = cleanItemInfo.ItemId;
					}

					Desires[desireType].Weight += carence * (bontarianDesire ? 0.1f/100f : 0.1f/100f);
					if (evolution == EvolutionType.Gorgeous)
					{
						Desires[desireType].Weight += .1f;
					}
					if (evolution == EvolutionType.Dirty)
					{
						Desires[desireType].Weight -= .1f;
					}
					break;
					
				// Skins
				case DesireType.Skins:
					if (setItem)
					{
						List<SkinType> values = new List<SkinType>();
						foreach (SkinType type in Enum.GetValues(typeof(SkinType)))
						{
							values.Add(type);
						}

						// A skin type is drawn uniformly from all SkinType values; if that type
						// yields no item the desire is skipped for this roll.
						ItemInfo skinItemInfo = ItemManager.Instance.GetRandomSkin(values[UnityEngine.Random.Range(0, values.Count)]);
						if (skinItemInfo == null)
							continue;
						Desires[desireType].LinkedItemId = skinItemInfo.ItemId;
					}
					
					Desires[desireType].Weight += .05f;
					if (evolution == EvolutionType.Gorgeous)
					{
						Desires[desireType].Weight += .2f;
					}
					break;
					
				// Decorations
				case DesireType.Decorations:
					if (setItem)
					{
						List<DecorationType> decorationTypes = new List<DecorationType>();

						foreach (DecorationType decorationType in Enum.GetValues(typeof(DecorationType)))
						{
							decorationTypes.Add(decorationType);
						}

						// With only a top decoration TOP leaves the draw, with only a bottom one
						// FLOOR leaves it, and with both or neither every type stays.
						if (!petDataController.HasBottomDecoration() && petDataController.HasTopDecoration())
						{
							decorationTypes.Remove(DecorationType.TOP);
						}
						else if(petDataController.HasBottomDecoration() && !petDataController.HasTopDecoration()){
							decorationTypes.Remove(DecorationType.FLOOR);
						}

						ItemInfo decorationItemInfo =
							ItemManager.Instance.GetRandomDecoration(
								decorationTypes[UnityEngine.Random.Range(0, decorationTypes.Count)]);
						if (decorationItemInfo == null)
							continue;
						Desires[desireType].LinkedItemId = decorationItemInfo.ItemId;
					}

					Desires[desireType].Weight += .05f;
					if (evolution == EvolutionType.Gorgeous)
					{
						Desires[desireType].Weight += .2f;
					}
					break;
					
				// Backgrounds
				case DesireType.Backgrounds:
					if (setItem)
					{
						ItemInfo bgInfo = ItemManager.Instance.GetRandomBackground();
						if (bgInfo == null)
							continue;
						Desires[desireType].LinkedItemId = bgInfo.ItemId;
					}

					Desires[desireType].Weight += .05f;
					if (evolution == EvolutionType.Gorgeous)
					{
						Desires[desireType].Weight += .2f;
					}
					break;
			}
		}

		List<PetDesire> desiresList = Desires.ToList().ConvertAll((p) => p.Value);
		desiresList.OrderByDescending((p) => p.Weight);
		// Entries at 0 or below are dropped here, including every skipped type and any that
		// penalties pushed negative.
		desiresList = desiresList.Where((p) => p.Weight > 0).ToList();

		_sortedDesires = desiresList;
	}

	/// <summary>
	/// Does nothing while a desire is open, or when no type has positive weight, in which case the
	/// dialog stays hidden.
	/// </summary>
	public void OpenDesireManager(bool isBontarianDesire)
	{
		if (Openned)
			return;

		_caressDone = false;

		_isBontarianDesire = isBontarianDesire;
		
		RecomputeDesires(_isBontarianDesire, true);

		if (_sortedDesires.Count == 0)
			return;

		// Weights become running totals and a roll in [0, total] picks the first entry whose total
		// reaches it: weights 0.3, 0.5, 0.2 become 0.3, 0.8, 1.0, and a roll of 0.6 picks the
		// second. Each chance equals weight over total.
		float total = 0;
		_sortedDesires.ForEach((d) => { d.Weight = (total = total + d.Weight); });

		float roll = UnityEngine.Random.Range(0f, total);
		PetDesire desire = _sortedDesires.First((d) => roll <= d.Weight);

		OpenDesireManager(desire);
	}
	
	/// <summary>
	/// Also entered directly from Start with a frozen desire, skipping the roll and the _caressDone
	/// reset.
	/// </summary>
	public void OpenDesireManager(PetDesire desire)
	{
		Openned = true;
		_realized = false;
		
		_currentDesire = desire;

		gameObject.SetActive(true);
		

		// Shifts the dialog by the age scale above a baby's: a difference of 0.4 moves it 100
		// units up and 20 right, while a baby stays at the base position.
		float scale = GameHandler.Instance.PetDataController.CurrentLocalEvolution.GetAge().Scale - Ages.Baby.Scale;
		transform.localPosition = _basePosition + 250f * Vector3.up * scale + 50f * Vector3.right * scale;

			
		// Restart rewinds the paused sequence so each open gets the full four bump cycles before
		// the automatic close.
		_desireTween.Restart(true);

		StartCoroutine(DesireDialogAnimOpen(desire));
	}

	private void DesirTuto2()
	{
		User.Instance.ShowTutorial((int)TutorialType.PetDesireTuto, TutoTextId.PetDesireTuto2, () =>
		{
			User.Instance.UnlockTuto((int)Steps.Food);
		});
	}

	/// <summary>
	/// Starts the button holder at scale zero, then grows it back with an elastic ease over
	/// BumpDuration.
	/// </summary>
	IEnumerator DesireDialogAnimOpen(PetDesire desire)
	{
		DesireButton.transform.parent.localScale = Vector3.zero;
		
		// The first tutorial text chains into DesirTuto2, whose callback unlocks the Food step.
		if (!User.Instance.IsTutorialDone((int)TutorialType.PetDesireTuto))
		{
			User.Instance.ShowTutorial((int)TutorialType.PetDesireTuto, TutoTextId.PetDesireTuto1, DesirTuto2, GameHandler.Instance.PetDataController.Name);
		}
		
		
		PetDesire sortedDesire = desire;

		Sprite sortedIcon;
		// Game ids index the mini-game library and Sleep has no item, so only the other types read
		// ItemsInfos by LinkedItemId.
		if (sortedDesire.DesireType == DesireType.Sleep)
			sortedIcon = SleepTexture;
		else if (sortedDesire.DesireType == DesireType.Game)
			sortedIcon = MiniGameLibrary.Instance.GetMiniGameView(sortedDesire.LinkedItemId).LogoTexture;
		else
			sortedIcon = ItemManager.Instance.ItemsInfos[sortedDesire.LinkedItemId].Icon;

		DesireIcon.sprite = sortedIcon;
		
		float timer = BumpDuration;
		
		DesireButton.transform.parent.DOScale(Vector3.one, timer).SetEase(Ease.OutElastic, 1f, .6f);
		yield return new WaitForSeconds(timer);
	}

	/// <summary>
	/// Button click handler that sends the player to what the desire asks for: a mini-game, the
	/// menu entry of the linked item, or sleep. None matches no case and does nothing.
	/// </summary>
	public void OpenDesireLink()
	{
		switch (_currentDesire.DesireType)
		{
			case DesireType.Game:
				Pet.Instance.PlayWithoutAngrinessCheck();
				break;
			case DesireType.Life:
			case DesireType.Heal:
			case DesireType.SweetFood:
			case DesireType.Eat:
			case DesireType.Clean:
			case DesireType.Skins:
			case DesireType.Decorations:
			case DesireType.Backgrounds:
				ItemInfo itemInfo = ItemManager.Instance.ItemsInfos[_currentDesire.LinkedItemId];
				Pet.Instance.InGameUiController.Menu.JumpTo(itemInfo);
				break;
			case DesireType.Sleep:
				Pet.Instance.MakePetSleep();
				break;
		}
	}

	/// <summary>
	/// Called when the player does something that may match the open desire; linkedItemid -1
	/// matches any item of that type. A match marks it realized, clears state 4, grants happiness,
	/// then Beauty for cosmetic types or Kindness or Malice by orientation, and starts the closing
	/// feedback.
	/// </summary>
	public void CheckDesire(PetDataController petDataController, DesireType desireType, int linkedItemid = -1)
	{
		if (!IsActualDesire(desireType, linkedItemid))
			return;
		_realized = true;
		
		if (petDataController.HasState(4))
		{
			petDataController.RemoveState(4);
		}

		PetSettings petSettings = PetSettingsHandler.Instance.PetSettings;
		petDataController.Happiness += petSettings.HAPPINESS_DESIRE_BONUS;
		if (desireType == DesireType.Backgrounds || desireType == DesireType.Decorations || desireType == DesireType.Skins)
		{
			petDataController.Beauty += petSettings.BEAUTY_DESIRE_BONUS;
		}
		else
		{
			if (_isBontarianDesire)
			{
				petDataController.Kindness += petSettings.KINDNESS_AND_MALICE_DESIRE_BONUS;
			}
			else
			{
				petDataController.Malice += petSettings.KINDNESS_AND_MALICE_DESIRE_BONUS;
			}
		}

		StartCoroutine(DesireCompleteFeedback());
	}
	
	/// <summary>
	/// The dialog closes as realized only after the particle system's main duration, with the
	/// button disabled meanwhile so a click can't open the link again.
	/// </summary>
	IEnumerator DesireCompleteFeedback()
	{
		DesireButton.interactable = false;
		Pet.Instance.PetAnimationHandler.PlayAnimOneShot(AnimationSequences.WinSequence);
		
		DesireButton.transform.DOShakeScale(BumpDuration, 1, 20);
		DesireParticleSystem.Play();

		yield return new WaitForSeconds(DesireParticleSystem.main.duration);
		CloseDesireDialog(true);
	}

	/// <summary>
	/// False while closing, after realization or when nothing is open, so late or repeated actions
	/// change nothing.
	/// </summary>
	private bool IsActualDesire(DesireType desireType, int linkedItemid = -1)
	{
		if (_closing || _realized || !Openned)
			return false;
		
		return (_currentDesire.DesireType == desireType && (linkedItemid == -1 || linkedItemid == _currentDesire.LinkedItemId));
	}

	/// <summary>
	/// Recomputes weights without item lookups and tests one type; this replaces _sortedDesires and
	/// all weights, but the open desire stays in _currentDesire.
	/// </summary>
	public bool IsADesire(DesireType desireType, bool bontarianDesire)
	{
		RecomputeDesires(bontarianDesire, false);
		return Desires[desireType].Weight > 0;
	}

	/// <summary>
	/// Returns -1 only before any desire has been opened; after a close it still returns the last
	/// desire's id.
	/// </summary>
	public int GetCurrentDesireId()
	{
		return _currentDesire == null ? -1 : _currentDesire.LinkedItemId;
	}
}
