// Stand-in for AdNetworkManager, the reward-ad service: there is no ad network here, so the ad
// counts as watched and the reward runs at once.
public class AdNetworkManager
{
    public static AdNetworkManager instance = new AdNetworkManager();

    public void ShowRewardAd(System.Action onReward) => onReward?.Invoke();
}
