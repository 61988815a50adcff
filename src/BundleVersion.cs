/// <summary>
/// Pairs a bundle name with a version string, both serializable fields.
/// </summary>
[System.Serializable]
public struct BundleVersion
{
    public string BundleName;
    public string Version;
}
