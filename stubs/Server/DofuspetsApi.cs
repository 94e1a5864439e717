// Stand-in for the generated game-service client (Com.Pelnerix.Dofuspets.Swagger.Api; server not available): each call answers in-process from ServerStore.
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using IO.Swagger.Client;

namespace Com.Pelnerix.Dofuspets.Swagger.Api
{
    public abstract class DofuspetsApiBase
    {
        /// <summary>
        /// A null apiClient is stored as null here, whereas Swagger-generated API classes fall back
        /// to Configuration.DefaultApiClient. The client also cannot be replaced after
        /// construction, while theirs has a public setter.
        /// </summary>
        protected DofuspetsApiBase(ApiClient apiClient)
        {
            ApiClient = apiClient;
        }

        public ApiClient ApiClient { get; private set; }
    }

    public class AuthApi : DofuspetsApiBase
    {
        public AuthApi(ApiClient apiClient) : base(apiClient) { }

        /// <summary>Spends a platform token (unknown → 403); the first sign-in creates the game account.</summary>
        public Session LoginPelnerix(string token)
        {
            return ServerStore.Call(data =>
            {
                long id;
                if (token == null || !data.Tokens.TryGetValue(token, out id))
                {
                    throw new ApiException(403, "Invalid token");
                }
                data.Tokens.Remove(token);
                string account = data.AccountOfPelnerix(id);
                if (account == null)
                {
                    var user = data.Users.First(u => u.Id == id);
                    account = data.NewAccount(user.Nickname).Uid;
                    data.Credentials.Add(new Credential { Account = account, Pelnerix = id });
                }
                return data.NewSession(account);
            });
        }

        public Session LoginGoogle(string token, string lang)
        {
            return Social(token, c => c.Google, (c, t) => c.Google = t);
        }

        public Session LoginFacebook(string token, string lang)
        {
            return Social(token, c => c.Facebook, (c, t) => c.Facebook = t);
        }

        /// <summary>The sign-in SDK's token stands for its identity here.</summary>
        private static Session Social(string token, Func<Credential, string> get, Action<Credential, string> set)
        {
            return ServerStore.Call(data =>
            {
                if (string.IsNullOrEmpty(token))
                {
                    throw new ApiException(403, "Invalid token");
                }
                var credential = data.Credentials.FirstOrDefault(c => get(c) == token);
                if (credential == null)
                {
                    credential = new Credential { Account = data.NewAccount("Player").Uid };
                    set(credential, token);
                    data.Credentials.Add(credential);
                }
                return data.NewSession(credential.Account);
            });
        }
    }

    public class CredentialApi : DofuspetsApiBase
    {
        public CredentialApi(ApiClient apiClient) : base(apiClient) { }

        public Credential Get(string account)
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                return data.CredentialOf(account ?? me) ?? throw ServerStore.NotFound("Credential");
            });
        }

        public Credential GetPelnerix(long? pelnerix)
        {
            return ServerStore.Call(data =>
            {
                data.Me(ApiClient);
                return data.Credentials.FirstOrDefault(c => c.Pelnerix == pelnerix) ?? throw ServerStore.NotFound("Credential");
            });
        }

        public Credential GetFacebook(string user)
        {
            return ServerStore.Call(data =>
            {
                data.Me(ApiClient);
                return data.Credentials.FirstOrDefault(c => user != null && c.Facebook == user) ?? throw ServerStore.NotFound("Credential");
            });
        }

        public void LinkGoogle(string token)
        {
            Link(token, c => c.Google, (c, t) => c.Google = t);
        }

        public void LinkFacebook(string token)
        {
            Link(token, c => c.Facebook, (c, t) => c.Facebook = t);
        }

        /// <summary>Spends a platform token and ties its account to the caller's game account.</summary>
        public void LinkPelnerix(string token)
        {
            ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                long id;
                if (token == null || !data.Tokens.TryGetValue(token, out id))
                {
                    throw new ApiException(403, "Invalid token");
                }
                if (data.Credentials.Any(c => c.Pelnerix == id && c.Account != me))
                {
                    throw ServerStore.Refuse(602, "ACCOUNT_LINKED");
                }
                data.Tokens.Remove(token);
                Mine(data, me).Pelnerix = id;
            });
        }

        private void Link(string token, Func<Credential, string> get, Action<Credential, string> set)
        {
            ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                if (string.IsNullOrEmpty(token))
                {
                    throw new ApiException(403, "Invalid token");
                }
                if (data.Credentials.Any(c => get(c) == token && c.Account != me))
                {
                    throw ServerStore.Refuse(602, "ACCOUNT_LINKED");
                }
                set(Mine(data, me), token);
            });
        }

        private static Credential Mine(ServerData data, string me)
        {
            var credential = data.CredentialOf(me);
            if (credential == null)
            {
                credential = new Credential { Account = me };
                data.Credentials.Add(credential);
            }
            return credential;
        }
    }

    public class AccountApi : DofuspetsApiBase
    {
        public AccountApi(ApiClient apiClient) : base(apiClient) { }

        /// <summary>The caller's account (null) or another one (404 if unknown).</summary>
        public Account Get(string account)
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                Account found;
                if (!data.Accounts.TryGetValue(account ?? me, out found))
                {
                    throw ServerStore.NotFound("Account");
                }
                return found;
            });
        }

        /// <summary>Stores the caller's account as sent (its uid and creation date stay the server's).</summary>
        public void Save(Account account)
        {
            ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                if (account == null)
                {
                    throw new ApiException(400, "Missing account");
                }
                account.Uid = me;
                if (string.IsNullOrEmpty(account.CreationDate))
                {
                    account.CreationDate = data.Accounts[me].CreationDate;
                }
                data.Accounts[me] = account;
            });
        }
    }

    public class MenkoiApi : DofuspetsApiBase
    {
        public MenkoiApi(ApiClient apiClient) : base(apiClient) { }

        /// <summary>The current pet of the caller (null) or of another account; 404 when it has none.</summary>
        public Menkoi Get(string account)
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                Menkoi pet;
                if (!data.Pets.TryGetValue(account ?? me, out pet))
                {
                    throw ServerStore.NotFound("Menkoi");
                }
                return pet;
            });
        }

        public Menkoi GetByUid(string uid)
        {
            return ServerStore.Call(data =>
            {
                data.Me(ApiClient);
                return data.Pets.Values.FirstOrDefault(p => p.Uid == uid) ?? throw ServerStore.NotFound("Menkoi");
            });
        }

        /// <summary>A new egg for an account without a pet (else 602 ALREADY_EXISTS).</summary>
        public Menkoi Create(Creation creation)
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                if (data.Pets.ContainsKey(me))
                {
                    throw ServerStore.Refuse(602, "ALREADY_EXISTS");
                }
                string now = ServerStore.Date(DateTime.Now);
                var pet = new Menkoi
                {
                    Uid = ServerStore.NewUid(),
                    Account = me,
                    SaveDate = now,
                    Gift = now,
                    ConsecutivGift = 0,
                    Creation = creation ?? new Creation(),
                    Evolution = new Evolution { Age = 0, Type = 0 },
                    Customization = new Customization { Hat = -1, Mask = -1, Accessory = -1 },
                    Decoration = new Decoration(),
                    Meters = new Meters { States = new List<int?>(), Poos = new List<Poo>() },
                    Refusals = new List<Refusal>(),
                    Likes = 0
                };
                if (string.IsNullOrEmpty(pet.Creation.BirthDate))
                {
                    pet.Creation.BirthDate = now;
                }
                data.Pets[me] = pet;
                return pet;
            });
        }

        /// <summary>
        /// Removes the caller's pet (404 if none). A pet of age 4 or more retires to the garden with the
        /// looks it was sent with.
        /// </summary>
        public void DeletePost(Menkoi menkoi)
        {
            ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                Menkoi stored;
                if (!data.Pets.TryGetValue(me, out stored))
                {
                    throw ServerStore.NotFound("Menkoi");
                }
                var looks = menkoi ?? stored;
                var evolution = looks.Evolution ?? stored.Evolution;
                if (evolution != null && (evolution.Age ?? 0) >= 4)
                {
                    data.Garden.Add(new GardenPet
                    {
                        Uid = stored.Uid,
                        Account = me,
                        Creation = looks.Creation ?? stored.Creation,
                        Evolution = evolution,
                        Customization = looks.Customization ?? stored.Customization
                    });
                }
                data.Pets.Remove(me);
            });
        }

        /// <summary>
        /// Stores the caller's pet. Its uid stays the server's (a new pet gets one); its likes are
        /// counted by the server. A save for a pet already in the garden is refused (404).
        /// </summary>
        public void Save(Menkoi menkoi)
        {
            ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                if (menkoi == null)
                {
                    throw new ApiException(400, "Missing menkoi");
                }
                if (!string.IsNullOrEmpty(menkoi.Uid) && data.Garden.Any(g => g.Uid == menkoi.Uid))
                {
                    throw ServerStore.NotFound("Menkoi");
                }
                Menkoi stored;
                if (data.Pets.TryGetValue(me, out stored))
                {
                    menkoi.Uid = stored.Uid;
                }
                else if (string.IsNullOrEmpty(menkoi.Uid))
                {
                    menkoi.Uid = ServerStore.NewUid();
                }
                menkoi.Account = me;
                menkoi.Likes = data.Likes.Count(l => l.Pet == menkoi.Uid);
                data.Pets[me] = menkoi;
            });
        }
    }

    public class FriendsApi : DofuspetsApiBase
    {
        public FriendsApi(ApiClient apiClient) : base(apiClient) { }

        public List<Friend> Get()
        {
            return List((r, p) => r.State == ServerRelation.Friend && (r.From == p || r.To == p));
        }

        /// <summary>Invitations the caller received.</summary>
        public List<Friend> Requests()
        {
            return List((r, p) => r.State == ServerRelation.Invite && r.To == p);
        }

        /// <summary>Invitations the caller sent.</summary>
        public List<Friend> Invites()
        {
            return List((r, p) => r.State == ServerRelation.Invite && r.From == p);
        }

        public List<Friend> Blocked()
        {
            return List((r, p) => r.State == ServerRelation.Block && r.From == p);
        }

        /// <summary>Other players whose name holds the text (case ignored), at most 20.</summary>
        public List<Friend> Find(string name)
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                if (string.IsNullOrEmpty(name))
                {
                    return new List<Friend>();
                }
                return data.Credentials
                    .Where(c => c.Account != me && c.Pelnerix != null
                        && data.NameOf(c.Account).IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                    .Take(20)
                    .Select(c => FriendOf(data, c.Pelnerix.Value))
                    .ToList();
            });
        }

        /// <summary>
        /// Refusals are 602 with an ErrorRelation reason: NO_ACCOUNT, SELF, UNKNOWN, BLOCKED,
        /// ALREADY_FRIENDS, ALREADY_INVITED. An invitation crossing one from the other player makes
        /// them friends.
        /// </summary>
        public void Invite(long? pelnerix)
        {
            ServerStore.Call(data =>
            {
                long p = MyPelnerix(data);
                long other = pelnerix ?? 0;
                if (other == p)
                {
                    throw ServerStore.Refuse(602, "SELF");
                }
                if (data.AccountOfPelnerix(other) == null)
                {
                    throw ServerStore.Refuse(602, "UNKNOWN");
                }
                var relation = Between(data, p, other);
                if (relation != null)
                {
                    if (relation.State == ServerRelation.Block)
                    {
                        throw ServerStore.Refuse(602, "BLOCKED");
                    }
                    if (relation.State == ServerRelation.Friend)
                    {
                        throw ServerStore.Refuse(602, "ALREADY_FRIENDS");
                    }
                    if (relation.From == p)
                    {
                        throw ServerStore.Refuse(602, "ALREADY_INVITED");
                    }
                    relation.State = ServerRelation.Friend;
                    return;
                }
                data.Relations.Add(new ServerRelation { From = p, To = other, State = ServerRelation.Invite });
            });
        }

        public void Accept(long? pelnerix)
        {
            ServerStore.Call(data =>
            {
                long p = MyPelnerix(data);
                var relation = Between(data, p, pelnerix ?? 0);
                if (relation == null || relation.State != ServerRelation.Invite || relation.To != p)
                {
                    throw ServerStore.NotFound("Invitation");
                }
                relation.State = ServerRelation.Friend;
            });
        }

        public void Refuse(long? pelnerix)
        {
            ServerStore.Call(data =>
            {
                long p = MyPelnerix(data);
                var relation = Between(data, p, pelnerix ?? 0);
                if (relation == null || relation.State != ServerRelation.Invite || relation.To != p)
                {
                    throw ServerStore.NotFound("Invitation");
                }
                data.Relations.Remove(relation);
            });
        }

        public void Delete(long? pelnerix)
        {
            ServerStore.Call(data =>
            {
                long p = MyPelnerix(data);
                var relation = Between(data, p, pelnerix ?? 0);
                if (relation == null || relation.State != ServerRelation.Friend)
                {
                    throw ServerStore.NotFound("Friend");
                }
                data.Relations.Remove(relation);
            });
        }

        /// <summary>Replaces any invitation or friendship with a block by the caller.</summary>
        public void Block(long? pelnerix)
        {
            ServerStore.Call(data =>
            {
                long p = MyPelnerix(data);
                long other = pelnerix ?? 0;
                if (data.AccountOfPelnerix(other) == null || other == p)
                {
                    throw ServerStore.NotFound("Account");
                }
                var relation = Between(data, p, other);
                if (relation != null)
                {
                    if (relation.State == ServerRelation.Block && relation.From == other)
                    {
                        return;
                    }
                    data.Relations.Remove(relation);
                }
                data.Relations.Add(new ServerRelation { From = p, To = other, State = ServerRelation.Block });
            });
        }

        public void Unblock(long? pelnerix)
        {
            ServerStore.Call(data =>
            {
                long p = MyPelnerix(data);
                var relation = Between(data, p, pelnerix ?? 0);
                if (relation == null || relation.State != ServerRelation.Block || relation.From != p)
                {
                    throw ServerStore.NotFound("Block");
                }
                data.Relations.Remove(relation);
            });
        }

        private List<Friend> List(Func<ServerRelation, long, bool> filter)
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                long p = data.PelnerixOf(me);
                if (p == 0)
                {
                    return new List<Friend>();
                }
                return data.Relations.Where(r => filter(r, p))
                    .Select(r => FriendOf(data, r.From == p ? r.To : r.From))
                    .ToList();
            });
        }

        private long MyPelnerix(ServerData data)
        {
            long p = data.PelnerixOf(data.Me(ApiClient));
            if (p == 0)
            {
                throw ServerStore.Refuse(602, "NO_ACCOUNT");
            }
            return p;
        }

        private static ServerRelation Between(ServerData data, long a, long b)
        {
            return data.Relations.FirstOrDefault(r => (r.From == a && r.To == b) || (r.From == b && r.To == a));
        }

        private static Friend FriendOf(ServerData data, long pelnerix)
        {
            string account = data.AccountOfPelnerix(pelnerix);
            return new Friend { Account = account, NickName = account != null ? data.NameOf(account) : string.Empty, Pelnerix = pelnerix };
        }
    }

    public class VersusrequestApi : DofuspetsApiBase
    {
        public VersusrequestApi(ApiClient apiClient) : base(apiClient) { }

        /// <summary>A challenge to beat the caller's score at a game.</summary>
        public VersusRequest Create(string account, int? game, long? score, long? gold)
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                if (account == null || !data.Accounts.ContainsKey(account))
                {
                    throw ServerStore.NotFound("Account");
                }
                if (account == me)
                {
                    throw new ApiException(400, "Cannot challenge oneself");
                }
                var request = new VersusRequest
                {
                    Uid = ServerStore.NewUid(), AccountFrom = me, AccountTo = account, GameId = game, Score = score,
                    Gold = gold, Date = ServerStore.Date(DateTime.Now)
                };
                data.VersusRequests.Add(request);
                return request;
            });
        }

        public void Delete(string uid)
        {
            ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                var request = data.VersusRequests.FirstOrDefault(r => r.Uid == uid && (r.AccountFrom == me || r.AccountTo == me));
                if (request == null)
                {
                    throw ServerStore.NotFound("Versus request");
                }
                data.VersusRequests.Remove(request);
            });
        }

        /// <summary>The challenges waiting for the caller.</summary>
        public List<VersusRequest> List()
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                return data.VersusRequests.Where(r => r.AccountTo == me).ToList();
            });
        }
    }

    public class VersusresultApi : DofuspetsApiBase
    {
        public VersusresultApi(ApiClient apiClient) : base(apiClient) { }

        /// <summary>
        /// Answers a challenge sent to the caller: the challenged player wins only with a strictly
        /// higher score than a known one. Both players get a result; the winner now dominates the pair
        /// at that game. The challenge is removed.
        /// </summary>
        public void Create(string request, long? score)
        {
            ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                var challenge = data.VersusRequests.FirstOrDefault(r => r.Uid == request && r.AccountTo == me);
                if (challenge == null)
                {
                    throw ServerStore.NotFound("Versus request");
                }
                bool toWins = challenge.Score != null && (score ?? 0) > challenge.Score;
                string winner = toWins ? challenge.AccountTo : challenge.AccountFrom;
                string loser = toWins ? challenge.AccountFrom : challenge.AccountTo;
                long winScore = toWins ? score ?? 0 : challenge.Score ?? 0;

                var domination = data.Dominations.FirstOrDefault(d => d.Game == challenge.GameId
                    && ((d.AccountWin == winner && d.AccountLose == loser) || (d.AccountWin == loser && d.AccountLose == winner)));
                bool changed = domination == null || domination.AccountWin != winner;
                if (domination == null)
                {
                    domination = new Domination { Game = challenge.GameId };
                    data.Dominations.Add(domination);
                }
                domination.AccountWin = winner;
                domination.AccountLose = loser;
                domination.Score = winScore;

                string now = ServerStore.Date(DateTime.Now);
                foreach (string owner in new[] { challenge.AccountFrom, challenge.AccountTo })
                {
                    data.VersusResults.Add(new VersusResult
                    {
                        Uid = ServerStore.NewUid(), AccountFor = owner, AccountFrom = challenge.AccountFrom,
                        AccountTo = challenge.AccountTo, ScoreFrom = challenge.Score, ScoreTo = score,
                        GameId = challenge.GameId, Domination = changed, Date = now
                    });
                }
                data.VersusRequests.Remove(challenge);
            });
        }

        public void Delete(string uid)
        {
            ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                var result = data.VersusResults.FirstOrDefault(r => r.Uid == uid && r.AccountFor == me);
                if (result == null)
                {
                    throw ServerStore.NotFound("Versus result");
                }
                data.VersusResults.Remove(result);
            });
        }

        public List<VersusResult> List()
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                return data.VersusResults.Where(r => r.AccountFor == me).ToList();
            });
        }
    }

    public class VersusdominationApi : DofuspetsApiBase
    {
        public VersusdominationApi(ApiClient apiClient) : base(apiClient) { }

        /// <summary>Who dominates, game by game, between the caller and that account (or everyone).</summary>
        public List<Domination> Get(string account, int? game)
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                return data.Dominations.Where(d => (d.AccountWin == me || d.AccountLose == me)
                        && (account == null || d.AccountWin == account || d.AccountLose == account)
                        && (game == null || d.Game == game))
                    .ToList();
            });
        }
    }

    public class GardenApi : DofuspetsApiBase
    {
        public GardenApi(ApiClient apiClient) : base(apiClient) { }

        private static readonly Dictionary<string, TimeSpan> Durations = new Dictionary<string, TimeSpan>
        {
            { "H2", TimeSpan.FromHours(2) }, { "H6", TimeSpan.FromHours(6) },
            { "H12", TimeSpan.FromHours(12) }, { "H24", TimeSpan.FromHours(24) }
        };

        private static readonly TimeSpan AdGain = TimeSpan.FromMinutes(15);

        /// <summary>The caller's retired pets.</summary>
        public List<GardenPet> List()
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                return data.Garden.Where(g => g.Account == me).ToList();
            });
        }

        /// <summary>Sends a garden pet of the caller on a mission of type H2, H6, H12 or H24, one at a time.</summary>
        public GardenMission MissionCreate(string pet, string type)
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                if (!data.Garden.Any(g => g.Uid == pet && g.Account == me))
                {
                    throw ServerStore.NotFound("Garden pet");
                }
                if (type == null || !Durations.ContainsKey(type))
                {
                    throw ServerStore.Refuse(602, "BAD_TYPE");
                }
                if (data.Missions.Any(m => m.Pet == pet))
                {
                    throw ServerStore.Refuse(602, "ALREADY_IN_MISSION");
                }
                var start = DateTime.Now;
                var mission = new GardenMission
                {
                    Uid = ServerStore.NewUid(), Account = me, Pet = pet, Type = type, Ads = 0,
                    Date = ServerStore.Date(start), End = ServerStore.Date(start + Durations[type])
                };
                data.Missions.Add(mission);
                return mission;
            });
        }

        public List<GardenMission> MissionList()
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                return data.Missions.Where(m => m.Account == me).ToList();
            });
        }

        /// <summary>Closes an ended mission (602 NOT_ENDED before its end).</summary>
        public void MissionFinish(string mission)
        {
            ServerStore.Call(data =>
            {
                var found = Mine(data, mission);
                if (DateTime.Parse(found.End) > DateTime.Now)
                {
                    throw ServerStore.Refuse(602, "NOT_ENDED");
                }
                data.Missions.Remove(found);
            });
        }

        public void MissionDelete(string mission)
        {
            ServerStore.Call(data => { data.Missions.Remove(Mine(data, mission)); });
        }

        /// <summary>A watched ad brings a running mission's end 15 minutes closer (602 ENDED after its end).</summary>
        public void MissionAd(string mission)
        {
            ServerStore.Call(data =>
            {
                var found = Mine(data, mission);
                if (DateTime.Parse(found.End) <= DateTime.Now)
                {
                    throw ServerStore.Refuse(602, "ENDED");
                }
                found.Ads = (found.Ads ?? 0) + 1;
                found.End = ServerStore.Date(DateTime.Parse(found.Date) + Durations[found.Type]
                    - TimeSpan.FromTicks(AdGain.Ticks * found.Ads.Value));
            });
        }

        private GardenMission Mine(ServerData data, string uid)
        {
            string me = data.Me(ApiClient);
            return data.Missions.FirstOrDefault(m => m.Uid == uid && m.Account == me) ?? throw ServerStore.NotFound("Garden mission");
        }
    }

    public class GameActionApi : DofuspetsApiBase
    {
        public GameActionApi(ApiClient apiClient) : base(apiClient) { }

        public void Consume(long? id)
        {
            ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                var action = data.GameActions.FirstOrDefault(a => a.Id == id && a.Account == me);
                if (action == null)
                {
                    throw ServerStore.NotFound("Game action");
                }
                data.GameActions.Remove(action);
            });
        }

        public void Credit(int? game, int? breed, int? type)
        {
            ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                data.GameActions.Add(new PetGameAction { Id = data.NewId(), Account = me, Game = game, Breed = breed, Type = type });
            });
        }

        public List<PetGameAction> List()
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                return data.GameActions.Where(a => a.Account == me).ToList();
            });
        }
    }

    public class VisitApi : DofuspetsApiBase
    {
        public VisitApi(ApiClient apiClient) : base(apiClient) { }

        /// <summary>One like a day per player and pet, never for one's own pet (602 OWN_PET / ALREADY_LIKED).</summary>
        public void Like(string petUid)
        {
            ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                var pet = Pet(data, petUid);
                if (pet.Account == me)
                {
                    throw ServerStore.Refuse(602, "OWN_PET");
                }
                string today = DateTime.Now.ToString("yyyy-MM-dd");
                if (data.Likes.Any(l => l.Pet == petUid && l.Account == me && l.Day == today))
                {
                    throw ServerStore.Refuse(602, "ALREADY_LIKED");
                }
                data.Likes.Add(new ServerLike { Pet = petUid, Account = me, Day = today });
                pet.Likes = data.Likes.Count(l => l.Pet == petUid);
            });
        }

        public PetVisit Get(string petUid)
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                var pet = Pet(data, petUid);
                string today = DateTime.Now.ToString("yyyy-MM-dd");
                return new PetVisit
                {
                    Pet = pet.Uid,
                    Likes = data.Likes.Count(l => l.Pet == petUid),
                    Liked = data.Likes.Any(l => l.Pet == petUid && l.Account == me && l.Day == today)
                };
            });
        }

        /// <summary>The 20 most liked living pets.</summary>
        public PetLikeLadder Ladder()
        {
            return ServerStore.Call(data =>
            {
                data.Me(ApiClient);
                return new PetLikeLadder { Pets = data.Pets.Values.OrderByDescending(p => p.Likes ?? 0).Take(20).ToList() };
            });
        }

        /// <summary>Up to 10 other players' living pets, in random order.</summary>
        public PetLikeRandom Random()
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                var random = new Random();
                return new PetLikeRandom
                {
                    Pets = data.Pets.Values.Where(p => p.Account != me).OrderBy(p => random.Next()).Take(10).Select(p => p.Uid).ToList()
                };
            });
        }

        private static Menkoi Pet(ServerData data, string uid)
        {
            return data.Pets.Values.FirstOrDefault(p => p.Uid == uid) ?? throw ServerStore.NotFound("Menkoi");
        }
    }

    public class IncubatorApi : DofuspetsApiBase
    {
        public IncubatorApi(ApiClient apiClient) : base(apiClient) { }

        /// <summary>An egg hatches 14 days after its start date.</summary>
        private static readonly TimeSpan Duration = TimeSpan.FromDays(14);

        public List<Incubator> List()
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                return data.Incubators.Where(i => i.Account == me).ToList();
            });
        }

        public Incubator Create(string name, string startDate, int? breed, int? evolution)
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                DateTime start;
                if (!DateTime.TryParse(startDate, out start))
                {
                    throw new ApiException(400, "Bad start date");
                }
                var incubator = new Incubator
                {
                    Uid = ServerStore.NewUid(), Account = me, Name = name, Breed = breed, Type = evolution, Date = startDate
                };
                data.Incubators.Add(incubator);
                return incubator;
            });
        }

        /// <summary>Sends a hatched egg's pet to the caller's garden, grown up (602 NOT_ENDED before).</summary>
        public void MissionFinish(string uid)
        {
            ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                var incubator = data.Incubators.FirstOrDefault(i => i.Uid == uid && i.Account == me);
                if (incubator == null)
                {
                    throw ServerStore.NotFound("Incubator");
                }
                if (DateTime.Parse(incubator.Date) + Duration > DateTime.Now)
                {
                    throw ServerStore.Refuse(602, "NOT_ENDED");
                }
                data.Incubators.Remove(incubator);
                data.Garden.Add(new GardenPet
                {
                    Uid = ServerStore.NewUid(), Account = me,
                    Creation = new Creation { Name = incubator.Name, Breed = incubator.Breed, BirthDate = ServerStore.Date(DateTime.Parse(incubator.Date) + Duration) },
                    Evolution = new Evolution { Age = 4, Type = incubator.Type },
                    Customization = new Customization()
                });
            });
        }
    }

    /// <summary>
    /// Seasons are weeks from Monday 00:00. A player enters the current season with a photo of a pet
    /// past age 0 (Elo 1000); an entry shows the pet's looks as last saved. Elo range 0..max(2000, best).
    /// </summary>
    internal static class Contest
    {
        public const int StartElo = 1000, EloCeiling = 2000, K = 32;

        public static Season Current(ServerData data)
        {
            var now = DateTime.Now;
            var season = data.Seasons.FirstOrDefault(s => DateTime.Parse(s.StartDate) <= now && now < DateTime.Parse(s.EndDate));
            if (season == null)
            {
                var start = now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7));
                season = new Season
                {
                    Uid = "S" + start.ToString("yyyyMMdd"), EloMin = 0, EloMax = EloCeiling,
                    StartDate = ServerStore.Date(start), EndDate = ServerStore.Date(start.AddDays(7))
                };
                data.Seasons.Add(season);
            }
            Refresh(data, season);
            return season;
        }

        public static Season Find(ServerData data, string uid)
        {
            var current = Current(data);
            if (uid == null || uid == current.Uid)
            {
                return current;
            }
            return data.Seasons.FirstOrDefault(s => s.Uid == uid) ?? throw ServerStore.NotFound("Season");
        }

        /// <summary>Enters the account's pet (past age 0) in the season, or null.</summary>
        public static BeautyContestCandidate Enter(ServerData data, Season season, string account)
        {
            Menkoi pet;
            if (!data.Pets.TryGetValue(account, out pet) || pet.Evolution == null || (pet.Evolution.Age ?? 0) < 1)
            {
                return null;
            }
            var candidate = new BeautyContestCandidate
            {
                Uid = ServerStore.NewUid(), Season = season.Uid, Account = account, Elo = StartElo,
                Pet = new BeautyContestPet { AnimationIndex = 0, AnimationFrame = 0 }
            };
            data.Candidates.Add(candidate);
            Refresh(data, season);
            return candidate;
        }

        private static void Refresh(ServerData data, Season season)
        {
            foreach (var pet in data.Pets.Values.Where(p => p.Evolution != null && (p.Evolution.Age ?? 0) >= 1))
            {
                var candidate = data.Candidates.FirstOrDefault(c => c.Season == season.Uid && c.Account == pet.Account);
                if (candidate == null)
                {
                    continue;
                }
                var looks = candidate.Pet;
                looks.Uid = pet.Uid;
                looks.Creation = pet.Creation ?? new Creation();
                looks.Evolution = pet.Evolution;
                looks.Customization = pet.Customization ?? new Customization();
                looks.Decoration = pet.Decoration ?? new Decoration();
                looks.Poos = pet.Meters != null && pet.Meters.Poos != null ? pet.Meters.Poos : new List<Poo>();
            }
            int best = data.Candidates.Where(c => c.Season == season.Uid).Select(c => c.Elo ?? 0).DefaultIfEmpty(0).Max();
            season.EloMax = Math.Max(EloCeiling, best);
        }
    }

    public class BeautySeasonApi : DofuspetsApiBase
    {
        public BeautySeasonApi(ApiClient apiClient) : base(apiClient) { }

        public Season Current()
        {
            return ServerStore.Call(data =>
            {
                data.Me(ApiClient);
                return Contest.Current(data);
            });
        }

        public Season Get(string season)
        {
            return ServerStore.Call(data =>
            {
                data.Me(ApiClient);
                return Contest.Find(data, season);
            });
        }
    }

    public class BeautyContestApi : DofuspetsApiBase
    {
        public BeautyContestApi(ApiClient apiClient) : base(apiClient) { }

        /// <summary>The entry of that account (null: the caller) in that season (null: current); 404 if none.</summary>
        public BeautyContestCandidate Get(string season, string account)
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                var found = Contest.Find(data, season);
                return data.Candidates.FirstOrDefault(c => c.Season == found.Uid && c.Account == (account ?? me))
                    ?? throw ServerStore.NotFound("Candidate");
            });
        }

        /// <summary>Enters the caller's pet in the current season with that pose, or sets the pose of its entry (404 without a pet past age 0).</summary>
        public BeautyContestCandidate Create(int? animation, int? frame)
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                var season = Contest.Current(data);
                var candidate = data.Candidates.FirstOrDefault(c => c.Season == season.Uid && c.Account == me)
                    ?? Contest.Enter(data, season, me) ?? throw ServerStore.NotFound("Menkoi");
                candidate.Pet.AnimationIndex = animation;
                candidate.Pet.AnimationFrame = frame;
                return candidate;
            });
        }

        /// <summary>Two random entries of the current season, other players' first, the caller's own when there is only one other (404 with fewer).</summary>
        public List<BeautyContestCandidate> Pair()
        {
            return ServerStore.Call(data =>
            {
                string me = data.Me(ApiClient);
                var season = Contest.Current(data);
                var random = new Random();
                var pair = data.Candidates.Where(c => c.Season == season.Uid)
                    .OrderBy(c => c.Account == me).ThenBy(c => random.Next()).Take(2).ToList();
                if (pair.Count < 2)
                {
                    throw ServerStore.NotFound("Candidates");
                }
                return pair;
            });
        }

        /// <summary>Elo update (K 32) of two current entries; the winner must be one of them.</summary>
        public void Vote(string candidate1, string candidate2, string winner)
        {
            ServerStore.Call(data =>
            {
                data.Me(ApiClient);
                var season = Contest.Current(data);
                var a = data.Candidates.FirstOrDefault(c => c.Uid == candidate1 && c.Season == season.Uid);
                var b = data.Candidates.FirstOrDefault(c => c.Uid == candidate2 && c.Season == season.Uid);
                if (a == null || b == null)
                {
                    throw ServerStore.NotFound("Candidate");
                }
                if (a == b || (winner != a.Uid && winner != b.Uid))
                {
                    throw new ApiException(400, "Bad vote");
                }
                var win = winner == a.Uid ? a : b;
                var lose = win == a ? b : a;
                double expected = 1.0 / (1.0 + Math.Pow(10, ((lose.Elo ?? 0) - (win.Elo ?? 0)) / 400.0));
                int change = (int)Math.Round(Contest.K * (1 - expected));
                win.Elo = (win.Elo ?? 0) + change;
                lose.Elo = Math.Max(0, (lose.Elo ?? 0) - change);
            });
        }

        /// <summary>A season's best entries at or below that Elo (null: all), at most 50 (404 with none).</summary>
        public List<BeautyContestCandidate> Ladder(string season, int? elo)
        {
            return ServerStore.Call(data =>
            {
                data.Me(ApiClient);
                var found = Contest.Find(data, season);
                var ladder = data.Candidates.Where(c => c.Season == found.Uid && (elo == null || (c.Elo ?? 0) <= elo))
                    .OrderByDescending(c => c.Elo ?? 0).Take(50).ToList();
                return ladder.Count > 0 ? ladder : throw ServerStore.NotFound("Candidates");
            });
        }
    }
}
