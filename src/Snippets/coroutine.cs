/*
 * Wraps an iterator so the caller can run it one step at a time, each step running code up to the
 * next yield; a thrown exception is reported and ends the coroutine.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using Ionic.Zlib;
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
    using TordeNo;

    class Coroutine
    {
        IEnumerator<object> coroutine;

        public Coroutine(IEnumerable<object> _coroutine)
        {
            // The enumerator is taken once here, so one Coroutine runs its sequence a single time.
            coroutine = _coroutine.GetEnumerator();
        }

        /// <summary>
        /// Executa una passa de la corutina
        /// </summary>
        /// <returns>Retorna cert si encara hi ha feina, false si ja s'ha acabat</returns>
        public bool executeStep()
        {
            try
            {
                // Yielded values are never read; only whether another step remains matters.
                return coroutine.MoveNext();
            }
            catch (Exception e)
            {
                MainFSM.reportUnhandledException(e);
                return false;
            }
        }
    }
}
