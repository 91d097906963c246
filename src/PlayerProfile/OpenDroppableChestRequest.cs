/*
 * Asks the server to unlock a chest of the given type for a user and keeps the returned droppable
 * id. Start posts the form and sets the static IsPending flag shared by all instances. TaskEnded
 * stores the id and closes on OK, or closes with the server's first error message and status, and
 * Reset clears both the id and the flag.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Cyrotor.Mercury.Analytics;
using Cyrotor.Mercury.PlayerProfile;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Cyrotor.Mercury.PlayerProfile
{
	public class OpenDroppableChestRequest : G2GRequest
	{
		public static bool IsPending = false;

		private static readonly string RequestEndPoint = DroppableEndPoint + "/inventory/unlock";

		public ushort OpennedDroppableUniqueId;

		private PrismContentBuilder contentBuilder = new PrismContentBuilder(4096);

		public OpenDroppableChestRequest(Action<HttpRequest> dismissedAction)
			: base(dismissedAction)
		{
		}

		public void Start(HttpClient client, string userID, DroppableModifiers chestType)
		{
			base.Start();
			contentBuilder.Clear();
			contentBuilder.Add("id_chest_type", (int)chestType);
			// int.Parse throws for a non-numeric user id, so nothing is posted and IsPending stays
			// unchanged.
			contentBuilder.Add("id_g2g_user", int.Parse(userID));
			HttpContent content = contentBuilder.BuildContent(null);
			client.PostAsync(RequestEndPoint, content).ContinueWith(TaskEnded);
			IsPending = true;
		}

		protected override void Reset()
		{
			OpennedDroppableUniqueId = 0;
			IsPending = false;
			base.Reset();
		}

		private async void TaskEnded(Task<HttpResponseMessage> task)
		{
			try
			{
				HttpResponseMessage response = task.Result;
				// The body is parsed before the status is checked, so a non-JSON body or a faulted
				// task lands in the outer catch, which closes with Continue as status.
				JObject jsonResponse = JObject.Parse(await response.Content.ReadAsStringAsync());
				if (response.StatusCode == HttpStatusCode.OK)
				{
					OpennedDroppableUniqueId = jsonResponse.GetValue("droppable_id").ToObject<ushort>();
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
	}
}
