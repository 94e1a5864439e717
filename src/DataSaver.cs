/*
 * Writes ScriptableObject assets to JSON files under a Data folder in the working directory. Only
 * members tagged [JsonData] are kept. Each export also rewrites two lookup files that list every
 * AgeType and EvolutionType value, both as a number and as a name. The custom contract resolver
 * does the filtering for the asset and the enum wrappers alike.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public static class DataSaver
{
    /// <summary>
    /// The path is built once, from the current directory at first use of the class, with a
    /// trailing slash so that file names can be appended.
    /// </summary>
    private static readonly string DataRoot = Path.GetFullPath(Directory.GetCurrentDirectory() + "/Data/");

    /// <summary>
    /// Holds one enum value twice: once serialized as its integer and once, through
    /// StringEnumConverter, as its name, giving pairs such as a number next to the matching name.
    /// </summary>
    private class AgeToJson
    {
        [JsonData]
        public AgeType AgeOrdinal;
        [JsonData]
        [JsonConverter(typeof(StringEnumConverter))]
        public AgeType AgeToString;

        public AgeToJson(AgeType age)
        {
            AgeOrdinal = AgeToString = age;
        }
    }

    private class EvolutionTypeToJson
    {
        [JsonData]
        public EvolutionType EvolutionTypeOrdinal;
        [JsonData]
        [JsonConverter(typeof(StringEnumConverter))]
        public EvolutionType EvolutionTypeToString;

        public EvolutionTypeToJson(EvolutionType evolutionType)
        {
            EvolutionTypeOrdinal = EvolutionTypeToString = evolutionType;
        }
    }

    public class MYContractResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            IList<JsonProperty> properties = new List<JsonProperty>();

            foreach (JsonProperty property in base.CreateProperties(type, memberSerialization))
            {
                // A property survives only when its member carries JsonDataAttribute. Untagged
                // public fields or properties of the asset are left out.
                if (property.AttributeProvider.GetAttributes(typeof(JsonDataAttribute), false).IsNotEmpty())
                {
                    properties.Add(property);
                }
            }

            return properties;
        }
    }

    /// <summary>
    /// Creates no directory itself, so it depends on ExportAssetsToJsonFile having created DataRoot
    /// first.
    /// </summary>
    private static void ExportEnumBinding()
    {
        List<AgeToJson> ageTypesToJson = new List<AgeToJson>();
        foreach (AgeType age in Enum.GetValues(typeof(AgeType)))
        {
            ageTypesToJson.Add(new AgeToJson(age));
        }
        
        string ageTypes = JsonConvert.SerializeObject(ageTypesToJson, new JsonSerializerSettings { ContractResolver = new MYContractResolver() });

        File.WriteAllText(DataRoot + "AgeTypes.json", ageTypes);
        
        
        List<EvolutionTypeToJson> evolutionTypesToJson = new List<EvolutionTypeToJson>();
        foreach (EvolutionType evolutionType in Enum.GetValues(typeof(EvolutionType)))
        {
            evolutionTypesToJson.Add(new EvolutionTypeToJson(evolutionType));
        }
        
        string evolutionTypes = JsonConvert.SerializeObject(evolutionTypesToJson, new JsonSerializerSettings { ContractResolver = new MYContractResolver() });

        File.WriteAllText(DataRoot + "EvolutionTypes.json", evolutionTypes);
    }
    
    public static void ExportAssetsToJsonFile(ScriptableObject asset)
    {
        // Creating the folder first also covers the two enum files written afterwards.
        if (!Directory.Exists(DataRoot))
        {
            Directory.CreateDirectory(DataRoot);
        }
        
        string json = JsonConvert.SerializeObject(asset, new JsonSerializerSettings { ContractResolver = new MYContractResolver() });

        // The file is named after the asset and is overwritten on each export.
        File.WriteAllText(DataRoot + asset.name + ".json", json);
        
        ExportEnumBinding();
    }

}
