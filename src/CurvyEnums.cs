/// <summary>
/// Enums configuring splines: clamping of positions, interpolation type, orientation, up-vector
/// source, swirl scope, and clone-builder grouping.
/// </summary>
public enum CurvyClamping
{
    Clamp,
    Loop,
    PingPong
}

public enum CurvyInitialUpDefinition
{
    ControlPoint,
    MinAxis
}

public enum CurvyInterpolation
{
    Linear,
    CatmulRom,
    TCB,
    Bezier
}

public enum CurvyOrientation
{
    None,
    Tangent,
    ControlPoints
}

public enum CurvyOrientationSwirl
{
    None,
    Segment,
    Spline
}

public enum SplinePathCloneBuilderMode
{
    CloneIndividual,
    CloneGroup
}
