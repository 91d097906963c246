/*
 * Exports game definitions to a wiki as JSON contracts, localisation lines and base64 media.
 * InitializeExtractor loads the data and generates evaluation databases first.
 * ExtractAndSendAllContract then walks each definition family in turn through
 * SendToRelevantEndpoint. For each family, contracts are built by ExtractContract. Depending on
 * the flags, they are written under /WikiDump and/or posted to the registry-configured endpoints,
 * together with deletions for invalid entries. Media uploads are packed into size-limited chunks
 * by CutListInChunk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Cyrotor.Framework;
using Cyrotor.Framework.Simulation;
using Cyrotor.Framework.Simulation.Description;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.Wiki.Helpers;
using Newtonsoft.Json;
using Enum = System.Enum;

using Framework = Cyrotor.Framework;

namespace Cyrotor.Mercury.Wiki{
	public static partial class WikiExtractor {
		/// <summary>
		/// Bits start at 1 &lt;&lt; 1, so Data is 2, Localisation 4, Medias 8 and All 14; None is
		/// 0.
		/// </summary>
		[Flags]
		public enum ExtractionTypes {
			None					= 0,
			Data					= 1 << 1,
			Localisation			= 1 << 2,
			Medias					= 1 << 3,
			All         			= Data | Localisation | Medias
		}
		
		[Flags]
		public enum EndPoints {
			None					= 0,
			Files					= 1 << 1,
			Api						= 1 << 2,
			All         			= Files | Api
		}
		/// <summary>
		/// The wiki server's address, from the registry.
		/// </summary>
		private static string EndPoint => Framework.Application.Registry.GetValue<string>("Settings/Wiki/EndPoint", "https://wiki-backend.example/api/");

		/// <summary>
		/// The media upload server's address, from the registry.
		/// </summary>
		private static string MediaEndPoint => Framework.Application.Registry.GetValue<string>("Settings/Wiki/MediaEndPoint", "https://media-upload.example/staging/upload");

		/// <summary>
		/// Order matters here. The data is loaded and compiled before the effect mapper and the
		/// evaluation generators run. The DescriptorEvaluation entries generated here are the ones
		/// DescriptorHelper later reads.
		/// </summary>
		public static void InitializeExtractor() {
			SimulationController.Initialize();
			DataController.Initialize();
			SimulationController.Compile();
			Services.GetService<IEffectMapperControlService>().AfterDatabaseLoaded();
			Utils.Initialize();
			SimulationEvaluatorHelper.InitializeSimulationEventEffectStatics();
			SimulationEvaluatorHelper.GenerateDescriptorEvaluations(Databases.GetDatabase<Descriptor>(), Databases.GetDatabase<DescriptorEvaluation>());
			SimulationEvaluatorHelper.GenerateDescriptorBreakdownEvaluations(Databases.GetDatabase<DescriptorBreakdownEvaluation>());
			SimulationEvaluatorHelper.GenerateCostModifierEvaluations(Databases.GetDatabase<CostModifierEvaluation>());
		}
		
		/// <summary>
		/// Rebuilds the contracts, then base64-encodes each media file, pairing MediaPaths[i] with
		/// MediasName[i] by index.
		/// </summary>
		public static List<MediaContract> ExtractMedias<DatabaseType, FamilyType, ContractType>()
			where DatabaseType : IDatatableElement
			where FamilyType : IDatatableElement
			where ContractType : ContractWrapper<FamilyType>, new()
		{
			List<string> contractToDelete;
			var contractList = ExtractContract<DatabaseType, FamilyType, ContractType>(out contractToDelete);

			var alreadyThere = new List<string>();
			var extractedMedias = new List<MediaContract>();			

			foreach (var contract in contractList) {
				for (int i = 0; i < contract.MediaPaths.Count; i++)
				{
					string mediaPath = contract.MediaPaths[i];
					string mediaName = contract.MediasName[i];
					// Each name is kept once across all contracts, and the first non-empty path
					// wins. An empty path is skipped without claiming the name, so a later
					// contract can still supply that media.
					if(alreadyThere.Contains(mediaName) || mediaPath == string.Empty)
						continue;
					alreadyThere.Add(mediaName);
					// The whole file is read into memory. A missing file throws, which stops the
					// extraction.
					string converted_media = Convert.ToBase64String(File.ReadAllBytes(mediaPath));
					extractedMedias.Add(new MediaContract(mediaName, converted_media));
				}
			}
			return extractedMedias;
		}

		/// <summary>
		/// Builds one contract for every element of the DatabaseType database that is a FamilyType.
		/// Ignored contracts are dropped; invalid ones are not returned and their titles go into
		/// contractToDelete, so that a stale wiki entry is removed.
		/// </summary>
		public static List<ContractWrapper<FamilyType>> ExtractContract<DatabaseType, FamilyType, ContractType>(out List<string> contractToDelete)
			where DatabaseType : IDatatableElement
			where FamilyType : IDatatableElement
			where ContractType : ContractWrapper<FamilyType>, new()
		{
			var contractList = new List<ContractWrapper<FamilyType>>();
			contractToDelete = new List<string>();
			// The database accessor wants a class type argument, which this method's callers do not
			// promise, so it is bound at run time.
			var getDatabase = typeof(Databases).GetMethod(nameof(Databases.GetDatabase), new Type[] { typeof(bool) }).MakeGenericMethod(typeof(DatabaseType));
			var database = getDatabase.Invoke(null, new object[] { false }) as System.Collections.IEnumerable;
			if (database == null)
				return contractList;

			foreach (var element in database) {
				// Elements of other types in the shared database are skipped. This is how one
				// ConstructibleDefinition database feeds several families.
				if (!(element is FamilyType familyElement))
					continue;
				var contract = new ContractType();
				contract.SetContract(familyElement);
				// Ignore is checked before IsValid, so an ignored contract is neither sent nor
				// scheduled for deletion.
				if (contract.Ignore)
					continue;
				if (contract.IsValid) {
					contractList.Add(contract);
				} else {
					contractToDelete.Add(contract.Title);
				}
			}
			Diagnostics.Log($"[WIKI] {typeof(ContractType).Name}: {contractList.Count} contracts, {contractToDelete.Count} to delete.");
			return contractList;
		}

		/// <summary>
		/// Sends contracts one at a time to EndPoint plus "node", awaiting each. Only a 200 status
		/// counts as sent. Any other status, including other 2xx codes, puts the contract into
		/// ErrorDump.json. An exception from PostAsync ends the loop.
		/// </summary>
		public static async Task PostContract<FamilyType>(List<ContractWrapper<FamilyType>> contractList) where FamilyType : IDatatableElement {
			var client = new HttpClient();
			var errorContract = new List<ContractWrapper<FamilyType>>();

			foreach (var element in contractList) {
				var c = new StringContent(JsonConvert.SerializeObject(element), Encoding.UTF8, "application/json");
				var status = await client.PostAsync(EndPoint + "node", c);
				Diagnostics.Log($"[WIKI] Contract POST: {element.Title}--{status.StatusCode}");
				if (status.StatusCode != System.Net.HttpStatusCode.OK)
					errorContract.Add(element);
			}
			
			if (errorContract.Count > 0)
				DumpContracts(errorContract, "ErrorDump");

			Diagnostics.Log($"[WIKI] Contracts Done; Sent: {contractList.Count - errorContract.Count} Error: {errorContract.Count} ");
		}

		public static async Task DeleteContract(List<string> contractList) {
			var client = new HttpClient();
			var errorContract = new List<string>();

			foreach (string contractTitle in contractList) {
				var status = await client.DeleteAsync(EndPoint + "node/" + contractTitle);
				Diagnostics.Log($"[WIKI] Contract DELETE: {contractTitle}--{status.StatusCode}");
				// Unlike in PostContract, any 2xx status counts as success here. Failed titles are
				// only counted in the log, not dumped. Each title is appended to the URL as is.
				if (!status.IsSuccessStatusCode)
					errorContract.Add(contractTitle);
			}
			Diagnostics.Log($"[WIKI] Contracts Done; Deleted: {contractList.Count - errorContract.Count} Error: {errorContract.Count} ");
		}

		/// <summary>
		/// All lines go in one bulk request, and a failure is only logged.
		/// </summary>
		public static async Task PostLocalisation(List<LocalisationContract> localisationLines) {
			var client = new HttpClient();

			var c = new StringContent(JsonConvert.SerializeObject(localisationLines), Encoding.UTF8, "application/json");
			var status = await client.PostAsync(EndPoint + "localization/bulk", c);
			if (status.IsSuccessStatusCode) {
				Diagnostics.Log($"[WIKI] Localizations Done; Sent: {localisationLines.Count}");
			} else {
				Diagnostics.Log("[Wiki] Localization error : " + status.StatusCode.ToString());
			}
		}

		public static async Task PostMedias(List<MediaContract> mediaContracts) {
			var client = new HttpClient();

			// Chunks hold at most about 5,000,000 bytes as measured by CutListInChunk. Each chunk
			// is a separate request, and a failed chunk is logged but not retried.
			List<StringContent> chunks = CutListInChunk(5000000, mediaContracts);
			for (int i = 0; i < chunks.Count; i++)
				{
					var status = await client.PostAsync($"{MediaEndPoint}", chunks[i]);
					if (status.IsSuccessStatusCode) {
						Diagnostics.Log($"[WIKI] Medias Chunk[{i + 1}/{chunks.Count}] Done;");
					} else {
						Diagnostics.Log($"[Wiki] Medias error Chunk[{i + 1}/{chunks.Count}] : {status.StatusCode.ToString()}");
					}
				}
		}

		public static void DumpContracts<FamilyType>(List<ContractWrapper<FamilyType>> contractList, string fileName) where FamilyType : IDatatableElement {
			// This is a rooted path, so it does not depend on the working directory. Each call
			// overwrites <fileName>.json.
			var path = $"/WikiDump";
			Directory.CreateDirectory(path);

			StreamWriter writer = new StreamWriter($"{path}/{fileName}.json", false);
			writer.Write(JsonConvert.SerializeObject(contractList, Formatting.Indented));
			writer.Close();
		}

		public static void DumpInFile(string content, string title, bool append = false) {
			var path = $"/WikiDump";

			Directory.CreateDirectory(path);

			// With append set, content is added to the end of an existing file instead of
			// replacing it.
			StreamWriter writer = new StreamWriter($"{path}/{title}.json", append);
			writer.Write(content);
			writer.Close();
		}

		/// <summary>
		/// Families run one after another with the same flags, and an exception in one stops the
		/// rest. Colonies are parented under "ExtensionDistrictDefinitions", while terraformation
		/// and unit actions are parented under "Special".
		/// </summary>
		public static async Task ExtractAndSendAllContract(ExtractionTypes extractionType, EndPoints endPoint) {
			// Characters
			await SendToRelevantEndpoint<ConstructibleDefinition, UnitDefinition, UnitWrapper>(extractionType, endPoint);
			// Districts
			await SendToRelevantEndpoint<ConstructibleDefinition, ExtensionDistrictDefinition, ExtensionDistrictWrapper<ExtensionDistrictDefinition>>(extractionType, endPoint);
			// Wonders
			await SendToRelevantEndpoint<ConstructibleDefinition, ArtificialWonderDefinition, ArtificialWonderWrapper>(extractionType, endPoint);
			// National Projects
			await SendToRelevantEndpoint<ConstructibleDefinition, NationalProjectDefinition, NationalProjectWrapper>(extractionType, endPoint);
			// Buildings
			await SendToRelevantEndpoint<ConstructibleDefinition, RepeatableDefinition, RepeatableWrapper>(extractionType, endPoint);
			// Improvements
			await SendToRelevantEndpoint<ConstructibleDefinition, SettlementImprovementDefinition, InfrastructureWrapper>(extractionType, endPoint);
			// Colonies
			await SendToRelevantEndpoint<ConstructibleDefinition, ColonialDistrictDefinition, ExtensionDistrictWrapper<ColonialDistrictDefinition>>(extractionType, endPoint, "ExtensionDistrictDefinitions");
			// Terraformation
			await SendToRelevantEndpoint<ConstructibleDefinition, TerraformationDefinition, ConstructibleWrapper<TerraformationDefinition>>(extractionType, endPoint, "Special");
			// Unit Actions
			await SendToRelevantEndpoint<ConstructibleDefinition, ConstructibleActionDefinition, ConstructibleWrapper<ConstructibleActionDefinition>>(extractionType, endPoint, "Special");
			// Technology
			await SendToRelevantEndpoint<TechnologyDefinition, TechnologyDefinition, TechnologyWrapper>(extractionType, endPoint);
			// Factions
			await SendToRelevantEndpoint<FactionDefinition, FactionDefinition, FactionWrapper>(extractionType, endPoint);
			// faction traits
			await SendToRelevantEndpoint<FactionTrait, FactionTrait, FactionTraitWrapper>(extractionType, endPoint);
			// Biome
			await SendToRelevantEndpoint<BiomeDefinition, BiomeDefinition, BiomeWrapper>(extractionType, endPoint);
			// Terrain
			await SendToRelevantEndpoint<TerrainTypeDefinition, TileDefinition, TileWrapper<TileDefinition>>(extractionType, endPoint);
			// Point of interests
			await SendToRelevantEndpoint<PointOfInterestDefinition, PointOfInterestDefinition, POIWrapper>(extractionType, endPoint);
			// Natural wonders
			await SendToRelevantEndpoint<NaturalWonderDefinition, NaturalWonderDefinition, NaturalWonderWrapper>(extractionType, endPoint);
			// Landmarks
			await SendToRelevantEndpoint<LandmarkDefinition, LandmarkDefinition, LandmarkWrapper>(extractionType, endPoint);
			// Civics
			await SendToRelevantEndpoint<CivicDefinition, CivicDefinition, CivicWrapper>(extractionType, endPoint);
			// Tenets
			await SendToRelevantEndpoint<TenetDefinition, TenetDefinition, TenetWrapper>(extractionType, endPoint);
			// Deed
			await SendToRelevantEndpoint<EraStarDefinition, EraStarDefinition, DeedWrapper<EraStarDefinition>>(extractionType, endPoint);
			// Deed
			await SendToRelevantEndpoint<CompetitiveDeedDefinition, CompetitiveDeedDefinition, DeedWrapper<CompetitiveDeedDefinition>>(extractionType, endPoint);
			// Narrative Events
			await SendToRelevantEndpoint<NarrativeEventDefinition, NarrativeEventDefinition, NarrativeEventWrapper>(extractionType, endPoint);
		}

		/// <summary>
		/// Contracts and localisation lines are extracted before the endpoint check. EndPoints.None
		/// therefore still does the extraction work but writes and sends nothing.
		/// </summary>
		private static async Task SendToRelevantEndpoint<DatabaseType, FamilyType, ContractType>(ExtractionTypes extractionTypes, EndPoints endPoint, string parent = null) where DatabaseType : IDatatableElement where FamilyType : IDatatableElement where ContractType : ContractWrapper<FamilyType>, new()
		{
			List<string> contractToDelete;
			var contractList = ExtractContract<DatabaseType, FamilyType, ContractType>(out contractToDelete);
			if (parent!=null) {
				// The parent title is set on every contract before any dump or post, so it appears
				// in both.
				contractList.ForEach(c => c.ParentTitle = parent);
			}
			// Taken only after the contracts for this family have been built.
			var localizationLines = UIMappersHelper.DumpLocalisation();
			// Generic wrapper names carry a backtick arity, so the family name is appended to keep
			// dump files distinct. Example:
			// "ExtensionDistrictWrapper`1_ColonialDistrictDefinition" versus
			// "ExtensionDistrictWrapper`1_ExtensionDistrictDefinition".
			var dumpName = typeof(ContractType).IsGenericType ? typeof(ContractType).Name + "_" + typeof(FamilyType).Name : typeof(ContractType).Name;
			
			if (endPoint == EndPoints.None)
				return;

			if (extractionTypes.HasFlag(ExtractionTypes.Data))
			{
				if (endPoint.HasFlag(EndPoints.Files)) 
				{
					DumpContracts<FamilyType>(contractList, dumpName);
				}
				if (endPoint.HasFlag(EndPoints.Api)) 
				{
					await PostContract(contractList);
					// Deletions start only after every post has completed.
					await DeleteContract(contractToDelete);
				}
			}

			if (extractionTypes.HasFlag(ExtractionTypes.Localisation))
			{
				if (endPoint.HasFlag(EndPoints.Files)) 
				{
					DumpInFile(JsonConvert.SerializeObject(localizationLines, Formatting.Indented),
						dumpName + "_localization_" + UIMappersHelper.SelectedLanguageCode);
				}
				if (endPoint.HasFlag(EndPoints.Api)) 
				{
					await PostLocalisation(localizationLines);
				}
			}

			if (extractionTypes.HasFlag(ExtractionTypes.Medias))
			{
				// ExtractMedias builds the contracts again rather than reusing contractList.
				var mediaContracts = ExtractMedias<DatabaseType, FamilyType, ContractType>();
				if (endPoint.HasFlag(EndPoints.Files)) 
				{
					DumpInFile(JsonConvert.SerializeObject(mediaContracts, Formatting.Indented),
						dumpName + "_medias");
				}
				if (endPoint.HasFlag(EndPoints.Api)) 
				{
					await PostMedias(mediaContracts);
				}
			}
		}

		/// <summary>
		/// Packs elements greedily in order, never splitting an element. An element larger than
		/// chunkSize ends up in a chunk of its own. Sizes are UTF-16 byte counts of each element's
		/// JSON, about twice the UTF-8 size for ASCII text.
		/// </summary>
		private static List<StringContent> CutListInChunk<T>(int chunkSize, List<T> totalList) {
			List<StringContent> chunks = new List<StringContent>();
			int numberOfElements = totalList.Count;
			int totalSize = 0;
			var tempChunk = new List<T>();
			for (int i = 0; i < numberOfElements; i++)
			{
				var element = totalList[i];
				var elementJson = JsonConvert.SerializeObject(element);
				int elementSize = Encoding.Unicode.GetByteCount(elementJson);

				// Example: with chunkSize 10 and sizes 4, 4, 4, the total after two elements is 8.
				// The third would make it 12, so [e1, e2] is emitted, the total resets, and e3
				// starts the next chunk.
				if (totalSize + elementSize > chunkSize) {
					var stringContent = new StringContent(JsonConvert.SerializeObject(tempChunk), Encoding.UTF8, "application/json");
					chunks.Add(stringContent);
					tempChunk.Clear();
					totalSize = 0;
				}
				totalSize += elementSize;
				tempChunk.Add(element);
			}
			// Emits the last partial chunk, which the loop leaves pending.
			if (tempChunk.Count > 0)
				chunks.Add(new StringContent(JsonConvert.SerializeObject(tempChunk), Encoding.UTF8, "application/json"));
			return chunks;
		}
	}
}
