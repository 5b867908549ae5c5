/*
 * Reads the kernel's logical-drive bitmask, turns its set bits into drive letters and root paths
 * such as "C:\", and queries drive type and volume label through kernel32 calls. Volume details go
 * into one static table shared by all calls, and GetVolumeLabel reads it straight after each
 * query. All members are static and the constructor is private.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Specialized;

namespace BrideTec.Win32API.Wrapper.FileIO
{
	public class VolumeInfo
	{
		[DllImport("kernel32.dll",CharSet=CharSet.Auto)]
		[return: MarshalAs(UnmanagedType.U4)]
		private static extern int GetLogicalDrives();
		
		[DllImport("kernel32.dll",CharSet=CharSet.Auto)]
		[return: MarshalAs(UnmanagedType.U4)]
		private static extern int GetDriveType(string lpRootPathName);
		
		[DllImport("kernel32.dll",CharSet=CharSet.Auto)]
		private static extern bool GetVolumeInformation(string lpRootPathName,StringBuilder lpVolumeNameBuffer,uint nVolumeNameSize,ref uint lpVolumeSerialNumber,ref uint lpMaximumComponentLength,ref uint lpFileSystemFlags,StringBuilder lpFileSystemNameBuffer,uint nFileSystemNameSize);
		
		/// <summary>
		/// These are the values GetVolumeType can return, as passed back by the GetDriveType call.
		/// </summary>
		public const int DRIVE_UNKNOWN =		0;
		public const int DRIVE_NO_ROOT_DIR =	1;
		public const int DRIVE_REMOVABLE =		2;
		public const int DRIVE_FIXED =			3;
		public const int DRIVE_REMOTE =			4;
		public const int DRIVE_CDROM =			5;
		public const int DRIVE_RAMDISK =		6;
		
		/// <summary>
		/// Every GetVolumeInformation call reuses this table and overwrites all five keys, so it
		/// holds only the latest volume's data.
		/// </summary>
		private static Hashtable volumeInfoDictionary = new Hashtable(5);

		private VolumeInfo()
		{
			
		}
		
		public static StringCollection ListVolumeLetters()
		{
			int drives = GetLogicalDrives();
			StringCollection volumes = new StringCollection();
			for (int i=1;i<=32;i++)
			{
				// Tests bit 32-i, which stands for the letter 65+(32-i); for mask 0b101, bits 0
				// and 2 are set, giving "A" and "C".
				if ((((drives >> (32-i)) & 0x01)==1))
				{
					// Inserting at the front while i counts up leaves the list in ascending order,
					// A first.
					volumes.Insert(0,((char)(97-i)).ToString());
				}
			}
			return volumes;
		}
		
		public static int GetVolumeType(string rootPathName)
		{
			return GetDriveType(rootPathName);
		}
		
		public static StringCollection ListVolumeRootPathStrings()
		{
			StringCollection pathStrings = new StringCollection();
            foreach(string s in ListVolumeLetters())
			{
				// Appends a colon and backslash, so "C" becomes "C:\".
				pathStrings.Add(s+":\\");
			}
			
			return pathStrings;
		}
		
		private static Hashtable GetVolumeInformation(string rootPathName)
		{
			StringBuilder volumeLabel = new StringBuilder(256); // Label
			StringBuilder fileSystemName = new StringBuilder(256); // File System Name
			uint serialNumber = 0; // Serial Number
			uint maxComponentLength = 0; // Max file name length
			uint volumeFlags = 0; // Flags
			
			GetVolumeInformation(rootPathName,volumeLabel,(uint)volumeLabel.Capacity,ref serialNumber,ref maxComponentLength,ref volumeFlags,fileSystemName,(uint)fileSystemName.Capacity);

			volumeInfoDictionary["volumeLabel"] = volumeLabel;
			volumeInfoDictionary["serialNumber"] = serialNumber;
			volumeInfoDictionary["maxComponentLength"] = maxComponentLength;
			volumeInfoDictionary["volumeFlags"] = volumeFlags;
			volumeInfoDictionary["fileSystemName"] = fileSystemName;
			
			return volumeInfoDictionary;
		}
		
		public static string GetVolumeLabel(string rootPathName)
		{
			// The cast holds because GetVolumeInformation stores a StringBuilder under this key.
			StringBuilder volumeLabel = (StringBuilder)GetVolumeInformation(rootPathName)["volumeLabel"];
			
			return volumeLabel.ToString();
		}
	}
}
