// Stand-in for the two web services behind the generated clients (servers not available): one small store, the file server.json, shared by every player on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using Com.Pelnerix.Haapi.Swagger.Model;
using Newtonsoft.Json;
using GameAccount = Com.Pelnerix.Dofuspets.Swagger.Model.Account;

namespace IO.Swagger.Client
{
    /// <summary>A platform (Haapi) account.</summary>
    internal class ServerUser
    {
        public long Id;
        public string Login;
        public string Password;
        public string Nickname;
        public bool Guest;
        /// <summary>When set, sign-in is refused with this reason (BAN, LOCKED, ...).</summary>
        public string Refusal;
    }

    internal class ServerOrder
    {
        public long Id;
        public long User;
        public long Article;
        public long Quantity;
        public float? Amount;
        public string Currency;
        public bool Paid;
    }

    /// <summary>An analytics event as the platform received it.</summary>
    internal class ServerEvent
    {
        public long User;
        public long? Game;
        public long? Session;
        public long? EventId;
        public string Data;
        public DateTime? Date;
    }

    internal class ServerKard
    {
        public string Code;
        public long? UsedBy;
        public KardTicket Ticket;
    }

    /// <summary>Friend invitation, friendship or block between two platform ids.</summary>
    internal class ServerRelation
    {
        public const string Invite = "INVITE", Friend = "FRIEND", Block = "BLOCK";
        public long From;
        public long To;
        public string State;
    }

    internal class ServerLike
    {
        public string Pet;
        public string Account;
        public string Day;
    }

    internal class ServerData
    {
        public long NextId = 1000;
        // Platform service
        public List<ServerUser> Users = new List<ServerUser>();
        public Dictionary<string, long> ApiKeys = new Dictionary<string, long>();
        public Dictionary<string, long> RefreshTokens = new Dictionary<string, long>();
        public Dictionary<string, long> Tokens = new Dictionary<string, long>();
        public Dictionary<long, long> GameSessions = new Dictionary<long, long>();
        public List<CmsArticle> News = new List<CmsArticle>();
        public List<ShopArticle> ShopArticles = new List<ShopArticle>();
        public List<ServerOrder> Orders = new List<ServerOrder>();
        public List<ServerKard> Kards = new List<ServerKard>();
        public List<ServerEvent> Events = new List<ServerEvent>();
        public List<GameActionsAccountAvailable> Gifts = new List<GameActionsAccountAvailable>();
        // Game service
        public List<Credential> Credentials = new List<Credential>();
        public Dictionary<string, string> Sessions = new Dictionary<string, string>();
        /// <summary>When each game-service session opened; it ends SessionLifetimeSeconds later (401).</summary>
        public Dictionary<string, string> SessionDates = new Dictionary<string, string>();
        public double SessionLifetimeSeconds = 86400;
        public Dictionary<string, GameAccount> Accounts = new Dictionary<string, GameAccount>();
        public Dictionary<string, Menkoi> Pets = new Dictionary<string, Menkoi>();
        public List<GardenPet> Garden = new List<GardenPet>();
        public List<ServerLike> Likes = new List<ServerLike>();
        public List<ServerRelation> Relations = new List<ServerRelation>();
        public List<VersusRequest> VersusRequests = new List<VersusRequest>();
        public List<VersusResult> VersusResults = new List<VersusResult>();
        public List<Domination> Dominations = new List<Domination>();
        public List<GardenMission> Missions = new List<GardenMission>();
        public List<Incubator> Incubators = new List<Incubator>();
        public List<PetGameAction> GameActions = new List<PetGameAction>();
        public List<Season> Seasons = new List<Season>();
        public List<BeautyContestCandidate> Candidates = new List<BeautyContestCandidate>();

        /// <summary>A new store: the real-money articles on sale, and the home page's news.</summary>
        public static ServerData New()
        {
            var data = new ServerData();
            data.News.Add(new CmsArticle
            {
                Id = data.NewId(), Template = "NEWS_HOMEPAGE", Site = "DOFUS_PETS", Title = "Welcome",
                Text = "Hatch your egg and raise your pet.", Date = new DateTime(2018, 1, 1)
            });
            data.News.Add(new CmsArticle
            {
                Id = data.NewId(), Template = "NEWS_HOMEPAGE", Site = "DOFUS_PETS", Title = "Beauty contest",
                Text = "Vote for the prettiest pets every week.", Date = new DateTime(2018, 2, 1)
            });
            data.ShopArticles.Add(new ShopArticle
            {
                Id = data.NewId(), Key = "com.pelnerix.dofuspets.incubatorslot", Name = "Incubator slot", Price = 2.99f, Currency = "EUR"
            });
            ServerOffers.Add(data);
            return data;
        }

        public long NewId()
        {
            return NextId++;
        }

        /// <summary>The platform account of the APIKEY header: none or unknown → 401.</summary>
        public ServerUser UserOf(ApiClient client)
        {
            string key = client.Header("APIKEY");
            if (string.IsNullOrEmpty(key))
            {
                throw new ApiException(401, "Missing APIKEY header");
            }
            long id;
            if (!ApiKeys.TryGetValue(key, out id))
            {
                throw new ApiException(401, "Unknown api key");
            }
            return Users.First(u => u.Id == id);
        }

        /// <summary>The game account of the "Bearer &lt;session&gt;" header, else 401 (also once the session has expired).</summary>
        public string Me(ApiClient client)
        {
            string auth = client.Header("Authorization");
            string account, opened;
            if (auth == null || !auth.StartsWith("Bearer ") || !Sessions.TryGetValue(auth.Substring(7), out account)
                || !Accounts.ContainsKey(account))
            {
                throw new ApiException(401, "Unauthorized");
            }
            if (SessionDates.TryGetValue(auth.Substring(7), out opened)
                && DateTime.Parse(opened).AddSeconds(SessionLifetimeSeconds) < DateTime.Now)
            {
                throw new ApiException(401, "Session expired");
            }
            return account;
        }

        public Credential CredentialOf(string account)
        {
            return Credentials.FirstOrDefault(c => c.Account == account);
        }

        public long PelnerixOf(string account)
        {
            var credential = CredentialOf(account);
            return credential != null ? credential.Pelnerix ?? 0 : 0;
        }

        public string AccountOfPelnerix(long pelnerix)
        {
            var credential = Credentials.FirstOrDefault(c => c.Pelnerix == pelnerix);
            return credential != null ? credential.Account : null;
        }

        /// <summary>A new game account: empty (non-null) collections, named after its owner.</summary>
        public GameAccount NewAccount(string name)
        {
            string now = ServerStore.Date(DateTime.Now);
            var account = new GameAccount
            {
                Uid = ServerStore.NewUid(),
                Name = name,
                Gold = 100,
                Gems = 10,
                Tokens = 0,
                CreationDate = now,
                Games = new Dictionary<string, Game>(),
                Tutorials = new List<int?>(),
                Achievements = new Dictionary<string, int?>(),
                Inventory = new Dictionary<string, int?>(),
                EvolutionCollection = new Dictionary<string, Collection>(),
                PetTransfers = new Dictionary<string, PetTransfer>()
            };
            Accounts[account.Uid] = account;
            return account;
        }

        /// <summary>
        /// A game-service session, with a platform api key of the account's platform user (made for an
        /// account signed in through Google or Facebook), for the client's platform requests.
        /// </summary>
        public Session NewSession(string account)
        {
            long pelnerix = PelnerixOf(account);
            if (pelnerix == 0)
            {
                pelnerix = NewId();
                Users.Add(new ServerUser { Id = pelnerix, Nickname = NameOf(account) });
                var credential = CredentialOf(account);
                if (credential == null)
                {
                    Credentials.Add(new Credential { Account = account, Pelnerix = pelnerix });
                }
                else
                {
                    credential.Pelnerix = pelnerix;
                }
            }
            var user = Users.First(u => u.Id == pelnerix);
            var session = new Session
            {
                Uid = ServerStore.NewUid(),
                Account = account,
                PelnerixSession = Com.Pelnerix.Haapi.Swagger.Api.HaapiApiBase.NewKey(this, user).Key
            };
            Sessions[session.Uid] = account;
            SessionDates[session.Uid] = ServerStore.Date(DateTime.Now);
            return session;
        }

        public string NameOf(string account)
        {
            GameAccount a;
            if (Accounts.TryGetValue(account, out a) && !string.IsNullOrEmpty(a.Name))
            {
                return a.Name;
            }
            var user = Users.FirstOrDefault(u => u.Id == PelnerixOf(account));
            return user != null ? user.Nickname : string.Empty;
        }
    }

    /// <summary>
    /// Every request runs through Call: no answer while the network is off (code 0), counted in
    /// Engine.PendingRequests, and done on server.json under a file lock (read, answer, write if
    /// changed). A refused request throws before it changes anything.
    /// </summary>
    internal static class ServerStore
    {
        public const string FileName = "server.json";

        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.Indented
        };

        private static readonly object Gate = new object();

        /// <summary>Set when the process ends: a request still running finishes first, later ones get no answer.</summary>
        private static bool _closing;

        static ServerStore()
        {
            // The process may end (quit) while a request of the thread pool is writing the store.
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                lock (Gate)
                {
                    _closing = true;
                }
            };
        }

        public static string DataPath()
        {
            string folder = Environment.GetEnvironmentVariable("SERVER_DATA_PATH");
            if (string.IsNullOrEmpty(folder))
            {
                folder = UnityEngine.Application.persistentDataPath;
            }
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, FileName);
        }

        public static T Call<T>(Func<ServerData, T> request)
        {
            Interlocked.Increment(ref UnityEngine.StandIn.Engine.PendingRequests);
            try
            {
                if (!UnityEngine.StandIn.Engine.NetworkOn)
                {
                    throw new ApiException(0, "no network");
                }
                lock (Gate)
                {
                    if (_closing)
                    {
                        throw new ApiException(0, "no network");
                    }
                    using (var stream = Open(DataPath()))
                    {
                        string before;
                        using (var reader = new StreamReader(stream, Encoding.UTF8, false, 4096, true))
                        {
                            before = reader.ReadToEnd();
                        }
                        var data = string.IsNullOrWhiteSpace(before)
                            ? ServerData.New()
                            : JsonConvert.DeserializeObject<ServerData>(before, Settings);
                        T answer;
                        try
                        {
                            answer = request(data);
                        }
                        catch (Exception e) when (!(e is ApiException))
                        {
                            // A fault in the service itself answers 500, as a web server would.
                            throw new ApiException(500, "Internal server error: " + e.Message);
                        }
                        string after = JsonConvert.SerializeObject(data, Settings);
                        if (after != before)
                        {
                            byte[] bytes = Encoding.UTF8.GetBytes(after);
                            stream.SetLength(0);
                            stream.Write(bytes, 0, bytes.Length);
                            stream.Flush(true);
                        }
                        return answer;
                    }
                }
            }
            finally
            {
                Interlocked.Decrement(ref UnityEngine.StandIn.Engine.PendingRequests);
            }
        }

        public static void Call(Action<ServerData> request)
        {
            Call<object>(data =>
            {
                request(data);
                return null;
            });
        }

        /// <summary>Another process holds the file: retry for up to 10 s.</summary>
        private static FileStream Open(string path)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (attempt < 1000)
                {
                    Thread.Sleep(10);
                }
            }
        }

        public static string NewUid()
        {
            return Guid.NewGuid().ToString("N");
        }

        public static string Date(DateTime date)
        {
            return date.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz");
        }

        /// <summary>The Facebook identities the game service knows other than this token's: {id, name} each.</summary>
        public static List<object> FacebookFriends(string myToken)
        {
            return Call(data => data.Credentials
                .Where(c => !string.IsNullOrEmpty(c.Facebook) && c.Facebook != myToken)
                .Select(c => (object)new Dictionary<string, object> { { "id", c.Facebook }, { "name", data.NameOf(c.Account) } })
                .ToList());
        }

        public static ApiException Refuse(int code, string reason)
        {
            return new ApiException(code, reason, JsonConvert.SerializeObject(new { Reason = reason }));
        }

        public static ApiException NotFound(string what)
        {
            return new ApiException(404, what + " not found");
        }
    }
}
