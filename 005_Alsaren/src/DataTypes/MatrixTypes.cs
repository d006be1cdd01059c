/*
 * Transform flags: identity is 0 with no bits set, and translation 1, scaling 2 and unknown 4
 * combine.
 */
using System;
namespace Alsaren.DataTypes;

[Flags]
internal enum MatrixTypes
{
    TRANSFORM_IS_IDENTITY = 0,
    TRANSFORM_IS_SCALING = 2,
    TRANSFORM_IS_TRANSLATION = 1,
    TRANSFORM_IS_UNKNOWN = 4,
}
