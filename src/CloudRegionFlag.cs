using System;

/// <summary>Options to select the cloud server region to use.</summary>
[Flags]
public enum CloudRegionFlag
{
    /// <summary>
    /// Each region is one bit, so several regions can be combined, for example eu | us = 0x3.
    /// </summary>
    eu = 0x1,
    us = 0x2,
    asia = 0x4,
    jp = 0x8,
    au = 0x10
}
