namespace SBS.Math
{
    /// <summary>A rotation given as an angle in degrees about an axis. Mutable, like its axis.</summary>
    public struct SBSAngleAxis
    {
        public float angle;
        public SBSVector3 axis;

        public SBSAngleAxis(float angle, SBSVector3 axis) { this.angle = angle; this.axis = axis; }
    }
}
