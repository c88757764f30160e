/*
 * Reads packaged assets and reads and writes files under the personal folder. Content reads
 * normalise backslashes and try the path as given, then under "Content/". The contents are copied
 * into a MemoryStream at position 0. Local and roaming calls both map to the same personal-folder
 * path. Reads return null and writes return false on any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

using Android.Content.Res;
using Android.Util;

namespace Snippets
{
	internal static class FileIO
	{
		static public void initialize()
		{
			// Local storage is the personal folder, made if it is missing.
			System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.Create);
		}
		/// <summary>
		/// Any failure to open, such as a missing asset, becomes null, which callers treat as not
		/// found.
		/// </summary>
		static Stream openAssetFile(string fn)
		{
			try
			{
				return TordeNo.g.AndroidAssets.Open(fn);
			}
			catch { return null; }
		}
	    static public MemoryStream readContentFile(string fn)
		{
	    	fn = fn.Replace("\\", "/");
			
	    	Stream s = openAssetFile(fn);
	    	if (s == null)
		    	s = openAssetFile("Content/"+fn);

			if (s == null)
				return null;

	    	MemoryStream ms = new MemoryStream();
		    s.CopyTo(ms);
		    s.Dispose();
		    // The copy leaves ms at its end; rebuilding it from ToArray gives a stream at position
		    // 0, ready to read.
		    ms = new MemoryStream(ms.ToArray());
		    return ms;
	    }
	    static public bool contentFileExists(string fn)
	    {
			fn = fn.Replace("\\", "/");
			// Only the "Content/" form is checked, not the bare path that readContentFile tries
			// first.
			if (!fn.StartsWith("Content/"))
				fn = "Content/"+fn;
		    	
			// using accepts null here and disposes the stream when it exists.
			using (var s = openAssetFile(fn))
			{
				if (s != null)
			    	return true;
			}
			return false;
	    }
		static MemoryStream readGenericFile(string fn)
		{
			try
			{
				using (FileStream fs = new FileStream(fn, FileMode.Open, FileAccess.Read))
				{	
					long fileSize = fs.Length;
                    byte[] data = new byte[fileSize];
                    fs.Read(data, 0, (int)fileSize);
					
                    return new MemoryStream(data);
				}
			}
	    	catch
	    	{
	    		return null;
	    	}
		}
	    /// <summary>
	    /// Roaming files are plain local files.
	    /// </summary>
	    static public MemoryStream readRoamingFile(string fn)
	    {
	    	return readLocalFile(fn);
	    }
	    
	    static public bool writeRoamingFile(string fn, MemoryStream ms)
	    {
	    	return writeLocalFile(fn, ms);
	    }
	    /// <summary>
	    /// Example: "saves\\a.dat" becomes the personal folder path combined with "saves/a.dat".
	    /// </summary>
	    static string getLocalFileName(string fn)
	    {
	    	fn = fn.Replace("\\", "/");
	    	string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
	    	return System.IO.Path.Combine(path, fn);
	    }

	    static public MemoryStream readLocalFile(string fn)
	    {
	    	return readGenericFile(getLocalFileName(fn));
	    }
	    
	    static public bool writeLocalFile(string fn, MemoryStream ms)
	    {
	    	return writeGenericFile(getLocalFileName(fn), ms);
	    }

	    /// <summary>
	    /// True whenever the file opens for reading; any open failure counts as missing.
	    /// </summary>
	    static public bool localFileExists(string fn)
	    {
			fn = getLocalFileName(fn);
	    	try
	    	{
				using (var stream = new FileStream(fn, FileMode.Open, FileAccess.Read)) 
				{
		    		return (fn != null);
				}
	    	}
	    	catch
	    	{
	    		return false;
	    	}
	    }
	    static public bool eraseLocalFile(string fn)
	    {
			fn = getLocalFileName(fn);
	    	try
	    	{
	    		// File.Delete does not throw for a missing file, so a missing file still returns
	    		// true.
	    		File.Delete(fn);
	    		return true;
	    	}
	    	catch(Exception e)
	    	{
	    		cpp.unused(e);
	    		return false;
	    	}
	    }
	    static bool writeGenericFile(string fn, MemoryStream ms)
	    {
	    	try
	    	{
				// Written beside the file and then moved over it, so a failed write leaves the
				// old file whole; false tells the caller that nothing was saved.
				using (var stream = new FileStream(fn + ".tmp", FileMode.Create, FileAccess.Write)) 
				{
		    		// ToArray takes the whole buffer whatever ms.Position is.
		    		byte[] data = ms.ToArray();
		    		stream.Write(data, 0, (int)ms.Length);
		   		    stream.Close();
				}
				// The overwrite flag replaces an existing target file.
				File.Move(fn + ".tmp", fn, true);
				return true;
	    	}
	    	catch(Exception e)
	    	{
	    		cpp.unused(e);
	    		return false;
	    	}
	    }
	}
}
