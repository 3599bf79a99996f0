/// <summary>
/// Names map events, such as tutorials, popups, building actions and reward windows, as constants
/// numbered implicitly in declaration order from zero.
/// </summary>
public enum MapEventNames
{
	/// <summary>
	/// None is zero, so it is the default value of any unassigned field of this type.
	/// </summary>
	None,
	OpenLevels,
	FlyVauchers,
	ShowCurrentLevel,
	CharacterTutorial,
	MineTutorial,
	BuildingTutorial,
	AltarCollectorTutorial,
	AltarTeleportTutorial,
	AltarTeleportFinished,
	GetBonusTutorial,
	RateIt,
	GoToBuilding,
	GoToCharacter,
	CheckBuildingsState,
	LaunchAwardToBuilding,
	ShowDialogCloud,
	ShowRewardDialogCloud,
	QuitAfterWin,
	AltarCollectorShowBottom,
	AltarCollectorGoToNextStone,
	ShowQuestBuilding,
	PurchaseQuestBuilding,
	AltarCollectorDone,
	OpenTrevelPopup,
	Delay,
	TimeBombPopup,
	NoMoreMovesPopup,
	RewardLevelCommonWindow,
	RewardLevelBoosterWindow,
	RewardMapWindow
}
