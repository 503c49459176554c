/*
 * Adds a tap recognizer and a right-swipe recognizer to a shadowless frame and routes both through
 * execute, which hands the frame's current BindingContext to the command as the parameter of both
 * CanExecute and Execute. A tap raises Tapped before it runs TapCommand.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Shared.Controls.Frames
{
    /// <summary>
    /// A frame that reports a tap (Tapped event and TapCommand), a swipe to the right and a long
    /// press. Each command receives the frame's binding context. The long press has no Forms
    /// recognizer; the platform renderer runs LongPressCommand.
    /// </summary>
    public class GestureFrame : Frame
    {
        public event EventHandler Tapped;

        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create("TapCommand", typeof(ICommand), typeof(GestureFrame), null);
        public ICommand TapCommand
        {
            get { return (ICommand)GetValue(TapCommandProperty); }
            set { SetValue(TapCommandProperty, value); }
        }

        public static readonly BindableProperty SwipeRightCommandProperty = BindableProperty.Create("SwipeRightCommand", typeof(ICommand), typeof(GestureFrame), null);
        public ICommand SwipeRightCommand
        {
            get { return (ICommand)GetValue(SwipeRightCommandProperty); }
            set { SetValue(SwipeRightCommandProperty, value); }
        }

        public static readonly BindableProperty LongPressCommandProperty = BindableProperty.Create("LongPressCommand", typeof(ICommand), typeof(GestureFrame), null);
        public ICommand LongPressCommand
        {
            get { return (ICommand)GetValue(LongPressCommandProperty); }
            set { SetValue(LongPressCommandProperty, value); }
        }

        public GestureFrame()
        {
            HasShadow = false;

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                // Tapped fires even when TapCommand is null or cannot run; its handlers get this
                // frame as sender and empty arguments.
                Tapped?.Invoke(this, EventArgs.Empty);
                execute(TapCommand);
            };
            GestureRecognizers.Add(tap);

            // Only rightward swipes are recognized; swipes in other directions do nothing here.
            var swipe = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
            swipe.Swiped += (s, e) => execute(SwipeRightCommand);
            GestureRecognizers.Add(swipe);
        }

        private void execute(ICommand command)
        {
            // BindingContext is read when the gesture happens, not when the frame was built, so
            // the command gets whatever context the frame has at that moment.
            if (command != null && command.CanExecute(BindingContext))
            {
                command.Execute(BindingContext);
            }
        }
    }
}
