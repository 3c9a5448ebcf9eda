// Stand-in for Xamarin.CommunityToolkit (Effects: TouchEffect.Command / CommandParameter): touching the view runs
// the command, through a tap recognizer the text screen can tap.
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>Attached touch command of a view.</summary>
    public static class TouchEffect
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEffect), null, propertyChanged: OnCommandChanged);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(TouchEffect), null);

        public static ICommand GetCommand(BindableObject bindable)
        {
            return (ICommand)bindable.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject bindable, ICommand value)
        {
            bindable.SetValue(CommandProperty, value);
        }

        public static object GetCommandParameter(BindableObject bindable)
        {
            return bindable.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(BindableObject bindable, object value)
        {
            bindable.SetValue(CommandParameterProperty, value);
        }

        static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The toolkit drives this through a platform touch effect; this stub adds one tap
            // recognizer instead, when the command is first set, and that recognizer reads the
            // current command and parameter at each tap.
            if (oldValue != null || !(bindable is View view))
                return;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                var command = GetCommand(view);
                var parameter = GetCommandParameter(view);
                if (command != null && command.CanExecute(parameter))
                    command.Execute(parameter);
            };
            view.GestureRecognizers.Add(tap);
        }
    }
}
