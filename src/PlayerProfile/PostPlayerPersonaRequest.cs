/*
 * Uploads the player's persona to the server together with a rendered portrait. Start packs the
 * summary into base64 and starts an avatar portrait render; the owner then polls NotifyIfNeeded,
 * which, once the render is ready, encodes it as PNG and posts the profile, portrait, user id and
 * JSON name lists for biases, strengths and archetypes. The string builder, binary stream and
 * IsPending flag are static, so every instance shares them. TaskEnded closes the request on OK, or
 * with the server's error message and status.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Cyrotor.Framework;
using Cyrotor.Graphics;
using Cyrotor.IO;
using Cyrotor.Mercury.Analytics;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Terrain.Avatar;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Cyrotor.Mercury.PlayerProfile
{
	public class PostPlayerPersonaRequest : G2GRequest
	{
		/// <summary>
		/// Set by Start and cleared by Reset; stays set while the portrait renders and the post is
		/// in flight.
		/// </summary>
		public static bool IsPending;

		/// <summary>
		/// Size of both the portrait render and the texture it is read back into.
		/// </summary>
		private static readonly int PortraitHeight = 500;

		private static readonly int PortraitWidth = 500;

		private static readonly string RequestEndPoint = PersonaEndPoint + "/user-profile";

		private AvatarPictureRequest pictureRequest;

		private PersonaSummary personaSummary;

		private UITexture avatarTexture;

		private HttpClient client;

		private string playerProfileB64;

		private string portraitB64;

		private int g2gId;

		private bool waitingForPortrait;

		private PrismContentBuilder contentBuilder = new PrismContentBuilder(4096);

		private static StringBuilder workingStringBuilder = new StringBuilder(1024);

		private static BinaryMemoryStream workingBinaryMemoryStream = new BinaryMemoryStream(1024);

		public PostPlayerPersonaRequest(Action<HttpRequest> dismissedAction)
			: base(dismissedAction)
		{
		}

		public void Start(HttpClient client, int g2gId, ref PersonaSummary playerPersonaSummary)
		{
			base.Start();
			workingBinaryMemoryStream.Reset();
			playerPersonaSummary.Pack(workingBinaryMemoryStream);
			this.client = client;
			this.g2gId = g2gId;
			// The stream is reset before the summary is packed again, so the encoded profile holds
			// a single copy.
			workingBinaryMemoryStream.Reset();
			playerPersonaSummary.Pack(workingBinaryMemoryStream);
			playerProfileB64 = Convert.ToBase64String(workingBinaryMemoryStream.ToArray());
			personaSummary = playerPersonaSummary;
			// The post is not sent here; it waits until NotifyIfNeeded sees the portrait texture
			// ready.
			GetPersonaPortrait(ref personaSummary.AvatarSummary);
			IsPending = true;
		}

		public override bool NotifyIfNeeded()
		{
			if (waitingForPortrait)
			{
				RenderTexture texture = pictureRequest.GetTexture(null, out bool isTextureReady) as RenderTexture;
				if (isTextureReady)
				{
					// Cleared before sending so a later poll cannot send the request a second
					// time.
					waitingForPortrait = false;
					portraitB64 = GetPortraitB64(texture);
					SendRequest();
					waitingForPortrait = false;
				}
			}
			return base.NotifyIfNeeded();
		}

		protected override void Reset()
		{
			base.Reset();
			IsPending = false;
		}

		/// <summary>
		/// Makes the render texture active, copies its pixels from the origin into a new 500 by 500
		/// ARGB32 texture, and returns the PNG bytes as base64.
		/// </summary>
		private static string GetPortraitB64(RenderTexture renderTexture)
		{
			Texture2D portraitTexture = new Texture2D(PortraitWidth, PortraitHeight, TextureFormat.ARGB32, mipChain: false);
			RenderTexture.active = renderTexture;
			portraitTexture.ReadPixels(new Rect(0f, 0f, renderTexture.width, renderTexture.height), 0, 0);
			portraitTexture.Apply();
			return Convert.ToBase64String(portraitTexture.EncodeToPNG());
		}

		private void GetPersonaPortrait(ref Cyrotor.Mercury.Avatar.AvatarSummary avatarSummary)
		{
			IAvatarService service = Services.GetService<IAvatarService>();
			Cyrotor.Mercury.Terrain.Avatar.AvatarSummary terrainAvatarSummary = default(Cyrotor.Mercury.Terrain.Avatar.AvatarSummary);
			service.FillTerrainAvatarSummary(avatarSummary, ref terrainAvatarSummary);
			// The portrait always shows the avatar attentive, in the default portrait theater,
			// looping the first emote, whatever the summary held.
			terrainAvatarSummary.AnimationAttitude = AvatarAnimationAttitude.Enum.Attentive;
			terrainAvatarSummary.ApplyAnimationAttitude = true;
			terrainAvatarSummary.SetTheater(service.DepictionDirector, "Default portrait");
			terrainAvatarSummary.SetAnimationGesture(AvatarAnimationGesture.Enum.Emote1, repeat: true, 0f);
			pictureRequest = new AvatarPictureRequest("PersonaPortrait", service.DepictionDirector, ref terrainAvatarSummary, null, new Vector2Int(PortraitWidth, PortraitHeight), new Rect(0f, 0f, 1f, 1f));
			// Registered with the UI rendering manager as a texture source; NotifyIfNeeded polls
			// it through GetTexture.
			UIRenderingManager.Instance.RegisterTextureSourceGenerator(pictureRequest);
			avatarTexture = new UITexture(pictureRequest.Guid);
			waitingForPortrait = true;
		}

		private void SendRequest()
		{
			string biasList = string.Empty;
			string strengthList = string.Empty;
			string archetypeList = string.Empty;
			// The three lists are built from the summary saved in Start, before the form is
			// filled.
			GetPersonaData(ref biasList, ref strengthList, ref archetypeList);
			contentBuilder.Clear();
			contentBuilder.Add("player_profile", playerProfileB64);
			contentBuilder.Add("portrait", portraitB64);
			contentBuilder.Add("id_g2g_user", g2gId);
			contentBuilder.Add("bias", biasList);
			contentBuilder.Add("strengths", strengthList);
			contentBuilder.Add("archetypes", archetypeList);
			HttpContent content = contentBuilder.BuildContent(null);
			client.PostAsync(RequestEndPoint, content).ContinueWith(TaskEnded);
		}

		private async void TaskEnded(Task<HttpResponseMessage> task)
		{
			try
			{
				// As in the chest request, a faulted task or a non-JSON body reaches the outer
				// catch and closes with Continue; an OK response stores nothing.
				HttpResponseMessage response = task.Result;
				JObject jsonResponse = JObject.Parse(await response.Content.ReadAsStringAsync());
				if (response.StatusCode == HttpStatusCode.OK)
				{
					Close();
					return;
				}
				string errorMessage = string.Empty;
				try
				{
					errorMessage = jsonResponse.GetValue("ErrorMessages")?.First?.ToString();
				}
				catch
				{
				}
				Close(new Exception(errorMessage), response.StatusCode);
			}
			catch (Exception)
			{
				Close(new Exception(), HttpStatusCode.Continue);
			}
		}

		/// <summary>
		/// Builds three JSON arrays of quoted names from the saved summary, reading only the first
		/// BiasCount and StrengthCount keys. Keys the persona database does not know are dropped,
		/// and a comma goes only before an entry that follows a written one, so for bias keys 3 and
		/// 9 with 9 unknown the list holds one name.
		/// </summary>
		private void GetPersonaData(ref string biasList, ref string strengthList, ref string archetypeList)
		{
			IPersonaDatabaseService service = Services.GetService<IPersonaDatabaseService>();
			workingStringBuilder.Clear();
			workingStringBuilder.AppendString("[");
			bool isFirst = true;
			int biasCount = personaSummary.PersonaContent.BiasCount;
			for (int i = 0; i < biasCount; i++)
			{
				byte biasKey = personaSummary.PersonaContent.Biases[i];
				if (service.TryGet<PersonaBiasDefinition>(biasKey, out var biasDefinition))
				{
					if (!isFirst)
					{
						workingStringBuilder.AppendString(",");
					}
					isFirst = false;
					workingStringBuilder.AppendString("\"");
					workingStringBuilder.AppendString(biasDefinition.Name.ToString());
					workingStringBuilder.AppendString("\"");
				}
			}
			workingStringBuilder.AppendString("]");
			biasList = ((object)workingStringBuilder).ToString();
			workingStringBuilder.Clear();
			workingStringBuilder.AppendString("[");
			isFirst = true;
			int strengthCount = personaSummary.PersonaContent.StrengthCount;
			for (int j = 0; j < strengthCount; j++)
			{
				byte strengthKey = personaSummary.PersonaContent.Strengths[j];
				if (service.TryGet<PersonaStrengthDefinition>(strengthKey, out var strengthDefinition))
				{
					if (!isFirst)
					{
						workingStringBuilder.AppendString(",");
					}
					isFirst = false;
					workingStringBuilder.AppendString("\"");
					workingStringBuilder.AppendString(strengthDefinition.Name.ToString());
					workingStringBuilder.AppendString("\"");
				}
			}
			workingStringBuilder.AppendString("]");
			strengthList = ((object)workingStringBuilder).ToString();
			workingStringBuilder.Clear();
			workingStringBuilder.AppendString("[");
			isFirst = true;
			// A null archetype array gives an empty list.
			int archetypeCount = personaSummary.PersonaContent.ArchetypeValues?.Length ?? 0;
			for (int k = 0; k < archetypeCount; k++)
			{
				// Value 1 is left out; 0 sets bit 2k and any other value bit 2k+1, the layout
				// GetAIArchetype uses, so category 2 gives 16 or 32, and the archetype's enum name
				// is written.
				if (personaSummary.PersonaContent.ArchetypeValues[k] != 1)
				{
					int archetypeFlag = ((personaSummary.PersonaContent.ArchetypeValues[k] != 0) ? (1 << k * 2 + 1) : (1 << k * 2));
					Archetype archetype = (Archetype)archetypeFlag;
					if (!isFirst)
					{
						workingStringBuilder.AppendString(",");
					}
					isFirst = false;
					workingStringBuilder.AppendString("\"");
					workingStringBuilder.AppendString(archetype.ToString());
					workingStringBuilder.AppendString("\"");
				}
			}
			workingStringBuilder.AppendString("]");
			archetypeList = ((object)workingStringBuilder).ToString();
		}
	}
}
