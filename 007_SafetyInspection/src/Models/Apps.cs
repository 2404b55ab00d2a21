namespace SafetyInspection.Models
{
    /// <summary>
    /// Which app the module runs in; SelectedApp returns it as an int (0 when it runs on its own).
    /// </summary>
    public enum Apps
    {
        Inspections = 0,
        SafetyMeetings = 1,
        Unified = 2,
        WatchEHS = 3
    }
}
