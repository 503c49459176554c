/*
 * Turns a named event of the attached view into a command call. Subscribing happens on attach and
 * again whenever EventName changes, and each time the previous handler is removed first, so at
 * most one handler is registered at a time. The handler is built by reflection from onEvent to fit
 * the event's own delegate type, and the stored eventInfo and handler are exactly what unsubscribe
 * needs to detach it later.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Shared.Behaviors
{
    /// <summary>
    /// Runs Command when the view raises the event named EventName. The event's arguments go
    /// through Converter, when set, to become the command's parameter (for example the tapped item
    /// of ItemTapped).
    /// </summary>
    public class EventToCommandBehavior : BehaviorBase<View>
    {
        /// <summary>
        /// Changing the name resubscribes at once, moving the handler to the new event; while
        /// AssociatedObject is null the call only drops the old handler.
        /// </summary>
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create("EventName", typeof(string), typeof(EventToCommandBehavior), null,
            propertyChanged: (b, o, n) => ((EventToCommandBehavior)b).subscribe());
        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(EventToCommandBehavior), null);
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty ConverterProperty = BindableProperty.Create("Converter", typeof(IValueConverter), typeof(EventToCommandBehavior), null);
        public IValueConverter Converter
        {
            get { return (IValueConverter)GetValue(ConverterProperty); }
            set { SetValue(ConverterProperty, value); }
        }

        private EventInfo eventInfo;
        private Delegate handler;

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            subscribe();
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // Removes the handler before the base class finishes detaching, so the view keeps no
            // delegate that points back to this behavior.
            unsubscribe();
            base.OnDetachingFrom(bindable);
        }

        private void subscribe()
        {
            unsubscribe();
            if (AssociatedObject == null || string.IsNullOrEmpty(EventName))
            {
                return;
            }

            // EventName must name a public event of the view's runtime type, which is looked up
            // here rather than the declared View type.
            eventInfo = AssociatedObject.GetType().GetRuntimeEvent(EventName);
            // onEvent takes (object, object), so CreateDelegate can bind it to any handler type
            // whose sender and argument types are reference types, such as
            // EventHandler<ItemTappedEventArgs>.
            MethodInfo method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(onEvent));
            handler = method.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(AssociatedObject, handler);
        }

        private void unsubscribe()
        {
            if (eventInfo != null && handler != null && AssociatedObject != null)
            {
                eventInfo.RemoveEventHandler(AssociatedObject, handler);
            }
            eventInfo = null;
            handler = null;
        }

        private void onEvent(object sender, object eventArgs)
        {
            if (Command == null)
            {
                return;
            }
            // Without a Converter the raw event arguments become the parameter; a converter
            // receives target type object and no parameter or culture.
            object parameter = Converter != null ? Converter.Convert(eventArgs, typeof(object), null, null) : eventArgs;
            if (Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }
    }
}
