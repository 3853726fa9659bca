/*
 * Provides console logging helpers and a splitter that breaks a '/'-separated path into directory,
 * name and extension.
 */
using System;

namespace GarnoLio
{
	public struct DirNameExtInfo
	{
		public string dir;
		public string name;
		public string ext;
		public void Init()
		{
			dir = string.Format ("");
			name = string.Format ("");
			ext = string.Format ("");
		}
	}

	public static class OEUtils
	{
		public static void Log(String str)
		{
			Console.WriteLine (str);
		}
		public static void Log(String str, Object arg1)
		{
			Console.WriteLine (str, arg1);
		}
		public static void Log(String str, Object arg1, Object arg2)
		{
			Console.WriteLine (str, arg1, arg2);
		}
		/// <summary>
		/// Example: "/Application/Assets/hit.wav" gives dir "/Application/Assets/", name "hit" and
		/// ext "wav". Only the text between the first and second dots becomes the extension, so
		/// "a.tar.gz" gives ext "tar". Returns false when the last segment contains no dot.
		/// </summary>
		public static bool GetNameAndExtFromPath(string pPath, out DirNameExtInfo pDirNameExtInfo)
		{
			pDirNameExtInfo = new DirNameExtInfo ();
			pDirNameExtInfo.Init ();

			char[] dirSeperators = {'/'};
			
			string[] path = pPath.Split (dirSeperators);
			
			if (path.Length > 0)	// Has a path
			{
				string filenameAndExt = path [path.Length - 1];
				
				char[] nameAndExtSeparator = {'.'};
				
				string[] fileName = filenameAndExt.Split (nameAndExtSeparator);
				
				if (fileName.Length >= 2) // Has a file name and extension
				{
					pDirNameExtInfo.name = fileName [0];
					pDirNameExtInfo.ext = fileName [1];
					pDirNameExtInfo.dir = path [0];
					for (int i = 1; i < path.Length - 1; ++i) 
					{
						// Rejoins every segment except the last, and a trailing '/' is then
						// appended.
						pDirNameExtInfo.dir = pDirNameExtInfo.dir + '/' + path[i];
					}
					pDirNameExtInfo.dir = pDirNameExtInfo.dir + '/';
					return true;
				}
			}
			return false;
		}
	}

}
