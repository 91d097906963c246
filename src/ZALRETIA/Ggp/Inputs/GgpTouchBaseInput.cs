using UnityEngine.EventSystems;

namespace ZALRETIA.Ggp.Inputs {
	/// <summary>
	/// Touch input adapter that inherits every zero and false answer from NullBaseInput, so the UI
	/// reads no local pointer input.
	/// </summary>
	public class GgpTouchBaseInput : NullBaseInput {
		//	nothing extra actually because NullBaseInput returns zero for everything
	}
}
