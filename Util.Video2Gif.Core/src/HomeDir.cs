/*
 * Builds the app's working folder as a V2G subfolder of the local or, on request, roaming
 * application data folder, joining parts with backslashes. GetPath and the methods built on it
 * create the folder when absent, while Exists only checks for it.
 */
using System;
using System.IO;

namespace Util.Video2Gif.Core
{
	public static class HomeDir
	{
		private const string APP_DIR = "V2G";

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
				result = Directory.Exists(GetSpecialFolder(isRoamingFolder) + "\\" + APP_DIR);
			}
			catch
			{
				result = false;
			}
			return result;
		}

		public static FileInfo[] GetAllImageFiles()
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(GetPath());
			// The pattern matches the img_N.jpeg names that frame extraction writes.
			return directoryInfo.GetFiles("img_*.jpeg");
		}

		public static string GetPath(bool isRoamingFolder = false)
		{
			string path = GetSpecialFolder(isRoamingFolder) + "\\" + APP_DIR;
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			return path;
		}

		public static string MakeFullHomePath(string theFileNameOnly, bool isRoamingFolder = false)
		{
			return GetPath(isRoamingFolder) + "\\" + theFileNameOnly;
		}
	}
}
