/// <summary>
/// One owner of an ad print (a Facebook user) and the clicks on that print not yet sent to the
/// game server.
/// </summary>
public class AdUserData
{
	public string id;
	public string pic_url;
	public int clicks;
	public bool synced;
}
