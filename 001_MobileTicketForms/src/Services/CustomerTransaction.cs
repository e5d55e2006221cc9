/*
 * Data holders for a customer transaction: an id, an offset-aware date, and operations that each
 * pair an integer product type with a decimal amount.
 */
using System;
using System.Collections.Generic;

namespace MobileTicket.Forms.Services
{
    public class CustomerTransaction
    {
        public int Id { get; set; }

        public DateTimeOffset Date { get; set; }

        public IEnumerable<CustomerTransactionOperation> Operations {get;set;}
    }

    public class CustomerTransactionOperation
    {
        public int ProductType { get; set; }
        public decimal Amount { get; set; }
    }
}
