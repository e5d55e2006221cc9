/*
 * These tests buy travel tickets against a fresh AppSession. Some go the whole way through the
 * text screen; others open the payment page directly with Order, or call the payment service. Each
 * sets up its case in the backend Store: whether payments are accepted, which cards are saved,
 * which prices apply and which transactions exist. They then check the screen text and what the
 * Store recorded: cards, contracts and transactions. Payments are refused unless a test sets
 * AcceptPayments.
 */
using System;
using System.Linq;
using Backend;
using Braverix.MTicket.Shared.Payment;
using CommonServiceLocator;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.ViewModels;
using MobileTicket.Forms.Content.Views;
using MobileTicket.Forms.Services;
using MobileTicket.PhoneStandIn;
using Xunit;

namespace MobileTicket.Tests
{
    public class BuyTicketsTests
    {
        [Fact]
        public void BuysTwoTicketsWithANewSavedCard()
        {
            using var session = new AppSession();
            session.Store.AcceptPayments = true;

            session.Do("tap TravelFilter");
            session.Do("tap TransportTicketButtonOpen");
            session.Do("1");
            // Product 1 costs 1.60 €; two of them give 2 × 1.60 = 3.20 €, the same total the
            // transaction must sum to below.
            Assert.Contains("Total: 3.20 €", session.Do("1"));
            Assert.Contains("=== Payment card ===", session.Do("tap DoOrder"));
            session.Do("type CustomerName Ann Smith");
            session.Do("type number 4242 4242 4242 4242");
            session.Do("type exp 12/30");
            session.Do("type cvc 123");
            session.Do("tap Remember this card");
            session.Do("tap Save the card");
            // A longer settle is used here because saving the card takes server round trips before
            // the form closes.
            Phone.Settle(1000);
            Assert.Contains("<Choose a payment card> = **** **** **** 4242 - 12/30", session.Screen.Render());

            var confirmation = session.Do("tap Pay");

            Assert.Contains("Payment confirmed", confirmation);
            var me = session.Store.Customers.Values.Single();
            var card = Assert.Single(me.Cards);
            // "12/30" is read as month 12 of 2030, and the 4242 number comes back from the backend
            // as a Visa ending in 4242.
            Assert.Equal(("Visa", "4242", 12, 2030), (card.Brand, card.Last4Digits, card.ExpiresAt.Month, card.ExpiresAt.Year));
            var contract = Assert.Single(me.Contracts);
            // Both tickets land in one contract for product 1, with two activations left.
            Assert.Equal((1, 2), (contract.ProductId, contract.RemainingActivationCount));
            Assert.Equal(3.20m, Assert.Single(me.Transactions).Operations.Sum(x => x.Amount));
        }

        [Fact]
        public void DeclinedPaymentIsToldAndBuysNothing()
        {
            using var session = new AppSession();
            var me = session.Store.Customers.Values.Single();
            // The card is marked default so the page preselects it, and AcceptPayments stays
            // unset, so the payment is refused.
            me.Cards.Add(new CreditCard { Id = 1, Brand = "Visa", Last4Digits = "4242", ExpiresAt = DateTimeOffset.UtcNow.AddYears(2), IsDefault = true });
            // Orders 2 × 1.60 € of product 1.
            Order(session, 1.60m, 2);

            var screen = session.Do("tap Pay");

            Assert.Contains("*** Order: Your card was refused by your bank.", screen);
            Assert.Contains("=== HomePageMapView ===", session.Do("OK"));
            Assert.Empty(me.Contracts);
            // A refusal leaves no contract and no transaction behind.
            Assert.Empty(me.Transactions);
        }

        [Fact]
        public void DeclineCodesAreToldInTheAppsOwnWordsAndOthersByTheDefaultOne()
        {
            Assert.Equal("Your card has expired.", new CardDeclinedException("expired_card").Message);
            // A code without its own wording falls back to the default message.
            Assert.Equal("Your card was declined.", new CardDeclinedException("do_not_honor").Message);
        }

        [Fact]
        public void ACardIsNeededOnlyWhenThereIsSomethingToPay()
        {
            using var session = new AppSession();
            var me = session.Store.Customers.Values.Single();
            me.Cards.Add(new CreditCard { Id = 1, Brand = "Visa", Last4Digits = "4242", ExpiresAt = DateTimeOffset.UtcNow.AddYears(2) });
            // Neither card is the default, so the page preselects none, as the next assert checks.
            me.Cards.Add(new CreditCard { Id = 2, Brand = "Visa", Last4Digits = "5556", ExpiresAt = DateTimeOffset.UtcNow.AddYears(2) });

            // Two saved cards, none chosen: nothing is sent.
            var vm = Order(session, 1.60m, 1);
            Assert.Null(vm.SelectedCard);
            // The command is run directly rather than through a screen tap, then the phone settles
            // so the error dialog shows.
            vm.ConfirmOrderCommand.Execute(null);
            Phone.Settle();
            Assert.Contains("*** Order: Choose a payment card", session.Screen.Render());
            session.Do("OK");
            Assert.Empty(me.Transactions);

            // A free ticket needs no card, even while payments are declined.
            session.Store.Product(1).Prices.Add(new Braverix.MTicket.Shared.ConfigVersion.ProductPrice { Amount = 0, ApplicationDate = DateTimeOffset.UtcNow.AddSeconds(-1) });
            vm = Order(session, 0m, 1);
            // Payments are still refused, yet the order succeeds, because a zero total needs no
            // card charge.
            vm.ConfirmOrderCommand.Execute(null);
            Phone.Settle();
            Assert.Contains("Payment confirmed", session.Screen.Render());
            Assert.Equal(0m, Assert.Single(me.Transactions).Operations.Single().Amount);
            Assert.Single(me.Contracts);
        }

        [Fact]
        public void TransactionStatusDecidesTheOutcome()
        {
            using var session = new AppSession();
            var me = session.Store.Customers.Values.Single();
            var payments = ServiceLocator.Current.GetInstance<IPaymentService>();
            var contracts = ServiceLocator.Current.GetInstance<IProvideContracts>();
            // Adds a transaction with the given status to the customer under the Store lock. It
            // then asks the payment service to process it and settles the phone, and the task must
            // be finished by then. It returns the task's inner exception, or null when the task
            // did not fail.
            Exception Process(TransactionStatus status, long? contractId)
            {
                var transaction = new Transaction { Id = session.Store.NextId(), Date = DateTimeOffset.UtcNow, Status = status, ContractId = contractId };
                lock (session.Store)
                {
                    me.Transactions.Add(transaction);
                }

                var task = payments.TryProcessPendingPaymentAsync(transaction.Id);
                Phone.Settle();
                Assert.True(task.IsCompleted);
                return task.Exception?.InnerException;
            }

            // Paid and DelayedFinished both count as done, and the contract id from the
            // transaction becomes the last created contract.
            Assert.Null(Process(TransactionStatus.Paid, 41));
            Assert.Equal(41, contracts.LastCreatedContractId);
            Assert.Null(Process(TransactionStatus.DelayedFinished, 42));
            Assert.Equal(42, contracts.LastCreatedContractId);

            // Still waiting: nothing happens yet.
            Assert.Null(Process(TransactionStatus.Pending, 43));
            // A pending transaction creates no contract, so the last created contract is still 42.
            Assert.Equal(42, contracts.LastCreatedContractId);

            // A refused or timed out transaction faults the task with a
            // PaymentTransactionException; the refused case's message names the status.
            Assert.Equal("The payment failed (status Refused).", Assert.IsType<PaymentTransactionException>(Process(TransactionStatus.Refused, null)).Message);
            Assert.IsType<PaymentTransactionException>(Process(TransactionStatus.TimedOut, null));
        }

        /// <summary>Opens the payment page for a travel order of one product, as the buy page does.</summary>
        private static CompleteOrderViewModel Order(AppSession session, decimal price, int quantity)
        {
            // A single order line for product 1, named "1 trip", with the given price and
            // quantity.
            var page = new CompleteOrderView(new[] { new ProductOrderItem { Id = 1, Name = "1 trip", Price = price, Quantity = quantity } });
            session.App.MainPage.Navigation.PushAsync(page);
            Phone.Settle();
            // The page's binding context is the CompleteOrderViewModel that the test drives.
            return (CompleteOrderViewModel)page.BindingContext;
        }
    }
}
