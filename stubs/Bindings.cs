// Stand-ins for the phone's native plug-ins (not their code): nothing opens here, each call prints what would.
using UnityEngine;

// the native mail and web binding
public static class ToolBinding
{
	public static void mailCompose(string to, string subject, string body) { Debug.Log("mail compose: to '" + to + "', subject '" + subject + "'"); }
	public static void openWeb(string url) { Debug.Log("open web: " + url); }
}

// the ad banner: no ad service here
public static class AdMobBinding
{
	public static void showBanner(bool show, bool center) { Debug.Log(show ? "ad banner shown" : "ad banner hidden"); }
}
