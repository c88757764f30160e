/*
 * Wraps the Play billing service for in-app products. initialize connects, and on success requests
 * product details and the purchased SKUs, whose replies fill inAppList and purchasedItems from
 * task continuations. setProductListIDs must run before initialize, since it throws afterwards and
 * supplies the IDs the detail request asks for. Callers then check purchases, start a purchase, or
 * count products named base.0, base.1 and so on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using play.billing.v3;
using TordeNo;

namespace Snippets
{
    public delegate void InAppErrorMessageCallback(string msg);
    public delegate void InAppPurchasesRefreshedCallback();
    

    //-----------------------------------------
    // - Clase InAppInfo
    //-----------------------------------------
    public class InAppInfo
    {
        public string formattedPrice;
        public string productID;
        public string name;
    }
    
    //-----------------------------------------
    // - Clase InAppWrapper
    //-----------------------------------------
    public class InAppWrapper : IPlayListener
    {
        public bool isAvailable;
        BillingService m_service;
        InAppPurchasesRefreshedCallback inAppRefresh;
        InAppErrorMessageCallback logCallback;
        bool isInitialized;
        bool logErrors;
        bool logAll;
        int m_requestId;
        //---------------------------------------------------
        public void initialize(InAppErrorMessageCallback _errorCallback, InAppPurchasesRefreshedCallback _inAppRefresh, bool logErrors, bool logAll)
        {
            // Set before the try, so isAvailable stays true even when building the service throws,
            // while isInitialized stays false.
            isAvailable = true;
            this.logErrors = logErrors;
            this.logAll = logAll;

            // logAll implies logErrors; only logAll decides here whether a caught exception is
            // sent as a crash report.
            if (logAll) this.logErrors = true;

            this.inAppRefresh = _inAppRefresh;
            this.logCallback = _errorCallback;
            try
            {
                Security.ExpectSignature = true;
                m_service = new BillingService(TordeNo.g.activity, this, TordeNo.g.androidApplicationKey);
                requestProductDataFromGooglePlay();
                this.isInitialized = true;
            }
            catch (Exception e)
            {
                if (logAll) CrashReportHelper.reportUnhandledException(e);
            }

        }
        //---------------------------------------------------
        public void setProductListIDs(List<string> prodList)
        {
            // Rejects changes once initialize has succeeded, because initialize has already
            // started the requests that read this list.
            if(isInitialized)
            {
                throw new Exception("setProductListIDs must be called before initialization!");
            }
            this.productListIDs = new List<string>();
            foreach (string s in prodList)
            {
                // IDs are stored lowercased, e.g. "Coins.0" becomes "coins.0", so
                // getFirstAvailableOf only matches lowercase base names.
                this.productListIDs.Add(s.ToLower());
            }
        }
        //---------------------------------------------------
        List<string> productListIDs;
        List<string> purchasedItems = new List<string>();
        List<string> llistaComprats = new List<string>();
        
        public void setComprats(List<string> llistaComprats)
        {
            // Null becomes an empty list; otherwise the caller's list is kept by reference, not
            // copied, and getLlistaComprats returns that same instance.
            if (llistaComprats == null)
                this.llistaComprats = new List<string>();
            else this.llistaComprats = llistaComprats;
        }
        
        public List<string> getLlistaComprats()
        {
            return this.llistaComprats;
        }
        
        public void Connected()
        {
            g.log("InAppConnected");
        }

        public void Disconnected()
        {
            g.log("InAppDisconnected");
        }
        //---------------------------------------------------
        void retrieveInAppInfo()
        {
            // m_service is null when initialize failed before the service was built; then nothing
            // is requested.
            if (m_service == null) return;

            g.log("retrieveInAppInfo");
            try
            {
                // Each request takes a new id from m_requestId. The reply replaces inAppList with
                // a freshly built list, so inAppList stays null until the first reply arrives.
                m_service.SendRequest(new GetSkuDetails("inapp", m_requestId++, productListIDs))
                    .ContinueWith(t =>
                    {
                        List<InAppInfo> ll = new List<InAppInfo>();
                        InAppInfo ia;
                        foreach (SkuDetail prod in t.Result.Details)
                        {   
                            ia = new InAppInfo();
                            ia.name = prod.Title;
                            ia.formattedPrice = prod.Price;
                            ia.productID = prod.Sku;
                            ll.Add(ia);
                            g.log("Found " + ia.productID);
                        }
                        inAppList = ll;
                    });
                // purchasedItems is cleared and refilled in place by this continuation, after the
                // reply arrives rather than before this method returns.
                m_service.SendRequest(new GetPurchases("inapp", m_requestId++))
                    .ContinueWith(t =>
                    {
                        purchasedItems.Clear();
                        foreach (Purchase p in t.Result.PurchasedItems)
                        {
                            this.purchasedItems.Add(p.Sku);
                            g.log("This is purchased: " + p.Sku);
                        }
                    });
            }
            catch(Exception e)
            {
                // Only exceptions thrown while sending are caught here; failures inside the
                // continuations stay on their tasks.
                if(logAll) CrashReportHelper.reportUnhandledException(e);
            }
        }
        //---------------------------------------------------
        private void requestProductDataFromGooglePlay()
        {
            // Connect completes with a bool; only true leads to the detail and purchase requests,
            // and false leaves both lists as they were.
            m_service.Connect().ContinueWith(t =>
            {
                if (t.Result)
                {
                    this.refreshPurchasedItems();
                }
            });
        }
        //---------------------------------------------------
        public void refreshPurchasedItems()
        {
            // retrieveInAppInfo only starts the requests, so inAppRefresh runs before the replies
            // arrive and may see the previous lists.
            retrieveInAppInfo();
            if (inAppRefresh != null)
                inAppRefresh();
        }
        //---------------------------------------------------
        public bool isPurchased(string productName)
        {
            if (!isAvailable)
                return false;
            // Exact, case-sensitive match against the SKUs from the last purchases reply.
            return this.purchasedItems.Contains(productName);
        }
        //---------------------------------------------------
        public string purchaseProduct(string productName) 
        {
            if (!isAvailable)
                return "";
            // Only products already returned in the detail reply can be bought; unknown IDs or a
            // null inAppList do nothing. Every path returns an empty string.
            InAppInfo iap = getInAppByID(productName);
            if (iap != null)
            {
                Buy b = new Buy(productName, m_requestId++, "inapp", "");
                g.log("Trying to purchase " + productName);
                m_service.SendRequest(b)
                .ContinueWith(t =>
                {
                    // Controlador UI - EN GENERAL
                    g.activity.RunOnUiThread(() =>
                    {
                        if (t.Result.Success)
                        {
                            g.log("Purchased " + productName);
                        }
                        else
                        {
                            g.log("Error purchasing " + productName);
                            g.log(t.Result.Message);
                        }
                    });
                    // The result is logged on the UI thread, while the refresh runs in this
                    // continuation after success or failure alike, without waiting for the log.
                    this.refreshPurchasedItems();
                });
            }
            return "";
        }
        //---------------------------------------------------
        List<InAppInfo> inAppList;
        public List<InAppInfo> getInAppPurchaseList()
        {
            return inAppList;
        }
        //---------------------------------------------------
        public InAppInfo getInAppByID(string id)
        {
            // Linear scan; returns null while details have not arrived or when no productID
            // matches exactly.
            if(inAppList==null) 
                return null;
            for(int k=0;k<inAppList.Count;k++)
                if(inAppList[k].productID == id)
                    return inAppList[k];
            return null; 
        }
        //---------------------------------------------------
        public int countPurchasedItemsStartingWith(string start)
        {
            // Counts consecutive purchased names from index 0: with start "coins" and coins.0,
            // coins.1 purchased but not coins.2, the result is 2 even if coins.3 is purchased.
            // Indices stop at 98, so the maximum is 99.
            int i;
            for(i=0;i<99;i++)
            {
                string pname = string.Format("{0}.{1}", start, i);
                if (!isPurchased(pname))
                    return (i);
            }
            return i;
        }
        //---------------------------------------------------
        public int countAvailableItemsStartingWith(string start)
        {
            // Counts known products whose ID begins with start, in any order, so "coins" also
            // matches "coinsx.0"; zero while details are missing.
            int i = 0;
            List<InAppInfo> als = getInAppPurchaseList();
            if (als == null)
                return i;
            foreach (var a in als)
            {
                if (a.productID.StartsWith(start))
                    i++;
            }
            return i;
        }
        //---------------------------------------------------
        public string getFirstAvailableOf(string baseText)
        {
            // Returns the lowest base.N, N from 0 to 98, that is not purchased but is in
            // productListIDs, or null; productListIDs must already be set, since it is read
            // whenever a name is not purchased.
            for(int i=0;i<99;i++)
            {
                string pname = string.Format("{0}.{1}", baseText, i);
                if (!isPurchased(pname) && productListIDs.Contains(pname))
                    return pname;
            }
            return null;
        }
        //---------------------------------------------------
        public bool isInAppAvailable(string baseText)
        {
            string fao = this.getFirstAvailableOf(baseText);
            if (fao == null) return false;
            return true;
        }
    }
}
