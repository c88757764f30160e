using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using SystemIO = System.IO;

namespace Snippets
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Input.Touch;
    using Microsoft.Xna.Framework.Media;
    using Microsoft.Xna.Framework.Storage;
    using System.Collections.Generic;
    using System.Diagnostics;
    using TordeNo;

    /// <summary>
    /// Funcions per a enviar informes de crash
    /// </summary>
    static class CrashReportHelper
    {
        /// <summary>
        /// Cal crida'r-l quan es fa l'inici del thread
        /// </summary>
        public static void initialize()
        {
            // Subscribing again adds a second handler, so each crash would be reported and saved
            // twice.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        /// <summary>
        /// Cridat quan no hi ha manera de capturar una excepció.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception; the cast then yields null and only the
            // message line is sent.
            Exception ex = e.ExceptionObject as Exception;
            reportUnhandledException(ex);
            // The report is sent before saving, so a failure while saving cannot stop the report.
            TordeNo.g.mainFSM.saveGameStatus();
        }

        /// <summary>
        /// Envia un informe de crash al servidor
        /// </summary>
        /// <param name="e"></param>
        public static void reportUnhandledException(Exception e, string message = "")
        {
            // Properties are written to memory first so the whole report can be sent as one
            // string.
            MemoryStream ds = new MemoryStream();
            KMLWriter w = new KMLWriter(ds);

            w.writeProperty("versio", TordeNo.g.packageVersion);
            w.writeProperty("hw", PlatformInfo.getPlatform().ToString());
            w.writeProperty("uid", TordeNo.g.cfg.onlineID);
            w.writeProperty("timestamp", ServerTime.getServerTimeAsSQLString());
            w.writeProperty("customAppString", TordeNo.MainFSM.getCrashAppString());
            // Whole seconds from integer division: 12345 ms gives 12.
            w.writeProperty("secondsRunning", TordeNo.g.tordeNoTime.totalMilis / 1000);
            w.writeProperty("man", PlatformInfo.getPhoneManufacturer());
            w.writeProperty("dev", PlatformInfo.getPhoneModel());
            w.writeProperty("os", PlatformInfo.getOSVersion());

            // The caller's message always comes first, followed by a newline, even when it is
            // empty.
            string stackTrace = message + "\n";
            stackTrace += getStackTrace(e);

            // msg.Length max value is 20000
            if (stackTrace.Length > 20000)
            {
                // Keeps 19999 characters, one fewer than the limit checked above.
                stackTrace = stackTrace.Substring(0, 19999);
            }

            w.writeBinaryProperty("stackTrace", System.Text.Encoding.UTF8.GetBytes(stackTrace));

            byte[] bt = ds.ToArray();

            // The written bytes are read back as UTF-8 text; the binary stack trace has to survive
            // that conversion.
            String s = System.Text.Encoding.UTF8.GetString(bt, 0, bt.Length);

            // Once loading has passed, the crash goes out over the game's network layer and
            // returns at once, with no pause.
            if(TordeNo.g.loadPassed)
            {
                TordeNo.Networking.NetSend.logCrash(s);
                return;
            }
            else
            {
                // Before loading has passed, the report goes to the tracker instead.
                TordeNo.g.mivenorTracker.track(s);
            }
            // Only the tracker path waits three seconds, giving the report time to leave before
            // the process ends.
            cpp.sleep(3000);
        }

        /// <summary>
        /// Retorna el text amb el stack trace.
        /// </summary>
        /// <param name="e">Excepció amb la traça</param>
        /// <returns>Stack trace com una sola cadena</returns>
        public static string getStackTrace(Exception e)
        {
            // A null exception gives an empty string, so the report holds only the caller's
            // message.
            string msg = "";

            // add message to stack trace
            if (e != null)
            {
                msg += e.Message + "\r\n";
            }

            // add Stack trace
            if (e != null)
            {
                msg += e.StackTrace;
            }

            return msg;
        }

        /// <summary>
        /// Retorna el text amb el stack trace.
        /// </summary>
        /// <param name="e">Excepció amb la traça o null per a donar la traça des del punt on està</param>
        /// <returns>Stack trace com una sola cadena</returns>
        private static string getStackTraceFromExceptionOrCurrentLocation(Exception e)
        {
            string msg = "";
            string stackLine = "";
            System.Diagnostics.StackTrace stackTrace;

            // Get stack trace for the exception or the current location
            if (e == null)
            {
                // Skipping one frame leaves this method out of the trace.
                stackTrace = new System.Diagnostics.StackTrace(1);
            }
            else
            {
                stackTrace = new StackTrace(e);
            }

            foreach (StackFrame sf in stackTrace.GetFrames())
            {
                // Frames whose method has no ReflectedType would make this line throw.
                stackLine = "at " + sf.GetMethod().Module.Name + "." + sf.GetMethod().ReflectedType.Name + "." + sf.GetMethod().Name;
                if (sf.GetILOffset() != System.Diagnostics.StackFrame.OFFSET_UNKNOWN)
                {
                    // The IL offset is written in hex, for example 26 becomes "(0x1a)".
                    stackLine += "  (0x" + sf.GetILOffset().ToString("x") + ")";
                }

                msg += stackLine + "\r\n";
            }

            return msg;
        }
    }
}
