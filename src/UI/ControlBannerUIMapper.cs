using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The UI mapper of the control banner: the pictos of its buttons and the colours of their
	/// gauges.
	/// </summary>
	public class ControlBannerUIMapper : UIMapper
	{
		/// <summary>
		/// Picto of the technology button.
		/// </summary>
		public UITexture TechnologyPicto { get; set; } = UITexture.None;

		/// <summary>
		/// Gauge colour of the technology button.
		/// </summary>
		public Color TechnologyGaugeColor { get; set; } = Color.white;

		/// <summary>
		/// Picto of the society button.
		/// </summary>
		public UITexture SocietyPicto { get; set; } = UITexture.None;

		/// <summary>
		/// Picto of the society button when no civic point is available.
		/// </summary>
		public UITexture NoCivicPointPicto { get; set; } = UITexture.None;

		/// <summary>
		/// Gauge colour of the society button.
		/// </summary>
		public Color SocietyGaugeColor { get; set; } = Color.white;

		/// <summary>
		/// Gauge colour of the society button when no civic point is available.
		/// </summary>
		public Color SocietyGaugeColorNoCivicsPoint { get; set; } = Color.white;

		/// <summary>
		/// Picto of the revolution state of the society button.
		/// </summary>
		public UITexture RevolutionPicto { get; set; } = UITexture.None;

		/// <summary>
		/// Inner gauge colour during a revolution.
		/// </summary>
		public Color RevolutionInnerGaugeColor { get; set; } = Color.white;

		/// <summary>
		/// Picto of the religion button.
		/// </summary>
		public UITexture ReligionPicto { get; set; } = UITexture.None;

		/// <summary>
		/// Gauge colour of the religion button for the leader of its religion.
		/// </summary>
		public Color ReligionGaugeColor { get; set; } = Color.white;

		/// <summary>
		/// Gauge colour of the religion button for an empire that does not lead its religion.
		/// </summary>
		public Color ReligionGaugeColorNotReligiousLeader { get; set; } = Color.white;

		/// <summary>
		/// Picto of the reformation state of the religion button.
		/// </summary>
		public UITexture ReformationPicto { get; set; } = UITexture.None;

		/// <summary>
		/// Inner gauge colour during a reformation.
		/// </summary>
		public Color ReformationInnerGaugeColor { get; set; } = Color.white;
	}
}
