/*
 * Rotates between registered ad providers in an order taken from a configuration string.
 * setupAdverts only stores that string, and update applies it later when provider changes are
 * allowed. Applying it reads KML headers: "adOrder" gives a comma-separated list of manager IDs,
 * and each other "ad…" header goes to the registered manager whose ID matches the header's third
 * character. update starts the first registered ID in the order. When that manager's update
 * reports false, update stops it, applies any pending setup and starts the next one. Calls into
 * managers are wrapped so their exceptions are swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Snippets
{
    using Microsoft.Xna.Framework;

    internal class AdvertManager3
    {
        /// <summary>
        /// Gates both applying pending setup and switching provider; while false, the current
        /// manager keeps running even when its update returns false.
        /// </summary>
        private bool canChangeProvider = true;
        public void setCanChangeProvider(bool canChange)
        {
            canChangeProvider = canChange;
        }
        public bool getCanChangeProvider()
        {
            return canChangeProvider;
        }
        /// <summary>
        /// currentManager indexes this list in registration order, with -1 for no running manager.
        /// </summary>
        List<IAdvertManager3> advertTypeList = new List<IAdvertManager3>();
        int currentManager = -1;
        /// <summary>
        /// Passed to startServingAds only when a manager starts, so a later setAdvertPosition
        /// reaches a running manager only at its next start.
        /// </summary>
        Rectangle advertRectangle;

        AdvertManagerConfiguration cfg;

        /// <summary>
        /// AdvertManagerConfiguration is a class, so the stored cfg is the caller's object, and the
        /// later write of advertString is visible to the caller.
        /// </summary>
        public AdvertManager3(
           ref AdvertManagerConfiguration _cfg
            )
        {
            // A null order makes update do nothing but try to apply pending setup.
            advertOrder = null;
            currentManager = -1;
            currentAdvertIndex = -1;

            cfg = _cfg;

        }

        public void setAdvertPosition(Rectangle rect)
        {
            advertRectangle = rect;
        }
        public void clearManagers()
        {
        }
        public static void showAdvertContainer(bool show)
        {
        }
        public void registerAdvertType(IAdvertManager3 adMan)
        {
            advertTypeList.Add(adMan);
        }

        bool temporallyStopped = false;
        public void temporallyStopAllAdverts()
        {
            temporallyStopped = true;
        }
        public void restartAllAdverts()
        {
            temporallyStopped = false;
        }
        public bool isTemporallyStopped()
        {
            return temporallyStopped;
        }


        string setupAdvertString = null;
        /// <summary>
        /// The string is applied from update, either before any order exists or when the current
        /// manager finishes and switching is allowed.
        /// </summary>
        public void setupAdverts(string advertString)
        {
            setupAdvertString = advertString;
        }
        private void delayedSetupAdverts()
        {
            KMLReader kml = new KMLReader();
            string header;
            string advertString = setupAdvertString;
            cfg.advertString = advertString;
            // Cleared before parsing, so startDelayedSetupAdvertsIfPossible won't run it again and
            // onlyOneAdvertProvider stops treating setup as pending.
            setupAdvertString = null;
            clearManagers();
            kml.setInputStream(
                new System.IO.MemoryStream(
                    System.Text.Encoding.UTF8.GetBytes(advertString)
                )
            );
            // Parsing ends at the first header read that does not return Ok.
            while (true)
            {
                KMLReaderStatus status = kml.readHeader(out header);
                if (status != KMLReaderStatus.Ok)
                    break;
                switch (header)
                {
                    // Matched before the default branch; otherwise "adOrder" would start with "ad"
                    // and be sent to manager "O". Example: value "A,B" gives advertOrder
                    // {"A","B"}.
                    case "adOrder":
                        {
                            advertOrder = kml.readString().Split(',');
                        }
                        break;
                    default:
                        {
                            if (header.StartsWith("ad"))
                            {
                                // Example: header "adB1" gives managerID "B", and that manager
                                // receives setConfiguration("adB1", value).
                                string managerID = header.Substring(2, 1);
                                passConfigurationToRegisteredAdvertManager(
                                    managerID, header, kml.readString());
                                break;
                            }
                            // Unrecognised entries are skipped so the reader moves on to the next
                            // header.
                            kml.skip();
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Only the first manager with a matching ID gets the entry; with no match the entry is
        /// dropped.
        /// </summary>
        void passConfigurationToRegisteredAdvertManager(string managerID, string key, string config)
        {
            foreach (IAdvertManager3 manager in advertTypeList)
            {
                if (manager.getManagerID() != managerID)
                    continue;
                manager.setConfiguration(key, config);
                break;
            }
        }

        bool startDelayedSetupAdvertsIfPossible()
        {
            if (!string.IsNullOrEmpty(setupAdvertString) && canChangeProvider)
            {
                delayedSetupAdverts();
                return true;
            }
            return false;
        }
        int getManagerIndex(string managerID)
        {
            for (int i = 0; i < advertTypeList.Count(); i++)
            {
                if (advertTypeList[i].getManagerID() == managerID)
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// A start that throws is ignored and the manager stays current, so the next update call
        /// tries its update.
        /// </summary>
        void startCurrentManager()
        {
            if (currentManager == -1)
                return;
            try
            {
                advertTypeList[currentManager].startServingAds(advertRectangle);
            }
            catch { }
        }
        void stopCurrentManager()
        {
            if (currentManager == -1)
                return;
            try
            {
                advertTypeList[currentManager].stopServingAds();
            }
            catch { }
        }
        /// <summary>
        /// An exception counts as false, so a throwing manager causes a switch when switching is
        /// allowed.
        /// </summary>
        bool updateCurrentManager()
        {
            if (currentManager == -1)
                return false;
            try
            {
                return advertTypeList[currentManager].update();
            }
            catch { }
            return false;
        }
        void drawCurrentManager()
        {
            if (currentManager == -1)
                return;
            try
            {
                advertTypeList[currentManager].draw();
            }
            catch { }
        }
        /// <summary>
        /// Reports false while setup is pending, and true when there is no order or it has at most
        /// one entry.
        /// </summary>
        bool onlyOneAdvertProvider()
        {
            if (!string.IsNullOrEmpty(setupAdvertString))
                return false;
            if (advertOrder == null)
                return true;
            return advertOrder.Length <= 1;
        }
        public void update(TordeNoTime kgt, bool noAdverts)
        {
            if (advertOrder == null || advertOrder.Count() <= 0)
            {
                startDelayedSetupAdvertsIfPossible();
                return;
            }
            if (noAdverts)
            {
                clearManagers();
                return;
            }
            try
            {
                // getNextValidManager can return -1 when no ID in the order is registered; update
                // then fails and the selection is retried on the next call.
                if (currentManager == -1 && advertTypeList.Count > 0 && canChangeProvider)
                {
                    currentManager = getNextValidManager();
                    startCurrentManager();
                }
                if (!updateCurrentManager())
                {
                    if (canChangeProvider)
                    {
                        stopCurrentManager();
                        startDelayedSetupAdvertsIfPossible();
                        // With only one registered ID in the order, the search wraps back to it,
                        // and the same manager is restarted.
                        currentManager = getNextValidManager();
                        startCurrentManager();
                    }
                }
            }
            catch { }
        }

        string[] advertOrder;
        int currentAdvertIndex;
        /// <summary>
        /// Tries each order entry at most once, starting after the last one used, and returns a
        /// list index rather than an order index. Example: order {"A","B","C"}, currentAdvertIndex
        /// 0, only C registered: B is not found, C is, and index 2 is kept for the next call.
        /// currentAdvertIndex survives a new order; if it is past the end, it wraps to 0.
        /// </summary>
        private int getNextValidManager()
        {
            for (int i = 0; i < advertOrder.Count(); i++)
            {
                currentAdvertIndex++;
                if (currentAdvertIndex >= advertOrder.Count())
                    currentAdvertIndex = 0;
                int res = getManagerIndex(advertOrder[currentAdvertIndex]);
                if (res != -1)
                    return res;
            }
            return -1;
        }
        public void draw(
            TordeNoTime gt, bool noAdverts)
        {
            if (currentManager != -1)
                drawCurrentManager();
        }
        public void cleanup()
        {
        }


    }

    /// <summary>
    /// Starts advertString at the default; applying setup overwrites it, while
    /// getDefaultAdvertString keeps the original. The parameterless constructor leaves both null.
    /// </summary>
    public class AdvertManagerConfiguration
    {
        readonly string defaultAdvertString;
        public string advertString;
        public AdvertManagerConfiguration()
        {
        }
        public AdvertManagerConfiguration(string _defaultAdvertString)
        {
            defaultAdvertString = _defaultAdvertString;
            advertString = defaultAdvertString;
        }
        public string getDefaultAdvertString()
        {
            return defaultAdvertString;
        }
    }
}
