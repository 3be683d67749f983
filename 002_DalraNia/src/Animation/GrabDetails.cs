/*
 * Bundles a sprite, a point and a grab type into one record, which describes itself as "Grab", the
 * sprite's item name and the type.
 */
using System;
using System.Drawing;

namespace DalraNia.Animation {
    internal class GrabDetails {
        public Sprite Sprite;
        public Point Point;
        public GrabType Type;
        public GrabDetails(Sprite NewSprite, Point NewPoint, GrabType NewType) {
            Sprite = NewSprite;
            Point = NewPoint;
            Type = NewType;
        }
        public override string ToString() {
            return "Grab " + Sprite.ItemName + " " + Type;
        }
    }
}
