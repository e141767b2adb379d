/// <summary>
/// Actions a GUI button can trigger, with NotSet as the default.
/// </summary>
public enum GUIButtonTypes
{
    NotSet,
    UpgradeTurret,
    ChangeCamera,
    ChangeTurret,
    ToggleAutofiring,
    LaserBeamsDemo,
    TowerDefenseDemo,
    MainMenu
}
