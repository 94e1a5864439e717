/*
 * Holds one pet's full state and converts it between three outside shapes. These are the network
 * Menkoi model (ToNetwork/FromNetwork), a GardenPet import (FromGarden) and the local PbPet record
 * (ToLocal/FromLocal). The five meters Energy, Happiness, Health, Hungriness and Evolution are
 * kept as strings that pass through Xea.Of, while the other stats are plain floats. Refusal dates
 * are held as seconds since StartDate and turned into absolute dates only for the network. Each
 * From* method ends with CheckDeletedItems, so ItemManager and PetSettingsHandler must be ready
 * before any import.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using static com.evlefen.LocalSave.PbLocalSave.Types;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using System.Linq;

public class PetData
{
    public string Uid;
    public string Name;
    public int MenkoiTypeId;
    public int Age;
    public int EvolutionTypeId;
    public DateTime SaveDate;
    public DateTime StartDate;
    public DateTime LastGiftDate;

    public float Beauty;
    public float Weight;
    public float Dirtiness;
    public float DirtinessTendency;
    public float WeightTendency;
    public float Kindness;
    public float Malice;
    /// <summary>
    /// Backing text for the five meter properties; read and write them only through the properties,
    /// since they hold Xea.Of output rather than the plain number.
    /// </summary>
    private string _energy;
    private string _happiness;
    private string _health;
    private string _hungriness;
    private string _evolution;

    public int BottomLeftDecoration;
    public int BottomRightDecoration;
    public int TopLeftDecoration;
    public int TopRightDecoration;

    public int Background;
    public int ConsecutivDays;
    public int PooItemId;
    public long Likes;

    public List<int> States = new List<int>();
    public List<SerializableVector3> PooPositions = new List<SerializableVector3>();
    public List<SerializableSkin> Skins = new List<SerializableSkin>();
    /// <summary>
    /// Each refusal's Date is a count of seconds after StartDate, not a clock time.
    /// </summary>
    public List<PetRefusal> Refusals = new List<PetRefusal>();

    public float Energy
    {
        // Null or empty backing text reads as 0, so a new PetData reports 0 for every meter until
        // it is set. The getter applies Xea.Of before parsing, and the setter applies it after
        // formatting. Both use the invariant culture, so 12.5 is always written with a dot.
        get { return string.IsNullOrEmpty(_energy) ? 0 : float.Parse(Xea.Of(_energy), CultureInfo.InvariantCulture); }
        set { _energy = Xea.Of(value.ToString(CultureInfo.InvariantCulture)); }
    }

    public float Happiness
    {
        get { return string.IsNullOrEmpty(_happiness) ? 0 : float.Parse(Xea.Of(_happiness), CultureInfo.InvariantCulture); }
        set { _happiness = Xea.Of(value.ToString(CultureInfo.InvariantCulture)); }
    }

    public float Health
    {
        get { return string.IsNullOrEmpty(_health) ? 0 : float.Parse(Xea.Of(_health), CultureInfo.InvariantCulture); }
        set { _health = Xea.Of(value.ToString(CultureInfo.InvariantCulture)); }
    }

    public float Hungriness
    {
        get { return string.IsNullOrEmpty(_hungriness) ? 0 : float.Parse(Xea.Of(_hungriness), CultureInfo.InvariantCulture); }
        set { _hungriness = Xea.Of(value.ToString(CultureInfo.InvariantCulture)); }
    }

    public float Evolution
    {
        get { return string.IsNullOrEmpty(_evolution) ? 0 : float.Parse(Xea.Of(_evolution), CultureInfo.InvariantCulture); }
        set { _evolution = Xea.Of(value.ToString(CultureInfo.InvariantCulture)); }
    }

    public Menkoi ToNetwork()
    {
        // ToDictionary throws on a repeated key, so Skins must hold at most one entry per
        // SkinType.
        Dictionary<SkinType, int> skins = Skins.ToDictionary(skin => skin.SkinType, skin => skin.ItemId);

        // All dates go out in one format, with seven fraction digits and a UTC offset such as
        // +02:00.
        Creation creation = new Creation()
        {
            Name = Name,
            BirthDate = StartDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz"),
            Breed = MenkoiTypeId
        };

        // An empty skin slot is sent as -1; FromNetwork skips values at or below 0, so the slot
        // comes back empty.
        Customization customization = new Customization()
        {
            Hat = skins.ContainsKey(SkinType.HEAD) ? skins[SkinType.HEAD] : -1,
            Mask = skins.ContainsKey(SkinType.FACE) ? skins[SkinType.FACE] : -1,
            Accessory = skins.ContainsKey(SkinType.ACCESSORY) ? skins[SkinType.ACCESSORY] : -1,
            Background = Background,
            PooItemId = PooItemId
        };

        // Poo positions keep only X and Y; Z is dropped and comes back as 0 in FromNetwork.
        Meters meters = new Meters()
        {
            States = States.ConvertAll(i => (int?) i),
            Poos = PooPositions.ConvertAll(input => new Poo()
            {
                X = input.X,
                Y = input.Y
            }),
            Life = Health,
            Joy = Happiness,
            Satiety = Hungriness,
            Energy = Energy,
            Weight = Weight,
            WeightTendency = WeightTendency,
            Dirtiness = Dirtiness,
            DirtinessTendency = DirtinessTendency,
            Kindness = Kindness,
            Malice = Malice,
            Beauty = Beauty,
            Evolution = Evolution
        };

        Com.Pelnerix.Dofuspets.Swagger.Model.Decoration decoration = new Com.Pelnerix.Dofuspets.Swagger.Model.Decoration()
        {
            BottomLeft = BottomLeftDecoration,
            BottomRight = BottomRightDecoration,
            TopLeft = TopLeftDecoration,
            TopRight = TopRightDecoration
        };

        // Account comes from User.Instance rather than this object. Each refusal date is StartDate
        // plus its stored seconds, so a refusal stored as 3600 is sent as one hour after birth.
        return new Menkoi
        {
            Uid = Uid,
            Account = User.Instance.Uid,
            SaveDate = SaveDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz"),
            Creation = creation,
            Gift = LastGiftDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz"),
            ConsecutivGift = ConsecutivDays,
            Evolution = new Com.Pelnerix.Dofuspets.Swagger.Model.Evolution
            {
                Age = Age,
                Type = EvolutionTypeId
            },
            Customization = customization,
            Decoration = decoration,
            Meters = meters,
            Refusals = Refusals.ConvertAll(r => new Refusal()
            {
                Bontarian = r.Bontarian,
                Date = StartDate.AddSeconds(r.Date).ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz"),
                DesireType = (int) r.DesireType
            }),
            Likes = Likes
        };
    }

    /// <summary>
    /// Dereferences Creation, Evolution, Customization, Decoration and Meters without checks, so
    /// all of them must be present; BirthDate must also parse.
    /// </summary>
    public void FromNetwork(Menkoi menkoi)
    {
        Uid = menkoi.Uid;
        Name = menkoi.Creation.Name;
        StartDate = DateTime.Parse(menkoi.Creation.BirthDate);
        // A missing SaveDate or Gift falls back to the current local time.
        SaveDate = string.IsNullOrEmpty(menkoi.SaveDate) ? DateTime.Now : DateTime.Parse(menkoi.SaveDate);
        LastGiftDate = string.IsNullOrEmpty(menkoi.Gift) ? DateTime.Now : DateTime.Parse(menkoi.Gift);
        MenkoiTypeId = menkoi.Creation.Breed.GetValueOrDefault();
        Age = menkoi.Evolution.Age.GetValueOrDefault();
        // Age 0 forces evolution type 0 whatever the server sends; at Age 2 with Type 5,
        // EvolutionTypeId becomes 5.
        EvolutionTypeId = Age == 0 ? 0 : menkoi.Evolution.Type.GetValueOrDefault();
        // A lifted comparison with a null value is false, so missing, 0 and -1 values are all
        // skipped here; the skins held before are replaced.
        Skins = new List<SerializableSkin>();
        if (menkoi.Customization.Hat > 0)
        {
            Skins.Add(new SerializableSkin() { SkinType = SkinType.HEAD, ItemId = menkoi.Customization.Hat.GetValueOrDefault() });
        }
        if (menkoi.Customization.Mask > 0)
        {
            Skins.Add(new SerializableSkin() { SkinType = SkinType.FACE, ItemId = menkoi.Customization.Mask.GetValueOrDefault() });
        }
        if (menkoi.Customization.Accessory > 0)
        {
            Skins.Add(new SerializableSkin() { SkinType = SkinType.ACCESSORY, ItemId = menkoi.Customization.Accessory.GetValueOrDefault() });
        }
        // Background and PooItemId keep their previous values when the server sends nothing or a
        // value at or below 0. CheckDeletedItems may still reset them afterwards.
        if (menkoi.Customization.Background > 0)
        {
            Background = menkoi.Customization.Background.GetValueOrDefault();
        }
        if (menkoi.Customization.PooItemId > 0)
        {
            PooItemId = menkoi.Customization.PooItemId.GetValueOrDefault();
        }
        // A missing decoration becomes 0.
        BottomLeftDecoration = menkoi.Decoration.BottomLeft.GetValueOrDefault();
        BottomRightDecoration = menkoi.Decoration.BottomRight.GetValueOrDefault();
        TopLeftDecoration = menkoi.Decoration.TopLeft.GetValueOrDefault();
        TopRightDecoration = menkoi.Decoration.TopRight.GetValueOrDefault();
        // A null States or Poos list leaves the current list unchanged instead of clearing it.
        if (menkoi.Meters.States != null)
        {
            States = menkoi.Meters.States.ConvertAll(i => i.GetValueOrDefault());
        }
        if (menkoi.Meters.Poos != null)
        {
            PooPositions = menkoi.Meters.Poos.ConvertAll(input => new SerializableVector3(input.X.GetValueOrDefault(), input.Y.GetValueOrDefault(), 0));
        }
        // Any missing meter becomes 0.
        Health = menkoi.Meters.Life.GetValueOrDefault();
        Happiness = menkoi.Meters.Joy.GetValueOrDefault();
        Hungriness = menkoi.Meters.Satiety.GetValueOrDefault();
        Energy = menkoi.Meters.Energy.GetValueOrDefault();
        Weight = menkoi.Meters.Weight.GetValueOrDefault();
        WeightTendency = menkoi.Meters.WeightTendency.GetValueOrDefault();
        Dirtiness = menkoi.Meters.Dirtiness.GetValueOrDefault();
        DirtinessTendency = menkoi.Meters.DirtinessTendency.GetValueOrDefault();
        Kindness = menkoi.Meters.Kindness.GetValueOrDefault();
        Malice = menkoi.Meters.Malice.GetValueOrDefault();
        Beauty = menkoi.Meters.Beauty.GetValueOrDefault();
        Evolution = menkoi.Meters.Evolution.GetValueOrDefault();
        ConsecutivDays = menkoi.ConsecutivGift.GetValueOrDefault();
        // StartDate is already set above, which this conversion needs. A refusal dated 90.7
        // seconds after birth is stored as 90, because the cast to long truncates.
        if (menkoi.Refusals != null)
        {
            Refusals = menkoi.Refusals.ConvertAll(r => new PetRefusal()
            {
                Bontarian = r.Bontarian.GetValueOrDefault(),
                Date = (long) (DateTime.Parse(r.Date) - StartDate).TotalSeconds,
                DesireType = (PetDesireManager.DesireType) r.DesireType.GetValueOrDefault()
            });
        }
        Likes = menkoi.Likes.GetValueOrDefault();

        // Runs after every id is read, so unknown item ids are dropped or reset before use.
        CheckDeletedItems();
    }

    /// <summary>
    /// Builds a pet from a garden entry, keeping identity, looks and background but giving it fresh
    /// meters. PooItemId, decorations, States, PooPositions, Refusals and Likes are not set here
    /// and keep whatever this object held.
    /// </summary>
    public void FromGarden(GardenPet menkoi)
    {
        Uid = menkoi.Uid;
        Name = menkoi.Creation.Name;
        StartDate = DateTime.Parse(menkoi.Creation.BirthDate);
        // The garden entry's dates are not used; save and gift dates become the current time.
        SaveDate = DateTime.Now;
        LastGiftDate = DateTime.Now;
        MenkoiTypeId = menkoi.Creation.Breed.GetValueOrDefault();
        Age = menkoi.Evolution.Age.GetValueOrDefault();
        EvolutionTypeId = Age == 0 ? 0 : menkoi.Evolution.Type.GetValueOrDefault();
        Skins = new List<SerializableSkin>();
        if (menkoi.Customization.Hat > 0)
        {
            Skins.Add(new SerializableSkin() { SkinType = SkinType.HEAD, ItemId = menkoi.Customization.Hat.GetValueOrDefault() });
        }
        if (menkoi.Customization.Mask > 0)
        {
            Skins.Add(new SerializableSkin() { SkinType = SkinType.FACE, ItemId = menkoi.Customization.Mask.GetValueOrDefault() });
        }
        if (menkoi.Customization.Accessory > 0)
        {
            Skins.Add(new SerializableSkin() { SkinType = SkinType.ACCESSORY, ItemId = menkoi.Customization.Accessory.GetValueOrDefault() });
        }
        if (menkoi.Customization.Background > 0)
        {
            Background = menkoi.Customization.Background.GetValueOrDefault();
        }
        // Health, Happiness, Hungriness and Energy start at 100, and every other stat and the gift
        // streak start at 0.
        Health = 100;
        Happiness = 100;
        Hungriness = 100;
        Energy = 100;
        Weight = 0;
        WeightTendency = 0;
        Dirtiness = 0;
        DirtinessTendency = 0;
        Kindness = 0;
        Malice = 0;
        Beauty = 0;
        Evolution = 0;
        ConsecutivDays = 0;

        CheckDeletedItems();
    }

    public void FromLocal(PbPet pbPet)
    {
        Uid = pbPet.Uid;
        Name = pbPet.Name;
        MenkoiTypeId = pbPet.MenkoiTypeId;
        EvolutionTypeId = pbPet.EvolutionId;
        Evolution = pbPet.Evolution;
        Age = pbPet.Age;
        SaveDate = string.IsNullOrEmpty(pbPet.SaveDate) ? DateTime.Now : DateTime.Parse(pbPet.SaveDate);
        // An empty StartDate string falls back to the older binary DEPRECATEDStartDate field, read
        // with DateTime.FromBinary.
        StartDate = string.IsNullOrEmpty(pbPet.StartDate) ? DateTime.FromBinary(pbPet.DEPRECATEDStartDate) : DateTime.Parse(pbPet.StartDate);
        LastGiftDate = string.IsNullOrEmpty(pbPet.GiftDate) ? DateTime.Now : DateTime.Parse(pbPet.GiftDate);
        ConsecutivDays = pbPet.GiftConsecutiv;
        // ToList builds new lists, so this object does not share collections with pbPet.
        States = pbPet.States.ToList();
        Weight = pbPet.Weight;
        Dirtiness = pbPet.Dirtiness;
        DirtinessTendency = pbPet.DirtinessTendency;
        WeightTendency = pbPet.WeightTendency;
        Beauty = pbPet.Beauty;
        Kindness = pbPet.Kindness;
        Malice = pbPet.Malice;
        Energy = pbPet.Energy;
        Happiness = pbPet.Happiness;
        Health = pbPet.Health;
        Hungriness = pbPet.Hungriness;
        
        // Skin types come back from the stored ints by a plain enum cast.
        PooPositions = pbPet.PooPositions.ToList().ConvertAll(p => new SerializableVector3(p.X, p.Y, p.Z));
        Skins = pbPet.Skins.ToList().ConvertAll(s => new SerializableSkin
        {
            SkinType = (SkinType) s.Type,
            ItemId = s.ItemId
        });
        BottomLeftDecoration = pbPet.BottomLeftDecoration;
        BottomRightDecoration = pbPet.BottomRightDecoration;
        TopLeftDecoration = pbPet.TopLeftDecoration;
        TopRightDecoration = pbPet.TopRightDecoration;
        Background = pbPet.Background;
        // Refusal dates are stored locally as the same long used in memory (the pet's age in
        // seconds), so no parsing is needed.
        if (pbPet.Refusals != null)
        {
            Refusals = pbPet.Refusals.ToList().ConvertAll(r => new PetRefusal()
            {
                Bontarian = r.Bontarian,
                Date = r.Date,
                DesireType = (PetDesireManager.DesireType) r.DesireType
            });
        }
        PooItemId = pbPet.PooItemId;
        Likes = pbPet.Likes;

        CheckDeletedItems();
    }

    /// <summary>
    /// Writes the whole state into a new PbPet. Dates use the same format as ToNetwork, and refusal
    /// dates stay as seconds since StartDate.
    /// </summary>
    public PbPet ToLocal()
    {
        // Replaces a null Uid with an empty string on this object itself, not only in the output,
        // so the record's Uid field never receives null.
        if (Uid == null)
        {
            Uid = string.Empty;
        }

        PbPet petData = new PbPet
        {
            Uid = Uid,
            Name = Name,
            MenkoiTypeId = MenkoiTypeId,
            EvolutionId = EvolutionTypeId,
            Evolution = Evolution,
            Age = Age,
            StartDate = StartDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz"),
            SaveDate = SaveDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz"),
            GiftDate = LastGiftDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz"),
            GiftConsecutiv = ConsecutivDays,
            Weight = Weight,
            Dirtiness = Dirtiness,
            DirtinessTendency = DirtinessTendency,
            WeightTendency = WeightTendency,
            Kindness = Kindness,
            Malice = Malice,
            Energy = Energy,
            Happiness = Happiness,
            Health = Health,
            Hungriness = Hungriness,
            Beauty = Beauty
        };
        // Repeated fields cannot be set in the initializer, so they are filled afterwards by
        // adding whole sequences.
        petData.States.Add(States);
        petData.PooPositions.Add(PooPositions.ConvertAll(p => new PbPet.Types.PooPosition { X = p.X, Y = p.Y, Z = p.Z }));
        petData.Skins.Add(Skins.ConvertAll(s => new PbPet.Types.Skin
            {
                Type = (int) s.SkinType,
                ItemId = s.ItemId
            })
        );
        petData.BottomLeftDecoration = BottomLeftDecoration;
        petData.BottomRightDecoration = BottomRightDecoration;
        petData.TopLeftDecoration = TopLeftDecoration;
        petData.TopRightDecoration = TopRightDecoration;
        // Refusal dates are stored as their seconds offset, the same value FromLocal reads back.
        petData.Refusals.Add(Refusals.ConvertAll(r => new PbPet.Types.Refusal
        {
            Bontarian = r.Bontarian,
            Date = r.Date,
            DesireType = (int) r.DesireType
        }));
        petData.PooItemId = PooItemId;
        petData.Likes = Likes;
        petData.Background = Background;
        return petData;
    }

    /// <summary>
    /// Checks every item id against ItemManager's item table and drops or resets any id that is not
    /// there.
    /// </summary>
    private void CheckDeletedItems()
    {
        // Collects first and removes afterwards, because removing inside Skins.ForEach would
        // change the list during its own enumeration.
        List<SerializableSkin> skinToDelete = new List<SerializableSkin>();
        Skins.ForEach(s => { if (!ItemManager.Instance.ItemsInfos.ContainsKey(s.ItemId)) skinToDelete.Add(s); });
        skinToDelete.ForEach(s => { Skins.Remove(s); });

        // An unknown background or poo item falls back to the defaults in PetSettingsHandler's
        // settings.
        if (!ItemManager.Instance.ItemsInfos.ContainsKey(Background))
        {
            Background = PetSettingsHandler.Instance.PetSettings.DefaultBackgroundItemId;
        }
        if (!ItemManager.Instance.ItemsInfos.ContainsKey(PooItemId))
        {
            PooItemId = PetSettingsHandler.Instance.PetSettings.DefaultPooItemId;
        }

        // An unknown decoration becomes 0, the same value FromNetwork gives a missing one.
        if (!ItemManager.Instance.ItemsInfos.ContainsKey(BottomLeftDecoration))
        {
            BottomLeftDecoration = 0;
        }
        if (!ItemManager.Instance.ItemsInfos.ContainsKey(BottomRightDecoration))
        {
            BottomRightDecoration = 0;
        }
        if (!ItemManager.Instance.ItemsInfos.ContainsKey(TopLeftDecoration))
        {
            TopLeftDecoration = 0;
        }
        if (!ItemManager.Instance.ItemsInfos.ContainsKey(TopRightDecoration))
        {
            TopRightDecoration = 0;
        }
    }
}
