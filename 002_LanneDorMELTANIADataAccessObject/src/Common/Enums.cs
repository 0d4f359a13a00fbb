/*
 * Enumerations shared by the view models, file uploads and audit log. Members without an explicit
 * value count up from the one before, starting at 0. Inserting or reordering a member therefore
 * shifts every later number, and with it any value already stored or sent as a number. Several
 * enums give one number more than one name; those names compare equal, and Enum.ToString may
 * return any of them.
 */
namespace LanneDor.MELTANIA.Common
{
    /// <summary>
    /// Numbered from ActivateAccount = 0 in the listed order. LogRequest.LogTypes carries these
    /// numbers, so "1,5" selects ActivationLink and AddInvoice.
    /// </summary>
    public enum LogTypes
    {
        ActivateAccount,
        ActivationLink,
        ActivationValidationFailed,
        ActivationValidationSuccess,
        Add,
        AddInvoice,
        BankCreated,
        BankDataImport,
        BankDeleted,
        BankUpdated,
        BrandCreated,
        Cancellation_Created,
        Cancellation_Deleted,
        Cancellation_Updated,
        ChangePassword,
        Client,
        ClientCreated,
        ClientDeleted,
        ClientUpdated,
        CompanyCreate,
        CompanyDeleted,
        CompanyDivisionCreated,
        CompanyDivisionDeleted,
        CompanyDivisionUpdated,
        CompanyExposureSaved,
        CompanyLogo,
        CompanyLogoDeleted,
        CompanyTurnoverSaved,
        CompanyUpdate,
        Create,
        Create_ForwardItem,
        Created,
        CreateOrder,
        CreateOrderShipment,
        DATA_IMPORT_BRANDS,
        DATA_IMPORT_COMPANY_DIVISIONS,
        DATA_IMPORT_COMPANY_EXPOSURES,
        DATA_IMPORT_COMPANY_TURNOVER,
        DATA_IMPORT_MARKETING_USERS,
        DataExcelImported,
        DataImportCompanyCompanies,
        DataImported,
        DataImportRemittancePayment,
        DataImportShipmentDataUpdate,
        DataImportSuccess,
        Delete_Forward,
        Delete_ForwardItem,
        Delete_Option,
        Deleted,
        DeleteInvoice,
        DeleteOrder,
        DeleteOrderShipment,
        EmailSentPasswordReset,
        EmailSentRegistrationActivation,
        Exception,
        FileDeleted,
        FileUploadFailed,
        FileUploadFinished,
        FileUploadStarted,
        ForwardAdded,
        ForwardExcelDataImported,
        ForwardExcelDataUpdated,
        ForwardItemExcelDataImported,
        ForwardUpdated,
        Import,
        InvalidOldPassword,
        InvoiceExcelDataImportAdd,
        InvoiceUpdatedExcelData,
        Login,
        LoginFailed,
        MarketingUserCreated,
        MarketingUserDeleted,
        MarketingUserUpdated,
        MasterCompanyCreated,
        MasterCompanyLogoUpdated,
        OptionAdded,
        OptionExcelDataImported,
        OptionExcelDataUpdated,
        OptionUpdated,
        PasswordCreateLinkSent,
        PasswordResetLink,
        PasswordResetValidationFailed,
        PasswordResetValidationSuccess,
        PaymentAdded,
        PaymentDeleted,
        PaymentUpdated,
        ProductCreated,
        ProductDataImport,
        ProductDeleted,
        ProductUpdated,
        RegistrationDeleted,
        RemittanceAdded,
        RemittanceDeleted,
        RemittanceUpdated,
        SignUp,
        Update,
        Update_ForwardItem,
        Updated,
        UpdateInvoice,
        UpdateOrder,
        UpdateOrderShipment,
        UploadBorrowing,
        UploadForwardItems,
        UserApproved,
        UserCreated,
        UserUpdated,
        VesselCreated,
        VesselDataImport,
        VesselUpdated
    }

    /// <summary>
    /// Numbered from Banks = 0. Singular and plural pairs such as Forward (12) and Forwards (14)
    /// are distinct values. FileChunkData.RefType and Order.ReferenceType use this type.
    /// </summary>
    public enum DTable
    {
        Banks,
        Borrowings,
        Brands,
        Clients,
        Companies,
        Company,
        CompanyDivisions,
        CompanyExposures,
        CompanyTurnovers,
        CreditNote,
        DebitNote,
        FileDatas,
        Forward,
        ForwardItem,
        Forwards,
        Invoices,
        Marketing,
        MarketingUsers,
        Order,
        OrderPayment,
        Orders,
        Products,
        RemittancePayment,
        Shipments,
        User,
        Users,
        Vessels
    }

    public enum TransactionType
    {
        /// <summary>
        /// None and Undefined are both 0, so Advance takes 1 and the run counts up to
        /// InsurancePayment at 58. CommissionPayment (57) and InsurancePayment come after the
        /// alphabetical run, so they hold the two highest numbers.
        /// </summary>
        None = 0,
        Undefined = 0,
        Advance,
        AdvancePayment,
        AdvanceRemittance,
        AgainstAdvance,
        Auto,
        BankTransfer,
        Borrowing,
        BorrowingByBorrowing,
        BorrowingSettlement,
        Cash,
        CashBased,
        CashMarginDebit,
        CashProceeds,
        CommercialExchange,
        CommercialInvoice,
        ConfirmedDispatch,
        ConfirmedInvoice,
        Dispatch,
        ExportBillsCollectionLodged,
        ExportDcSightReceived,
        ExportDcUsanceAcceptance,
        ExportDcUsanceNegotiation,
        ExportLcNegotiation,
        ExportLcUsanceAcceptance,
        Forex,
        Forward,
        ForwardContract,
        FullPCFCMaturity,
        FullTransferToPCINR,
        Funding,
        FutureCommercialInvoice,
        ImportDcSightLodgement,
        ImportDcUsanceLodgement,
        InterestPayment,
        InvoicePayment,
        InvoiceRepayment,
        LoanForPCINR,
        NotApplicable,
        NRFCBought,
        NRFCRepayment,
        Order,
        OrderPayment,
        OrderRepayment,
        OwnBalance,
        PartialPCFCMaturity,
        Payment,
        PaymentTransfer,
        PCFC,
        PCINR,
        PCINRBought,
        ProformaInvoice,
        PSFC,
        Receipt,
        ReceiptTransfer,
        SalaryPayment,
        TermLoanPayment,
        CommissionPayment,
        InsurancePayment
    }

    public enum ContractType
    {
        /// <summary>
        /// All is 0 and so the default of a non-nullable ContractType. Sale (13) and Sales (14) are
        /// distinct values.
        /// </summary>
        All = 0,
        Buy,
        Sell,
        BuyContract,
        SellContract,
        BuyFx,
        SellFx,
        Export,
        Import,
        Invoice,
        OP,
        Order,
        Purchase,
        Sale,
        Sales
    }

    public enum ContractTerm
    {
        /// <summary>
        /// Undefined (0) and Unknown (1) are different values here, unlike ShipmentStatus, where
        /// None and Unknown share 0.
        /// </summary>
        Undefined = 0,
        Unknown,
        BearishOption,
        BearishOptionWithKO,
        BullishOption,
        BullishOptionWithKO,
        Buy_Sell_Downside,
        Buy_Sell_Upside,
        Call,
        COPDnO,
        DnOB,
        DnOC,
        DnOS,
        Put_Buy_Sell_Synthetic
    }

    /// <summary>
    /// Forward, Simple, Normal, Fresh and forward are all 1 and compare equal. Enum.Parse, which is
    /// case-sensitive by default, accepts both Forward and forward and gives the same value.
    /// </summary>
    public enum ForwardType
    {
        None = 0,
        Forward = 1,
        Simple = 1,
        Normal = 1,
        Fresh = 1,
        forward = 1,
        Option = 2,
        Hedge = 3
    }

    /// <summary>
    /// No member is 0, so a default RemittancePaymentType names nothing. The names map to seven
    /// numbers: 1 for CreditNote, Advance, Remittance and RemittanceAdvance; 2 for DebitNote and
    /// Payment; then one name each for 3 to 7.
    /// </summary>
    public enum RemittancePaymentType
    {
        CreditNote = 1,
        Advance = 1,
        Remittance = 1,
        RemittanceAdvance = 1,
        DebitNote = 2,
        Payment = 2,
        Loan = 3,
        Transfer = 4,
        OpeningBalance = 5,
        Outward = 6,
        FCYProceedConversion = 7
    }

    public enum BorrowingType
    {
        DcNegotiation,
        LcNegotiation,
        Postfinance,
        PreDelivery,
        Prefinance,
        RepayFXLoan
    }

    /// <summary>
    /// User and Normal share 0, the default of a non-nullable User.Role; Admin, CompanyAdmin and
    /// SuperAdmin are 1 to 3.
    /// </summary>
    public enum UserRole
    {
        User = 0,
        Normal = 0,
        Admin = 1,
        CompanyAdmin = 2,
        SuperAdmin = 3
    }

    /// <summary>
    /// Counts from Orders = 1 to DataImport = 7. There is no 0 member, so a default Module names
    /// nothing.
    /// </summary>
    public enum Module
    {
        Orders = 1,
        Invoices,
        Forwards,
        Borrowings,
        Remittances,
        Reports,
        DataImport
    }

    /// <summary>
    /// FinancialYear is 1 and Previous1Year follows as 2; 0 has no name.
    /// </summary>
    public enum YearType
    {
        FinancialYear = 1,
        Previous1Year
    }

    /// <summary>
    /// Normal (0) is the default of Forward.TradeType; the run ends with Translation at 5.
    /// </summary>
    public enum TradeType
    {
        Normal = 0,
        Actual,
        ForeignExchange,
        LocalTradingSystem,
        Speculative,
        Translation
    }

    public enum ClientType
    {
        None = 0,
        Retail
    }

    /// <summary>
    /// None and Undefined share 0; the other members count from 1 to 3.
    /// </summary>
    public enum ContractCategory
    {
        None = 0,
        Undefined = 0,
        CashSettlementSales,
        CommercialExchange,
        Payment
    }

    /// <summary>
    /// None and Unknown share 0, the default of Invoice.ShipmentStatus; Confirmed, Executed and
    /// Shipped are 1 to 3.
    /// </summary>
    public enum ShipmentStatus
    {
        None = 0,
        Unknown = 0,
        Confirmed,
        Executed,
        Shipped
    }

    /// <summary>
    /// The only value is 1, under two names. Because 0 is unnamed, the view models hold this as
    /// Status? so that an unset status is null.
    /// </summary>
    public enum Status
    {
        Active = 1,
        Enabled = 1
    }

    public enum CurrencyType
    {
        Both = 0,
        Hedge
    }

    /// <summary>
    /// Ready is 0, so FileData and FileChunkData start as Ready until Complete (1) is set.
    /// </summary>
    public enum FileStatus
    {
        Ready = 0,
        Complete
    }

    /// <summary>
    /// ContractStatus, UserDataType, RateChartType and PriceTerms each name only 0. Casting any
    /// other int to them still succeeds and gives an unnamed value.
    /// </summary>
    public enum ContractStatus
    {
        OPEN = 0
    }

    public enum UserDataType
    {
        None = 0
    }

    public enum RateChartType
    {
        None = 0
    }

    /// <summary>
    /// None (0) is the default; Billing is 1 and Shipping is 2.
    /// </summary>
    public enum AddressType
    {
        None = 0,
        Billing,
        Shipping
    }

    public enum PriceTerms
    {
        None = 0
    }

    /// <summary>
    /// Starts at 1, so WriteOffPayment is 2 and 0 has no name.
    /// </summary>
    public enum InwardRemittanceOutstandingRefType
    {
        RemittanceBalancePayment = 1,
        WriteOffPayment
    }

    /// <summary>
    /// This is not the type of Order.ReferenceType (DTable) or RemittancePayment.ReferenceType
    /// (TransactionType). Cancellation is 1 and BorrowingPrinciplePayment is 2.
    /// </summary>
    public enum ReferenceType
    {
        Cancellation = 1,
        BorrowingPrinciplePayment
    }
}
