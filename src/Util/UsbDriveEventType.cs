namespace QuaroLix.Util
{
    /// <summary>
    /// EventType values of the WMI class Win32_VolumeChangeEvent.
    /// </summary>
    public enum UsbDriveEventType
    {
        Inserted = 2,
        Removed = 3
    }
}
