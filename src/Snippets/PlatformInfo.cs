/*
 * Reports platform facts for an Android build, some fixed and some read from the device.
 * getPlatform always returns Android, so isWindowsPhone is always false.
 */
using System;
using Android.OS;
using OpenTK.Graphics.ES20;

namespace Snippets
{
	public static class PlatformInfo
	{
		public static GamePlatformEnum getPlatform()
		{
			return GamePlatformEnum.Android;
		}

		public static string getPlatformSmallName()
		{
			return "and";
		}

		public static bool isWindowsPhone()
		{
			return (PlatformInfo.getPlatform() == GamePlatformEnum.WindowsPhone);
		}

		/// <summary>
		/// Takes the text before the first dot of the release string, so "12.1" gives 12.
		/// </summary>
		public static int getOSMajorVersion()
		{
			return cpp.atoi(Build.VERSION.Release.Split('.')[0]);
		}
		
		public static string getOSVersion()
		{
			return Build.VERSION.Release;
		}

		public static string getHardwareUniqueID()
		{
			return "?";
		}
		
		/// <summary>
		/// Any exception from the GL renderer query yields "?!" instead of a name.
		/// </summary>
		public static string getGPU()
		{
			try
			{
				return OpenTK.Graphics.ES20.GL.GetString(OpenTK.Graphics.ES20.All.Renderer);
			}
			catch
			{
				return "?!";
			}
		}

		public static string getPhoneManufacturer()
		{
			return Android.OS.Build.Manufacturer;
		}

		public static string getPhoneModel()
		{
			return Android.OS.Build.Model;
		}
	}
}
