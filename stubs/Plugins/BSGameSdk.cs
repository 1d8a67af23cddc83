// Stands in for bilibili's game SDK (BSGameSdk): sign-in, payment, zone notice, exit dialog.
/// <summary>
/// bilibili's SDK for the CN servers. Nobody signs in and nothing is paid:
/// pay opens no payment, so the game's own check with its server finds no purchase;
/// ExitGame's dialog is answered "stay in the game".
/// </summary>
public static class BSGameSdk
{
	public static void init(bool debug, string merchantId, string appId, string serverId, string appKey) { }

	public static void notifyZone(string serverId, string serverName, string roleId, string roleName, int level) { }

	public static void pay(int uid, string userName, string role, string serverId, long totalFee, long gameMoney,
		string orderNo, string sku, string productName, string extension) { }

	public static void ExitGame() { }
}
