/// <summary>
/// Four camera views the game can switch between.
/// </summary>
public enum CameraTypes
{
    IsometricCamera,
    RearCamera,
    FrontCamera,
    TurretCamera
}
