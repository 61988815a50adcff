using System.Text;
using UIFrameWork;
using UnityEngine;

/// <summary>
/// The Unity player's part of the start: the UI root that the boot scene holds (canvas with
/// UIManager, MusicManager and an audio source). Shared by the host and the tests.
/// </summary>
public static class Boot
{
    public static GameObject CreateRoot()
    {
        // Unity's runtime knows gb2312 (MineChange_Panel's random names); .NET needs the code pages.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        var root = new GameObject("Canvas");
        root.AddComponent<Canvas>();
        root.AddComponent<AudioSource>();
        root.AddComponent<UIManager>();
        root.AddComponent<MusicManager>();
        return root;
    }

    /// <summary>Builds the UI root and opens the first screen, as the boot scene does.</summary>
    public static GameObject Start()
    {
        var root = CreateRoot();
        UIManager.instance.ShowUI("LoadingUI");
        return root;
    }
}
