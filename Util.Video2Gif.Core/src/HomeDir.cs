using System;
using System.IO;

namespace Util.Video2Gif.Core
{
	public static class HomeDir
	{
		private const string APP_DIR = "V2G";

		/// <summary>
		/// Local application data unless roaming is asked for, so working frames stay on this
		/// machine by default.
		/// </summary>
		private static string GetSpecialFolder(bool isRoamingFolder = false)
		{
			if (isRoamingFolder)
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			}
			return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
		}

		public static bool Exists(bool isRoamingFolder = false)
		{
			bool result = false;
			try
			{
				result = Directory.Exists(GetSpecialFolder(isRoamingFolder) + "\\V2G");
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Uses the same img_*.jpeg pattern the extractor writes and the cleanup deletes.
		/// </summary>
		public static FileInfo[] GetAllImageFiles()
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(GetPath());
			return directoryInfo.GetFiles("img_*.jpeg");
		}

		/// <summary>
		/// Creates the V2G folder on demand, so every caller gets a path that exists.
		/// </summary>
		public static string GetPath(bool isRoamingFolder = false)
		{
			string text = GetSpecialFolder(isRoamingFolder) + "\\V2G";
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			return text;
		}

		public static string MakeFullHomePath(string theFileNameOnly, bool isRoamingFolder = false)
		{
			return GetPath(isRoamingFolder) + "\\" + theFileNameOnly;
		}
	}
}
