/// <summary>
/// The block types that a voxel can be
/// </summary>
public enum BlockType
{
    /// <summary>
    /// Ramp is zero, so a default-initialised BlockType reads as Ramp.
    /// </summary>
    Ramp, // Can be either wall with a ramp off one wall, a floor with a ramp on one side, or sloping ceiling with a ramp off one wall   
    Floor, // flat floor or flat ceiling
    Wall // Any without a ramp on it
}
