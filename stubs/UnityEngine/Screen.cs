// Stand-in for UnityEngine.Screen: size and dpi from the engine settings; a portrait/landscape switch swaps width and height.
namespace UnityEngine
{
	public static class Screen
	{
		internal static ScreenOrientation? orientationField;
		public static int width { get { return Engine.screenWidth; } }
		public static int height { get { return Engine.screenHeight; } }
		public static float dpi { get { return Engine.dpi; } }
		public static ScreenOrientation orientation
		{
			get { return orientationField ?? (width >= height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait); }
			set
			{
				bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
				if (portrait != height > width) { int w = Engine.screenWidth; Engine.screenWidth = Engine.screenHeight; Engine.screenHeight = w; }
				orientationField = value;
			}
		}
	}
}
