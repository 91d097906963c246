/*
 * Writes a formatted application version string into the Text component on the same GameObject
 * once, during Awake.
 */
namespace Cyrotor.Mercury
{
	using UnityEngine;
	using UnityEngine.UI;

	public class AssignApplicationVersionToUIText : MonoBehaviour
	{
		private Text textComponent;

		protected virtual void Awake()
		{
			textComponent = base.GetComponent<Text>();
			textComponent.text = Application.Version.ToString("V{0}.0.{1:D2}.{2:D4}-S{3} ({4}, build: {5})");
		}
	}
}
