// Stand-in for the Unity engine's WebCamTexture and WebCamDevice: a phone's back and front cameras,
// and a texture that keeps its device and whether it plays, and gives a blank picture.
namespace UnityEngine
{
	public struct WebCamDevice
	{
		public string name { get; internal set; }
		public bool isFrontFacing { get; internal set; }
	}

	public sealed class WebCamTexture : Texture
	{
		public static WebCamDevice[] devices => new[] {
			new WebCamDevice { name = "Back Camera" },
			new WebCamDevice { name = "Front Camera", isFrontFacing = true }
		};

		public string deviceName;
		public int videoRotationAngle => 0;

		public WebCamTexture ()
		{
			width = 640;
			height = 480;
			deviceName = devices [0].name;
		}

		public bool isPlaying { get; private set; }

		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
	}
}
