/// <summary>
/// What a quest video rewards, kept by GoogleMobileAdsDemoScript.ShowRewardAdsQuest; no caller in
/// this build names a kind, so there are no members.
/// </summary>
public enum TypeOfRewardAds
{
}
