// Stand-in for the generated Haapi web-service models (Com.Pelnerix.Haapi.Swagger.Model; server not available): plain data.
using System;
using System.Collections.Generic;

namespace Com.Pelnerix.Haapi.Swagger.Model
{
    public class Account
    {
        public long? Id { get; set; }
        public string Login { get; set; }
        public string Nickname { get; set; }
        /// <summary>Only filled in the answer of CreateGuest.</summary>
        public string Password { get; set; }
        public bool? Guest { get; set; }
    }

    public class ApiKey
    {
        public string Key { get; set; }
        public string RefreshToken { get; set; }
        public long? AccountId { get; set; }
    }

    public class Token
    {
        public string _Token { get; set; }
    }

    public class ErrorAccountLogin
    {
        public string Reason { get; set; }
    }

    public class CmsArticle
    {
        public long? Id { get; set; }
        public string Template { get; set; }
        public string Site { get; set; }
        public string Language { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string ImageUrl { get; set; }
        public DateTime? Date { get; set; }
    }

    public class LegalContent
    {
        public string Version { get; set; }
        public string Content { get; set; }
    }

    public class ShopArticle
    {
        public long? Id { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public float? Price { get; set; }
        public string Currency { get; set; }
        public DateTime? Enddate { get; set; }
        public List<ShopArticleReference> References { get; set; }

        // Articles are compared by id, so a fetched article is recognised again (List.Contains).
        public override bool Equals(object obj)
        {
            var other = obj as ShopArticle;
            return other != null && other.Id == Id && other.Key == Key;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }

    public class ShopArticleReference
    {
        public ReferenceGameaction ReferenceGameaction { get; set; }
    }

    public class ReferenceGameaction
    {
        public GameActionDefinition Definition { get; set; }
    }

    public class GameActionDefinition
    {
        public List<GameActionDefinitionAction> Actions { get; set; }
    }

    public class GameActionDefinitionAction
    {
        public string Type { get; set; }
        public long? ItemId { get; set; }
        public long? Quantity { get; set; }
    }

    public class ShopBuyResult
    {
        public long? OrderId { get; set; }
    }

    public class KardTicket
    {
        public long? Id { get; set; }
        public string Code { get; set; }
        public GameActionDefinition Definition { get; set; }
    }

    public class GameFriendModel
    {
        public long? FriendFromAccount { get; set; }
        public long? FriendToAccount { get; set; }
    }

    public class GameActionsAccountAvailable
    {
        public long? Id { get; set; }
        public long? AccountId { get; set; }
        public long? GameId { get; set; }
        public GameActionDefinition Definition { get; set; }
    }
}
