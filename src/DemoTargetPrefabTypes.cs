/// <summary>
/// Target prefab kinds the demo can spawn; only one is defined.
/// </summary>
public enum DemoTargetPrefabTypes
{
    CapsuleTarget01
}
