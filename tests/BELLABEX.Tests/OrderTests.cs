/*
 * Tests of orders and lines with no screens and no server. Each test gets a new data folder and
 * freshly reset singletons, so no state is carried over from earlier tests. NewOrder and Scan
 * build orders and lines in memory and save them to the local database. The tests then check
 * merging, totals, reading back after a restart, and which background task the factory creates for
 * each sync state.
 */
using System;
using System.IO;
using System.Linq;
using Phone;
using Shared.Background.Factories;
using Shared.Background.Tasks;
using Shared.Data;
using Shared.Data.Repositories;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Containers;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Elements.Helpers;
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Architects;
using Shared.Ordering.Helpers;
using Shared.Setup;
using Xunit;

namespace BELLABEX.Tests
{
    /// <summary>
    /// Orders built as HeaderCreator and OrderCreator build them, on a phone whose settings are those of an activated
    /// device. Each test runs on the main thread, as the app's screens do.
    /// </summary>
    public class OrderTests
    {
        static void OnPhone(Action test)
        {
            // A new GUID in the folder name gives each test its own database.
            Platform.Init(Path.Combine(Path.GetTempPath(), "bellabex-order-" + Guid.NewGuid().ToString("N")));
            Platform.RunOnMainThread(() =>
            {
                // Clearing these singletons relies on Settings.Instance producing a new instance
                // once it has been nulled, as the next line reads it straight away.
                Settings.Instance = null;
                Database.Instance = null;
                HeaderContainer.Clear();
                Settings.Instance.User.SupplierCode = "9110";
                Settings.Instance.User.SetProperty("User", "UserId", "1001");
                // The user's identity is saved before BackgroundTaskFactory.Initialize reads the
                // settings.
                Settings.Instance.Save();
                BackgroundTaskFactory.Initialize(Settings.Instance);
                test();
            });
        }

        /// <summary>What HeaderCreator's architect holds once the order parameters came back, saved as OrderCreator saves it.</summary>
        static Order NewOrder(params Parameter[] parameters)
        {
            var architect = new HeaderArchitect();
            architect.Customers.Add(new Customer { Number = "C100" });
            architect.Types.Add(new Shared.Ordering.Auxiliary.Type { Key = "OrderType", Value = "STD" });
            architect.Parameters.AddRange(parameters);
            // The placeholders in this total are filled in by OrderTotalHelper in the totals test.
            architect.Totals.Add(new Total { Section = "general", Label = "Total", Value = "{items} items, {quantity} units, {cost}" });
            // The temporary flag comes from the "temporary order" parameter. Only orders that are
            // not temporary are added to HeaderContainer.All.
            architect.Temporary = new ParameterReader(architect.Parameters).IsTemporaryOrder;
            var order = new Order(Settings.Instance.User, architect);
            order.Save();
            if (!order.Temporary) HeaderContainer.All.Add(order);
            return order;
        }

        /// <summary>A scanned number looked up and saved, as InstantLookupHandler does when nothing merges.</summary>
        static Item Scan(Order order, string number, double qty = 1, float cost = 0)
        {
            var item = new Item(order, number);
            order.Add(item);
            // The item is added to the order before its details are applied, then given its
            // quantity and saved.
            item.ApplyDetails(new ItemDetail { Number = number, Cost1 = cost });
            item.Qty = qty;
            item.Save();
            return item;
        }

        [Fact]
        public void ScanningAnItemAlreadyOnTheOrderAddsItsQuantityToThatLine()
        {
            OnPhone(() =>
            {
                Order order = NewOrder();
                Item first = Scan(order, "A", 2);
                Item deleted = null, modified = null;
                order.OnItemDeleted = x => deleted = x;
                order.OnItemModified = x => modified = x;

                var again = new Item(order, "A");
                order.Add(again);
                // MergeHelper finds the existing line for "A". Merging adds the new scan's 1 to
                // the existing 2, deletes the new item, and reports both changes through the
                // order's callbacks.
                var merge = new MergeHelper(order, again);
                Assert.Same(first, merge.ItemToMergeWith(new ItemDetail { Number = "A" }));
                merge.Merge(first);

                Assert.Equal(3, first.Qty);
                Assert.Same(again, deleted);
                Assert.Same(first, modified);
                Assert.True(again.Deleted);
                // After the merge, order.All() holds only the first line.
                Assert.Same(first, Assert.Single(order.All()));

                Order multiple = NewOrder(new Parameter { Key = "multiple item instances", Value = "true" });
                Scan(multiple, "A");
                var second = new Item(multiple, "A");
                multiple.Add(second);
                // With "multiple item instances" set, no line is offered for merging, so each scan
                // keeps its own line.
                Assert.Null(new MergeHelper(multiple, second).ItemToMergeWith(new ItemDetail { Number = "A" }));
            });
        }

        [Fact]
        public void TheTotalsCountOnlyLiveLookedUpSavedLines()
        {
            OnPhone(() =>
            {
                Order order = NewOrder();
                Scan(order, "A", 2, 1.5f);
                Scan(order, "B", 1, 4f);
                Item removed = Scan(order, "C", 5, 10f);
                removed.Deleted = true;
                removed.Save();
                order.Add(new Item(order, "D"));                       // scanned, not looked up yet
                var unsaved = new Item(order, "E");                    // looked up, not saved yet
                unsaved.ApplyDetails(new ItemDetail { Number = "E", Cost1 = 100 });
                order.Add(unsaved);

                var totals = new OrderTotalHelper(order, "general");
                totals.Calculate();
                totals.Apply();
                // Only A (2 at 1.50 = 3.00) and B (1 at 4.00) count: 2 items, 3 units, $7.00. C is
                // deleted, D has no details, and E has not been saved; E's 100 would otherwise
                // show up in the cost.
                Assert.Equal("2 items, 3 units, $7.00", order.Totals.Single().DisplayValue);
            });
        }

        [Fact]
        public void AnOrderIsReadBackFromTheDatabaseWithItsListsAndLinesButATemporaryOneIsNotStored()
        {
            OnPhone(() =>
            {
                Order order = NewOrder();
                Scan(order, "A", 2, 1.5f);
                Item removed = Scan(order, "B");
                removed.Deleted = true;
                removed.Qty = 0;
                removed.Save();
                // A temporary order with a line of its own is also saved; after the reload it must
                // not be among the orders.
                Scan(NewOrder(new Parameter { Key = "temporary order", Value = "true" }), "T");

                HeaderContainer.Populate(Settings.Instance);
                Assert.Same(order, Assert.Single(HeaderContainer.All)); // a held order keeps its instance

                Database.Instance = null;                              // the app starting again
                HeaderContainer.Clear();
                HeaderContainer.Populate(Settings.Instance);

                // Only the ordinary order comes back from the database.
                var read = Assert.IsType<Order>(Assert.Single(HeaderContainer.All));
                Assert.Equal(order.Key, read.Key);
                Assert.Equal("C100", read.Customers.Single().Number);
                Assert.True(read.HasTypeLike(order.Types[0]));
                Assert.Equal("{items} items, {quantity} units, {cost}", read.Totals.Single().Value);
                Item line = read.Find("A");
                Assert.Same(read, line.Order);
                Assert.Equal(2, line.Qty);
                // The saved cost is 2 × 1.5 = 3, the line's quantity times its unit cost.
                Assert.Equal(3f, line.Pricing.Cost);
                Assert.Null(read.Find("B"));
                // Find skips deleted lines unless includeDeleted is set.
                Assert.True(read.Find("B", includeDeleted: true).Deleted);
            });
        }

        [Fact]
        public void WhatRequiresSyncQueuesForTheBackgroundTasks()
        {
            OnPhone(() =>
            {
                Order order = NewOrder();
                Item item = Scan(order, "A");
                // The factory setting is static, so it is put back in the finally block; otherwise
                // later tests would inherit it.
                BackgroundTaskFactory.TemporaryAllowTaskCreation = true;
                try
                {
                    // A newly saved order and line each need a send task.
                    Assert.IsType<OrderSendTask>(BackgroundTaskFactory.CreateTask(order));
                    Assert.IsType<ItemSendTask>(BackgroundTaskFactory.CreateTask(item));

                    DateTime sendStarted = DateTime.Now;
                    item.Qty = 4;                                      // changed while the send was under way
                    item.Save();
                    // Reporting a sync that started before the last save leaves the line needing
                    // sync.
                    item.ReportSynced(sendStarted);
                    Assert.IsType<ItemSendTask>(BackgroundTaskFactory.CreateTask(item));

                    item.ReportSynced(DateTime.Now);
                    order.ReportSynced(DateTime.Now);
                    Assert.Null(BackgroundTaskFactory.CreateTask(item));
                    Assert.Null(BackgroundTaskFactory.CreateTask(order));
                    // The stored copy of the line, not only the object in memory, no longer needs
                    // sync.
                    Assert.False(new Repository<Item>().Get(item.ID).RequiresSync);

                    item.Deleted = true;
                    order.Deleted = true;
                    // Deleted objects get delete tasks even after they have synced.
                    Assert.IsType<ItemDeleteTask>(BackgroundTaskFactory.CreateTask(item));
                    Assert.IsType<OrderDeleteTask>(BackgroundTaskFactory.CreateTask(order));
                }
                finally
                {
                    BackgroundTaskFactory.TemporaryAllowTaskCreation = false;
                }
            });
        }
    }
}
