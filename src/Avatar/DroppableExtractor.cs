/*
 * Turns every droppable definition in the database into a flat JSON contract, then either posts
 * the list to a web endpoint or writes it to a file. DroppableContract copies the key, name,
 * rarity, modifiers, set name and avatar element position of each definition. JsonProperty
 * attributes fix the snake_case field names used in the output. ExtractAllDroppable builds the
 * list that PostContract and DumpContracts consume.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using Cyrotor.Framework;
using Cyrotor.Mercury.Sandbox;
using Newtonsoft.Json;
using static Cyrotor.Diagnostics;
namespace Cyrotor.Mercury.Avatar
{
    public class DroppableContract
    {
        [JsonProperty("unique_id")]
        public int UniqueId;
        [JsonProperty("name")]
        public string Name;
        [JsonProperty("rarity")]
        public int Rarity;
        [JsonProperty("modifier")]
        public int Modifier;
        [JsonProperty("set")]
        public string Set;
        [JsonProperty("position")]
        public AvatarPosition Position;
        public struct AvatarPosition
        {
            [JsonProperty("element_prefix")]
            public int ElementPrefix;
            [JsonProperty("sub_element_type")]
            public int SubElementType;
            [JsonProperty("element_key")]
            public int ElementKey;
        }
        /// <summary>
        /// The enum fields are cast to int, so the JSON carries numbers rather than member names.
        /// The set is reduced to its element name as a string.
        /// </summary>
        public DroppableContract(Mercury.PlayerProfile.DroppableDefinition droppable)
        {
            this.UniqueId = droppable.Key;
            this.Name = droppable.Name.ToString();
            this.Rarity = (int)droppable.Rarity;
            this.Modifier = (int)droppable.Modifiers;
            this.Set = droppable.DroppableSet.ElementName.ToString();
            this.Position = new AvatarPosition { ElementKey = droppable.AvatarElementToUnlock.ElementKey, SubElementType = droppable.AvatarElementToUnlock.SubElementType, ElementPrefix = (int)droppable.AvatarElementToUnlock.ElementPrefix };
        }
    }
    public static class DroppableExtractor
    {

        /// <summary>
        /// Target of PostContract. The whole list is sent as one UTF-8 body with content type
        /// application/json.
        /// </summary>
        static readonly string EndPoint = "https://droppables.service.example/droppables";
        
        public static List<DroppableContract> ExtractAllDroppable()
        {
            var database = Databases.GetDatabase<Mercury.PlayerProfile.DroppableDefinition>();
            List<DroppableContract> contracts = new List<DroppableContract>();
            foreach (Mercury.PlayerProfile.DroppableDefinition droppable in database)
            {
                contracts.Add(new DroppableContract(droppable));
            }
            return contracts;
        }

        /// <summary>
        /// Being async void, it returns to the caller at the first await and hands back no task.
        /// The outcome shows only in the log line with the HTTP status code, which is written the
        /// same way for success and error codes.
        /// </summary>
        public static async void PostContract(List<DroppableContract> contracts)
        {
            var client = new HttpClient();
            var content = new StringContent(JsonConvert.SerializeObject(contracts), Encoding.UTF8, "application/json");
            var response = await client.PostAsync(EndPoint, content);
            Log($"[Droppables] Done, code : {response.StatusCode}");
        }
        public static void DumpContracts(List<DroppableContract> contracts)
        {
            // The path is rooted, so the folder sits at the root of the current drive or
            // filesystem. CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory("/DroppablesDump");
            // append is false, so each dump overwrites the previous file. Formatting.Indented
            // keeps the JSON readable by hand.
            StreamWriter output = new StreamWriter("/DroppablesDump/Droppables.json", false);
            string json = JsonConvert.SerializeObject(contracts, Formatting.Indented);
            output.Write(json);
            output.Close();
        }
    }
}
