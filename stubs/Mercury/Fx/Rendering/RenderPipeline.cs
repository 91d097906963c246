// Stand-in for the effects system's render pipeline; nothing renders, captures are recorded.
namespace Cyrotor.Mercury.Fx.Rendering
{
	public class RenderPipeline
	{
		public bool Capturing { get; private set; }

		public int CaptureMultiframe { get; private set; }

		public string CaptureFileFormat { get; private set; }

		public int CaptureFrameCount { get; private set; }

		public void StartCapture(int multiframe, string fileFormat, int frameCount)
		{
			this.Capturing = true;
			this.CaptureMultiframe = multiframe;
			this.CaptureFileFormat = fileFormat;
			this.CaptureFrameCount = frameCount;
		}

		public void StopCapture()
		{
			this.Capturing = false;
		}
	}
}
