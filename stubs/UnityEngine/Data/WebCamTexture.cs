// Stand-in for the Unity engine's WebCamTexture and WebCamDevice: a camera list the host may set,
// and a texture that keeps its device and playing state and gives a blank picture.
namespace UnityEngine
{
	public struct WebCamDevice
	{
		string n;
		bool front;

		// Stand-in only: the host builds the device list with this.
		public WebCamDevice (string name, bool isFrontFacing)
		{
			n = name;
			front = isFrontFacing;
		}

		public string name { get { return n; } }
		public bool isFrontFacing { get { return front; } }
	}

	public sealed class WebCamTexture : Texture
	{
		static WebCamDevice[] list = { new WebCamDevice ("Front Camera", true) };

		// Settable in the stand-in: the cameras this device has.
		public static WebCamDevice[] devices
		{
			get { return (WebCamDevice[])list.Clone (); }
			set { list = value ?? new WebCamDevice[0]; }
		}

		public string deviceName;
		bool playing;
		// Settable in the stand-in: how the camera picture is turned and mirrored.
		public int videoRotationAngle;
		public bool videoVerticallyMirrored;

		public WebCamTexture ()
		{
			width = 640;
			height = 480;
			deviceName = list.Length > 0 ? list[0].name : "";
		}

		public bool isPlaying { get { return playing; } }

		public void Play () { playing = true; }
		public void Stop () { playing = false; }

		public Color[] GetPixels () { return new Color[width * height]; }
	}
}
