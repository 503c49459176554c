using System;
using Shared.Background.Abstracts;
using Shared.Background.Tasks;
using Shared.Ordering.Elements;
using Shared.Ordering.Favorites;
using Shared.Ordering.Headers;
using Shared.Setup;

namespace Shared.Background.Factories
{
    /// <summary>
    /// The background task factory allows specific objects to be closely packaged
    /// together into the task without the developer needing to know what their
    /// dependancies are.
    /// </summary>
    public class BackgroundTaskFactory
    {
        private static Settings settings; //The overall set of settings for the application.
        private static SettingsReader settingsReader; //Reads from the settings object and satisfies nulls.
        /// <summary>
        /// When true, the SyncInBackground setting is not read at all.
        /// </summary>
        public static bool TemporaryAllowTaskCreation; //Used to manually enable or disable task creation regardless of setting.

        public static void Initialize(Settings settings)
        {
            BackgroundTaskFactory.settings = settings;
            settingsReader = new SettingsReader(settings);
        }

        //The create method will be used to create the approprate BackgroundTask derived from
        //passed types to represent specific background task events, like syncing an order
        //for example.
        public static BackgroundTask CreateTask(Object obj)
        {
            BackgroundTask task = null;
            // The reader is only read when TemporaryAllowTaskCreation is false, and then
            // Initialize must have run first.
            if (!TemporaryAllowTaskCreation && !settingsReader.SyncInBackground) return null;
            // An exact type match, so subclasses of these types and any other type give null. A
            // null obj throws here.
            if (obj.GetType() == typeof(Item))
            { var item = obj as Item; task = createTask(item.Order, item); }
            else if (obj.GetType() == typeof(Order))
            { task = createTask(obj as Order); }
            else if (obj.GetType() == typeof(Favorite))
            { task = createTask(obj as Favorite); }
            else if (obj.GetType() == typeof(AR))
            { task = createTask(obj as AR); }
            else if (obj.GetType() == typeof(Payment))
            { var payment = obj as Payment; task = createTask(payment.AR, payment); }

            // CreatedAt is stamped only when a task was built.
            if (task != null) task.CreatedAt = DateTime.Now;

            return task;
        }

        //This variation on CreateTask takes an Item and resolves what type of
        //event should occurr to resolve the changed item.
        private static BackgroundTask createTask(Order order, Item item)
        {
            BackgroundTask task = null;
            // Deleted is checked first, so a deleted item gets a delete task whether or not
            // RequiresSync is set. An undeleted item without pending changes gives null.
            if (item.Deleted)
            {
                task = new ItemDeleteTask(settings, order, item);
            }
            else
            {
                if (item.RequiresSync) task = new ItemSendTask(settings, order, item);
            }
            return task;
        }

        //This variation on CreateTask takes an Order and resolves what type of
        //event should occurr to resolve the order changes to the server.
        private static BackgroundTask createTask(Order order)
        {
            BackgroundTask task = null;
            // Same rule as items: delete before send, null when nothing needs syncing.
            if (order.Deleted)
            {
                task = new OrderDeleteTask(settings, order);
            }
            else
            {
                if (order.RequiresSync) task = new OrderSendTask(settings, order);
            }
            return task;
        }

        //This variation on CreateTask takes an AR and resolves what type of
        //event should occurr to resolve the AR changes to the server.
        private static BackgroundTask createTask(AR ar)
        {
            BackgroundTask task = null;
            if (ar.Deleted)
            {
                task = new ARDeleteTask(settings, ar);
            }
            else
            {
                if (ar.RequiresSync) task = new ARSendTask(settings, ar);
            }
            return task;
        }

        /// <summary>
        /// Payments are synced under their AR, deleting before sending as with the other types.
        /// </summary>
        private static BackgroundTask createTask(AR ar, Payment payment)
        {
            BackgroundTask task = null;

            if (payment.Deleted)
            {
                task = new InvoiceDeleteTask(settings, ar, payment);
            }
            else
            {
                if (payment.RequiresSync)  task = new InvoiceSendTask(settings, ar, payment);
            }

            return task;
        }

        //This variation on CreateTask takes an Favorite and resolves what type of
        //event should occurr to resolve the favorites changes to the server.
        private static BackgroundTask createTask(Favorite favorite)
        {
            BackgroundTask task = null;
            // Favorites have no delete branch. Only RequiresSync produces a task.
            if (favorite.RequiresSync)
            {
                task = new FavoriteSendTask(settings, favorite);
            }
            return task;
        }
    }
}
