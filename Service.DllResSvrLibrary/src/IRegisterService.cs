using System;
using System.Collections.Generic;
using Service.DllResSvrLibrary.Model;

namespace Service.DllResSvrLibrary
{
    /// <summary>
    /// The licence client: activation and binding through the licence server, the orders and
    /// products it granted, and the free-use counters of upgrading the OS and cleaning.
    /// </summary>
    public interface IRegisterService
    {
        /// <summary>
        /// Raised when the server or the client refuses a request, or the server cannot be reached
        /// (then Result is empty).
        /// </summary>
        event Action<VerifyResult> ErrorEvent;

        /// <summary>
        /// The products of the order behind email and code; empty when refused.
        /// </summary>
        List<OrderInfo> ActivateFeature(string email, string code);

        /// <summary>
        /// Binds the given products to this computer and keeps what the server granted; empty when
        /// refused.
        /// </summary>
        List<ProductConifginfo> BindFeature(string email, string code, ref List<int> productIds);

        /// <summary>
        /// Asks the server again for every order in the store.
        /// </summary>
        void SyncRegisterInfo();

        /// <summary>
        /// Asks the server again for the order just activated.
        /// </summary>
        void SyncSingleOrder(List<OrderInfo> orders, string email, string code);

        List<OrderInfomation> GetAllOrderInfo();

        List<CurrentExpiredFeature> GetAllProduct();

        /// <summary>
        /// Removes the order with this code from the store; returns the number of entries removed.
        /// </summary>
        int RemoveOrderInfo(string orderId);

        /// <summary>
        /// Lists featureCode again under the stored product productId.
        /// </summary>
        void AddRemoveFeature(int productId, string featureCode);

        /// <summary>
        /// The used free times of (upgrading the OS, cleaning).
        /// </summary>
        (int, int) ReadUsedTimes();

        /// <summary>
        /// Sets the used free times of "upgradeos" or "clean".
        /// </summary>
        void UpdateUsedTimes(string key, int times);
    }
}
