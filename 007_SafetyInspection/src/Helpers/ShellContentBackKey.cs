using Xamarin.Forms;

namespace SafetyInspection.Helpers
{
    /// <summary>
    /// The back-key setting HomePage puts on its ShellContent, kept as an attached property.
    /// </summary>
    public static class ShellContentBackKey
    {
        public static readonly BindableProperty ShellBackKeyBehaviorProperty = BindableProperty.CreateAttached(
            "ShellBackKeyBehavior", typeof(ShellBackKeyBehavior), typeof(ShellContentBackKey), ShellBackKeyBehavior.Default);

        extension(ShellContent content)
        {
            public ShellBackKeyBehavior ShellBackKeyBehavior
            {
                get => (ShellBackKeyBehavior)content.GetValue(ShellBackKeyBehaviorProperty);
                set => content.SetValue(ShellBackKeyBehaviorProperty, value);
            }
        }
    }
}
