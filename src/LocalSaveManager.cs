using System.Collections.Generic;
using System.IO;
using com.evlefen.LocalSave;
using Google.Protobuf;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The local save in the persistent data folder: account and pet as protobuf files, news as JSON.
/// A missing save loads as null.
/// </summary>
public static class LocalSaveManager
{
    private const string AccountFile = "account.sav";
    private const string PetFile = "pet.sav";
    private const string InventoryFile = "inventory.sav";
    private const string NewsFile = "news.json";

    public static PbLocalSave.Types.PbAccount LoadAccount()
    {
        return Load(AccountFile, PbLocalSave.Types.PbAccount.Parser);
    }

    /// <summary>
    /// The account now holds the items, so the inventory file of older saves goes once the account
    /// is written.
    /// </summary>
    public static void SaveAccount(PbLocalSave.Types.PbAccount account)
    {
        Save(AccountFile, account);
        File.Delete(PathOf(InventoryFile));
    }

    public static PbLocalSave.Types.PbInventory LoadLocalInventory()
    {
        return Load(InventoryFile, PbLocalSave.Types.PbInventory.Parser);
    }

    public static PbLocalSave.Types.PbPet LoadPet()
    {
        return Load(PetFile, PbLocalSave.Types.PbPet.Parser);
    }

    public static void SavePet(PbLocalSave.Types.PbPet pet)
    {
        Save(PetFile, pet);
    }

    public static void DeletePetSave()
    {
        File.Delete(PathOf(PetFile));
    }

    public static List<NewsArticle> LoadNews()
    {
        var path = PathOf(NewsFile);
        return File.Exists(path)
            ? JsonConvert.DeserializeObject<List<NewsArticle>>(File.ReadAllText(path))
            : new List<NewsArticle>();
    }

    public static void SaveNews(List<NewsArticle> news)
    {
        File.WriteAllText(PathOf(NewsFile), JsonConvert.SerializeObject(news));
    }

    private static T Load<T>(string file, MessageParser<T> parser) where T : IMessage<T>
    {
        var path = PathOf(file);
        return File.Exists(path) ? parser.ParseFrom(File.ReadAllBytes(path)) : default(T);
    }

    private static void Save(string file, IMessage message)
    {
        File.WriteAllBytes(PathOf(file), message.ToByteArray());
    }

    private static string PathOf(string file)
    {
        return Path.Combine(Application.persistentDataPath, file);
    }
}
