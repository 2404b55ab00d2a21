using Xamarin.Forms;

namespace SafetyScan
{
    /// <summary>
    /// The Scan module's device styles, merged when the launcher starts the module.
    /// </summary>
    public class DevicesStyleGeneral : ResourceDictionary
    {
        public static DevicesStyleGeneral SharedInstance { get; } = new DevicesStyleGeneral();
    }
}
