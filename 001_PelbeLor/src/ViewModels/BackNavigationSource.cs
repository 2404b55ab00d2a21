namespace PelbeLor.ViewModels
{
    /// <summary>
    /// Other is the first member, so it is the enum's default value (0).
    /// </summary>
    public enum BackNavigationSource
    {
        /// <summary>
        /// The navigation source is unknown.
        /// </summary>
        Other,

        /// <summary>
        /// Navigation was triggered by a call to Shell.GoToAsync.
        /// </summary>
        ShellNavigation,

        /// <summary>
        /// Navigation was triggered by a Android hardware button being pressed.
        /// </summary>
        AndroidHardwareButton,

        /// <summary>
        /// Navigation was triggered by an iOS back swipe gesture.
        /// </summary>
        iOSBackSwipe
    }
}
