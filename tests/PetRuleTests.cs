using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Issue 5: PetDataController's rules (in-process, on a plain baby tofu) and PetReloader's slicing.</summary>
public class PetRuleTests
{
    private static PetDataController Baby(params int[] states)
    {
        PetData data = new PetData
        {
            Name = "Mochi", StartDate = DateTime.Now.AddHours(-1), SaveDate = DateTime.Now,
            Energy = 50f, Happiness = 50f, Health = 50f, Hungriness = 50f, Evolution = 0f
        };
        data.States.AddRange(states);
        return new PetDataController { PetData = data };
    }

    [Fact]
    public void GaugesClampAndTheUpdateEventsCarryTheRequestedChange()
    {
        PetDataController pet = Baby();
        List<float> happiness = new List<float>();
        List<float> kindness = new List<float>();
        pet.OnHappinessUpdate += (p, delta) => happiness.Add(delta);
        pet.OnKindnessUpdate += (p, delta) => kindness.Add(delta);

        pet.Happiness = 120f;
        pet.Health = -5f;
        Assert.Equal(100f, pet.Happiness);
        Assert.Equal(0f, pet.Health);
        Assert.Equal(new[] { 70f }, happiness);

        // Traits: no event for a drift inside one whole point, one when a point is crossed or a
        // change reaches a point; never below zero.
        pet.Kindness = 0.5f;
        pet.Kindness = 0.9f;
        Assert.Empty(kindness);
        pet.Kindness = 1.1f;
        pet.Kindness = -4f;
        Assert.Equal(2, kindness.Count);
        Assert.Equal(-5.1f, kindness[1], 3);
        Assert.Equal(0f, pet.Kindness);
    }

    [Fact]
    public void NeedsRunDownByTheStageDelaysAndAnExhaustedPetFallsAsleep()
    {
        // A baby: energy one point per 432 s awake (four asleep), happiness one per 648 s,
        // hunger one per 600 s (1200 s asleep); an empty stomach costs one health per hour.
        PetDataController pet = Baby();
        pet.UpdateEnergy(432f);
        pet.UpdateHappiness(648f);
        pet.UpdateHungriness(600f);
        pet.UpdateHealth(3600f);
        Assert.Equal(49f, pet.Energy, 3);
        Assert.Equal(49f, pet.Happiness, 3);
        Assert.Equal(49f, pet.Hungriness, 3);
        Assert.Equal(50f, pet.Health, 3);

        PetDataController asleep = Baby(5);
        asleep.Hungriness = 0f;
        asleep.UpdateEnergy(432f);
        asleep.UpdateHealth(3600f);
        Assert.Equal(54f, asleep.Energy, 3);
        Assert.Equal(49f, asleep.Health, 3);
        asleep.Hungriness = 50f;
        asleep.UpdateHungriness(600f);
        Assert.Equal(49.5f, asleep.Hungriness, 3);

        PetDataController tired = Baby();
        tired.Energy = 0.5f;
        tired.UpdateEnergy(432f);
        Assert.Equal(0f, tired.Energy);
        Assert.True(tired.IsSleeping());
    }

    [Fact]
    public void SicknessPoosAndRefusalsFollowTheSettings()
    {
        // Melancholy (4) is no disease; the first disease held counts.
        Assert.False(Baby(4).IsSick());
        Assert.Equal(1, Baby(4, 2, 1).GetSickStateId());

        PetDataController pet = Baby();
        for (int i = 0; i < 7; i++)
        {
            pet.DoDefecate();
        }
        Assert.Equal(5, pet.PooCount);
        Assert.False(pet.IsDefecating());
        Assert.All(pet.PooPositions, p => Assert.InRange(p.Y, -3.2f, -2.2f));
        // Five poos dirty 5 x 10 / 1800 a tick, half as much with the tapeworm (1).
        Assert.Equal(50f / 1800f, pet.GetTickDirtiness(), 5);
        pet.AddState(1);
        Assert.Equal(25f / 1800f, pet.GetTickDirtiness(), 5);

        // An unhappy pet is angry on the side it leans to.
        PetDataController angry = Baby();
        angry.Happiness = 10f;
        angry.Kindness = 5f;
        Assert.True(angry.IsBontarianAngry());
        Assert.False(angry.IsBrakmarianAngry());
        angry.Malice = 8f;
        Assert.True(angry.IsBrakmarianAngry());
        angry.Happiness = 30f;
        Assert.False(angry.IsBrakmarianAngry());

        // Refusals last 900 s of the pet's time.
        angry.Refusals.Add(new PetRefusal { DesireType = PetDesireManager.DesireType.Eat, Date = 100 });
        angry.Refusals.Add(new PetRefusal { DesireType = PetDesireManager.DesireType.Sleep, Date = 900 });
        angry.CheckRefusalsDate(1500f);
        Assert.Null(angry.GetActiveRefusal(PetDesireManager.DesireType.Eat));
        Assert.NotNull(angry.GetActiveRefusal(PetDesireManager.DesireType.Sleep));
    }

    [Fact]
    public void GrowthMushroomsShortenTheStageAndTheStrongestRateChoosesTheNextType()
    {
        // A baby's stage lasts 172800 s: 1728 s fill one point, 30 % less time with the strongest mushroom held.
        PetDataController pet = Baby();
        pet.UpdateEvolution(1728f);
        Assert.Equal(1f, pet.Evolution, 3);
        PetDataController grown = Baby(6, 8);
        grown.UpdateEvolution(1728f);
        Assert.Equal(1f / 0.7f, grown.Evolution, 3);
        grown.RemoveGrowthStates();
        Assert.Equal(-1, grown.GetGrowthState());

        // Rates: Normal has a base of 20, the others their trait; they add up to 1.
        pet.Beauty = 30f;
        pet.Malice = 10f;
        Dictionary<EvolutionType, double> rates = pet.GetEvolutionRates();
        Assert.Equal(0.5, rates[EvolutionType.Gorgeous], 5);
        Assert.Equal(1.0 / 3, rates[EvolutionType.Normal], 5);
        Assert.Equal(1.0, rates.Values.Sum(), 5);
        LocalEvolution next = EvolutionManager.Instance.GetNextEvolutionFor(pet);
        Assert.Equal(AgeType.CHILD, next.AgeType);
        Assert.Equal(EvolutionType.Gorgeous, next.EvolutionType);
        // A tie keeps Normal; a mature pet has no next stage.
        Assert.Equal(EvolutionType.Normal, EvolutionManager.Instance.GetNextEvolutionFor(Baby()).EvolutionType);
        PetDataController mature = Baby();
        mature.PetData.Age = 3;
        Assert.Null(EvolutionManager.Instance.GetNextEvolutionFor(mature));
    }

    [Fact]
    public void TimeAwayIsCutAtTenPmAndEightAm()
    {
        // 30 hours away cover at least one whole night and one whole day.
        string folder = PetWorld.With((pet, account) =>
            pet["SaveDate"] = DateTime.Now.AddHours(-30).ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz"));
        string output = HostRun.Run("wait 1\n", folder);
        var slices = Regex.Matches(output, @"Reload slice from ([0-9: -]+) of (\d+) s \((day|night)\)")
            .Select(m => new
            {
                From = DateTime.ParseExact(m.Groups[1].Value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                Seconds = int.Parse(m.Groups[2].Value),
                Night = m.Groups[3].Value == "night"
            }).ToArray();
        Assert.True(slices.Length >= 3, output);
        Assert.InRange(slices.Sum(s => s.Seconds), 107990, 108100);
        for (int i = 0; i < slices.Length; i++)
        {
            Assert.Equal(slices[i].From.Hour >= 22 || slices[i].From.Hour < 8, slices[i].Night);
            if (i > 0)
            {
                // Each later slice starts where the one before ended, on a boundary, and the
                // whole ones last a night (10 h) or a day (14 h).
                Assert.Equal(slices[i - 1].From.AddSeconds(slices[i - 1].Seconds), slices[i].From, TimeSpan.FromSeconds(1));
                Assert.Equal(slices[i].Night ? "22:00:00" : "08:00:00", slices[i].From.ToString("HH:mm:ss"));
                Assert.NotEqual(slices[i - 1].Night, slices[i].Night);
                if (i < slices.Length - 1)
                {
                    Assert.Equal(slices[i].Night ? 36000 : 50400, slices[i].Seconds);
                }
            }
        }
    }
}
