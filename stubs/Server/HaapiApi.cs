// Stand-in for the generated Haapi web-service client (Com.Pelnerix.Haapi.Swagger.Api; server not available): each call answers in-process from ServerStore.
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Pelnerix.Haapi.Swagger.Model;
using IO.Swagger.Client;

namespace Com.Pelnerix.Haapi.Swagger.Api
{
    /// <summary>
    /// Each Api class keeps the ApiClient it is built with and runs every call through
    /// ServerStore.Call on one shared ServerData, so keys, tokens, sessions, orders, kards and
    /// gifts written by one call are seen by later ones. CreateApiKey and RefreshApiKey issue keys
    /// through NewKey, and calls made for an account find it with data.UserOf(ApiClient). A
    /// purchase goes SimpleBuy, then MobileValidateOrder, which checks the receipt with
    /// FakeStore.Verify and adds a gift for game 20 that AvailableWithApiKey then lists. Refusals
    /// are thrown as ServerStore.Refuse, ServerStore.NotFound or an ApiException with 400, and the
    /// R…Api wrappers only carry Data.
    /// </summary>
    public class RApiApi<T> { public T Data { get; set; } }
    public class RAccountApi<T> { public T Data { get; set; } }
    public class RGameApi<T> { public T Data { get; set; } }
    public class RCmsItemsApi<T> { public T Data { get; set; } }
    public class RShopApi<T> { public T Data { get; set; } }
    public class RKardApi<T> { public T Data { get; set; } }
    public class RLegalsApi<T> { public T Data { get; set; } }
    public class RGameActionsAccountApi<T> { public T Data { get; set; } }

    public abstract class HaapiApiBase
    {
        protected HaapiApiBase(ApiClient apiClient)
        {
            ApiClient = apiClient;
        }

        public ApiClient ApiClient { get; private set; }

        /// <summary>A new api key and refresh token for the account.</summary>
        internal static ApiKey NewKey(ServerData data, ServerUser user)
        {
            var key = new ApiKey { Key = ServerStore.NewUid(), RefreshToken = ServerStore.NewUid(), AccountId = user.Id };
            data.ApiKeys[key.Key] = user.Id;
            data.RefreshTokens[key.RefreshToken] = user.Id;
            return key;
        }
    }

    public class ApiApi : HaapiApiBase
    {
        public ApiApi(ApiClient apiClient) : base(apiClient) { }

        /// <summary>
        /// A login never seen is registered with its password (accounts are made on the studio's web
        /// site, not here); a wrong password → 601 FAILED; a refused account → 601 with its reason.
        /// </summary>
        public RApiApi<ApiKey> CreateApiKey(string login, string password, bool? longLifeToken, List<string> gameList,
            string shopKey, string lang, string certificateId, string certificateHash, string deviceUid,
            string currency, string paymentMode, string otp)
        {
            // Only login and password are used here; longLifeToken, gameList, shopKey, otp and the
            // other arguments, which a generated client would send with its request, are ignored.
            return ServerStore.Call(data =>
            {
                var user = data.Users.FirstOrDefault(u => string.Equals(u.Login, login, StringComparison.OrdinalIgnoreCase));
                if (user == null && !string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(password))
                {
                    user = new ServerUser { Id = data.NewId(), Login = login, Password = password, Nickname = login };
                    data.Users.Add(user);
                }
                if (user == null || user.Password != password)
                {
                    throw ServerStore.Refuse(601, "FAILED");
                }
                if (!string.IsNullOrEmpty(user.Refusal))
                {
                    throw ServerStore.Refuse(601, user.Refusal);
                }
                return new RApiApi<ApiKey> { Data = NewKey(data, user) };
            });
        }

        /// <summary>A refresh token is used once; an unknown one → 601 FAILED.</summary>
        public RApiApi<ApiKey> RefreshApiKey(string refreshToken, bool? longLifeToken)
        {
            return ServerStore.Call(data =>
            {
                long id;
                if (refreshToken == null || !data.RefreshTokens.TryGetValue(refreshToken, out id))
                {
                    throw ServerStore.Refuse(601, "FAILED");
                }
                var user = data.Users.First(u => u.Id == id);
                if (!string.IsNullOrEmpty(user.Refusal))
                {
                    throw ServerStore.Refuse(601, user.Refusal);
                }
                data.RefreshTokens.Remove(refreshToken);
                return new RApiApi<ApiKey> { Data = NewKey(data, user) };
            });
        }
    }

    public class AccountApi : HaapiApiBase
    {
        public AccountApi(ApiClient apiClient) : base(apiClient) { }

        /// <summary>A one-use token that lets the game service open a session for this account.</summary>
        public RAccountApi<Token> CreateToken(long? game)
        {
            return ServerStore.Call(data =>
            {
                var user = data.UserOf(ApiClient);
                string token = ServerStore.NewUid();
                data.Tokens[token] = user.Id;
                return new RAccountApi<Token> { Data = new Token { _Token = token } };
            });
        }

        /// <summary>A new guest account with a generated login and password (given back once).</summary>
        public RAccountApi<Account> CreateGuest(long? game, string lang, string nickname, string email)
        {
            return ServerStore.Call(data =>
            {
                long id = data.NewId();
                var user = new ServerUser
                {
                    Id = id,
                    Login = "guest" + id,
                    Password = ServerStore.NewUid().Substring(0, 12),
                    Nickname = string.IsNullOrEmpty(nickname) ? "Guest" + id : nickname,
                    Guest = true
                };
                data.Users.Add(user);
                return new RAccountApi<Account>
                {
                    Data = new Account { Id = user.Id, Login = user.Login, Password = user.Password, Nickname = user.Nickname, Guest = true }
                };
            });
        }

        public RAccountApi<Account> Account()
        {
            return ServerStore.Call(data =>
            {
                var user = data.UserOf(ApiClient);
                return new RAccountApi<Account>
                {
                    Data = new Account { Id = user.Id, Login = user.Login, Nickname = user.Nickname, Guest = user.Guest }
                };
            });
        }

        /// <summary>Ends the account's open game sessions.</summary>
        public void SignOffWithApiKey(string apiKey, string accountType, string connectionType, string platform,
            string device, string deviceModel, string deviceUid, DateTime? date)
        {
            ServerStore.Call(data =>
            {
                var user = data.UserOf(ApiClient);
                foreach (var session in data.GameSessions.Where(s => s.Value == user.Id).ToList())
                {
                    data.GameSessions.Remove(session.Key);
                }
            });
        }

        public void SendDeviceInfos(string apiKey, string accountType, string connectionType, string platform,
            string device, string deviceModel, string deviceUid)
        {
            ServerStore.Call(data => { data.UserOf(ApiClient); });
        }
    }

    public class GameApi : HaapiApiBase
    {
        public GameApi(ApiClient apiClient) : base(apiClient) { }

        public RGameApi<long?> StartSessionWithApiKey(string apiKey, string deviceUid, string device, DateTime? date)
        {
            return ServerStore.Call(data =>
            {
                var user = data.UserOf(ApiClient);
                long id = data.NewId();
                data.GameSessions[id] = user.Id;
                return new RGameApi<long?> { Data = id };
            });
        }

        /// <summary>Only the owner's open session can be ended; else 404.</summary>
        public void EndSessionWithApiKey(long? sessionId, DateTime? date)
        {
            ServerStore.Call(data =>
            {
                var user = data.UserOf(ApiClient);
                long owner;
                if (sessionId == null || !data.GameSessions.TryGetValue(sessionId.Value, out owner) || owner != user.Id)
                {
                    throw ServerStore.NotFound("Game session");
                }
                data.GameSessions.Remove(sessionId.Value);
            });
        }

        /// <summary>Analytics events are accepted from a known key and kept, in the order received.</summary>
        public void SendEvent(long? game, long? sessionId, long? eventId, string data, DateTime? date)
        {
            ServerStore.Call(store =>
            {
                var user = store.UserOf(ApiClient);
                store.Events.Add(new ServerEvent { User = user.Id, Game = game, Session = sessionId, EventId = eventId, Data = data, Date = date });
            });
        }

        /// <summary>The platform friendships of the account.</summary>
        public RGameApi<List<GameFriendModel>> GameFriends(long? game)
        {
            return ServerStore.Call(data =>
            {
                var user = data.UserOf(ApiClient);
                return new RGameApi<List<GameFriendModel>>
                {
                    Data = data.Relations
                        .Where(r => r.State == ServerRelation.Friend && (r.From == user.Id || r.To == user.Id))
                        .Select(r => new GameFriendModel { FriendFromAccount = r.From, FriendToAccount = r.To })
                        .ToList()
                };
            });
        }
    }

    public class CmsItemsApi : HaapiApiBase
    {
        public CmsItemsApi(ApiClient apiClient) : base(apiClient) { }

        /// <summary>The stored articles of that template, site and language, newest first, by page.</summary>
        public RCmsItemsApi<List<CmsArticle>> Get(string template, string site, string lang, int? page, int? count)
        {
            return ServerStore.Call(data =>
            {
                int size = Math.Max(1, count ?? 10);
                int skip = (Math.Max(1, page ?? 1) - 1) * size;
                return new RCmsItemsApi<List<CmsArticle>>
                {
                    Data = data.News
                        .Where(a => a.Template == template && a.Site == site && (a.Language == null || a.Language == lang))
                        .OrderByDescending(a => a.Date ?? DateTime.MinValue)
                        .Skip(skip).Take(size).ToList()
                };
            });
        }
    }

    public class LegalsApi : HaapiApiBase
    {
        public LegalsApi(ApiClient apiClient) : base(apiClient) { }

        public RLegalsApi<LegalContent> Cgu(string lang, long? game, string knownVersion)
        {
            // Gives a fixed version "1" and a fixed text built only from lang and game;
            // knownVersion is ignored.
            return ServerStore.Call(data => new RLegalsApi<LegalContent>
            {
                Data = new LegalContent
                {
                    Version = "1",
                    Content = "Terms of use (" + lang + ", game " + game + "). By playing you accept that your game data is "
                        + "stored by the game service. A guest account can be lost if the game is removed. Purchases are final."
                }
            });
        }
    }

    public class ShopApi : HaapiApiBase
    {
        public ShopApi(ApiClient apiClient) : base(apiClient) { }

        public RShopApi<List<ShopArticle>> ArticlesListByKey(List<string> keys)
        {
            return ServerStore.Call(data => new RShopApi<List<ShopArticle>>
            {
                Data = data.ShopArticles.Where(a => keys != null && keys.Contains(a.Key)).ToList()
            });
        }

        /// <summary>Opens an unpaid order for a known article.</summary>
        public RShopApi<ShopBuyResult> SimpleBuy(long? articleId, long? quantity, float? amount, string currency)
        {
            return ServerStore.Call(data =>
            {
                var user = data.UserOf(ApiClient);
                if (!data.ShopArticles.Any(a => a.Id == articleId))
                {
                    throw ServerStore.NotFound("Article");
                }
                if ((quantity ?? 0) <= 0)
                {
                    throw new ApiException(400, "Bad quantity");
                }
                var order = new ServerOrder
                {
                    Id = data.NewId(), User = user.Id, Article = articleId.Value, Quantity = quantity.Value,
                    Amount = amount, Currency = currency
                };
                data.Orders.Add(order);
                return new RShopApi<ShopBuyResult> { Data = new ShopBuyResult { OrderId = order.Id } };
            });
        }

        /// <summary>
        /// Pays the caller's open order when the store confirms it sold the article's product with that receipt
        /// (else 602 RECEIPT_INVALID); the article's content then waits for the account as a gift.
        /// </summary>
        public RShopApi<ShopBuyResult> MobileValidateOrder(string receipt, long? orderId)
        {
            return ServerStore.Call<RShopApi<ShopBuyResult>>(data =>
            {
                var user = data.UserOf(ApiClient);
                var order = data.Orders.FirstOrDefault(o => o.Id == orderId && o.User == user.Id);
                if (order == null)
                {
                    throw ServerStore.NotFound("Order");
                }
                var article = data.ShopArticles.First(a => a.Id == order.Article);
                if (order.Paid || !UnityEngine.Purchasing.FakeStore.Verify(receipt, article.Key))
                {
                    throw ServerStore.Refuse(602, "RECEIPT_INVALID");
                }
                order.Paid = true;
                data.Gifts.Add(new GameActionsAccountAvailable
                {
                    Id = data.NewId(), AccountId = user.Id, GameId = 20,
                    Definition = new GameActionDefinition
                    {
                        Actions = article.References.SelectMany(r => r.ReferenceGameaction.Definition.Actions).ToList()
                    }
                });
                return new RShopApi<ShopBuyResult> { Data = new ShopBuyResult { OrderId = order.Id } };
            });
        }
    }

    public class KardApi : HaapiApiBase
    {
        public KardApi(ApiClient apiClient) : base(apiClient) { }

        /// <summary>A stored, unused code is spent by the caller; anything else → 602 INVALID_CODE.</summary>
        public RKardApi<KardTicket> ConsumeByCode(string code, string lang)
        {
            return ServerStore.Call(data =>
            {
                var user = data.UserOf(ApiClient);
                var kard = data.Kards.FirstOrDefault(k => k.Code == code && k.UsedBy == null);
                if (kard == null)
                {
                    throw ServerStore.Refuse(602, "INVALID_CODE");
                }
                kard.UsedBy = user.Id;
                return new RKardApi<KardTicket> { Data = kard.Ticket ?? new KardTicket { Code = code } };
            });
        }
    }

    public class GameActionsAccountApi : HaapiApiBase
    {
        public GameActionsAccountApi(ApiClient apiClient) : base(apiClient) { }

        /// <summary>The gifts waiting for the account in that game.</summary>
        public RGameActionsAccountApi<List<GameActionsAccountAvailable>> AvailableWithApiKey(long? game, string lang, long? serverId)
        {
            return ServerStore.Call(data =>
            {
                var user = data.UserOf(ApiClient);
                return new RGameActionsAccountApi<List<GameActionsAccountAvailable>>
                {
                    Data = data.Gifts.Where(g => g.AccountId == user.Id && (game == null || g.GameId == game)).ToList()
                };
            });
        }
    }
}
