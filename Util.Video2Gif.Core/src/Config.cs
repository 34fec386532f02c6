/*
 * Holds process-wide conversion settings as static properties, so all code in the process reads
 * and writes the same values with no instance to pass around. The static constructor runs before
 * first access and sets the defaults: 256 colors, speed 1.0, every effect flag off and both file
 * paths empty.
 */
namespace Util.Video2Gif.Core
{
	public static class Config
	{
		static Config()
		{
			// -1 here and for DurationTotalMS below acts as an unset marker, so readers must test for
			// it before using either value.
			Config.ExtractFrameEveryXMilliSeconds = -1;
			Config.DurationTotalMS = -1.0;
			// 256 is the largest palette a GIF can hold, so this default keeps the full palette.
			Config.NrOfColors = 256;
			Config.GifFile = "";
			Config.VideoFile = "";
			Config.OptionsBlur = false;
			Config.OptionsCharcoal = false;
			Config.OptionsGrayScale = false;
			Config.OptionsLiquidRescale = false;
			Config.OptionsNoise = false;
			Config.OptionsOilPaint = false;
			Config.OptionsSepia = false;
			Config.OptionsSpeed = 1.0;
		}

		public static int ExtractFrameEveryXMilliSeconds
		{
			get;
			set;
		}

		public static string GifFile
		{
			get;
			set;
		}

		public static double DurationTotalMS
		{
			get;
			set;
		}

		public static int NrOfColors
		{
			get;
			set;
		}

		public static bool OptionsBlur
		{
			get;
			set;
		}

		public static bool OptionsCharcoal
		{
			get;
			set;
		}

		public static bool OptionsGrayScale
		{
			get;
			set;
		}

		public static bool OptionsLiquidRescale
		{
			get;
			set;
		}

		public static bool OptionsNoise
		{
			get;
			set;
		}

		public static bool OptionsOilPaint
		{
			get;
			set;
		}

		public static bool OptionsSepia
		{
			get;
			set;
		}

		public static double OptionsSpeed
		{
			get;
			set;
		}

		/// <summary>
		/// Not set in the static constructor, so both resize values start at 0.
		/// </summary>
		public static int ResizeHeight
		{
			get;
			set;
		}

		public static int ResizeWidth
		{
			get;
			set;
		}

		public static string VideoFile
		{
			get;
			set;
		}
	}
}
