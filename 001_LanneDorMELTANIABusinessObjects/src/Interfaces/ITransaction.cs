/*
 * Declares the transaction contract: lookups of companies, users, clients, brands, products, banks
 * and vessels, then read, calculate, save and delete operations for orders with shipments,
 * invoices, forwards with items, borrowings, remittance payments, utilisations, cancellations and
 * EEFC outstandings. Grid-style reads take a TableRequest, while list reads take Guid and enum
 * filters. Every delete returns a bool, some wrapped in a Task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects.Interfaces
{
    public interface ITransaction
    {
        List<Company> GetCompanyList();
        List<User> GetUsers();

        #region Clients

        List<Client> GetClients(Guid companyGuid, ClientType clientType);

        #endregion

        #region Brand

        List<Brand> GetBrands(Guid companyGuid);

        #endregion

        #region Product

        List<Product> GetProductsByCompanyId(Guid companyGuid);
        List<Product> GetProductsByBrandId(Guid brandGuid);

        #endregion

        #region Bank

        List<Bank> GetBanks(Guid companyGuid);

        #endregion

        #region Vessel

        List<Vessel> GetVessels(Guid companyGuid);

        #endregion

        #region Order

        List<Order> GetOrders(TableRequest request);
        /// <summary>
        /// Every filter defaults to null, so the method can be called with no arguments, and it
        /// returns a list even when an orderGuid is given.
        /// </summary>
        Task<List<Order>> GetOrderList(Guid? companyGuid = null, ContractType? type = null, DTable? refType = null, Guid? orderGuid = null);
        List<RemittancePayment> GetEEFCList(Guid companyGuid, Guid remittancePaymentGuid);
        Order GetOrderById(Guid orderGuid);
        /// <summary>
        /// Takes a TransactionType as well as the order Guid, unlike the invoice, forward and
        /// borrowing calc methods, which take only a Guid.
        /// </summary>
        Task<Order> GetOrderCalc(Guid orderGuid, TransactionType referenceType);
        Task<Order> SaveOrder(Order model);
        /// <summary>
        /// orderId is a nullable long rather than a Guid, and it defaults to null when omitted.
        /// </summary>
        Task SaveShipments(List<Shipment> shipments, long? orderId = null);
        bool DeleteOrder(Guid orderGuid);

        #region Shipments

        Task<List<Shipment>> GetShipmentList(Guid orderGuid);
        Task<bool> DeleteShipment(Guid shipmentGuid);

        #endregion

        #endregion

        #region Invoice

        Task<List<Invoice>> GetInvoices(TableRequest request);
        /// <summary>
        /// contractType is required here, unlike in GetOrderList and GetForwardList; only
        /// invoiceGuid may be left out.
        /// </summary>
        Task<List<Invoice>> GetInvoiceList(Guid companyGuid,ContractType contractType, Guid? invoiceGuid = null);
        Task<Invoice> GetInvoiceById(Guid invoiceGuid);
        Task<Invoice> GetInvoiceCalc(Guid invoiceGuid);
        Task<Invoice> SaveInvoice(Invoice model);
        Task<bool> DeleteInvoice(Guid invoiceGuid);

        #endregion

        #region Deal

        List<Forward> GetForwards(ForwardType? forwardType, TableRequest request);
        Task<List<Forward>> GetForwardList(Guid? companyGuid = null, ContractType? contractType = null, Guid? refGuid = null, DTable? refType = null, Guid? forwardGuid = null);
        /// <summary>
        /// companyGuid and orderGuid are nullable but have no default, so callers must pass them
        /// even as null; the other two filters default to null.
        /// </summary>
        Task<List<ForwardItem>> GetForwardItemList(Guid? companyGuid, Guid? orderGuid,
            ContractType? contractType = null, Guid? forwardItemGuid = null);
        Task<List<Forward>> GetForwardOutstandingList(Guid? companyGuid = null, ContractType? contractType = null, int? currencyId = null);
        Forward GetForwardById(Guid forwardGuid);
        Task<Forward> GetForwardCalc(Guid forwardGuid);
        Task<Forward> SaveForward(Forward model);
        /// <summary>
        /// forwardEntity defaults to null, so items can be saved without passing it.
        /// </summary>
        Task SaveForwardItems(List<ForwardItem> forwardItems, ForwardEntity forwardEntity = null);
        bool DeleteForward(Guid forwardGuid);

        #region ForwardItem

        Task<bool> DeleteForwardItem(Guid forwardItemGuid);
        Task<List<ForwardItem>> GetForwardItems(Guid forwardGuid);

        #endregion

        #endregion

        #region Borrowing

        List<Borrowing> GetBorrowings(TableRequest request);
        /// <summary>
        /// All six filters, including a date, default to null.
        /// </summary>
        Task<List<Borrowing>> GetBorrowingList(Guid? companyGuid = null, ContractType? contractType = null, Guid? orderGuid = null, TransactionType? category = null, Guid? borrowingGuid = null, DateTime? date = null);
        /// <summary>
        /// Takes a category and a transferCategory, both of type TransactionType and both optional,
        /// and returns synchronously, unlike GetBorrowingList.
        /// </summary>
        List<Borrowing> GetBorrowingListForOutstanding(Guid? companyGuid = null, TransactionType? category = null, TransactionType? transferCategory = null,
            Guid? borrowingGuid = null);
        Borrowing GetBorrowingById(Guid borrowingGuid);
        Task<Borrowing> GetBorrowingCalc(Guid borrowingGuid);
        Task<Borrowing> GetBorrowingTransferOutstanding(Guid borrowingGuid);
        /// <summary>
        /// Returns the Borrowing synchronously, unlike SaveOrder, SaveInvoice and SaveForward,
        /// which return a Task.
        /// </summary>
        Borrowing SaveBorrowing(Borrowing model);
        bool DeleteBorrowing(Guid borrowingGuid);

        #endregion

        #region Remittance Payments

        /// <summary>
        /// Needs the referencing record's Guid, its DTable type and a TransactionType, and none of
        /// them is optional.
        /// </summary>
        List<RemittancePayment> GetRemittancePayments(Guid refGuid, DTable refType, TransactionType referenceType);
        Task<List<RemittancePayment>> GetAdvanceRemittancePayments(Guid orderGuid, Guid linkRemittancePaymentGuid);
        Task<List<RemittancePayment>> GetEEFCRemittancePayments(TableRequest request);
        List<RemittancePayment> GetRemittancePaymentsByBorrowingId(Guid borrowingGuid);
        RemittancePayment GetRemittancePaymentById(Guid remittancePaymentGuid);
        /// <summary>
        /// linkBorrowingId is a nullable long that defaults to null, the same key style as orderId
        /// in SaveShipments.
        /// </summary>
        RemittancePayment SaveRemittancePayment(RemittancePayment model, long? linkBorrowingId = null);
        bool DeleteRemittancePayment(Guid remittancePaymentGuid);

        #endregion

        #region Utilisation 

        List<Utilisation> GetUtilisations(Guid forwardGuid);
        Utilisation GetUtilisationById(Guid utilisationGuid);
        Utilisation SaveUtilisation(Utilisation model);
        bool DeleteUtilisation(Guid utilisationGuid);

        #endregion

        #region Cancellation

        Task<List<Cancellation>> GetCancellations(Guid forwardGuid);
        Cancellation GetCancellationById(Guid cancellationGuid);
        Cancellation SaveCancellation(Cancellation model);
        bool DeleteCancellation(Guid cancellationGuid);

        #endregion

        #region EEFC Outstanding

        Task<List<RemittancePayment>> GetEEFCOutstandings(TableRequest request);

        #endregion
    }
}
