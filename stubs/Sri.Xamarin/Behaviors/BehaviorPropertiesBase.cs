// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): base of the behaviors that run a
// list of actions; hands its element's BindingContext to the actions so their bindings resolve.
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Sri.Xamarin.Behaviors
{
    [ContentProperty("Actions")]
    public class BehaviorPropertiesBase : Behavior<VisualElement>
    {
        public static readonly BindableProperty ActionsProperty = BindableProperty.Create(
            "Actions", typeof(Collection<IAction>), typeof(BehaviorPropertiesBase),
            defaultValueCreator: bindable => new Collection<IAction>());

        public Collection<IAction> Actions => (Collection<IAction>)GetValue(ActionsProperty);

        public VisualElement AssociatedObject { get; private set; }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementBindingContextChanged;
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            bindable.BindingContextChanged -= OnElementBindingContextChanged;
            AssociatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnElementBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = AssociatedObject?.BindingContext;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var action in Actions)
            {
                if (action is BindableObject bindableAction)
                {
                    SetInheritedBindingContext(bindableAction, BindingContext);
                }
            }
        }

        /// <summary>
        /// Runs every action; an action added later gets the current BindingContext first.
        /// </summary>
        protected void RunActions(object sender, object parameter)
        {
            foreach (var action in Actions)
            {
                if (action is BindableObject bindableAction && bindableAction.BindingContext != BindingContext)
                {
                    SetInheritedBindingContext(bindableAction, BindingContext);
                }
                action.Execute(sender, parameter);
            }
        }
    }
}
