// Stand-in for the generated game-service models (Com.Pelnerix.Dofuspets.Swagger.Model; server not available): plain data.
using System.Collections.Generic;

namespace Com.Pelnerix.Dofuspets.Swagger.Model
{
    /// <summary>
    /// Plain data classes with only auto-properties and no logic, in which nullable value types and
    /// strings let any field be absent and dates are kept as strings. An Account nests its Garden,
    /// Visit, per-game Game records keyed by string, tutorial and achievement lists, inventory,
    /// EvolutionCollection of Evolution lists, PetTransfers and BeautyContest. A Menkoi nests
    /// Creation, Evolution, Customization, Decoration, Meters (with Poo positions) and Refusals,
    /// and GardenPet and BeautyContestPet reuse several of these same parts. The duel, domination,
    /// garden, visit, like, incubator and contest types carry account uids as strings.
    /// </summary>
    public class Session
    {
        /// <summary>The bearer of the game-service requests.</summary>
        public string Uid { get; set; }
        public string Account { get; set; }
        /// <summary>A platform api key of the account (the platform user made for it after a Google or Facebook sign-in).</summary>
        public string PelnerixSession { get; set; }
    }

    public class Credential
    {
        public string Account { get; set; }
        public long? Pelnerix { get; set; }
        public string Google { get; set; }
        public string Facebook { get; set; }
    }

    public class Account
    {
        public string Uid { get; set; }
        public string Name { get; set; }
        public int? Gold { get; set; }
        public int? Gems { get; set; }
        public int? Tokens { get; set; }
        public string CreationDate { get; set; }
        public string SaveDate { get; set; }
        public Garden Garden { get; set; }
        public Visit Visit { get; set; }
        public Dictionary<string, Game> Games { get; set; }
        public List<int?> Tutorials { get; set; }
        public Dictionary<string, int?> Achievements { get; set; }
        public Dictionary<string, int?> Inventory { get; set; }
        public Dictionary<string, Collection> EvolutionCollection { get; set; }
        public Dictionary<string, PetTransfer> PetTransfers { get; set; }
        public BeautyContest BeautyContest { get; set; }
    }

    public class Garden
    {
        public int? Slots { get; set; }
    }

    public class Visit
    {
        public int? Creeps { get; set; }
        public string CreepsDate { get; set; }
    }

    public class Game
    {
        public int? Level { get; set; }
        public long? BestScore { get; set; }
        public List<int?> Missions { get; set; }
        public string Level5Date { get; set; }
        public string Level10Date { get; set; }
    }

    public class Collection
    {
        public List<Evolution> Evolutions { get; set; }
    }

    public class Evolution
    {
        public int? Age { get; set; }
        public int? Type { get; set; }
        public List<long?> Games { get; set; }
    }

    public class PetTransfer
    {
        public Dictionary<string, PetTypeTransfer> PetTypeTransfers { get; set; }
    }

    public class PetTypeTransfer
    {
        public Dictionary<string, int?> GameTransferCount { get; set; }
        public int? MaxCount { get; set; }
    }

    public class BeautyContest
    {
        public string Season { get; set; }
        public int? VoteCount { get; set; }
        public string VoteStartDate { get; set; }
        public int? VoteBonusMask { get; set; }
    }

    public class Menkoi
    {
        public string Uid { get; set; }
        public string Account { get; set; }
        public string SaveDate { get; set; }
        public Creation Creation { get; set; }
        public string Gift { get; set; }
        public int? ConsecutivGift { get; set; }
        public Evolution Evolution { get; set; }
        public Customization Customization { get; set; }
        public Decoration Decoration { get; set; }
        public Meters Meters { get; set; }
        public List<Refusal> Refusals { get; set; }
        public long? Likes { get; set; }
    }

    public class Creation
    {
        public string Name { get; set; }
        public string BirthDate { get; set; }
        public int? Breed { get; set; }
    }

    public class Customization
    {
        public int? Hat { get; set; }
        public int? Mask { get; set; }
        public int? Accessory { get; set; }
        public int? Background { get; set; }
        public int? PooItemId { get; set; }
    }

    public class Decoration
    {
        public int? BottomLeft { get; set; }
        public int? BottomRight { get; set; }
        public int? TopLeft { get; set; }
        public int? TopRight { get; set; }
    }

    public class Meters
    {
        public List<int?> States { get; set; }
        public List<Poo> Poos { get; set; }
        public float? Life { get; set; }
        public float? Joy { get; set; }
        public float? Satiety { get; set; }
        public float? Energy { get; set; }
        public float? Weight { get; set; }
        public float? WeightTendency { get; set; }
        public float? Dirtiness { get; set; }
        public float? DirtinessTendency { get; set; }
        public float? Kindness { get; set; }
        public float? Malice { get; set; }
        public float? Beauty { get; set; }
        public float? Evolution { get; set; }
    }

    public class Poo
    {
        public float? X { get; set; }
        public float? Y { get; set; }
    }

    public class Refusal
    {
        public bool? Bontarian { get; set; }
        public string Date { get; set; }
        public int? DesireType { get; set; }
    }

    public class Friend
    {
        public string Account { get; set; }
        public string NickName { get; set; }
        public long? Pelnerix { get; set; }
    }

    public class ErrorRelation
    {
        public string Reason { get; set; }
    }

    public class VersusRequest
    {
        public string Uid { get; set; }
        public string AccountFrom { get; set; }
        public string AccountTo { get; set; }
        public int? GameId { get; set; }
        public long? Score { get; set; }
        public long? Gold { get; set; }
        public string Date { get; set; }
    }

    public class VersusResult
    {
        public string Uid { get; set; }
        /// <summary>The account whose result list holds this entry.</summary>
        public string AccountFor { get; set; }
        public string AccountFrom { get; set; }
        public string AccountTo { get; set; }
        public long? ScoreFrom { get; set; }
        public long? ScoreTo { get; set; }
        public int? GameId { get; set; }
        /// <summary>True when this duel changed who dominates the game.</summary>
        public bool? Domination { get; set; }
        public string Date { get; set; }
    }

    public class Domination
    {
        public int? Game { get; set; }
        public string AccountWin { get; set; }
        public string AccountLose { get; set; }
        public long? Score { get; set; }
    }

    public class GardenPet
    {
        public string Uid { get; set; }
        public string Account { get; set; }
        public Creation Creation { get; set; }
        public Evolution Evolution { get; set; }
        public Customization Customization { get; set; }
    }

    public class GardenMission
    {
        public string Uid { get; set; }
        public string Account { get; set; }
        public string Pet { get; set; }
        /// <summary>Name of the mission type: H2, H6, H12 or H24.</summary>
        public string Type { get; set; }
        /// <summary>Start date, "yyyy-MM-ddTHH:mm:ss.fffffffzzz".</summary>
        public string Date { get; set; }
        /// <summary>Ads watched; each one brings the end 15 minutes closer.</summary>
        public int? Ads { get; set; }
        /// <summary>End date (start + duration - ads), same format.</summary>
        public string End { get; set; }
    }

    public class PetGameAction
    {
        public long? Id { get; set; }
        public string Account { get; set; }
        public int? Game { get; set; }
        public int? Type { get; set; }
        public int? Breed { get; set; }
    }

    public class PetVisit
    {
        public string Pet { get; set; }
        public long? Likes { get; set; }
        /// <summary>Whether the caller already liked this pet today.</summary>
        public bool? Liked { get; set; }
    }

    public class PetLikeLadder
    {
        public List<Menkoi> Pets { get; set; }
    }

    public class PetLikeRandom
    {
        public List<string> Pets { get; set; }
    }

    public class Incubator
    {
        public string Uid { get; set; }
        public string Account { get; set; }
        public string Name { get; set; }
        public int? Breed { get; set; }
        public int? Type { get; set; }
        /// <summary>Start date as sent by the client.</summary>
        public string Date { get; set; }
    }

    public class Season
    {
        public string Uid { get; set; }
        public int? EloMin { get; set; }
        public int? EloMax { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }

    public class BeautyContestCandidate
    {
        public string Uid { get; set; }
        public string Season { get; set; }
        public string Account { get; set; }
        public int? Elo { get; set; }
        public BeautyContestPet Pet { get; set; }
    }

    public class BeautyContestPet
    {
        public string Uid { get; set; }
        public Creation Creation { get; set; }
        public Evolution Evolution { get; set; }
        public Customization Customization { get; set; }
        public Decoration Decoration { get; set; }
        public List<Poo> Poos { get; set; }
        public int? AnimationIndex { get; set; }
        public int? AnimationFrame { get; set; }
    }
}
