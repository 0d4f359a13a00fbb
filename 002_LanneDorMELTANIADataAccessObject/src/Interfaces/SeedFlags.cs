/*
 * Bit flags that select seed content; Test and All both include BaseData.
 */
using System;

namespace LanneDor.MELTANIA.DataAccessObjects.Interfaces
{
    [Flags]
    public enum SeedFlags
    {
        None = 0,
        BaseData = 1 << 0,
        Slx = 1 << 1,
        Test = BaseData | 1 << 2,
        All = ~(~0 << 8)
    }
}
