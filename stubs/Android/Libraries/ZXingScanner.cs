// Stand-in for the ZXing scanner view (EDMTDev.ZXingXamarinAndroid): a camera preview that reports codes the host "scans".
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Widget;
using ZXing;

namespace EDMTDev.ZXingXamarinAndroid
{
	public interface IResultHandler
	{
		void HandleResult(Result rawResult);
	}

	/// <summary>
	/// While the camera runs and a result handler is set, <see cref="Deliver"/> passes a code to the handler;
	/// the preview then stops until ResumeCameraPreview, as the library does after each result.
	/// </summary>
	public class ZXingScannerView : FrameLayout
	{
		private IResultHandler handler;
		private List<BarcodeFormat> formats;

		public ZXingScannerView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public bool CameraStarted { get; private set; }

		public bool PreviewRunning { get; private set; }

		public bool Flash { get; set; }

		/// <summary>True when a scanned code would reach a result handler now.</summary>
		public bool IsScanning => CameraStarted && PreviewRunning && handler != null;

		public void SetFormats(IList<BarcodeFormat> formats) => this.formats = new List<BarcodeFormat>(formats);

		public void SetAutoFocus(bool state) { }

		public void ToggleFlash() => Flash = !Flash;

		public void StartCamera() => CameraStarted = true;

		public void StopCamera()
		{
			CameraStarted = false;
			PreviewRunning = false;
		}

		public void StopCameraPreview()
		{
			PreviewRunning = false;
			handler = null;
		}

		public void ResumeCameraPreview(IResultHandler resultHandler)
		{
			handler = resultHandler;
			PreviewRunning = CameraStarted;
		}

		/// <summary>The camera sees a code. Returns false when not scanning or the format is not wanted.</summary>
		public bool Deliver(string text, BarcodeFormat format)
		{
			if (!IsScanning || (formats != null && formats.Count > 0 && !formats.Contains(format)))
				return false;
			var target = handler;
			handler = null;
			PreviewRunning = false;
			target.HandleResult(new Result(text, null, null, format));
			return true;
		}
	}
}
