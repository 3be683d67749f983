/*
 * Declares VSprite, a callback delegate that receives one Sprite.
 */
using DalraNia.Animation;

namespace DalraNia.Controls
{
	internal delegate void VSprite(Sprite NewSprite);
}
