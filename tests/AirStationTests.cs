/*
 * Drives the air station through host clicks and frames and checks the live profile, the saved
 * JSON file and the current page. Buying must pay, save, hide the sign and, after the show
 * animation, open the award popup, while one item short must change nothing. Other cases cover the
 * sign's sprite, how the award popup fills its containers, and the bought state after a restart.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AirStationTests
{
	/// <summary>
	/// Thirty wood and five gems are exactly the price: buying is expected to bring both to 0, and
	/// 29 wood or 4 gems fall short.
	/// </summary>
	static Scene Station(int wood = 30) => Game.Start(p => { p.last_open_level = 1; p["Wood"] = wood; p["Gem"] = 5; });

	[Fact]
	public void BuyingPaysSavesShowsAndOpensTheAwardPopup()
	{
		var s = Station();
		CPanel.uiAnimation = 1;
		Host.Click(s.Station.gameObject);
		var saved = UserProfileUtils.ReadLocalProfileFromDevice();
		Assert.Equal(0, Game.Profile["Wood"] + Game.Profile["Gem"]);
		Assert.Equal(BuildingState.LevelNotCompleted, saved.buildings["AirStation"].State);
		Assert.True(saved.FirstTraveling);
		Assert.False(s.Station.Sign.gameObject.activeSelf);
		Assert.True(s.Station.transform.Find("Counter").gameObject.activeSelf);
		Assert.Equal(1, Game.Profile.achievements["WorldSecondary/SecBuildAllBuildings//0"]);
		Host.Frame();
		Assert.Equal(BuildingState.Shown, s.Station.State);
		CPanel.uiAnimation = 0;
		Host.Frame();
		Assert.True(Game.Playing(s.Station, "Show"));
		Assert.Equal(BuildingState.LevelNotCompleted, s.Station.State);
		Assert.Equal(new[] { "10", "2", "0", "50" }, Object.FindObjectsOfType<ItemCounter>().Select(x => x.GetComponent<TextMeshProUGUI>().text));
		// The map page should still show 1.4 s after the animation, and the award popup 0.2 s
		// later.
		Host.Wait(1.4f);
		Assert.Equal("MapPage", Game.Page);
		Host.Wait(0.2f);
		Assert.Equal("Award_AirStation", Game.Page);
		Assert.False(MapEventAssistant.main.EventExists(MapEventNames.OpenTrevelPopup));
	}

	[Fact]
	public void WithoutThePriceAClickChangesNothing()
	{
		var s = Station(29);
		Host.Click(s.Station.gameObject);
		Host.Wait(2f);
		Assert.Equal(29, Game.Profile["Wood"]);
		Assert.Equal(BuildingState.Shown, s.Station.State);
		// No profile file means the refused purchase saved nothing.
		Assert.False(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "profile.json")));
		Assert.Equal("MapPage", Game.Page);
		Assert.True(s.Station.Sign.gameObject.activeSelf);
	}

	[Fact]
	public void TheSignFollowsTheResources()
	{
		var s = Station();
		var image = s.Station.Sign.transform.Find("SignImage").GetComponent<SpriteRenderer>();
		var sign = s.Station.Sign.GetComponent<SignSprite>();
		Assert.Same(sign.SuccessSprite, image.sprite);
		Game.Profile["Gem"] = 4;
		Host.Frame();
		Assert.Same(sign.WarningSprite, image.sprite);
	}

	[Fact]
	public void TheAwardPopupFillsItsContainersInOrder()
	{
		var s = Game.Start();
		var popup = Scene.Page<AirStationAwardPopup>("Award_AirStation");
		var containers = popup.GetComponentsInChildren<ItemUIContainer>(true);
		string Shown() => string.Join("|", containers.Select(c => string.Join(" ", c.GetComponentsInChildren<TextMeshProUGUI>(true).Select(t => t.transform.parent.name + t.text))));
		// Counts 0 to 4 mark the order; the fifth voucher has ContentName Wood but ItemID Log, and
		// the first container should take three entries, the second two.
		s.Station.Vauchers = new[] { "Wood", "Gem", "Mana", "Coins", "Wood" }.Select((x, i) => new InventoryPrefabItemInfo { ContentName = x, ItemID = i < 4 ? x : "Log", Count = i }).ToArray();
		UIAssistant.main.ShowPage("Award_AirStation");
		Assert.Equal("Wood0 Gem1 Mana2|Coins3 Log4", Shown());
		Assert.Equal("WoodIcon", popup.GetComponentsInChildren<Image>(true)[0].sprite.name);
		popup.OrientationChanged(false);
		Host.Frame();
		popup.OrientationChanged(true);
		Host.Frame();
		Assert.Equal("Wood0 Gem1 Mana2|Coins3 Log4", Shown());

		// A voucher whose content is Missing is expected to be left out, and with two slots per
		// container the rest split two and two.
		s.Station.Vauchers[1].ContentName = "Missing";
		foreach (var c in containers)
			c.ItemsMax = 2;
		popup.OrientationChanged(true);
		Host.Frame();
		Assert.Equal("Wood0 Mana2|Coins3 Log4", Shown());
	}

	[Fact]
	public void OnceBoughtAClickShowsTheMapsAlsoAfterARestart()
	{
		var s = Station();
		Host.Click(s.Station.gameObject);
		Host.Wait(2f);
		// Restarting on the same persistent folder reloads the saved profile, so the station must
		// come up bought.
		s = Game.Start(path: Application.persistentDataPath);
		Assert.Equal(BuildingState.LevelNotCompleted, s.Station.State);
		Host.Click(s.Station.gameObject);
		Assert.Equal("SelectMap", Game.Page);
	}
}
