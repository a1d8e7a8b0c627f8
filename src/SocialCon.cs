/*
 * Opens the Android share intent with a fixed message and the game's store link, aimed at a named
 * app package.
 */
using UnityEngine;

/// <summary>
/// Social control.
/// </summary>
public class SocialCon : MonoBehaviour 
{
	
	private const string gameLink = "https://play.google.com/store/apps/details?id=com.example.zombiegame";

	public void ShareTwitter()
	{

		AndroidSocialGate.StartShareIntent ("Hello Share Intent", gameLink, "twi");		

	}
	
	public void ShareFacebook() 
	{
		AndroidSocialGate.StartShareIntent ("Hello Share Intent", gameLink, "facebook.katana");			
	}

}
