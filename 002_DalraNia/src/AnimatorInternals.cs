/*
 * Declares three enumerations: basic fill styles, button fill styles and button shapes. The
 * members use default numbering from zero, so inserting or reordering a member changes the integer
 * value of every later one.
 */
using ZalneMex;
using ZalneMex.Utilities;

namespace DalraNia
{
    namespace Animation
    {
        enum BasicFillTypes
        {
            None,
            Solid
        }

        enum ButtonFillTypes
        {
            None,
            Solid,
            Image,
            Gradient,
            RadialGradient,
            Smooth,
            Bevel,
            Glass,
            Texture,
            TextureSmooth,
            TextureBevel,
            TextureGlass,
            HTML
        }

        enum ButtonShapes
        {
            Box,
            Circle,
            RoundBox,
            Star,
            Diamond,
            RegularShape
        }

    }
}
