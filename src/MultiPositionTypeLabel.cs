/// <summary>
/// Display modes with implicit values, so Simple_Mode is 0, Large_Mode 1 and MultiPosition_Mode 2.
/// </summary>
public enum MultiPositionTypeLabel
{
    Simple_Mode,
    /// <summary>大：类型为：Large_Mode【TypeInt_1】</summary>
    Large_Mode,
    MultiPosition_Mode
}
