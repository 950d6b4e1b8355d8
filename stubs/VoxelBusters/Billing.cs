// Stand-in for the native plug-in's billing: always available, its products are NPSettings.Billing.Products,
// and the store answers unpaid (a failed transaction with an error text, nothing purchased, nothing to restore).
// Only test code sets PaidForTests: then purchases succeed and, unless consumable (used up at once, as stores
// do), stay purchased and restorable until EngineHost.Reset().
// Every answer comes as a static event on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eBillingTransactionState
    {
        PURCHASED,
        FAILED
    }

    public enum eBillingTransactionVerificationState
    {
        NOTCHECKED,
        SUCCESS
    }

    public class BillingProduct
    {
        public BillingProduct(string productIdentifier, bool isConsumable = false)
        {
            ProductIdentifier = productIdentifier;
            IsConsumable = isConsumable;
        }

        public string ProductIdentifier { get; private set; }

        public bool IsConsumable { get; private set; }
    }

    public class BillingTransaction
    {
        internal BillingTransaction(string productIdentifier, eBillingTransactionState state,
            eBillingTransactionVerificationState verificationState, string error)
        {
            ProductIdentifier = productIdentifier;
            TransactionIdentifier = Guid.NewGuid().ToString("N");
            TransactionState = state;
            VerificationState = verificationState;
            Error = error;
        }

        public string ProductIdentifier { get; private set; }

        public string TransactionIdentifier { get; private set; }

        public eBillingTransactionState TransactionState { get; private set; }

        public eBillingTransactionVerificationState VerificationState { get; private set; }

        public string Error { get; private set; }

        // The app's own verification result: the purchase event is raised again with it on a later frame.
        public void OnCustomVerificationFinished(eBillingTransactionVerificationState state)
        {
            VerificationState = state;
            Billing.RaisePurchaseFinished(this);
        }
    }

    public class Billing
    {
        public static bool PaidForTests;

        private static readonly HashSet<string> _purchased = new HashSet<string>();

        public static event Action<BillingProduct[], string> DidFinishRequestForBillingProductsEvent;

        public static event Action<BillingTransaction> DidFinishProductPurchaseEvent;

        public static event Action<BillingTransaction[], string> DidFinishRestoringPurchasesEvent;

        public bool IsAvailable()
        {
            return true;
        }

        /// <summary>
        /// The products argument is ignored and the answer is always the NPSettings list, whereas
        /// the plug-in asks the store about the products it is given.
        /// </summary>
        public void RequestForBillingProducts(BillingProduct[] products)
        {
            BillingProduct[] storeProducts = NPSettings.Billing.Products;
            EngineHost.RunLater(() => DidFinishRequestForBillingProductsEvent?.Invoke(storeProducts, null));
        }

        public bool IsProductPurchased(BillingProduct product)
        {
            return PaidForTests && _purchased.Contains(product.ProductIdentifier);
        }

        public void BuyProduct(BillingProduct product)
        {
            BillingTransaction transaction;
            if (PaidForTests)
            {
                if (!product.IsConsumable)
                {
                    _purchased.Add(product.ProductIdentifier);
                }
                transaction = new BillingTransaction(product.ProductIdentifier, eBillingTransactionState.PURCHASED,
                    eBillingTransactionVerificationState.NOTCHECKED, null);
            }
            else
            {
                transaction = new BillingTransaction(product.ProductIdentifier, eBillingTransactionState.FAILED,
                    eBillingTransactionVerificationState.NOTCHECKED, "The payment was not completed.");
            }
            RaisePurchaseFinished(transaction);
        }

        public void RestorePurchases()
        {
            BillingTransaction[] transactions = (PaidForTests ? _purchased.ToArray() : new string[0])
                .Select(id => new BillingTransaction(id, eBillingTransactionState.PURCHASED,
                    eBillingTransactionVerificationState.SUCCESS, null))
                .ToArray();
            EngineHost.RunLater(() => DidFinishRestoringPurchasesEvent?.Invoke(transactions, null));
        }

        internal static void RaisePurchaseFinished(BillingTransaction transaction)
        {
            EngineHost.RunLater(() => DidFinishProductPurchaseEvent?.Invoke(transaction));
        }

        internal static void Reset()
        {
            DidFinishRequestForBillingProductsEvent = null;
            DidFinishProductPurchaseEvent = null;
            DidFinishRestoringPurchasesEvent = null;
            _purchased.Clear();
            PaidForTests = false;
        }
    }
}
