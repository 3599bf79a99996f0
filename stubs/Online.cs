// Stand-in for the Facebook sign-in service: signs in the account that the host sets here, with no network.
using System.Collections;
using UnityEngine;

public enum FacebookMode { Offline, Online }

public class Online : MonoBehaviour
{
	public static Online main;
	public FacebookMode mode;
	public string accountName;
	public Sprite accountAvatar;
	public Sprite avatar;

	void Awake()
	{
		main = this;
	}

	public IEnumerator Connect(bool silent)
	{
		yield return null;
		mode = FacebookMode.Online;
		avatar = accountAvatar;
		ProfileAssistant.main.RealLocalProfile.name = accountName;
	}

	public void Logout()
	{
		mode = FacebookMode.Offline;
		avatar = null;
	}
}
