/*
 * Saves and loads the game's config and progress through an encrypted roaming file, and the
 * network thread's pending messages through a plain local file. Saving is skipped until
 * g.loadPassed is true. Loading reads KML sections by category header and rebuilds each object,
 * falling back to defaults when a section can't be read.
 */
using System;
using Snippets;
using System.IO;

namespace TordeNo
{
	class GameStorage
	{
		public static void saveData()
		{
			if (!g.loadPassed)
				return;
			
			// Both properties go into one memory stream, which is then encrypted as a whole under
			// the file name before writing.
			MemoryStream mw = new MemoryStream();
			KMLWriter km = new KMLWriter( mw );
			km.writeSerializedProperty( "cfg",  g.cfg );
			km.writeSerializedProperty( "progress",  g.progress );
			FileIO.writeRoamingFile( "commonData.kml",
			                        MemoryStreamEncryption.getEncryptedMemoryStream( mw, "commonData.kml" ) );
		}
		
		public static void loadData()
		{
			MemoryStream ms = FileIO.readRoamingFile( "commonData.kml" );
			if (ms != null)
				ms = MemoryStreamEncryption.getDecryptedMemoryStream( ms, "commonData.kml" );
			// A missing file or a failed decryption resets only g.progress; g.cfg is left as it
			// was.
			if (ms == null)
			{
				g.progress = new GameProgress();
				return;
			}
			
			KMLReader kmlReader = new KMLReader( ms );
			string category;
			int nIncludes;
			// Reads one section header per pass and stops at the first status other than Ok.
			while (true)
			{
				KMLReaderStatus status = kmlReader.readHeader( 
				    out category, out nIncludes );
				if ( status == KMLReaderStatus.Error )
					break;
				else if ( status != KMLReaderStatus.Ok )
					break;
								
				switch ( category )
				{
				case "cfg":				
					// A section that doesn't deserialize to a GameConfig leaves a fresh default
					// rather than null.
					g.cfg = kmlReader.readSerializedProperty( typeof(GameConfig) ) as GameConfig;
					if (g.cfg == null)
						g.cfg = new GameConfig();
					break;
				case "progress":				
					g.progress = kmlReader.readSerializedProperty( typeof(GameProgress) ) as GameProgress ;
					if (g.progress == null)
						g.progress = new GameProgress();
					break;
				}
			}
		}
		
		public static void saveNetworkThreadData()
		{
			// Any exception while saving is sent to the debug log instead of being thrown to the
			// caller.
			KMLWriter kmlWriter = new KMLWriter();
			try
			{
				MemoryStream ms = new MemoryStream( );
				kmlWriter.setOutputStream( ms );
				TordeNo.Networking.NetThread.saveImportantMessages( kmlWriter );
				FileIO.writeLocalFile( "netData.kml", ms );
			}
			catch (Exception e)
			{
				Networking.NetSend.debugLog( 9, e.ToString(), "DEBUG_LOG" );
			}
		}
		
		public static void loadNetworkThreadData()
		{
			KMLReader kmlReader = new KMLReader();
			try
			{
				MemoryStream ms = FileIO.readLocalFile( "netData.kml" );
				// With no saved file, the network thread's messages are left untouched.
				if (ms == null)
					return;
				kmlReader.setInputStream( ms );
				TordeNo.Networking.NetThread.loadImportantMessages( kmlReader );
			}
			catch (Exception e)
			{
				//utilizan NetSend en lugar de log para que no se guarden los mensajes debug_log
				//como sent
				Networking.NetSend.debugLog( 9, e.ToString(), "DEBUG_LOG" );
			}
		}
	}}
