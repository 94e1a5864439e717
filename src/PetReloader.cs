/*
 * Replays the time a pet spent offline between its last save and now, so its gauges, health,
 * weight, droppings and sickness catch up before it is saved again. ReloadPet cuts that span into
 * slices that end at 22:00 or 08:00 and passes each one to ReplayPetUntil, which changes the
 * controller in place. Static fields carry state across the slices of one reload: whether the pet
 * was sick when the reload began, and the health lost so far, which is capped per replayed day.
 */
using System;
using Com.Pelnerix.Swf;
using UnityEngine;

public static class PetReloader
{
	private static bool _petWasSick;
	private static float _healthLoss;
	private static float DayDuration = 86400f;
	private static float HourDuration = 3600f;

    public static void ReloadPet()
    {
	    if (GameHandler.Instance == null)
	    {
		    return;
	    }
	    var instance = GameHandler.Instance.PetDataController;
	    if (instance == null || instance.PetData == null || instance.HasState(PetStates.Borned)) 
	    {
		    return;
	    }
	    
	    DateTime startDate = instance.StartDate;
	    DateTime saveDate = instance.SaveDate;
	    float timeSinceBirth = instance.GetTime();
	    _petWasSick = instance.IsSick();
	    
	    // Offline time is GetTime() minus the span from start to save. Example: GetTime() of 18000
	    // s with a save two hours after the start leaves 10800 s to replay.
	    float timeUntilSave = (float) (saveDate - startDate).TotalSeconds;
	    float restOfflineDuration = (long)timeSinceBirth - timeUntilSave;
	    
		LocalEvolution currentEvo = EvolutionManager.Instance.GetEvolution(instance.PetData.Age, instance.PetData.EvolutionTypeId);
		DateTime reloadDateTime = saveDate;
		_healthLoss = 0f;
		
		float healthLossTime = 0;
	    while (restOfflineDuration > 0)
	    {
		    // Example: a save at 20:00 with 10800 s left gives a 7200 s day slice up to 22:00,
		    // then a 3600 s night slice, because the night's 36000 s exceed what remains.
		    var time = Mathf.Min(PeriodDuration(reloadDateTime), restOfflineDuration);
		    if (time <= 0)
		    {
			    break;
		    }
		    Debug.Log("Reload slice from " + reloadDateTime.ToString("yyyy-MM-dd HH:mm:ss") + " of " + (int) time + " s (" + (IsNight(reloadDateTime) ? "night" : "day") + ")");
		    ReplayPetUntil(instance, currentEvo, time, IsNight(reloadDateTime));
		    instance.UpdateEvolution(time);
		    restOfflineDuration -= time;
		    healthLossTime += time;
		    // Health loss counts against MAX_RELOAD_HEALTH_LOSS per 86400 s of replayed time, and
		    // the counter restarts after each such day.
		    if (healthLossTime >= DayDuration)
		    {
			    _healthLoss = 0;
			    healthLossTime = 0;
		    }
		    reloadDateTime = GetEndPeriodDate(reloadDateTime);
	    }
	    
	    SaveManager.Instance.SavePet();
    }

    public static bool IsNight(DateTime dateTime)
    {
	    return dateTime.Hour >= 22 || dateTime.Hour < 8;
    }

    private static float PeriodDuration(DateTime dateTime)
    {
	    var endPeriodDate = GetEndPeriodDate(dateTime);
	    return (float) (endPeriodDate - dateTime).TotalSeconds;
    }

    private static DateTime GetEndPeriodDate(DateTime dateTime)
    {
	    DateTime endPeriodDate;
	    // Night after 22:00 ends at 08:00 the next day, night before 08:00 ends at 08:00 the same
	    // day, and day ends at 22:00 the same day.
	    if (IsNight(dateTime))
	    {
		    if (dateTime.Hour >= 22)
		    {
			    endPeriodDate = dateTime.AddDays(1);
			    endPeriodDate = new DateTime(endPeriodDate.Year, endPeriodDate.Month, endPeriodDate.Day, 8, 0, 0);
		    }
		    else
		    {
			    endPeriodDate = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day + (dateTime.Hour >= 22 ? 1 : 0), 8, 0, 0);
		    }
	    }
	    else
	    {
		    endPeriodDate = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 22, 0, 0);
	    }

	    return endPeriodDate;
    }

    private static void ReplayPetUntil(PetDataController petDataControllerCopy, LocalEvolution evolution, float replayDuration, bool isNight)
	{
		int maxHealthLoss = PetSettingsHandler.Instance.PetSettings.MAX_RELOAD_HEALTH_LOSS;
				
		// Adds one point of malice per hour of the slice, only for slices of at least an hour that
		// start with a gauge already empty.
		if (replayDuration >= HourDuration && petDataControllerCopy.HasEmptyGauge())
		{
			petDataControllerCopy.Malice += replayDuration / HourDuration;
		}
		
		if (petDataControllerCopy.HasState(PetStates.SleepTime))
		{
			var bonus = petDataControllerCopy.GetCurrentEnergyBonus();
			// Energy rises by the bonus per EnergyDelay and stops at 100. Example: Energy 40,
			// bonus 2 and delay 60 give 1800 s to full, so a 3600 s slice adds 60.
			float timeToMax = ((100f - petDataControllerCopy.Energy) / bonus) * evolution.EnergyDelay;
			if (timeToMax > replayDuration)
			{
				petDataControllerCopy.Energy += (bonus * replayDuration) / evolution.EnergyDelay;
			}
			else
			{
				petDataControllerCopy.Energy += (bonus * timeToMax) / evolution.EnergyDelay;
			}
		}
		else
		{
			// With a negative bonus, energy is the positive amount drained. Example: with bonus
			// -1, delay 60, Energy 10 and a 3600 s slice, 600 s empty the gauge, the pet falls
			// asleep, and the other 3000 s refill it at the sleep bonus.
			float energy = -(replayDuration / evolution.EnergyDelay) * petDataControllerCopy.GetCurrentEnergyBonus();
			bool sleepTime = (energy - petDataControllerCopy.Energy) > 0;
			if(sleepTime)
			{
				// while energy = 0, it will be increase by max bonus, The excess time is evaluated with this mechanic
				var excessTime = replayDuration - (petDataControllerCopy.Energy * evolution.EnergyDelay) / Math.Abs(petDataControllerCopy.GetCurrentEnergyBonus());
				petDataControllerCopy.AddState(PetStates.SleepTime);
				var bonus = petDataControllerCopy.GetCurrentEnergyBonus();
				petDataControllerCopy.Energy = (bonus * excessTime) / evolution.EnergyDelay;
			}
			else
			{
				petDataControllerCopy.Energy -= energy;
			}
		}
		// A slice shorter than one HappinessDelay leaves happiness unchanged.
		float happy = replayDuration / evolution.HappinessDelay;
		{
			if (happy > 1) 
			{
				if(happy - petDataControllerCopy.Happiness > 0)
				{
					// Time spent past an empty gauge costs health only by day. The clamp keeps the
					// total under the cap: with a cap of 30, 25 already lost and a delta of 10,
					// only 5 is taken. At zero health the rest of the slice is skipped.
					float excessTime = replayDuration - petDataControllerCopy.Happiness * evolution.HappinessDelay;
					if (!isNight && _healthLoss < maxHealthLoss)
					{
						var deltaHealth = excessTime / PetSettingsHandler.Instance.PetSettings.EMPTY_GAUGE_HEALTH_LOSS_DURATION;

						var healthLoss = _healthLoss;
						_healthLoss = Mathf.Clamp(_healthLoss + deltaHealth, 0, maxHealthLoss);
						petDataControllerCopy.Health -= Mathf.Clamp(deltaHealth, 0, _healthLoss - healthLoss);
					}
					if(petDataControllerCopy.Health <= 0)
					{
						return;
					}
				}
				petDataControllerCopy.Happiness -= happy;
			}
		}

		float hungry = replayDuration / petDataControllerCopy.TotalHungrinessDelay();
		{
			if(hungry > 0) 
			{
				// The same health rule applies to hunger. Hunger itself is subtracted later, after
				// weight, and the droppings step then reads its before and after values.
				if(hungry - petDataControllerCopy.Hungriness > 0)
				{
					float excessTime = replayDuration - petDataControllerCopy.Hungriness * petDataControllerCopy.TotalHungrinessDelay();
					if (!isNight && _healthLoss < maxHealthLoss)
					{
						var deltaHealth = excessTime / PetSettingsHandler.Instance.PetSettings.EMPTY_GAUGE_HEALTH_LOSS_DURATION;

						var healthLoss = _healthLoss;
						_healthLoss = Mathf.Clamp(_healthLoss + deltaHealth, 0, maxHealthLoss);
						petDataControllerCopy.Health -= Mathf.Clamp(deltaHealth, 0, _healthLoss - healthLoss);
					}
					if(petDataControllerCopy.Health <= 0)
					{
						return;
					}
				}
			}
		}

		float weightModifier = replayDuration / PetSettingsHandler.Instance.PetSettings.WEIGHT_AVERAGE_DURATION;

		float weightBefore = petDataControllerCopy.Weight;
		// Weight falls by one per WEIGHT_AVERAGE_DURATION but not below zero, and the tendency
		// records the actual drop.
		if (weightModifier > 0 && petDataControllerCopy.Weight > 0)
		{
			petDataControllerCopy.Weight = Mathf.Clamp(petDataControllerCopy.Weight - weightModifier, 0f, weightBefore);
			petDataControllerCopy.WeightTendency += weightBefore - petDataControllerCopy.Weight;
		}

		float hungryBefore = petDataControllerCopy.Hungriness;
		petDataControllerCopy.Hungriness -= hungry;
		
		float restTime = replayDuration;
		// The hunger drop, turned back into seconds and then into defecation periods, sets how
		// many droppings can appear. timeCoef is half the summed hunger, at least 0.5, and the
		// random count is clamped between 0 and POO_MAX_VALUE.
		float spentEnergy = (hungryBefore - petDataControllerCopy.Hungriness) * petDataControllerCopy.TotalHungrinessDelay();
		float countCoef = spentEnergy / petDataControllerCopy.TotalDefecateDelay();
		float timeCoef = Mathf.Max(1f, hungryBefore + petDataControllerCopy.Hungriness) / 2;
		int newPoo = Mathf.Clamp((int)(UnityEngine.Random.value * countCoef * timeCoef / PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE), 0, PetSettingsHandler.Instance.PetSettings.POO_MAX_VALUE);

		// With no droppings and low dirtiness, a random wait before the first one is taken off the
		// time during which dirtiness grows.
		if (petDataControllerCopy.PooCount == 0 && petDataControllerCopy.Dirtiness <= PetSettingsHandler.Instance.PetSettings.DIRTINESS_MIN_THRESHOLD)
		{
			float pooWaitTime = UnityEngine.Random.value * countCoef * petDataControllerCopy.TotalDefecateDelay();
			restTime -= pooWaitTime;
		}

		var oldPooCount = petDataControllerCopy.PooCount;
		for (int i = 0; i < newPoo; i++)
		{
			petDataControllerCopy.DoDefecate();
		}

		// Dirtiness grows with the average of the droppings before and after, and the modifier is
		// halved under SickDiarrhea.
		float dirtinessModifier = restTime / PetSettingsHandler.Instance.PetSettings.DIRTINESS_DURATION / (petDataControllerCopy.GetSickStateId() == PetStates.SickDiarrhea ? 2 : 1);
		float dirtinessCount = (oldPooCount + petDataControllerCopy.PooCount) / 2f;
		petDataControllerCopy.Dirtiness += dirtinessCount * dirtinessModifier;
		petDataControllerCopy.DirtinessTendency += dirtinessCount * dirtinessModifier;
		
		// Illness damage follows the sickness recorded when the reload began, so a pet made sick
		// in an earlier slice neither takes this damage nor rolls again.
		if (_petWasSick)
		{
			if (!isNight && _healthLoss < maxHealthLoss)
			{
				var healthLoss = _healthLoss;
				var deltaHealth = replayDuration / evolution.IllnessDelay;
				_healthLoss = Mathf.Clamp(_healthLoss + deltaHealth, 0, maxHealthLoss);
				petDataControllerCopy.Health -= Mathf.Clamp(deltaHealth, 0, _healthLoss - healthLoss);
			}
		}
		else
		{
			if (!petDataControllerCopy.IsSick())
			{
				// Rolls only once the pet is at least two full days old. The chance is the slice
				// over ILLNESS_AVERAGE_DURATION, so 3600 s over 36000 s gives 10%.
				bool twice = (DateTime.Now - petDataControllerCopy.StartDate).Days > 1;
				if(twice)
				{
					float chance = UnityEngine.Random.Range(0f, 1f);
					float illnessChance = replayDuration / PetSettingsHandler.Instance.PetSettings.ILLNESS_AVERAGE_DURATION;
					if(chance <= illnessChance)
					{
						petDataControllerCopy.AddState(PetStates.Sick);
					}
				}
			}
		}
    }
}
