/// <summary>
/// Bits of TBL_AutoMotion.Flag.
/// </summary>
public enum MotionFlag
{
    HardAction = 1,
}
