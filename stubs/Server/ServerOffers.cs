// Stand-in for the studio's shop catalogue (server not available): the real-money articles a new store puts on sale.
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Pelnerix.Haapi.Swagger.Model;

namespace IO.Swagger.Client
{
    internal static class ServerOffers
    {
        const string Prefix = "com.pelnerix.dofuspets.";
        const long Gems = 2026, Kamas = 2006;

        static readonly string[] Evolutions = { "none", "normal", "gorgeous", "evil", "dirty", "fat", "reflection" };

        // Gondola goods, one per offer in turn: skins, decorations, backgrounds.
        static readonly long[] GondolaItems = { 300, 303, 306, 301, 304, 307, 400, 402, 401, 403, 501, 502 };

        /// <summary>The promotional packs (two of them timed, ending some days after the store opens), the gem packs and every gondola offer.</summary>
        public static void Add(ServerData data)
        {
            DateTime now = DateTime.Now;
            Pack(data, "starterpack", "Starter pack", 1.99f, null, 300, 1, Gems, 50, Kamas, 1000);
            Pack(data, "masterpack", "Master pack", 9.99f, null, 309, 1, 503, 1, Gems, 300, Kamas, 5000);
            Pack(data, "masterpack2", "Master pack II", 9.99f, null, 310, 1, 404, 1, Gems, 300);
            Pack(data, "vacances", "Holiday pack", 4.99f, now.AddDays(6), 502, 1, Gems, 50);
            Pack(data, "wakfuseriepack", "Series pack", 4.99f, null, 311, 1, 405, 1);
            Pack(data, "ecaflippack", "Gambler pack", 3.99f, null, 301, 1, 401, 1);
            Pack(data, "enutrofpack", "Treasure pack", 3.99f, null, 404, 1, Kamas, 3000);
            Pack(data, "halouinepack", "Spooky pack", 3.99f, now.AddDays(2), 302, 1, 411, 1);
            Pack(data, "nowelpack", "Winter pack", 3.99f, null, 307, 1, 403, 1);
            Pack(data, "ballotinpack", "Sweets pack", 2.99f, null, 106, 10, 103, 5);
            // The money tab's gem packs (the catalogue's items with a StoreKey).
            Pack(data, "gempack", "20 gems", 0.99f, null, Gems, 20);
            Pack(data, "gempack2", "50 gems", 1.99f, null, Gems, 50);
            Pack(data, "gempack3", "120 gems", 4.99f, null, Gems, 120);
            Pack(data, "gempack5", "300 gems", 9.99f, null, Gems, 300);
            for (int e = 0; e < Evolutions.Length; e++)
            {
                for (int n = 1; n <= 12; n++)
                {
                    string key = "gondola." + Evolutions[e] + "." + n.ToString(n == 3 ? "0" : "00");
                    float price = n % 3 == 1 ? 0.99f : n % 3 == 2 ? 1.99f : 4.99f;
                    Pack(data, key, "Gondola offer " + n, price, null, GondolaItems[(e + n - 1) % GondolaItems.Length], 1, Gems, 10 * (n % 3 + 1));
                }
            }
        }

        /// <summary>contents: item id, quantity, item id, quantity...</summary>
        static void Pack(ServerData data, string key, string name, float price, DateTime? end, params long[] contents)
        {
            var actions = new List<GameActionDefinitionAction>();
            for (int i = 0; i + 1 < contents.Length; i += 2)
            {
                actions.Add(new GameActionDefinitionAction { Type = "DofusPetsItem", ItemId = contents[i], Quantity = contents[i + 1] });
            }
            data.ShopArticles.Add(new ShopArticle
            {
                Id = data.NewId(), Key = Prefix + key, Name = name, Price = price, Currency = "USD", Enddate = end,
                References = new List<ShopArticleReference>
                {
                    new ShopArticleReference { ReferenceGameaction = new ReferenceGameaction { Definition = new GameActionDefinition { Actions = actions } } }
                }
            });
        }
    }
}
