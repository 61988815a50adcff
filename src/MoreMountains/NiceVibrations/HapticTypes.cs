namespace MoreMountains.NiceVibrations
{

    /// <summary>
    /// A list of existing haptic types (feel free to replace with your own here)
    /// </summary>
    public enum HapticTypes
    {
        /// <summary>
        /// Selection is value 0, the default for an unset HapticTypes.
        /// </summary>
        Selection,
        Success,
        Warning,
        Failure,
        LightImpact,
        MediumImpact,
        HeavyImpact
    }
}
