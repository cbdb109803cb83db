/// <summary>
/// The local player's profile: filled from the backend by DatabaseMaster and shown by the menu
/// views.
/// </summary>
public class PlayerData
{
    public string DatabaseID;
    public string FullName;
    public string ImageUrl;
    public string FacebookImageURL;

    public int GoldCoins;
    public int XP;
    public int TotalGamesPlayed;
    public int TotalSingleGamesPlayed;
}
