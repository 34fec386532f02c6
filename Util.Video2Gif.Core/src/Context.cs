/*
 * Reads video metadata and extracts still frames through MediaToolkit, keeping one loaded
 * MediaFile and its Engine in static fields shared by every caller. Each public method that takes
 * a path calls TryInit first, so the video is loaded on first use and reloaded only when a
 * different path is passed; GetMetadata in Init fills the Metadata that the getters read.
 * ExtractFramesFromVideo first clears old img_*.jpeg files from the home folder, then saves one
 * JPEG per interval into the given folder.
 */
using MediaToolkit;
using MediaToolkit.Model;
using MediaToolkit.Options;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Util.Video2Gif.Core
{
	public static class Context
	{
		private static Engine engine;

		private static MediaFile inFile;
        public static object App { get; private set; }

        public static async Task ExtractFramesFromVideo(Dispatcher appDispatcher, string videoFullPath, string outputPath, int extractFrameEveryXMilliSeconds)
    {
            RemoveAllTempFiles();
			TryInit(videoFullPath);
			int frameIndex = 0;
			int positionMs = 0;
            // Invoke runs the async lambda on the dispatcher's thread and returns its Task, which
            // is awaited; the lambda has no await, so the whole loop finishes on that thread.
            await appDispatcher.Invoke<Task>(async () =>
            {
                // Positions start at 0 and step by the interval while below the duration, e.g.
                // 2500 ms at 1000 ms gives img_0, img_1 and img_2; the interval must be positive
                // or positionMs never reaches the duration.
                while (positionMs < inFile.Metadata.Duration.TotalMilliseconds)
                {
                    ConversionOptions conversionOptions = new ConversionOptions
                    {
                        Seek = TimeSpan.FromMilliseconds(positionMs)
                    };
                    MediaFile outputFile = new MediaFile
                    {
                        Filename = $"{outputPath}\\img_{frameIndex}.jpeg"
                    };
                    engine.GetThumbnail(inFile, outputFile, conversionOptions);
                    positionMs += extractFrameEveryXMilliSeconds;
                    frameIndex++;
                }
            });
		}

		public static string GetDurationTimeString(string videoFullPath)
		{
			string text = "";
			TryInit(videoFullPath);
			if (inFile.Metadata.Duration.Days > 0)
			{
				text = text + Normalize(inFile.Metadata.Duration.Days.ToString()) + " days ";
			}
			if (inFile.Metadata.Duration.Hours > 0)
			{
				text = text + Normalize(inFile.Metadata.Duration.Hours.ToString()) + " hr ";
			}
			// Minutes and seconds are always written, days and hours only when nonzero, e.g.
			// 1:05:03.040 gives "01 hr 05 min 03 sec 40 ms".
			text = text + Normalize(inFile.Metadata.Duration.Minutes.ToString()) + " min ";
			text = text + Normalize(inFile.Metadata.Duration.Seconds.ToString()) + " sec ";
			if (inFile.Metadata.Duration.Milliseconds > 0)
			{
				text = text + Normalize(inFile.Metadata.Duration.Milliseconds.ToString()) + " ms";
			}
			return text;
		}

		public static double GetDurationTotalMS(string videoFullPath)
		{
			TryInit(videoFullPath);
			return inFile.Metadata.Duration.TotalMilliseconds;
		}

		public static double GetDurationTotalSeconds(string videoFullPath)
		{
			TryInit(videoFullPath);
			return inFile.Metadata.Duration.TotalSeconds;
		}

		public static double GetFPS(string videoFullPath)
		{
			TryInit(videoFullPath);
			return inFile.Metadata.VideoData.Fps;
		}

		public static string GetResolutionSize(string videoFullPath)
		{
			TryInit(videoFullPath);
			return inFile.Metadata.VideoData.FrameSize;
		}

		public static void Init(string videoFullPath)
		{
			inFile = new MediaFile
			{
				Filename = videoFullPath
			};
			engine = new Engine();
			engine.GetMetadata(inFile);
		}

		public static bool RemoveAllTempFiles()
		{
			bool result = true;
			try
			{
				DirectoryInfo directoryInfo = new DirectoryInfo(HomeDir.GetPath());
				FileInfo[] files = directoryInfo.GetFiles("img_*.jpeg");
				foreach (FileInfo fileInfo in files)
				{
					// A file that cannot be deleted is skipped silently; only a failure to list
					// the folder makes the result false.
					try
					{
						File.Delete(fileInfo.FullName);
					}
					catch
					{
					}
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		private static string Normalize(string theTimeAsNumber)
		{
			if (string.IsNullOrEmpty(theTimeAsNumber))
			{
				return "00";
			}
			// Pads a single digit to two, so 7 becomes 07; longer values such as 123 milliseconds
			// pass unchanged.
			if (theTimeAsNumber.Length == 1)
			{
				return "0" + theTimeAsNumber;
			}
			return theTimeAsNumber;
		}

		/// <summary>
		/// Caches the loaded video; another path loads that video in its place.
		/// </summary>
		private static void TryInit(string videoFullPath)
		{
			// The path is compared as an exact string, so the same file written another way
			// triggers a reload.
			if (inFile == null || engine == null || inFile.Filename != videoFullPath)
			{
				Init(videoFullPath);
			}
		}
	}
}
