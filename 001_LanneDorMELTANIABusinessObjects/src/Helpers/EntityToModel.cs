using System;
using System.Collections.Generic;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;
using Microsoft.AspNetCore.Http;

namespace LanneDor.MELTANIA.BusinessObjects.Helpers
{
    public class EntityToModel : Base
    {
        public EntityToModel(MELTANIADatabaseContext dbContext, AppSetting appSetting, IHttpContextAccessor httpContextAccessor)
            : base(dbContext, appSetting, httpContextAccessor)
        {
        }

        public Order View(OrderEntity entity) => throw new NotImplementedException();
        public Shipment View(ShipmentEntity entity) => throw new NotImplementedException();
        public Invoice View(InvoiceEntity entity) => throw new NotImplementedException();
        public Forward View(ForwardEntity entity) => throw new NotImplementedException();
        public ForwardItem View(ForwardItemEntity entity) => throw new NotImplementedException();
        public Borrowing View(BorrowingEntity entity) => throw new NotImplementedException();
        public RemittancePayment View(RemittancePaymentEntity entity) => throw new NotImplementedException();
        public RemittancePayment View(RemittancePayment model) => throw new NotImplementedException();
        public Utilisation View(UtilisationEntity entity) => throw new NotImplementedException();
        public Cancellation View(CancellationEntity entity) => throw new NotImplementedException();
        public void CalcOrderMTM(Order model) { }
        public void CalcOrderInvoiceMTM(Order model, ICollection<InvoiceEntity> invoices) { }
        public void CalcInvoiceMTM(Invoice model) { }
        public void CalcForwardMTM(Forward model) { }
        public void CalcForwardMTMSpot(Forward model) { }
        public void CalcOptionMTM(Forward model) { }
        public void CalcBorrowingMTM(Borrowing model, ForexRate fwdRate, ForexRate spotRate) { }
        public void CalcBorrowingMTMSpot(Borrowing model, ForexRate spotRate) { }
    }
}
