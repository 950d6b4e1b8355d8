/*
 * Handles in-app purchases and restores through the VoxelBusters Billing API and raises
 * OnApplyPurchase with each bought or restored product id. Product details are loaded lazily: the
 * first MakePurchase or RestoreCompletedTransactions call stores its handler (and, for a purchase,
 * the sku) and requests products. When that request returns, OnDidFinishProductsRequest caches the
 * products and calls the original method again. Results arrive through Billing events subscribed
 * in OnEnable. All operations share one stored OperationCompletedHandler, so a newer call replaces
 * the handler of one still in flight.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Debug = UnityEngine.Debug;

namespace Branovia.BitcoinDealer.Library.Common {
    public class PremPurchaseHelper : MonoBehaviour {
        /// <summary>
        /// Raised by ApplyPurchase with the product id of each purchased or restored transaction.
        /// </summary>
        public event ApplyPurchaseHandler OnApplyPurchase;

        /// <summary>
        /// Callback for purchase
        /// </summary>
        /// <param name="sku">Product id</param>
        public delegate void ApplyPurchaseHandler(string sku);

        /// <summary>
        /// Callback for complete purchase operation
        /// </summary>
        /// <param name="error">Error string if occurred</param>
        public delegate void OperationCompletedHandler(string error);

        /// <summary>
        /// Stays null until the first successful products request; while it is null, purchase and
        /// restore calls go through LoadProducts first.
        /// </summary>
        private BillingProduct[] _loadedProducts;

        /// <summary>
        /// Handler of the most recent purchase or restore call; every completion path reads this
        /// one field.
        /// </summary>
        private OperationCompletedHandler _operationCompletedHandler;

        /// <summary>
        /// Sku waiting for products to load. A non-null value tells OnDidFinishProductsRequest to
        /// resume a purchase instead of a restore.
        /// </summary>
        private string _processingSku;

        void Awake() {
            Debug.Log("[PurchaseController] Awake: ");
        }

        void OnEnable() {
            Billing.DidFinishRequestForBillingProductsEvent += OnDidFinishProductsRequest;
            Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
            Billing.DidFinishRestoringPurchasesEvent += OnDidFinishRestoringPurchases;
        }

        void OnDisable() {
            Billing.DidFinishRequestForBillingProductsEvent -= OnDidFinishProductsRequest;
            Billing.DidFinishProductPurchaseEvent -= OnDidFinishTransaction;
            Billing.DidFinishRestoringPurchasesEvent -= OnDidFinishRestoringPurchases;
        }

        /// <summary>
        /// Equest for load all registered products
        /// </summary>
        private void LoadProducts() {
            // When billing is unavailable no request is sent, so no products event follows.
            if (NPBinding.Billing.IsAvailable()) {
                Debug.Log("[PurchaseController] LoadProducts: c=" + NPSettings.Billing.Products.Length);
                NPBinding.Billing.RequestForBillingProducts(NPSettings.Billing.Products);
            }
        }

        /// <summary>
        /// Requests your app store to restore previously completed transactions. Do not use this method
        ///  on a regular basis. Use it only when you need to restore transactions.
        /// </summary>
        public void RestoreCompletedTransactions(OperationCompletedHandler completeHandler) {
            // Unavailable billing is reported straight to the given handler, which is not stored.
            if (!NPBinding.Billing.IsAvailable()) {
                completeHandler.Invoke("Billing is not available.");
                return;
            }
            _operationCompletedHandler = completeHandler;
            // On the first call products are loaded, and the products callback calls this method
            // again with the stored handler, which then reaches RestorePurchases.
            if (_loadedProducts == null) {
                LoadProducts();
            }
            else {
                NPBinding.Billing.RestorePurchases();
            }
        }

        /// <summary>
        /// Want to purchase registered product.
        /// </summary>
        /// <param name="sku">Product identifier</param>
        /// <param name="completeHandler">Complete handler</param>
        public void MakePurchase(string sku, OperationCompletedHandler completeHandler) {
            Debug.Log("[PurchaseController] MakePurchase: " + sku);
            if (!NPBinding.Billing.IsAvailable()) {
                completeHandler.Invoke("Billing is not available.");
            }
            else {
                _operationCompletedHandler = completeHandler;
                if (_loadedProducts == null) {
                    _processingSku = sku;
                    LoadProducts();
                }
                else {
                    // Matches the sku against the cached product identifiers; an unknown sku
                    // throws instead of calling the handler.
                    BillingProduct product = _loadedProducts.FirstOrDefault(tmpProduct => sku.Equals(tmpProduct.ProductIdentifier));
                    if (product == null) {
                        throw new System.SystemException("No BillingProduct found for Purchase '" + sku + "'.");
                    }
                    Debug.Log("[PurchaseController] MakePurchase: " + product);
                    // An owned product is not bought again and the handler gets a message string.
                    // A real purchase reports later through OnDidFinishTransaction.
                    if (!NPBinding.Billing.IsProductPurchased(product)) {
                        NPBinding.Billing.BuyProduct(product);
                    }
                    else {
                        completeHandler.Invoke("Already purchased.");
                    }
                }
            }
        }

        /// <summary>
        /// Invoked when products request is completed.
        /// </summary>
        /// <param name="regProducts">An array of registered product</param>
        /// <param name="error">An error string if error occurred</param>
        private void OnDidFinishProductsRequest(BillingProduct[] regProducts, string error) {
            Debug.Log("[PurchaseController] OnDidFinishProductsRequest: succcess=" + (error == null) + "; error='" + error + "'; count=" + (regProducts != null ? regProducts.Length : 0));
            // A failed or empty request clears the pending sku and hands the error to the handler;
            // the error is null when only regProducts was null.
            if (error != null || regProducts == null) {
                _processingSku = null;
                if (_operationCompletedHandler != null) {
                    _operationCompletedHandler.Invoke(error);
                }
            }
            else {
                // cache products
                foreach (BillingProduct product in regProducts) {
                    Debug.Log("[PurchaseController] OnDidFinishProductsRequest product: " + product);
                }
                // The products must be cached before the re-entry below; with _loadedProducts
                // still null, the re-entered call would request products again.
                _loadedProducts = regProducts;
                if (_processingSku == null) {
                    RestoreCompletedTransactions(_operationCompletedHandler);
                }
                else {
                    // The sku is cleared after the call returns, because MakePurchase does not
                    // reset it on this path.
                    MakePurchase(_processingSku, _operationCompletedHandler);
                    _processingSku = null;
                }
            }
        }

        /// <summary>
        /// This method is invoked when a purchase is completed(Success/Fail).
        /// </summary>
        /// <param name="transaction">Transaction information. Can be null if error occurred</param>
        private void OnDidFinishTransaction(BillingTransaction transaction) {
            Debug.Log("[PurchaseController] OnDidFinishTransaction: " + transaction);
            if (transaction != null) {
                // A transaction not yet in the SUCCESS verification state is only marked SUCCESS
                // here. Applying and completing happen only for a transaction that is already
                // verified and PURCHASED.
                if (transaction.VerificationState != eBillingTransactionVerificationState.SUCCESS) {
                    transaction.OnCustomVerificationFinished(eBillingTransactionVerificationState.SUCCESS);
                }
                else {
                    if (transaction.TransactionState == eBillingTransactionState.PURCHASED) {
                        ApplyPurchase(transaction);
                        if (_operationCompletedHandler != null) {
                            // Passes transaction.Error, which can be null on success.
                            _operationCompletedHandler.Invoke(transaction.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Invoked when restore purchase process is completed.
        /// </summary>
        /// <param name="transactions">An array of transactions.</param>
        /// <param name="error">An error string if error occurred.</param>
        private void OnDidFinishRestoringPurchases(BillingTransaction[] transactions, string error) {
            Debug.Log("[PurchaseController] OnDidFinishRestoringPurchases: count = " + transactions.Length + "; sucess = " + (error == null) + "; " + error);
            // Several transactions can share a product id, and the list applies each id once; e.g.
            // two restored transactions of the same sku raise OnApplyPurchase one time.
            if (error == null) {
                List<string> list = new List<string>();
                foreach (BillingTransaction transaction in transactions) {
                    if (!list.Contains(transaction.ProductIdentifier)) {
                        Debug.Log("[PurchaseController] OnDidFinishRestoringPurchases transaction: " + transaction);
                        ApplyPurchase(transaction);
                        list.Add(transaction.ProductIdentifier);
                    }
                }
            }
            // Called on both success and failure, with error null on success.
            if (_operationCompletedHandler != null) {
                _operationCompletedHandler.Invoke(error);
            }
        }

        /// <summary>
        /// Invoke premium purchase
        /// </summary>
        /// <param name="transaction">Transaction data</param>
        private void ApplyPurchase(BillingTransaction transaction) {
            Debug.Log("[PurchaseController] ApplyPurchase: " + transaction.TransactionIdentifier);
            OnApplyPurchase(transaction.ProductIdentifier);
        }
    }
}
