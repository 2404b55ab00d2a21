// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): runs its actions when the named
// event of its element fires (e.g. a page's Appearing).
using System;
using System.Reflection;
using Xamarin.Forms;

namespace Sri.Xamarin.Behaviors
{
    public class EventHandlerBehavior : BehaviorPropertiesBase
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(
            nameof(EventName), typeof(string), typeof(EventHandlerBehavior), null);

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        private EventInfo _eventInfo;
        private Delegate _handler;

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            if (string.IsNullOrEmpty(EventName))
            {
                return;
            }
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventHandlerBehavior: no event '{EventName}' on {bindable.GetType().Name}");
            var method = typeof(EventHandlerBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            _handler = method.CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            if (_eventInfo != null && _handler != null)
            {
                _eventInfo.RemoveEventHandler(bindable, _handler);
            }
            _eventInfo = null;
            _handler = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            RunActions(sender, eventArgs);
        }
    }
}
