// Stand-in for ADManager (the rewarded-ad service): no ad is shown; every ad is ready and watched at once.
using System;

public class ADManager
{
    static ADManager instance;

    public static ADManager Instance
    {
        get
        {
            if (instance == null)
                instance = new ADManager();
            return instance;
        }
    }

    /// <summary>Preloads the ad of a slot; nothing to load here.</summary>
    public void LoadAD(int adId)
    {
    }

    /// <summary>Plays the ad of a slot and reports at once that it was watched to the end.</summary>
    public void Play(int adId, Action<bool> onFinished)
    {
        if (onFinished != null)
            onFinished(true);
    }
}
